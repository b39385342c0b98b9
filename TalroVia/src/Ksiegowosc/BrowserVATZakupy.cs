/*
 * Shows the purchase VAT register (table VATZAKUPY) for the selected period as a grid of per-rate
 * net and VAT amounts, with totals of gross purchases and deductible VAT in the information panel.
 * Delete records the id and posting date of each selected row in usuwaneWpisy. AfterDelete then
 * reads that list to renumber LP in periods whose rows are really gone, so the two must run in
 * that order. Paste asks for a date, stamps it onto the copied rows and unlinks them from KSeF and
 * the header entry. The renumber option rewrites LP for the open entries of the current period
 * inside one transaction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using Galnevex.Library;

namespace TalroVia.Ksiegowosc
{
    public class BrowserVATZakupy : WidokKsiegowy
    {
        /// <summary>
        /// Holds one entry per row selected for deletion, or null when Delete refused or
        /// AfterDelete has already consumed it; null makes AfterDelete do nothing.
        /// </summary>
        List<UsuwanyWpisVatZakupu> usuwaneWpisy;

        public BrowserVATZakupy()
        {
            Title = "VAT zakupy";
            ImageFileName = "rejestrvatzakupow.png";
            Editor = typeof(EditorVATZakupy);
        }

        protected override void Create()
        {
            UstawSekcjeUstawienOkresu("VAT");
            UstawRodzajPodatkuOkresu(2);
            // The ordering list here matches the one given to the Numerator in AfterDelete and the
            // query in PrzenumerujClick, so LP follows display order; change all three together.
            UstawDane("VATZAKUPY", "DATA_UJECIA", "ID_VATZAKUPY_RODZAJ, DATA_UJECIA, DATA_OTRZYMANIA, ID_VATZAKUPY", 1, true, true);

            AddColumn("Lp.", "LP", GridColumnType.Integer);
            AddColumn("Nr faktury", "NUMER", GridColumnType.String);
            AddColumn("Data ujęcia", "DATA_UJECIA", GridColumnType.ShortDate);
            AddColumn("Data otrzymania", "DATA_OTRZYMANIA", GridColumnType.ShortDate);
            AddColumn("Data wystawienia", "DATA_WYSTAWIENIA", GridColumnType.ShortDate);
            AddColumn("Numer KSeF", "KSEF", GridColumnType.String);
            AddColumn("Numer identyfikacyjny", "NIP", GridColumnType.String);
            AddColumn("Nazwa (imię i nazwisko)", "FIRMA", GridColumnType.LongString);
            AddColumn("Adres (siedziba)", "ADRES", GridColumnType.LongString);
            AddColumn("Wartość zakupu brutto [zł]", "WARTOSC_BRUTTO", GridColumnType.Decimal);
            AddColumn("Zakupy nie opodatkowane [zł]", "ZAKUPY0", GridColumnType.Decimal);
            AddColumn("Wartość netto 23% [zł]", "NETTO23", GridColumnType.Decimal);
            AddColumn("Wartość VAT 23% [zł]", "VAT23", GridColumnType.Decimal);
            AddColumn("Wartość netto 8% [zł]", "NETTO8", GridColumnType.Decimal);
            AddColumn("Wartość VAT 8% [zł]", "VAT8", GridColumnType.Decimal);
            AddColumn("Wartość netto 7% [zł]", "NETTO7", GridColumnType.Decimal);
            AddColumn("Wartość VAT 7% [zł]", "VAT7", GridColumnType.Decimal);
            AddColumn("Wartość netto 5% [zł]", "NETTO5", GridColumnType.Decimal);
            AddColumn("Wartość VAT 5% [zł]", "VAT5", GridColumnType.Decimal);
            AddColumn("Wartość netto 3% [zł]", "NETTO3", GridColumnType.Decimal);
            AddColumn("Wartość VAT 3% [zł]", "VAT3", GridColumnType.Decimal);
            AddColumn("Wartość netto zw. [zł]", "NETTOZW23", GridColumnType.Decimal);
            AddColumn("Wartość VAT zw. [zł]", "VATZW23", GridColumnType.Decimal);
            AddColumn("Wartość nettozw. 8% [zł]", "NETTOZW8", GridColumnType.Decimal);
            AddColumn("Wartość VAT zw. 8% [zł]", "VATZW8", GridColumnType.Decimal);
            AddColumn("Wartość netto zw. 7% [zł]", "NETTOZW7", GridColumnType.Decimal);
            AddColumn("Wartość VAT zw. 7% [zł]", "VATZW7", GridColumnType.Decimal);
            AddColumn("Wartość netto zw. 5% [zł]", "NETTOZW5", GridColumnType.Decimal);
            AddColumn("Wartość VAT zw. 5% [zł]", "VATZW5", GridColumnType.Decimal);
            AddColumn("VAT podlegający odliczeniu [zł]", "ODLICZENIE", GridColumnType.Decimal);
            AddColumn("Oznaczenie dowodu nabycia", "OZNACZENIE_ZAKUPU", GridColumnType.String);
            AddColumn("Podzielona płatność", "SPLIT_PAYMENT", GridColumnType.Boolean);
            AddColumn("Odliczenie 50% VAT", "ZAKUP50", GridColumnType.Boolean);
            AddColumn("Zapłacono", "ZAPLACONO", GridColumnType.Boolean);
            AddColumn("Termin płatności", "DATA_TERMIN", GridColumnType.ShortDate);
            // ID_NAGLOWEK is cleared on pasted copies and ID_KONTRAHENT is read by
            // InneDokumentyKontrahentaClick, which is why these untitled columns are declared.
            AddColumn("ID_NAGLOWEK");
            AddColumn("ID_KONTRAHENT");

            SetDefaultVisible("LP, NUMER, DATA_OTRZYMANIA, FIRMA, WARTOSC_BRUTTO, ODLICZENIE");

            base.Create();
            // In the simplified view the extra menu options are left out.
            if (!JestWidokUproszczony)
            {
                AddOptionSeparator();
                AddOption(PrzenumerujClick, "Zmień LP", "ksiega.png", "Przenumeruj wpisy rejestru VAT zakupów...", "Control,L", "Kliknij, aby przenumerować wpisy rejestru VAT zakupów...", false);
                AddOptionSeparator();
                AddOption(ImportClick, "Import", "ksiega.png", "Pobierz zewnętrzne dane z pliku...", "Control,I", "Kliknij, aby pobrać zewnętrzne dane z pliku...", false);
                AddOption(UtworzJPKClick, "Utwórz JPK", "ksiega.png", "Utwórz Jednolity Plik Kontrolny JPK_V7...", "Control,J", "Kliknij, aby utworzyć JPK_V7...", false);
                AddOption(RejestrJPKClick, "Rejestr JPK", "ksiega.png", "Rejestr wysłanych dokumentów...", "", "Kliknij, aby otworzyć rejestr wysłanych dokumentów...", false);
                AddOptionSeparator();
                AddOption(PobierzKSeFClick, "Pobierz KSeF", "ksiega.png", "Pobierz dane z Krajowego Systemu e-Faktur...", "Control,K", "Kliknij, aby pobrać dane z KSeF...", false);
                AddOption(PodgladKSeFClick, "Podgląd KSeF", "ksiega.png", "Podgląd dokumentu z KSeF...", "", "Kliknij, aby wyświetlić dokument z KSeF...", true);
                AddOptionSeparator();
                AddOption(WyksiegujKosztClick, "Koszt", "ksiega.png", "Wyksięguj lub zaksięguj ponownie koszt...", "", "Kliknij, aby obsłużyć koszt powiązany z rejestrem VAT...", false);
                AddOptionSeparator();
                AddOption(InneDokumentyKontrahentaClick, "Pozostałe", ImageFileName, "Pokaż inne dokumenty kontrahenta...", "Control,D", "Kliknij, aby wyświetlić inne dokumenty tego kontrahenta...", true);
            }
        }

        public override string RowValueAsString(DataRow dataRow, string columnName)
        {
            // An LP of zero, for example on an entry that has not been numbered yet, is shown as
            // an empty cell. The Contains check keeps tables without an LP column on the base
            // path.
            if (columnName == "LP" && dataRow.Table.Columns.Contains(columnName) && Utils.ToLong(dataRow[columnName]) == 0)
                return "";
            return base.RowValueAsString(dataRow, columnName);
        }

        public override void AfterOpen()
        {
            base.AfterOpen();
            // Runs after every open, so the totals also refresh after Paste, renumbering and KSeF
            // download, all of which call Open.
            UstawPodsumowanie();
        }

        /// <summary>
        /// Deletion is all or nothing: a single selected row in a closed VAT period cancels the
        /// whole delete, before base.Delete runs and with the list set back to null.
        /// </summary>
        public override void Delete()
        {
            usuwaneWpisy = new List<UsuwanyWpisVatZakupu>();
            foreach (DataRow row in SelectedRows)
            {
                if (!VATRejestry.WpisOtwarty(row, "DATA_UJECIA"))
                {
                    Controller.Warning("Nie można usunąć wpisu z zamkniętego okresu VAT.");
                    usuwaneWpisy = null;
                    return;
                }
                usuwaneWpisy.Add(new UsuwanyWpisVatZakupu { Id = Utils.ToLong(row["ID_VATZAKUPY"]), DataUjecia = Utils.ToDateTime(row["DATA_UJECIA"]) });
            }
            base.Delete();
        }

        public override void AfterDelete()
        {
            base.AfterDelete();
            if (usuwaneWpisy == null) return;
            foreach (UsuwanyWpisVatZakupu item in usuwaneWpisy)
            {
                // The row is looked up again and the period is renumbered only if it no longer
                // exists, so a delete that did not go through leaves LP untouched. Renumbering
                // runs once per deleted entry with that entry's posting date, so three deletions
                // in one month renumber that month three times.
                if (DataBase.TopSelect("*", "VATZAKUPY", DataFunctions.WhereIdentity("VATZAKUPY", item.Id), "", "") == null)
                {
                    Numerator numerator = new Numerator();
                    numerator.Przenumeruj("VATZAKUPY", 1, "DATA_UJECIA", "ID_VATZAKUPY_RODZAJ, DATA_UJECIA, DATA_OTRZYMANIA, ID_VATZAKUPY", item.DataUjecia);
                }
            }
            // Cleared so a later AfterDelete without a preceding Delete cannot renumber again.
            usuwaneWpisy = null;
        }

        public override void Paste()
        {
            object paramDataUjecia;
            // The prompt defaults to today's date; cancelling it aborts the paste before the
            // clipboard is read.
            if (Controller.Input("Podaj datę ujęcia dla kopiowanego wpisu VAT zakupów:", out paramDataUjecia, DateTime.Now.Date) != Result.OK)
                return;
            DateTime dataUjecia = Utils.ToDateTime(paramDataUjecia);
            // The target period is checked before anything is inserted, so a closed period leaves
            // the clipboard contents unused.
            if (!VATRejestry.OkresVatOtwarty(dataUjecia))
            {
                Controller.Warning("Nie można wkleić wpisu do zamkniętego okresu VAT.");
                return;
            }
            // Returns the ids of the inserted copies; null means nothing was pasted.
            Collection<long> idFilters = Clipboard.Paste(TableName, MasterTableName, FilterId, "");
            if (idFilters == null)
                return;
            foreach (long idFilter in idFilters)
            {
                DataRow row = DataBase.TopSelect("*", "VATZAKUPY", DataFunctions.WhereIdentity("VATZAKUPY", idFilter), "", "");
                if (row != null)
                {
                    row.BeginEdit();
                    // All four dates take the chosen value. KSEF is blanked and ID_NAGLOWEK nulled
                    // so the copy keeps neither the source document's KSeF number nor its link to
                    // the header entry.
                    VATRejestry.Ustaw(row, "DATA_UJECIA", dataUjecia);
                    VATRejestry.Ustaw(row, "DATA_OTRZYMANIA", dataUjecia);
                    VATRejestry.Ustaw(row, "DATA_WYSTAWIENIA", dataUjecia);
                    VATRejestry.Ustaw(row, "DATA_TERMIN", dataUjecia);
                    VATRejestry.Ustaw(row, "KSEF", "");
                    VATRejestry.Ustaw(row, "ID_NAGLOWEK", DBNull.Value);
                    DataBase.Post(row);
                }
            }
            // The view moves to the pasted date's period so the copies are visible after Open, and
            // the cursor lands on the last inserted row.
            UstawOkres(dataUjecia);
            AfterPaste(idFilters);
            Open();
            Id = Clipboard.LastInsertedId;
        }

        void UstawPodsumowanie()
        {
            // Both sums cover only the current Rok/Miesiac period on DATA_UJECIA. For an empty
            // period SUM yields NULL, and that value is what goes to VATRejestry.Wartosc.
            DataRow row = DataBase.TopSelect("SUM(WARTOSC_BRUTTO) AS _BRUTTO, SUM(ODLICZENIE) AS _VAT", "VATZAKUPY", WarunekOkresu("DATA_UJECIA", Rok, Miesiac), "", "");
            SetInformation("Zakupy brutto", Utils.ToCurrencyString(VATRejestry.Wartosc(row, "_BRUTTO"), 2) + " zł", "");
            SetInformation("VAT naliczony", Utils.ToCurrencyString(VATRejestry.Wartosc(row, "_VAT"), 2) + " zł", "");
        }

        bool WpisOtwarty(DataRow row)
        {
            return VATRejestry.WpisOtwarty(row, "DATA_UJECIA");
        }

        void PrzenumerujClick(object sender, EventArgs e)
        {
            if (Row == null) return;
            if (!BiezacyOkresOtwarty(2))
            {
                Controller.Warning("Nie można przenumerować wpisów w zamkniętym okresie VAT.");
                return;
            }

            object paramLp;
            // The current LP is offered as the default value.
            if (Controller.Input("Podaj numer LP dla zaznaczonego wpisu:", out paramLp, Utils.ToLong(Row["LP"])) != Result.OK)
                return;
            int lp = Utils.ToInt(paramLp);
            if (lp <= 0)
            {
                Controller.Warning("Numer LP musi być większy od zera.");
                return;
            }

            long idWpis = Utils.ToLong(Row["ID_VATZAKUPY"]);
            // The rows are read in the same order used for numbering, so idx and the neighbouring
            // rows match what the user sees.
            DataTable table = DataBase.Select("*", "VATZAKUPY", WarunekOkresu("DATA_UJECIA", Rok, Miesiac), "ID_VATZAKUPY_RODZAJ, DATA_UJECIA, DATA_OTRZYMANIA, ID_VATZAKUPY", "", 0, 0);
            int idx = -1;
            int countPrev = 0;
            // idx becomes the position of the selected entry. countPrev counts the open entries
            // before it, which is the smallest number of slots that must stay below the new LP.
            for (int i = 0; i < table.Rows.Count; i++)
            {
                if (Utils.ToLong(table.Rows[i]["ID_VATZAKUPY"]) == idWpis)
                    idx = i;
                else if (idx < 0 && WpisOtwarty(table.Rows[i]))
                    countPrev++;
            }
            // Nothing happens if the selected entry is not in the current period's rows.
            if (idx < 0) return;
            // Earlier open entries are numbered downward from lp-1, so lp must exceed their count
            // to keep every LP at 1 or more. Example: with two open entries before the selection,
            // lp=2 would give them 1 and 0 and is rejected, while lp=10 gives them 9 and 8.
            if (lp <= countPrev)
            {
                Controller.Warning("Wybrany numer LP jest za niski dla liczby wcześniejszych wpisów w otwartych okresach VAT.");
                return;
            }

            // Example: five open rows with the selection at idx 2 and lp=10 give rows 2, 3 and 4
            // the numbers 10, 11 and 12, and rows 1 and 0 the numbers 9 and 8. Entries in closed
            // periods keep their LP and use up no number.
            try
            {
                DataBase.BeginTransaction();
                int LI = lp;
                for (int x = idx; x < table.Rows.Count; x++)
                {
                    if (WpisOtwarty(table.Rows[x]))
                    {
                        table.Rows[x].BeginEdit();
                        table.Rows[x]["LP"] = LI++;
                        DataBase.Post(table.Rows[x]);
                    }
                }
                LI = lp - 1;
                for (int x = idx - 1; x >= 0; x--)
                {
                    if (WpisOtwarty(table.Rows[x]))
                    {
                        table.Rows[x].BeginEdit();
                        table.Rows[x]["LP"] = LI--;
                        DataBase.Post(table.Rows[x]);
                    }
                }
                DataBase.Commit();
                Open();
            }
            catch (Exception ex)
            {
                // Any failure rolls back every LP change and shows the message; the grid is
                // reopened only after a successful commit.
                DataBase.Rollback();
                Controller.Error(ex.Message);
            }
        }

        void ImportClick(object sender, EventArgs e)
        {
            // Shows a warning and does nothing else.
            Controller.Warning("Import zewnętrznych danych z pliku wymaga jeszcze przeniesienia modułu TPobierzZewnetrzneDane z Delphi.");
        }

        void UtworzJPKClick(object sender, EventArgs e)
        {
            // Warns, then opens the same JPK browser as RejestrJPKClick.
            Controller.Warning("Generator JPK_V7 jest dostępny w rejestrze formularzy elektronicznych. Otwieram rejestr JPK.");
            Controller.BrowserOpen(new BrowserJPK(), false);
        }

        void RejestrJPKClick(object sender, EventArgs e)
        {
            Controller.BrowserOpen(new BrowserJPK(), false);
        }

        void PobierzKSeFClick(object sender, EventArgs e)
        {
            // Downloading is blocked when the browsed period is closed for VAT, and it also needs
            // the user's confirmation.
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

        void PodgladKSeFClick(object sender, EventArgs e)
        {
            // Passes the KSEF number of the current row, which may be empty.
            VATRejestry.PodgladKSeF(RowValueAsString("KSEF"));
        }

        void WyksiegujKosztClick(object sender, EventArgs e)
        {
            // Shows a warning and does nothing else.
            Controller.Warning("Masowe wyksięgowanie i ponowne zaksięgowanie kosztu wymaga jeszcze przeniesienia kreatora z Delphi. Powiązany wpis księgowy można obsłużyć w księdze.");
        }

        void InneDokumentyKontrahentaClick(object sender, EventArgs e)
        {
            if (Row == null) return;
            long idKontrahent = Utils.ToLong(Row["ID_KONTRAHENT"]);
            // When the entry has no contractor id but has a name, the contractor is looked up by
            // an exact match on NAZWA; a zero result in either case ends in the warning below.
            if (idKontrahent == 0 && !String.IsNullOrEmpty(RowValueAsString("FIRMA")))
                idKontrahent = Utils.ToLong(DataBase.SimpleSelect("ID_KONTRAHENT", "KONTRAHENT", DataFunctions.WhereEquals("NAZWA", RowValueAsString("FIRMA")), "", ""));
            if (idKontrahent == 0)
            {
                Controller.Warning("Nie znaleziono kontrahenta dla zaznaczonego wpisu.");
                return;
            }
            Controller.Update(new EditorKontrahentDokumenty() { OwnerView = this }, idKontrahent);
        }
    }

    /// <summary>
    /// A snapshot of a deleted entry. The posting date is kept because the row can no longer be
    /// read when AfterDelete decides which period to renumber.
    /// </summary>
    class UsuwanyWpisVatZakupu
    {
        public long Id { get; set; }
        public DateTime DataUjecia { get; set; }
    }
}
