/*
 * Edits one declaration record holding a type, year and month, builds its XML with KEDU for the
 * chosen type, and on save stores a period and a list of the document kinds found in that XML.
 * Create must run before the grid exists, so GenerujDokumenty refreshes the grid only once it has
 * been built. SetDefault and changes to ROK or MIESIAC regenerate the whole XML, which drops any
 * edits made through the grid. SaveData saves the record through the base class first and then, if
 * requested, writes the XML to a file the user picks.
 */
using System;
using System.IO;
using System.Collections.ObjectModel;

using Galnevex.Library;

namespace TalroVia.KadryPlace
{
    public class EditorDeklaracjaZUS : Editor
    {
        #region Pola prywatne

        /// <summary>
        /// Shows the parsed contents of this editor's "XML" field and edits that field in place; it
        /// stays null until Create runs.
        /// </summary>
        private GridDokumentyZUS gridDokumentyZUS;

        /// <summary>
        /// Set only by the second constructor; the parameterless one leaves it false, so no file is
        /// written.
        /// </summary>
        private bool zapisz;
        /// <summary>
        /// Zero, the default, makes SetDefault fall back to the current date.
        /// </summary>
        private int domyslnyRok;
        private int domyslnyMiesiac;

        #endregion

        #region Konstruktory

        /// <summary>
        /// The type is picked from the RodzajDeklaracjiZUS choice list; year and month stay zero,
        /// so they default to the current date.
        /// </summary>
        public EditorDeklaracjaZUS()
        {
            TableName = "DEKLARACJA_ZUS";
            DescriptionColumnName = "DOKUMENTY";
            ImageFileName = "zus.png";

            SetChoice("Wybierz", "RODZAJ", "zus.png");

            AddChoiceSection("Rodzaje dokumentów", new RodzajDeklaracjiZUS());
        }

        /// <summary>
        /// Year and month are also kept in fields so that SetDefault does not overwrite them with
        /// the current date.
        /// </summary>
        public EditorDeklaracjaZUS(int rodzaj, int rok, int miesiac, bool zapisz)
        {
            TableName = "DEKLARACJA_ZUS";
            DescriptionColumnName = "DOKUMENTY";
            ImageFileName = "zus.png";

            this["RODZAJ"].Value = rodzaj;
            this["ROK"].Value = rok;
            this["MIESIAC"].Value = miesiac;
            domyslnyRok = rok;
            domyslnyMiesiac = miesiac;
            this.zapisz = zapisz;
        }

        #endregion

        #region Metody chronione

        public override void Create()
        {
            gridDokumentyZUS = new GridDokumentyZUS(this);

            AddSection("Dane podstawowe");

            Collection<DataFieldListItem> rodzajDoc = new Collection<DataFieldListItem>();
            // The list holds only the current RODZAJ, so the type shown on the form cannot be
            // switched to another value.
            rodzajDoc.Add(new DataFieldListItem(this["RODZAJ"].AsInt, RodzajDeklaracjiZUS.Nazwa(this["RODZAJ"].AsInt)));

            AddDataField("Rodzaj dokumentu", "RODZAJ", rodzajDoc);
            AddDataField("Rok", "ROK", new Years("DATA", "WYPLATA"));
            AddDataField("Miesiąc", "MIESIAC", new Months());

            AddSection("Dokumenty ZUS", gridDokumentyZUS, false);
        }

        private void GenerujDokumenty()
        {
            KEDU kedu = new KEDU();
            // Any RODZAJ other than 1, 2 or 3 leaves the "XML" field as it was.
            switch(this["RODZAJ"].AsInt)
            {
                case 1:
                    this["XML"].Value = kedu.DeklaracjaRozliczeniowa(this["ROK"].AsInt, this["MIESIAC"].AsInt);
                    break;
                case 2:
                    this["XML"].Value = kedu.ZgloszenieDoUbezpieczen(this["ROK"].AsInt, this["MIESIAC"].AsInt);
                    break;
                case 3:
                    this["XML"].Value = kedu.WyrejestrowanieUbezpieczen(this["ROK"].AsInt, this["MIESIAC"].AsInt);
                    break;
            }

            if (gridDokumentyZUS != null)
            {
                gridDokumentyZUS.Open();
            }
        }

        protected override void SetDefault()
        {
            // For example, domyslnyRok 0 gives the current year, and domyslnyRok from the
            // constructor is kept as given.
            this["ROK"].Value = domyslnyRok > 0 ? domyslnyRok : DateTime.Now.Year;
            this["MIESIAC"].Value = domyslnyMiesiac > 0 ? domyslnyMiesiac : DateTime.Now.Month;
            GenerujDokumenty();
        }

        /// <summary>
        /// Only ROK and MIESIAC regenerate the XML; a change to any other field leaves it as it is.
        /// </summary>
        protected override void ValueChanged(EditorField editorField)
        {
            KEDU kedu = new KEDU();
            switch (editorField.ColumnName)
            {
                case "ROK":
                case "MIESIAC":
                    GenerujDokumenty();
                    break;
            }
        }

        protected override void SaveData()
        {
            // The month is padded to two digits, so month 3 becomes "03" after the year and a
            // dash.
            this["OKRES"].Value = $"{this["ROK"].AsInt}-{Utils.IntToStringLeadingZeros(this["MIESIAC"].AsInt, 2)}";

            // Kinds are appended in a fixed order, DRA, RCA, RZA, RSA, ZUA, ZZA, ZWUA, separated
            // by ", ". For example, XML with DRA and ZUA blocks gives "DRA, ZUA".
            string dok = "";
            if (this["XML"].AsString.IndexOf("<ZUSDRA") > 0)
            {
                if (dok.Length > 0)
                {
                    dok += ", ";
                }
                dok += "DRA";
            }

            bool maRCA;
            bool maRZA;
            // RCA and RZA cannot be told apart by tag alone, because a ZUSRCA block may be
            // classified as RZA, so the grid's rule decides both flags.
            GridDokumentyZUS.SprawdzRaportyRCA(this["XML"].AsString, out maRCA, out maRZA);
            if (maRCA)
            {
                if (dok.Length > 0)
                {
                    dok += ", ";
                }
                dok += "RCA";
            }

            if (maRZA)
            {
                if (dok.Length > 0)
                {
                    dok += ", ";
                }
                dok += "RZA";
            }

            if (this["XML"].AsString.IndexOf("<ZUSRSA") > 0)
            {
                if (dok.Length > 0)
                {
                    dok += ", ";
                }
                dok += "RSA";
            }

            if (this["XML"].AsString.IndexOf("<ZUSZUA") > 0)
            {
                if (dok.Length > 0)
                {
                    dok += ", ";
                }
                dok += "ZUA";
            }

            if (this["XML"].AsString.IndexOf("<ZUSZZA") > 0)
            {
                if (dok.Length > 0)
                {
                    dok += ", ";
                }
                dok += "ZZA";
            }

            if (this["XML"].AsString.IndexOf("<ZUSZWUA") > 0)
            {
                if (dok.Length > 0)
                {
                    dok += ", ";
                }
                dok += "ZWUA";
            }
            this["DOKUMENTY"].Value = dok;

            // The record is stored before the dialog opens, so it stays saved even when no file is
            // written.
            base.SaveData();

            if (zapisz)
            {
                // Commas from the document list are removed after Utils.ToFileName, so "DRA, ZUA"
                // contributes "DRA ZUA" to the name.
                string fileName = Controller.SaveFileBox("Zapis KEDU", "Plik XML (*.xml)|*.xml|Wszystkie pliki (*.*)|*.*", "xml",
                    Utils.ToFileName("KEDU-" + this["DOKUMENTY"].AsString + "-" + this["OKRES"].AsString + "-" + Settings.ReadString("DaneFirmy", "NazwaFirmy", "") + ".xml").Replace(",", ""));
                // An empty name returned by the dialog skips writing and the message.
                if (fileName != "")
                {
                    File.WriteAllText(fileName, this["XML"].AsString);
                    Controller.Information("Plik KEDU został utworzony.");
                }
            }
        }

        #endregion
    }
}
