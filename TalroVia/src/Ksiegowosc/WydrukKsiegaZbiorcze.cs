/*
 * Prints a landscape yearly summary of the income and expense book for the year given to the
 * constructor. For each of the twelve months it sums ten money columns of the KSIEGA table and
 * prints one row per month. The page also has a two-level column header, a row of column numbers
 * and a footer of running totals. Each header group is built from the inside out: a sub-table is
 * closed first and then added into the table that holds it. The monthly Sum cells and the footer
 * PageSum cells use the same column keys.
 */
using System.Data;
using System.Drawing;
using Galnevex.Library;

namespace TalroVia.Ksiegowosc
{
	/// <summary>
	/// A print module whose whole layout and data are produced by CreatePrint, using the year
	/// stored by the constructor.
	/// </summary>
	public class WydrukKsiegaZbiorcze : PrintModule
	{
		private int rok;
		private OkresKsiegowy okres;

		/// <summary>
		/// Only stores the arguments; no query runs until CreatePrint.
		/// </summary>
		public WydrukKsiegaZbiorcze(PrintManager printManager, int rok, OkresKsiegowy okres)
			: base(printManager)
		{
			this.rok = rok;
			this.okres = okres;
		}

		/// <summary>
		/// Sets orientation and title first, because the large header added near the end reads
		/// PrintManager.Title back. Then it builds the header, body and footer tables and hands
		/// them to PrintManager in that order.
		/// </summary>
		public override void CreatePrint()
		{
			PrintManager.Landscape = true;
			PrintManager.Title = "Zbiorcze podsumowanie księgi przychodów i rozchodów za " + rok + " rok";

			// Sub-columns of the income group. Their sizes 8+8+8 add up to 24, the size of the
			// banner above them, so the two rows line up.
			PrintTable przychodTableTemp = PrintFunctions.Table();
			{
				przychodTableTemp.NewRow();
				przychodTableTemp.Add(PrintFunctions.Text("Wartość sprzedanych towarów i usług", 8, 0.25F, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
				przychodTableTemp.Add(PrintFunctions.Text("\nPozostałe przychody", 8, 0.25F, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
				// The 7 and 8 refer to the column numbers printed in the numbered row built below.
				przychodTableTemp.Add(PrintFunctions.Text("Razem przychód\n(7+8)", 8, 0.25F, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
			}
			przychodTableTemp.Close();

			PrintTable innerPrzychodTable = PrintFunctions.Table();
			{
				innerPrzychodTable.NewRow();
				innerPrzychodTable.Add(PrintFunctions.Text("P R Z Y C H Ó D", 24, 0.25F, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);

				innerPrzychodTable.NewRow();
				innerPrzychodTable.Add(przychodTableTemp);
			}
			innerPrzychodTable.Close();

			PrintTable rozchodTableTemp = PrintFunctions.Table();
			{
				rozchodTableTemp.NewRow();
				// Sub-columns of the expenses group: 8+8+8+7 = 31, the size of its banner.
				rozchodTableTemp.Add(PrintFunctions.Text("Wynagro-\ndzenia w gotówce i naturze", 8, 0.25F, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
				rozchodTableTemp.Add(PrintFunctions.Text("\nPozostałe wydatki", 8, 0.25F, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
				rozchodTableTemp.Add(PrintFunctions.Text("Razem wydatki (12+13)", 8, 0.25F, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
				// This column's label comes from the PKPiR/Kolumna15 setting and is empty when
				// that key is missing. Its size of 7 matches the -15- number cell and the
				// WYDATKI_INNE data cell.
				rozchodTableTemp.Add(PrintFunctions.Text("\n" + Settings.ReadString("PKPiR", "Kolumna15", ""), 7F, 0.25F, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
			}
			rozchodTableTemp.Close();

			PrintTable innerRozchodTable = PrintFunctions.Table();
			{
				innerRozchodTable.NewRow();
				innerRozchodTable.Add(PrintFunctions.Text("W Y D A T K I  ( K O S Z T Y )", 31, 0.25F, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);

				innerRozchodTable.NewRow();
				innerRozchodTable.Add(rozchodTableTemp);
			}
			innerRozchodTable.Close();

			// Top header row. Its sizes 10+24+10+7+31+18 add up to 100, the same value passed to
			// the large and small headers.
			PrintTable topTable = PrintFunctions.Table();
			{
				topTable.NewRow();
				topTable.Add(PrintFunctions.Text("\n\nMiesiąc", 10, 0.25F, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
				topTable.Add(innerPrzychodTable, PrintFunctions.Fill);
				topTable.Add(PrintFunctions.Text("Zakup towarów handlowych i materiałów wg cen zakupu", 10, 0.25F, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
				topTable.Add(PrintFunctions.Text("\nKoszty uboczne zakupu", 7, 0.25F, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
				topTable.Add(innerRozchodTable, PrintFunctions.Fill);
				topTable.Add(PrintFunctions.Text("Wartość kosztów działalności badawczo-rozwojowej, o których mowa w art. 26e ustawy o podatku dochodowym", 18, 0.25F, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);

			}
			topTable.Close();

			// Number row. Its sizes 10,8,8,8,10,7,8,8,8,7,18 repeat the leaf column sizes in
			// order, so each number sits over its data column; they also add up to 100.
			PrintTable topTable2 = PrintFunctions.Table();
			{
				topTable2.NewRow();
				topTable2.Add(PrintFunctions.Text("-6-", 10, 0.25F, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
				topTable2.Add(PrintFunctions.Text("-7-", 8, 0.25F, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
				topTable2.Add(PrintFunctions.Text("-8-", 8, 0.25F, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
				topTable2.Add(PrintFunctions.Text("-9-", 8, 0.25F, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
				topTable2.Add(PrintFunctions.Text("-10-", 10, 0.25F, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
				topTable2.Add(PrintFunctions.Text("-11-", 7, 0.25F, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
				topTable2.Add(PrintFunctions.Text("-12-", 8, 0.25F, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
				topTable2.Add(PrintFunctions.Text("-13-", 8, 0.25F, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
				topTable2.Add(PrintFunctions.Text("-14-", 8, 0.25F, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
				topTable2.Add(PrintFunctions.Text("-15-", 7, 0.25F, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
				topTable2.Add(PrintFunctions.Text("-16-", 18, 0.25F, StringAlignment.Center, true, FontStyle.Regular, 8), PrintFunctions.Fill);
			}
			topTable2.Close();

			PrintTable insideTable = PrintFunctions.Table();
			// Months 1 to 12, with one aggregate query per month, so the body always has twelve
			// rows.
			for (int i = 1; i <= 12; i++)
			{
				// Each sum gets an underscore-prefixed alias, which is why the cells below read
				// suma with "_" + name. Rows match when MONTH(DATA_UJECIA) equals i and
				// YEAR(DATA_UJECIA) equals rok. In standard SQL a month with no entries gives NULL
				// sums, not zero.
				DataRow suma = DataBase.TopSelect("SUM(" + "SPRZEDAZ" + ") AS _" + "SPRZEDAZ" + ", " +
					"SUM(" + "SPRZEDAZ_INNE" + ") AS _" + "SPRZEDAZ_INNE" + ", " +
					"SUM(" + "RAZEM_PRZYCHOD" + ") AS _" + "RAZEM_PRZYCHOD" + ", " +
					"SUM(" + "ZAKUP" + ") AS _" + "ZAKUP" + ", " +
					"SUM(" + "ZAKUP_KOSZTY" + ") AS _" + "ZAKUP_KOSZTY" + ", " +
					"SUM(" + "WYNAGRODZENIA" + ") AS _" + "WYNAGRODZENIA" + ", " +
					"SUM(" + "WYDATKI" + ") AS _" + "WYDATKI" + ", " +
					"SUM(" + "RAZEM_WYDATKI" + ") AS _" + "RAZEM_WYDATKI" + ", " +
					"SUM(" + "WYDATKI_INNE" + ") AS _" + "WYDATKI_INNE" + ", " +
					"SUM(" + "BADANIA_KOSZT" + ") AS _" + "BADANIA_KOSZT",
					"KSIEGA",
					DataFunctions.And(DataFunctions.WhereEquals("MONTH(" + "DATA_UJECIA" + ")", i),
					DataFunctions.WhereEquals("YEAR(" + "DATA_UJECIA" + ")", rok)), "", "");

				insideTable.NewRow();
				// Month label, left-aligned, with size 10 to match the month header column.
				insideTable.Add(PrintFunctions.Text(Utils.ToMonthString(i), 10, 0.25F, StringAlignment.Near, true, FontStyle.Regular, 8));
				// These ten cells must keep the left-to-right order of header columns -7- to -16-,
				// and each size must match its header cell. Reordering one side without the other
				// misaligns the printout.
				insideTable.Add(PrintFunctions.Sum("SPRZEDAZ", suma["_" + "SPRZEDAZ"], 8, 0.25F, FontStyle.Regular, 8));
				insideTable.Add(PrintFunctions.Sum("SPRZEDAZ_INNE", suma["_" + "SPRZEDAZ_INNE"], 8, 0.25F, FontStyle.Regular, 8));
				insideTable.Add(PrintFunctions.Sum("RAZEM_PRZYCHOD", suma["_" + "RAZEM_PRZYCHOD"], 8, 0.25F, FontStyle.Regular, 8));
				insideTable.Add(PrintFunctions.Sum("ZAKUP", suma["_" + "ZAKUP"], 10, 0.25F, FontStyle.Regular, 8));
				insideTable.Add(PrintFunctions.Sum("ZAKUP_KOSZTY", suma["_" + "ZAKUP_KOSZTY"], 7, 0.25F, FontStyle.Regular, 8));
				insideTable.Add(PrintFunctions.Sum("WYNAGRODZENIA", suma["_" + "WYNAGRODZENIA"], 8, 0.25F, FontStyle.Regular, 8));
				insideTable.Add(PrintFunctions.Sum("WYDATKI", suma["_" + "WYDATKI"], 8, 0.25F, FontStyle.Regular, 8));
				insideTable.Add(PrintFunctions.Sum("RAZEM_WYDATKI", suma["_" + "RAZEM_WYDATKI"], 8, 0.25F, FontStyle.Regular, 8));
				insideTable.Add(PrintFunctions.Sum("WYDATKI_INNE", suma["_" + "WYDATKI_INNE"], 7, 0.25F, FontStyle.Regular, 8));
				insideTable.Add(PrintFunctions.Sum("BADANIA_KOSZT", suma["_" + "BADANIA_KOSZT"], 18, 0.25F, FontStyle.Regular, 8));
			}
			insideTable.Close();

			// The label cell has size 10, the width of the month column, so "Suma:" is
			// right-aligned under the month names.
			PrintTable sumTable1 = PrintFunctions.Cross();
			{
				sumTable1.NewRow();
				sumTable1.Add(PrintFunctions.Text("Suma:", 10, 0.25F, StringAlignment.Far, true, FontStyle.Bold, 8));
			}
			sumTable1.Close();

			// The ten totals use the same sizes and order as the monthly data cells, so each total
			// sits under its column.
			PrintTable sumTable2 = PrintFunctions.Table();
			{
				sumTable2.NewRow();
				// These running sums are keyed by the column names the monthly cells sum under.
				sumTable2.Add(PrintFunctions.PageSum("SPRZEDAZ", 8, 0.25F, FontStyle.Regular, 8));
				sumTable2.Add(PrintFunctions.PageSum("SPRZEDAZ_INNE", 8, 0.25F, FontStyle.Regular, 8));
				sumTable2.Add(PrintFunctions.PageSum("RAZEM_PRZYCHOD", 8, 0.25F, FontStyle.Regular, 8));
				sumTable2.Add(PrintFunctions.PageSum("ZAKUP", 10, 0.25F, FontStyle.Regular, 8));
				sumTable2.Add(PrintFunctions.PageSum("ZAKUP_KOSZTY", 7, 0.25F, FontStyle.Regular, 8));
				sumTable2.Add(PrintFunctions.PageSum("WYNAGRODZENIA", 8, 0.25F, FontStyle.Regular, 8));
				sumTable2.Add(PrintFunctions.PageSum("WYDATKI", 8, 0.25F, FontStyle.Regular, 8));
				sumTable2.Add(PrintFunctions.PageSum("RAZEM_WYDATKI", 8, 0.25F, FontStyle.Regular, 8));
				sumTable2.Add(PrintFunctions.PageSum("WYDATKI_INNE", 7, 0.25F, FontStyle.Regular, 8));
				sumTable2.Add(PrintFunctions.PageSum("BADANIA_KOSZT", 18, 0.25F, FontStyle.Regular, 8));
			}
			sumTable2.Close();

			// Puts the label and the totals side by side in a single row, which becomes the
			// footer.
			PrintTable sumTable = PrintFunctions.Cross();
			sumTable.NewRow();
			sumTable.Add(sumTable1);
			sumTable.Add(sumTable2);
			sumTable.Close();

			// Header order on the page: title, company line, blank space, grouped column header,
			// number row.
			PrintManager.AddHeader(PrintFunctions.HeaderLarge(PrintManager.Title, 100));
			// Joins company name, address, postal code and town from the DaneFirmy settings.
			// Missing keys read as empty, so the comma and spaces are still printed.
			PrintManager.AddHeader(PrintFunctions.HeaderSmall((Settings.ReadString("DaneFirmy", "NazwaFirmy", "") + ", " +
				Settings.ReadString("DaneFirmy", "Adres", "") + " " + Settings.ReadString("DaneFirmy", "Kod", "") + " " +
				Settings.ReadString("DaneFirmy", "Miejscowosc", "")), 100));
			PrintManager.AddHeader(PrintFunctions.Space());
			PrintManager.AddHeader(topTable);
			PrintManager.AddHeader(topTable2);

			// The body holds only the twelve monthly rows; the totals are added separately as the
			// footer.
			PrintManager.Add(insideTable);

			PrintManager.AddFooter(sumTable);
		}
	}
}
