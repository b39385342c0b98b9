using System.Data;
using System.ComponentModel;

using Galnevex.Library;
using TalroVia.Faktura;
using TalroVia.Ksiegowosc;

namespace TalroVia.Rachunek
{
    /// <summary>
    /// Browser for goods and services; price columns take their captions from settings and the
    /// currency symbol.
    /// </summary>
    public class BrowserKartoteki : Browser
    {
        public BrowserKartoteki() : base()
        {
            TableName = "KARTOTEKA";
            Title = "Towary i usługi";
            ImageFileName = @"kartoteki.png";
            Editor = typeof(EditorKartoteka);

            SortColumn = "IDENTYFIKATOR";

            AddColumn("Kategoria", "IDENTYFIKATOR", "KARTOTEKA_KATEGORIA", GridColumnType.Identifier);
            AddColumn("Identyfikator", "IDENTYFIKATOR", GridColumnType.Identifier);
            AddColumn(Settings.ReadString("Ogolne", "Cecha", ""), "KOD", GridColumnType.Identifier);
            AddColumn("PKWiU / CN", "PKWIU", GridColumnType.Identifier);
            AddColumn("Kod kreskowy", "EAN", GridColumnType.Identifier);
            AddColumn("Nazwa", "NAZWA", GridColumnType.Description);
            AddColumn("JM", "IDENTYFIKATOR", "JM", GridColumnType.Identifier);
            // Column type is the price-precision setting plus 7, so the precision selects one of
            // consecutive decimal grid types.
            AddColumn(Settings.ReadString("Ogolne", "Cena1", "") + " [" + Waluta.Symbol() + "]", "CENA1", (GridColumnType)(Settings.ReadInt("Ogolne", "PrecyzjaCen", 0) + 7));
            AddColumn(Settings.ReadString("Ogolne", "Cena2", "") + " [" + Waluta.Symbol() + "]", "CENA2", (GridColumnType)(Settings.ReadInt("Ogolne", "PrecyzjaCen", 0) + 7));
            AddColumn(Settings.ReadString("Ogolne", "Cena3", "") + " [" + Waluta.Symbol() + "]", "CENA3", (GridColumnType)(Settings.ReadInt("Ogolne", "PrecyzjaCen", 0) + 7));
            AddColumn(Settings.ReadString("Ogolne", "Cena4", "") + " [" + Waluta.Symbol() + "]", "CENA4", (GridColumnType)(Settings.ReadInt("Ogolne", "PrecyzjaCen", 0) + 7));
            // Flat-rate and ledger columns are always listed, although the editor may hide these
            // fields.
            AddColumn("Stawka ryczałtu", "RYCZALT_KOLUMNA", new StawkaRyczaltu());
            AddColumn("Uwagi", "RYCZALT_UWAGI", GridColumnType.Identifier);
            AddColumn("Kolumna PKPiR", "KSIEGA_KOLUMNA", new KolumnaPrzychoduKsiega());
            AddColumn("Opis zdarzenia gospodarczego", "KSIEGA_OPIS", GridColumnType.Identifier);

            AddOption(typeof(EditorKartotekaPrzecena), OptionActions.Edit, "Przecena", @"przecena.png", "Przeceń towary lub usługi...", "B,Control", "Kliknij, aby przecenić zaznaczone towary lub usługi...", false);

            AddOption(typeof(EditorDokumentKartoteka), OptionActions.Insert, "Dokument", @"dokumenty.png", "Utwórz dokument z towarem lub usługą...", "D,Control", "Kliknij, aby utworzyć dokument z zaznaczonym towarem lub usługą...", true);

            SetLeftTopTreeCategory("Kategorie", "IDENTYFIKATOR", "KARTOTEKA_KATEGORIA", "", "", @"kartotekikategorie.png", typeof(EditorTowaryUslugiKategorie));

            AddGridPreview(new BrowserKartotekiDokumenty(), "");

            // Names the columns shown before the user picks any.
            SetDefaultVisible("IDENTYFIKATOR, KOD, NAZWA, CENA1, JM_IDENTYFIKATOR");

            EnableAttributes();
        }
    }

    public class EditorKartoteka : Editor
    {
        public EditorKartoteka() : base()
        {
            TableName = "KARTOTEKA";
            DescriptionColumnName = "IDENTYFIKATOR";
            ImageFileName = @"kartoteki.png";

            // Lookup and accounting columns, which the editor may not show, are named here to be
            // saved.
            SetSaveFields("ID_KARTOTEKA_KATEGORIA, ID_JM, RYCZALT_KOLUMNA, KSIEGA_KOLUMNA, KSIEGA_OPIS");
        }

        public override void Create()
        {
            AddSection("Dane towaru lub usługi");

            AddDataField("Kategoria", "ID_KARTOTEKA_KATEGORIA", "ID_KARTOTEKA_KATEGORIA", "IDENTYFIKATOR", "KARTOTEKA_KATEGORIA", "", "IDENTYFIKATOR", false, typeof(TreeTowaryUslugiKategorie), "ID_KARTOTEKA_KATEGORIA", false);
            AddDataField("Identyfikator", "IDENTYFIKATOR", EditorFieldType.Identifier, true);
            AddDataField("Nazwa", "NAZWA", EditorFieldType.Memo, true);
            AddDataField(Settings.ReadString("Ogolne", "Cecha", ""), "KOD", EditorFieldType.Identifier);
            AddDataField("PKWiU / CN", "PKWIU", EditorFieldType.Identifier);
            AddDataField("Kod kreskowy", "EAN", EditorFieldType.Identifier);
            AddDataField("JM", "ID_JM", "ID_JM", "IDENTYFIKATOR", "JM", "", "IDENTYFIKATOR", false, typeof(BrowserJM), "ID_JM", false);
            AddSeparator("Ceny");
            // Field type is the price-precision setting plus 40, matching the grid's precision
            // offset.
            AddDataField(Settings.ReadString("Ogolne", "Cena1", "") + " [" + Waluta.Symbol() + "]", "CENA1", (EditorFieldType)(Settings.ReadInt("Ogolne", "PrecyzjaCen", 0) + 40));
            AddDataField(Settings.ReadString("Ogolne", "Cena2", "") + " [" + Waluta.Symbol() + "]", "CENA2", (EditorFieldType)(Settings.ReadInt("Ogolne", "PrecyzjaCen", 0) + 40));
            AddDataField(Settings.ReadString("Ogolne", "Cena3", "") + " [" + Waluta.Symbol() + "]", "CENA3", (EditorFieldType)(Settings.ReadInt("Ogolne", "PrecyzjaCen", 0) + 40));
            AddDataField(Settings.ReadString("Ogolne", "Cena4", "") + " [" + Waluta.Symbol() + "]", "CENA4", (EditorFieldType)(Settings.ReadInt("Ogolne", "PrecyzjaCen", 0) + 40));

            AddSection("Księgowanie");

            // With no accounting link both sections are shown under separators; with one only the
            // matching section appears.
            if (Ksiegowanie.JestRyczalt() || !Ksiegowanie.JestPolaczenie)
            {
                if (!Ksiegowanie.JestPolaczenie)
                {
                    AddSeparator("Księgowanie do Ryczałtu");
                }
                AddDataField("Stawka ryczałtu", "RYCZALT_KOLUMNA", new StawkaRyczaltu(), false, null, false);
                AddDataField("Uwagi", "RYCZALT_UWAGI", EditorFieldType.Identifier);
            }

            if (Ksiegowanie.JestKsiega() || !Ksiegowanie.JestPolaczenie)
            {
                if (!Ksiegowanie.JestPolaczenie)
                {
                    AddSeparator("Księgowanie do Księgi");
                }
                AddDataField("Kolumna PKPiR", "KSIEGA_KOLUMNA", new KolumnaPrzychoduKsiega(), false, null, false);
                AddDataField("Opis zdarzenia gospodarczego", "KSIEGA_OPIS", EditorFieldType.Identifier);
            }

            AddSectionAttributes();
        }

        protected override void SetDefault()
        {
        }

        protected override void ValueChanged(EditorField editorField)
        {
            base.ValueChanged(editorField);
            // Name is filled from the identifier only while still empty, so a typed name is never
            // overwritten.
            if (editorField.ColumnName == "IDENTYFIKATOR" && this["NAZWA"].AsString == "")
            {
                this["NAZWA"].Value = this["IDENTYFIKATOR"].AsString;
            }
        }
    }

    /// <summary>
    /// Bulk price change for the rows selected in the owning browser.
    /// </summary>
    public class EditorKartotekaPrzecena : Editor
    {
        public EditorKartotekaPrzecena() : base()
        {
            TableName = "KARTOTEKA";
            DescriptionColumnName = "IDENTYFIKATOR";
            ImageFileName = @"przecena.png";
        }

        public override void Create()
        {
            RodzajeCen ceny = new RodzajeCen();
            // Adds choice 5, which changes all four prices at once in a single post.
            ceny.Add(new DataFieldListItem(5, "Wszystkie"));

            // The last used type and price are restored, and written back after saving.
            this["RODZAJ"].Value = Settings.ReadInt("Przecena", "Rodzaj", 0);
            this["CENA"].Value = Settings.ReadInt("Przecena", "Cena", 0);

            AddSection("Parametry przeceny");
            AddDataField("Rodzaj", "RODZAJ", new RodzajPrzeceny(), true, null, false);
            AddDataField("Cena", "CENA", ceny, true, null, false);

            AddDataField("Procent [%]", "PROCENT", EditorFieldType.Percent, true);
        }

        protected override void SaveData()
        {
            decimal mnoznik;
            // Type 1 lowers prices, every other type raises them; 10% gives 0.9 or 1.1.
            if (this["RODZAJ"].AsInt == 1)
            {
                // At 100% the price becomes zero, and above 100% it turns negative.
                mnoznik = 1 - this["PROCENT"].AsDecimal / 100;
            }
            else
            {
                mnoznik = 1 + this["PROCENT"].AsDecimal / 100;
            }

            foreach (DataRow wiersz in OwnerView.SelectedRows)
            {
                // Each selected row is reloaded from the table and posted separately; a price
                // choice outside 1-5 changes nothing.
                int cena = this["CENA"].AsInt;
                if (cena == 1)
                {
                    DataRow dane = DataBase.Update("KARTOTEKA", Utils.ToLong(wiersz["ID_KARTOTEKA"]));
                    dane["CENA1"] = Utils.ToDecimal(Utils.ToDecimal(dane["CENA1"]) * mnoznik);
                    DataBase.Post(dane);
                }
                else if (cena == 2)
                {
                    DataRow dane = DataBase.Update("KARTOTEKA", Utils.ToLong(wiersz["ID_KARTOTEKA"]));
                    dane["CENA2"] = Utils.ToDecimal(Utils.ToDecimal(dane["CENA2"]) * mnoznik);
                    DataBase.Post(dane);
                }
                else if (cena == 3)
                {
                    DataRow dane = DataBase.Update("KARTOTEKA", Utils.ToLong(wiersz["ID_KARTOTEKA"]));
                    dane["CENA3"] = Utils.ToDecimal(Utils.ToDecimal(dane["CENA3"]) * mnoznik);
                    DataBase.Post(dane);
                }
                else if (cena == 4)
                {
                    DataRow dane = DataBase.Update("KARTOTEKA", Utils.ToLong(wiersz["ID_KARTOTEKA"]));
                    dane["CENA4"] = Utils.ToDecimal(Utils.ToDecimal(dane["CENA4"]) * mnoznik);
                    DataBase.Post(dane);
                }
                else if (cena == 5)
                {
                    DataRow dane = DataBase.Update("KARTOTEKA", Utils.ToLong(wiersz["ID_KARTOTEKA"]));
                    dane["CENA1"] = Utils.ToDecimal(Utils.ToDecimal(dane["CENA1"]) * mnoznik);
                    dane["CENA2"] = Utils.ToDecimal(Utils.ToDecimal(dane["CENA2"]) * mnoznik);
                    dane["CENA3"] = Utils.ToDecimal(Utils.ToDecimal(dane["CENA3"]) * mnoznik);
                    dane["CENA4"] = Utils.ToDecimal(Utils.ToDecimal(dane["CENA4"]) * mnoznik);
                    DataBase.Post(dane);
                }
            }

            Settings.WriteInt("Przecena", "Rodzaj", this["RODZAJ"].AsInt);
            Settings.WriteInt("Przecena", "Cena", this["CENA"].AsInt);
        }
    }
}
