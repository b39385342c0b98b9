/*
 * Builds and prints a dated ledger report of money in and out over a chosen period.
 * CreateParameters registers two date parameters, and CreatePrint reads them back to build one SQL
 * query. The query unions settlement entries with paid sales documents and paid purchase
 * documents. The rows are laid out in a numbered table whose amount cells feed named running sums.
 * A footer then prints those sums as page, carried-over, total and balance lines. Whether the
 * instance is a WydrukRaportKasowy decides the settlement kinds, the payment filter and the title.
 */
using Galnevex.Library;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Text;

namespace TalroVia.Faktura
{
	/// <summary>
	/// WydrukWyciagBankowy inherits everything unchanged, so it takes the else branch of every
	/// WydrukRaportKasowy type test below.
	/// </summary>
	public class WydrukWyciagRaport : PrintModule
	{
		public WydrukWyciagRaport(PrintManager printManager, Collection<DataRow> dataRows)
			: base(printManager, dataRows)
		{
		}

		/// <summary>
		/// Both dates are stored under group WyciagRaport with keys DataOd and DataDo, and
		/// CreatePrint reads them back with those same strings, so renaming either side breaks the
		/// lookup; the defaults run from one month before now to now.
		/// </summary>
		protected override void CreateParameters()
		{
			SaveParameters = true;
			AddParameter("Data od", "WyciagRaport", "DataOd", EditorFieldType.Date, DateTime.Now.AddMonths(-1), true);
			AddParameter("Data do", "WyciagRaport", "DataDo", EditorFieldType.Date, DateTime.Now, true);
		}
		public override void CreatePrint()
		{
			string dataOd = Utils.ToOADateString(Utils.ToDate(GetParameter("WyciagRaport", "DataOd").AsDateTime));
			// The end bound is one day past the chosen end date and is compared with a strict
			// less-than below, so rows dated on the chosen last day still pass: for an end date of
			// the 10th, rows before the 11th are included.
			string dataDo = Utils.ToOADateString(Utils.ToDate(GetParameter("WyciagRaport", "DataDo").AsDateTime).AddDays(1));

			// The three SELECTs joined by UNION must list the same number of columns in the same
			// order, because UNION matches columns by position; a column added to one branch must
			// be added to all three.
			StringBuilder qrSQL = new StringBuilder();
			qrSQL.AppendLine("SELECT");
			qrSQL.AppendLine("T1752589142.ID_ROZRACHUNKI,");
			qrSQL.AppendLine("T1752589142.ID_ROZRACHUNKI_RODZAJ,");
			qrSQL.AppendLine("T1752589142.ID_KONTRAHENT,");
			qrSQL.AppendLine("T1752589142.DATA,");
			qrSQL.AppendLine("T1752589142.NUMER,");
			qrSQL.AppendLine("T1752589142.KONTRAHENT_NAZWA,");
			qrSQL.AppendLine("T1752589142.KONTRAHENT_NIP,");
			qrSQL.AppendLine("T1752589142.KONTRAHENT_ADRES,");
			qrSQL.AppendLine("T1752589142.KONTRAHENT_KOD,");
			qrSQL.AppendLine("T1752589142.KONTRAHENT_MIEJSCOWOSC,");
			qrSQL.AppendLine("T1752589142.KONTRAHENT_KRAJ,");
			qrSQL.AppendLine("T1752589142.PRZYCHOD,");
			qrSQL.AppendLine("T1752589142.ROZCHOD,");
			qrSQL.AppendLine("T1752589142.POZOSTALO,");
			qrSQL.AppendLine("T1752589142.ROZLICZONY,");
			qrSQL.AppendLine("T1752589142.SUMA_SPLAT,");
			qrSQL.AppendLine("T1752589142.UWAGI,");
			qrSQL.AppendLine("T1752589142.PRZYCHOD_PLN,");
			qrSQL.AppendLine("T1752589142.ROZCHOD_PLN,");
			qrSQL.AppendLine("T1752589142.POZOSTALO_PLN,");
			qrSQL.AppendLine("T1752589142.WALUTA,");
			qrSQL.AppendLine("T1752589142.WALUTA_IDENTYFIKATOR,");
			qrSQL.AppendLine("T1752589142.WALUTA_SYMBOL,");
			qrSQL.AppendLine("T1752589142.WALUTA_KURS,");
			qrSQL.AppendLine("T1752589142.WALUTA_DATA,");
			qrSQL.AppendLine("T1752589142.WALUTA_TABELA,");
			qrSQL.AppendLine("T1752589142.WALUTA_PRZELICZNIK,");
			qrSQL.AppendLine("T1752589142.SUMA_SPLAT_PLN,");
			qrSQL.AppendLine("T1752589142.ZA_DOKUMENTY,");
			// Z_GORY is 0 for settlement rows and 1 for both document branches below, and
			// ZA_DOKUMENTY is forced to TRUE in those branches.
			qrSQL.AppendLine("0 AS Z_GORY,");
			qrSQL.AppendLine("T42723491.NAZWA AS ROZRACHUNKI_RODZAJ_NAZWA");
			qrSQL.AppendLine("FROM");
			qrSQL.AppendLine("((ROZRACHUNKI T1752589142");
			qrSQL.AppendLine("LEFT OUTER JOIN ROZRACHUNKI_RODZAJ T42723491 ON T42723491.ID_ROZRACHUNKI_RODZAJ = T1752589142.ID_ROZRACHUNKI_RODZAJ)");
			qrSQL.AppendLine("LEFT OUTER JOIN KONTRAHENT T1321367715 ON T1321367715.ID_KONTRAHENT = T1752589142.ID_KONTRAHENT)");
			qrSQL.AppendLine("WHERE");
			qrSQL.AppendLine("T1752589142.UKRYTY = FALSE");
			qrSQL.AppendLine("AND");
			qrSQL.AppendLine("T1752589142.DATA >= " + dataOd);
			qrSQL.AppendLine("AND");
			qrSQL.AppendLine("T1752589142.DATA < " + dataDo);
			// This trailing AND is completed by the condition chosen next: settlement kinds 1 and
			// 2 for WydrukRaportKasowy, kinds 3 and 4 otherwise.
			qrSQL.AppendLine("AND");

			if (this is WydrukRaportKasowy)
				qrSQL.AppendLine("T1752589142.ID_ROZRACHUNKI_RODZAJ IN (1, 2)");
			else
				qrSQL.AppendLine("T1752589142.ID_ROZRACHUNKI_RODZAJ IN (3, 4)");

			qrSQL.AppendLine("UNION");
			qrSQL.AppendLine("SELECT");
			// The header ID is shifted by 1000000, so header 42 appears as ID_ROZRACHUNKI 1000042;
			// rows from this sales branch get kind 5.
			qrSQL.AppendLine("1000000 + N.ID_NAGLOWEK AS ID_ROZRACHUNKI,");
			qrSQL.AppendLine("5 AS ID_ROZRACHUNKI_RODZAJ,");
			qrSQL.AppendLine("N.ID_KONTRAHENT,");
			qrSQL.AppendLine("N.DATA_SPRZEDAZY AS DATA,");
			qrSQL.AppendLine("D.NAZWA_WYDRUK + ' nr ' + N.NUMER AS NUMER,");
			qrSQL.AppendLine("N.PLATNIK_NAZWA AS KONTRAHENT_NAZWA,");
			qrSQL.AppendLine("N.PLATNIK_NIP AS KONTRAHENT_NIP,");
			qrSQL.AppendLine("N.PLATNIK_ADRES AS KONTRAHENT_ADRES,");
			qrSQL.AppendLine("N.PLATNIK_KOD AS KONTRAHENT_KOD,");
			qrSQL.AppendLine("N.PLATNIK_MIEJSCOWOSC AS KONTRAHENT_MIEJSCOWOSC,");
			qrSQL.AppendLine("N.PLATNIK_KRAJ AS KONTRAHENT_KRAJ,");
			// Sales documents put their gross sum on the income side (PRZYCHOD and PRZYCHOD_PLN)
			// with zero expense; the purchase branch below mirrors this on the expense side.
			qrSQL.AppendLine("N.SUMA_BRUTTO AS PRZYCHOD,");
			qrSQL.AppendLine("0 AS ROZCHOD,");
			qrSQL.AppendLine("0 AS POZOSTALO,");
			qrSQL.AppendLine("N.ZAPLACONO AS ROZLICZONY,");
			qrSQL.AppendLine("N.SUMA_BRUTTO_PLN AS SUMA_SPLAT,");
			qrSQL.AppendLine("'' AS UWAGI,");
			qrSQL.AppendLine("N.SUMA_BRUTTO_PLN AS PRZYCHOD_PLN,");
			qrSQL.AppendLine("0 AS ROZCHOD_PLN,");
			qrSQL.AppendLine("0 AS POZOSTALO_PLN,");
			// WALUTA is true whenever the document's currency identifier is anything other than
			// 'PLN'.
			qrSQL.AppendLine("CBOOL(N.WALUTA_IDENTYFIKATOR <> 'PLN') AS WALUTA,");
			qrSQL.AppendLine("N.WALUTA_IDENTYFIKATOR,");
			qrSQL.AppendLine("N.WALUTA_SYMBOL,");
			qrSQL.AppendLine("N.WALUTA_KURS,");
			qrSQL.AppendLine("N.WALUTA_DATA,");
			qrSQL.AppendLine("N.WALUTA_TABELA,");
			qrSQL.AppendLine("N.WALUTA_PRZELICZNIK,");
			qrSQL.AppendLine("N.SUMA_BRUTTO_PLN AS SUMA_SPLAT_PLN,");
			qrSQL.AppendLine("TRUE AS ZA_DOKUMENTY,");
			qrSQL.AppendLine("1 AS Z_GORY,");
			qrSQL.AppendLine("'Opłacony dokument sprzedaży' AS ROZRACHUNKI_RODZAJ_NAZWA");
			qrSQL.AppendLine("FROM");
			qrSQL.AppendLine("(((NAGLOWEK N");
			qrSQL.AppendLine("LEFT OUTER JOIN DOKUMENT D ON D.ID_DOKUMENT = N.ID_DOKUMENT)");
			qrSQL.AppendLine("LEFT OUTER JOIN KONTRAHENT T1321367715 ON N.ID_KONTRAHENT = T1321367715.ID_KONTRAHENT)");
			qrSQL.AppendLine("LEFT OUTER JOIN ROZRACHUNKI_RODZAJ T42723491 ON T42723491.ID_ROZRACHUNKI_RODZAJ = N.ID_DOKUMENT)");
			qrSQL.AppendLine("WHERE");
			qrSQL.AppendLine("N.ZAPLACONO = TRUE");
			qrSQL.AppendLine("AND");
			// The result of DokumentySprzedazy() is spliced into the IN list as text, so it has to
			// form a valid comma-separated list inside the parentheses.
			qrSQL.AppendLine("N.ID_DOKUMENT IN (" + Dokument.DokumentySprzedazy() + ")");
			qrSQL.AppendLine("AND");
			qrSQL.AppendLine("N.DATA_SPRZEDAZY >= " + dataOd);
			qrSQL.AppendLine("AND");
			qrSQL.AppendLine("N.DATA_SPRZEDAZY < " + dataDo);
	
			// For WydrukRaportKasowy, only documents whose payment identifier matches 'GOTÓWKA'
			// are kept; otherwise only documents whose identifier does not match it are kept.
			if (this is WydrukRaportKasowy)
			{
				qrSQL.AppendLine("AND");
				qrSQL.AppendLine("N.PLATNOSC_IDENTYFIKATOR LIKE 'GOTÓWKA'");
			}
			else
			{
				qrSQL.AppendLine("AND");
				qrSQL.AppendLine("NOT N.PLATNOSC_IDENTYFIKATOR LIKE 'GOTÓWKA'");
			}

			// This purchase branch repeats the sales SELECT with kind 6, moves the gross sum to
			// ROZCHOD and ROZCHOD_PLN, and uses DokumentyZakupu() for the IN list; its date filter
			// also uses DATA_SPRZEDAZY.
			qrSQL.AppendLine("UNION");
			qrSQL.AppendLine("SELECT");
			qrSQL.AppendLine("1000000 + N.ID_NAGLOWEK AS ID_ROZRACHUNKI,");
			qrSQL.AppendLine("6 AS ID_ROZRACHUNKI_RODZAJ,");
			qrSQL.AppendLine("N.ID_KONTRAHENT,");
			qrSQL.AppendLine("N.DATA_SPRZEDAZY AS DATA,");
			qrSQL.AppendLine("D.NAZWA_WYDRUK + ' nr ' + N.NUMER AS NUMER,");
			qrSQL.AppendLine("N.PLATNIK_NAZWA AS KONTRAHENT_NAZWA,");
			qrSQL.AppendLine("N.PLATNIK_NIP AS KONTRAHENT_NIP,");
			qrSQL.AppendLine("N.PLATNIK_ADRES AS KONTRAHENT_ADRES,");
			qrSQL.AppendLine("N.PLATNIK_KOD AS KONTRAHENT_KOD,");
			qrSQL.AppendLine("N.PLATNIK_MIEJSCOWOSC AS KONTRAHENT_MIEJSCOWOSC,");
			qrSQL.AppendLine("N.PLATNIK_KRAJ AS KONTRAHENT_KRAJ,");
			qrSQL.AppendLine("0 AS PRZYCHOD,");
			qrSQL.AppendLine("N.SUMA_BRUTTO AS ROZCHOD,");
			qrSQL.AppendLine("0 AS POZOSTALO,");
			qrSQL.AppendLine("N.ZAPLACONO AS ROZLICZONY,");
			qrSQL.AppendLine("N.SUMA_BRUTTO_PLN AS SUMA_SPLAT,");
			qrSQL.AppendLine("'' AS UWAGI,");
			qrSQL.AppendLine("0 AS PRZYCHOD_PLN,");
			qrSQL.AppendLine("N.SUMA_BRUTTO_PLN AS ROZCHOD_PLN,");
			qrSQL.AppendLine("0 AS POZOSTALO_PLN,");
			qrSQL.AppendLine("CBOOL(N.WALUTA_IDENTYFIKATOR <> 'PLN') AS WALUTA,");
			qrSQL.AppendLine("N.WALUTA_IDENTYFIKATOR,");
			qrSQL.AppendLine("N.WALUTA_SYMBOL,");
			qrSQL.AppendLine("N.WALUTA_KURS,");
			qrSQL.AppendLine("N.WALUTA_DATA,");
			qrSQL.AppendLine("N.WALUTA_TABELA,");
			qrSQL.AppendLine("N.WALUTA_PRZELICZNIK,");
			qrSQL.AppendLine("N.SUMA_BRUTTO_PLN AS SUMA_SPLAT_PLN,");
			qrSQL.AppendLine("TRUE AS ZA_DOKUMENTY,");
			qrSQL.AppendLine("1 AS Z_GORY,");
			qrSQL.AppendLine("'Opłacony dokument zakupu' AS ROZRACHUNKI_RODZAJ_NAZWA");
			qrSQL.AppendLine("FROM");
			qrSQL.AppendLine("(((NAGLOWEK N");
			qrSQL.AppendLine("LEFT OUTER JOIN DOKUMENT D ON D.ID_DOKUMENT = N.ID_DOKUMENT)");
			qrSQL.AppendLine("LEFT OUTER JOIN KONTRAHENT T1321367715 ON N.ID_KONTRAHENT = T1321367715.ID_KONTRAHENT)");
			qrSQL.AppendLine("LEFT OUTER JOIN ROZRACHUNKI_RODZAJ T42723491 ON T42723491.ID_ROZRACHUNKI_RODZAJ = N.ID_DOKUMENT)");
			qrSQL.AppendLine("WHERE");
			qrSQL.AppendLine("N.ZAPLACONO = TRUE");
			qrSQL.AppendLine("AND");
			qrSQL.AppendLine("N.ID_DOKUMENT IN (" + Dokument.DokumentyZakupu() + ")");
			qrSQL.AppendLine("AND");
			qrSQL.AppendLine("N.DATA_SPRZEDAZY >= " + dataOd);
			qrSQL.AppendLine("AND");
			qrSQL.AppendLine("N.DATA_SPRZEDAZY < " + dataDo);

			if (this is WydrukRaportKasowy)
			{
				qrSQL.AppendLine("AND");
				qrSQL.AppendLine("N.PLATNOSC_IDENTYFIKATOR LIKE 'GOTÓWKA'");
			}
			else
			{
				qrSQL.AppendLine("AND");
				qrSQL.AppendLine("NOT N.PLATNOSC_IDENTYFIKATOR LIKE 'GOTÓWKA'");
			}
			
			// ORDER BY applies to the whole union result, so rows from all three sources are
			// interleaved by date.
			qrSQL.AppendLine("ORDER BY DATA");

			System.Data.DataTable dtQuery = DataBase.Select(qrSQL.ToString());

			BeginDocument();

			// nr feeds the Lp column, counting from 1 in query order.
			int nr = 1;

			// Header widths 5, 10, 30, 25, 15 and 15 add up to 100, and each data row uses the
			// same widths so its cells line up under these headers.
			PrintTable table = PrintFunctions.Table();
			table.NewRow();
			table.Add(PrintFunctions.HeaderSmall("Lp", 5), PrintFunctions.Fill);
			table.Add(PrintFunctions.HeaderSmall("Data", 10), PrintFunctions.Fill);
			table.Add(PrintFunctions.HeaderSmall("Dokument", 30), PrintFunctions.Fill);
			table.Add(PrintFunctions.HeaderSmall("Tytułem", 25), PrintFunctions.Fill);
			table.Add(PrintFunctions.HeaderSmall("Winien [zł]", 15), PrintFunctions.Fill);
			table.Add(PrintFunctions.HeaderSmall("Ma [zł]", 15), PrintFunctions.Fill);

			PrintTable row;

			foreach (DataRow dr in dtQuery.Rows)
			{
				table.NewRow();
				table.Add(PrintFunctions.Text(nr.ToString(), 5, 0.5F, System.Drawing.StringAlignment.Far, true, System.Drawing.FontStyle.Regular, 8));
				table.Add(PrintFunctions.Text(Utils.ToDateString(dr["DATA"]), 10, 0.5F, System.Drawing.StringAlignment.Near, true, System.Drawing.FontStyle.Regular, 8));
				table.Add(PrintFunctions.Text(dr["NUMER"].ToString(), 30, 0.5F, System.Drawing.StringAlignment.Near, true, System.Drawing.FontStyle.Regular, 8));
				table.Add(PrintFunctions.Text(dr["UWAGI"].ToString(), 25, 0.5F, System.Drawing.StringAlignment.Near, true, System.Drawing.FontStyle.Regular, 8));
				// Winien shows ROZCHOD_PLN and Ma shows PRZYCHOD_PLN, matching the header order;
				// the Sum cells are keyed by these strings, which the footer's PageSum,
				// LastTotalSum and TotalSum cells use again.
				table.Add(PrintFunctions.Sum("ROZCHOD_PLN", dr["ROZCHOD_PLN"], 15, 0.5F, System.Drawing.FontStyle.Regular, 8));
				table.Add(PrintFunctions.Sum("PRZYCHOD_PLN", dr["PRZYCHOD_PLN"], 15, 0.5F, System.Drawing.FontStyle.Regular, 8));
				// A seventh cell with zero width and font size feeds the SALDO_PLN sum without a
				// visible column: a row with 100 income and 30 expense adds 70, and the footer's
				// Saldo line totals these values.
				table.Add(PrintFunctions.Sum("SALDO_PLN", Utils.ToDecimal(dr["PRZYCHOD_PLN"]) - Utils.ToDecimal(dr["ROZCHOD_PLN"]), 0, 0, System.Drawing.FontStyle.Regular, 0));
				nr++;
			}

			table.NewRow();
			table.Close();

			// Each footer label is 70 wide, matching 5 + 10 + 30 + 25, so the two sum cells sit
			// under the Winien and Ma columns; the footer lines go from page sums through
			// carried-over sums to running totals.
			row = PrintFunctions.Table();
			row.NewRow();
			row.Add(PrintFunctions.Text("Suma folio:", 70, 0.5F, System.Drawing.StringAlignment.Far, true, System.Drawing.FontStyle.Regular, 8), PrintCellBorders.None);
			row.Add(PrintFunctions.PageSum("ROZCHOD_PLN", 15, 0.5F, System.Drawing.FontStyle.Regular, 8));
			row.Add(PrintFunctions.PageSum("PRZYCHOD_PLN", 15, 0.5F, System.Drawing.FontStyle.Regular, 8));
			row.NewRow();
			row.Add(PrintFunctions.Text("Przeniesienie z folio:", 70, 0.5F, System.Drawing.StringAlignment.Far, true, System.Drawing.FontStyle.Regular, 8), PrintCellBorders.None);
			row.Add(PrintFunctions.LastTotalSum("ROZCHOD_PLN", 15, 0.5F, System.Drawing.FontStyle.Regular, 8));
			row.Add(PrintFunctions.LastTotalSum("PRZYCHOD_PLN", 15, 0.5F, System.Drawing.FontStyle.Regular, 8));
			row.NewRow();
			row.Add(PrintFunctions.Text("Razem:", 70, 0.5F, System.Drawing.StringAlignment.Far, true, System.Drawing.FontStyle.Regular, 8), PrintCellBorders.None);
			row.Add(PrintFunctions.TotalSum("ROZCHOD_PLN", 15, 0.5F, System.Drawing.FontStyle.Regular, 8));
			row.Add(PrintFunctions.TotalSum("PRZYCHOD_PLN", 15, 0.5F, System.Drawing.FontStyle.Regular, 8));
			row.NewRow();
			row.Add(PrintFunctions.Text("Saldo:", 70, 0.5F, System.Drawing.StringAlignment.Far, true, System.Drawing.FontStyle.Regular, 8), PrintCellBorders.None);
			// The Saldo line has only one figure, so an empty cell fills the Winien slot and the
			// SALDO_PLN total goes under Ma; the two cells split their borders so that together
			// they form one outlined box.
			row.Add(PrintFunctions.Text("", 15, 0.5F, System.Drawing.StringAlignment.Far, true, System.Drawing.FontStyle.Regular, 8), PrintCellBorders.Left | PrintCellBorders.Top | PrintCellBorders.Bottom);
			row.Add(PrintFunctions.TotalSum("SALDO_PLN", 15, 0.5F, System.Drawing.FontStyle.Regular, 8), PrintCellBorders.Top | PrintCellBorders.Bottom | PrintCellBorders.Right);
			row.Close();

			// The title and the large header follow the same type test and show the dates the user
			// chose, not the end bound that was moved forward a day for the query.
			if (this is WydrukRaportKasowy)
			{
				Title = "Raport kasowy";
				PrintManager.AddHeader(PrintFunctions.HeaderLarge("Raport kasowy\r\nZa okres od " + Utils.ToDateString(GetParameter("WyciagRaport", "DataOd").AsDateTime) + " do " + Utils.ToDateString(GetParameter("WyciagRaport", "DataDo").AsDateTime), 100));
			}
			else
			{
				Title = "Wyciąg bankowy";
				PrintManager.AddHeader(PrintFunctions.HeaderLarge("Wyciąg bankowy\r\nZa okres od " + Utils.ToDateString(GetParameter("WyciagRaport", "DataOd").AsDateTime) + " do " + Utils.ToDateString(GetParameter("WyciagRaport", "DataDo").AsDateTime), 100));
			}

			// Company name, address, postal code and town are read from the DaneFirmy settings
			// with empty defaults, so missing values leave bare separators such as ", , ".
			PrintManager.AddHeader(PrintFunctions.HeaderSmall(Settings.ReadString("DaneFirmy", "NazwaFirmy", "") + ", " + Settings.ReadString("DaneFirmy", "Adres", "") + ", " + Settings.ReadString("DaneFirmy", "Kod", "") + " " + Settings.ReadString("DaneFirmy", "Miejscowosc", ""), 100));
			PrintManager.AddHeader(PrintFunctions.Space());

			// The main table goes into the document body, and the summary table is registered as
			// the footer, where its page and total sums appear.
			PrintManager.Add(table);

			PrintManager.AddFooter(row);

			EndDocument();
		}
	}
}
