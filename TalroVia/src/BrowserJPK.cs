/*
 * Shows the JPK rows of the register (DOCUMENT_TYPE 1), opens them in EditorJPK, and offers
 * actions to send them, save them as XML and refresh their statuses. Refreshing queries the REST
 * service for each pending row and stores the returned code, description and UPO. ImportClick
 * reads an XML file and recognises its form code. It then inserts a new register row built from
 * tags in that file and sets Id to the new row.
 */
using System;
using System.Data;
using System.IO;
using Galnevex.Library;

namespace TalroVia
{
    public class BrowserJPK : BrowserDokumentyElektroniczne
    {
        public BrowserJPK()
        {
            Title = "JPK";
            ImageFileName = "jpk.png";
            Editor = typeof(EditorJPK);
            SetWhere(1, DataFunctions.WhereEquals("DOCUMENT_TYPE", 1L));
        }

        protected override void Create()
        {
            base.Create();
            AddOption(typeof(EditorAutoryzacjaDokumentu), OptionActions.Execute, "Wyślij", "jpkwyslij.png", "Wyślij plik JPK na serwer urzędu...",
                "Alt|J", "Wyslij JPK na serwer urzędu...", true);
            AddOption(ExportClick, "Zapisz XML", "deexport.png", "Zapisz JPK na dysku jako plik XML...",
                "Ctrl|S", "Zapisz JPK na dysku jako plik XML...", true);
            AddOptionSeparator();
            AddOption(OdswiezClick, "Odśwież", "refresh.png", "Odśwież statusy", "Alt|R", "Odśwież statusy", false);
        }

        private void OdswiezClick(object sender, EventArgs e)
        {
            // Uses the same status set as the e-Deklaracje refresh, but is limited to type 1 and
            // answered by REST().JPKStatus instead of the SOAP gateway. A new REST object is made
            // for each row.
            foreach (DataRow row in DataBase.Select("*", TableName, DataFunctions.And(
                DataFunctions.In("STATUS", "100, 101, 102, 120, 301, 302, 303"),
                DataFunctions.WhereEquals("DOCUMENT_TYPE", 1L)), "", "", 0, 0).Rows)
            {
                if (Utils.ToInt(row["DOCUMENT_TYPE"]) == 1)
                {
                    JPKStatus status = new REST().JPKStatus(row["REFERENCE_NUMBER"].ToString());
                    row.BeginEdit();
                    row["STATUS"] = status.Code;
                    row["MESSAGE"] = status.Description;
                    row["UPO"] = status.Upo;
                    // Code 200 sets IS_UPO, DELIVERED and DATE_DELIVERY; other codes leave
                    // DELIVERED and DATE_DELIVERY as they were.
                    row["IS_UPO"] = status.Code == 200;
                    row["DATE_UPDATE"] = Utils.ToDateTimeString(DateTime.Now);
                    if (status.Code == 200)
                    {
                        row["DATE_DELIVERY"] = Utils.ToDateTimeString(DateTime.Now);
                        row["DELIVERED"] = true;
                    }
                    DataBase.Post(row);
                }
            }

            Open();
        }

        private void ExportClick(object sender, EventArgs e)
        {
            // The default name is built from the form name, PERIOD and the company name; a
            // cancelled dialog returns an empty string.
            string fileName = Controller.SaveFileBox("Zapis JPK", "Plik XML (*.xml)|*.xml|Wszystkie pliki (*.*)|*.*", "xml",
                Utils.ToFileName(KodFormularza.NazwaFormularza(Utils.ToInt(Row["FORM_CODE"])) + "-" + Row["PERIOD"] + "-" +
                                 Settings.ReadString("DaneFirmy", "NazwaFirmy", "")) + ".xml");
            if (fileName != "")
            {
                File.WriteAllText(fileName, DataBase.SimpleSelect("XML", "_JPK_REGISTER", "ID__JPK_REGISTER = " + Utils.ToLong(Row["ID__JPK_REGISTER"]), "", "").ToString());
                Controller.Information("Plik JPK został utworzony.");
            }
        }

        private void ImportClick(object sender, EventArgs e)
        {
            string fileName = Controller.OpenFileBox("Import JPK", "Plik XML (*.xml)|*.xml|Wszystkie pliki (*.*)|*.*", "xml", "");

            if (fileName != "")
            {
                string xml = File.ReadAllText(fileName);
                // The kodSystemowy attribute of the KodFormularza tag is mapped to a form code. 0
                // means the form is not recognised, and nothing is inserted.
                int kod = KodFormularza.ZwrocKodFormularza(Utils.GetXMLAttribute(xml, "KodFormularza", "kodSystemowy"));

                if (kod != 0)
                {
                    DataRow row = DataBase.Insert("_JPK_REGISTER", dataRow =>
                    {
                        dataRow["XML"] = xml;
                        dataRow["FORM_CODE"] = kod;
                        // DOCUMENT_TYPE is taken from the code rather than fixed to 1, and it
                        // decides which browser lists the row.
                        dataRow["DOCUMENT_TYPE"] = KodFormularza.TypDokumentu(kod);
                        dataRow["DATE_CREATE"] = Utils.ToDateString(Utils.GetXMLTag(xml, "DataWytworzeniaJPK", true));
                        string rok = Utils.GetXMLTag(xml, "Rok", true);
                        string miesiac = Utils.GetXMLTag(xml, "Miesiac", true);
                        string kwartal = Utils.GetXMLTag(xml, "Kwartal", true);
                        // PERIOD is the year plus the month padded to two digits, or else the
                        // quarter text. Rok X with Miesiac 3 gives 'X / 03'. With no month and
                        // Kwartal 2 it gives 'X / ' plus ToQuarterString(2). With neither, it is
                        // just the year.
                        string okres = rok;
                        if (miesiac != "")
                        {
                            if (miesiac.Length == 1)
                                miesiac = "0" + miesiac;
                            okres += " / " + miesiac;
                        }
                        else if (kwartal != "")
                            okres += " / " + Utils.ToQuarterString(Utils.ToInt(kwartal));

                        dataRow["PERIOD"] = okres;
                        dataRow["PURPOSE_SUBMITTING"] = Utils.GetXMLTag(xml, "CelZlozenia", true);
                    });

                    // A null row from Insert is reported as a failed import.
                    if (row != null)
                    {
                        // The grid is reloaded before Id is set to the new key, so the new row is
                        // already in it.
                        Open();
                        Id = Utils.ToLong(row["ID__JPK_REGISTER"]);
                        Controller.Information("Plik JPK został utworzony.");
                    }
                    else
                        Controller.Error("Wystąpił błąd podczas importu formularza.");
                }
                else
                    Controller.Error("Nierozpoznany formularz.");
            }
        }
    }
}
