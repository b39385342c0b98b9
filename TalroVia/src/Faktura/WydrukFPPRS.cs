/*
 * Builds a quarterly print that sums deductions with a positive value per fund name, next to the
 * net value of their documents. CreateParameters registers the year and the quarter under the
 * group WydrukFPPRSFOR. CreatePrint reads both back to filter the query by sale date and to build
 * the title and heading, then fills a three-column table between BeginDocument and EndDocument.
 */
namespace TalroVia.Faktura
{
    using Galnevex.Library;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.Drawing;

    public class WydrukFPPRS : Galnevex.Library.PrintModule
    {
        public WydrukFPPRS(Galnevex.Library.PrintManager printManager, System.Collections.ObjectModel.Collection<System.Data.DataRow> dataRows) : base(printManager, dataRows)
        {
        }

        protected override void CreateParameters()
        {
            base.SaveParameters = true;
            base.AddParameter("Rok", "WydrukFPPRSFOR", "Rok", new Galnevex.Library.Years("DATA_SPRZEDAZY", "NAGLOWEK"), null, true);
            base.AddParameter("Kwartał", "WydrukFPPRSFOR", "Kwartal", new Galnevex.Library.Quarters(), null, true);
        }

        public override void CreatePrint()
        {
            base.BeginDocument();
            // QuarterToMonths turns the quarter number into a month list that goes inside IN(...),
            // so it must give comma-separated month numbers. WARTOSC_NETTO adds a header's
            // SUMA_NETTO_PLN once per matching deduction row, so a header with two deductions
            // under one fund name counts its net sum twice.
            System.Data.DataTable dataTable = Galnevex.Library.DataBase.Select("F.NAZWA, SUM(N.SUMA_NETTO_PLN) AS WARTOSC_NETTO, SUM(F.WARTOSC) AS POTRACENIA", "POTRACENIE F LEFT OUTER JOIN NAGLOWEK N ON N.ID_NAGLOWEK = F.ID_NAGLOWEK", "F.WARTOSC > 0 AND MONTH(N.DATA_SPRZEDAZY) IN (" + Galnevex.Library.Utils.QuarterToMonths(base.GetParameter("WydrukFPPRSFOR", "Kwartal").AsInt) + ") AND YEAR(N.DATA_SPRZEDAZY) = " + base.GetParameter("WydrukFPPRSFOR", "Rok").AsInt.ToString(), "F.NAZWA", "F.NAZWA", 0, 0);
            Galnevex.Library.PrintTable printTable = null;
            // When there are no rows, printTable stays null and no table is built.
            if (dataTable.Rows.Count > 0)
            {
                printTable = base.PrintFunctions.Table();
                printTable.NewRow();
                // The widths 68, 15 and 17 add up to 100, the width that the headings use.
                printTable.Add(base.PrintFunctions.HeaderSmall("Nazwa funduszu", 68f), base.PrintFunctions.Fill);
                printTable.Add(base.PrintFunctions.HeaderSmall("Wartość netto [zł]", 15f), base.PrintFunctions.Fill);
                printTable.Add(base.PrintFunctions.HeaderSmall("Kwota potrąceń [zł]", 17f), base.PrintFunctions.Fill);
                foreach (System.Data.DataRow dataRow in dataTable.Rows)
                {
                    printTable.NewRow();
                    printTable.Add(base.PrintFunctions.Text(dataRow["NAZWA"].ToString(), 68f, 0.5F, System.Drawing.StringAlignment.Near, true, System.Drawing.FontStyle.Regular, 8));
                    printTable.Add(base.PrintFunctions.Text(Galnevex.Library.Utils.ToCurrencyString(dataRow["WARTOSC_NETTO"], 2), 15f, 0.5F, System.Drawing.StringAlignment.Far, true, System.Drawing.FontStyle.Regular, 8));
                    printTable.Add(base.PrintFunctions.Text(Galnevex.Library.Utils.ToCurrencyString(dataRow["POTRACENIA"], 2), 17f, 0.5F, System.Drawing.StringAlignment.Far, true, System.Drawing.FontStyle.Regular, 8));
                }
                printTable.Close();
            }
            // The title and the heading both show the quarter through ToQuarterString and the year
            // as a plain number.
            base.Title = "Zestawienie potrąceń na FPPRS za " + Galnevex.Library.Utils.ToQuarterString(base.GetParameter("WydrukFPPRSFOR", "Kwartal").AsInt) + " " + base.GetParameter("WydrukFPPRSFOR", "Rok").AsInt.ToString();
            // The \r\n in the heading text moves the period onto a second line.
            base.PrintManager.Add(base.PrintFunctions.HeaderLarge("Zestawienie potrąceń na fundusze promocji produktów rolno-spożywczych\r\nZa " + Galnevex.Library.Utils.ToQuarterString(base.GetParameter("WydrukFPPRSFOR", "Kwartal").AsInt) + " " + base.GetParameter("WydrukFPPRSFOR", "Rok").AsInt.ToString() + " roku", 100f));
            base.PrintManager.Add(base.PrintFunctions.HeaderSmall(Galnevex.Library.Settings.ReadString("DaneFirmy", "NazwaFirmy", "") + ", " + Galnevex.Library.Settings.ReadString("DaneFirmy", "Adres", "") + ", " + Galnevex.Library.Settings.ReadString("DaneFirmy", "Kod", "") + " " + Galnevex.Library.Settings.ReadString("DaneFirmy", "Miejscowosc", ""), 100f));
            base.PrintManager.Add(base.PrintFunctions.Space());
            base.PrintManager.Add(printTable);
            base.EndDocument();
        }
    }
}
