/*
 * Maintains the KSIEGA table of income, cost and stock-count entries, through a list view
 * (BrowserKsiega) and a record editor (EditorKsiega). The view builds its grid columns, recomputes
 * running year-to-date totals each time it opens, and checks for closed accounting periods before
 * deleting, pasting or renumbering rows. Delete saves a small record of each selected row in
 * usuwaneWpisy, and AfterDelete uses those records once the rows are gone, so the two calls must
 * run in that order. The editor picks its fields by RODZAJ (1, 2 or 3, as offered in its choice
 * list), fills defaults, derives totals, saves the row, and then keeps the linked VAT record in
 * step.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using Galnevex.Library;

namespace TalroVia.Ksiegowosc
{
    /// <summary>
    /// Grid over KSIEGA whose rows open in EditorKsiega; menu actions are added only when the view
    /// is not simplified.
    /// </summary>
    public class BrowserKsiega : WidokKsiegowy
    {
        /// <summary>
        /// Filled by Delete and read and cleared by AfterDelete; null means there is no pending
        /// follow-up work, including after Delete stops on a closed period.
        /// </summary>
        private List<UsuwanyWpis> usuwaneWpisy;

        public BrowserKsiega()
        {
            Title = "Księga";
            ImageFileName = "ksiega.png";
            Editor = typeof(EditorKsiega);
        }

        protected override void Create()
        {
            // Rows with RODZAJ 3, the "Spis z natury" choice in the editor, are kept out of the
            // grid's column sums.
            WarunekSumy = "RODZAJ <> 3";
            UstawDane("KSIEGA", "DATA_UJECIA", "DATA", 3, true, true);
            AddColumn("Lp", "LP", GridColumnType.Sequential);
            AddColumn("Data ujęcia", "DATA_UJECIA", GridColumnType.Date);
            AddColumn("Data zdarzenia", "DATA", GridColumnType.Date);
            AddColumn("Numer dowodu", "NUMER", GridColumnType.String);
            AddColumn("Numer KSeF", "KSEF", GridColumnType.String);
            AddColumn("NIP", "NIP", GridColumnType.String);
            AddColumn("Nazwa kontrahenta", "FIRMA", GridColumnType.Text);
            AddColumn("Adres kontrahenta", "ADRES", GridColumnType.Text);
            AddColumn("Wartość sprzedaży [zł]", "SPRZEDAZ", GridColumnType.Currency);
            AddColumn("Pozostałe przychody [zł]", "SPRZEDAZ_INNE", GridColumnType.Currency);
            AddColumn("Razem przychód [zł]", "RAZEM_PRZYCHOD", GridColumnType.Currency);
            AddColumn("Zakup towarów i materiałów [zł]", "ZAKUP", GridColumnType.Currency);
            AddColumn("Koszty zakupu [zł]", "ZAKUP_KOSZTY", GridColumnType.Currency);
            AddColumn("Wynagrodzenia [zł]", "WYNAGRODZENIA", GridColumnType.Currency);
            AddColumn("Pozostałe wydatki [zł]", "WYDATKI", GridColumnType.Currency);
            AddColumn("Razem wydatki [zł]", "RAZEM_WYDATKI", GridColumnType.Currency);
            // The Kolumna15 setting supplies the label for the optional expense column; when it is
            // empty, WYDATKI_INNE is still registered by name only, like the data-only columns
            // further down.
            string wydatkiInne = Settings.ReadString("Ksiega", "Kolumna15", "");
            if (!string.IsNullOrEmpty(wydatkiInne))
                AddColumn(wydatkiInne + " [zł]", "WYDATKI_INNE", GridColumnType.Currency);
            else
                AddColumn("WYDATKI_INNE");
            AddColumn("Koszt badań [zł]", "BADANIA_KOSZT", GridColumnType.Currency);
            AddColumn("Opis kosztu badań", "BADANIA_OPIS", GridColumnType.String);
            AddColumn("Opis zdarzenia", "OPIS", GridColumnType.Text);
            AddColumn("Uwagi", "UWAGI", GridColumnType.String);
            AddColumn("Status VAT", "ID_REJESTRVAT", GridColumnType.String);
            AddColumn("ID_KONTRAHENT");
            AddColumn("RODZAJ");
            AddColumn("RODZAJ_ZDARZENIA");
            AddColumn("INWENTARYZACJA");
            AddColumn("ZAPLACONO");
            AddColumn("DATA_TERMIN");
            AddColumn("PROCENT_KOSZTU");
            // Only these columns show by default; the rest stay available to the user.
            SetDefaultVisible("LP, DATA_UJECIA, DATA, NUMER, KSEF, FIRMA, RAZEM_PRZYCHOD, ZAKUP, ZAKUP_KOSZTY, WYNAGRODZENIA, RAZEM_WYDATKI, OPIS, ID_REJESTRVAT");
            base.Create();
            // In the simplified view only printing is offered, without the bookkeeping actions.
            if (!JestWidokUproszczony)
            {
                AddOptionSeparator();
                AddOption(WartosciPoczatkoweClick, "Wartości", "ksiega.png", "Ustaw wartości początkowe dla księgi...", "Control,W", "Kliknij, aby ustawić wartości początkowe dla księgi...", false);
                AddOption(PrzenumerujClick, "Zmień LP", "ksiega.png", "Przenumeruj wpisy księgi...", "Control,L", "Kliknij, aby przenumerować wpisy księgi...", false);
                AddOptionSeparator();
                AddOption(ImportClick, "Import", "ksiega.png", "Pobierz zewnętrzne dane z pliku...", "Control,I", "Kliknij, aby pobrać zewnętrzne dane z pliku...", false);
                AddOption(UtworzJPKClick, "Utwórz JPK", "ksiega.png", "Utwórz Jednolity Plik Kontrolny JPK_PKPIR...", "Control,J", "Kliknij, aby utworzyć JPK_PKPIR...", false);
                AddOption(RejestrJPKClick, "Rejestr JPK", "ksiega.png", "Rejestr wysłanych dokumentów...", "", "Kliknij, aby otworzyć rejestr wysłanych dokumentów...", false);
                AddOptionSeparator();
                AddOption(PobierzKSeFClick, "Pobierz KSeF", "ksiega.png", "Pobierz dane z Krajowego Systemu e-Faktur...", "Control,K", "Kliknij, aby pobrać dane z KSeF...", false);
                AddOption(PodgladKSeFClick, "Podgląd KSeF", "ksiega.png", "Podgląd dokumentu z KSeF...", "", "Kliknij, aby wyświetlić dokument z KSeF...", true);
                AddOptionSeparator();
                AddOption(InneDokumentyKontrahentaClick, "Pozostałe", "ksiega.png", "Pokaż inne dokumenty kontrahenta...", "Control,D", "Kliknij, aby wyświetlić inne dokumenty tego kontrahenta...", true);
            }
            AddPrint("Podatkowa księga przychodów i rozchodów", DrukujSzczegoly, true, false);
            AddPrint("Zbiorcze podsumowanie podatkowej księgi przychodów i rozchodów", DrukujZbiorcze, false, false);
        }

        /// <summary>
        /// Replaces two raw values with display text. An LP of 0 shows as blank. ID_REJESTRVAT
        /// shows as a status: 57 gives "Zaksięgowano", and 0 or a negative value gives
        /// "Niezaksięgowano". The Columns.Contains checks let rows from tables without these
        /// columns fall through to the base formatting.
        /// </summary>
        public override string RowValueAsString(DataRow dataRow, string columnName)
        {
            if (columnName == "LP" && dataRow.Table.Columns.Contains(columnName) && Utils.ToLong(dataRow[columnName]) == 0)
                return "";
            if (columnName == "ID_REJESTRVAT" && dataRow.Table.Columns.Contains(columnName))
            {
                if (Utils.ToLong(dataRow[columnName]) <= 0)
                    return "Niezaksięgowano";
                return "Zaksięgowano";
            }
            return base.RowValueAsString(dataRow, columnName);
        }

        public override void AfterOpen()
        {
            // Totals are recomputed after every open, so actions that end with Open() also refresh
            // them.
            base.AfterOpen();
            UstawPodsumowanieKsiegi();
        }

        /// <summary>
        /// Reads a per-year opening value from the settings section "Ksiega.&lt;Rok&gt;", for
        /// example "Ksiega.2024", with "0" as the default so a missing key adds nothing.
        /// </summary>
        private decimal UstawienieRoczne(string klucz)
        {
            return Utils.ToDecimal(Settings.ReadString("Ksiega." + Rok.ToString(), klucz, "0"));
        }

        /// <summary>
        /// Returns 0 when the sum query gave no row or lacks the alias, so the totals never fail on
        /// an empty result.
        /// </summary>
        private decimal Suma(DataRow suma, string kolumna)
        {
            if (suma == null || !suma.Table.Columns.Contains(kolumna))
                return 0;
            return Utils.ToDecimal(suma[kolumna]);
        }

        /// <summary>
        /// Builds the "narastająco" figures shown beside the grid. The figures combine the per-year
        /// settings with sums over the KSIEGA rows in the chosen range.
        /// </summary>
        private void UstawPodsumowanieKsiegi()
        {
            // SumowanieRoczne defaults to true, which sums from January up to the last month of
            // the current period; for example, Rok 2024 with OstatniMiesiacOkresu 6 gives YEAR =
            // 2024 AND MONTH <= 6. Otherwise only the current period is summed.
            string whereOkres = Settings.ReadBool("Ksiega", "SumowanieRoczne", true)
                ? DataFunctions.And($"YEAR(DATA_UJECIA) = {Rok}", $"MONTH(DATA_UJECIA) <= {OstatniMiesiacOkresu}")
                : WarunekOkresu("DATA_UJECIA", Rok, Miesiac);
            // Stock-count rows are left out; a NULL INWENTARYZACJA counts as an ordinary entry.
            string where = DataFunctions.And("(INWENTARYZACJA <> TRUE OR INWENTARYZACJA IS NULL)", whereOkres);
            DataRow suma = DataBase.TopSelect(
                "SUM(SPRZEDAZ) AS _SPRZEDAZ, SUM(SPRZEDAZ_INNE) AS _SPRZEDAZ_INNE, " +
                "SUM(RAZEM_PRZYCHOD) AS _RAZEM_PRZYCHOD, SUM(ZAKUP) AS _ZAKUP, " +
                "SUM(ZAKUP_KOSZTY) AS _ZAKUP_KOSZTY, SUM(WYNAGRODZENIA) AS _WYNAGRODZENIA, " +
                "SUM(WYDATKI) AS _WYDATKI, SUM(RAZEM_WYDATKI) AS _RAZEM_WYDATKI, " +
                "SUM(WYDATKI_INNE) AS _WYDATKI_INNE, SUM(BADANIA_KOSZT) AS _BADANIA_KOSZT",
                "KSIEGA", where, "", "");
            // Example: settings of 1000 and 0 plus a summed RAZEM_PRZYCHOD of 5000 give 6000.
            decimal przychod = UstawienieRoczne("WartoscSprzedanychTowarowUslug")
                + UstawienieRoczne("PozostalePrzychody")
                + Suma(suma, "_RAZEM_PRZYCHOD");
            // Adds six yearly settings to five column sums; every term falls back to 0 when it is
            // absent.
            decimal koszty = UstawienieRoczne("ZakupTowarowHandlowychMaterialowWgCenZakupu")
                + UstawienieRoczne("KosztyUboczneZakupu")
                + UstawienieRoczne("WynagrodzeniaGotowceNaturze")
                + UstawienieRoczne("PozostaleWydatki")
                + UstawienieRoczne("WydatkiInne")
                + UstawienieRoczne("BadaniaKoszt")
                + Suma(suma, "_ZAKUP")
                + Suma(suma, "_ZAKUP_KOSZTY")
                + Suma(suma, "_RAZEM_WYDATKI")
                + Suma(suma, "_WYDATKI_INNE")
                + Suma(suma, "_BADANIA_KOSZT");
            SetInformation("Przychód narastająco", przychod.ToCurrencyString(2) + " zł", "");
            SetInformation("Koszty narastająco", koszty.ToCurrencyString(2) + " zł", "");
        }

        /// <summary>
        /// Checks every selected row before anything is deleted. The first row whose DATA_UJECIA
        /// falls in a closed month, or in a closed quarter under quarterly accounting, stops the
        /// whole deletion with a warning. For example, 2024-05-14 is checked against the quarter
        /// that MonthToQuarter gives for month 5.
        /// </summary>
        public override void Delete()
        {
            usuwaneWpisy = new List<UsuwanyWpis>();
            Okresy okresy = new Okresy();
            foreach (DataRow row in SelectedRows)
            {
                DateTime dataUjecia = row["DATA_UJECIA"].ToDateTime();
                bool okresOtwarty;
                if (OkresKsiegowy == OkresKsiegowy.Kwartalny)
                    okresOtwarty = okresy.KwartalOtwarty(1, dataUjecia.Year, dataUjecia.Month.MonthToQuarter());
                else
                    okresOtwarty = okresy.MiesiacOtwarty(1, dataUjecia.Year, dataUjecia.Month);
                if (!okresOtwarty)
                {
                    Controller.Warning("Nie można usunąć wpisu z zamkniętego okresu.");
                    // Discarding the partial list keeps AfterDelete from acting on rows that were
                    // never deleted.
                    usuwaneWpisy = null;
                    return;
                }
                // Captured now because AfterDelete needs these values after the row is gone;
                // row[0] is read as the entry's id.
                usuwaneWpisy.Add(new UsuwanyWpis
                {
                    Id = row[0].ToLong(),
                    IdRejestruVat = row["ID_REJESTRVAT"].ToLong(),
                    Rodzaj = row["RODZAJ"].ToInt(),
                    DataUjecia = dataUjecia
                });
            }
            base.Delete();
        }

        /// <summary>
        /// Re-queries each recorded id, and only an entry that no longer exists gets its VAT record
        /// removed and its period renumbered. An entry whose deletion did not happen is left alone.
        /// </summary>
        public override void AfterDelete()
        {
            base.AfterDelete();
            if (usuwaneWpisy == null)
                return;
            foreach (UsuwanyWpis wpis in usuwaneWpisy)
            {
                if (DataBase.TopSelect("*", "KSIEGA", DataFunctions.WhereIdentity("KSIEGA", wpis.Id), "", "") == null)
                {
                    KsiegaVat.UsunPowiazanyVat(wpis.Rodzaj, wpis.IdRejestruVat);
                    Numerator numerator = new Numerator();
                    // Renumbers LP using the same ordering as PrzenumerujClick, once for each
                    // deleted entry, starting from that entry's DATA_UJECIA.
                    numerator.Przenumeruj("KSIEGA", 3, "DATA_UJECIA", "RODZAJ_ZDARZENIA, MONTH(DATA_UJECIA), DATA, ID_KSIEGA", wpis.DataUjecia);
                }
            }
            // Cleared so a later AfterDelete without a preceding Delete does nothing.
            usuwaneWpisy = null;
        }

        /// <summary>
        /// Pastes copied entries under one date chosen by the user, which defaults to today;
        /// cancelling the prompt or choosing a date in a closed period pastes nothing.
        /// </summary>
        public override void Paste()
        {
            if (Controller.Input("Podaj datę dla kopiowanego wpisu księgi:", out object value, DateTime.Now.Date) != Result.OK)
                return;
            DateTime data = value.ToDateTime();
            Okresy okresy = new Okresy();
            bool okresOtwarty = OkresKsiegowy == OkresKsiegowy.Kwartalny
                ? okresy.KwartalOtwarty(1, data.Year, data.Month.MonthToQuarter())
                : okresy.MiesiacOtwarty(1, data.Year, data.Month);
            if (!okresOtwarty)
            {
                Controller.Warning("Nie można wkleić wpisu do zamkniętego okresu.");
                return;
            }
            // Returns the ids of the newly inserted rows, or null when nothing was pasted.
            Collection<long> ids = Clipboard.Paste(TableName, MasterTableName, FilterId, "");
            if (ids == null)
                return;
            foreach (long id in ids)
            {
                DataRow source = DataBase.TopSelect("*", "KSIEGA", DataFunctions.WhereIdentity("KSIEGA", id), "", "");
                if (source == null)
                    continue;
                // Each copy gets the chosen date for event, posting and payment due. Its VAT link
                // is cleared so it does not point at the source entry's VAT record, and its KSeF
                // number is blanked when that column exists.
                source.BeginEdit();
                source["DATA"] = data;
                source["DATA_UJECIA"] = data;
                source["DATA_TERMIN"] = data;
                source["ID_REJESTRVAT"] = DBNull.Value;
                if (source.Table.Columns.Contains("KSEF"))
                    source["KSEF"] = "";
                DataBase.Post(source);
            }
            // Moves the view to the period of the pasted date before reopening, then selects the
            // last inserted row.
            UstawOkres(data);
            AfterPaste(ids);
            Open();
            Id = Clipboard.LastInsertedId;
        }

        /// <summary>
        /// Applies the same open-period test as Delete to one row's DATA_UJECIA.
        /// </summary>
        private bool WpisOtwarty(DataRow row)
        {
            DateTime data = row["DATA_UJECIA"].ToDateTime();
            Okresy okresy = new Okresy();
            if (OkresKsiegowy == OkresKsiegowy.Kwartalny)
                return okresy.KwartalOtwarty(1, data.Year, data.Month.MonthToQuarter());
            return okresy.MiesiacOtwarty(1, data.Year, data.Month);
        }

        /// <summary>
        /// Gives the selected row a new LP and renumbers the open entries around it in one
        /// transaction. It needs a selected row and an open current period, and the new number must
        /// be positive.
        /// </summary>
        private void PrzenumerujClick(object sender, EventArgs e)
        {
            if (Row == null)
                return;
            if (!BiezacyOkresOtwarty(1))
            {
                Controller.Warning("Nie można przenumerować wpisów w zamkniętym okresie.");
                return;
            }
            if (Controller.Input("Podaj numer LP dla zaznaczonego wpisu:", out object value, Row["LP"].ToLong()) != Result.OK)
                return;
            int nowyNumer = value.ToInt();
            if (nowyNumer <= 0)
            {
                Controller.Warning("Numer LP musi być większy od zera.");
                return;
            }
            long id = Row[0].ToLong();
            // NumeracjaRoczna defaults to true, which renumbers across the whole year; otherwise
            // only the current period is renumbered.
            string whereOkres = Settings.ReadBool("Ksiega", "NumeracjaRoczna", true)
                ? $"YEAR(DATA_UJECIA) = {Rok}"
                : WarunekOkresu("DATA_UJECIA", Rok, Miesiac);
            // The ordering here matches the one passed to Numerator in AfterDelete, so both
            // produce the same sequence.
            DataTable table = DataBase.Select("*", "KSIEGA", whereOkres, "RODZAJ_ZDARZENIA, MONTH(DATA_UJECIA), DATA, ID_KSIEGA", "", 0, 0);
            int index = -1;
            int przedWpisy = 0;
            // Finds the selected row's position and counts the open-period rows that come before
            // it; rows from closed periods are not counted.
            for (int i = 0; i < table.Rows.Count; i++)
            {
                if (table.Rows[i]["ID_KSIEGA"].ToLong() == id)
                    index = i;
                else if (index < 0 && WpisOtwarty(table.Rows[i]))
                    przedWpisy++;
            }
            if (index < 0)
                return;
            // The backward pass gives the earlier open rows nowyNumer-1 down to
            // nowyNumer-przedWpisy, so that last number must be at least 1. With 3 earlier rows, 4
            // yields 3, 2, 1, while 3 would reach 0 and is rejected.
            if (nowyNumer <= przedWpisy)
            {
                Controller.Warning("Wybrany numer LP jest za niski dla liczby wcześniejszych wpisów w otwartych okresach.");
                return;
            }
            try
            {
                DataBase.BeginTransaction();
                int numer = nowyNumer;
                // The selected row and later open rows get consecutive numbers from nowyNumer
                // upward; rows in closed periods are skipped and keep their LP.
                for (int i = index; i < table.Rows.Count; i++)
                {
                    if (WpisOtwarty(table.Rows[i]))
                    {
                        table.Rows[i].BeginEdit();
                        table.Rows[i]["LP"] = numer++;
                        DataBase.Post(table.Rows[i]);
                    }
                }
                numer = nowyNumer - 1;
                for (int i = index - 1; i >= 0; i--)
                {
                    if (WpisOtwarty(table.Rows[i]))
                    {
                        table.Rows[i].BeginEdit();
                        table.Rows[i]["LP"] = numer--;
                        DataBase.Post(table.Rows[i]);
                    }
                }
                // Stores the year's LP counter as the larger of the highest LP now in the year and
                // nowyNumer.
                Settings.WriteInt("Ksiega." + Rok, "LP", Math.Max(DataFunctions.Max("LP", "KSIEGA", $"YEAR(DATA_UJECIA) = {Rok}").ToInt(), nowyNumer));
                DataBase.Commit();
                Open();
            }
            catch (Exception ex)
            {
                // Any failure undoes all LP changes and leaves the view unopened.
                DataBase.Rollback();
                Controller.Error(ex.Message);
            }
        }

        private void WartosciPoczatkoweClick(object sender, EventArgs e)
        {
            // The view is reopened afterwards, so the totals, which include the per-year settings,
            // are recomputed.
            Controller.Update(new EditorWartosciPoczatkoweKsiega(Rok), 0);
            Open();
        }

        private void ImportClick(object sender, EventArgs e)
        {
            Controller.Warning("Import zewnętrznych danych z pliku wymaga jeszcze przeniesienia modułu TPobierzZewnetrzneDane z Delphi.");
        }

        private void UtworzJPKClick(object sender, EventArgs e)
        {
            Controller.Warning("Generator JPK_PKPIR nie jest jeszcze dostępny w części C#. Otwieram rejestr JPK.");
            Controller.BrowserOpen(new BrowserJPK(), false);
        }

        private void RejestrJPKClick(object sender, EventArgs e)
        {
            Controller.BrowserOpen(new BrowserJPK(), false);
        }

        private void PobierzKSeFClick(object sender, EventArgs e)
        {
            // Downloading is refused while the current period is closed, and it needs
            // confirmation; the view is reopened afterwards so the list and totals refresh.
            if (!BiezacyOkresOtwarty(1))
            {
                Controller.Warning("Nie można pobrać danych z KSeF do zamkniętego okresu.");
                return;
            }
            if (!Controller.QuestionYesNo("Czy pobrać dokumenty z Krajowego Systemu e-Faktur?"))
                return;
            TalroVia.KSeF.KSeF.PobierzFaktury();
            Open();
        }

        /// <summary>
        /// Shows the KSeF document for the selected row. A copy held in _KSEF_DOCUMENT is used when
        /// that table is loaded in the DataSet.
        /// </summary>
        private void PodgladKSeFClick(object sender, EventArgs e)
        {
            string ksefNumber = RowValueAsString("KSEF");
            if (string.IsNullOrEmpty(ksefNumber))
            {
                Controller.Warning("Zaznaczony wpis nie ma numeru KSeF.");
                return;
            }
            DataRow document = DataBase.DataSet.Tables.Contains("_KSEF_DOCUMENT")
                ? DataBase.TopSelect("*", "_KSEF_DOCUMENT", DataFunctions.WhereEquals("KSEF_NUMBER", ksefNumber), "", "")
                : null;
            string xml;
            string invoiceHash = "";
            // With no stored document, the XML is fetched on every preview, is not kept, and goes
            // to Wizualizuj with an empty hash.
            if (document == null)
            {
                xml = TalroVia.KSeF.KSeF.PobierzFakture(ksefNumber);
            }
            else
            {
                xml = document["XML"].ToString();
                invoiceHash = document["INVOICE_HASH"].ToString();
                // A stored document with empty XML is filled in once and flagged DOWNLOADED, so
                // later previews read the saved copy.
                if (string.IsNullOrEmpty(xml))
                {
                    document.BeginEdit();
                    xml = TalroVia.KSeF.KSeF.PobierzFakture(ksefNumber);
                    document["XML"] = xml;
                    document["DOWNLOADED"] = true;
                    DataBase.Post(document);
                }
            }
            TalroVia.KSeF.KSeF.Wizualizuj(xml, ksefNumber, invoiceHash);
        }

        private void InneDokumentyKontrahentaClick(object sender, EventArgs e)
        {
            // When the row has no contractor id but has a name, the contractor is looked up by an
            // exact match on NAZWA; a 0 from either step ends in a warning.
            long idKontrahent = Row["ID_KONTRAHENT"].ToLong();
            if (idKontrahent == 0 && !string.IsNullOrEmpty(RowValueAsString("FIRMA")))
                idKontrahent = DataBase.SimpleSelect("ID_KONTRAHENT", "KONTRAHENT", DataFunctions.WhereEquals("NAZWA", RowValueAsString("FIRMA")), "", "").ToLong();
            if (idKontrahent == 0)
            {
                Controller.Warning("Nie znaleziono kontrahenta dla zaznaczonego wpisu.");
                return;
            }
            Controller.Update(new EditorKontrahentDokumenty { OwnerView = this }, idKontrahent);
        }

        private void DrukujSzczegoly(PrintManager printManager)
        {
            // The detailed print uses the rows currently loaded in the view together with the
            // period settings.
            new WydrukKsiegaSzczegoly(printManager, DataTable, Rok, Miesiac, Kwartal, OkresKsiegowy).CreatePrint();
        }

        private void DrukujZbiorcze(PrintManager printManager)
        {
            // The summary print takes only the year and the period type, not the view's rows.
            new WydrukKsiegaZbiorcze(printManager, Rok, OkresKsiegowy).CreatePrint();
        }

        /// <summary>
        /// Snapshot of a deleted row's fields that AfterDelete needs once the row itself is gone.
        /// </summary>
        private class UsuwanyWpis
        {
            public long Id;
            public long IdRejestruVat;
            public int Rodzaj;
            public DateTime DataUjecia;
        }
    }

    /// <summary>
    /// The constructor asks for RODZAJ before editing starts, and Create and SetDefault branch on
    /// that value.
    /// </summary>
    public class EditorKsiega : EdytorKsiegowy
    {
        public EditorKsiega()
        {
            UstawDane("KSIEGA", "DATA_UJECIA", "DATA", 3, true);
            ImageFileName = "ksiega.png";
            SetChoice("Wybierz", "RODZAJ", "ksiega.png", null, "");
            AddChoiceSection("Zdarzenia gospodarcze");
            AddChoiceOption(1, "Przychód");
            AddChoiceOption(2, "Koszty");
            AddChoiceOption(3, "Spis z natury");
        }

        /// <summary>
        /// Income (1) and cost (2) entries share date, payment and contractor fields, then add
        /// their own amount section. A stock count (3) has only a date and a value, which is stored
        /// in ZAKUP. Uwagi is added for every kind.
        /// </summary>
        public override void Create()
        {
            base.Create();
            AddSection("Dane podstawowe");
            if (this["RODZAJ"].AsInt == 1 || this["RODZAJ"].AsInt == 2)
            {
                AddDataField("Data ujęcia", "DATA_UJECIA", EditorFieldType.Date, true);
                AddDataField("Data zdarzenia gospodarczego", "DATA", EditorFieldType.Date, true);
                AddDataField("Numer dowodu księgowego", "NUMER", EditorFieldType.String, true);
                AddDataField("Numer KSeF", "KSEF", EditorFieldType.String, false);
                AddSeparator("Płatność");
                AddDataField("Zapłacono", "ZAPLACONO", EditorFieldType.Logic, false);
                AddDataField("Termin płatności", "DATA_TERMIN", EditorFieldType.Date, false);
                AddSeparator("Kontrahent");
                AddDataField("NIP", "NIP", EditorFieldType.NIP, false);
                AddDataField("Nazwisko i imię (lub nazwa firmy)", "FIRMA", typeof(BrowserKontrahenci), "NAZWA", EditorFieldType.String, true);
                AddDataField("Adres kontrahenta", "ADRES", EditorFieldType.String, true);
                if (this["RODZAJ"].AsInt == 1)
                {
                    AddSeparator("Przychód");
                    AddDataField("Wartość sprzedaży [zł]", "SPRZEDAZ", EditorFieldType.Currency, false);
                    AddDataField("Pozostałe przychody [zł]", "SPRZEDAZ_INNE", EditorFieldType.Currency, false);
                }
                else
                {
                    AddSeparator("Wydatki (koszty)");
                    AddDataField("Zakup towarów i materiałów [zł]", "ZAKUP", EditorFieldType.Currency, false);
                    AddDataField("Koszty zakupu [zł]", "ZAKUP_KOSZTY", EditorFieldType.Currency, false);
                    AddDataField("Wynagrodzenia [zł]", "WYNAGRODZENIA", EditorFieldType.Currency, false);
                    AddDataField("Pozostałe wydatki [zł]", "WYDATKI", EditorFieldType.Currency, false);
                    // Uses the same Kolumna15 label as the grid; with no label, the field is not
                    // shown at all.
                    string wydatkiInne = Settings.ReadString("Ksiega", "Kolumna15", "");
                    if (!string.IsNullOrEmpty(wydatkiInne))
                        AddDataField(wydatkiInne + " [zł]", "WYDATKI_INNE", EditorFieldType.Currency, false);
                    AddDataField("Procent kosztu [%]", "PROCENT_KOSZTU", EditorFieldType.Real, false);
                    AddSeparator("Koszty działalności badawczo-rozwojowej");
                    AddDataField("Koszt badań [zł]", "BADANIA_KOSZT", EditorFieldType.Currency, false);
                    AddDataField("Opis kosztu badań", "BADANIA_OPIS", EditorFieldType.String, false);
                }
                AddSeparator("Opisy");
                // The description picker is filtered by kind: for RODZAJ 2 the condition becomes
                // DLAPRZYCHODU = false OR DLAROZCHODU = true.
                AddDataField("Opis zdarzenia gospodarczego", "OPIS", "OPIS", "OPIS", "ZDARZENIE",
                    DataFunctions.Or(DataFunctions.WhereEquals("DLAPRZYCHODU", this["RODZAJ"].AsInt == 1),
                                     DataFunctions.WhereEquals("DLAROZCHODU", this["RODZAJ"].AsInt == 2)),
                    "OPIS", true, typeof(BrowserZdarzeniaGospodarcze), "OPIS", true);
            }
            else if (this["RODZAJ"].AsInt == 3)
            {
                AddDataField("Spis na dzień", "DATA", EditorFieldType.Date, false);
                AddDataField("Wartość spisu [zł]", "ZAKUP", EditorFieldType.Currency, false);
            }
            AddDataField("Uwagi", "UWAGI", "TRESC", "TRESC", "UWAGA", "",
                "TRESC", false, typeof(BrowserUwagi), "TRESC", true);
        }

        /// <summary>
        /// Posting and due dates start equal to the event date. The description defaults to the
        /// last one saved for that kind, which SaveData writes.
        /// </summary>
        protected override void SetDefault()
        {
            base.SetDefault();
            this["DATA"].Value = ZwrocDate;
            this["DATA_UJECIA"].Value = this["DATA"].Value;
            this["RODZAJ_ZDARZENIA"].Value = RodzajZdarzeniaKsiegowego.Zwykle;
            this["NIEUWZGLEDNIAJ_ZDROWOTNE"].Value = false;
            this["INWENTARYZACJA"].Value = this["RODZAJ"].AsInt == 3;
            this["ZAPLACONO"].Value = false;
            this["DATA_TERMIN"].Value = this["DATA"].Value;
            if (this["RODZAJ"].AsInt == 1)
                this["OPIS"].Value = Settings.ReadString("Ksiega", "OstZdPrzychod", "");
            else if (this["RODZAJ"].AsInt == 2)
                this["OPIS"].Value = Settings.ReadString("Ksiega", "OstZdRozchod", "");
            else if (this["RODZAJ"].AsInt == 3)
            {
                // A stock count in the first period is dated 1 January as the opening count, and
                // one in the last period is dated 31 December as the closing count. In any other
                // period the ZwrocDate value stays and the RODZAJ_ZDARZENIA is left as ordinary.
                int rok = DomyslneWartosciKsiegowe.Rok;
                if (DomyslneWartosciKsiegowe.PierwszyOkres())
                {
                    this["DATA"].Value = new DateTime(rok, 1, 1);
                    this["OPIS"].Value = "Remanent początkowy";
                    this["RODZAJ_ZDARZENIA"].Value = RodzajZdarzeniaKsiegowego.RemanentPoczatkowy;
                }
                else if (DomyslneWartosciKsiegowe.OstatniOkres())
                {
                    // The 23:59:59 time puts it after other entries of that day wherever rows are
                    // ordered by DATA.
                    this["DATA"].Value = new DateTime(rok, 12, 31, 23, 59, 59);
                    this["OPIS"].Value = "Remanent końcowy";
                    this["RODZAJ_ZDARZENIA"].Value = RodzajZdarzeniaKsiegowego.RemanentKoncowy;
                }
                this["DATA_UJECIA"].Value = this["DATA"].Value;
                this["DATA_TERMIN"].Value = this["DATA"].Value;
            }
        }

        /// <summary>
        /// Rewrites every amount with its AsDecimal value, then derives the totals from those
        /// values.
        /// </summary>
        protected override void SaveData()
        {
            this["SPRZEDAZ"].Value = this["SPRZEDAZ"].AsDecimal;
            this["SPRZEDAZ_INNE"].Value = this["SPRZEDAZ_INNE"].AsDecimal;
            this["ZAKUP"].Value = this["ZAKUP"].AsDecimal;
            this["ZAKUP_KOSZTY"].Value = this["ZAKUP_KOSZTY"].AsDecimal;
            this["WYNAGRODZENIA"].Value = this["WYNAGRODZENIA"].AsDecimal;
            this["WYDATKI"].Value = this["WYDATKI"].AsDecimal;
            this["WYDATKI_INNE"].Value = this["WYDATKI_INNE"].AsDecimal;
            this["BADANIA_KOSZT"].Value = this["BADANIA_KOSZT"].AsDecimal;
            // Example: SPRZEDAZ 1200 and SPRZEDAZ_INNE 300 give RAZEM_PRZYCHOD 1500.
            this["RAZEM_PRZYCHOD"].Value = this["SPRZEDAZ"].AsDecimal + this["SPRZEDAZ_INNE"].AsDecimal;
            // Only WYNAGRODZENIA and WYDATKI go into this total; for example, 2000 and 500 give
            // 2500 whatever ZAKUP holds.
            this["RAZEM_WYDATKI"].Value = this["WYNAGRODZENIA"].AsDecimal + this["WYDATKI"].AsDecimal;
            this["INWENTARYZACJA"].Value = this["RODZAJ"].AsInt == 3;
            // A stock count always takes its posting date from DATA, and other kinds do so only
            // when it is empty.
            if (this["DATA_UJECIA"].IsNull || this["RODZAJ"].AsInt == 3)
                this["DATA_UJECIA"].Value = this["DATA"].Value;
            if (this["DATA_TERMIN"].IsNull)
                this["DATA_TERMIN"].Value = this["DATA"].Value;
            // Remembers the description per kind for the next SetDefault.
            if (this["RODZAJ"].AsInt == 1)
                Settings.WriteString("Ksiega", "OstZdPrzychod", this["OPIS"].AsString);
            else if (this["RODZAJ"].AsInt == 2)
                Settings.WriteString("Ksiega", "OstZdRozchod", this["OPIS"].AsString);
            Settings.WriteDate("Ksiega", "OstatniaWpisanaData", this["DATA_UJECIA"].AsDateTime);
            // The row is saved before synchronising with the VAT register, which may change
            // ID_REJESTRVAT. It is saved a second time only when that link changed, so the new
            // link is stored.
            base.SaveData();
            long vatPrzed = this["ID_REJESTRVAT"].AsLong;
            KsiegaVat.Synchronizuj(this);
            if (vatPrzed != this["ID_REJESTRVAT"].AsLong)
                base.SaveData();
        }
    }
}
