/*
 * Shows the e-Deklaracje rows of the register (DOCUMENT_TYPE 2), opens them in EditorEdeklaracje,
 * and adds actions to send, save and refresh them. Refreshing asks the SOAP gateway for each
 * pending document's status by its reference number and writes the answer back into the row.
 * Saving writes the stored XML of the current row to a file the user picks.
 */
using System;
using System.Data;
using System.IO;
using Galnevex.Library;

namespace TalroVia
{
    public class BrowserEdeklaracje : BrowserDokumentyElektroniczne
    {
        public BrowserEdeklaracje()
        {
            Title = "e-Deklaracje";
            ImageFileName = "edeklaracje.png";
            Editor = typeof(EditorEdeklaracje);
            // Where slot 1 keeps this browser to type-2 rows; the JPK browser fills the same slot
            // with type 1.
            SetWhere(1, DataFunctions.WhereEquals("DOCUMENT_TYPE", 2L));
        }

        protected override void Create()
        {
            base.Create();
            AddOption(typeof(EditorAutoryzacjaDokumentu), OptionActions.Execute, "Wyślij", "jpkwyslij.png", "Wyślij formularz do systemu e-Deklaracje...",
                "Alt|J", "Wyślij formularz do systemu e-Deklaracje...", true);
            AddOption(ExportClick, "Zapisz XML", "deexport.png", "Zapisz e-Deklaracje na dysku jako plik XML...",
                "Ctrl|S", "Zapisz e-Deklaracje na dysku jako plik XML...", true);
            AddOptionSeparator();
            AddOption(OdswiezClick, "Odśwież", "refresh.png", "Odśwież statusy", "Alt|R", "Odśwież statusy", false);
        }

        private void OdswiezClick(object sender, EventArgs e)
        {
            // Only rows whose STATUS is in the listed set are polled again. The rows are read
            // fresh from the database rather than taken from the grid, so the browser's own
            // filters don't limit the refresh.
            foreach (DataRow row in DataBase.Select("*", TableName, DataFunctions.And(
                DataFunctions.In("STATUS", "100, 101, 102, 120, 301, 302, 303"),
                DataFunctions.WhereEquals("DOCUMENT_TYPE", 2L)), "", "", 0, 0).Rows)
            {
                if (Utils.ToInt(row["DOCUMENT_TYPE"]) == 2)
                {
                    requestUPO req = new requestUPO();
                    req.refId = row["REFERENCE_NUMBER"].ToString();
                    // A new client is created for each row and closed after its answer, which frees
                    // its connection to the gateway for the next row.
                    GateServicePortTypeClient client = new GateServicePortTypeClient(EndpointConfiguration.GateServiceSOAP12port);
                    requestUPOResponse response = client.requestUPO(req);
                    client.Close();
                    row.BeginEdit();
                    row["STATUS"] = response.status;
                    row["MESSAGE"] = response.statusOpis;
                    row["UPO"] = response.upo;
                    // Status 200 marks the document as received: IS_UPO becomes true, and
                    // DATE_DELIVERY and DELIVERED are set. Any other status only updates STATUS,
                    // MESSAGE, UPO, IS_UPO and DATE_UPDATE.
                    row["IS_UPO"] = response.status == 200;
                    row["DATE_UPDATE"] = Utils.ToDateTimeString(DateTime.Now);
                    if (response.status == 200)
                    {
                        row["DATE_DELIVERY"] = Utils.ToDateTimeString(DateTime.Now);
                        row["DELIVERED"] = true;
                    }
                    DataBase.Post(row);
                }
            }

            // Reloads the grid so the posted changes appear.
            Open();
        }

        private void ExportClick(object sender, EventArgs e)
        {
            // The suggested name joins the form name, the period and the company name, as
            // 'Form-Period-Company.xml', passed through Utils.ToFileName. An empty result means
            // the dialog was cancelled.
            string fileName = Controller.SaveFileBox("Zapis JPK", "Plik XML (*.xml)|*.xml|Wszystkie pliki (*.*)|*.*", "xml",
                Utils.ToFileName(KodFormularza.NazwaFormularza(Utils.ToInt(Row["FORM_CODE"])) + "-" + Row["PERIOD"] + "-" +
                                 Settings.ReadString("DaneFirmy", "NazwaFirmy", "")) + ".xml");
            if (fileName != "")
            {
                // The XML is read again from the database by the row's ID__JPK_REGISTER, converted
                // with Utils.ToLong before it goes into the condition text.
                File.WriteAllText(fileName, DataBase.SimpleSelect("XML", "_JPK_REGISTER", "ID__JPK_REGISTER = " + Utils.ToLong(Row["ID__JPK_REGISTER"]), "", "").ToString());
                Controller.Information("Plik e-deklaracji został utworzony.");
            }
        }
    }
}
