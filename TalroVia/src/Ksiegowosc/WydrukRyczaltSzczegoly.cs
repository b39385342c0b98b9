/*
 * Prints a landscape revenue register for one month or quarter, with one line per row of the given
 * DataTable: entry number, two dates, document number, ten rate columns, a total and remarks.
 * CreatePrint builds nested PrintTable objects, placing the rate labels inside a captioned group,
 * that group inside the column header, then a row of column numbers, the data rows and a footer of
 * label and sum rows. The Sum cells on the data rows and the PageSum, LastTotalSum and TotalSum
 * cells in the footer use the same column keys, such as STAWKA200 and RAZEM, so both sets must
 * change together. Everything is then handed to the PrintManager as header, body and footer.
 */
using System.Data;
using System.Drawing;
using Galnevex.Library;

namespace TalroVia.Ksiegowosc
{
    public class WydrukRyczaltSzczegoly : PrintModule
    {
        private DataTable dane;
        private int rok;
        private int miesiac;
        private int kwartal;
        private OkresKsiegowy okres;

        /// <summary>
        /// Only stores its arguments. The title uses miesiac only for a monthly okres and kwartal
        /// for any other value, and the DataTable is not read until CreatePrint runs.
        /// </summary>
        public WydrukRyczaltSzczegoly(PrintManager printManager, DataTable dane, int rok, int miesiac, int kwartal, OkresKsiegowy okres)
           : base(printManager, null)
        {
            this.dane = dane;
            this.rok = rok;
            this.miesiac = miesiac;
            this.kwartal = kwartal;
            this.okres = okres;
        }

        #region CreatePrint
        public override void CreatePrint()
        {
            // Set on the shared PrintManager, so the setting applies to the whole printout and not
            // just to these tables.
            PrintManager.Landscape = true;

            // Any period other than Miesieczny is titled as a quarter, so a new enum value would
            // also fall into the else branch.
            if (okres == OkresKsiegowy.Miesieczny)
            {
                PrintManager.Title = "Ewidencja przychodów za " + Utils.ToMonthString(miesiac) + " " + rok;
            }
            else
            {
                PrintManager.Title = "Ewidencja przychodów za " + Utils.ToQuarterString(kwartal) + " " + rok;
            }


            // Ten rate labels, each given 5 as its first number, which add up to the 50 given to
            // the caption cell above them in tableDane2. Each label also lines up with a 5 in the
            // column numbering and in the data rows.
            PrintTable tableDane1 = PrintFunctions.Table();

            tableDane1.NewRow();
            tableDane1.Add(PrintFunctions.Text("20%", 5, 1, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tableDane1.Add(PrintFunctions.Text("17%", 5, 1, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tableDane1.Add(PrintFunctions.Text("15%", 5, 1, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tableDane1.Add(PrintFunctions.Text("14%", 5, 1, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tableDane1.Add(PrintFunctions.Text("12,5%", 5, 1, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tableDane1.Add(PrintFunctions.Text("12%", 5, 1, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tableDane1.Add(PrintFunctions.Text("10%", 5, 1, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tableDane1.Add(PrintFunctions.Text("8,5%", 5, 1, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tableDane1.Add(PrintFunctions.Text("5,5%", 5, 1, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tableDane1.Add(PrintFunctions.Text("3%", 5, 1, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tableDane1.Close();


            PrintTable tableDane2 = PrintFunctions.Table();
            tableDane2.NewRow();
            // The embedded newlines spread the caption over three lines, and the rate labels go in
            // a second row beneath it.
            tableDane2.Add(PrintFunctions.Text("\nPrzychody opodatkowane ryczałtem od przychodów\newidencjonowanych według stawki\n", 50, .5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tableDane2.NewRow();
            tableDane2.Add(tableDane1);
            tableDane2.Close();


            // Captions, in order: Lp., entry date, revenue date, document number, the rate group,
            // total and remarks. Their first numbers add up to 3 + 8 + 8 + 10 + 50 + 8 + 14 = 101,
            // the same total as the numbering row and each data row, which keeps the columns in
            // step.
            PrintTable tableNaglowekKolumny = PrintFunctions.Table();
            tableNaglowekKolumny.NewRow();
            tableNaglowekKolumny.Add(PrintFunctions.Text("\n\nLp.", 3f, .5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tableNaglowekKolumny.Add(PrintFunctions.Text("\n\nData\nwpisu", 8f, .5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tableNaglowekKolumny.Add(PrintFunctions.Text("\nData\nuzyskania\nprzychodu", 8f, .5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tableNaglowekKolumny.Add(PrintFunctions.Text("Numer\ndowodu na\npodstawie\nktórego\ndokonano\nwpisu", 10, .5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tableNaglowekKolumny.Add(tableDane2);
            tableNaglowekKolumny.Add(PrintFunctions.Text("\nOgółem\nprzychody", 8f, .5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tableNaglowekKolumny.Add(PrintFunctions.Text("\n\nUwagi (*)", 14f, .5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tableNaglowekKolumny.Close();

            // Numbers the sixteen printed columns. -5- to -14- are the ten rate columns in the
            // order of the labels above, -15- is the total and -16- the remarks.
            PrintTable tableKolNr = PrintFunctions.Table();
            tableKolNr.NewRow();
            tableKolNr.Add(PrintFunctions.Text("-1-", 3f, .5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tableKolNr.Add(PrintFunctions.Text("-2-", 8f, .5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tableKolNr.Add(PrintFunctions.Text("-3-", 8f, .5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tableKolNr.Add(PrintFunctions.Text("-4-", 10f, .5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tableKolNr.Add(PrintFunctions.Text("-5-", 5f, .5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tableKolNr.Add(PrintFunctions.Text("-6-", 5f, .5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tableKolNr.Add(PrintFunctions.Text("-7-", 5f, .5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tableKolNr.Add(PrintFunctions.Text("-8-", 5f, .5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tableKolNr.Add(PrintFunctions.Text("-9-", 5f, .5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tableKolNr.Add(PrintFunctions.Text("-10-", 5f, .5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tableKolNr.Add(PrintFunctions.Text("-11-", 5f, .5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tableKolNr.Add(PrintFunctions.Text("-12-", 5f, .5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tableKolNr.Add(PrintFunctions.Text("-13-", 5f, .5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tableKolNr.Add(PrintFunctions.Text("-14-", 5f, .5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tableKolNr.Add(PrintFunctions.Text("-15-", 8f, .5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tableKolNr.Add(PrintFunctions.Text("-16-", 14f, .5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tableKolNr.Close();

            // Builds one line per DataRow in the table's order, so an empty table prints only the
            // header and footer. Every column named here must exist in the DataTable, or the
            // DataRow indexer throws ArgumentException.
            PrintTable tableDane = PrintFunctions.Table();
            foreach (DataRow row in dane.Rows)
            {
                tableDane.NewRow();
                // A database null in LP prints as a lone dot, because DBNull converts to an empty
                // string.
                tableDane.Add(PrintFunctions.Text(row["LP"] + ".", 3f, .5f, StringAlignment.Far, true, FontStyle.Regular, 8));
                // Both dates are printed with the default ToString of whatever the column holds,
                // so a DateTime column includes the time of day and follows the current culture.
                tableDane.Add(PrintFunctions.Text(row["DATA_WPISU"].ToString(), 8f, .5f, StringAlignment.Near, true, FontStyle.Regular, 8));
                tableDane.Add(PrintFunctions.Text(row["DATA_PRZYCHODU"].ToString(), 8f, .5f, StringAlignment.Near, true, FontStyle.Regular, 8));
                tableDane.Add(PrintFunctions.Text(row["NUMER"].ToString(), 10f, .5f, StringAlignment.Near, true, FontStyle.Regular, 8));
                // The first argument is the key that the footer's PageSum, LastTotalSum and
                // TotalSum cells name. The rate cells run left to right in the same order as the
                // labels in tableDane1.
                tableDane.Add(PrintFunctions.Sum("STAWKA200", row["STAWKA200"], 5f, .5f, FontStyle.Regular, 8));
                tableDane.Add(PrintFunctions.Sum("STAWKA170", row["STAWKA170"], 5f, .5f, FontStyle.Regular, 8));
                tableDane.Add(PrintFunctions.Sum("STAWKA150", row["STAWKA150"], 5f, .5f, FontStyle.Regular, 8));
                tableDane.Add(PrintFunctions.Sum("STAWKA140", row["STAWKA140"], 5f, .5f, FontStyle.Regular, 8));
                tableDane.Add(PrintFunctions.Sum("STAWKA125", row["STAWKA125"], 5f, .5f, FontStyle.Regular, 8));
                tableDane.Add(PrintFunctions.Sum("STAWKA120", row["STAWKA120"], 5f, .5f, FontStyle.Regular, 8));
                tableDane.Add(PrintFunctions.Sum("STAWKA100", row["STAWKA100"], 5f, .5f, FontStyle.Regular, 8));
                tableDane.Add(PrintFunctions.Sum("STAWKA85", row["STAWKA85"], 5f, .5f, FontStyle.Regular, 8));
                tableDane.Add(PrintFunctions.Sum("STAWKA55", row["STAWKA55"], 5f, .5f, FontStyle.Regular, 8));
                tableDane.Add(PrintFunctions.Sum("STAWKA30", row["STAWKA30"], 5f, .5f, FontStyle.Regular, 8));
                // RAZEM is printed from the row as given; it is not computed here from the ten
                // rate amounts.
                tableDane.Add(PrintFunctions.Sum("RAZEM", row["RAZEM"], 8f, .5f, FontStyle.Regular, 8));
                tableDane.Add(PrintFunctions.Text(row["UWAGI"].ToString(), 14f, .5f, StringAlignment.Near, true, FontStyle.Regular, 8));
            }
            tableDane.Close();

            // Three stacked footer labels: page sum, carry-over from the previous page and total
            // since the start of the year. The 29 equals 3 + 8 + 8 + 10, the first numbers of the
            // first four columns, so the amounts beside the labels fall under columns 5 to 15. The
            // label order must match the three rows of tableSumy1.
            PrintTable tableOpisowaSuma1 = PrintFunctions.Cross();
            tableOpisowaSuma1.NewRow();
            tableOpisowaSuma1.Add(PrintFunctions.Text("Suma strony:", 29f, .5f, StringAlignment.Far, true, FontStyle.Bold, 8));
            tableOpisowaSuma1.NewRow();
            tableOpisowaSuma1.Add(PrintFunctions.Text("Przeniesienie z poprzedniej strony:", 29f, .5f, StringAlignment.Far, true, FontStyle.Bold, 8));
            tableOpisowaSuma1.NewRow();
            tableOpisowaSuma1.Add(PrintFunctions.Text("Razem od początku roku:", 29f, .5f, StringAlignment.Far, true, FontStyle.Bold, 8));
            tableOpisowaSuma1.Close();

            // Each row has eleven cells, for the ten rates and RAZEM, with none for the remarks
            // column. Row one uses PageSum, row two LastTotalSum and row three TotalSum, matching
            // the labels in tableOpisowaSuma1 by position.
            PrintTable tableSumy1 = PrintFunctions.Table();
            tableSumy1.NewRow();
            tableSumy1.Add(PrintFunctions.PageSum("STAWKA200", 5f, .5f, FontStyle.Regular, 8));
            tableSumy1.Add(PrintFunctions.PageSum("STAWKA170", 5f, .5f, FontStyle.Regular, 8));
            tableSumy1.Add(PrintFunctions.PageSum("STAWKA150", 5f, .5f, FontStyle.Regular, 8));
            tableSumy1.Add(PrintFunctions.PageSum("STAWKA140", 5f, .5f, FontStyle.Regular, 8));
            tableSumy1.Add(PrintFunctions.PageSum("STAWKA125", 5f, .5f, FontStyle.Regular, 8));
            tableSumy1.Add(PrintFunctions.PageSum("STAWKA120", 5f, .5f, FontStyle.Regular, 8));
            tableSumy1.Add(PrintFunctions.PageSum("STAWKA100", 5f, .5f, FontStyle.Regular, 8));
            tableSumy1.Add(PrintFunctions.PageSum("STAWKA85", 5f, .5f, FontStyle.Regular, 8));
            tableSumy1.Add(PrintFunctions.PageSum("STAWKA55", 5f, .5f, FontStyle.Regular, 8));
            tableSumy1.Add(PrintFunctions.PageSum("STAWKA30", 5f, .5f, FontStyle.Regular, 8));
            tableSumy1.Add(PrintFunctions.PageSum("RAZEM", 8f, .5f, FontStyle.Regular, 8));
            tableSumy1.NewRow();
            tableSumy1.Add(PrintFunctions.LastTotalSum("STAWKA200", 5f, .5f, FontStyle.Regular, 8));
            tableSumy1.Add(PrintFunctions.LastTotalSum("STAWKA170", 5f, .5f, FontStyle.Regular, 8));
            tableSumy1.Add(PrintFunctions.LastTotalSum("STAWKA150", 5f, .5f, FontStyle.Regular, 8));
            tableSumy1.Add(PrintFunctions.LastTotalSum("STAWKA140", 5f, .5f, FontStyle.Regular, 8));
            tableSumy1.Add(PrintFunctions.LastTotalSum("STAWKA125", 5f, .5f, FontStyle.Regular, 8));
            tableSumy1.Add(PrintFunctions.LastTotalSum("STAWKA120", 5f, .5f, FontStyle.Regular, 8));
            tableSumy1.Add(PrintFunctions.LastTotalSum("STAWKA100", 5f, .5f, FontStyle.Regular, 8));
            tableSumy1.Add(PrintFunctions.LastTotalSum("STAWKA85", 5f, .5f, FontStyle.Regular, 8));
            tableSumy1.Add(PrintFunctions.LastTotalSum("STAWKA55", 5f, .5f, FontStyle.Regular, 8));
            tableSumy1.Add(PrintFunctions.LastTotalSum("STAWKA30", 5f, .5f, FontStyle.Regular, 8));
            tableSumy1.Add(PrintFunctions.LastTotalSum("RAZEM", 8f, .5f, FontStyle.Regular, 8));
            tableSumy1.NewRow();
            tableSumy1.Add(PrintFunctions.TotalSum("STAWKA200", 5f, .5f, FontStyle.Regular, 8));
            tableSumy1.Add(PrintFunctions.TotalSum("STAWKA170", 5f, .5f, FontStyle.Regular, 8));
            tableSumy1.Add(PrintFunctions.TotalSum("STAWKA150", 5f, .5f, FontStyle.Regular, 8));
            tableSumy1.Add(PrintFunctions.TotalSum("STAWKA140", 5f, .5f, FontStyle.Regular, 8));
            tableSumy1.Add(PrintFunctions.TotalSum("STAWKA125", 5f, .5f, FontStyle.Regular, 8));
            tableSumy1.Add(PrintFunctions.TotalSum("STAWKA120", 5f, .5f, FontStyle.Regular, 8));
            tableSumy1.Add(PrintFunctions.TotalSum("STAWKA100", 5f, .5f, FontStyle.Regular, 8));
            tableSumy1.Add(PrintFunctions.TotalSum("STAWKA85", 5f, .5f, FontStyle.Regular, 8));
            tableSumy1.Add(PrintFunctions.TotalSum("STAWKA55", 5f, .5f, FontStyle.Regular, 8));
            tableSumy1.Add(PrintFunctions.TotalSum("STAWKA30", 5f, .5f, FontStyle.Regular, 8));
            tableSumy1.Add(PrintFunctions.TotalSum("RAZEM", 8f, .5f, FontStyle.Regular, 8));
            tableSumy1.Close();

            // Places the label column and the sum grid side by side as the single footer block.
            PrintTable tableSumy = PrintFunctions.Cross();
            tableSumy.NewRow();
            tableSumy.Add(tableOpisowaSuma1);
            tableSumy.Add(tableSumy1);
            tableSumy.Close();

            // nagłówek strony
            PrintManager.AddHeader(PrintFunctions.HeaderLarge(PrintManager.Title, 100));
            // The company name, address, postal code and town are read from the DaneFirmy section
            // and joined with a comma and spaces. A missing value defaults to empty, so its
            // separators still print.
            PrintManager.AddHeader(PrintFunctions.HeaderSmall(
                Settings.ReadString("DaneFirmy", "NazwaFirmy", "") + ", " +
                Settings.ReadString("DaneFirmy", "Adres", "") + " " +
                Settings.ReadString("DaneFirmy", "Kod", "") + " " +
                Settings.ReadString("DaneFirmy", "Miejscowosc", ""), 100));
            // Header items are added in this order: title, company line, a blank space, the column
            // captions and then the column numbers.
            PrintManager.AddHeader(PrintFunctions.Space());
            PrintManager.AddHeader(tableNaglowekKolumny);
            PrintManager.AddHeader(tableKolNr);

            // dane
            PrintManager.Add(tableDane);

            // stopka
            PrintManager.AddFooter(tableSumy);
        }
        #endregion
    }
}
