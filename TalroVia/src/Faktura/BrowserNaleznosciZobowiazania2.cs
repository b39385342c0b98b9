/*
 * Lists document headers from NAGLOWEK as receivables and payables, with overdue status, and joins
 * each header to its contractor and document type. The constructor builds the SELECT text with
 * computed columns that differ by database engine, then registers grid columns, previews, filter
 * options, sums and side trees. OpenGrid turns the five filter toggles into numbered WHERE slots
 * and swaps computed sort columns for SQL expressions before each query. Each click handler flips
 * one toggle, writes it to Settings under the browser's Name and calls Open. SetRowColor marks
 * overdue unsettled rows red when the PoTerminieNaCzerwono setting is on.
 */
using Galnevex.Library;
using TalroVia.Rachunek;
using System;
using System.Collections.Generic;
using System.Data;

namespace TalroVia.Faktura
{
    public class BrowserNaleznosciZobowiazania2 : Browser
    {
        /// <summary>
        /// Read only once, in the constructor, from the Dokumenty/PoTerminieNaCzerwono setting.
        /// SetRowColor checks it for every row, so a changed setting shows only in a newly
        /// constructed browser.
        /// </summary>
        bool wyroznijNierozliczone;

        /// <summary>
        /// Filter toggles. Each Check is loaded from Settings in the constructor and flipped by its
        /// click handler. OpenGrid and UstawTytul read the current values.
        /// </summary>
        Option optionNaleznosci, optionZobowiazania, optionPrzeterminowane, optionRozliczone, optionNierozliczone;

        public BrowserNaleznosciZobowiazania2()
        {
            this.TableName = "NAGLOWEK";
            this.Title = "Należności i zobowiązania";
            this.ImageFileName = "naleznoscizobowiazania.png";
            // The query is built by appending fragments, and each select item ends with a comma.
            // The last item (DNI_TERMIN2) ends with a space instead, so that FROM follows it
            // cleanly.
            this.SQL.Append("SELECT ");
            this.SQL.Append(DataFunctions.Alias("NAGLOWEK") + ".*,");
            this.SQL.Append(DataFunctions.Alias("DOKUMENT") + ".NAZWA AS DOKUMENT_NAZWA,");

            // Both branches must produce the same PO_TERMINIE and ILOSC_DNI_PO_TERMINIE aliases,
            // because grid columns refer to them by name. Example: an unsettled row due two days
            // ago gives PO_TERMINIE true and ILOSC_DNI_PO_TERMINIE 2, while a settled row gives
            // false and NULL.
            if (DataBase.DataBaseEngine == DataBaseEngine.MySql)
            {
                // Some columns are only reference to the data grid column
                this.SQL.Append("DATE(DATA_TERMIN) < DATE(NOW) AND NOT ROZLICZONY AS PO_TERMINIE,");
                this.SQL.Append("IF(DATE(DATA_TERMIN) < DATE(NOW) AND NOT ROZLICZONY, DATEDIFF(NOW, DATA_TERMIN), NULL) AS ILOSC_DNI_PO_TERMINIE,");
            }
            else
            {
                // Some columns are only reference to the data grid column
                this.SQL.Append("DATEDIFF('d', DATA_TERMIN, NOW) > 0 AND NOT ROZLICZONY AS PO_TERMINIE,");
                this.SQL.Append("IIF(DATEDIFF('d', DATA_TERMIN, NOW) > 0 AND NOT ROZLICZONY, DATEDIFF('d', DATA_TERMIN, NOW), NULL) AS ILOSC_DNI_PO_TERMINIE,");
            }

            // When ZAPLACONO is true, the due date and the term in days come back as NULL, so the
            // grid shows them blank. Raw DATA_TERMIN still comes through NAGLOWEK.*, and the date
            // tree and SetRowColor use it.
            this.SQL.Append("IIF(ZAPLACONO = TRUE, NULL, DATA_TERMIN) AS DATA_TERMIN2,");
            this.SQL.Append("IIF(ZAPLACONO = TRUE, NULL, DNI_TERMIN) AS DNI_TERMIN2 ");

            // The two opening brackets are each closed by one JOIN clause below. If a join is
            // added or removed, the bracket count must change with it.
            this.SQL.Append("FROM ((");
            this.SQL.Append("NAGLOWEK " + DataFunctions.Alias("NAGLOWEK") + " ");
            this.SQL.Append("LEFT OUTER JOIN KONTRAHENT " + DataFunctions.Alias("KONTRAHENT") + " ON " + DataFunctions.Alias("KONTRAHENT") + ".ID_KONTRAHENT = " + DataFunctions.Alias("NAGLOWEK") + ".ID_KONTRAHENT)");
            this.SQL.Append("LEFT OUTER JOIN DOKUMENT " + DataFunctions.Alias("DOKUMENT") + " ON " + DataFunctions.Alias("DOKUMENT") + ".ID_DOKUMENT = " + DataFunctions.Alias("NAGLOWEK") + ".ID_DOKUMENT)");

            wyroznijNierozliczone = Settings.ReadBool("Dokumenty", "PoTerminieNaCzerwono", false);

            // Added without captions. SetRowColor reads ID_DOKUMENT and DATA_TERMIN from each row.
            this.AddColumn("ID_DOKUMENT");
            this.AddColumn("DATA_TERMIN");

            this.AddColumn("Rodzaj dokumentu", "NAZWA", "DOKUMENT", GridColumnType.String);
            this.AddColumn("Numer dokumentu", "NUMER", GridColumnType.String);
            this.AddColumn("Numer KSeF", "KSEF_REFERENCE_NUMBER", GridColumnType.String);
            this.AddColumn("Dotyczy zamówienia", "NUMER_DODATKOWY", GridColumnType.String);

            this.AddColumn("Data wystawienia", "DATA_WYSTAWIENIA", GridColumnType.Date);
            this.AddColumn("Data sprzedaży", "DATA_SPRZEDAZY", GridColumnType.Date);

            this.AddColumn("Nazwa kontrahenta", "PLATNIK_NAZWA", GridColumnType.MultilineString);
            this.AddColumn("NIP kontrahenta", "PLATNIK_NIP", GridColumnType.String);
            this.AddColumn("PESEL kontrahenta", "PLATNIK_PESEL", GridColumnType.String);
            this.AddColumn("Adres kontrahenta", "PLATNIK_ADRES", GridColumnType.String);
            this.AddColumn("Kod kontrahenta", "PLATNIK_KOD", GridColumnType.String);
            this.AddColumn("Miejscowość kontrahenta", "PLATNIK_MIEJSCOWOSC", GridColumnType.String);
            this.AddColumn("Kraj kontrahenta", "PLATNIK_KRAJ", GridColumnType.String);

            this.AddColumn("Nazwa adresata", "ADRESAT_NAZWA", GridColumnType.MultilineString);
            this.AddColumn("Adres adresata", "ADRESAT_ADRES", GridColumnType.String);
            this.AddColumn("Kod pocztowy adresata", "ADRESAT_KOD", GridColumnType.String);
            this.AddColumn("Miejscowość adresata", "ADRESAT_MIEJSCOWOSC", GridColumnType.String);
            this.AddColumn("Kraj adresata", "ADRESAT_KRAJ", GridColumnType.String);
            this.AddColumn("E-mail adresata", "ADRESAT_EMAIL", GridColumnType.String);

            this.AddColumn("NIP odbiorcy", "PODMIOT3_NIP", GridColumnType.String);
            this.AddColumn("Nazwa odbiorcy", "PODMIOT3_NAZWA", GridColumnType.MultilineString);
            this.AddColumn("Adres odbiorcy", "PODMIOT3_ADRES", GridColumnType.String);
            this.AddColumn("Kod pocztowy odbiorcy", "PODMIOT3_KOD", GridColumnType.String);
            this.AddColumn("Miejscowość odbiorcy", "PODMIOT3_MIEJSCOWOSC", GridColumnType.String);
            this.AddColumn("Kraj odbiorcy", "PODMIOT3_KRAJ", GridColumnType.String);

            this.AddColumn("Suma netto [zł]", "SUMA_NETTO_PLN", GridColumnType.Number);
            this.AddColumn("Suma VAT [zł]", "SUMA_VAT_PLN", GridColumnType.Number);
            this.AddColumn("Suma brutto [zł]", "SUMA_BRUTTO_PLN", GridColumnType.Number);
            this.AddColumn("Do zapłaty [zł]", "DO_ZAPLATY_PLN", GridColumnType.Number);

            this.AddColumn("Suma netto", "SUMA_NETTO", GridColumnType.Number);
            this.AddColumn("Suma VAT", "SUMA_VAT", GridColumnType.Number);
            this.AddColumn("Suma brutto", "SUMA_BRUTTO", GridColumnType.Number);
            this.AddColumn("Do zapłaty", "DO_ZAPLATY", GridColumnType.Number);
            this.AddColumn("Symbol waluty", "WALUTA_SYMBOL", GridColumnType.String);
            this.AddColumn("Identyfikator waluty", "WALUTA_IDENTYFIKATOR", GridColumnType.String);
            this.AddColumn("Kurs walutowy", "WALUTA_KURS", GridColumnType.Decimal);

            this.AddColumn("Forma płatności", "PLATNOSC_IDENTYFIKATOR", GridColumnType.String);
            this.AddColumn("Zapłacono", "ZAPLACONO", GridColumnType.Boolean);
            // Binds to the computed DATA_TERMIN2 rather than DATA_TERMIN, so paid documents show
            // no term. OpenGrid maps a sort on this column back to its IIF expression.
            this.AddColumn("Termin płatności", "DATA_TERMIN2", GridColumnType.Date);
            this.AddColumn("Liczba dni terminu płatności", "DNI_TERMIN2", GridColumnType.Integer);

            this.AddColumn("Rozliczono", "KWOTA_ZAPLACONO", GridColumnType.Number);
            this.AddColumn("Rozliczono [zł]", "KWOTA_ZAPLACONO_PLN", GridColumnType.Number);
            this.AddColumn("Rozliczony", "ROZLICZONY", GridColumnType.Boolean);
            this.AddColumn("Data rozliczenia", "DATA_ROZLICZENIA", GridColumnType.Date);

            this.AddColumn("Przekroczony termin płatności", "PO_TERMINIE", GridColumnType.Boolean);
            this.AddColumn("Liczba dni po terminie", "ILOSC_DNI_PO_TERMINIE", GridColumnType.Integer);
            this.AddColumn("Pozostało do rozliczenia", "KWOTA_POZOSTALO", GridColumnType.Number);
            this.AddColumn("Pozostało do rozliczenia [zł]", "KWOTA_POZOSTALO_PLN", GridColumnType.Number);

            this.AddGridPreview(new BrowserPozycje(null), "");
            this.AddGridPreview(new BrowserSplaty(this, null), "");

            Options options = new Options();

            // Defaults apply when nothing is stored yet. Rozliczone defaults to false and the rest
            // to true, so a first opening shows unsettled, overdue receivables and payables
            // together.
            this.optionNaleznosci = options.Add(NaleznosciClick, "Pokazuj należności", "", "", "", "", false);
            this.optionNaleznosci.Check = Settings.ReadBool(base.Name, "Naleznosci", true);

            this.optionZobowiazania = options.Add(ZobowiazaniaClick, "Pokazuj zobowiązania", "", "", "", "", false);
            this.optionZobowiazania.Check = Settings.ReadBool(base.Name, "Zobowiazania", true);

            options.AddSeparator();

            this.optionPrzeterminowane = options.Add(PrzeterminowaneClick, "Pokazuj tylko przeterminowane", "", "", "", "", false);
            this.optionPrzeterminowane.Check = Settings.ReadBool(base.Name, "Przeterminowane", true);

            options.AddSeparator();

            this.optionRozliczone = options.Add(RozliczoneClick, "Pokazuj dokumenty rozliczone", "", "", "", "", false);
            this.optionRozliczone.Check = Settings.ReadBool(base.Name, "Rozliczone", false);

            this.optionNierozliczone = options.Add(NierozliczoneClick, "Pokazuj dokumenty nierozliczone", "", "", "", "", false);
            this.optionNierozliczone.Check = Settings.ReadBool(base.Name, "Nierozliczone", true);

            this.AddOption(options, "Filtry", "filter.png", "Wybierz status wyświetlanych dokumentów", "", "", false);
            this.AddOptionSeparator();

            this.AddOption(typeof(EditorDokumentRozlicz), OptionActions.List, "Rozlicz", "rozliczenia.png", "Rozlicz dokument...", "O,Control", "Kliknij, aby rozliczyć dokument...", true);

            this.SetLeftTopTreeDate("Terminy płatności", "DATA_TERMIN", "NAGLOWEK", null, null);
            // The category tree lists only document types flagged DOKUMENT_UZYTY, plus IDs 1001
            // and 1002 whether or not they are flagged.
            this.SetLeftBottomTreeCategory("Rodzaje dokumentów", "NAZWA", "DOKUMENT", "DOKUMENT_UZYTY = TRUE OR (ID_DOKUMENT = 1001 OR ID_DOKUMENT = 1002)", "", "dokumenty.png", null);
            DataTable currencyDataTable = DataBase.Select("IDENTYFIKATOR, SYMBOL", "WALUTA", "WALUTA_UZYTA = TRUE", "IDENTYFIKATOR", "IDENTYFIKATOR, SYMBOL", 0, 0);

            // With zero or one used currency, two sums are taken over the złoty amount
            // KWOTA_POZOSTALO_PLN. Otherwise each currency gets its own pair over KWOTA_POZOSTALO,
            // filtered by WALUTA_IDENTYFIKATOR. Example: three used currencies give six sums, each
            // labelled with the identifier and shown with the currency symbol.
            if (currencyDataTable.Rows.Count <= 1)
            {
                this.AddSum("Suma należności", "KWOTA_POZOSTALO_PLN", "zł", DataFunctions.In("ID_DOKUMENT", Dokument.DokumentySprzedazy()));
                this.AddSum("Suma zobowiązań", "KWOTA_POZOSTALO_PLN", "zł", DataFunctions.In("ID_DOKUMENT", Dokument.DokumentyZakupu()));
            }
            else
            {
                foreach (DataRow dataRow in currencyDataTable.Rows)
                {
                    // Single quotes are doubled so that the identifier stays inside the quoted SQL
                    // literal in the filters below.
                    string identyfikator = dataRow["IDENTYFIKATOR"].ToString().Replace("'", "''");

                    this.AddSum(string.Format("Suma należności {0}", dataRow["IDENTYFIKATOR"]), "KWOTA_POZOSTALO", dataRow["SYMBOL"].ToString(),
                        DataFunctions.And(string.Format("WALUTA_IDENTYFIKATOR = '{0}'", identyfikator), DataFunctions.In("ID_DOKUMENT", Dokument.DokumentySprzedazy())));

                    this.AddSum(string.Format("Suma zobowiązań {0}", dataRow["IDENTYFIKATOR"]), "KWOTA_POZOSTALO", dataRow["SYMBOL"].ToString(),
                        DataFunctions.And(string.Format("WALUTA_IDENTYFIKATOR = '{0}'", identyfikator), DataFunctions.In("ID_DOKUMENT", Dokument.DokumentyZakupu())));
                }
            }

            // The document-type tree allows no delete, paste or select-all.
            this.TreeLeftBottom.IsDelete = false;
            this.TreeLeftBottom.IsPaste = false;
            this.TreeLeftBottom.IsSelectAll = false;

            this.SetRightTopTreeList("Kontrahenci", "NAZWA", "KONTRAHENT", null, null, null, typeof(EditorKontrahent));

            // Sets the columns shown by default; the other registered columns stay available.
            this.SetDefaultVisible("DOKUMENT_NAZWA, NUMER, DATA_WYSTAWIENIA, PLATNIK_NAZWA, PLATNIK_MIEJSCOWOSC, PLATNOSC_IDENTYFIKATOR, DATA_TERMIN2, DO_ZAPLATY_PLN, KWOTA_POZOSTALO_PLN, ROZLICZONY");

            // The browser itself allows no delete or paste.
            this.IsDelete = false;
            this.IsPaste = false;
        }

        /// <summary>
        /// The text turns red only when all of these hold: the document is not an offer, it has a
        /// payment term, highlighting is on, it is not settled, and today is after its due date.
        /// Example: an unsettled row due yesterday is red, but one due today keeps the default
        /// colour. The background is never set.
        /// </summary>
        public override void SetRowColor(DataRow dataRow, out string backColor, out string foreColor)
        {
            if (!Dokument.Oferta(dataRow["ID_DOKUMENT"]) && Dokument.JestTerminPlatnosci(dataRow["ID_DOKUMENT"]) && wyroznijNierozliczone && !Galnevex.Library.Utils.ToBool(dataRow["ROZLICZONY"]))
            {
                if (DateTime.Compare(DateTime.Now.Date, Galnevex.Library.Utils.ToDateTime(dataRow["DATA_TERMIN"]).Date) > 0)
                {
                    foreColor = "red";
                }
                else
                {
                    foreColor = "";
                }
            }
            else
            {
                foreColor = "";
            }

            // Both out parameters must be assigned on every path, so backColor is always set to an
            // empty string here.
            backColor = "";
        }

        /// <summary>
        /// Every WHERE slot from 1 to 5 is rewritten on each call. A toggle that is switched off
        /// therefore clears its slot with an empty string instead of leaving the previous condition
        /// in place. Slot 1 excludes cancelled headers, and treats a NULL ANULOWANY as not
        /// cancelled.
        /// </summary>
        public override void OpenGrid()
        {
            SetWhere(1, "(" + DataFunctions.Alias("NAGLOWEK") + ".ANULOWANY IS NULL OR " + DataFunctions.Alias("NAGLOWEK") + ".ANULOWANY = FALSE)");

            // The settlement filter applies only when exactly one of the two toggles is on. Both
            // on, or both off, fall to the else branch with no filter, so unchecking both shows
            // every document rather than none.
            if (optionRozliczone.Check && !optionNierozliczone.Check)
            {
                SetWhere(2, DataFunctions.Alias("NAGLOWEK") + ".ROZLICZONY = TRUE");
            }
            else if (!optionRozliczone.Check && optionNierozliczone.Check)
            {
                SetWhere(2, "(" + DataFunctions.Alias("NAGLOWEK") + ".ROZLICZONY IS NULL OR " + DataFunctions.Alias("NAGLOWEK") + ".ROZLICZONY = FALSE)");
            }
            else
            {
                SetWhere(2, "");
            }

            // This slot tests only the due date. A settled document past its due date still passes
            // unless slot 2 removes it.
            if (optionPrzeterminowane.Check)
            {
                if (DataBase.DataBaseEngine == DataBaseEngine.MySql)
                {
                    SetWhere(3, "DATE(DATA_TERMIN) < DATE(NOW)");
                }
                else
                {
                    SetWhere(3, "DATEDIFF('d', DATA_TERMIN, NOW) > 0");
                }
            }
            else
            {
                SetWhere(3, "");
            }

            // Same pattern as slot 2: with both toggles on or both off, the else branch admits
            // sales and purchase documents together.
            if (optionNaleznosci.Check && !optionZobowiazania.Check)
            {
                SetWhere(4, DataFunctions.Alias("NAGLOWEK") + ".ID_DOKUMENT IN (" + Dokument.DokumentySprzedazy() + ")");
            }
            else if (!optionNaleznosci.Check && optionZobowiazania.Check)
            {
                SetWhere(4, DataFunctions.Alias("NAGLOWEK") + ".ID_DOKUMENT IN (" + Dokument.DokumentyZakupu() + ")");
            }
            else
            {
                SetWhere(4, "(" + DataFunctions.Alias("NAGLOWEK") + ".ID_DOKUMENT IN (" + Dokument.DokumentySprzedazy() + ") OR " + DataFunctions.Alias("NAGLOWEK") + ".ID_DOKUMENT IN (" + Dokument.DokumentyZakupu() + "))");
            }

            // Offer documents are excluded whatever the other toggles say.
            SetWhere(5, "NOT " + DataFunctions.Alias("NAGLOWEK") + ".ID_DOKUMENT IN (" + Dokument.DokumentyOferty() + ")");

            // A sort on NUMER, DATA_WYSTAWIENIA or a computed column is swapped for a real
            // expression with its direction written into the string. The user's choice is saved
            // first and restored after the query. Example: NUMER descending becomes
            // "DATA_WYSTAWIENIA DESC, ID_NAGLOWEK DESC" with SortDescending set to false.
            bool sortLocked = false;

            string sortColumn = this.SortColumn;
            bool sortDescending = this.SortDescending;

            // If the sort column is calculated column, use another column or expression to sort.
            if (this.SortColumn == "NUMER" || this.SortColumn == "DATA_WYSTAWIENIA")
            {
                // A sort by number or by issue date orders by issue date, and uses the header ID
                // as the tie-breaker.
                if (this.SortDescending)
                    this.SortColumn = "DATA_WYSTAWIENIA DESC, ID_NAGLOWEK DESC";
                else
                    this.SortColumn = "DATA_WYSTAWIENIA, ID_NAGLOWEK";

                // The direction is already part of the expression, so the flag is cleared for the
                // query.
                this.SortDescending = false;
                sortLocked = true;
            }
            else if (this.SortColumn == "ILOSC_DNI_PO_TERMINIE")
            {
                // The sort expression always uses the DATEDIFF('d', …) form, whatever the engine.
                if (this.SortDescending)
                    this.SortColumn = "IIF(DATEDIFF('d', DATA_TERMIN, NOW) > 0 AND NOT ROZLICZONY, DATEDIFF('d', DATA_TERMIN, NOW), NULL) DESC";
                else
                    this.SortColumn = "IIF(DATEDIFF('d', DATA_TERMIN, NOW) > 0 AND NOT ROZLICZONY, DATEDIFF('d', DATA_TERMIN, NOW), NULL)";

                this.SortDescending = false;
                sortLocked = true;
            }
            else if (this.SortColumn == "PO_TERMINIE")
            {
                if (this.SortDescending)
                    this.SortColumn = "DATA_TERMIN < NOW AND NOT ROZLICZONY DESC";
                else
                    this.SortColumn = "DATA_TERMIN < NOW AND NOT ROZLICZONY";

                this.SortDescending = false;
                sortLocked = true;
            }
            else if (this.SortColumn == "DOKUMENT_NAZWA")
            {
                if (this.SortDescending)
                    this.SortColumn = DataFunctions.Alias("DOKUMENT") + ".NAZWA DESC";
                else
                    this.SortColumn = DataFunctions.Alias("DOKUMENT") + ".NAZWA";

                this.SortDescending = false;
                sortLocked = true;
            }
            else if (this.SortColumn == "DATA_TERMIN2")
            {
                if (this.SortDescending)
                    this.SortColumn = "IIF(ZAPLACONO = TRUE, NULL, DATA_TERMIN) DESC";
                else
                    this.SortColumn = "IIF(ZAPLACONO = TRUE, NULL, DATA_TERMIN)";

                this.SortDescending = false;
                sortLocked = true;
            }
            else if (this.SortColumn == "DNI_TERMIN2")
            {
                if (this.SortDescending)
                    this.SortColumn = "IIF(ZAPLACONO = TRUE, NULL, DNI_TERMIN) DESC";
                else
                    this.SortColumn = "IIF(ZAPLACONO = TRUE, NULL, DNI_TERMIN)";

                this.SortDescending = false;
                sortLocked = true;
            }

            // Runs the query with the WHERE slots and the substituted sort in place.
            base.OpenGrid();

            // Restore the original sort state.
            if (sortLocked)
            {
                // Restoring the grid column name lets the next OpenGrid call match it in the
                // checks above again.
                this.SortColumn = sortColumn;
                this.SortDescending = sortDescending;
            }

            // The title follows the receivable/payable toggles after every open.
            UstawTytul();
        }

        /// <summary>
        /// Adds four printouts after the base creation has run.
        /// </summary>
        protected override void Create()
        {
            base.Create();

            this.AddPrint("Polecenie przelewu / wpłaty gotówkowej", typeof(WydrukPoleceniePrzelewuDokument), false, false);
            this.AddPrint("Dowód wpłaty / wypłaty", typeof(WydrukDokumentKasowyDokument), false, false);

            this.AddPrint("Wezwanie do zapłaty", typeof(WydrukWezwanieDoZaplaty), false, false);
            this.AddPrint("Nota odsetkowa", typeof(WydrukNotaOdsetkowa), false, false);
        }

        /// <summary>
        /// When both toggles are off, the method returns and leaves the previous title unchanged.
        /// In that case OpenGrid still shows both kinds of document.
        /// </summary>
        void UstawTytul()
        {
            string value;
            if (optionNaleznosci.Check && optionZobowiazania.Check)
                value = "Należności i zobowiązania";
            else if (optionNaleznosci.Check && !optionZobowiazania.Check)
                value = "Należności";
            else if (!optionNaleznosci.Check && optionZobowiazania.Check)
                value = "Zobowiązania";
            else
                return;

            Title = value;

        }

        /// <summary>
        /// Each handler flips its toggle, saves it before reopening so that the stored value
        /// matches what is shown, then calls Open so that OpenGrid rebuilds the WHERE slots.
        /// </summary>
        void PrzeterminowaneClick(object sender, EventArgs e)
        {
            optionPrzeterminowane.Check = !optionPrzeterminowane.Check;
            Settings.WriteBool(Name, "Przeterminowane", optionPrzeterminowane.Check);
            this.Open();
        }
        void NaleznosciClick(object sender, EventArgs e)
        {
            optionNaleznosci.Check = !optionNaleznosci.Check;
            Settings.WriteBool(Name, "Naleznosci", optionNaleznosci.Check);
            this.Open();
        }

        void ZobowiazaniaClick(object sender, EventArgs e)
        {
            optionZobowiazania.Check = !optionZobowiazania.Check;
            Settings.WriteBool(Name, "Zobowiazania", optionZobowiazania.Check);
            this.Open();
        }
        void RozliczoneClick(object sender, EventArgs e)
        {
            optionRozliczone.Check = !optionRozliczone.Check;
            Settings.WriteBool(Name, "Rozliczone", optionRozliczone.Check);
            this.Open();
        }

        void NierozliczoneClick(object sender, EventArgs e)
        {
            optionNierozliczone.Check = !optionNierozliczone.Check;
            Settings.WriteBool(Name, "Nierozliczone", optionNierozliczone.Check);
            this.Open();
        }


    }
}
