/*
 * Builds a yearly print that groups purchase document positions by product name and unit, sums
 * quantity, net value and a derived amount, and adds a grand total of that amount.
 * CreateParameters registers the year first. CreatePrint reads the year back by group
 * WydrukFPPRSFOR and key Rok, runs one SQL query, and fills a table between BeginDocument and
 * EndDocument. The same year value also goes into the title and the large heading.
 */
namespace TalroVia.Faktura
{
    using Galnevex.Library;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.Drawing;
    using System.Text;

    public class WydrukFOR : Galnevex.Library.PrintModule
    {
        public WydrukFOR(Galnevex.Library.PrintManager printManager, System.Collections.ObjectModel.Collection<System.Data.DataRow> dataRows) : base(printManager, dataRows)
        {
        }

        protected override void CreateParameters()
        {
            base.SaveParameters = true;
            // The year is stored under the same group and key as in WydrukFPPRS, and CreatePrint
            // must read it back with that pair; its choices are built from DATA_SPRZEDAZY in
            // NAGLOWEK.
            base.AddParameter("Rok", "WydrukFPPRSFOR", "Rok", new Galnevex.Library.Years("DATA_SPRZEDAZY", "NAGLOWEK"), null, true);
        }

        public override void CreatePrint()
        {
            base.BeginDocument();
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            stringBuilder.AppendLine("SELECT");
            stringBuilder.AppendLine("P.NAZWA,");
            stringBuilder.AppendLine("SUM(P.ILOSC) AS ILOSC_JM,");
            stringBuilder.AppendLine("P.JM_IDENTYFIKATOR,");
            // Each net value is multiplied by both the position and the header MNOZNIK, so a
            // factor of -1 on either makes that row's contribution negative; for example, 200 zł
            // with multipliers 1 and -1 adds -200.
            stringBuilder.AppendLine("SUM(P.WARTOSC_NETTO_PLN * P.MNOZNIK * N.MNOZNIK) AS WARTOSC_NETTO,");
            // KWOTA applies the fixed factor 0.00125 to the same signed net value, so 1000 zł of
            // net value gives 1.25 zł.
            stringBuilder.AppendLine("SUM(P.WARTOSC_NETTO_PLN * P.MNOZNIK * N.MNOZNIK * 0.00125) AS KWOTA");
            stringBuilder.AppendLine("FROM");
            stringBuilder.AppendLine("((POZYCJA P");
            stringBuilder.AppendLine("LEFT OUTER JOIN NAGLOWEK N ON N.ID_NAGLOWEK = P.ID_NAGLOWEK)");
            // Although the joins are outer, the WHERE conditions on N and K are not true when
            // either row is missing, so positions without a header or contractor drop out.
            stringBuilder.AppendLine("LEFT OUTER JOIN KONTRAHENT K ON K.ID_KONTRAHENT = N.ID_KONTRAHENT)");
            stringBuilder.AppendLine("WHERE");
            stringBuilder.AppendLine("K.PODLEGA_FOR = TRUE");
            stringBuilder.AppendLine("AND");
            // The string from Dokument.DokumentyZakupu is pasted into the IN list as it is, so it
            // must be valid SQL list text.
            stringBuilder.AppendLine("N.ID_DOKUMENT IN (" + Dokument.DokumentyZakupu() + ")");
            stringBuilder.AppendLine("AND");
            // The year is read as an int and formatted straight into the query, where it is
            // matched against YEAR of the sale date.
            stringBuilder.AppendLine(string.Format("YEAR(N.DATA_SPRZEDAZY) = {0}", base.GetParameter("WydrukFPPRSFOR", "Rok").AsInt));
            stringBuilder.AppendLine("GROUP BY");
            stringBuilder.AppendLine("P.NAZWA, P.JM_IDENTYFIKATOR");
            System.Data.DataTable dataTable = Galnevex.Library.DataBase.Select(stringBuilder.ToString());
            Galnevex.Library.PrintTable printTable = null;

            // When no rows match, no table is built and printTable stays null.
            if (dataTable.Rows.Count > 0) {
                decimal kwotaRazem;
                kwotaRazem = 0.0M;

                printTable = base.PrintFunctions.Table();
                // The column widths 60, 10, 5, 15 and 10 add up to 100, the width that the
                // headings use.
                printTable.Add(base.PrintFunctions.HeaderSmall("Rodzaj produktu rolnego", 60f), base.PrintFunctions.Fill);
                printTable.Add(base.PrintFunctions.HeaderSmall("Ilość", 10f), base.PrintFunctions.Fill);
                printTable.Add(base.PrintFunctions.HeaderSmall("JM", 5f), base.PrintFunctions.Fill);
                printTable.Add(base.PrintFunctions.HeaderSmall("Wartość netto [zł]", 15f), base.PrintFunctions.Fill);
                printTable.Add(base.PrintFunctions.HeaderSmall("Kwota [zł]", 10f), base.PrintFunctions.Fill);
                foreach (System.Data.DataRow dataRow in dataTable.Rows) {
                    printTable.NewRow();
                    printTable.Add(base.PrintFunctions.Text(dataRow["NAZWA"].ToString(), 60f, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8));
                    // The number of decimals for quantity comes from the Ogolne/PrecyzjaJM setting
                    // and defaults to 0, while the money columns use 2.
                    printTable.Add(base.PrintFunctions.Text(Galnevex.Library.Utils.ToCurrencyString(dataRow["ILOSC_JM"],Galnevex.Library.Settings.ReadInt("Ogolne", "PrecyzjaJM", 0)), 10f, 0.5F, StringAlignment.Far, true, FontStyle.Regular, 8));
                    printTable.Add(base.PrintFunctions.Text(dataRow["JM_IDENTYFIKATOR"].ToString(), 5f, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8));
                    printTable.Add(base.PrintFunctions.Text(Galnevex.Library.Utils.ToCurrencyString(dataRow["WARTOSC_NETTO"], 2), 15f, 0.5F, StringAlignment.Far, true, FontStyle.Regular, 8));
                    printTable.Add(base.PrintFunctions.Text(Galnevex.Library.Utils.ToCurrencyString(dataRow["KWOTA"], 2), 10f, 0.5F, StringAlignment.Far, true, FontStyle.Regular, 8));
                    // The total adds the raw KWOTA values from the query, not the formatted cell
                    // text, and is formatted once for the footer.
                    kwotaRazem += Utils.ToDecimal(dataRow["KWOTA"]);
                }
                // The footer row leaves the first three cells empty and borderless, puts Razem:
                // under the net value column and puts the total, with all four borders, under the
                // KWOTA column.
                printTable.NewRow();
                printTable.Add(base.PrintFunctions.Text("", 60f, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8), PrintCellBorders.None);
                printTable.Add(base.PrintFunctions.Text("", 10f, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8), PrintCellBorders.None);
                printTable.Add(base.PrintFunctions.Text("", 5f, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8), PrintCellBorders.None);
                printTable.Add(base.PrintFunctions.Text("Razem:", 15f, 0.5F, StringAlignment.Far, true, FontStyle.Regular, 8), PrintCellBorders.None);
                printTable.Add(base.PrintFunctions.Text(Galnevex.Library.Utils.ToCurrencyString(kwotaRazem, 2), 10f, 0.5F, StringAlignment.Far, true, FontStyle.Regular, 8), PrintCellBorders.Top | PrintCellBorders.Bottom | PrintCellBorders.Left | PrintCellBorders.Right);
                printTable.Close();
            }

            base.Title = "Zestawienie kwot z tytułu wpłat na FOR za " + base.GetParameter("WydrukFPPRSFOR", "Rok").AsInt.ToString() + " rok";

            base.PrintManager.Add(base.PrintFunctions.HeaderLarge("Zestawienie kwot z tytułu wpłat na Fundusz ochrony rolnictwa za " + base.GetParameter("WydrukFPPRSFOR", "Rok").AsInt.ToString() + " rok", 100f));
            // Joins the NazwaFirmy, Adres, Kod and Miejscowosc settings from DaneFirmy with
            // separators, each defaulting to an empty string.
            base.PrintManager.Add(base.PrintFunctions.HeaderSmall(Settings.ReadString("DaneFirmy", "NazwaFirmy", "") + ", " + Settings.ReadString("DaneFirmy", "Adres", "") + ", " + Settings.ReadString("DaneFirmy", "Kod", "") + " " + Settings.ReadString("DaneFirmy", "Miejscowosc", ""), 100f));
            base.PrintManager.Add(base.PrintFunctions.Space());
            base.PrintManager.Add(printTable);
            base.EndDocument();
        }
    }
}
