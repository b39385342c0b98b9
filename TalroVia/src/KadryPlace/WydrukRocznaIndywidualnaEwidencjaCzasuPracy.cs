/*
 * Builds a printed yearly working-time record for one employee. CreatePrint loads a single joined
 * row into the field dane, and every other method reads from it, so that row must be loaded before
 * Naglowek or Sumy runs. Naglowek produces the title block with the year and company details. Sumy
 * stacks several sub-tables: the employee name, a month grid of normative and actual days and
 * hours, hour categories filled by Godziny, absence categories filled by Nieobecnosci, and
 * signature fields. Each data row is a 30-wide label, twelve 5-wide month cells, then one cell for
 * the Godziny column and one for the Dni column.
 */
using Galnevex.Library;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;

namespace TalroVia.KadryPlace {
	public class WydrukRocznaIndywidualnaEwidencjaCzasuPracy : PrintModule {
		/// <summary>
		/// Holds the joined OBECNOSC/UMOWA/PRACOWNIK row for the printed record. It is assigned
		/// only in CreatePrint and stays null until then; ROK, ID_PRACOWNIK, ID_UMOWA and the etat
		/// fields are read from it by every builder method.
		/// </summary>
		private DataRow dane;

		public WydrukRocznaIndywidualnaEwidencjaCzasuPracy(PrintManager printManager, Collection<DataRow> dataRows) : base(printManager, dataRows) {
		}

		/// <summary>
		/// No print parameters are declared here; this only switches on SaveParameters in the
		/// PrintModule base.
		/// </summary>
		protected override void CreateParameters() {
			SaveParameters = true;
		}

		/// <summary>
		/// Returns a Cross table of three rows: the centered bold title with the year from dane,
		/// the company line, and a blank spacer row.
		/// </summary>
		private PrintTable Naglowek() {
			PrintTable pt = PrintFunctions.Cross();

			pt.NewRow();
			pt.Add(PrintFunctions.Text("ROCZNA EWIDENCJA CZASU PRACY za rok " + dane["ROK"].ToString(), 100, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 12));

			pt.NewRow();
			// Company fields come from the DaneFirmy settings section with empty defaults, and
			// only the name is trimmed. With no settings stored, the separators and the "NIP: "
			// label are still printed around empty values.
			pt.Add(PrintFunctions.Text(Settings.ReadString("DaneFirmy", "NazwaFirmy", "").Trim() + ", " + Settings.ReadString("DaneFirmy", "Adres", "") + ", " + Settings.ReadString("DaneFirmy", "Kod", "") + " " + Settings.ReadString("DaneFirmy", "Miejscowosc", "") + ", NIP: " + Settings.ReadString("DaneFirmy", "NIP", ""), 100, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8));

			pt.NewRow();
			// Single-space text forms an empty spacer row between the header and the tables that
			// follow.
			pt.Add(PrintFunctions.Text(" ", 0, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));

			pt.Close();

			return pt;
		}

		/// <summary>
		/// Appends fourteen cells to the current row of wiersz: one per month, the yearly total
		/// under Godziny, and a Dni cell that shows "-" when any time was recorded and is left
		/// blank otherwise. The caller must have started the row and added its label first.
		/// </summary>
		private void Godziny(PrintTable wiersz, string pole) {
			// i collects yearly hours and i2 yearly minutes. They stay separate and are only
			// combined by Utils.ToHours when the total cell is built.
			int i = 0;
			int i2 = 0;

			for (int m = 1; m <= 12; ++m) {
				// Runs one query per month, so each call makes twelve round trips. Several
				// OBECNOSC rows may match a month, so their values are summed in the loop below.
				DataTable dt = DataBase.Select("*", "OBECNOSC", "ROK = " + dane["ROK"].ToString() + " AND MIESIAC = " + m.ToString() + " AND ID_PRACOWNIK = " + dane["ID_PRACOWNIK"].ToString(), "", "", 0, 0);
				int iGodziny = 0;
				int iMinuty = 0;

				foreach (DataRow dr in dt.Rows) {
					// Column names are built from the prefix, so pole "NOCKI" reads NOCKI_G for
					// hours and NOCKI_M for minutes.
					iGodziny += Utils.ToInt(dr[pole + "_G"]);
					iMinuty += Utils.ToInt(dr[pole + "_M"]);
				}

				// Hours and minutes are added without carrying minutes into hours. For example, 8
				// h 30 m plus 7 h 45 m gives i = 15 and i2 = 75, and formatting is left to
				// ToHours.
				i += iGodziny;
				i2 += iMinuty;

				wiersz.Add(PrintFunctions.Text(Utils.ToHours(iGodziny, iMinuty, false), 5, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
			}

			wiersz.Add(PrintFunctions.Text(Utils.ToHours(i, i2, false), 5, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));

			if (i > 0 || i2 > 0) {
				wiersz.Add(PrintFunctions.Text("-", 5, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
			} else {
				wiersz.Add(PrintFunctions.Text(" ", 5, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
			}
		}

		/// <summary>
		/// Appends one day count per month to wiersz, then a converted-hours cell under Godziny and
		/// the day total under Dni. Months whose sum is zero or below stay blank and add nothing to
		/// the total.
		/// </summary>
		private void Nieobecnosci(PrintTable wiersz, string pole) {
			int iSuma = 0;

			for (int m = 1; m <= 12; ++m) {
				// The database sums the day column pole for the month, so several OBECNOSC rows in
				// one month are added together.
				int dni = Utils.ToInt(DataBase.SimpleSelect("SUM(" + pole + ")", "OBECNOSC", "MIESIAC = " + m.ToString() + " AND ROK = " + dane["ROK"].ToString() + " AND ID_PRACOWNIK = " + dane["ID_PRACOWNIK"].ToString(), "", ""));

				if (dni > 0) {
					wiersz.Add(PrintFunctions.Text(dni.ToString(), 5, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
				} else {
					wiersz.Add(PrintFunctions.Text(" ", 5, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
				}

				iSuma += dni;
			}

			if (iSuma > 0) {
				// Days are turned into minutes with the full-time daily norm (PELEN_ETAT hours
				// plus PELEN_ETAT_MIN minutes) scaled by the fraction ETAT/ETAT_PRZEZ. Because the
				// division comes last, precision is kept. For example, 3 days with an 8:00 norm at
				// 1/2 gives 3 * 480 * 1 / 2 = 720 minutes, which is 12 h 0 m.
				int iMinuty = iSuma * (Utils.ToInt(dane["PELEN_ETAT"]) * 60 + Utils.ToInt(dane["PELEN_ETAT_MIN"])) * Utils.ToInt(dane["ETAT"]) / Utils.ToInt(dane["ETAT_PRZEZ"]);

				int iGodziny = iMinuty / 60;
				iMinuty = iMinuty % 60;

				wiersz.Add(PrintFunctions.Text(Utils.ToHours(iGodziny, iMinuty, true), 5, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
				wiersz.Add(PrintFunctions.Text(iSuma.ToString(), 5, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
			} else {
				wiersz.Add(PrintFunctions.Text(" ", 5, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
				wiersz.Add(PrintFunctions.Text(" ", 5, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
			}
		}

		/// <summary>
		/// Builds every block below the header and returns them stacked in one Cross table. dane
		/// must already be set, and the order of the Add calls at the end sets the order on the
		/// page.
		/// </summary>
		private PrintTable Sumy() {
			PrintTable ptPrac = PrintFunctions.Table();

			ptPrac.NewRow();
			ptPrac.Add(PrintFunctions.Text("Nazwisko i imię pracownika:", 30, 0.3f, StringAlignment.Near, true, FontStyle.Regular, 8));
			ptPrac.Add(PrintFunctions.Text(dane["NAZWISKO"].ToString() + " " + dane["IMIE"].ToString(), 70, 0.3f, StringAlignment.Near, true, FontStyle.Bold, 8));

			ptPrac.Close();

			PrintTable pt = PrintFunctions.Table();

			pt.NewRow();
			// The heading row names the month columns with Roman numerals, followed by the Godziny
			// and Dni total columns, all drawn with the Fill background.
			pt.Add(PrintFunctions.Text("Miesiąc", 20, 0.25f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
			pt.Add(PrintFunctions.Text("I", 5, 0.25f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
			pt.Add(PrintFunctions.Text("II", 5, 0.25f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
			pt.Add(PrintFunctions.Text("III", 5, 0.25f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
			pt.Add(PrintFunctions.Text("IV", 5, 0.25f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
			pt.Add(PrintFunctions.Text("V", 5, 0.25f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
			pt.Add(PrintFunctions.Text("VI", 5, 0.25f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
			pt.Add(PrintFunctions.Text("VII", 5, 0.25f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
			pt.Add(PrintFunctions.Text("VIII", 5, 0.25f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
			pt.Add(PrintFunctions.Text("IX", 5, 0.25f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
			pt.Add(PrintFunctions.Text("X", 5, 0.25f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
			pt.Add(PrintFunctions.Text("XI", 5, 0.25f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
			pt.Add(PrintFunctions.Text("XII", 5, 0.25f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
			pt.Add(PrintFunctions.Text("Godziny", 5, 0.25f, StringAlignment.Center, false, FontStyle.Bold, 8), PrintFunctions.Fill);
			pt.Add(PrintFunctions.Text("Dni", 5, 0.25f, StringAlignment.Center, false, FontStyle.Bold, 8), PrintFunctions.Fill);

			pt.NewRow();
			pt.Add(PrintFunctions.Text("Normatywny czas pracy w dniach", 30, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));

			// Aggregates normative hours, minutes and days into one row per month present in
			// OBECNOSC for the year and employee. A month with no OBECNOSC rows has no row here,
			// and the loops below print it blank.
			DataTable dt = DataBase.Select(
				"SUM(ILOSC_NORMATYWNA_G) AS ILOSC_NORMATYWNA_G_, " +
				"SUM(ILOSC_NORMATYWNA_M) AS ILOSC_NORMATYWNA_M_, " +
				"SUM(NORMATYWNA_ILOSC_DNI) AS NORMATYWNA_ILOSC_DNI_, " +
				"MIESIAC",
				"OBECNOSC",
				"ROK = " + dane["ROK"].ToString() + " AND ID_PRACOWNIK = " + dane["ID_PRACOWNIK"].ToString(),
				"MIESIAC",
				"MIESIAC",
				0,
				0);

			// Same per-month aggregation for actual hours and minutes and for the OBECNY day
			// count; it feeds the two "Faktyczny" rows.
			DataTable dt2 = DataBase.Select(
				"SUM(ILOSC_FAKTYCZNA_G) AS ILOSC_FAKTYCZNA_G_, " +
				"SUM(ILOSC_FAKTYCZNA_M) AS ILOSC_FAKTYCZNA_M_, " +
				"SUM(OBECNY) AS OBECNY_, " +
				"MIESIAC",
				"OBECNOSC",
				"ROK = " + dane["ROK"].ToString() + " AND ID_PRACOWNIK = " + dane["ID_PRACOWNIK"].ToString(),
				"MIESIAC",
				"MIESIAC",
				0,
				0);

			// The contract is read by ID_UMOWA from dane to find whether and when employment
			// ended.
			DataRow drUmowa = DataBase.TopSelect("*", "UMOWA", "ID_UMOWA = " + dane["ID_UMOWA"].ToString(), "", "");
			// With no end of contract every month counts; otherwise only months up to and
			// including the month of DATA_ZWOLNIENIA are printed, unless that date falls in a
			// year after ROK.
			int iZwolniony = 12;

			// Example: with ROK 2023 and DATA_ZWOLNIENIA on 15 May 2023, iZwolniony becomes 5, so
			// June to December print blank. With a date in September 2022, the year is still <=
			// ROK, so iZwolniony becomes 9 and only January to September print.
			if (Utils.ToBool(drUmowa["ZWOLNIONY"]) && Utils.ToDate(drUmowa["DATA_ZWOLNIENIA"]).Year <= Utils.ToInt(dane["ROK"])) {
				iZwolniony = Utils.ToDate(drUmowa["DATA_ZWOLNIENIA"]).Month;
			}

			int dni = 0;

			for (int m = 1; m <= 12; ++m) {
				// DataTable.Select filters the already loaded rows in memory, so no further
				// database call is made here.
				DataRow[] drs = dt.Select("MIESIAC = " + m.ToString());

				if (drs.Length > 0 && m <= iZwolniony) {
					pt.Add(PrintFunctions.Text(drs[0]["NORMATYWNA_ILOSC_DNI_"].ToString(), 5, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));

					dni += Utils.ToInt(drs[0]["NORMATYWNA_ILOSC_DNI_"]);
				} else {
					pt.Add(PrintFunctions.Text("", 5, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
				}
			}

			// Day rows put "-" under Godziny and the summed days under Dni; hour rows below do the
			// reverse.
			pt.Add(PrintFunctions.Text("-", 5, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
			pt.Add(PrintFunctions.Text(dni.ToString(), 5, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));

			pt.NewRow();
			pt.Add(PrintFunctions.Text("Normatywny czas pracy w godzinach", 30, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));

			int minuty = 0;

			for (int m = 1; m <= 12; ++m) {
				DataRow[] drs = dt.Select("MIESIAC = " + m.ToString());

				if (drs.Length > 0 && m <= iZwolniony) {
					// Hours and minutes are merged into total minutes before formatting, so 168 h
					// 30 m becomes 10110. The yearly total is therefore a single minute count
					// passed to the one-argument ToHours overload.
					int min = Utils.ToInt(drs[0]["ILOSC_NORMATYWNA_G_"]) * 60 + Utils.ToInt(drs[0]["ILOSC_NORMATYWNA_M_"]);

					pt.Add(PrintFunctions.Text(Utils.ToHours(min, false), 5, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));

					minuty += min;
				} else {
					pt.Add(PrintFunctions.Text(" ", 5, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
				}
			}

			pt.Add(PrintFunctions.Text(Utils.ToHours(minuty, false), 5, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
			pt.Add(PrintFunctions.Text("-", 5, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));

			pt.NewRow();
			pt.Add(PrintFunctions.Text("Faktyczny czas pracy w dniach", 30, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));

			dni = 0;

			for (int m = 1; m <= 12; ++m) {
				DataRow[] drs = dt2.Select("MIESIAC = " + m.ToString());

				if (drs.Length > 0 && m <= iZwolniony) {
					pt.Add(PrintFunctions.Text(drs[0]["OBECNY_"].ToString(), 5, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));

					dni += Utils.ToInt(drs[0]["OBECNY_"]);
				} else {
					pt.Add(PrintFunctions.Text("", 5, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
				}
			}

			pt.Add(PrintFunctions.Text("-", 5, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
			pt.Add(PrintFunctions.Text(dni.ToString(), 5, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));

			pt.NewRow();
			pt.Add(PrintFunctions.Text("Faktyczny czas pracy w godzinach", 30, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));

			minuty = 0;

			for (int m = 1; m <= 12; ++m) {
				DataRow[] drs = dt2.Select("MIESIAC = " + m.ToString());

				if (drs.Length > 0 && m <= iZwolniony) {
					// The month cell is formatted from the separate hour and minute sums, while
					// the running total below adds them as merged minutes.
					pt.Add(PrintFunctions.Text(Utils.ToHours(Utils.ToInt(drs[0]["ILOSC_FAKTYCZNA_G_"]), Utils.ToInt(drs[0]["ILOSC_FAKTYCZNA_M_"]), false), 5, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));

					minuty += Utils.ToInt(drs[0]["ILOSC_FAKTYCZNA_G_"]) * 60 + Utils.ToInt(drs[0]["ILOSC_FAKTYCZNA_M_"]);
				} else {
					pt.Add(PrintFunctions.Text("", 5, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
				}
			}

			pt.Add(PrintFunctions.Text(Utils.ToHours(minuty, false), 5, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));
			pt.Add(PrintFunctions.Text("-", 5, 0.25f, StringAlignment.Far, true, FontStyle.Regular, 8));

			pt.Close();

			// A full-width filled banner titles the block of hour categories.
			PrintTable pt2 = PrintFunctions.Table();

			pt2.NewRow();
			pt2.Add(PrintFunctions.Text("F A K T Y C Z N A   L I C Z B A   G O D Z I N   C Z A S U   P R A C Y", 100, 0.25f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);

			pt2.Close();

			PrintTable pt3 = PrintFunctions.Table();

			pt3.NewRow();
			pt3.Add(PrintFunctions.Text("Podstawowego wg normy dziennej", 30, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));

			// Each Godziny call fills the row just started with its label. Unlike the four rows
			// above, Godziny and Nieobecnosci do not consult iZwolniony and print whatever
			// OBECNOSC holds for all twelve months.
			Godziny(pt3, "ILOSC_FAKTYCZNA");

			pt3.NewRow();
			pt3.Add(PrintFunctions.Text("Nadgodziny z dopłatą 50%", 30, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));

			Godziny(pt3, "NADGODZINY50");

			pt3.NewRow();
			pt3.Add(PrintFunctions.Text("Nadgodziny z dopłatą 100%", 30, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));

			Godziny(pt3, "NADGODZINY100");

			pt3.NewRow();
			pt3.Add(PrintFunctions.Text("W niedziele i święta", 30, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));

			Godziny(pt3, "SWIETA");

			pt3.NewRow();
			pt3.Add(PrintFunctions.Text("W dni dodatkowo wolne od pracy", 30, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));

			Godziny(pt3, "DNI_WOLNE");

			pt3.NewRow();
			pt3.Add(PrintFunctions.Text("W porze nocnej", 30, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));

			Godziny(pt3, "NOCKI");

			pt3.NewRow();
			pt3.Add(PrintFunctions.Text("W porze dyżuru", 30, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));

			Godziny(pt3, "DUZYR");

			pt3.NewRow();
			pt3.Add(PrintFunctions.Text("Młodocianego przy pracach wzbronionych", 30, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));

			Godziny(pt3, "MLODOCIANY");

			pt3.NewRow();
			pt3.Add(PrintFunctions.Text("Płatna opieka nad dzieckiem", 30, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));

			Godziny(pt3, "PLATNA_OPIEKA_DZIECKO");

			pt3.NewRow();
			pt3.Add(PrintFunctions.Text("Zwolnienie z powodu siły wyższej", 30, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));

			Godziny(pt3, "SILA_WYZSZA");

			pt3.NewRow();
			pt3.Add(PrintFunctions.Text("Inne", 30, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));

			Godziny(pt3, "INNE");

			pt3.NewRow();
			pt3.Add(PrintFunctions.Text("Bezpłatna przerwa", 30, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));

			Godziny(pt3, "PRZERWA");

			pt3.Close();

			PrintTable pt4 = PrintFunctions.Table();

			pt4.NewRow();
			// A full-width filled banner titles the block of absence day counts.
			pt4.Add(PrintFunctions.Text("L I C Z B A   D N I   N I E O B E C N O Ś C I   W   P R A C Y   Z   P O W O D U :", 100, 0.25f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);

			pt4.Close();

			PrintTable pt5 = PrintFunctions.Table();

			pt5.NewRow();
			pt5.Add(PrintFunctions.Text("Urlopu wypoczynkowego", 30, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));

			// Each call sums one day column from OBECNOSC per month; the label before it names the
			// absence type shown on paper.
			Nieobecnosci(pt5, "URLOP_WYPOCZYNKOWY");

			pt5.NewRow();
			pt5.Add(PrintFunctions.Text("Urlopu macierzyńskiego", 30, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));

			Nieobecnosci(pt5, "URLOP_MACIERZYNSKI");

			pt5.NewRow();
			pt5.Add(PrintFunctions.Text("Urlopu ojcowskiego", 30, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));

			Nieobecnosci(pt5, "URLOP_OJCOWSKI");

			pt5.NewRow();
			pt5.Add(PrintFunctions.Text("Urlopu wychowawczego", 30, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));

			Nieobecnosci(pt5, "URLOP_WYCHOWAWCZY");

			pt5.NewRow();
			pt5.Add(PrintFunctions.Text("Urlopu rodzicielskiego", 30, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));

			Nieobecnosci(pt5, "URLOP_RODZICIELSKI");

			pt5.NewRow();
			pt5.Add(PrintFunctions.Text("Urlopu bezpłatnego", 30, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));

			Nieobecnosci(pt5, "URLOP_BEZPLATNY");

			pt5.NewRow();
			pt5.Add(PrintFunctions.Text("Urlopu okolicznościowego", 30, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));

			Nieobecnosci(pt5, "URLOP_OKOLICZNOSCIOWY");

			pt5.NewRow();
			pt5.Add(PrintFunctions.Text("Niepłatnego zwolnienia od pracy", 30, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));

			Nieobecnosci(pt5, "ZWOLNIENIE");

			pt5.NewRow();
			pt5.Add(PrintFunctions.Text("Choroby pracownika", 30, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));

			Nieobecnosci(pt5, "CHOROBOWE");

			pt5.NewRow();
			pt5.Add(PrintFunctions.Text("Zasiłku rehabilitacyjnego", 30, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));

			Nieobecnosci(pt5, "ZASILEK_REHABILITACYJNY");

			pt5.NewRow();
			pt5.Add(PrintFunctions.Text("Op. nad dzieckiem lub innym czł. rodz.", 30, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));

			Nieobecnosci(pt5, "OPIEKA");

			pt5.NewRow();
			pt5.Add(PrintFunctions.Text("Usprawiedliwionych płatnych", 30, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));

			Nieobecnosci(pt5, "USPRAWIEDLIWIONE");

			pt5.NewRow();
			pt5.Add(PrintFunctions.Text("Usprawiedliwionych bezpłatnych", 30, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));

			Nieobecnosci(pt5, "NIEOBECNOSC_USPRAWIEDLIWIONA_BEZPLATNA");

			pt5.NewRow();
			pt5.Add(PrintFunctions.Text("Innych spraw nieusprawiedliwionych", 30, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));

			Nieobecnosci(pt5, "NIEUSPRAWIEDLIWIONE");

			pt5.NewRow();
			pt5.Add(PrintFunctions.Text("Delegacji krajowej", 30, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));

			Nieobecnosci(pt5, "DELEGACJA");

			pt5.NewRow();
			pt5.Add(PrintFunctions.Text("Delegacji zagranicznej", 30, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));

			Nieobecnosci(pt5, "PAKIET_MOBILNOSCI");

			pt5.NewRow();
			pt5.Add(PrintFunctions.Text("Honorowe krwiodawstwo", 30, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));

			Nieobecnosci(pt5, "HONOROWE_KRWIODASTWO");

			pt5.NewRow();
			pt5.Add(PrintFunctions.Text("Inne", 30, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));

			Nieobecnosci(pt5, "INNE");

			pt5.Close();

			PrintTable pt6 = PrintFunctions.Table();

			pt6.NewRow();
			// The trailing line break adds height to the signature cells, leaving room to sign.
			pt6.Add(PrintFunctions.Text("Sporządził: (podpis)\r\n", 50, 0.3f, StringAlignment.Near, true, FontStyle.Regular, 8));
			pt6.Add(PrintFunctions.Text("Zatwierdził: (podpis)\r\n", 50, 0.3f, StringAlignment.Near, true, FontStyle.Regular, 8));

			pt6.Close();

			// Every sub-table is nested as its own row of one Cross container, so they print top
			// to bottom in this order.
			PrintTable ptSumy = PrintFunctions.Cross();
			ptSumy.NewRow();
			ptSumy.Add(ptPrac);
			ptSumy.NewRow();
			ptSumy.Add(pt);
			ptSumy.NewRow();
			ptSumy.Add(pt2);
			ptSumy.NewRow();
			ptSumy.Add(pt3);
			ptSumy.NewRow();
			ptSumy.Add(pt4);
			ptSumy.NewRow();
			ptSumy.Add(pt5);
			ptSumy.NewRow();
			ptSumy.Add(pt6);
			ptSumy.Close();

			return ptSumy;
		}

		/// <summary>
		/// Loads the record, sets the title, then adds the header and body between BeginDocument
		/// and EndDocument. dane is assigned before Naglowek and Sumy are called, because both read
		/// it.
		/// </summary>
		public override void CreatePrint() {
			BeginDocument();

			// The OBECNOSC row selected by Id is joined to its contract and employee. The outer
			// joins still return the attendance row when either match is missing, and the fields
			// listed by Umowa.Pola are then read by name throughout.
			dane = DataBase.TopSelect(
				Umowa.Pola(true, true, false, ""),
				"(OBECNOSC O" +
				" LEFT OUTER JOIN UMOWA U" +
				" ON O.ID_UMOWA = U.ID_UMOWA)" +
				" LEFT OUTER JOIN PRACOWNIK P" +
				" ON P.ID_PRACOWNIK = O.ID_PRACOWNIK",
				string.Format("O.ID_OBECNOSC = {0}", Id),
				"",
				""
				);

			// When License.IsMultiDataBase is set, the company name is appended to the document
			// title.
			if (License.IsMultiDataBase) {
				Title = string.Format(@"Roczna indywidualna ewidencja czasu pracy - {0} {1} - {2} - {3}", dane["NAZWISKO"], dane["IMIE"], dane["ROK"], Settings.ReadString("DaneFirmy", "NazwaFirmy", ""));
			} else {
				Title = string.Format(@"Roczna indywidualna ewidencja czasu pracy - {0} {1} - {2}", dane["NAZWISKO"], dane["IMIE"], dane["ROK"]);
			}

			PrintManager.Add(Naglowek());
			PrintManager.Add(Sumy());

			EndDocument();
		}
	}
}
