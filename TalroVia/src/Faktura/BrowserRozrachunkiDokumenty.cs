/*
 * Lists repayments from SPLATA, each joined to its document header in NAGLOWEK, either inside a
 * settlement editor or on its own. With an EditorRozrachunki, the grid gets currency-labelled
 * amount columns, a PLN sum and Add, Remove and Settle options that act through that editor.
 * Without one, the grid is read-only and AfterOpen reads the settlement's currency from
 * ROZRACHUNKI by FilterId. Adding opens a document picker filtered to the counterparty and
 * currency, then passes the chosen documents to the editor. Removing deletes SPLATA rows and
 * recalculates each affected header's repayments.
 */
using System;
using System.Data;
using Galnevex.Library;

namespace TalroVia.Faktura
{
    public class BrowserRozrachunkiDokumenty : Browser
    {
        /// <summary>
        /// Assigned at the end of the constructor. Null means standalone read-only mode. The click
        /// handlers dereference it, but their options are only added when it is not null.
        /// </summary>
        EditorRozrachunki rozrachunki;

        #region Konstruktor

        public BrowserRozrachunkiDokumenty(EditorRozrachunki rozrachunki)
        {
            TableName = "SPLATA";
            Title = "Spłaty";
            ImageFileName = "rozliczenia.png";
            SubTitle = "@KONTRAHENT_NAZWA z dnia @DATA";
            IsDelete = false;

            SQL.AppendLine("SELECT N.ID_NAGLOWEK, T1698943733.ID_SPLATA, N.NUMER, N.DATA_TERMIN, N.DO_ZAPLATY, N.DO_ZAPLATY_PLN, T1698943733.DATA, T1698943733.KWOTA, T1698943733.KWOTA_PLN, T1698943733.ID_ROZRACHUNKI FROM SPLATA T1698943733 LEFT OUTER JOIN NAGLOWEK N ON N.ID_NAGLOWEK = T1698943733.ID_NAGLOWEK");

            AddColumn("ID_ROZRACHUNKI");
            AddColumn("ID_NAGLOWEK");
            AddColumn("Data wystawienia", "DATA", GridColumnType.Date);
            AddColumn("Numer dokumentu", "NUMER", GridColumnType.Text);
            AddColumn("Termin płatności", "DATA_TERMIN", GridColumnType.Date);
            AddColumn("Do zapłaty [zł]", "DO_ZAPLATY_PLN", GridColumnType.Number);
            AddColumn("Kwota spłaty [zł]", "KWOTA_PLN", GridColumnType.Number);

            // Tests the parameter because the field is not assigned until the end of the
            // constructor. The captions built here are set again in AfterOpen.
            if (rozrachunki != null)
            {
                AddColumn("Do zapłaty [" + rozrachunki["WALUTA_SYMBOL"].AsString + "]", "DO_ZAPLATY", GridColumnType.Number);
                AddColumn("Kwota spłaty [" + rozrachunki["WALUTA_SYMBOL"].AsString + "]", "KWOTA", GridColumnType.Number);
                AddSum("Suma spłat", "KWOTA_PLN", "zł", "");
                AddOption(DodajDokumentClick, "Dodaj", "insert.png", "Dodaj dokument...", "Control, N", "Kliknij, aby dodać dokument...", false);
                AddOption(UsunDokumentClick, "Usuń", "delete.png", "Usuń dokument...", "Delete", "Kliknij, aby usunąć dokument...", false);
                AddOption(RozliczClick, "Rozlicz", "refresh.png", "Rozlicz automatycznie...", "Control, R", "Kliknij, aby automatycznie rozliczyć dokumenty...", true);
            }
            else
            {
                AddColumn("Do zapłaty", "DO_ZAPLATY", GridColumnType.Number);
                AddColumn("Kwota spłaty", "KWOTA", GridColumnType.Number);
                IsReadOnly = true;
            }
            this.rozrachunki = rozrachunki;
        }
        
        #endregion

        #region Tworzenie

        protected override void Create()
        {
            base.Create();
            // The transfer-order printout is registered only under WinForms. The cash-receipt
            // printout is registered in every case.
            if (Utils.IsWinForms)
                AddPrint("Polecenie przelewu / wpłaty gotówkowej", typeof(WydrukPoleceniePrzelewuDokument), false, false);
            AddPrint("Dowód wpłaty / wypłaty", typeof(WydrukDokumentKasowyDokument), false, false);
        }

        #endregion

        #region Metody

        public override void OpenGrid()
        {
            bool restoreSortColumn = false;
            string sortColumn = SortColumn;
            bool sortDescending = SortDescending;

            // Sorting by NUMER or DATA is replaced with the repayment date plus ID_SPLATA as a
            // tie-break. For example, descending becomes "DATA DESC, T1698943733.ID_SPLATA DESC".
            // The direction is written into the string, so SortDescending is cleared. Both
            // properties are restored after base.OpenGrid, which keeps the user's chosen column
            // and direction.
            if (SortColumn == "NUMER" || SortColumn == "DATA")
            {
                if (SortDescending)
                    SortColumn = "DATA DESC, T1698943733.ID_SPLATA DESC";
                else
                    SortColumn = "DATA, T1698943733.ID_SPLATA";

                SortDescending = false;
                restoreSortColumn = true;
            }

            base.OpenGrid();

            if (restoreSortColumn)
            {
                SortColumn = sortColumn;
                SortDescending = sortDescending;
            }
        }

        #endregion

        #region Zdarzenia

        public override void AfterOpen()
        {
            base.AfterOpen();

            bool plnVisible;

            if (rozrachunki != null)
            {
                // In editor mode the currency comes from the editor's current values, not the
                // database.
                plnVisible = rozrachunki["WALUTA_IDENTYFIKATOR"].AsString == "PLN";

                this["DO_ZAPLATY"].Caption = "Do zapłaty [" + rozrachunki["WALUTA_SYMBOL"].AsString + "]";
                this["KWOTA"].Caption = "Kwota spłaty [" + rozrachunki["WALUTA_SYMBOL"].AsString + "]";
            }
            else
            {
                // bierz z bazy
                var row = DataBase.TopSelect("*", "ROZRACHUNKI", "ID_ROZRACHUNKI = " + FilterId, "", "");

                // If no ROZRACHUNKI row matches FilterId, the code falls back to zł captions and
                // shows the PLN columns.
                if (row != null)
                {
                    plnVisible = row["WALUTA_IDENTYFIKATOR"].ToString() == "PLN";

                    this["DO_ZAPLATY"].Caption = "Do zapłaty [" + row["WALUTA_SYMBOL"].ToString() + "]";
                    this["KWOTA"].Caption = "Kwota spłaty [" + row["WALUTA_SYMBOL"].ToString() + "]";
                }
                else
                {
                    plnVisible = true;
                    this["DO_ZAPLATY"].Caption = "Do zapłaty [zł]";
                    this["KWOTA"].Caption = "Kwota spłaty [zł]";
                }
            }

            // jak jest PLN - to się pokazuje kwota w PLN, jak jest walucta - to się pokazuje waluta
            this["DO_ZAPLATY_PLN"].Visible = plnVisible;
            this["KWOTA_PLN"].Visible = plnVisible;
            this["DO_ZAPLATY"].Visible = !plnVisible;
            this["KWOTA"].Visible = !plnVisible;
        }

        void DodajDokumentClick(object sender, EventArgs e)
        {
            // A counterparty counts as given if it has either an ID or a NIP. Only a zero ID with
            // an empty NIP is rejected.
            if (rozrachunki["ID_KONTRAHENT"].AsLong == 0 && rozrachunki["KONTRAHENT_NIP"].AsString == "")
            {
                Controller.Warning("W celu dodania spłat musisz najpierw podać dane kontrahenta.");
                return;
            }

            // Both PRZYCHOD_PLN and ROZCHOD_PLN must not be zero. One non-zero amount is enough to
            // continue.
            if (rozrachunki["PRZYCHOD_PLN"].AsDecimal == 0 && rozrachunki["ROZCHOD_PLN"].AsDecimal == 0)
            {
                Controller.Warning("W celu dodania spłat musisz najpierw podać kwotę spłaty.");
                return;
            }

            BrowserDokumenty browser = new BrowserDokumenty();
            // Selects unsettled trade documents that either match the settlement's currency
            // without PLN_NA_WALUTOWYCH, or are in a foreign currency with PLN_NA_WALUTOWYCH set.
            // Quotes are doubled, and the string ends in " AND " so a counterparty condition can
            // be appended.
            string filter = "ROZLICZONY = FALSE AND T730393937.ID_DOKUMENT IN (" + Dokument.DokumentyHandlowe() + ") AND " +
                            "(WALUTA_IDENTYFIKATOR = '" + rozrachunki["WALUTA_IDENTYFIKATOR"].AsString.Replace("'", "''") + "' AND PLN_NA_WALUTOWYCH = FALSE OR " +
                            "WALUTA_IDENTYFIKATOR <> 'PLN' AND PLN_NA_WALUTOWYCH = TRUE) AND ";

            // Filters by ID_KONTRAHENT only when there is an ID and no NIP; otherwise it filters
            // by PLATNIK_NIP. For example, ID 5 with NIP "" gives "... AND ID_KONTRAHENT = 5".
            if (rozrachunki["ID_KONTRAHENT"].AsLong != 0 && rozrachunki["KONTRAHENT_NIP"].AsString == "")
                browser.SetWhere(2, filter + "ID_KONTRAHENT = " + rozrachunki["ID_KONTRAHENT"].AsLong);
            else
                browser.SetWhere(2, filter + "PLATNIK_NIP = '" + rozrachunki["KONTRAHENT_NIP"].AsString.Replace("'", "''") + "'");
            
            if (Controller.BrowserOpen(browser, true))
            {
                // The first selected row is the reference. Every row must match its PLATNIK_NIP
                // and KONTO, and the first mismatch shows a warning and returns before any
                // settling.
                string nip = browser.SelectedRows[0]["PLATNIK_NIP"].ToString();
                string konto = browser.SelectedRows[0]["KONTO"].ToString();

                foreach (DataRow row in browser.SelectedRows)
                if (nip != row["PLATNIK_NIP"].ToString())
                {
                    Controller.Warning("Wybrano dokumenty wystawione dla różnych kontrahentów.");
                    return;
                }
                else if (konto != row["KONTO"].ToString())
                {
                    Controller.Warning("Wybrane dokumenty mają wskazane różne numery kont bankowych do płatności.");
                    return;
                }

                // The editor settles the chosen documents. The grid is then reopened so the new
                // SPLATA rows appear.
                rozrachunki.RozliczDokumenty(browser.SelectedRows);
                Open();
            }
        }

        void UsunDokumentClick(object sender, EventArgs e)
        {
            // The wording of the confirmation depends on how many rows are selected. With nothing
            // selected, neither branch applies and nothing is deleted.
            if (SelectedCount == 1 && Controller.QuestionYesNo("Czy na pewno usunąć zaznaczony wpis?") ||
                SelectedCount >  1 && Controller.QuestionYesNo("Czy na pewno usunąć " + SelectedCount + " zaznaczonych wpisów?"))
            {
                var r = new Rozrachunki();

                foreach (DataRow row in SelectedRows)
                {
                    // The header ID is read before the delete. After each deletion, PrzeliczSplaty
                    // recalculates that header, so a header with several selected repayments is
                    // recalculated once per row.
                    var id = Utils.ToLong(row["ID_NAGLOWEK"]);
                    DataBase.Delete("SPLATA", Utils.ToLong(row["ID_SPLATA"]));
                    r.PrzeliczSplaty(id);
                }
                Open();
            }
        }

        void RozliczClick(object sender, EventArgs e)
        {
            // Automatic settlement is delegated to the editor's parameterless RozliczDokumenty.
            rozrachunki.RozliczDokumenty();
        }

        #endregion
    }
}
