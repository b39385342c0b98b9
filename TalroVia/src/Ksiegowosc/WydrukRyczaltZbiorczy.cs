/*
 * Builds a one-year summary print of lump-sum income from the RYCZALT table, with one row per
 * month split across ten rate columns plus a total. CreatePrint first assembles nested header
 * tables. It then queries the database twelve times, once per month, and lays each month's sums
 * into the body. Last it builds a footer of PageSum cells keyed to the same names as the body
 * cells. Widths line up across header, body and footer: 15 for the month, 10 × 5 for the rates and
 * 15 for the total, 80 in all.
 */
using System.Data;
using Galnevex.Library;

namespace TalroVia.Ksiegowosc
{
    public class WydrukRyczaltZbiorczy : PrintModule
    {
        /// <summary>
        /// Year whose months are summed; it is fixed at construction and read by CreatePrint for
        /// both the title and every query.
        /// </summary>
        private int rok;
        public WydrukRyczaltZbiorczy(PrintManager printManager, int rok) : base(printManager)
        {
            this.rok = rok;
        }

        public override void CreatePrint()
        {
            // The title is set first because the large header added near the end reads it back
            // from PrintManager.Title.
            this.PrintManager.Title = "Zbiorcza ewidencja przychodów za " + rok.ToString() + " rok";
            PrintTable stawkaTable = PrintFunctions.Table();
            stawkaTable.NewRow();
            // The rate labels run from 20% down to 3%, the same left-to-right order as the
            // STAWKA200 to STAWKA30 cells in the body, so reordering one means reordering the
            // other. The ten widths of 5 add up to the 50 given to the caption above them.
            stawkaTable.Add(PrintFunctions.Text("20%", 5, 0.75f, System.Drawing.StringAlignment.Center, true, System.Drawing.FontStyle.Bold, 8), PrintFunctions.Fill);
            stawkaTable.Add(PrintFunctions.Text("17%", 5, 0.75f, System.Drawing.StringAlignment.Center, true, System.Drawing.FontStyle.Bold, 8), PrintFunctions.Fill);
            stawkaTable.Add(PrintFunctions.Text("15%", 5, 0.75f, System.Drawing.StringAlignment.Center, true, System.Drawing.FontStyle.Bold, 8), PrintFunctions.Fill);
            stawkaTable.Add(PrintFunctions.Text("14%", 5, 0.75f, System.Drawing.StringAlignment.Center, true, System.Drawing.FontStyle.Bold, 8), PrintFunctions.Fill);
            stawkaTable.Add(PrintFunctions.Text("12,5%", 5, 0.75f, System.Drawing.StringAlignment.Center, true, System.Drawing.FontStyle.Bold, 8), PrintFunctions.Fill);
            stawkaTable.Add(PrintFunctions.Text("12%", 5, 0.75f, System.Drawing.StringAlignment.Center, true, System.Drawing.FontStyle.Bold, 8), PrintFunctions.Fill);
            stawkaTable.Add(PrintFunctions.Text("10%", 5, 0.75f, System.Drawing.StringAlignment.Center, true, System.Drawing.FontStyle.Bold, 8), PrintFunctions.Fill);
            stawkaTable.Add(PrintFunctions.Text("8,5%", 5, 0.75f, System.Drawing.StringAlignment.Center, true, System.Drawing.FontStyle.Bold, 8), PrintFunctions.Fill);
            stawkaTable.Add(PrintFunctions.Text("5,5%", 5, 0.75f, System.Drawing.StringAlignment.Center, true, System.Drawing.FontStyle.Bold, 8), PrintFunctions.Fill);
            stawkaTable.Add(PrintFunctions.Text("3%", 5, 0.75f, System.Drawing.StringAlignment.Center, true, System.Drawing.FontStyle.Bold, 8), PrintFunctions.Fill);
            stawkaTable.Close();
            PrintTable stawkaHeaderTable = PrintFunctions.Table();
            stawkaHeaderTable.NewRow();
            stawkaHeaderTable.Add(PrintFunctions.Text("Przychody opodatkowane ryczałtem od przychodów\newidencjonowanych według stawki", 50, 0.5f, System.Drawing.StringAlignment.Center, true, System.Drawing.FontStyle.Bold, 8), PrintFunctions.Fill);
            stawkaHeaderTable.NewRow();
            // The rate row nests under the caption, so together they form one 50-wide block
            // between the month and total headers.
            stawkaHeaderTable.Add(stawkaTable);
            stawkaHeaderTable.Close();
            PrintTable headerTable = PrintFunctions.Table();
            headerTable.NewRow();
            headerTable.Add(PrintFunctions.Text("\nMiesiąc", 15, 0.5f, System.Drawing.StringAlignment.Center, true, System.Drawing.FontStyle.Bold, 8), PrintFunctions.Fill);
            headerTable.Add(stawkaHeaderTable);
            headerTable.Add(PrintFunctions.Text("Ogółem\nprzychody", 15, 0.5f, System.Drawing.StringAlignment.Center, true, System.Drawing.FontStyle.Bold, 8), PrintFunctions.Fill);
            headerTable.Close();
            PrintTable mainTable = PrintFunctions.Table();
            for(int miesiac = 1; miesiac <= 12; miesiac++)
            {
                // Each month sums only the rows whose DATA_PRZYCHODU falls in that month and year
                // and whose RODZAJ_WPISU is 1 or null. The underscore-prefixed aliases are the
                // names read back from the returned row.
                DataRow suma = DataBase.TopSelect("SUM(STAWKA200) AS _STAWKA200, SUM(STAWKA170) AS _STAWKA170, SUM(STAWKA150) AS _STAWKA150, SUM(STAWKA140) AS _STAWKA140, SUM(STAWKA125) AS _STAWKA125, SUM(STAWKA120) AS _STAWKA120, SUM(STAWKA100) AS _STAWKA100, SUM(STAWKA85) AS _STAWKA85, SUM(STAWKA55) AS _STAWKA55, SUM(STAWKA30) AS _STAWKA30, SUM(RAZEM) AS _RAZEM", "RYCZALT", DataFunctions.And(DataFunctions.WhereEquals("MONTH(DATA_PRZYCHODU)", (long)miesiac), DataFunctions.WhereEquals("YEAR(DATA_PRZYCHODU)", (long)rok), "(RODZAJ_WPISU = 1 OR RODZAJ_WPISU IS NULL)"), "", "");
                mainTable.NewRow();
                mainTable.Add(PrintFunctions.Text(Utils.ToMonthString(miesiac), 15, 0.5f, System.Drawing.StringAlignment.Near, true, System.Drawing.FontStyle.Regular, 8));
                // The key given to each Sum cell is the same string the footer passes to PageSum,
                // so keep both lists identical when adding or renaming a rate.
                mainTable.Add(PrintFunctions.Sum("STAWKA200", suma["_STAWKA200"], 5, 0.5f, System.Drawing.FontStyle.Regular, 8));
                mainTable.Add(PrintFunctions.Sum("STAWKA170", suma["_STAWKA170"], 5, 0.5f, System.Drawing.FontStyle.Regular, 8));
                mainTable.Add(PrintFunctions.Sum("STAWKA150", suma["_STAWKA150"], 5, 0.5f, System.Drawing.FontStyle.Regular, 8));
                mainTable.Add(PrintFunctions.Sum("STAWKA140", suma["_STAWKA140"], 5, 0.5f, System.Drawing.FontStyle.Regular, 8));
                mainTable.Add(PrintFunctions.Sum("STAWKA125", suma["_STAWKA125"], 5, 0.5f, System.Drawing.FontStyle.Regular, 8));
                mainTable.Add(PrintFunctions.Sum("STAWKA120", suma["_STAWKA120"], 5, 0.5f, System.Drawing.FontStyle.Regular, 8));
                mainTable.Add(PrintFunctions.Sum("STAWKA100", suma["_STAWKA100"], 5, 0.5f, System.Drawing.FontStyle.Regular, 8));
                mainTable.Add(PrintFunctions.Sum("STAWKA85", suma["_STAWKA85"], 5, 0.5f, System.Drawing.FontStyle.Regular, 8));
                mainTable.Add(PrintFunctions.Sum("STAWKA55", suma["_STAWKA55"], 5, 0.5f, System.Drawing.FontStyle.Regular, 8));
                mainTable.Add(PrintFunctions.Sum("STAWKA30", suma["_STAWKA30"], 5, 0.5f, System.Drawing.FontStyle.Regular, 8));
                // The total comes from SUM(RAZEM) in the database, not from adding the ten rate
                // sums shown beside it.
                mainTable.Add(PrintFunctions.Sum("RAZEM", suma["_RAZEM"], 15, 0.5f, System.Drawing.FontStyle.Regular, 8));
            }
            mainTable.Close();
            // The Suma label is 15 wide like the month column, so the footer totals fall under the
            // rate and total columns.
            PrintTable rightCross = PrintFunctions.Cross();
            rightCross.NewRow();
            rightCross.Add(PrintFunctions.Text("Suma:", 15, 0.5f, System.Drawing.StringAlignment.Far, true, System.Drawing.FontStyle.Bold, 8));
            rightCross.Close();
            PrintTable totalTable = PrintFunctions.Table();
            totalTable.NewRow();
            totalTable.Add(PrintFunctions.PageSum("STAWKA200", 5, 0.5f, System.Drawing.FontStyle.Regular, 8));
            totalTable.Add(PrintFunctions.PageSum("STAWKA170", 5, 0.5f, System.Drawing.FontStyle.Regular, 8));
            totalTable.Add(PrintFunctions.PageSum("STAWKA150", 5, 0.5f, System.Drawing.FontStyle.Regular, 8));
            totalTable.Add(PrintFunctions.PageSum("STAWKA140", 5, 0.5f, System.Drawing.FontStyle.Regular, 8));
            totalTable.Add(PrintFunctions.PageSum("STAWKA125", 5, 0.5f, System.Drawing.FontStyle.Regular, 8));
            totalTable.Add(PrintFunctions.PageSum("STAWKA120", 5, 0.5f, System.Drawing.FontStyle.Regular, 8));
            totalTable.Add(PrintFunctions.PageSum("STAWKA100", 5, 0.5f, System.Drawing.FontStyle.Regular, 8));
            totalTable.Add(PrintFunctions.PageSum("STAWKA85", 5, 0.5f, System.Drawing.FontStyle.Regular, 8));
            totalTable.Add(PrintFunctions.PageSum("STAWKA55", 5, 0.5f, System.Drawing.FontStyle.Regular, 8));
            totalTable.Add(PrintFunctions.PageSum("STAWKA30", 5, 0.5f, System.Drawing.FontStyle.Regular, 8));
            totalTable.Add(PrintFunctions.PageSum("RAZEM", 15, 0.5f, System.Drawing.FontStyle.Regular, 8));
            totalTable.Close();
            PrintTable footerTable = PrintFunctions.Cross();
            footerTable.NewRow();
            footerTable.Add(rightCross);
            footerTable.Add(totalTable);
            footerTable.Close();
            this.PrintManager.AddHeader(PrintFunctions.HeaderLarge(this.PrintManager.Title, 100));
            // Company name, address, postal code and town come from the DaneFirmy settings
            // section, each defaulting to an empty string. With none set, the line still shows the
            // comma and spaces.
            this.PrintManager.AddHeader(PrintFunctions.HeaderSmall(Galnevex.Library.Settings.ReadString("DaneFirmy", "NazwaFirmy", "") + ", " + Galnevex.Library.Settings.ReadString("DaneFirmy", "Adres", "") + " " + Galnevex.Library.Settings.ReadString("DaneFirmy", "Kod", "") + " " + Galnevex.Library.Settings.ReadString("DaneFirmy", "Miejscowosc", ""), 100));
            this.PrintManager.AddHeader(PrintFunctions.Space());
            // Headers are added in print order: title, company line, blank space, then the column
            // headers.
            this.PrintManager.AddHeader(headerTable);
            this.PrintManager.Add(mainTable);
            this.PrintManager.AddFooter(footerTable);
        }
    }
}
