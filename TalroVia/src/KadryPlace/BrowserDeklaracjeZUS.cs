/*
 * Shows the DEKLARACJA_ZUS table as a grid whose export option writes a row's stored XML to a KEDU
 * file. An import handler does the reverse: it reads a KEDU XML file and picks a declaration kind
 * from the first form tag it finds. It also takes a year-month period, inserts a row holding the
 * kind, year, month and raw XML, and passes the new id through a fresh EditorDeklaracjaZUS
 * (Update, then Commit). Only after that does it reopen the grid on the new id. Messages to the
 * user go through Controller.
 */
using System;
using System.Data;
using Galnevex.Library;

namespace TalroVia.KadryPlace
{
    public class BrowserDeklaracjeZUS : Browser
    {
        #region Metody

        /// <summary>
        /// Sets up the grid before it is shown; the names given to SetDefaultVisible must match the
        /// column names passed to AddColumn.
        /// </summary>
        protected override void Create()
        {
            TableName = "DEKLARACJA_ZUS";
            Title = "Deklaracje ZUS";
            ImageFileName = "zus.png";

            Editor = typeof(EditorDeklaracjaZUS);

            AddColumn("Rodzaj dokumentu", "RODZAJ", new RodzajDeklaracjiZUS());
            AddColumn("Data lub okres", "OKRES", GridColumnType.Text);
            AddColumn("Dokumenty", "DOKUMENTY", GridColumnType.Memo);

            AddOption(ExportClick, "Zapisz", "deexport.png", "Zapisz KEDU na dysku jako plik XML...", "Ctrl|S", "Zapisz KEDU na dysku jako plik XML...", true);

            SetDefaultVisible("RODZAJ, OKRES, DOKUMENTY");
        }

        private void ExportClick(object sender, EventArgs e)
        {
            // The suggested file name joins the current row's DOKUMENTY and OKRES with the company
            // name from settings, made file-safe by ToFileName with commas removed; an empty
            // result means the dialog was cancelled.
            string fileName = Controller.SaveFileBox("Zapis KEDU", "Plik XML (*.xml)|*.xml|Wszystkie pliki (*.*)|*.*", "xml", $"KEDU-{Row["DOKUMENTY"]}-{Row["OKRES"]}-{Settings.ReadString("DaneFirmy", "NazwaFirmy", "")}.xml".ToFileName().Replace(",", ""));

            if (fileName != "")
            {
                // Reads the XML column of the current row by its id and writes the text unchanged;
                // File.WriteAllText replaces an existing file of that name.
                System.IO.File.WriteAllText(fileName, DataBase.SimpleSelect("XML", "DEKLARACJA_ZUS", $"ID_DEKLARACJA_ZUS = {Row["ID_DEKLARACJA_ZUS"]}", "", "").ToString());

                Controller.Information("Plik KEDU został utworzony.");
            }
        }

        private void ImportClick(object sender, EventArgs e)
        {
            string fileName = Controller.OpenFileBox("Import KEDU", "Plik XML (*.xml)|*.xml|Wszystkie pliki (*.*)|*.*", "xml", "");
            
            if (fileName != "")
            {
                string xml = System.IO.File.ReadAllText(fileName);
                // rodzaj stays 0 unless a known form tag is found, and 0 ends in the "unrecognised
                // form" error below.
                int rodzaj = 0;
                // The default period is the current year and month as YYYY-MM with the month
                // padded to two digits; the branches below overwrite it only when they find a
                // period.
                string okres = $"{DateTime.Now.Year}-" + Utils.IntToStringLeadingZeros(DateTime.Now.Month, 2);

                if (!string.IsNullOrEmpty(Utils.GetXMLTag(xml, "KEDU", true)))
                {
                    if (!string.IsNullOrEmpty(Utils.GetXMLTag(xml, "ZUSDRA", true)))
                    {
                        rodzaj = 1;
                        // The p2 content inside ZUSDRA gets a closing p2 tag appended and is read
                        // as p2 once more; the value must have at least 7 characters, since the
                        // insert reads the year from positions 0-3 and the month from 5-6.
                        okres = Utils.GetXMLTag(Utils.GetXMLTag(Utils.GetXMLTag(xml, "ZUSDRA", true), "p2", true) + "</p2>", "p2", true);
                    }
                    else if (!string.IsNullOrEmpty(Utils.GetXMLTag(xml, "ZUSRCA", true)) || !string.IsNullOrEmpty(Utils.GetXMLTag(xml, "ZUSRSA", true)) || !string.IsNullOrEmpty(Utils.GetXMLTag(xml, "ZUSRZA", true)))
                    {
                        rodzaj = 1;

                        // The tags are tried in the order ZUSRCA, ZUSRZA, ZUSRSA, and the first
                        // non-empty one is used.
                        string tag = Utils.GetXMLTag(xml, "ZUSRCA", true);

                        if (string.IsNullOrEmpty(tag))
                            tag = Utils.GetXMLTag(xml, "ZUSRZA", true);

                        if(string.IsNullOrEmpty(tag))
                            tag = Utils.GetXMLTag(xml, "ZUSRSA", true);

                        string resultokres = Utils.GetXMLTag(Utils.GetXMLTag(Utils.GetXMLTag(tag, "I", true), "p1", true) + "</p1>", "p2", true);

                        if (!string.IsNullOrEmpty(resultokres))
                            okres = resultokres;
                    }
                    else if (!string.IsNullOrEmpty(Utils.GetXMLTag(xml, "ZUSZUA", true)) || !string.IsNullOrEmpty(Utils.GetXMLTag(xml, "ZUSZZA", true)))
                    {
                        // These forms, and ZUSZWUA below, set no period, so they are stored under
                        // the current year and month.
                        rodzaj = 2;
                    }
                    else if (!string.IsNullOrEmpty(Utils.GetXMLTag(xml, "ZUSZWUA", true)))
                    {
                        rodzaj = 3;
                    }
                }

                if (rodzaj != 0)
                {
                    // The callback fills the new row before it is inserted; a null return is
                    // reported as an import error.
                    DataRow dataRow = DataBase.Insert("DEKLARACJA_ZUS",
                            delegate (DataRow newDataRow)
                            {
                                newDataRow["RODZAJ"] = rodzaj;
                                newDataRow["ROK"] = Utils.ToInt(okres.Substring(0, 4));
                                newDataRow["MIESIAC"] = Utils.ToInt(okres.Substring(5, 2));
                                newDataRow["XML"] = xml;
                            });

                    if (dataRow != null)
                    {
                        EditorDeklaracjaZUS editorDeklaracjaZUS = new EditorDeklaracjaZUS();

                        // The new row goes through the editor and is committed before Open reloads
                        // the grid; Id is set after Open, pointing the browser at the imported
                        // row.
                        editorDeklaracjaZUS.Update(Utils.ToLong(dataRow["ID_DEKLARACJA_ZUS"]));
                        editorDeklaracjaZUS.Commit();

                        Open();

                        Id = Utils.ToLong(dataRow["ID_DEKLARACJA_ZUS"]);

                        Controller.Information("Plik KEDU został zaimportowany.");
                    }
                    else
                        Controller.Error("Wystąpił błąd podczas importu formularza.");
                }
                else
                    Controller.Error("Nierozpoznany formularz.");
            }
        }
        #endregion Metody
    }
}
