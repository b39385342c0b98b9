/*
 * Shows the WALUTA table as a browser of average exchange rates from NBP table A, and lets the
 * user step back, step forward or jump to today between quotation dates. Each step runs
 * Aktualizacja, which fetches the table for that date, writes the mid rates into matching rows and
 * updates the header information. It then saves the date to settings, so the next session starts
 * on it.
 */
using Galnevex.Library;
using System;
using System.Data;

namespace TalroVia.Faktura
{
	public class BrowserWaluty : Browser
	{
		/// <summary>
		/// Date last requested; Poprzedni and Nastepny step from it to the neighbouring working
		/// day.
		/// </summary>
		private DateTime data;
		private bool pierwszy;

		public BrowserWaluty()
		{
			TableName = "WALUTA";
			Title = "Kursy walut NBP";
			ImageFileName = "waluty.png";
			Editor = typeof(EditorWaluta);

			AddColumn("Nazwa", "NAZWA");
			AddColumn("Identyfikator", "IDENTYFIKATOR");
			AddColumn("Symbol", "SYMBOL");
			AddColumn("Kurs średni [zł]", "KURS", GridColumnType.Decimal);

			AddOption(Poprzedni, "Poprzedni", "back.png", "Wcześniejsze notowania", "Control,Left",
				"Kliknij, aby pobrać wcześniejsze notowania");
			AddOption(Nastepny, "Nastepny", "forward.png", "Następne notowania", "Control,Right",
				"Kliknij, aby pobrać następne notowania");
			AddOption(Dzisiaj, "Aktualny", "today.png", "Aktualne notowania", "Control,Home",
				"Kliknij, aby pobrać aktualne notowania");

			IsViewSummary = false;
			pierwszy = true;
		}

		public override void OpenGrid()
		{
			// On first open only, this registers the browser with EditorDokument and restores the
			// saved date (today if none) without reopening, since base.OpenGrid follows.
			if(pierwszy)
			{
				EditorDokument.BrowserWaluty = this;
				Aktualizacja(Settings.ReadDate("Waluty", "Data", DateTime.Now), false);
				pierwszy = false;
			}

			base.OpenGrid();
		}

		private void Poprzedni(object sender, EventArgs e)
		{
			Aktualizacja(Utils.BeforeWorkingDay(data), true);
		}

		private void Nastepny(object sender, EventArgs e)
		{
			Aktualizacja(Utils.NextWorkingDay(data), true);
		}

		private void Dzisiaj(object sender, EventArgs e)
		{
			Aktualizacja(DateTime.Now, true);
		}

		private void Aktualizacja(DateTime data, bool open)
		{
			this.data = data;

			try
			{
				DataTable waluty    = DataBase.Select("*", "WALUTA");
				ExchangeRatesTableA tabela = new REST().NBPA(data);

				if(tabela != null)
				{
					foreach (RateA rate in tabela.rates)
					{
						// Rows are matched by IDENTYFIKATOR against the rate code; rows with no
						// rate in the fetched table keep their previous KURS.
						foreach (DataRow waluta in waluty.Select(DataFunctions.WhereEquals("IDENTYFIKATOR", rate.Code)))
						{
							waluta.BeginEdit();
							waluta     ["KURS"      ] = Utils    .ToDecimal   (rate.Mid);
							DataBase                  .Post     (waluta);
						}
					}

					SetInformation("Data"    , Utils.ToDateString(data), "calendar.png");
					SetInformation("Numer tabeli kursowej", tabela.no, "");
				}
				else
				{
					SetInformation("Data"    , "Nieznana", "calendar.png");
					SetInformation("Numer tabeli kursowej", "Nieznana", "");
				}

				SetWhere   (10, ""     );
			} 
			catch(Exception)
			{
				// This condition is false for every row, so the grid shows nothing after a failed
				// fetch or update; the empty filter set on success lifts it again.
				SetWhere   (10, "IDENTYFIKATOR <> IDENTYFIKATOR");
				SetInformation("Data"    , Utils.ToDateString(data), "calendar.png");
				SetInformation("Numer tabeli kursowej", "Brak notowań", "error.png");
			}

			// The date is stored even after a failure, so the next first open retries the same
			// date.
			Settings.WriteDate("Waluty", "Data", data);

			if(open)
			{
				((View)this).Open();
			}
		}
	}
}
