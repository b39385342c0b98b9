/*
 * Three pairs of grid lists read PZ, WZ and RW documents into a form: in each pair, a header list
 * holds one row per picked document and a row list holds that document's positions. Each header
 * list gets its row list through the constructor. Its Wczytaj option opens a document picker
 * filtered by ID_DOKUMENT and passes the picked ids to DodajDokument, which copies NAGLOWEK
 * records into its own table and joined POZYCJA records into the row list's table. After a load,
 * and after an insert, update or delete in either list, the editor is cast to JPK_MAG_1 and
 * PodsumujEwidencje is called, so every list assumes that editor type. Row lists then call Open on
 * themselves.
 */
using System;

namespace TalroVia
{
    /// <summary>
    /// Header list for PZ documents, with table PZWartosc. A load also writes to the
    /// BrowserJPKFAMAG1PZWiersz it was given, so one pick of documents fills both grids at once.
    /// </summary>
    public class BrowserJPKFAMAG1PZZestawienie : ListaFormularza
    {
        // DODANIE LISTY DO ZESTAWIENIA

        BrowserJPKFAMAG1PZWiersz wiersze;

        /// <summary>
        /// The row list is stored, not created here, so the caller must pass the same instance the
        /// editor shows. DodajDokument writes straight into its DataTable.
        /// </summary>
        public BrowserJPKFAMAG1PZZestawienie(EdytorFormularzy edytor, BrowserJPKFAMAG1PZWiersz wiersze) : base(edytor)
        {
            this.wiersze = wiersze; // LISTA WIERSZY

        }

        /// <summary>
        /// Metoda Create
        /// </summary>
        protected override void Create()
        {
            this.TableName = "PZWartosc"; // NAZWA TABELI

            // These column names are the keys DodajDokument writes to. Renaming one here needs the
            // same change there, or the DataRow indexer throws for an unknown column.
            this.AddColumn("NumerPZ: Numer dokumentu PZ", "NumerPZ", Galnevex.Library.GridColumnType.TYP_STR);
            this.AddColumn("DataPZ: Data dokumentu PZ", "DataPZ", Galnevex.Library.GridColumnType.TYP_DAT);
            this.AddColumn("WartoscPZ: Wartość ogólna dokumentu PZ", "WartoscPZ", Galnevex.Library.GridColumnType.TYP_VAL);
            this.AddColumn("DataOtrzymaniaPZ: Data otrzymania towaru/materiału", "DataOtrzymaniaPZ", Galnevex.Library.GridColumnType.TYP_DAT);
            this.AddColumn("Dostawca: Dostawca towaru/materiału", "Dostawca", Galnevex.Library.GridColumnType.TYP_MEM);
            this.AddColumn("NumerFaPZ: Numer faktury lub specyfikacji dotyczącej przyjętego towaru/materiału", "NumerFaPZ", Galnevex.Library.GridColumnType.TYP_STR);
            this.AddColumn("DataFaPZ: Data faktury lub specyfikacji dotyczącej przyjętego towaru/materiału", "DataFaPZ", Galnevex.Library.GridColumnType.TYP_DAT);

            // PRZYCISK DO POBIERANIA DANYCH
            this.AddOption(new System.EventHandler(WybierzDokument), "Wczytaj", "dokumenty.png", "Wczytaj dokumenty...", "Control,D", "Kliknij, aby wczytać dokumenty...", false);

            // PODSUMOWANIE LISTY
            this.AddSum("Wartość dokumentów PZ", "WartoscPZ", "zł", "");

            this.IsPrint = false;
            this.IsReadOnly = true;

            // base.Create runs last, after the columns, the Wczytaj option, the WartoscPZ sum and
            // both flags are registered.
            base.Create();
        }

        /// <summary>
        /// METODA PODLĄCZONA DO PRZYCISKU DO POBIERANIA DANYCH
        /// </summary>
        private void WybierzDokument(object sender, System.EventArgs e)
        {
            // TWORZYMY BROWSER DOKUMENTÓW MAGAZYNOWYCH I FILTRUJEMY PO PZ
            TalroVia.Faktura.BrowserDokumentyMagazynowe browser = new Faktura.BrowserDokumentyMagazynowe();
            // The picker is limited to the ID_DOKUMENT pair 25 and 257. The WZ and RW lists pass
            // other pairs, and that filter is the only difference between the three pickers.
            browser.SetWhere(16, "T730393937.ID_DOKUMENT IN (25, 257)");
            // Only a true result from BrowserOpen leads to loading. Otherwise the handler ends and
            // both grids stay as they were.
            bool open = Galnevex.Library.Controller.BrowserOpen(browser, true);
            if (open == true)
            {
                // SelectedRowsIds arrives as one string and becomes the IN list of both queries.
                // If it holds "12, 15", the header query filters on ID_NAGLOWEK IN (12, 15).
                this.DodajDokument(browser.SelectedRowsIds);
                browser = null;
            }
        }

        /// <summary>
        /// METODA DODAJĄCA RZĄDKI DO GRIDU POPRZEZ POBRANIE DANYCH Z TABEL NAGLOWEK I POZYCJA
        /// </summary>
        public void DodajDokument(string ids)
        {
            // ids is pasted into SQL text, so null becomes an empty string and every character
            // other than a digit, comma or space is dropped. For example, "12, 15\r\n" becomes
            // "12, 15".
            ids = System.Text.RegularExpressions.Regex.Replace(ids ?? "", "[^0-9, ]", "");

            // WYLISTOWANIE WYKONANIA ZESTAWIENIA
            foreach (System.Data.DataRow row in Galnevex.Library.DataBase.Select("*", "NAGLOWEK", "ID_NAGLOWEK IN (" + ids + ")", "DATA_WYSTAWIENIA, ID_NAGLOWEK", "", 0, 0).Rows)
            {
                // Each NAGLOWEK record gives one header row, in DATA_WYSTAWIENIA then ID_NAGLOWEK
                // order. Rows are appended, so rows from earlier loads stay in the table.
                System.Data.DataRow drow = this.DataTable.NewRow();
                drow["NumerPZ"] = row["NUMER"];
                drow["DataPZ"] = Galnevex.Library.Utils.ToDateString(row["DATA_WYSTAWIENIA"]);
                // The net PLN sum goes into WartoscPZ, the column that the AddSum total in Create
                // adds up.
                drow["WartoscPZ"] = row["SUMA_NETTO_PLN"];
                // DataOtrzymaniaPZ comes from DATA_SPRZEDAZY, the same field the position query
                // below sorts on.
                drow["DataOtrzymaniaPZ"] = Galnevex.Library.Utils.ToDateString(row["DATA_SPRZEDAZY"]);
                drow["Dostawca"] = row["PLATNIK_NAZWA"];
                this.DataTable.Rows.Add(drow);
            }

            // WYPISANIE WIERSZY DO ZESTAWIEN POPRZEZ POŁĄCZENIE TABEL POZYCJA I NAGLOWEK
            foreach (System.Data.DataRow row in Galnevex.Library.DataBase.Select("P.*, N.*", "POZYCJA P LEFT OUTER JOIN NAGLOWEK N ON P.ID_NAGLOWEK = N.ID_NAGLOWEK", "N.ID_NAGLOWEK IN (" + ids + ")", "N.DATA_SPRZEDAZY, P.LP", "", 0, 0).Rows)
            {
                // Each POZYCJA record of the chosen headers becomes one row in the row list's
                // table, ordered by the header's DATA_SPRZEDAZY and then the position's LP. The
                // header grid above is ordered by issue date instead.
                System.Data.DataRow row2 = this.wiersze.DataTable.NewRow();
                // Numer2PZ carries the document number onto every position row, because the row
                // list holds positions of all loaded documents in one table.
                row2["Numer2PZ"] = row["NUMER"];
                row2["KodTowaruPZ"] = row["KOD"];
                row2["NazwaTowaruPZ"] = row["NAZWA"];
                row2["IloscPrzyjetaPZ"] = row["ILOSC"];
                row2["JednostkaMiaryPZ"] = row["JM_IDENTYFIKATOR"];
                row2["CenaJednPZ"] = row["CENA"];
                // The position value is copied as stored in WARTOSC_NETTO. It is not recomputed
                // from IloscPrzyjetaPZ times CenaJednPZ.
                row2["WartoscPozycjiPZ"] = row["WARTOSC_NETTO"];
                this.wiersze.DataTable.Rows.Add(row2);
            }

            (this.Edytor as JPK_MAG_1).PodsumujEwidencje();
        }



        /// <summary>
        /// Na wstawienie i aktualizacje zestawienia
        /// </summary>
        public override void AfterInsertUpdate()
        {
            (this.Edytor as JPK_MAG_1).PodsumujEwidencje();
        }


        /// <summary>
        /// Na usunięcie zestawienia
        /// </summary>
        public override void AfterDelete()
        {
            (this.Edytor as JPK_MAG_1).PodsumujEwidencje();
        }
    }


    /// <summary>
    /// Position list for PZ, filled by BrowserJPKFAMAG1PZZestawienie.DodajDokument rather than
    /// through a picker of its own. Unlike the header list, it sets neither the read-only nor the
    /// print flag.
    /// </summary>
    public class BrowserJPKFAMAG1PZWiersz : ListaFormularza
    {
        /// <summary>
        /// UTWORZENIE LISTY WIERSZA, STAN(CONSTRUCTOR KLASY)
        /// </summary>
        public BrowserJPKFAMAG1PZWiersz(EdytorFormularzy edytor) : base(edytor)
        {
        }

        /// <summary>
        /// METODA CREATE
        /// </summary>
        protected override void Create()
        {
            this.TableName = "PZWiersz";

            // These names must match the keys row2 is indexed with in the PZ header list's
            // DodajDokument.
            this.AddColumn("Numer2PZ: Numer dokumentu PZ", "Numer2PZ", Galnevex.Library.GridColumnType.TYP_STR);
            this.AddColumn("KodTowaruPZ: Kod towaru/materiału/opakowania", "KodTowaruPZ", Galnevex.Library.GridColumnType.TYP_STR);
            this.AddColumn("NazwaTowaruPZ: Nazwa towaru/materiału/opakowania", "NazwaTowaruPZ", Galnevex.Library.GridColumnType.TYP_MEM);
            this.AddColumn("IloscPrzyjetaPZ: Ilość przyjęta", "IloscPrzyjetaPZ", Galnevex.Library.GridColumnType.TYP_VAL);
            this.AddColumn("JednostkaMiaryPZ: Jednostka miary", "JednostkaMiaryPZ", Galnevex.Library.GridColumnType.TYP_STR);
            this.AddColumn("CenaJednPZ: Cena towaru/materiału/opakowania", "CenaJednPZ", Galnevex.Library.GridColumnType.TYP_VAL);
            this.AddColumn("WartoscPozycjiPZ: Wartość towaru/materiału/opakowania", "WartoscPozycjiPZ", Galnevex.Library.GridColumnType.TYP_VAL);

            // The columns are registered before base.Create, in the same order as in the header
            // lists.
            base.Create();
        }

        /// <summary>
        /// Na wstawienie/aktualizacje wiersza
        /// </summary>
        public override void AfterInsertUpdate()
        {
            (this.Edytor as JPK_MAG_1).PodsumujEwidencje();
            // After an insert or update, the editor's PodsumujEwidencje runs first and then this
            // list's own Open. The header lists do only the first step.
            this.Open();
        }

        /// <summary>
        /// Na usuniecie wiersza
        /// </summary>
        public override void AfterDelete()
        {
            (this.Edytor as JPK_MAG_1).PodsumujEwidencje();
            // A delete takes the same two steps in the same order: the editor's PodsumujEwidencje,
            // then Open on this list.
            this.Open();
        }

    }


    /// <summary>
    /// Header list for WZ documents. It follows the same steps and queries as the PZ list but
    /// writes to WZWartosc and to the WZ row list, with recipient and issue-date column names.
    /// </summary>
    public class BrowserJPKFAMAG1WZZestawienie : ListaFormularza
    {
        // DODANIE LISTY DO ZESTAWIENIA WZ

        BrowserJPKFAMAG1WZWiersz wiersze;

        /// <summary>
        /// Takes the WZ row list that DodajDokument below fills with positions.
        /// </summary>
        public BrowserJPKFAMAG1WZZestawienie(EdytorFormularzy edytor, BrowserJPKFAMAG1WZWiersz wiersze) : base(edytor)
        {
            this.wiersze = wiersze; // LISTA WIERSZY WZ

        }

        /// <summary>
        /// Same set-up order as the PZ list: columns, the Wczytaj option, the WartoscWZ sum, the
        /// flags, then base.Create.
        /// </summary>
        protected override void Create()
        {
            this.TableName = "WZWartosc"; // NAZWA TABELI

            this.AddColumn("NumerWZ: Numer dokumentu WZ", "NumerWZ", Galnevex.Library.GridColumnType.TYP_STR);
            this.AddColumn("DataWZ: Data dokumentu WZ", "DataWZ", Galnevex.Library.GridColumnType.TYP_DAT);
            this.AddColumn("WartoscWZ: Wartość dokumentu WZ", "WartoscWZ", Galnevex.Library.GridColumnType.TYP_VAL);
            this.AddColumn("DataWydaniaWZ: Data wydania towaru/materiału", "DataWydaniaWZ", Galnevex.Library.GridColumnType.TYP_DAT);
            this.AddColumn("OdbiorcaWZ: Odbiorca towaru/materiału", "OdbiorcaWZ", Galnevex.Library.GridColumnType.TYP_MEM);
            this.AddColumn("NumerFaWZ: Numer faktury lub specyfikacji dotyczącej wydanego towaru/materiału", "NumerFaWZ", Galnevex.Library.GridColumnType.TYP_STR);
            this.AddColumn("DataFaWZ: Data faktury lub specyfikacji dotyczącej wydanego towaru/materiału", "DataFaWZ", Galnevex.Library.GridColumnType.TYP_DAT);

            // PRZYCISK DO POBIERANIA DANYCH
            this.AddOption(new System.EventHandler(WybierzDokument), "Wczytaj", "dokumenty.png", "Wczytaj dokumenty...", "Control,D", "Kliknij, aby wczytać dokumenty...", false);

            // PODSUMOWANIE LISTY
            this.AddSum("Wartość dokumentów WZ", "WartoscWZ", "zł", "");

            this.IsPrint = false;
            this.IsReadOnly = true;

            base.Create();
        }

        /// <summary>
        /// METODA PODLĄCZONA DO PRZYCISKU DO POBIERANIA DANYCH
        /// </summary>
        private void WybierzDokument(object sender, System.EventArgs e)
        {
            // TWORZYMY BROWSER DOKUMENTÓW MAGAZYNOWYCH I FILTRUJEMY PO WZ
            TalroVia.Faktura.BrowserDokumentyMagazynowe browser = new Faktura.BrowserDokumentyMagazynowe();
            // Only this ID_DOKUMENT pair differs from the PZ and RW pickers. The picked ids then
            // take the same path into DodajDokument.
            browser.SetWhere(16, "T730393937.ID_DOKUMENT IN (24, 256)");
            bool open = Galnevex.Library.Controller.BrowserOpen(browser, true);
            if (open == true)
            {
                // As in the PZ list, nothing is loaded unless BrowserOpen returned true.
                this.DodajDokument(browser.SelectedRowsIds);
                browser = null;
            }
        }

        /// <summary>
        /// METODA DODAJĄCA RZĄDKI DO GRIDU POPRZEZ POBRANIE DANYCH Z TABEL NAGLOWEK I POZYCJA
        /// </summary>
        public void DodajDokument(string ids)
        {
            // Same filtering as in the PZ list: null becomes empty, and anything but digits,
            // commas and spaces is removed before ids goes into both IN clauses.
            ids = System.Text.RegularExpressions.Regex.Replace(ids ?? "", "[^0-9, ]", "");

            // WYLISTOWANIE WYKONANIA ZESTAWIENIA
            foreach (System.Data.DataRow row in Galnevex.Library.DataBase.Select("*", "NAGLOWEK", "ID_NAGLOWEK IN (" + ids + ")", "DATA_WYSTAWIENIA, ID_NAGLOWEK", "", 0, 0).Rows)
            {
                System.Data.DataRow drow = this.DataTable.NewRow();
                // Header rows are appended in DATA_WYSTAWIENIA then ID_NAGLOWEK order, keeping any
                // rows from earlier loads.
                drow["NumerWZ"] = row["NUMER"];
                drow["DataWZ"] = Galnevex.Library.Utils.ToDateString(row["DATA_WYSTAWIENIA"]);
                drow["WartoscWZ"] = row["SUMA_NETTO_PLN"];
                drow["DataWydaniaWZ"] = Galnevex.Library.Utils.ToDateString(row["DATA_SPRZEDAZY"]);
                // OdbiorcaWZ takes PLATNIK_NAZWA, the same field the PZ list stores as Dostawca.
                drow["OdbiorcaWZ"] = row["PLATNIK_NAZWA"];
                this.DataTable.Rows.Add(drow);
            }

            // WYPISANIE WIERSZY DO ZESTAWIEN POPRZEZ POŁĄCZENIE TABEL POZYCJA I NAGLOWEK
            foreach (System.Data.DataRow row in Galnevex.Library.DataBase.Select("P.*, N.*", "POZYCJA P LEFT OUTER JOIN NAGLOWEK N ON P.ID_NAGLOWEK = N.ID_NAGLOWEK", "N.ID_NAGLOWEK IN (" + ids + ")", "N.DATA_SPRZEDAZY, P.LP", "", 0, 0).Rows)
            {
                // Position rows go into the WZ row list's table under WZ column names, so a rename
                // in BrowserJPKFAMAG1WZWiersz.Create must be repeated here.
                System.Data.DataRow row2 = this.wiersze.DataTable.NewRow();
                row2["Numer2WZ"] = row["NUMER"];
                row2["KodTowaruWZ"] = row["KOD"];
                row2["NazwaTowaruWZ"] = row["NAZWA"];
                // ILOSC fills IloscWydanaWZ here, where the PZ list fills IloscPrzyjetaPZ; the
                // source column is the same.
                row2["IloscWydanaWZ"] = row["ILOSC"];
                row2["JednostkaMiaryWZ"] = row["JM_IDENTYFIKATOR"];
                row2["CenaJednWZ"] = row["CENA"];
                row2["WartoscPozycjiWZ"] = row["WARTOSC_NETTO"];
                this.wiersze.DataTable.Rows.Add(row2);
            }

            (this.Edytor as JPK_MAG_1).PodsumujEwidencje();
        }



        /// <summary>
        /// Na wstawienie i aktualizacje zestawienia
        /// </summary>
        public override void AfterInsertUpdate()
        {
            (this.Edytor as JPK_MAG_1).PodsumujEwidencje();
        }


        /// <summary>
        /// Na usunięcie zestawienia
        /// </summary>
        public override void AfterDelete()
        {
            (this.Edytor as JPK_MAG_1).PodsumujEwidencje();
        }
    }

    /// <summary>
    /// WZ position list, filled from BrowserJPKFAMAG1WZZestawienie.DodajDokument. The column names
    /// it registers are the keys that method writes.
    /// </summary>
    public class BrowserJPKFAMAG1WZWiersz : ListaFormularza
    {
        /// <summary>
        /// UTWORZENIE LISTY WIERSZA, STAN(CONSTRUCTOR KLASY)
        /// </summary>
        public BrowserJPKFAMAG1WZWiersz(EdytorFormularzy edytor) : base(edytor)
        {
        }

        /// <summary>
        /// METODA CREATE
        /// </summary>
        protected override void Create()
        {
            this.TableName = "WZWiersz";

            this.AddColumn("Numer2WZ: Numer dokumentu WZ", "Numer2WZ", Galnevex.Library.GridColumnType.TYP_STR);
            this.AddColumn("KodTowaruWZ: Kod towaru/materiału/opakowania", "KodTowaruWZ", Galnevex.Library.GridColumnType.TYP_STR);
            this.AddColumn("NazwaTowaruWZ: Nazwa towaru/materiału/opakowania", "NazwaTowaruWZ", Galnevex.Library.GridColumnType.TYP_MEM);
            this.AddColumn("IloscWydanaWZ: Ilość wydana", "IloscWydanaWZ", Galnevex.Library.GridColumnType.TYP_VAL);
            this.AddColumn("JednostkaMiaryWZ: Jednostka miary", "JednostkaMiaryWZ", Galnevex.Library.GridColumnType.TYP_STR);
            this.AddColumn("CenaJednWZ: Cena towaru/materiału/opakowania", "CenaJednWZ", Galnevex.Library.GridColumnType.TYP_VAL);
            this.AddColumn("WartoscPozycjiWZ: Wartość towaru/materiału/opakowania", "WartoscPozycjiWZ", Galnevex.Library.GridColumnType.TYP_VAL);

            base.Create();
        }

        /// <summary>
        /// Na wstawienie/aktualizacje wiersza
        /// </summary>
        public override void AfterInsertUpdate()
        {
            (this.Edytor as JPK_MAG_1).PodsumujEwidencje();
            // Recount through the editor first, then reopen this list, as the PZ row list does.
            this.Open();
        }

        /// <summary>
        /// Na usniecie wiersza
        /// </summary>
        public override void AfterDelete()
        {
            (this.Edytor as JPK_MAG_1).PodsumujEwidencje();
            // Delete follows the same two steps as insert and update.
            this.Open();
        }

    }

    /// <summary>
    /// Header list for RW documents, built like the PZ and WZ lists but with SkadRW and DokadRW
    /// place columns instead of partner and invoice columns.
    /// </summary>
    public class BrowserJPKFAMAG1RWZestawienie : ListaFormularza
    {
        // DODANIE LISTY DO ZESTAWIENIA RW

        BrowserJPKFAMAG1RWWiersz wiersze;

        /// <summary>
        /// Takes the RW row list that DodajDokument fills with positions.
        /// </summary>
        public BrowserJPKFAMAG1RWZestawienie(EdytorFormularzy edytor, BrowserJPKFAMAG1RWWiersz wiersze) : base(edytor)
        {
            this.wiersze = wiersze; // LISTA WIERSZY RW

        }

        protected override void Create()
        {
            this.TableName = "RWWartosc"; // NAZWA TABELI

            // DodajDokument writes NumerRW, DataRW, WartoscRW and DataWydaniaRW by these exact
            // names.
            this.AddColumn("NumerRW: Numer dokumentu RW", "NumerRW", Galnevex.Library.GridColumnType.TYP_STR);
            this.AddColumn("DataRW: Data dokumentu RW", "DataRW", Galnevex.Library.GridColumnType.TYP_DAT);
            this.AddColumn("WartoscRW: Wartość dokumentu RW", "WartoscRW", Galnevex.Library.GridColumnType.TYP_VAL);
            this.AddColumn("DataWydaniaRW: Data wydania towaru/materiału", "DataWydaniaRW", Galnevex.Library.GridColumnType.TYP_DAT);
            this.AddColumn("SkadRW: Miejsce wydania towaru/materiału", "SkadRW", Galnevex.Library.GridColumnType.TYP_MEM);
            this.AddColumn("DokadRW: Miejsce przeznaczenia towaru/materiału", "DokadRW", Galnevex.Library.GridColumnType.TYP_MEM);

            // PRZYCISK DO POBIERANIA DANYCH
            this.AddOption(new System.EventHandler(WybierzDokument), "Wczytaj", "dokumenty.png", "Wczytaj dokumenty...", "Control,D", "Kliknij, aby wczytać dokumenty...", false);

            // PODSUMOWANIE LISTY
            this.AddSum("Wartość dokumentów RW", "WartoscRW", "zł", "");

            this.IsPrint = false;
            this.IsReadOnly = true;

            // As in the other header lists, base.Create comes after every column, the option, the
            // sum and the flags.
            base.Create();
        }

        /// <summary>
        /// METODA PODLĄCZONA DO PRZYCISKU DO POBIERANIA DANYCH
        /// </summary>
        private void WybierzDokument(object sender, System.EventArgs e)
        {
            // TWORZYMY BROWSER DOKUMENTÓW MAGAZYNOWYCH I FILTRUJEMY PO RW
            TalroVia.Faktura.BrowserDokumentyMagazynowe browser = new Faktura.BrowserDokumentyMagazynowe();
            // The RW picker uses its own ID_DOKUMENT pair. Everything after selection follows the
            // PZ path.
            browser.SetWhere(16, "T730393937.ID_DOKUMENT IN (60, 258)");
            bool open = Galnevex.Library.Controller.BrowserOpen(browser, true);
            if (open == true)
            {
                // The picked ids are loaded only when BrowserOpen returned true.
                this.DodajDokument(browser.SelectedRowsIds);
                browser = null;
            }
        }

        /// <summary>
        /// METODA DODAJĄCA RZĄDKI DO GRIDU POPRZEZ POBRANIE DANYCH Z TABEL NAGLOWEK I POZYCJA
        /// </summary>
        public void DodajDokument(string ids)
        {
            // Same reduction of ids to digits, commas and spaces as in the PZ and WZ lists, with
            // null treated as empty.
            ids = System.Text.RegularExpressions.Regex.Replace(ids ?? "", "[^0-9, ]", "");

            // WYLISTOWANIE WYKONANIA ZESTAWIENIA
            foreach (System.Data.DataRow row in Galnevex.Library.DataBase.Select("*", "NAGLOWEK", "ID_NAGLOWEK IN (" + ids + ")", "DATA_WYSTAWIENIA, ID_NAGLOWEK", "", 0, 0).Rows)
            {
                // RW header rows take the same NAGLOWEK fields for number, dates and net value as
                // the PZ and WZ lists, in the same issue-date order.
                System.Data.DataRow drow = this.DataTable.NewRow();
                drow["NumerRW"] = row["NUMER"];
                drow["DataRW"] = Galnevex.Library.Utils.ToDateString(row["DATA_WYSTAWIENIA"]);
                drow["WartoscRW"] = row["SUMA_NETTO_PLN"];
                drow["DataWydaniaRW"] = Galnevex.Library.Utils.ToDateString(row["DATA_SPRZEDAZY"]);
                this.DataTable.Rows.Add(drow);
            }

            // WYPISANIE WIERSZY DO ZESTAWIEN POPRZEZ POŁĄCZENIE TABEL POZYCJA I NAGLOWEK
            foreach (System.Data.DataRow row in Galnevex.Library.DataBase.Select("P.*, N.*", "POZYCJA P LEFT OUTER JOIN NAGLOWEK N ON P.ID_NAGLOWEK = N.ID_NAGLOWEK", "N.ID_NAGLOWEK IN (" + ids + ")", "N.DATA_SPRZEDAZY, P.LP", "", 0, 0).Rows)
            {
                // RW positions use the same join and DATA_SPRZEDAZY, LP ordering as the other
                // lists and are appended to the RW row list's table.
                System.Data.DataRow row2 = this.wiersze.DataTable.NewRow();
                row2["Numer2RW"] = row["NUMER"];
                row2["KodTowaruRW"] = row["KOD"];
                row2["NazwaTowaruRW"] = row["NAZWA"];
                // ILOSC goes into IloscWydanaRW, which must match the name registered in
                // BrowserJPKFAMAG1RWWiersz.Create.
                row2["IloscWydanaRW"] = row["ILOSC"];
                row2["JednostkaMiaryRW"] = row["JM_IDENTYFIKATOR"];
                row2["CenaJednRW"] = row["CENA"];
                row2["WartoscPozycjiRW"] = row["WARTOSC_NETTO"];
                this.wiersze.DataTable.Rows.Add(row2);
            }

            (this.Edytor as JPK_MAG_1).PodsumujEwidencje();
        }



        /// <summary>
        /// Na wstawienie i aktualizacje zestawienia
        /// </summary>
        public override void AfterInsertUpdate()
        {
            (this.Edytor as JPK_MAG_1).PodsumujEwidencje();
        }


        /// <summary>
        /// Na usunięcie zestawienia
        /// </summary>
        public override void AfterDelete()
        {
            (this.Edytor as JPK_MAG_1).PodsumujEwidencje();
        }
    }

    /// <summary>
    /// RW position list, filled from BrowserJPKFAMAG1RWZestawienie.DodajDokument rather than edited
    /// through a picker.
    /// </summary>
    public class BrowserJPKFAMAG1RWWiersz : ListaFormularza
    {
        /// <summary>
        /// UTWORZENIE LISTY WIERSZA, STAN(CONSTRUCTOR KLASY)
        /// </summary>
        public BrowserJPKFAMAG1RWWiersz(EdytorFormularzy edytor) : base(edytor)
        {
        }

        /// <summary>
        /// METODA CREATE
        /// </summary>
        protected override void Create()
        {
            // The columns below must keep the names the RW header list's DodajDokument indexes
            // row2 with.
            this.TableName = "RWWiersz";

            this.AddColumn("Numer2RW: Numer dokumentu RW", "Numer2RW", Galnevex.Library.GridColumnType.TYP_STR);
            this.AddColumn("KodTowaruRW: Kod towaru/materiału/opakowania", "KodTowaruRW", Galnevex.Library.GridColumnType.TYP_STR);
            this.AddColumn("NazwaTowaruRW: Nazwa towaru/materiału/opakowania", "NazwaTowaruRW", Galnevex.Library.GridColumnType.TYP_MEM);
            this.AddColumn("IloscWydanaRW: Ilość wydana", "IloscWydanaRW", Galnevex.Library.GridColumnType.TYP_VAL);
            this.AddColumn("JednostkaMiaryRW: Jednostka miary", "JednostkaMiaryRW", Galnevex.Library.GridColumnType.TYP_STR);
            this.AddColumn("CenaJednRW: Cena towaru/materiału/opakowania", "CenaJednRW", Galnevex.Library.GridColumnType.TYP_VAL);
            this.AddColumn("WartoscPozycjiRW: Wartość towaru/materiału/opakowania", "WartoscPozycjiRW", Galnevex.Library.GridColumnType.TYP_VAL);

            base.Create();
        }

        /// <summary>
        /// Na wstawienie/aktualizacje wiersza
        /// </summary>
        public override void AfterInsertUpdate()
        {
            (this.Edytor as JPK_MAG_1).PodsumujEwidencje();
            // Recount through the editor, then Open this list, in that order.
            this.Open();
        }

        /// <summary>
        /// Na usniecie wiersza
        /// </summary>
        public override void AfterDelete()
        {
            (this.Edytor as JPK_MAG_1).PodsumujEwidencje();
            // A delete recounts and reopens in the same order as an insert or update.
            this.Open();
        }

    }
}
