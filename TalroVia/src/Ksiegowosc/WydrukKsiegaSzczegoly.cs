/*
 * Lays out a landscape printout of the revenue and expense book for one month or quarter, drawn
 * from the rows of a DataTable. CreatePrint builds nested heading tables, a row of column numbers,
 * one body row per data row and a three-row totals footer, then hands them to PrintManager. The
 * width arguments add up to 100 in the heading, number and data rows, so the columns line up only
 * while the widths match cell for cell. Money cells pass through Sum under a column name, and the
 * footer sums name the same columns.
 */
using Galnevex.Library;
using System.Data;
using System.Drawing;
using System.Linq;

namespace TalroVia.Ksiegowosc
{
    public class WydrukKsiegaSzczegoly : PrintModule
    {
        /// <summary>
        /// Rows to print. Each row needs every column the loop reads (LP, DATA, NUMER, FIRMA,
        /// ADRES, OPIS, the money columns, BADANIA_OPIS, UWAGI), because the DataRow string indexer
        /// throws on an unknown column.
        /// </summary>
        private DataTable dane;
        private int rok;
        /// <summary>
        /// Only one of miesiac and kwartal is used, chosen by okres in CreatePrint.
        /// </summary>
        private int miesiac;
        private int kwartal;
        private OkresKsiegowy okres;

        /// <summary>
        /// Stores the arguments only; all layout work happens in CreatePrint.
        /// </summary>
        public WydrukKsiegaSzczegoly(PrintManager printManager, DataTable dane, int rok, int miesiac, int kwartal, OkresKsiegowy okres) : base(printManager)
        {
            this.dane = dane;
            this.rok = rok;
            this.miesiac = miesiac;
            this.kwartal = kwartal;
            this.okres = okres;
        }

        public override void CreatePrint()
        {
            PrintManager.Landscape = true;
            PrintFunctions.FontScale = FontScale.Small;

            // Only OkresKsiegowy.Miesieczny gives a month title; any other period uses kwartal and
            // ignores miesiac. With miesiac 3 and rok 2024, the title ends in
            // Utils.ToMonthString(3) followed by " 2024".
            if (okres == OkresKsiegowy.Miesieczny)
            {
                PrintManager.Title = "Podatkowa księga przychodów i rozchodów za " + Utils.ToMonthString(miesiac) + " " + rok.ToString();
            }
            else
            {
                PrintManager.Title = "Podatkowa księga przychodów i rozchodów za " + Utils.ToQuarterString(kwartal) + " " + rok.ToString();
            }

            // firmaTab splits the contractor block into two cells 10 wide, matching the FIRMA and
            // ADRES cells of each data row and the numbers -4- and -5-.
            var firmaTab = PrintFunctions.Table();
            firmaTab.NewRow();
            firmaTab.Add(PrintFunctions.Text("\n\nImię i nazwisko\n\n\n", 10, 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
            firmaTab.Add(PrintFunctions.Text("\n\nAdres\n\n\n", 10, 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
            firmaTab.Close();

            // A 20-wide title sits over firmaTab, equal to its two 10-wide cells. przychodGlTab,
            // wydatekGlTab and koszt2GlTab follow the same pattern: the title width is the sum of
            // the sub-cells below, 16 = 6+5+5, 19 = 5.5+4.5+4.5+4.5 and 11 = 5.5+5.5.
            var kontrahentTab = PrintFunctions.Table();
            kontrahentTab.NewRow();
            kontrahentTab.Add(PrintFunctions.Text("K O N T R A H E N T", 20, 0.25f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            kontrahentTab.NewRow();
            kontrahentTab.Add(firmaTab);
            kontrahentTab.Close();

            var przychodTab = PrintFunctions.Table();
            przychodTab.NewRow();
            przychodTab.Add(PrintFunctions.Text("\nWartość\nsprzedanych\ntowarów\ni usług\n", 6, 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
            przychodTab.Add(PrintFunctions.Text("\nPozostałe przychody", 5, 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
            // The (7+8) here and the (12+13) below name printed column numbers. The code adds
            // nothing up itself: each data row supplies RAZEM_PRZYCHOD and RAZEM_WYDATKI
            // ready-made.
            przychodTab.Add(PrintFunctions.Text("\nRazem przychód\n(7+8)", 5, 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
            przychodTab.Close();

            var przychodGlTab = PrintFunctions.Table();
            przychodGlTab.NewRow();
            przychodGlTab.Add(PrintFunctions.Text("P R Z Y C H Ó D", 16, 0.25f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            przychodGlTab.NewRow();
            przychodGlTab.Add(przychodTab);
            przychodGlTab.Close();

            var wydatekTab = PrintFunctions.Table();
            wydatekTab.NewRow();
            wydatekTab.Add(PrintFunctions.Text("\nWynagro-\ndzenia\nw gotówce\ni naturze\n", 5.5f, 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
            wydatekTab.Add(PrintFunctions.Text("\nPozostałe\nwydatki", 4.5f, 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
            wydatekTab.Add(PrintFunctions.Text("\nRazem\nwydatki (12+13)", 4.5f, 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
            // The heading of column 15 comes from the PKPiR/Kolumna15 setting, while its values
            // come from the WYDATKI_INNE data column.
            wydatekTab.Add(PrintFunctions.Text("\n" + Settings.ReadString("PKPiR", "Kolumna15"), 4.5f, 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
            wydatekTab.Close();

            var wydatekGlTab = PrintFunctions.Table();
            wydatekGlTab.NewRow();
            wydatekGlTab.Add(PrintFunctions.Text("W Y D A T K I  ( K O S Z T Y )", 19, 0.25f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            wydatekGlTab.NewRow();
            wydatekGlTab.Add(wydatekTab);
            wydatekGlTab.Close();

            // Two 5.5-wide cells make up the 11-wide research column. In the number row this is
            // the single column -16-. In each data row it is BADANIA_OPIS plus BADANIA_KOSZT.
            var koszt2Tab = PrintFunctions.Table();
            koszt2Tab.NewRow();
            koszt2Tab.Add(PrintFunctions.Text("\nOpis kosztu\n", 5.5f, 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
            koszt2Tab.Add(PrintFunctions.Text("\nWartość\n", 5.5f, 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
            koszt2Tab.Close();

            var koszt2GlTab = PrintFunctions.Table();
            koszt2GlTab.NewRow();
            koszt2GlTab.Add(PrintFunctions.Text("Koszty działalności badawczo-\nrozwojowej, o których mowa\nw art. 26e ustawy o podatku\ndochodowym", 11, 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
            koszt2GlTab.NewRow();
            koszt2GlTab.Add(koszt2Tab);
            koszt2GlTab.Close();

            // Lays out every top-level column group. The widths run
            // 2.5+5+5.5+20+7.5+16+5+4.5+19+11+4 = 100. The first five groups make the 40.5 width
            // that the footer labels span.
            var headerTab = PrintFunctions.Table();
            headerTab.NewRow();
            headerTab.Add(PrintFunctions.Text("\n\nLp.", 2.5f, 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
            headerTab.Add(PrintFunctions.Text("\nData zdarzenia gospodar-\nczego", 5, 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
            headerTab.Add(PrintFunctions.Text("\n\nNr dowodu\nksięgowego", 5.5f, 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
            headerTab.Add(kontrahentTab, PrintFunctions.Fill);
            headerTab.Add(PrintFunctions.Text("\n\nOpis zdarzenia\ngospodarczego", 7.5f, 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
            headerTab.Add(przychodGlTab, PrintFunctions.Fill);
            headerTab.Add(PrintFunctions.Text("Zakup\ntowarów\nhandlowych\ni\nmateriałów\nwg cen\nzakupu", 5f, 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
            headerTab.Add(PrintFunctions.Text("\nKoszty\nuboczne\nzakupu", 4.5f, 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
            headerTab.Add(wydatekGlTab, PrintFunctions.Fill);
            headerTab.Add(koszt2GlTab, PrintFunctions.Fill);
            headerTab.Add(PrintFunctions.Text("\n\nUwagi", 4, 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
            headerTab.Close();

            // Flattens the heading groups into 17 single cells, each as wide as the heading
            // sub-cell above it. For example, -7- to -9- are 6, 5 and 5 under the 16-wide PRZYCHÓD
            // block, and -16- covers both 5.5 research cells.
            var numerTable = PrintFunctions.Table();
            numerTable.NewRow();
            numerTable.Add(PrintFunctions.Text("-1-", 2.5f, 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
            numerTable.Add(PrintFunctions.Text("-2-", 5, 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
            numerTable.Add(PrintFunctions.Text("-3-", 5.5f, 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
            numerTable.Add(PrintFunctions.Text("-4-", 10, 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
            numerTable.Add(PrintFunctions.Text("-5-", 10, 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
            numerTable.Add(PrintFunctions.Text("-6-", 7.5f, 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
            numerTable.Add(PrintFunctions.Text("-7-", 6, 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
            numerTable.Add(PrintFunctions.Text("-8-", 5, 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
            numerTable.Add(PrintFunctions.Text("-9-", 5, 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
            numerTable.Add(PrintFunctions.Text("-10-", 5, 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
            numerTable.Add(PrintFunctions.Text("-11-", 4.5f, 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
            numerTable.Add(PrintFunctions.Text("-12-", 5.5f, 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
            numerTable.Add(PrintFunctions.Text("-13-", 4.5f, 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
            numerTable.Add(PrintFunctions.Text("-14-", 4.5f, 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
            numerTable.Add(PrintFunctions.Text("-15-", 4.5f, 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
            numerTable.Add(PrintFunctions.Text("-16-", 11f, 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
            numerTable.Add(PrintFunctions.Text("-17-", 4, 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
            numerTable.Close();

            var tableWiersze = PrintFunctions.Table();
            // Adds one print row per DataTable row, in table order. With an empty table the body
            // has no rows, but the headers and footer are still added below.
            foreach (DataRow rows in dane.Rows)
            {
                tableWiersze.NewRow();
                // LP is right-aligned and gets a trailing dot, so LP 12 prints as "12.". A DBNull
                // value prints as a bare ".".
                tableWiersze.Add(PrintFunctions.Text(rows["LP"].ToString() + ".", 2.5f, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
                tableWiersze.Add(PrintFunctions.Text(rows["DATA"].ToString(), 5, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
                tableWiersze.Add(PrintFunctions.Text(rows["NUMER"].ToString(), 5.5f, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
                tableWiersze.Add(PrintFunctions.Text(rows["FIRMA"].ToString(), 10f, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
                tableWiersze.Add(PrintFunctions.Text(rows["ADRES"].ToString(), 10f, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
                tableWiersze.Add(PrintFunctions.Text(rows["OPIS"].ToString(), 7.5f, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
                // Money cells go through Sum with a column name instead of Text. The footer's
                // PageSum, LastTotalSum and TotalSum calls use the same name strings, so the names
                // must stay identical in both places.
                tableWiersze.Add(PrintFunctions.Sum("SPRZEDAZ", rows["SPRZEDAZ"], 6f, 0.25f, FontStyle.Regular, 8));
                tableWiersze.Add(PrintFunctions.Sum("SPRZEDAZ_INNE", rows["SPRZEDAZ_INNE"], 5f, 0.25f, FontStyle.Regular, 8));
                tableWiersze.Add(PrintFunctions.Sum("RAZEM_PRZYCHOD", rows["RAZEM_PRZYCHOD"], 5f, 0.25f, FontStyle.Regular, 8));
                tableWiersze.Add(PrintFunctions.Sum("ZAKUP", rows["ZAKUP"], 5f, 0.25f, FontStyle.Regular, 8));
                tableWiersze.Add(PrintFunctions.Sum("ZAKUP_KOSZTY", rows["ZAKUP_KOSZTY"], 4.5f, 0.25f, FontStyle.Regular, 8));
                tableWiersze.Add(PrintFunctions.Sum("WYNAGRODZENIA", rows["WYNAGRODZENIA"], 5.5f, 0.25f, FontStyle.Regular, 8));
                tableWiersze.Add(PrintFunctions.Sum("WYDATKI", rows["WYDATKI"], 4.5f, 0.25f, FontStyle.Regular, 8));
                tableWiersze.Add(PrintFunctions.Sum("RAZEM_WYDATKI", rows["RAZEM_WYDATKI"], 4.5f, 0.25f, FontStyle.Regular, 8));
                tableWiersze.Add(PrintFunctions.Sum("WYDATKI_INNE", rows["WYDATKI_INNE"], 4.5f, 0.25f, FontStyle.Regular, 8));
                // Column 16 splits here into a 5.5-wide text description and a 5.5-wide summed
                // value. Only BADANIA_KOSZT is totalled.
                tableWiersze.Add(PrintFunctions.Text(rows["BADANIA_OPIS"].ToString(), 5.5f, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
                tableWiersze.Add(PrintFunctions.Sum("BADANIA_KOSZT", rows["BADANIA_KOSZT"], 5.5f, 0.25f, FontStyle.Regular, 8));
                tableWiersze.Add(PrintFunctions.Text(rows["UWAGI"].ToString(), 4f, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            }
            tableWiersze.Close();

            // One label per footer sum row: page sum, carry-over from the previous page and total
            // since the start of the year. Each label is 40.5 wide, the combined width of columns
            // 1 to 6, so the sums start under column 7.
            var sumaTab = PrintFunctions.Cross();
            sumaTab.NewRow();
            sumaTab.Add(PrintFunctions.Text("Suma strony:", 40.5f, 0.25f, StringAlignment.Far, true, FontStyle.Bold, 8));
            sumaTab.NewRow();
            sumaTab.Add(PrintFunctions.Text("Przeniesienie z poprzedniej strony:", 40.5f, 0.25f, StringAlignment.Far, true, FontStyle.Bold, 8));
            sumaTab.NewRow();
            sumaTab.Add(PrintFunctions.Text("Razem od początku roku:", 40.5f, 0.25f, StringAlignment.Far, true, FontStyle.Bold, 8));
            sumaTab.Close();

            var sumaWierszeTabela = PrintFunctions.Table();
            sumaWierszeTabela.NewRow();
            // Row one uses PageSum, row two LastTotalSum and row three TotalSum, in the same order
            // as the labels in sumaTab. Reordering one table without the other puts each total
            // beside the wrong label.
            sumaWierszeTabela.Add(PrintFunctions.PageSum("SPRZEDAZ", 6f, 0.25f, FontStyle.Regular, 8));
            sumaWierszeTabela.Add(PrintFunctions.PageSum("SPRZEDAZ_INNE", 5f, 0.25f, FontStyle.Regular, 8));
            sumaWierszeTabela.Add(PrintFunctions.PageSum("RAZEM_PRZYCHOD", 5f, 0.25f, FontStyle.Regular, 8));
            sumaWierszeTabela.Add(PrintFunctions.PageSum("ZAKUP", 5f, 0.25f, FontStyle.Regular, 8));
            sumaWierszeTabela.Add(PrintFunctions.PageSum("ZAKUP_KOSZTY", 4.5f, 0.25f, FontStyle.Regular, 8));
            sumaWierszeTabela.Add(PrintFunctions.PageSum("WYNAGRODZENIA", 5.5f, 0.25f, FontStyle.Regular, 8));
            sumaWierszeTabela.Add(PrintFunctions.PageSum("WYDATKI", 4.5f, 0.25f, FontStyle.Regular, 8));
            sumaWierszeTabela.Add(PrintFunctions.PageSum("RAZEM_WYDATKI", 4.5f, 0.25f, FontStyle.Regular, 8));
            sumaWierszeTabela.Add(PrintFunctions.PageSum("WYDATKI_INNE", 4.5f, 0.25f, FontStyle.Regular, 8));
            // BADANIA_KOSZT is 11 wide here, the full column 16, because the description cell has
            // nothing to add up. Each row covers 55.5, so with the 40.5 labels the footer ends at
            // 96 and leaves the 4-wide Uwagi column empty.
            sumaWierszeTabela.Add(PrintFunctions.PageSum("BADANIA_KOSZT", 11f, 0.25f, FontStyle.Regular, 8));
            sumaWierszeTabela.NewRow();
            sumaWierszeTabela.Add(PrintFunctions.LastTotalSum("SPRZEDAZ", 6f, 0.25f, FontStyle.Regular, 8));
            sumaWierszeTabela.Add(PrintFunctions.LastTotalSum("SPRZEDAZ_INNE", 5f, 0.25f, FontStyle.Regular, 8));
            sumaWierszeTabela.Add(PrintFunctions.LastTotalSum("RAZEM_PRZYCHOD", 5f, 0.25f, FontStyle.Regular, 8));
            sumaWierszeTabela.Add(PrintFunctions.LastTotalSum("ZAKUP", 5f, 0.25f, FontStyle.Regular, 8));
            sumaWierszeTabela.Add(PrintFunctions.LastTotalSum("ZAKUP_KOSZTY", 4.5f, 0.25f, FontStyle.Regular, 8));
            sumaWierszeTabela.Add(PrintFunctions.LastTotalSum("WYNAGRODZENIA", 5.5f, 0.25f, FontStyle.Regular, 8));
            sumaWierszeTabela.Add(PrintFunctions.LastTotalSum("WYDATKI", 4.5f, 0.25f, FontStyle.Regular, 8));
            sumaWierszeTabela.Add(PrintFunctions.LastTotalSum("RAZEM_WYDATKI", 4.5f, 0.25f, FontStyle.Regular, 8));
            sumaWierszeTabela.Add(PrintFunctions.LastTotalSum("WYDATKI_INNE", 4.5f, 0.25f, FontStyle.Regular, 8));
            sumaWierszeTabela.Add(PrintFunctions.LastTotalSum("BADANIA_KOSZT", 11f, 0.25f, FontStyle.Regular, 8));
            sumaWierszeTabela.NewRow();
            sumaWierszeTabela.Add(PrintFunctions.TotalSum("SPRZEDAZ", 6f, 0.25f, FontStyle.Regular, 8));
            sumaWierszeTabela.Add(PrintFunctions.TotalSum("SPRZEDAZ_INNE", 5f, 0.25f, FontStyle.Regular, 8));
            sumaWierszeTabela.Add(PrintFunctions.TotalSum("RAZEM_PRZYCHOD", 5f, 0.25f, FontStyle.Regular, 8));
            sumaWierszeTabela.Add(PrintFunctions.TotalSum("ZAKUP", 5f, 0.25f, FontStyle.Regular, 8));
            sumaWierszeTabela.Add(PrintFunctions.TotalSum("ZAKUP_KOSZTY", 4.5f, 0.25f, FontStyle.Regular, 8));
            sumaWierszeTabela.Add(PrintFunctions.TotalSum("WYNAGRODZENIA", 5.5f, 0.25f, FontStyle.Regular, 8));
            sumaWierszeTabela.Add(PrintFunctions.TotalSum("WYDATKI", 4.5f, 0.25f, FontStyle.Regular, 8));
            sumaWierszeTabela.Add(PrintFunctions.TotalSum("RAZEM_WYDATKI", 4.5f, 0.25f, FontStyle.Regular, 8));
            sumaWierszeTabela.Add(PrintFunctions.TotalSum("WYDATKI_INNE", 4.5f, 0.25f, FontStyle.Regular, 8));
            sumaWierszeTabela.Add(PrintFunctions.TotalSum("BADANIA_KOSZT", 11f, 0.25f, FontStyle.Regular, 8));
            sumaWierszeTabela.Close();

            // Puts the labels and the three sum rows side by side in one row.
            var footerTab = PrintFunctions.Cross();
            footerTab.NewRow();
            footerTab.Add(sumaTab);
            footerTab.Add(sumaWierszeTabela);
            footerTab.Close();

            // Headers are added in top-to-bottom order: title, company line, spacer, column
            // headings, column numbers.
            PrintManager.AddHeader(PrintFunctions.HeaderLarge(PrintManager.Title));
            // Joins NazwaFirmy, Adres, Kod and Miejscowosc from the DaneFirmy section as "name,
            // address code town".
            PrintManager.AddHeader(PrintFunctions.HeaderSmall(Settings.ReadString("DaneFirmy", "NazwaFirmy") + ", " + Settings.ReadString("DaneFirmy", "Adres") + " " + Settings.ReadString("DaneFirmy", "Kod") + " " + Settings.ReadString("DaneFirmy", "Miejscowosc")));
            PrintManager.AddHeader(PrintFunctions.Space());
            PrintManager.AddHeader(headerTab);
            PrintManager.AddHeader(numerTable);
            // The data rows go in as the body and the totals as the footer, kept apart from the
            // headers.
            PrintManager.Add(tableWiersze);
            PrintManager.AddFooter(footerTab);
        }
    }
}
