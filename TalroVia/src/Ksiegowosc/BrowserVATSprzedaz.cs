/*
 * Supports the VAT sales register browser. A static helper checks whether a date falls in an open
 * VAT month or quarter, reads and writes row columns without failing on missing ones, turns bit
 * masks into lists of GTU and procedure symbols, and shows a KSeF document, keeping its XML in a
 * local table once downloaded. The browser class defines the grid columns and toolbar options and
 * renders the LP, GTU and procedure columns through those helpers. It also blocks delete, paste
 * and renumbering in closed periods. Delete and AfterDelete share the usuwaneWpisy list: Delete
 * records the ids and dates of the selected rows before the base delete runs, and AfterDelete
 * checks which of them are really gone, then clears their VAT_OSS rows and renumbers the register.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Galnevex.Library;

namespace TalroVia.Ksiegowosc
{
    /// <summary>
    /// Stateless helpers used by the browser below; every method reads settings or the database on
    /// each call, so nothing is cached between calls.
    /// </summary>
    internal static class VATRejestry
    {
        /// <summary>
        /// Shared by the browser's data source and by Numerator.Przenumeruj after a delete, so the
        /// LP order produced by renumbering matches the order rows appear in the grid.
        /// </summary>
        public const string SortowanieSprzedazy = "ID_VATSPRZEDAZ_RODZAJ, DATA_UJECIA, DATA_SPRZEDAZY, ID_VATSPRZEDAZ";
        public const string SortowanieZakupow = "ID_VATZAKUPY_RODZAJ, DATA_UJECIA, DATA_OTRZYMANIA, ID_VATZAKUPY";

        /// <summary>
        /// Returns whether the VAT period containing the date is still open. Period kind 2 is
        /// passed to Okresy, the same kind the browser uses in UstawRodzajPodatkuOkresu and
        /// BiezacyOkresOtwarty.
        /// </summary>
        public static bool OkresVatOtwarty(DateTime data)
        {
            // Only the value 1 selects quarterly checking; a missing setting reads as 0, and it
            // and any other value fall through to the monthly check.
            int rodzaj = Settings.ReadInt("VAT", "Rodzaj", 0);
            Okresy okresy = new Okresy();

            if (rodzaj == 1)
                return okresy.KwartalOtwarty(2, data.Year, Utils.MonthToQuarter(data.Month));

            return okresy.MiesiacOtwarty(2, data.Year, data.Month);
        }

        public static bool OkresVatZamkniety(DateTime data)
        {
            return !OkresVatOtwarty(data);
        }

        /// <summary>
        /// Reads the same setting as OkresVatOtwarty, so the message names a quarter exactly when
        /// the check was done per quarter.
        /// </summary>
        public static string KomunikatZamknietegoOkresu(DateTime data)
        {
            return (Settings.ReadInt("VAT", "Rodzaj", 0) == 1 ? "Kwartał" : "Miesiąc") + " VAT, do którego chcesz dodać wpis, został zamknięty.";
        }

        /// <summary>
        /// A null row or a table without the date column counts as open, so callers never block a
        /// row they cannot date.
        /// </summary>
        public static bool WpisOtwarty(DataRow row, string kolumnaDaty)
        {
            if (row == null || !row.Table.Columns.Contains(kolumnaDaty))
                return true;

            return OkresVatOtwarty(Utils.ToDateTime(row[kolumnaDaty]));
        }

        /// <summary>
        /// Returns 0 when the row is null or lacks the column, for example when an aggregate query
        /// returns no row; UstawPodsumowanie relies on this to show zero totals.
        /// </summary>
        public static decimal Wartosc(DataRow row, string kolumna)
        {
            if (row == null || !row.Table.Columns.Contains(kolumna))
                return 0;

            return Utils.ToDecimal(row[kolumna]);
        }

        /// <summary>
        /// Missing rows or columns are skipped silently, which lets Paste set every date column
        /// without first checking the table layout. A null value is stored as DBNull.Value, the
        /// DataRow marker for a database NULL.
        /// </summary>
        public static void Ustaw(DataRow row, string kolumna, object wartosc)
        {
            if (row == null || !row.Table.Columns.Contains(kolumna))
                return;

            row[kolumna] = wartosc ?? DBNull.Value;
        }

        /// <summary>
        /// Bit positions count from 0 as shift amounts. Example: maska 6 (binary 110) has bits 1
        /// and 2 set and bit 0 clear. For long, C# uses only the low six bits of the shift count,
        /// so bit 64 would test bit 0 again.
        /// </summary>
        public static bool CzyBit(long maska, int bit)
        {
            return (maska & (1L << bit)) != 0;
        }

        /// <summary>
        /// Only bits 1 to 13 are tested, each bit i standing for GTU number i; bit 0 is ignored.
        /// Example: maska 10 (bits 1 and 3) yields the symbols for 1 and 3 joined with ", ". A mask
        /// with none of those bits yields an empty string.
        /// </summary>
        public static string OznaczeniaGTU(long maska)
        {
            List<string> symbole = new List<string>();
            for (int i = 1; i <= 13; i++)
                if (CzyBit(maska, i))
                    symbole.Add(Faktura.GTU.Symbol(i));
            return string.Join(", ", symbole.ToArray());
        }

        /// <summary>
        /// Tests bits 1 to 15 in call order, which also fixes the order of symbols in the output.
        /// Bits 1, 2 and 13 use fixed text; the others take their symbol from
        /// Faktura.Procedura.Symbol.
        /// </summary>
        public static string OznaczeniaProcedur(long maska)
        {
            List<string> symbole = new List<string>();
            DodajProcedure(symbole, maska, 1, "SW");
            DodajProcedure(symbole, maska, 2, "EE");
            DodajProcedure(symbole, maska, 3, Faktura.Procedura.Symbol(3));
            DodajProcedure(symbole, maska, 4, Faktura.Procedura.Symbol(4));
            DodajProcedure(symbole, maska, 5, Faktura.Procedura.Symbol(5));
            DodajProcedure(symbole, maska, 6, Faktura.Procedura.Symbol(6));
            DodajProcedure(symbole, maska, 7, Faktura.Procedura.Symbol(7));
            DodajProcedure(symbole, maska, 8, Faktura.Procedura.Symbol(8));
            DodajProcedure(symbole, maska, 9, Faktura.Procedura.Symbol(9));
            DodajProcedure(symbole, maska, 10, Faktura.Procedura.Symbol(10));
            DodajProcedure(symbole, maska, 11, Faktura.Procedura.Symbol(11));
            DodajProcedure(symbole, maska, 12, Faktura.Procedura.Symbol(12));
            DodajProcedure(symbole, maska, 13, "MPP");
            DodajProcedure(symbole, maska, 14, Faktura.Procedura.Symbol(14));
            DodajProcedure(symbole, maska, 15, Faktura.Procedura.Symbol(15));
            return string.Join(", ", symbole.ToArray());
        }

        /// <summary>
        /// A null or empty symbol is skipped even when its bit is set, so no blank items appear
        /// between the separators.
        /// </summary>
        private static void DodajProcedure(List<string> symbole, long maska, int bit, string symbol)
        {
            if (!string.IsNullOrEmpty(symbol) && CzyBit(maska, bit))
                symbole.Add(symbol);
        }

        /// <summary>
        /// An entry without a KSeF number only shows a warning. Otherwise the XML comes from the
        /// local _KSEF_DOCUMENT row when one exists, or from a download when it does not.
        /// </summary>
        public static void PodgladKSeF(string numerKSeF)
        {
            if (string.IsNullOrEmpty(numerKSeF))
            {
                Controller.Warning("Zaznaczony wpis nie ma numeru KSeF.");
                return;
            }

            // The cache table is queried only when the DataSet contains it; without it every
            // preview downloads the document again and passes an empty hash.
            DataRow row = DataBase.DataSet.Tables.Contains("_KSEF_DOCUMENT")
                        ? DataBase.TopSelect("*", "_KSEF_DOCUMENT", DataFunctions.WhereEquals("KSEF_NUMBER", numerKSeF), "", "")
                        : null;
            string xml;
            string hash = "";
            if (row == null)
            {
                xml = KSeF.KSeF.PobierzFakture(numerKSeF);
            }
            else
            {
                xml = Utils.ToString(row["XML"]);
                hash = Utils.ToString(row["INVOICE_HASH"]);
                // A cached row with empty XML is filled from the download, flagged DOWNLOADED and
                // posted, so later previews of the same number read the stored XML instead.
                if (string.IsNullOrEmpty(xml))
                {
                    row.BeginEdit();
                    xml = KSeF.KSeF.PobierzFakture(numerKSeF);
                    row["XML"] = xml;
                    row["DOWNLOADED"] = true;
                    DataBase.Post(row);
                }
            }

            // The hash is non-empty only when it came from a cached row.
            KSeF.KSeF.Wizualizuj(xml, numerKSeF, hash);
        }
    }

    /// <summary>
    /// Inherits all behaviour from BrowserVATSprzedaz; the only addition is the WidokUproszczony
    /// interface.
    /// </summary>
    public class BrowserVATSprzedazUproszczony : BrowserVATSprzedaz, WidokUproszczony
    {
    }

    public class BrowserVATSprzedaz : WidokKsiegowy
    {
        /// <summary>
        /// Set by Delete and consumed and cleared by AfterDelete; null means there is nothing to
        /// clean up after a delete.
        /// </summary>
        private List<UsuwanyWpisVatSprzedazy> usuwaneWpisy;

        public BrowserVATSprzedaz()
        {
            Title = "VAT sprzedaż";
            ImageFileName = "rejestrvatsprzedazy.png";
            Editor = typeof(EditorVATSprzedaz);
        }

        /// <summary>
        /// Period settings and the data source are set before the columns. The extra options are
        /// added after base.Create and only outside the simplified view.
        /// </summary>
        protected override void Create()
        {
            UstawSekcjeUstawienOkresu("VAT");
            // Kind 2 matches the period kind the static VAT checks pass to Okresy.
            UstawRodzajPodatkuOkresu(2);
            // Reads VATSPRZEDAZ filtered on DATA_UJECIA, sorted the same way renumbering orders
            // entries.
            UstawDane("VATSPRZEDAZ", "DATA_UJECIA", VATRejestry.SortowanieSprzedazy, 1, true, true);
            AddColumn("Lp.", "LP", GridColumnType.Integer);
            AddColumn("Nr faktury", "NUMER", GridColumnType.String);
            AddColumn("Data obowiązku podatkowego", "DATA_UJECIA", GridColumnType.Date);
            AddColumn("Data wystawienia", "DATA_WYSTAWIENIA", GridColumnType.Date);
            AddColumn("Data sprzedaży", "DATA_SPRZEDAZY", GridColumnType.Date);
            AddColumn("Numer KSeF", "KSEF", GridColumnType.String);
            AddColumn("Numer identyfikacyjny", "NIP", GridColumnType.String);
            AddColumn("Nazwa (imię i nazwisko)", "FIRMA", GridColumnType.TextBox);
            AddColumn("Adres (siedziba)", "ADRES", GridColumnType.TextBox);
            AddColumn("Wartość sprz. brutto [zł]", "SPRZEDAZ_BRUTTO", GridColumnType.Currency);
            AddColumn("Wartość netto 23% [zł]", "NETTO23", GridColumnType.Currency);
            AddColumn("Wartość VAT 23% [zł]", "VAT23", GridColumnType.Currency);
            AddColumn("Wartość netto 8% [zł]", "NETTO8", GridColumnType.Currency);
            AddColumn("Wartość VAT 8% [zł]", "VAT8", GridColumnType.Currency);
            AddColumn("Wartość netto 5% [zł]", "NETTO5", GridColumnType.Currency);
            AddColumn("Wartość VAT 5% [zł]", "VAT5", GridColumnType.Currency);
            AddColumn("Sprzedaż krajowa 0% [zł]", "KRAJOWA0", GridColumnType.Currency);
            AddColumn("WDT 0% [zł]", "WDT", GridColumnType.Currency);
            AddColumn("WŚU [zł]", "WSU", GridColumnType.Currency);
            AddColumn("Sprzedaż eksport 0% [zł]", "EKSPORT0", GridColumnType.Currency);
            AddColumn("Sprzedaż zwolniona [zł]", "SPRZEDAZ_ZWOLNIONA", GridColumnType.Currency);
            AddColumn("Odwrotne obciążenie [zł]", "ODWROTNE_OBCIAZENIE", GridColumnType.Currency);
            AddColumn("Podatek należny [zł]", "PODATEK_NALEZNY", GridColumnType.Currency);
            AddColumn("Oznaczenie dowodu", "OZNACZENIE_SPRZEDAZY", GridColumnType.String);
            AddColumn("GTU", "OZNACZENIA_GTU", GridColumnType.String);
            AddColumn("Procedury", "OZNACZENIA_PROCEDUR", GridColumnType.String);
            AddColumn("Podzielona płatność", "SPLIT_PAYMENT", GridColumnType.CheckBox);
            AddColumn("Zapłacono", "ZAPLACONO", GridColumnType.CheckBox);
            AddColumn("Termin płatności", "DATA_TERMIN", GridColumnType.Date);
            AddColumn("Ulga za złe długi", "ULGA_ZA_ZLE_DLUGI", GridColumnType.CheckBox);
            AddColumn("VAT-OSS", "JEST_VATOSS", GridColumnType.CheckBox);
            // Added without a caption or type; InneDokumentyKontrahentaClick reads ID_KONTRAHENT
            // from the current row.
            AddColumn("ID_NAGLOWEK");
            AddColumn("ID_KONTRAHENT");
            SetDefaultVisible("LP, NUMER, DATA_SPRZEDAZY, FIRMA, SPRZEDAZ_BRUTTO, PODATEK_NALEZNY");
            base.Create();
            if (!JestWidokUproszczony)
            {
                AddOptionSeparator();
                AddOption(PrzenumerujClick, "Zmień LP", "ksiega.png", "Przenumeruj wpisy rejestru VAT sprzedaży...", "Control,L", "Kliknij, aby przenumerować wpisy rejestru VAT sprzedaży...", false);
                AddOptionSeparator();
                AddOption(ImportClick, "Import", "ksiega.png", "Pobierz zewnętrzne dane z pliku...", "Control,I", "Kliknij, aby pobrać zewnętrzne dane z pliku...", false);
                AddOption(UtworzJPKClick, "Utwórz JPK", "ksiega.png", "Utwórz Jednolity Plik Kontrolny JPK_V7...", "Control,J", "Kliknij, aby utworzyć JPK_V7...", false);
                AddOption(RejestrJPKClick, "Rejestr JPK", "ksiega.png", "Rejestr wysłanych dokumentów...", "", "Kliknij, aby otworzyć rejestr wysłanych dokumentów...", false);
                AddOptionSeparator();
                AddOption(PobierzKSeFClick, "Pobierz KSeF", "ksiega.png", "Pobierz dane z Krajowego Systemu e-Faktur...", "Control,K", "Kliknij, aby pobrać dane z KSeF...", false);
                AddOption(PodgladKSeFClick, "Podgląd KSeF", "ksiega.png", "Podgląd dokumentu z KSeF...", "", "Kliknij, aby wyświetlić dokument z KSeF...", true);
                AddOptionSeparator();
                AddOption(UlgaZaZleDlugiClick, "Ulga", "ksiega.png", "Oznacz dokumenty do ulgi za złe długi...", "", "Kliknij, aby oznaczyć dokumenty do ulgi za złe długi...", false);
                AddOption(UtworzRaportyClick, "Raporty", "ksiega.png", "Utwórz raporty dobowe lub miesięczne...", "", "Kliknij, aby utworzyć raporty dobowe lub miesięczne...", false);
                AddOptionSeparator();
                AddOption(InneDokumentyKontrahentaClick, "Pozostałe", "rejestrvatsprzedazy.png", "Pokaż inne dokumenty kontrahenta...", "Control,D", "Kliknij, aby wyświetlić inne dokumenty tego kontrahenta...", true);
            }
        }

        /// <summary>
        /// An LP of 0 displays as blank. The GTU and procedure columns hold bit masks, so they
        /// display as symbol lists. Every other column uses the base formatting.
        /// </summary>
        public override string RowValueAsString(DataRow dataRow, string columnName)
        {
            if (columnName == "LP" && dataRow.Table.Columns.Contains(columnName) && Utils.ToLong(dataRow[columnName]) == 0)
                return "";

            if (columnName == "OZNACZENIA_GTU" && dataRow.Table.Columns.Contains(columnName))
                return VATRejestry.OznaczeniaGTU(Utils.ToLong(dataRow[columnName]));

            if (columnName == "OZNACZENIA_PROCEDUR" && dataRow.Table.Columns.Contains(columnName))
                return VATRejestry.OznaczeniaProcedur(Utils.ToLong(dataRow[columnName]));

            return base.RowValueAsString(dataRow, columnName);
        }

        /// <summary>
        /// The totals are recomputed on each open, so they follow the period currently selected.
        /// </summary>
        public override void AfterOpen()
        {
            base.AfterOpen();
            UstawPodsumowanie();
        }

        /// <summary>
        /// One selected row from a closed period stops the whole delete: nothing is deleted, and
        /// the list is reset to null so AfterDelete does nothing.
        /// </summary>
        public override void Delete()
        {
            usuwaneWpisy = new List<UsuwanyWpisVatSprzedazy>();
            foreach (DataRow row in SelectedRows)
            {
                if (!VATRejestry.WpisOtwarty(row, "DATA_UJECIA"))
                {
                    Controller.Warning("Nie można usunąć wpisu z zamkniętego okresu VAT.");
                    usuwaneWpisy = null;
                    return;
                }

                usuwaneWpisy.Add(new UsuwanyWpisVatSprzedazy
                {
                    Id = Utils.ToLong(row["ID_VATSPRZEDAZ"]),
                    DataUjecia = Utils.ToDateTime(row["DATA_UJECIA"])
                });
            }

            base.Delete();
        }

        /// <summary>
        /// Each recorded id is looked up again, and only rows that no longer exist get cleanup, in
        /// case the base delete left some rows in place.
        /// </summary>
        public override void AfterDelete()
        {
            base.AfterDelete();
            if (usuwaneWpisy == null)
                return;

            foreach (UsuwanyWpisVatSprzedazy wpis in usuwaneWpisy)
            {
                if (DataBase.TopSelect("*", "VATSPRZEDAZ", DataFunctions.WhereIdentity("VATSPRZEDAZ", wpis.Id), "", "") == null)
                {
                    // Linked VAT_OSS rows are deleted only when that table is in the DataSet.
                    if (DataBase.DataSet != null && DataBase.DataSet.Tables.Contains("VAT_OSS"))
                        DataBase.Delete("VAT_OSS", "ID_VATSPRZEDAZ = " + wpis.Id);

                    Numerator numerator = new Numerator();
                    // Renumbering starts from the deleted entry's date, using the same sort order
                    // as the grid. With several deleted rows it runs once per row.
                    numerator.Przenumeruj("VATSPRZEDAZ", 1, "DATA_UJECIA", VATRejestry.SortowanieSprzedazy, wpis.DataUjecia);
                }
            }

            // Cleared so a later AfterDelete without a preceding Delete does not repeat the
            // cleanup.
            usuwaneWpisy = null;
        }

        /// <summary>
        /// Asks for a target date, refuses closed periods, pastes, then moves every pasted row to
        /// that date.
        /// </summary>
        public override void Paste()
        {
            if (Controller.Input("Podaj datę ujęcia dla kopiowanego wpisu VAT sprzedaży:", out object dataObject, DateTime.Now.Date) != Result.Ok)
                return;

            DateTime dataUjecia = Utils.ToDateTime(dataObject);
            // Checked before Clipboard.Paste, so nothing is inserted when the target period is
            // closed.
            if (!VATRejestry.OkresVatOtwarty(dataUjecia))
            {
                Controller.Warning("Nie można wkleić wpisu do zamkniętego okresu VAT.");
                return;
            }

            // Returns the ids of the inserted rows; null means nothing was pasted.
            System.Collections.ObjectModel.Collection<long> rows = Clipboard.Paste(TableName, MasterTableName, FilterId, "");
            if (rows == null)
                return;

            foreach (long id in rows)
            {
                DataRow row = DataBase.TopSelect("*", "VATSPRZEDAZ", DataFunctions.WhereIdentity("VATSPRZEDAZ", id), "", "");
                if (row != null)
                {
                    row.BeginEdit();
                    // All four dates take the chosen date, so the copy lands wholly inside the
                    // target period.
                    VATRejestry.Ustaw(row, "DATA_UJECIA", dataUjecia);
                    VATRejestry.Ustaw(row, "DATA_SPRZEDAZY", dataUjecia);
                    VATRejestry.Ustaw(row, "DATA_WYSTAWIENIA", dataUjecia);
                    VATRejestry.Ustaw(row, "DATA_TERMIN", dataUjecia);
                    // The KSeF number and ID_NAGLOWEK are cleared so the copy is not tied to the
                    // source entry's KSeF document or header.
                    VATRejestry.Ustaw(row, "KSEF", "");
                    VATRejestry.Ustaw(row, "ID_NAGLOWEK", DBNull.Value);
                    DataBase.Post(row);
                }
            }

            // Switches the view to the pasted date's period, reopens it, then selects
            // Clipboard.LastInsertedId so the new entry is visible and current.
            UstawOkres(dataUjecia);
            AfterPaste(rows);
            Open();
            Id = Clipboard.LastInsertedId;
        }

        /// <summary>
        /// FP entries are left out of the totals. The IS NULL branch is needed because in SQL NULL
        /// &lt;&gt; 'FP' is not true, so rows without a marker would otherwise drop out as well. A
        /// null result row gives totals of 0 through Wartosc.
        /// </summary>
        private void UstawPodsumowanie()
        {
            string filter = DataFunctions.And(WarunekOkresu("DATA_UJECIA", Rok, Miesiac), "(OZNACZENIE_SPRZEDAZY <> 'FP' OR OZNACZENIE_SPRZEDAZY IS NULL)");
            DataRow row = DataBase.TopSelect("SUM(SPRZEDAZ_BRUTTO) AS _BRUTTO, SUM(PODATEK_NALEZNY) AS _VAT", "VATSPRZEDAZ", filter, "", "");
            SetInformation("Sprzedaż brutto", Utils.ToCurrencyString(VATRejestry.Wartosc(row, "_BRUTTO"), 2) + " zł", "");
            SetInformation("VAT należny", Utils.ToCurrencyString(VATRejestry.Wartosc(row, "_VAT"), 2) + " zł", "");
        }

        private bool WpisOtwarty(DataRow row)
        {
            return VATRejestry.WpisOtwarty(row, "DATA_UJECIA");
        }

        /// <summary>
        /// Sets a chosen LP on the selected entry and numbers the other open entries of the shown
        /// period around it. Entries from closed periods keep their LP and are skipped. Example:
        /// three open entries before the selected one and a target of 5 give them 4, 3 and 2, the
        /// selected entry 5, and the open entries after it 6, 7 and so on.
        /// </summary>
        private void PrzenumerujClick(object sender, EventArgs e)
        {
            if (Row == null)
                return;

            if (!BiezacyOkresOtwarty(2))
            {
                Controller.Warning("Nie można przenumerować wpisów w zamkniętym okresie VAT.");
                return;
            }

            if (Controller.Input("Podaj numer LP dla zaznaczonego wpisu:", out object lpObject, Utils.ToLong(Row["LP"])) != Result.Ok)
                return;

            int docelowyLp = Utils.ToInt(lpObject);
            if (docelowyLp <= 0)
            {
                Controller.Warning("Numer LP musi być większy od zera.");
                return;
            }

            long zaznaczoneId = Utils.ToLong(Row["ID_VATSPRZEDAZ"]);
            // Loads every entry of the shown period in grid order, so positions in this table
            // match the visible order.
            DataTable wpisy = DataBase.Select("*", "VATSPRZEDAZ", WarunekOkresu("DATA_UJECIA", Rok, Miesiac), VATRejestry.SortowanieSprzedazy, "", 0, 0);
            int indeksZaznaczonego = -1;
            // Counts the open entries before the selected one. Each needs its own LP below the
            // target, so the target must be larger than this count. Example: a count of 3 rejects
            // target 3, which would push the first of them to 0.
            int wymaganaBlokada = 0;
            for (int i = 0; i < wpisy.Rows.Count; i++)
            {
                if (Utils.ToLong(wpisy.Rows[i]["ID_VATSPRZEDAZ"]) == zaznaczoneId)
                    indeksZaznaczonego = i;
                else if (indeksZaznaczonego < 0 && WpisOtwarty(wpisy.Rows[i]))
                    wymaganaBlokada++;
            }

            // The selected entry is not in the period query result, so it returns without a
            // message.
            if (indeksZaznaczonego < 0)
                return;

            if (docelowyLp <= wymaganaBlokada)
            {
                Controller.Warning("Wybrany numer LP jest za niski dla liczby wcześniejszych wpisów w otwartych okresach VAT.");
                return;
            }

            // All updates run in one transaction. Any exception rolls back every LP change and
            // shows its message, and the grid is reopened only after a successful commit.
            try
            {
                DataBase.BeginTransaction();
                int lp = docelowyLp;
                for (int i = indeksZaznaczonego; i < wpisy.Rows.Count; i++)
                {
                    if (WpisOtwarty(wpisy.Rows[i]))
                    {
                        wpisy.Rows[i].BeginEdit();
                        wpisy.Rows[i]["LP"] = lp++;
                        DataBase.Post(wpisy.Rows[i]);
                    }
                }

                // Numbering runs backward from just below the target, so the entries before the
                // selected one end adjacent to it.
                lp = docelowyLp - 1;
                for (int i = indeksZaznaczonego - 1; i >= 0; i--)
                {
                    if (WpisOtwarty(wpisy.Rows[i]))
                    {
                        wpisy.Rows[i].BeginEdit();
                        wpisy.Rows[i]["LP"] = lp--;
                        DataBase.Post(wpisy.Rows[i]);
                    }
                }

                DataBase.Commit();
                Open();
            }
            catch (Exception ex)
            {
                DataBase.Rollback();
                Controller.Error(ex.Message);
            }
        }

        private void ImportClick(object sender, EventArgs e)
        {
            Controller.Warning("Import zewnętrznych danych z pliku wymaga jeszcze przeniesienia modułu TPobierzZewnetrzneDane z Delphi.");
        }

        private void UtworzJPKClick(object sender, EventArgs e)
        {
            Controller.Warning("Generator JPK_V7 jest dostępny w rejestrze formularzy elektronicznych. Otwieram rejestr JPK.");
            Controller.BrowserOpen(new BrowserJPK(), false);
        }

        private void RejestrJPKClick(object sender, EventArgs e)
        {
            Controller.BrowserOpen(new BrowserJPK(), false);
        }

        /// <summary>
        /// Downloads only when the shown period is open and the user confirms, then reopens the
        /// grid to show any new entries.
        /// </summary>
        private void PobierzKSeFClick(object sender, EventArgs e)
        {
            if (!BiezacyOkresOtwarty(2))
            {
                Controller.Warning("Nie można pobrać danych z KSeF do zamkniętego okresu VAT.");
                return;
            }

            if (!Controller.QuestionYesNo("Czy pobrać dokumenty z Krajowego Systemu e-Faktur?"))
                return;

            KSeF.KSeF.PobierzFaktury();
            Open();
        }

        /// <summary>
        /// Uses the displayed KSEF text of the current row; an empty value produces the warning in
        /// PodgladKSeF.
        /// </summary>
        private void PodgladKSeFClick(object sender, EventArgs e)
        {
            VATRejestry.PodgladKSeF(RowValueAsString("KSEF"));
        }

        private void UlgaZaZleDlugiClick(object sender, EventArgs e)
        {
            Controller.Warning("Automatyczne masowe oznaczanie ulgi za złe długi wymaga jeszcze przeniesienia kreatora z Delphi. Pojedynczy wpis można oznaczyć w edytorze.");
        }

        private void UtworzRaportyClick(object sender, EventArgs e)
        {
            Controller.Warning("Automatyczne tworzenie raportów dobowych i miesięcznych wymaga jeszcze przeniesienia kreatora raportów fiskalnych z Delphi.");
        }

        /// <summary>
        /// Uses the row's contractor id. When that is 0, it looks up a contractor whose NAZWA
        /// equals the displayed FIRMA text exactly. It warns when neither gives an id.
        /// </summary>
        private void InneDokumentyKontrahentaClick(object sender, EventArgs e)
        {
            if (Row == null)
                return;

            long kontrahentId = Utils.ToLong(Row["ID_KONTRAHENT"]);
            if (kontrahentId == 0 && !string.IsNullOrEmpty(RowValueAsString("FIRMA")))
                kontrahentId = Utils.ToLong(DataBase.SimpleSelect("ID_KONTRAHENT", "KONTRAHENT", DataFunctions.WhereEquals("NAZWA", RowValueAsString("FIRMA")), "", ""));

            if (kontrahentId == 0)
            {
                Controller.Warning("Nie znaleziono kontrahenta dla zaznaczonego wpisu.");
                return;
            }

            Controller.Update(new EditorKontrahentDokumenty { OwnerView = this }, kontrahentId);
        }
    }

    /// <summary>
    /// Holds the id and tax date captured in Delete. AfterDelete needs both once the row itself is
    /// gone: the id to confirm the deletion and the date to start renumbering.
    /// </summary>
    internal class UsuwanyWpisVatSprzedazy
    {
        public long Id { get; set; }
        public DateTime DataUjecia { get; set; }
    }
}
