/*
 * Edits one internal voucher record in DOWODWEWNETRZNY. The constructor ties the editor to that
 * table and offers a RODZAJ choice. Create then builds fields whose labels and booking section
 * depend on that RODZAJ and on Ksiegowosc.JestKsiega. NadajNumer fills NUMER from a count of
 * vouchers in the same period. It runs when defaults are set and again whenever the issue date
 * changes, and SaveData derives WARTOSC just before the base class stores the record.
 */
using Galnevex.Library;

namespace TalroVia.Ksiegowosc
{
    public class EditorDowodWewnetrzny : EdytorKsiegowy
    {
        public EditorDowodWewnetrzny()
        {
            UstawDane("DOWODWEWNETRZNY", "DATA_WYSTAWIENIA", "DATA_WYSTAWIENIA", 3, false);
            DescriptionColumnName = "NUMER";
            ImageFileName = "dowodywewnetrzne.png";

            SetChoice("Wybierz", "RODZAJ", "dowodywewnetrzne.png");
            AddChoiceSection("Rodzaje dowodów wewnętrznych", new RodzajDowoduWewnetrznego());
        }

        /// <summary>
        /// Metoda okreslajaca nazwy i typy pol do wprowadzania danych (wywoływana automatycznie przez program).
        /// </summary>
        public override void Create()
        {
            base.Create();

            AddSection("Dane podstawowe");
            AddDataField("Data wystawienia", "DATA_WYSTAWIENIA", EditorFieldType.Date, true);
            AddDataField("Numer dowodu", "NUMER", EditorFieldType.String, true);
            // The description is stored in POZYCJA either way; only the label differs between
            // income and expense vouchers.
            if (this ["RODZAJ"].AsInt == RodzajDowoduWewnetrznego.PRZYCHODOWY)
                AddDataField("Nazwa towaru, opłaty lub tytuł i źródło przychodu", "POZYCJA", EditorFieldType.Text, true);
            else
                AddDataField("Nazwa towaru, opłaty lub tytuł i cel wydatku", "POZYCJA", EditorFieldType.Text, true);
            AddDataField("Ilość", "ILOSC", EditorFieldType.Currency, true);
            AddDataField("Jednostka miary", "JM", EditorFieldType.String, true);
            AddDataField("Cena [zł]", "CENA", EditorFieldType.Numeric, true);
            AddDataField("Sporządził", "PODPIS", EditorFieldType.String, true);
            AddSeparator("Księgowanie");
            // An income voucher gets ledger-column and event fields when JestKsiega is true, and
            // flat-rate tax fields otherwise. An expense voucher gets booking fields only with
            // JestKsiega, so without it this section holds just the separator.
            if (this ["RODZAJ"].AsInt == RodzajDowoduWewnetrznego.PRZYCHODOWY)
            {
                if (Ksiegowosc.JestKsiega)
                {
                    AddDataField("Kolumna księgi", "KSIEGA_KOLUMNA", new KolumnaPrzychoduKsiega(), false, null, false);
                    // The event lookup compares DLAPRZYCHODU with the outcome of the RODZAJ test;
                    // both operands of this Or are that same comparison.
                    AddDataField("Opis zdarzenia gospodarczego", "KSIEGA_OPIS", "OPIS", "OPIS", "ZDARZENIE",
                        DataFunctions.Or(
                        DataFunctions.WhereEquals("DLAPRZYCHODU", this ["RODZAJ"].AsInt == RodzajDowoduWewnetrznego.PRZYCHODOWY),
                        DataFunctions.WhereEquals("DLAPRZYCHODU", this ["RODZAJ"].AsInt == RodzajDowoduWewnetrznego.PRZYCHODOWY)), "OPIS", false, typeof(BrowserZdarzeniaGospodarcze), "OPIS");
                }
                else
                {
                    AddDataField("Stawka ryczałtu", "RYCZALT_KOLUMNA", new StawkaRyczaltu(), false, null, false);
                    AddDataField("Uwagi", "RYCZALT_UWAGI", "TRESC", "TRESC", "UWAGA", "", "TRESC", false, typeof(BrowserUwagi), "TRESC");
                }
            }
            else if (this ["RODZAJ"].AsInt == RodzajDowoduWewnetrznego.ROZCHODOWY && Ksiegowosc.JestKsiega)
            {
                AddDataField("Kolumna księgi", "KSIEGA_KOLUMNA", new KolumnaRozchoduKsiega(), false, null, false);
                // For an expense voucher the Or pairs DLAPRZYCHODU compared with the false income
                // test and DLAROZCHODU compared with the true expense test.
                AddDataField("Opis zdarzenia gospodarczego", "KSIEGA_OPIS", "OPIS", "OPIS", "ZDARZENIE",
                    DataFunctions.Or(
                    DataFunctions.WhereEquals("DLAPRZYCHODU", this ["RODZAJ"].AsInt == RodzajDowoduWewnetrznego.PRZYCHODOWY),
                    DataFunctions.WhereEquals("DLAROZCHODU", this ["RODZAJ"].AsInt == RodzajDowoduWewnetrznego.ROZCHODOWY)), "OPIS", false, typeof(BrowserZdarzeniaGospodarcze), "OPIS");
            }
        }

        /// <summary>
        /// NUMER becomes one more than the count of other vouchers in the same month or year as
        /// DATA_WYSTAWIENIA. The current Id is excluded, so renumbering a saved voucher does not
        /// count itself. Example: three other vouchers in the issue month give "DW / 4 / month /
        /// year". For any other preference value NUMER is left unchanged.
        /// </summary>
        private void NadajNumer()
        {
            if (Settings.ReadInt("Preferencje", "RodzajNumeracjiDokumentow", 0) == Numer.MIESIECZNIE)
            {
                long numer = DataFunctions.Count("DOWODWEWNETRZNY", string.Format("ID_DOWODWEWNETRZNY <> {0} AND YEAR(DATA_WYSTAWIENIA) = {1} AND MONTH(DATA_WYSTAWIENIA) = {2}", Id, this ["DATA_WYSTAWIENIA"].AsDateTime.Year, this ["DATA_WYSTAWIENIA"].AsDateTime.Month));
                numer++;
                this ["NUMER"].Value = $"DW / {numer} / {this ["DATA_WYSTAWIENIA"].AsDateTime.Month} / {this ["DATA_WYSTAWIENIA"].AsDateTime.Year}";
            }
            else if (Settings.ReadInt("Preferencje", "RodzajNumeracjiDokumentow", 0) == 2)
            {
                long numer = DataFunctions.Count("DOWODWEWNETRZNY", string.Format("ID_DOWODWEWNETRZNY <> {0} AND YEAR(DATA_WYSTAWIENIA) = {1}", Id, this ["DATA_WYSTAWIENIA"].AsDateTime.Year));
                numer++;
                this ["NUMER"].Value = $"DW / {numer} / {this ["DATA_WYSTAWIENIA"].AsDateTime.Year}";
            }
        }

        protected override void SetDefault()
        {
            base.SetDefault();

            // The date must be set before NadajNumer, which takes the month and year from it.
            this ["DATA_WYSTAWIENIA"].Value = ZwrocDate;
            this ["ILOSC"].Value = 1;
            this ["PODPIS"].Value = Settings.ReadString("DaneFirmy", "Operator");

            NadajNumer();
        }

        /// <summary>
        /// Each change of the issue date recomputes NUMER, replacing whatever the field held.
        /// </summary>
        protected override void ValueChanged(EditorField editorField)
        {
            //Wywołanie gdy zmienia się wartość w polu
            if (editorField.ColumnName == "DATA_WYSTAWIENIA")
                NadajNumer();
        }

        protected override void SaveData()
        {
            // WARTOSC is derived here so that base.SaveData stores it with the record. For
            // example, CENA 3.333 × ILOSC 2.5 = 8.3325, which Round2 turns into 8.33.
            this ["WARTOSC"].Value = Utils.Round2(this ["CENA"].AsDecimal * this ["ILOSC"].AsDecimal);
            base.SaveData();
        }
    }
}
