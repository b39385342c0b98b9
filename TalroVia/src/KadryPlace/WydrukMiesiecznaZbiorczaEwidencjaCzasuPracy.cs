/*
 * Prints a monthly summary time sheet for one year and month read from settings, with the
 * attendance rows set side by side in columns of six per page. CreatePrint loads three tables:
 * monthly attendance rows, dismissal data per contract, and per-day entries. It then sets the
 * title, adds a company header, prints one page per group of six rows through Strona, and ends
 * with a legend. Strona reads the shared fields rok, miesiac, obecnosci, obecnosciDni and
 * zwolnienia, so it only works after CreatePrint has filled them. Godziny and Nieobecnosci each
 * fill one summary row of cells for the columns on the current page.
 */
using Galnevex.Library;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using System.Text;

namespace TalroVia.KadryPlace
{
	public class WydrukMiesiecznaZbiorczaEwidencjaCzasuPracy : PrintModule
	{
		private Int32 rok;
		private Int32 miesiac;
		/// <summary>
		/// Monthly attendance rows joined to contract and employee, ordered by surname, first name
		/// and contract id; that order sets the column order and which page each row lands on.
		/// </summary>
		private DataTable obecnosci = null;
		/// <summary>
		/// Every contract's id, dismissal flag and dismissal date, looked up by ID_UMOWA in Strona
		/// to blank out days after a dismissal.
		/// </summary>
		private DataTable zwolnienia = null;
		/// <summary>
		/// Per-day entries for the month, each with its absence SYMBOL and a DZIEN day-of-month
		/// column that Strona matches against the printed day number.
		/// </summary>
		private DataTable obecnosciDni = null;

		public WydrukMiesiecznaZbiorczaEwidencjaCzasuPracy(PrintManager printManager, Collection<DataRow> dataRows) : base(printManager, dataRows)
		{
			Separate = false;
		}
		protected override void CreateParameters()
		{
			// No parameters are defined here; the year and month come from settings in
			// CreatePrint.
			SaveParameters = true;
		}
		/// <summary>
		/// Builds the page header: a title with month and year, a line of company data from the
		/// DaneFirmy settings, and a spacer. It uses rok and miesiac, so it must run after
		/// CreatePrint has read them.
		/// </summary>
		private PrintTable Naglowek()
		{
			PrintTable okey = PrintFunctions.Cross();

			okey.NewRow();
			okey.Add(PrintFunctions.Text("MIESIĘCZNA EWIDENCJA CZASU PRACY za " + Utils.ToMonthString(miesiac) + " " + rok.ToString(), 100, 0, StringAlignment.Center, true, FontStyle.Bold, 12));
			okey.NewRow();
			okey.Add(PrintFunctions.Text((Settings.ReadString("DaneFirmy", "NazwaFirmy", "")).Trim() + ", " + Settings.ReadString("DaneFirmy", "Adres", "") + ", " + Settings.ReadString("DaneFirmy", "Kod", "") + " " + Settings.ReadString("DaneFirmy", "Miejscowosc", "") + ", NIP: " + Settings.ReadString("DaneFirmy", "NIP", ""), 100, 0, StringAlignment.Center, true, FontStyle.Bold, 8));
			okey.NewRow();
			okey.Add(PrintFunctions.Space());

			okey.Close();

			return okey;
		}

		/// <summary>
		/// Adds one cell per attendance row from od to doo inclusive, formatting the pole + "_G"
		/// hours and pole + "_M" minutes columns; pole "NOCKI" reads NOCKI_G and NOCKI_M. The width
		/// of 12 matches the employee columns in Strona, so the cells line up under each person. If
		/// doo is below od, nothing is added.
		/// </summary>
		private void Godziny(PrintTable okey, Int32 od, Int32 doo, string pole)
		{
			if (doo >= od)
			{
				for (Int32 i = od; i <= doo; i++)
				{
					DataRow row = obecnosci.Rows[i];

					okey.Add(PrintFunctions.Text(Utils.ToHours(Utils.ToInt(row[pole + "_G"]), Utils.ToInt(row[pole + "_M"]), false), 12, 0.25F, StringAlignment.Center, true, FontStyle.Regular, 8));
				}
			}
		}

		/// <summary>
		/// Adds one cell per attendance row from od to doo. The pole column holds a day count,
		/// printed as stored when it is positive and as a blank cell otherwise, so every column
		/// still gets a cell.
		/// </summary>
		private void Nieobecnosci(PrintTable okey, Int32 od, Int32 doo, string pole)
		{
			if (doo >= od)
			{
				for (Int32 i = od; i <= doo; i++)
				{
					DataRow row = obecnosci.Rows[i];

					if (Utils.ToInt(row[pole]) > 0)
					{
						okey.Add(PrintFunctions.Text(row[pole].ToString(), 12, 0.25F, StringAlignment.Center, true, FontStyle.Regular, 8));
					}
					else
					{
						okey.Add(PrintFunctions.Text(" ", 12, 0.25F, StringAlignment.Center, true, FontStyle.Regular, 8));
					}
				}
			}
		}

		/// <summary>
		/// Builds the WHERE text for the attendance query: the contract condition for the month on
		/// alias U, the month and year on alias M, and optionally a restriction to chosen
		/// attendance ids. AppendLine puts each piece on its own line, which keeps the AND tokens
		/// apart.
		/// </summary>
		private string WarunekListy()
		{
			StringBuilder okey = new StringBuilder();
			// Uses the passed-in rows only when there are more than one; otherwise the visible
			// rows decide which attendance records are printed.
			Collection<DataRow> dataRows = this.DataRows.Count > 1 ? this.DataRows : this.VisibleRows;

			okey.AppendLine(Wynagrodzenia.WarunekUmowyWMiesiacu(rok, miesiac, "U"));

			okey.AppendLine("AND");
			okey.AppendLine(string.Format("M.MIESIAC = {0}", miesiac));
			okey.AppendLine("AND");
			okey.AppendLine(string.Format("M.ROK = {0}", rok));

			// With no rows, no ID filter is added, so every attendance record of the month that
			// meets the contract condition is printed.
			if (dataRows != null && dataRows.Count > 0)
			{
				okey.AppendLine("AND");
				okey.AppendLine(DataFunctions.In("O.ID_OBECNOSC", dataRows));
			}

			return okey.ToString();
		}

		/// <summary>
		/// Builds one page for a 1-based page number, covering attendance rows spod to gora.
		/// </summary>
		private PrintTable Strona(int strona)
		{
			// Page 2 gives spod 6 and gora 11; with 8 rows gora is then clipped to 7, so that page
			// shows two columns.
			int spod = (strona - 1) * 6;
			int gora = spod + 6 - 1;

			if (gora > obecnosci.Rows.Count - 1)
			{
				gora = obecnosci.Rows.Count - 1;
			}

			PrintTable wiesz = PrintFunctions.Table();

			wiesz.NewRow();
			// Header row: the day and date columns, then one column per employee with surname and
			// first name on two lines.
			wiesz.Add(PrintFunctions.Text("Dzień\r\nmies.", 6, 0.25F, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
			wiesz.Add(PrintFunctions.Text("Data", 12, 0.25F, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);

			for (Int32 i = spod; i <= gora; i++)
			{
				DataRow row = obecnosci.Rows[i];

				wiesz.Add(PrintFunctions.Text(row["NAZWISKO"]?.ToString() + "\r\n" + row["IMIE"]?.ToString(), 12, 0.25F, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
			}

			// One grid row per calendar day of the month, with one cell per employee column.
			for (Int32 a = 1; a <= DateTime.DaysInMonth(rok, miesiac); a++)
			{
				DateTime date2 = new DateTime(rok, miesiac, a);

				wiesz.NewRow();
				wiesz.Add(PrintFunctions.Text(a.ToString(), 6, 0.25F, StringAlignment.Center, true, FontStyle.Regular, 8));
				wiesz.Add(PrintFunctions.Text(Utils.ToDateString(date2) + ", " + Utils.ToDayInTheWeekShortString((Int32)date2.DayOfWeek), 12, 0.25F, StringAlignment.Center, true, FontStyle.Regular, 8));

				for (Int32 b = spod; b <= gora; b++)
				{
					// Finds that day's entry for the column's contract; only the first match is
					// used, and no match gives a blank cell.
					DataRow[] row = obecnosciDni.Select(string.Format("DZIEN = {0} AND ID_UMOWA = {1}", a, obecnosci.Rows[b]["ID_UMOWA"]));

					if (row.Length > 0)
					{
						DataRow row2 = row[0];
						// Relies on every contract in the day entries having a row in zwolnienia,
						// because index 0 is read without a check.
						DataRow row3 = zwolnienia.Select(string.Format("ID_UMOWA = {0}", row2["ID_UMOWA"]))[0];

						// Days marked NIEDOTYCZY stay blank.
						if (Utils.ToBool(row2["NIEDOTYCZY"]))
						{
							wiesz.Add(PrintFunctions.Text(" ", 12, 0.25F, StringAlignment.Center, true, FontStyle.Regular, 8));
						}
						else if (Utils.ToBool(row3["ZWOLNIONY"]) && Utils.ToDate(row2["DATA"]) > Utils.ToDate(row3["DATA_ZWOLNIENIA"]))
						{
							// For a dismissed contract, days dated after the dismissal date stay
							// blank.
							wiesz.Add(PrintFunctions.Text(" ", 12, 0.25F, StringAlignment.Center, true, FontStyle.Regular, 8));
						}
						else if (row2["SYMBOL"].ToString() == "P")
						{
							// For symbol P the shown total adds actual time and both kinds of
							// overtime, with hours and minutes summed apart; 8h 0m plus 1h 30m
							// gives godziny 9 and minuty 30, and ToHours formats the pair.
							Int32 godziny = 0;
							Int32 minuty = 0;

							godziny += Utils.ToInt(row2["ILOSC_FAKTYCZNA_G"]);
							minuty += Utils.ToInt(row2["ILOSC_FAKTYCZNA_M"]);

							godziny += Utils.ToInt(row2["NADGODZINY50_G"]);
							minuty += Utils.ToInt(row2["NADGODZINY50_M"]);

							godziny += Utils.ToInt(row2["NADGODZINY100_G"]);
							minuty += Utils.ToInt(row2["NADGODZINY100_M"]);

							// With no actual time but some paid childcare time, the cell shows PO,
							// a code explained in the legend.
							if (Utils.ToDecimal(row2["ILOSC_FAKTYCZNA_G"]) == 0 && Utils.ToDecimal(row2["ILOSC_FAKTYCZNA_M"]) == 0 && (Utils.ToDecimal(row2["PLATNA_OPIEKA_DZIECKO_G"]) > 0 || Utils.ToDecimal(row2["PLATNA_OPIEKA_DZIECKO_M"]) > 0))
							{
								wiesz.Add(PrintFunctions.Text("PO", 12, 0.25F, StringAlignment.Center, true, FontStyle.Regular, 8));
							}
							else
							{
								// With no actual time but some force majeure time, the cell shows
								// SW; continue moves on to the next column, and that column
								// already has its cell.
								if (Utils.ToDecimal(row2["ILOSC_FAKTYCZNA_G"]) == 0 && Utils.ToDecimal(row2["ILOSC_FAKTYCZNA_M"]) == 0)
								{
									if (Utils.ToDecimal(row2["SILA_WYZSZA_G"]) > 0 || Utils.ToDecimal(row2["SILA_WYZSZA_M"]) > 0)
									{
										wiesz.Add(PrintFunctions.Text("SW", 12, 0.25F, StringAlignment.Center, true, FontStyle.Regular, 8));

										continue;
									}
								}

								// The EwidencjaGodzinowa preference, true by default, adds the
								// start and end times before the total, as in "P (start-end
								// totalh)"; otherwise only the total is shown.
								if (Settings.ReadBool("Preferencje", "EwidencjaGodzinowa", true))
								{
									wiesz.Add(PrintFunctions.Text("P (" + Utils.ToHours(Utils.ToInt(row2["GODZINY_START_G"]), Utils.ToInt(row2["GODZINY_START_M"]), true) + "-" + Utils.ToHours(Utils.ToInt(row2["GODZINY_KONIEC_G"]), Utils.ToInt(row2["GODZINY_KONIEC_M"]), true) + " " + Utils.ToHours(godziny, minuty, true) + "h)", 12, 0.25F, StringAlignment.Center, true, FontStyle.Regular, 8));
								}
								else
								{
									wiesz.Add(PrintFunctions.Text("P (" + Utils.ToHours(godziny, minuty, true) + "h)", 12, 0.25F, StringAlignment.Center, true, FontStyle.Regular, 8));
								}
							}
						}
						else if (row2["SYMBOL"].ToString() == " ")
						{
							// A blank symbol means no absence code: a holiday shows Ś, Saturday S,
							// Sunday N, and other days stay blank. The holiday check comes first,
							// so a holiday on a Sunday shows Ś.
							if (KalendarzPracy.Swieto(Utils.ToDate(row2["DATA"])))
							{
								wiesz.Add(PrintFunctions.Text("Ś", 12, 0.25F, StringAlignment.Center, true, FontStyle.Regular, 8));
							}
							else if (Utils.ToDate(row2["DATA"]).DayOfWeek == DayOfWeek.Saturday)
							{
								wiesz.Add(PrintFunctions.Text("S", 12, 0.25F, StringAlignment.Center, true, FontStyle.Regular, 8));
							}
							else if (Utils.ToDate(row2["DATA"]).DayOfWeek == DayOfWeek.Sunday)
							{
								wiesz.Add(PrintFunctions.Text("N", 12, 0.25F, StringAlignment.Center, true, FontStyle.Regular, 8));
							}
							else
							{
								wiesz.Add(PrintFunctions.Text(" ", 12, 0.25F, StringAlignment.Center, true, FontStyle.Regular, 8));
							}
						}
						else
						{
							// Any other symbol is printed as stored; the legend lists these
							// symbols from the absence table.
							wiesz.Add(PrintFunctions.Text(row2["SYMBOL"].ToString(), 12, 0.25F, StringAlignment.Center, true, FontStyle.Regular, 8));
						}
					}
					else
					{
						wiesz.Add(PrintFunctions.Text(" ", 12, 0.25F, StringAlignment.Center, true, FontStyle.Regular, 8));
					}
				}
			}

			wiesz.Close();

			PrintTable tab2 = PrintFunctions.Table();

			tab2.NewRow();

			// With a single column the caption is printed plainly; with more it is letter-spaced.
			// Its width is the column count times 12 plus the 18 of the day and date columns, so
			// six columns give 90.
			if (gora - spod < 1)
			{
				tab2.Add(PrintFunctions.Text("FAKTYCZNA LICZBA GODZIN CZASU PRACY:", (gora - spod + 1) * 12 + 18, 0.25F, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
			}
			else
			{
				tab2.Add(PrintFunctions.Text("F A K T Y C Z N A   L I C Z B A   G O D Z I N   C Z A S U   P R A C Y", (gora - spod + 1) * 12 + 18, 0.25F, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
			}

			tab2.Close();

			PrintTable tab3 = PrintFunctions.Table();

			tab3.NewRow();
			tab3.Add(PrintFunctions.Text("Podstawowego wg normy dziennej", 18, 0.25F, StringAlignment.Near, true, FontStyle.Regular, 8));
			// Each summary row is an 18-wide label followed by one cell per column from Godziny,
			// matching the grid's widths above.
			Godziny(tab3, spod, gora, "ILOSC_FAKTYCZNA");

			tab3.NewRow();
			tab3.Add(PrintFunctions.Text("Nadgodziny z dopłatą 50%", 18, 0.25F, StringAlignment.Near, true, FontStyle.Regular, 8));
			Godziny(tab3, spod, gora, "NADGODZINY50");

			tab3.NewRow();
			tab3.Add(PrintFunctions.Text("Nadgodziny z dopłatą 100%", 18, 0.25F, StringAlignment.Near, true, FontStyle.Regular, 8));
			Godziny(tab3, spod, gora, "NADGODZINY100");

			tab3.NewRow();
			tab3.Add(PrintFunctions.Text("W niedziele i święta", 18, 0.25F, StringAlignment.Near, true, FontStyle.Regular, 8));
			Godziny(tab3, spod, gora, "SWIETA");

			tab3.NewRow();
			tab3.Add(PrintFunctions.Text("W dni dodatkowo wolne od pracy", 18, 0.25F, StringAlignment.Near, true, FontStyle.Regular, 8));
			Godziny(tab3, spod, gora, "DNI_WOLNE");

			tab3.NewRow();
			tab3.Add(PrintFunctions.Text("W porze nocnej", 18, 0.25F, StringAlignment.Near, true, FontStyle.Regular, 8));
			Godziny(tab3, spod, gora, "NOCKI");

			tab3.NewRow();
			tab3.Add(PrintFunctions.Text("W porze dyżuru", 18, 0.25F, StringAlignment.Near, true, FontStyle.Regular, 8));
			Godziny(tab3, spod, gora, "DUZYR");

			tab3.NewRow();
			tab3.Add(PrintFunctions.Text("Młodocianego przy pr. wzbr.", 18, 0.25F, StringAlignment.Near, true, FontStyle.Regular, 8));
			Godziny(tab3, spod, gora, "MLODOCIANY");

			tab3.NewRow();
			tab3.Add(PrintFunctions.Text("Płatna opieka nad dzieckiem", 18, 0.25F, StringAlignment.Near, true, FontStyle.Regular, 8));
			Godziny(tab3, spod, gora, "PLATNA_OPIEKA_DZIECKO");

			tab3.NewRow();
			tab3.Add(PrintFunctions.Text("Zwolnienie z powodu siły wyższej", 18, 0.25F, StringAlignment.Near, true, FontStyle.Regular, 8));
			Godziny(tab3, spod, gora, "SILA_WYZSZA");

			tab3.NewRow();
			tab3.Add(PrintFunctions.Text("Inne", 18, 0.25F, StringAlignment.Near, true, FontStyle.Regular, 8));
			Godziny(tab3, spod, gora, "INNE");

			tab3.NewRow();
			tab3.Add(PrintFunctions.Text("Bezpłatna przerwa", 18, 0.25F, StringAlignment.Near, true, FontStyle.Regular, 8));
			Godziny(tab3, spod, gora, "PRZERWA");

			tab3.Close();

			PrintTable tab4 = PrintFunctions.Table();

			tab4.NewRow();
			if (gora - spod < 1)
			{
				tab4.Add(PrintFunctions.Text("LICZBA DNI NIEOBECNOŚCI W PRACY Z POWODU:", (gora - spod + 1) * 12 + 18, 0.25F, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
			}
			else
			{
				tab4.Add(PrintFunctions.Text("L I C Z B A   D N I   N I E O B E C N O Ś C I   W   P R A C Y   Z   P O W O D U :", (gora - spod + 1) * 12 + 18, 0.25F, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
			}

			tab4.Close();

			PrintTable tab5 = PrintFunctions.Table();

			// Absence rows follow the same layout as the hours rows, with counts of days from
			// Nieobecnosci.
			tab5.NewRow();
			tab5.Add(PrintFunctions.Text("Urlopu wypoczynkowego", 18, 0.25F, StringAlignment.Near, true, FontStyle.Regular, 8));
			Nieobecnosci(tab5, spod, gora, "URLOP_WYPOCZYNKOWY");

			tab5.NewRow();
			tab5.Add(PrintFunctions.Text("Urlopu macierzyńskiego", 18, 0.25F, StringAlignment.Near, true, FontStyle.Regular, 8));
			Nieobecnosci(tab5, spod, gora, "URLOP_MACIERZYNSKI");

			tab5.NewRow();
			tab5.Add(PrintFunctions.Text("Urlopu ojcowskiego", 18, 0.25F, StringAlignment.Near, true, FontStyle.Regular, 8));
			Nieobecnosci(tab5, spod, gora, "URLOP_OJCOWSKI");

			tab5.NewRow();
			tab5.Add(PrintFunctions.Text("Urlopu wychowawczego", 18, 0.25F, StringAlignment.Near, true, FontStyle.Regular, 8));
			Nieobecnosci(tab5, spod, gora, "URLOP_WYCHOWAWCZY");

			tab5.NewRow();
			tab5.Add(PrintFunctions.Text("Urlopu rodzicielskiego", 18, 0.25F, StringAlignment.Near, true, FontStyle.Regular, 8));
			Nieobecnosci(tab5, spod, gora, "URLOP_RODZICIELSKI");

			tab5.NewRow();
			tab5.Add(PrintFunctions.Text("Urlopu bezpłatnego", 18, 0.25F, StringAlignment.Near, true, FontStyle.Regular, 8));
			Nieobecnosci(tab5, spod, gora, "URLOP_BEZPLATNY");

			tab5.NewRow();
			tab5.Add(PrintFunctions.Text("Urlopu okolicznościowego", 18, 0.25F, StringAlignment.Near, true, FontStyle.Regular, 8));
			Nieobecnosci(tab5, spod, gora, "URLOP_OKOLICZNOSCIOWY");

			tab5.NewRow();
			tab5.Add(PrintFunctions.Text("Niepłatnego zwolnienia od pracy", 18, 0.25F, StringAlignment.Near, true, FontStyle.Regular, 8));
			Nieobecnosci(tab5, spod, gora, "ZWOLNIENIE");

			tab5.NewRow();
			tab5.Add(PrintFunctions.Text("Choroby pracownika", 18, 0.25F, StringAlignment.Near, true, FontStyle.Regular, 8));
			Nieobecnosci(tab5, spod, gora, "CHOROBOWE");

			tab5.NewRow();
			tab5.Add(PrintFunctions.Text("Op. nad dzieck. lub czł. rodz.", 18, 0.25F, StringAlignment.Near, true, FontStyle.Regular, 8));
			Nieobecnosci(tab5, spod, gora, "OPIEKA");

			tab5.NewRow();
			tab5.Add(PrintFunctions.Text("Usprawiedliwionych płatnych", 18, 0.25F, StringAlignment.Near, true, FontStyle.Regular, 8));
			Nieobecnosci(tab5, spod, gora, "USPRAWIEDLIWIONE");

			tab5.NewRow();
			tab5.Add(PrintFunctions.Text("Usprawiedliwionych bezpłatnych", 18, 0.25F, StringAlignment.Near, true, FontStyle.Regular, 8));
			Nieobecnosci(tab5, spod, gora, "NIEOBECNOSC_USPRAWIEDLIWIONA_BEZPLATNA");

			tab5.NewRow();
			tab5.Add(PrintFunctions.Text("Innych spraw nieusprawiedliwionych", 18, 0.25F, StringAlignment.Near, true, FontStyle.Regular, 8));
			Nieobecnosci(tab5, spod, gora, "NIEUSPRAWIEDLIWIONE");

			tab5.NewRow();
			tab5.Add(PrintFunctions.Text("Delegacji krajowej", 18, 0.25F, StringAlignment.Near, true, FontStyle.Regular, 8));
			Nieobecnosci(tab5, spod, gora, "DELEGACJA");

			tab5.NewRow();
			tab5.Add(PrintFunctions.Text("Delegacji zagranicznej", 18, 0.25F, StringAlignment.Near, true, FontStyle.Regular, 8));
			Nieobecnosci(tab5, spod, gora, "PAKIET_MOBILNOSCI");

			tab5.NewRow();
			tab5.Add(PrintFunctions.Text("Honorowe krwiodawstwo", 18, 0.25F, StringAlignment.Near, true, FontStyle.Regular, 8));
			Nieobecnosci(tab5, spod, gora, "HONOROWE_KRWIODASTWO");

			tab5.NewRow();
			tab5.Add(PrintFunctions.Text("Inne", 18, 0.25F, StringAlignment.Near, true, FontStyle.Regular, 8));
			Nieobecnosci(tab5, spod, gora, "INNE");

			tab5.Close();

			// Stacks the day grid, hours caption, hours summary, absence caption and absence
			// counts into one block for the page.
			PrintTable cross = PrintFunctions.Cross();

			cross.NewRow();
			cross.Add(wiesz);

			cross.NewRow();
			cross.Add(tab2);

			cross.NewRow();
			cross.Add(tab3);

			cross.NewRow();
			cross.Add(tab4);

			cross.NewRow();
			cross.Add(tab5);

			return cross;
		}

		/// <summary>
		/// Builds a legend from the absence table ordered by PRIORYTET as comma-separated "SYMBOL -
		/// NAME" pairs. It skips the blank symbol, then appends the codes that Strona adds itself.
		/// </summary>
		private PrintTable Legenda()
		{
			string okey = "";
			DataTable dane = DataBase.Select("*", "NIEOBECNOSC", "", "PRIORYTET", "", 0, 0);

			foreach (DataRow row in dane.Rows)
			{
				if (row["SYMBOL"].ToString() != " ")
				{
					if (okey != "")
					{
						okey += ", ";
					}

					okey += row["SYMBOL"]?.ToString() + " - " + row["NAZWA"]?.ToString();
				}
			}

			okey += ", PO - Całodzienna płatna opieka nad dzieckiem, S - Sobota, N - Niedziela, Ś - Dzień świąteczny";

			PrintTable wiesz = PrintFunctions.Cross();

			wiesz.NewRow();
			wiesz.Add(PrintFunctions.Text(okey, 0, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8));

			wiesz.Close();

			return wiesz;
		}

		public override void CreatePrint()
		{
			// The order matters: the period is read and the data loaded before the header and
			// pages, which depend on them.
			BeginDocument();

			// A missing setting gives 0 for both year and month.
			rok = Settings.ReadInt("Wyplaty", "Rok", 0);
			miesiac = Settings.ReadInt("Wyplaty", "Miesiac", 0);

			obecnosci = DataBase.Select(Umowa.Pola(true, true, false, ""), "((OBECNOSC O LEFT OUTER JOIN MIESIAC M ON M.ID_MIESIAC = O.ID_MIESIAC) LEFT OUTER JOIN UMOWA U ON U.ID_UMOWA = O.ID_UMOWA) LEFT OUTER JOIN PRACOWNIK P ON P.ID_PRACOWNIK = U.ID_PRACOWNIK", WarunekListy(), "P.NAZWISKO, P.IMIE, U.ID_UMOWA", "", 0, 0);
			// Loads all contracts without a filter, so the lookup in Strona can find any contract
			// present in the day entries.
			zwolnienia = DataBase.Select("ID_UMOWA, ZWOLNIONY, DATA_ZWOLNIENIA", "UMOWA", "", "", "", 0, 0);

			// Loads the per-day entries for the period, ordered by date; DAY(OD.DATA) yields the
			// DZIEN column that Strona filters on.
			obecnosciDni = DataBase.Select("O.ID_UMOWA, N.SYMBOL, OD.*, O.ROK, O.MIESIAC, DAY(OD.DATA) AS DZIEN", "(OBECNOSC_DZIEN OD LEFT OUTER JOIN OBECNOSC O ON O.ID_OBECNOSC = OD.ID_OBECNOSC) LEFT OUTER JOIN NIEOBECNOSC N ON N.ID_NIEOBECNOSC = OD.ID_NIEOBECNOSC", string.Format("OD.ID_NIEOBECNOSC = N.ID_NIEOBECNOSC AND O.ID_OBECNOSC = OD.ID_OBECNOSC AND O.ROK = {0} AND O.MIESIAC = {1}", rok, miesiac), "OD.DATA", "", 0, 0);

			// With a multi-database license the title also carries the company name.
			if (License.IsMultiDataBase)
			{
				Title = string.Format("Miesięczna zbiorcza ewidencja czasu pracy - {0} - {1} - {2}", rok, Utils.ToMonthString(miesiac), Settings.ReadString("DaneFirmy", "NazwaFirmy", ""));
			}
			else
			{
				Title = string.Format("Miesięczna zbiorcza ewidencja czasu pracy - {0} - {1}", rok, Utils.ToMonthString(miesiac));
			}

			PrintManager.AddHeader(Naglowek());

			// Rounds up to whole pages of six columns: 13 rows give (13 + 5) / 6 = 3 pages. Zero
			// rows give no pages, leaving only the header and the legend.
			Int32 iloscStron = (obecnosci.Rows.Count + 5) / 6;

			for (Int32 a = 1; a <= iloscStron; a++)
			{
				if (a > 1)
				{
					// Starts a new page before each page except the first.
					PrintManager.NextPage();
				}

				PrintManager.Add(Strona(a));
			}

			// The legend is added once, after the last page.
			PrintManager.Add(Legenda());

			EndDocument();
		}
	}
}
