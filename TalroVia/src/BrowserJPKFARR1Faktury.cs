/*
 * Lists RR purchase invoices for a JPK_FA_RR statement and fills them from stored documents. The
 * Wczytaj option opens a purchase-document browser. The selected header ids are filtered down to
 * plain numbers. Each matching NAGLOWEK row then becomes an invoice row here, and each of its
 * POZYCJA rows becomes a row in the lines grid this grid shares with the editor. Supplier data
 * comes from the document, while buyer data comes from the DaneFirmy settings. After a load, and
 * after any insert, update or delete, the owning JPK_FA_RR_1 editor recomputes the period and
 * totals.
 */
using Galnevex.Library;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;

namespace TalroVia
{
    public class BrowserJPKFARR1Faktury : ListaFormularza
    {
        /// <summary>
        /// This is the same lines-grid instance that JPK_FA_RR_1 shows in its own section, so line
        /// rows added by DodajDokument appear there.
        /// </summary>
        private BrowserJPKFARR1Wiersze wiersze;

        public BrowserJPKFARR1Faktury(EdytorFormularzy edytor, BrowserJPKFARR1Wiersze wiersze)
          : base(edytor)
        {
            this.wiersze = wiersze;
        }

        protected override void Create()
        {
            this.TableName = "FakturaRR";
            this.AddColumn("P_1A: Imię i nazwisko lub nazwa albo nazwa skrócona dostawcy", "P_1A", GridColumnType.Text);
            this.AddColumn("P_1B: Adres dostawy", "P_1B", GridColumnType.Text);
            this.AddColumn("P_1C: Imię i nazwisko lub nazwa albo nazwa skrócona nabywcy", "P_1C", GridColumnType.String);
            this.AddColumn("P_1D: Adres nabywcy", "P_1D", GridColumnType.String);
            this.AddColumn("P_2A: Numer identyfikacji podatkowej lub numer PESEL dostawcy", "P_2A", GridColumnType.String);
            this.AddColumn("P_2B: Numer identyfikacji podatkowej nabywcy", "P_2B", GridColumnType.String);
            this.AddColumn("P_3A: Kwalifikowany podpis elektroniczny dostawcy lub osoby uprawnionej do otrzymania faktury", "P_3A", GridColumnType.String);
            this.AddColumn("P_3B: Kwalifikowany podpis elektroniczny nabywcy lub osoby uprawnionej do wystawienia faktury", "P_3B", GridColumnType.String);
            this.AddColumn("P_4A: Data dokonania nabycia", "P_4A", GridColumnType.Date);
            this.AddColumn("P_4B: Data wystawienia faktury", "P_4B", GridColumnType.Date);
            this.AddColumn("P_4C1: Kolejny numer faktury", "P_4C1", GridColumnType.String);
            this.AddColumn("P_11_1: Wartość nabytych produktów rolnych", "P_11_1", GridColumnType.Amount);
            this.AddColumn("P_11_2: Kwota zryczałtowanego zwrotu podatku", "P_11_2", GridColumnType.Amount);
            this.AddColumn("P_12_1: Kwota należności ogółem wraz z kwotą zryczałtowanego zwrotu podatku, wyrażona cyfrowo", "P_12_1", GridColumnType.Amount);
            this.AddColumn("P_12_2: Kwota należności ogółem wraz z kwotą zryczałtowanego zwrotu podatku, wyrażona słownie", "P_12_2", GridColumnType.String);
            this.AddColumn("P_116_3: Oświadczenie dostawcy", "P_116_3", GridColumnType.Boolean);
            // The column type is RodzajFakturyRR, and DodajDokument writes either VAT_RR or
            // KOREKTA_RR into it.
            this.AddColumn("RodzajFaktury: RodzajFaktury", "RodzajFaktury", new RodzajFakturyRR());
            // The Wczytaj button, or Ctrl+D, runs WybierzDokument.
            this.AddOption(new EventHandler(this.WybierzDokument), "Wczytaj", "dokumenty.png", "Wczytaj dokumenty...", "Control,D", "Kliknij, aby wczytać dokumenty...");
            this.SetDefaultVisible("P_1A, P_4A, P_4C1, P_11_1, RodzajFaktury");
            // This is the grid's only sum, so it sits at GridSums[0]. PrzeliczDeklaracje later
            // replaces its caption with the invoice count and its value with the P_12_1 total
            // rather than the P_11_1 total.
            this.AddSum("Wartość faktur", "P_11_1", "zł");
            this.IsPrint = false;
            this.IsReadOnly = true;
            base.Create();
        }

        /// <summary>
        /// Takes a comma-separated header id list such as "12, 40". Both queries use the same
        /// filtered list, and the editor totals are refreshed once, after the rows of both grids
        /// have been added.
        /// </summary>
        public void DodajDokument(string ids)
        {
            // Filtering first means only digit-only tokens reach the two IN (...) clauses built
            // below.
            ids = TylkoIdentyfikatory(ids);
            // Headers are sorted by issue date and then by id, so invoice rows are appended in
            // that order.
            foreach (DataRow row1 in DataBase.Select("*", "NAGLOWEK", "ID_NAGLOWEK IN (" + ids + ")", "DATA_WYSTAWIENIA, ID_NAGLOWEK", "", 0, 0).Rows)
            {
                DataRow row2 = this.DataTable.NewRow();
                row2["P_1A"] = row1["PLATNIK_NAZWA"];
                // Builds "address, code town". With all three parts empty the cell is a comma
                // followed by two spaces, because the separators are always added.
                row2["P_1B"] = row1["PLATNIK_ADRES"]?.ToString() + ", " + row1["PLATNIK_KOD"]?.ToString() + " " + row1["PLATNIK_MIEJSCOWOSC"]?.ToString();
                // The buyer fields P_1C, P_1D and P_2B describe the company itself, read from the
                // DaneFirmy settings, not from the document.
                row2["P_1C"] = Settings.ReadString("DaneFirmy", "NazwaFirmy", "");
                row2["P_1D"] = Settings.ReadString("DaneFirmy", "Adres", "") + ", " + Settings.ReadString("DaneFirmy", "Kod", "") + " " + Settings.ReadString("DaneFirmy", "Miejscowosc", "");
                // The NIP takes priority, and the PESEL is used only when the NIP is empty. When
                // both are empty, P_2A is never assigned.
                if (row1["PLATNIK_NIP"].ToString().Length > 0)
                    row2["P_2A"] = row1["PLATNIK_NIP"];
                else if (row1["PLATNIK_PESEL"].ToString().Length > 0)
                    row2["P_2A"] = row1["PLATNIK_PESEL"];
                row2["P_2B"] = Utils.OnlyNumbers(Settings.ReadString("DaneFirmy", "NIP", ""));
                row2["P_4A"] = Utils.ToDateString(row1["DATA_SPRZEDAZY"]);
                row2["P_4B"] = Utils.ToDateString(row1["DATA_WYSTAWIENIA"]);
                row2["P_4C1"] = row1["NUMER"];
                // The header's net, VAT and gross PLN sums map onto P_11_1 (product value), P_11_2
                // (flat refund) and P_12_1 (total).
                row2["P_11_1"] = row1["SUMA_NETTO_PLN"];
                row2["P_11_2"] = row1["SUMA_VAT_PLN"];
                row2["P_12_1"] = row1["SUMA_BRUTTO_PLN"];
                // P_12_2 holds the same gross amount as P_12_1, converted to words in PLN.
                row2["P_12_2"] = Utils.ToAmountInWords(Utils.ToDecimal(row1["SUMA_BRUTTO_PLN"]), "PLN", true);
                // Every loaded invoice gets the supplier statement flag set to true.
                row2["P_116_3"] = true;
                // The header's ID_DOKUMENT decides the kind: KOREKTA_RR when
                // Faktura.Dokument.Korekta returns true, otherwise VAT_RR.
                if (!Faktura.Dokument.Korekta(row1["ID_DOKUMENT"]))
                    row2["RodzajFaktury"] = "VAT_RR";
                else
                    row2["RodzajFaktury"] = "KOREKTA_RR";
                this.DataTable.Rows.Add(row2);
            }
            // The lines are joined to their headers so that the same id filter applies, and they
            // are ordered by sale date and then LP. NUMER from the joined row fills P_4C2, which
            // by its caption must equal the invoice's P_4C1.
            foreach (DataRow row1 in DataBase.Select("P.*, N.*", "POZYCJA P LEFT OUTER JOIN NAGLOWEK N ON P.ID_NAGLOWEK = N.ID_NAGLOWEK", "N.ID_NAGLOWEK IN (" + ids + ")", "N.DATA_SPRZEDAZY, P.LP", "", 0, 0).Rows)
            {
                DataRow row2 = this.wiersze.DataTable.NewRow();
                row2["P_4C2"] = row1["NUMER"];
                row2["P_5"] = row1["NAZWA"];
                row2["P_6A"] = row1["JM_IDENTYFIKATOR"];
                row2["P_6B"] = row1["ILOSC"];
                row2["P_7"] = row1["CENA"];
                row2["P_8"] = row1["WARTOSC_NETTO"];
                row2["P_9"] = row1["VAT_STAWKA"];
                row2["P_10"] = row1["WARTOSC_VAT"];
                this.wiersze.DataTable.Rows.Add(row2);
            }
            ((JPK_FA_RR_1)this.Edytor).PodsumujEwidencje();
        }

        /// <summary>
        /// Keeps only tokens that are plain unsigned integers, rejoined with ", ". For example,
        /// "12, 3a, -4, 40" becomes "12, 40", and a token too large for a long fails TryParse and
        /// is dropped.
        /// </summary>
        private static string TylkoIdentyfikatory(string ids)
        {
            // Null or empty input is returned unchanged.
            if (string.IsNullOrEmpty(ids))
                return ids;
            List<string> czesci = new List<string>();
            foreach (string czesc in ids.Split(','))
            {
                string id = czesc.Trim();
                // With NumberStyles.None, a token may contain only digits: no sign, inner spaces
                // or separators. The Trim above removes outer spaces first.
                if (long.TryParse(id, NumberStyles.None, CultureInfo.InvariantCulture, out _))
                    czesci.Add(id);
            }
            return string.Join(", ", czesci);
        }

        /// <summary>
        /// Opens the purchase-document browser and loads whatever rows the user selects.
        /// </summary>
        private void WybierzDokument(object sender, EventArgs e)
        {
            Faktura.BrowserDokumentyZakupu browserDokumentyZakupu = new Faktura.BrowserDokumentyZakupu();
            // Applies a fixed condition on ID_DOKUMENT to the browser before it opens.
            browserDokumentyZakupu.SetWhere(16, "T730393937.ID_DOKUMENT IN (16, 90)");
            // When BrowserOpen returns false, nothing is loaded.
            if (!Controller.BrowserOpen(browserDokumentyZakupu, true))
                return;
            this.DodajDokument(browserDokumentyZakupu.SelectedRowsIds);
        }

        /// <summary>
        /// Invoice edits refresh the editor totals. Unlike the lines grid, this grid is not
        /// reopened afterwards.
        /// </summary>
        public override void AfterInsertUpdate()
        {
            ((JPK_FA_RR_1)this.Edytor).PodsumujEwidencje();
        }

        public override void AfterDelete()
        {
            ((JPK_FA_RR_1)this.Edytor).PodsumujEwidencje();
        }
    }
}
