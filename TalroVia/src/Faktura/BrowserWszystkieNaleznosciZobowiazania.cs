/*
 * Lists document headers from NAGLOWEK, joined with KONTRAHENT and DOKUMENT, with their payment
 * state, overdue flags and amounts left to settle. The constructor builds engine-specific SQL, a
 * fixed filter in where slot 2, columns, per-currency sums and three filter options whose state is
 * kept in Settings under the browser's Name. OpenGrid turns those options into where slots 1 and 3
 * and rewrites sorts on computed columns before calling base.OpenGrid. The click handlers toggle,
 * persist and reopen.
 */
using System;
using System.Data;

using Galnevex.Library;

namespace TalroVia.Faktura
{
    public class BrowserWszystkieNaleznosciZobowiazania: Browser
    {
        /// <summary>
        /// Read once in the constructor, so a later change to PoTerminieNaCzerwono only affects
        /// browsers built afterwards.
        /// </summary>
        bool wyroznijNierozliczone;
        /// <summary>
        /// OpenGrid reads their Check state to build where slots 1 and 3.
        /// </summary>
        Option optionPrzeterminowane, optionRozliczone, optionNierozliczone;

        public BrowserWszystkieNaleznosciZobowiazania()
        {
            TableName = "NAGLOWEK";
            Title = "Należności";
            SubTitle = "stan na %DATE";
            ImageFileName = "rozliczenia.png";

            // MySQL uses DATE, IF and DATEDIFF(NOW, DATA_TERMIN); the other branch builds the same
            // columns with DATEDIFF('d', ...) and IIF. A header due 10 days ago with ROZLICZONY
            // false gets PO_TERMINIE true and ILOSC_DNI_PO_TERMINIE 10, else NULL. DATA_TERMIN2
            // and DNI_TERMIN2 become NULL once ZAPLACONO is true.
            if (DataBase.DataBaseEngine == DataBaseEngine.MySQL)
                SetQuery("SELECT " + DataFunctions.Alias("NAGLOWEK") + ".*, " + DataFunctions.Alias("DOKUMENT") + ".NAZWA AS DOKUMENT_NAZWA, DATE(" + DataFunctions.Alias("NAGLOWEK") + ".DATA_TERMIN) < DATE(NOW) AND NOT " + DataFunctions.Alias("NAGLOWEK") + ".ROZLICZONY AS PO_TERMINIE, IF(DATE(DATA_TERMIN) < DATE(NOW) AND NOT ROZLICZONY, DATEDIFF(NOW, DATA_TERMIN), NULL) AS ILOSC_DNI_PO_TERMINIE, IF(ZAPLACONO = TRUE, NULL, DATA_TERMIN) AS DATA_TERMIN2, IF(ZAPLACONO = TRUE, NULL, DNI_TERMIN) AS DNI_TERMIN2 FROM (NAGLOWEK " + DataFunctions.Alias("NAGLOWEK") + " LEFT OUTER JOIN KONTRAHENT " + DataFunctions.Alias("KONTRAHENT") + " ON " + DataFunctions.Alias("KONTRAHENT") + ".ID_KONTRAHENT = " + DataFunctions.Alias("NAGLOWEK") + ".ID_KONTRAHENT) LEFT OUTER JOIN DOKUMENT " + DataFunctions.Alias("DOKUMENT") + " ON " + DataFunctions.Alias("DOKUMENT") + ".ID_DOKUMENT = " + DataFunctions.Alias("NAGLOWEK") + ".ID_DOKUMENT");
            else
                SetQuery("SELECT " + DataFunctions.Alias("NAGLOWEK") + ".*, " + DataFunctions.Alias("DOKUMENT") + ".NAZWA AS DOKUMENT_NAZWA, DATEDIFF('d', " + DataFunctions.Alias("NAGLOWEK") + ".DATA_TERMIN, NOW) > 0 AND NOT " + DataFunctions.Alias("NAGLOWEK") + ".ROZLICZONY AS PO_TERMINIE, IIF(DATEDIFF('d', DATA_TERMIN, NOW) > 0 AND NOT ROZLICZONY, DATEDIFF('d', DATA_TERMIN, NOW), NULL) AS ILOSC_DNI_PO_TERMINIE, IIF(ZAPLACONO = TRUE, NULL, DATA_TERMIN) AS DATA_TERMIN2, IIF(ZAPLACONO = TRUE, NULL, DNI_TERMIN) AS DNI_TERMIN2 FROM (NAGLOWEK " + DataFunctions.Alias("NAGLOWEK") + " LEFT OUTER JOIN KONTRAHENT " + DataFunctions.Alias("KONTRAHENT") + " ON " + DataFunctions.Alias("KONTRAHENT") + ".ID_KONTRAHENT = " + DataFunctions.Alias("NAGLOWEK") + ".ID_KONTRAHENT) LEFT OUTER JOIN DOKUMENT " + DataFunctions.Alias("DOKUMENT") + " ON " + DataFunctions.Alias("DOKUMENT") + ".ID_DOKUMENT = " + DataFunctions.Alias("NAGLOWEK") + ".ID_DOKUMENT");

            // Keeps headers that are not cancelled (NULL counts as not cancelled) and whose type
            // is a sales type but not an offer type; the subclasses set slot 2 again after this
            // runs.
            SetWhere(2, "(" + DataFunctions.Alias("NAGLOWEK") + ".ANULOWANY IS NULL OR " + DataFunctions.Alias("NAGLOWEK") + ".ANULOWANY = FALSE) AND " + DataFunctions.Alias("NAGLOWEK") + ".ID_DOKUMENT IN (" + Dokument.DokumentySprzedazy() + ") AND NOT " + DataFunctions.Alias("NAGLOWEK") + ".ID_DOKUMENT IN (" + Dokument.DokumentyOferty() + ")");

            wyroznijNierozliczone = Settings.ReadBool("Dokumenty", "PoTerminieNaCzerwono", false);

            AddColumn("ID_DOKUMENT");
            AddColumn("DATA_TERMIN");
            AddColumn("Rodzaj dokumentu", "NAZWA", "DOKUMENT");
            AddColumn("Numer dokumentu", "NUMER");
            AddColumn("Numer KSeF", "KSEF_REFERENCE_NUMBER");
            AddColumn("Dotyczy zamówienia", "NUMER_DODATKOWY");
            AddColumn("Data wystawienia", "DATA_WYSTAWIENIA", GridColumnType.Date);
            AddColumn("Data sprzedaży", "DATA_SPRZEDAZY", GridColumnType.Date);
            AddColumn("Nazwa kontrahenta", "PLATNIK_NAZWA", GridColumnType.Text);
            AddColumn("NIP kontrahenta", "PLATNIK_NIP");
            AddColumn("PESEL kontrahenta", "PLATNIK_PESEL");
            AddColumn("Adres kontrahenta", "PLATNIK_ADRES");
            AddColumn("Kod kontrahenta", "PLATNIK_KOD");
            AddColumn("Miejscowość kontrahenta", "PLATNIK_MIEJSCOWOSC");
            AddColumn("Kraj kontrahenta", "PLATNIK_KRAJ");
            AddColumn("Nazwa adresata", "ADRESAT_NAZWA", GridColumnType.Text);
            AddColumn("Adres adresata", "ADRESAT_ADRES");
            AddColumn("Kod pocztowy adresata", "ADRESAT_KOD");
            AddColumn("Miejscowość adresata", "ADRESAT_MIEJSCOWOSC");
            AddColumn("Kraj adresata", "ADRESAT_KRAJ");
            AddColumn("E-mail adresata", "ADRESAT_EMAIL");
            AddColumn("NIP odbiorcy", "PODMIOT3_NIP");
            AddColumn("Nazwa odbiorcy", "PODMIOT3_NAZWA", GridColumnType.Text);
            AddColumn("Adres odbiorcy", "PODMIOT3_ADRES");
            AddColumn("Kod pocztowy odbiorcy", "PODMIOT3_KOD");
            AddColumn("Miejscowość odbiorcy", "PODMIOT3_MIEJSCOWOSC");
            AddColumn("Kraj odbiorcy", "PODMIOT3_KRAJ");
            // Columns ending in _PLN carry the [zł] captions; the unsuffixed amounts are the ones
            // summed per WALUTA_IDENTYFIKATOR further down.
            AddColumn("Suma netto [zł]", "SUMA_NETTO_PLN", GridColumnType.Currency);
            AddColumn("Suma VAT [zł]", "SUMA_VAT_PLN", GridColumnType.Currency);
            AddColumn("Suma brutto [zł]", "SUMA_BRUTTO_PLN", GridColumnType.Currency);
            AddColumn("Do zapłaty [zł]", "DO_ZAPLATY_PLN", GridColumnType.Currency);
            AddColumn("Suma netto", "SUMA_NETTO", GridColumnType.Currency);
            AddColumn("Suma VAT", "SUMA_VAT", GridColumnType.Currency);
            AddColumn("Suma brutto", "SUMA_BRUTTO", GridColumnType.Currency);
            AddColumn("Do zapłaty", "DO_ZAPLATY", GridColumnType.Currency);
            AddColumn("Symbol waluty", "WALUTA_SYMBOL");
            AddColumn("Identyfikator waluty", "WALUTA_IDENTYFIKATOR");
            AddColumn("Kurs walutowy", "WALUTA_KURS", GridColumnType.Decimal);
            AddColumn("Forma płatności", "PLATNOSC_IDENTYFIKATOR");
            AddColumn("Zapłacono", "ZAPLACONO", GridColumnType.Boolean);
            // Shows the computed DATA_TERMIN2 and DNI_TERMIN2 rather than the raw fields, so paid
            // documents show an empty term.
            AddColumn("Termin płatności", "DATA_TERMIN2", GridColumnType.Date);
            AddColumn("Liczba dni terminu płatności", "DNI_TERMIN2", GridColumnType.Integer);
            AddColumn("Rozliczono", "KWOTA_ZAPLACONO", GridColumnType.Currency);
            AddColumn("Rozliczono [zł]", "KWOTA_ZAPLACONO_PLN", GridColumnType.Currency);
            AddColumn("Rozliczony", "ROZLICZONY", GridColumnType.Boolean);
            AddColumn("Data rozliczenia", "DATA_ROZLICZENIA", GridColumnType.Date);
            // Both are computed in the query, so OpenGrid rewrites sorts on them into expressions.
            AddColumn("Przekroczony termin płatności", "PO_TERMINIE", GridColumnType.Boolean);
            AddColumn("Liczba dni po terminie", "ILOSC_DNI_PO_TERMINIE", GridColumnType.Integer);
            AddColumn("Pozostało do rozliczenia", "KWOTA_POZOSTALO", GridColumnType.Currency);
            AddColumn("Pozostało do rozliczenia [zł]", "KWOTA_POZOSTALO_PLN", GridColumnType.Currency);

            AddGridPreview(new BrowserPozycje(null), "");
            AddGridPreview(new BrowserSplaty(this, null), "");

            // Each option binds its handler and takes its initial Check from Settings. The
            // defaults (overdue only on, settled off, unsettled on) make a fresh view show only
            // unsettled overdue documents.
            Options foptions = new Options();
            optionPrzeterminowane = foptions.Add(PrzeterminowaneClick, "Pokazuj tylko przeterminowane", "", "", "", "", false);
            optionPrzeterminowane.Check = Settings.ReadBool(Name, "Przeterminowane", true);
            foptions.AddSeparator();
            optionRozliczone = foptions.Add(RozliczoneClick, "Pokazuj dokumenty rozliczone", "", "", "", "", false);
            optionRozliczone.Check = Settings.ReadBool(Name, "Rozliczone", false);
            optionNierozliczone = foptions.Add(NierozliczoneClick, "Pokazuj dokumenty nierozliczone", "", "", "", "", false);
            optionNierozliczone.Check = Settings.ReadBool(Name, "Nierozliczone", true);
            AddOption(foptions, "Filtry", "filter.png", "Wybierz status wyświetlanych dokumentów", "", "", false);
            AddOptionSeparator();
            AddOption(typeof(EditorDokumentRozlicz), OptionActions.EditNew, "Rozlicz", "rozliczenia.png", "Rozlicz dokument...", "O,Control", "Kliknij, aby rozliczyć dokument...", true);

            SetLeftTopTreeDate("Terminy płatności", "DATA_TERMIN", "NAGLOWEK");
            // The subclasses replace this tree with one further limited to their own document
            // types.
            SetLeftBottomTreeList("Rodzaje dokumentów", "NAZWA", "DOKUMENT", "DOKUMENT_UZYTY = TRUE AND ID_DOKUMENT < 1000", "", "dokumenty.png", null);

            // With zero or one used currency there is a single PLN total. Otherwise PLN gets its
            // own sum, each other currency a sum in its own symbol, and a last one totals all in
            // PLN: PLN, EUR and USD give four sums.
            DataTable dt = DataBase.Select("IDENTYFIKATOR, SYMBOL", "WALUTA", "WALUTA_UZYTA = TRUE", "IDENTYFIKATOR", "IDENTYFIKATOR, SYMBOL", 0, 0);
            if (dt.Rows.Count <= 1)
            {
                AddSum("Podsumowanie", "KWOTA_POZOSTALO_PLN", "zł", "");
            }
            else
            {
                AddSum("Podsumowanie PLN", "KWOTA_POZOSTALO", "zł", "WALUTA_IDENTYFIKATOR = 'PLN'");
                // PLN is skipped here because its sum was already added above.
                foreach (DataRow dataRow in dt.Rows)
                    if (dataRow["IDENTYFIKATOR"].ToString() != "PLN")
                        AddSum(String.Format("Podsumowanie {0}", dataRow["IDENTYFIKATOR"]), "KWOTA_POZOSTALO", dataRow["SYMBOL"].ToString(), String.Format("WALUTA_IDENTYFIKATOR = '{0}'", dataRow["IDENTYFIKATOR"]));
                AddSum("Podsumowanie łączne w PLN", "KWOTA_POZOSTALO_PLN", "zł", "");
            }

            TreeLeftBottom.IsDelete = false;
            TreeLeftBottom.IsPaste = false;
            TreeLeftBottom.IsSelectAll = false;

            SetRightTopTreeList("Kontrahenci", "NAZWA", "KONTRAHENT", null, null, null, typeof(EditorKontrahent));

            // Uses query column names, so DOKUMENT_NAZWA is the SELECT alias and DATA_TERMIN2 the
            // term that is blanked once paid.
            SetDefaultVisible("DOKUMENT_NAZWA, NUMER, DATA_WYSTAWIENIA, PLATNIK_NAZWA, PLATNIK_MIEJSCOWOSC, PLATNOSC_IDENTYFIKATOR, DATA_TERMIN2, DO_ZAPLATY_PLN, ROZLICZONY");
            IsDelete = false;
            IsPaste = false;
        }

        /// <summary>
        /// Red text needs all five conditions: not an offer type, a type with a payment term, the
        /// setting on, the header unsettled, and today after the due date. Dates are compared
        /// without time, so a document due today keeps the default colour and one due yesterday
        /// turns red. The raw DATA_TERMIN is used, so ZAPLACONO does not matter.
        /// </summary>
        public override void SetRowColor(DataRow dataRow, out string backColor, out string foreColor)
        {
            if (!Dokument.Oferta(dataRow["ID_DOKUMENT"]) && Dokument.JestTerminPlatnosci(dataRow["ID_DOKUMENT"]) && wyroznijNierozliczone && !Utils.ToBool(dataRow["ROZLICZONY"]) && DateTime.Compare(DateTime.Now.Date, Utils.ToDateTime(dataRow["DATA_TERMIN"]).Date) > 0)
                foreColor = "red";
            else
                foreColor = "";
            backColor = "";
        }
        
        /// <summary>
        /// Only settled checked keeps ROZLICZONY = TRUE, only unsettled keeps FALSE or NULL, and
        /// both or neither clear slot 1, so unchecking both shows every document.
        /// </summary>
        public override void OpenGrid()
        {
            if (optionRozliczone.Check && !optionNierozliczone.Check)
                SetWhere(1, DataFunctions.Alias("NAGLOWEK") + ".ROZLICZONY = TRUE");
            else if (!optionRozliczone.Check && optionNierozliczone.Check)
                SetWhere(1, "(" + DataFunctions.Alias("NAGLOWEK") + ".ROZLICZONY = FALSE OR " + DataFunctions.Alias("NAGLOWEK") + ".ROZLICZONY IS NULL)");
            else
                SetWhere(1, "");

            // Does not look at ROZLICZONY, so settled overdue documents stay if slot 1 lets them
            // through.
            if (optionPrzeterminowane.Check)
            {
                if (DataBase.DataBaseEngine == DataBaseEngine.MySQL)
                    SetWhere(3, "DATE(DATA_TERMIN) < DATE(NOW)");
                else
                    SetWhere(3, "DATEDIFF('d', DATA_TERMIN, NOW) > 0");
            }
            else
                SetWhere(3, "");

            // Some sorts are rewritten into SQL with the direction inside the string, so
            // SortDescending is cleared and the user's choice is put back afterwards. For example,
            // NUMER descending becomes "ID_NAGLOWEK DESC, DATA_WYSTAWIENIA DESC" with false, then
            // returns to NUMER and true.
            bool sort = false;
            string sortColumn = SortColumn;
            bool sortDescending = SortDescending;

            // Number and issue date both sort by ID_NAGLOWEK first, not by the text of NUMER.
            if (SortColumn == "NUMER" || SortColumn == "DATA_WYSTAWIENIA")
            {
                if (SortDescending)
                    SortColumn = "ID_NAGLOWEK DESC, DATA_WYSTAWIENIA DESC";
                else
                    SortColumn = "ID_NAGLOWEK, DATA_WYSTAWIENIA";
                SortDescending = false;
                sort = true;
            }
            else if (SortColumn == "ILOSC_DNI_PO_TERMINIE")
            {
                // Repeats the expression that defines ILOSC_DNI_PO_TERMINIE, so the sort follows
                // the computed value.
                if (SortDescending)
                    SortColumn = "IIF(DATEDIFF('d', DATA_TERMIN, NOW) > 0 AND NOT ROZLICZONY, DATEDIFF('d', DATA_TERMIN, NOW), NULL) DESC";
                else
                    SortColumn = "IIF(DATEDIFF('d', DATA_TERMIN, NOW) > 0 AND NOT ROZLICZONY, DATEDIFF('d', DATA_TERMIN, NOW), NULL)";
                SortDescending = false;
                sort = true;
            }
            else if (SortColumn == "PO_TERMINIE")
            {
                if (SortDescending)
                    SortColumn = "DATA_TERMIN < NOW AND NOT ROZLICZONY DESC";
                else
                    SortColumn = "DATA_TERMIN < NOW AND NOT ROZLICZONY";
                SortDescending = false;
                sort = true;
            }
            else if (SortColumn == "DOKUMENT_NAZWA")
            {
                // DOKUMENT_NAZWA is a select alias, so the sort names the joined DOKUMENT.NAZWA
                // column.
                if (SortDescending)
                    SortColumn = DataFunctions.Alias("DOKUMENT") + ".NAZWA DESC";
                else
                    SortColumn = DataFunctions.Alias("DOKUMENT") + ".NAZWA";
                SortDescending = false;
                sort = true;
            }
            else if (SortColumn == "ADRESAT_NAZWA")
            {
                // Qualified with the NAGLOWEK alias so the sort points at the header's column in
                // the joined query.
                if (SortDescending)
                    SortColumn = DataFunctions.Alias("NAGLOWEK") + ".ADRESAT_NAZWA DESC";
                else
                    SortColumn = DataFunctions.Alias("NAGLOWEK") + ".ADRESAT_NAZWA";
                SortDescending = false;
                sort = true;
            }
            else if (SortColumn == "DATA_TERMIN2")
            {
                // Sorts by the IIF that defines DATA_TERMIN2, so paid documents sort as NULL.
                if (SortDescending)
                    SortColumn = "IIF(ZAPLACONO = TRUE, NULL, DATA_TERMIN) DESC";
                else
                    SortColumn = "IIF(ZAPLACONO = TRUE, NULL, DATA_TERMIN)";
                SortDescending = false;
                sort = true;
            }
            else if (SortColumn == "DNI_TERMIN2")
            {
                if (SortDescending)
                    SortColumn = "IIF(ZAPLACONO = TRUE, NULL, DNI_TERMIN) DESC";
                else
                    SortColumn = "IIF(ZAPLACONO = TRUE, NULL, DNI_TERMIN)";
                SortDescending = false;
                sort = true;
            }

            base.OpenGrid();

            // Restored only when rewritten, so the grid keeps the column and direction the user
            // picked.
            if (sort)
            {
                SortColumn = sortColumn;
                SortDescending = sortDescending;
            }
        }
        
        protected override void Create()
        {
            base.Create();

            AddPrint("Polecenie przelewu / wpłaty gotówkowej", typeof(WydrukPoleceniePrzelewuDokument));
            AddPrint("Dowód wpłaty / wypłaty", typeof(WydrukDokumentKasowyDokument));
            AddPrint("Wezwanie do zapłaty", typeof(WydrukWezwanieDoZaplaty));
            AddPrint("Nota odsetkowa", typeof(WydrukNotaOdsetkowa));
        }

        #region Eventy

        /// <summary>
        /// Each handler flips its option, stores it under this browser's Name and calls Open to
        /// reload with the new state.
        /// </summary>
        private void PrzeterminowaneClick(object sender, EventArgs e)
        {
            optionPrzeterminowane.Check = !optionPrzeterminowane.Check;
            Settings.WriteBool(Name, "Przeterminowane", optionPrzeterminowane.Check);
            Open();
        }

        private void RozliczoneClick(object sender, EventArgs e)
        {
            optionRozliczone.Check = !optionRozliczone.Check;
            Settings.WriteBool(Name, "Rozliczone", optionRozliczone.Check);
            Open();
        }

        private void NierozliczoneClick(object sender, EventArgs e)
        {
            optionNierozliczone.Check = !optionNierozliczone.Check;
            Settings.WriteBool(Name, "Nierozliczone", optionNierozliczone.Check);
            Open();
        }

        #endregion
    }
}
