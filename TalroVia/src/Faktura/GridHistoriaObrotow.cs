/*
 * Shows the movement history of one stock item, chosen by FilterId, as a read-only grid with a
 * running stock balance. OpenGrid loads the item, its closed inventory counts and its document
 * lines inside the date filters. It writes them as OBROT elements into an XML stream, which the
 * base Browser turns into DataTable rows. It then walks those rows oldest first to fill STAN and
 * sets four average-price sums. UstawZakresDat sets the shared fields dataOd, warunek1 and
 * warunek2 that OpenGrid reads, so a range only takes effect on the next Open; UstawDatyClick does
 * both from a dialog.
 */
using System;
using System.IO;
using System.Data;
using Galnevex.Library;

namespace TalroVia.Faktura
{
	public class GridHistoriaObrotow : Browser
	{
		/// <summary>
		/// Start of the range; OpenGrid compares the item's DATA with it to choose which
		/// opening-balance row to emit.
		/// </summary>
		private DateTime dataOd;
		/// <summary>
		/// SQL fragments appended to the two queries in OpenGrid; until UstawZakresDat runs they
		/// match every date.
		/// </summary>
		private string warunek1 = "TRUE = TRUE";
		private string warunek2 = "TRUE = TRUE";

		public GridHistoriaObrotow() : base()
		{
			// Default start lies far back, so before a range is set an item with a DATA on or
			// after it gets the stored "Stan początkowy" row.
			this.dataOd = new DateTime(1990, 1, 1);

			this.TableName		= "OBROT";
			this.Title			= "Historia obrotów";

			this.ImageFileName	= "historiaobrotow.png";
			// Descending by DATA and locked so the user cannot resort; the balance loop in
			// OpenGrid walks the view from its last row, taking that as the oldest.
			this.SortColumn     = "DATA";
			this.SortDescending = true;
            this.SortLocked = true;

            this.AddColumn("Data", "DATA", GridColumnType.String);
			this.AddColumn("Dokument", "DOKUMENT", GridColumnType.String);
			this.AddColumn("Kontrahent", "KONTRAHENT", GridColumnType.String);
			this.AddColumn("JM", "JM", GridColumnType.StringCenter);
			this.AddColumn("Przychód", "PRZYCHOD", GridColumnType.Float);
			this.AddColumn("Rozchód", "ROZCHOD", GridColumnType.Float);
			// The column type is derived from the PrecyzjaJM setting, the same precision OpenGrid
			// uses when formatting quantities.
			this.AddColumn("Stan", "STAN", (GridColumnType)(Galnevex.Library.Settings.ReadInt("Ogolne", "PrecyzjaJM", 0) + 7));
			this.AddColumn("Cena netto [zł]", "CENA_NETTO", GridColumnType.Float);
			this.AddColumn("Cena brutto [zł]", "CENA_BRUTTO", GridColumnType.Float);

            this.AddOption(this.UstawDatyClick, "Ustaw zakres dat", "calendar.png", "Ustaw zakres dat...", "Control,D", "Kliknij, aby ustawić zakres dat zestawienia...", false);
            this.AddOptionSeparator();
            this.AddOption(this.DokumentClick, "Dokument", "dokumenty.png", "Pokaż dokument...", "D,Control", "Otwórz dokument zawierający zaznaczoną dostawę...", true);
            this.AddOption(this.KartotekaClick, "Towar", "kartoteki.png", "Pokaż towar...", "Control,T", "Otwórz okno edycji towaru...", true);

            // Four sums filled by index 0 to 3 at the end of OpenGrid, so their order here fixes
            // which average goes where.
            this.AddSum("Średnia cena zakupu netto [zł]", "", "zł", "");
			this.AddSum("Średnia cena zakupu brutto [zł]", "", "zł", "");
			this.AddSum("Średnia cena sprzedaży netto [zł]", "", "zł", "");
			this.AddSum("Średnia cena sprzedaży brutto [zł]", "", "zł", "");

			// The grid is read-only; only printing stays enabled.
			this.IsInsert		= false;
			this.IsDelete		= false;
			this.IsUpdate		= false;
			this.IsPaste		= false;
			this.IsPrint		= true;
			this.IsViewSummary	= false;
		}

		public void UstawZakresDat(DateTime dataOd, DateTime dataDo)
		{
			this.dataOd = dataOd;
			// The upper bound is midnight after dataDo and is exclusive, so the whole last day
			// counts, e.g. dataDo 5 March gives values below 6 March 00:00. warunek1 filters
			// document sale dates, warunek2 inventory dates.
			this.warunek1 = "DATA_SPRZEDAZY >= " + Galnevex.Library.Utils.ToOADateString(dataOd.Date) + " AND " + "DATA_SPRZEDAZY < " + Galnevex.Library.Utils.ToOADateString(dataDo.Date.AddDays(1));
			this.warunek2 = "DATA >= " + Galnevex.Library.Utils.ToOADateString(dataOd.Date) + " AND " + "DATA < " + Galnevex.Library.Utils.ToOADateString(dataDo.Date.AddDays(1));
			this.SetInformation("Zakres dat", Utils.ToDateString(dataOd) + " - " + Utils.ToDateString(dataDo), "calendar.png");
		}

		private void UstawDatyClick(object sender, EventArgs e)
		{
			Editor editor = new Editor();

			editor.ImageFileName = "calendar.png";
			editor.Title		 = "Ustaw zakres dat";
			editor.ButtonText	 = "&Wybierz";

			editor.AddSection("Zakres historii obrotów");
			// The start date defaults to the DATA stored on the item record, the end date to
			// today.
			editor.AddDataField("Od dnia", "DataOd", EditorFieldType.Date, true, 0, "", DataBase.SimpleSelect("DATA", "KARTOTEKA", String.Format("ID_KARTOTEKA = {0}", this.FilterId), "", ""));
			editor.AddDataField("Do dnia", "DataDo", EditorFieldType.Date, true, 0, "", DateTime.Now);

			if (Controller.Open(editor) == false)
			{
				return;
			}

			// Both dates are truncated to whole days before the filters are built, then Open
			// re-runs OpenGrid with them.
			this.UstawZakresDat(editor["DataOd"].AsDateTime.Date, editor["DataDo"].AsDateTime.Date);

			this.Open();
		}

		private void DokumentClick(object sender, EventArgs e)
		{
			// Only document rows (RODZAJ 2) carry a real ID_NAGLOWEK; opening and inventory rows
			// store 0. The grid reloads only when the editor reports a change.
			if (Utils.ToInt(this.Row["RODZAJ"]) != 2) return;
			if (Controller.Update(new EditorDokument(), Utils.ToLong(this.Row["ID_NAGLOWEK"])) == true)
			{
				this.Open();
			}
		}

		private void KartotekaClick(object sender, EventArgs e)
		{
			Controller.Update(new EditorKartoteka(), this.FilterId);
		}

		public override void OpenGrid()
		{
			// Reads the item with its VAT rate and unit symbol; DATA, STAN_POCZATKOWY, USLUGA and
			// SKLADNIKI from this row steer the rest of the method.
			DataRow dane = DataBase.TopSelect("K.*, V.STAWKA, J.IDENTYFIKATOR AS JM_IDENTYFIKATOR", "(KARTOTEKA K LEFT OUTER JOIN VAT V ON V.ID_VAT = K.ID_VAT) LEFT OUTER JOIN JM J ON J.ID_JM = K.ID_JM", "K.ID_KARTOTEKA = " + this.FilterId, "", "");
			// No matching item leaves an empty grid with no stream.
			if (dane == null)
			{
				this.Stream = null;
				if ((this.DataTable != null) && (this.DataTable.Rows != null)) this.DataTable.Rows.Clear();
				return;
			}
			this.SubTitle = dane["NAZWA"].ToString();
			this.SetInformation("Nazwa towaru", dane["NAZWA"].ToString(), "kartoteki.png");

			// VAT as a fraction, e.g. STAWKA 23 gives 0.23.
			decimal stawka = Galnevex.Library.Utils.ToDecimal(dane["STAWKA"]) / 100;

			// Lines of this item on headers with PRZELICZANY = 1 inside the date range, ordered by
			// sale date, header, then differential lines first.
			DataTable dokumenty = DataBase.Select("N.ID_NAGLOWEK, N.ID_DOKUMENT, P.ID_POZYCJA, N.NUMER, N.PLATNIK_NAZWA, N.PLATNIK_ADRES, N.PLATNIK_KOD, N.PLATNIK_MIEJSCOWOSC, "
                + "N.UWAGI, D.NAZWA, N.PRZELICZANY, P.MNOZNIK, P.ILOSC, P.CENA, P.CENA_BRUTTO, N.WALUTA_KURS, N.DATA_SPRZEDAZY, N.NUMER, P.RABAT, P.WARTOSC_NETTO_PLN, P.WARTOSC_BRUTTO_PLN, "
                + "N.MNOZNIK AS MNOZNIK_POZ, P.ROZNICOWA, P.JM_IDENTYFIKATOR",
                "((NAGLOWEK N LEFT OUTER JOIN POZYCJA P ON P.ID_NAGLOWEK = N.ID_NAGLOWEK) LEFT OUTER JOIN DOKUMENT D ON D.ID_DOKUMENT = N.ID_DOKUMENT)",
				String.Format("N.PRZELICZANY = 1 AND P.ID_KARTOTEKA = {0} AND {1}", this.FilterId, this.warunek1),
				"N.DATA_SPRZEDAZY, N.ID_NAGLOWEK, P.ROZNICOWA DESC", "", 0, 0);
			// Only closed inventories contribute counted quantities.
			DataTable inwentaryzacje = DataBase.Select("P.ID_INWENTARYZACJA_POZYCJA, P.ID_INWENTARYZACJA_NAGLOWEK, N.DATA, P.ILOSC_SPISANA, P.NAZWA, N.RODZAJ, N.PRZEDMIOT,"
				+ " N.RODZAJ_CEN, P.CENA, P.JM_IDENTYFIKATOR", "INWENTARYZACJA_POZYCJA P LEFT OUTER JOIN INWENTARYZACJA_NAGLOWEK N"
				+ " ON N.ID_INWENTARYZACJA_NAGLOWEK = P.ID_INWENTARYZACJA_NAGLOWEK",
				String.Format("N.ZAMKNIETA = TRUE AND P.ID_KARTOTEKA = {0} AND {1}", this.FilterId, this.warunek2),
				"N.DATA", "", 0, 0);

			// Pobiera precyzję JM...
			int iPrecyzja = Galnevex.Library.Settings.ReadInt("Ogolne", "PrecyzjaJM", 0);

			// Element names match the grid columns, plus RODZAJ and the ids the click handlers
			// read.
			XMLBuilder dokument = new XMLBuilder();
			dokument.Open("OBROTY");

			// Dodaje stan początkowy...
			if ((dane["DATA"] != DBNull.Value) && (Galnevex.Library.Utils.ToDate(dane["DATA"]) >= this.dataOd))
			{
				// Item created on or after the range start: the stored opening quantity is shown,
				// dated with the item's DATA.
				dokument.Open("OBROT");
				dokument.Add("RODZAJ", 1);
				dokument.Add("ID_INWENTARYZACJA_NAGLOWEK", 0);
				dokument.Add("ID_INWENTARYZACJA_POZYCJA", 0);
				dokument.Add("ID_NAGLOWEK", 0);
				dokument.Add("ID_DOKUMENT", 0);
				dokument.Add("ID_POZYCJA", 0);
				dokument.Add("DATA", Galnevex.Library.Utils.ToDateTimeString(dane["DATA"]));
				dokument.Add("DOKUMENT", "Stan początkowy");
				dokument.Add("JM", dane["JM_IDENTYFIKATOR"]);
				dokument.Add("KONTRAHENT", "-");
				dokument.Add("PRZYCHOD", "-");
				dokument.Add("ROZCHOD", "-");
				dokument.Add2("STAN", Utils.ToCurrencyString(dane["STAN_POCZATKOWY"], iPrecyzja), false);
				dokument.Add("CENA_NETTO", "-");
				dokument.Add("CENA_BRUTTO", "-");
				dokument.Close2("OBROT");
			}
			else if (Utils.ToDate(dane["DATA"]) < this.dataOd)
			{
				// Item older than the range start: the quantity on dataOd is computed by
				// Magazyn.ObliczStanNaDzien and shown dated dataOd.
				dokument.Open("OBROT");
				dokument.Add("RODZAJ", 1);
				dokument.Add("ID_INWENTARYZACJA_NAGLOWEK", 0);
				dokument.Add("ID_INWENTARYZACJA_POZYCJA", 0);
				dokument.Add("ID_NAGLOWEK", 0);
				dokument.Add("ID_DOKUMENT", 0);
				dokument.Add("ID_POZYCJA", 0);
				dokument.Add("DATA", Galnevex.Library.Utils.ToDateTimeString(this.dataOd));
				dokument.Add("DOKUMENT", "Stan ilościowy");
				dokument.Add("JM", dane["JM_IDENTYFIKATOR"]);
				dokument.Add("KONTRAHENT", "-");
				dokument.Add("PRZYCHOD", "-");
				dokument.Add("ROZCHOD", "-");
				dokument.Add2("STAN", Utils.ToCurrencyString(Magazyn.ObliczStanNaDzien(Utils.ToLong(dane["ID_KARTOTEKA"]), this.dataOd), iPrecyzja), false);
				dokument.Add("CENA_NETTO", "-");
				dokument.Add("CENA_BRUTTO", "-");
				dokument.Close2("OBROT");
			}

			// Dodaje inwentaryzacje...
			foreach (DataRow w in inwentaryzacje.Rows)
			{
				dokument.Open("OBROT");
				string tekst = "";
				dokument.Add("RODZAJ", 3);
				dokument.Add("ID_INWENTARYZACJA_NAGLOWEK", w["ID_INWENTARYZACJA_NAGLOWEK"]);
				dokument.Add("ID_INWENTARYZACJA_POZYCJA", w["ID_INWENTARYZACJA_POZYCJA"]);
				dokument.Add("ID_NAGLOWEK", 0);
				dokument.Add("ID_DOKUMENT", 0);
				dokument.Add("ID_POZYCJA", 0);
				dokument.Add("DATA", Utils.ToDateTimeString(w["DATA"]));

				// Builds the label from RODZAJ and PRZEDMIOT, e.g. "A" and "B" give
				// "Inwentaryzacja (A, B)"; with both empty it is just "Inwentaryzacja".
				if (w["RODZAJ"].ToString() != "") tekst = w["RODZAJ"].ToString();
				if (w["PRZEDMIOT"].ToString() != "")
				{
					if (tekst != "") tekst += ", ";
					tekst += w["PRZEDMIOT"].ToString();
				}
				if (tekst != "")
					tekst = "Inwentaryzacja (" + tekst + ")";
				else tekst = "Inwentaryzacja";
				dokument.Add("DOKUMENT", tekst);
				dokument.Add("KONTRAHENT", "-");
				dokument.Add("JM", w["JM_IDENTYFIKATOR"]);
				dokument.Add("PRZYCHOD", "-");
				dokument.Add("ROZCHOD", "-");
				dokument.Add2("STAN", Utils.ToCurrencyString(w["ILOSC_SPISANA"], iPrecyzja), false);

				// When RodzajCeny returns 2, CENA is taken as gross and net is derived: 123 at
				// 0.23 gives 100. Otherwise CENA is net and gross is 100 × 1.23 = 123.
				if (RodzajeInwentaryzacji.RodzajCeny(Utils.ToInt(w["RODZAJ_CEN"])) == 2)
				{
					dokument.Add2("CENA_NETTO", Utils.ToCurrencyString(Utils.ToDecimal(w["CENA"]) / (1 + stawka), 2), false);
					dokument.Add2("CENA_BRUTTO", Utils.ToCurrencyString(w["CENA"], 2), false);
				}
				else
				{
					dokument.Add2("CENA_NETTO", Utils.ToCurrencyString(w["CENA"], 2), false);
					dokument.Add2("CENA_BRUTTO", Utils.ToCurrencyString(Utils.ToDecimal(w["CENA"]) * (1 + stawka), 2), false);
				}

				dokument.Close2("OBROT");
			}

			// Dodaje dokumenty...
			decimal netto_przychod = 0, brutto_przychod = 0, przychod_razem = 0,
				    netto_rozchod = 0, brutto_rozchod = 0, rozchod_razem = 0;
			foreach (DataRow w in dokumenty.Rows)
			{
				dokument.Open("OBROT");
				dokument.Add("RODZAJ", 2);
				dokument.Add("ID_INWENTARYZACJA_NAGLOWEK", 0);
				dokument.Add("ID_INWENTARYZACJA_POZYCJA", 0);
				dokument.Add("ID_NAGLOWEK", w["ID_NAGLOWEK"]);
				dokument.Add("ID_DOKUMENT", w["ID_DOKUMENT"]);
				dokument.Add("ID_POZYCJA", w["ID_POZYCJA"]);
				dokument.Add("DATA", Galnevex.Library.Utils.ToDateTimeString(w["DATA_SPRZEDAZY"]));
				dokument.Add("DOKUMENT", w["NAZWA"].ToString() + " nr " + w["NUMER"].ToString());
				dokument.Add("KONTRAHENT", w["PLATNIK_NAZWA"]);
				dokument.Add("JM", w["JM_IDENTYFIKATOR"]);

				if (Utils.ToInt(w["PRZELICZANY"]) != 0)
				{
					// A positive document multiplier puts the quantity in the inflow column; zero
					// or negative puts it in the outflow column.
					if (Utils.ToInt(w["MNOZNIK"]) > 0)
					{
						if ((Utils.ToInt(w["MNOZNIK"]) * Utils.ToInt(w["MNOZNIK_POZ"]) == 1) && (Utils.ToDecimal(w["ILOSC"]) > 0)) dokument.Add2("PRZYCHOD", Utils.ToCurrencyString(Math.Abs(Utils.ToDecimal(w["ILOSC"])), iPrecyzja), false);
						else dokument.Add2("PRZYCHOD", Utils.ToCurrencyString(w["ILOSC"], iPrecyzja), false);
						dokument.Add("ROZCHOD", "-");
						// STAN is left empty here and filled by the balance loop after the grid
						// loads.
						dokument.Add("STAN", "");
					}
					else
					{
						dokument.Add("PRZYCHOD", "-");
						if ((Utils.ToInt(w["MNOZNIK"]) * Utils.ToInt(w["MNOZNIK_POZ"]) == 1) && (Utils.ToDecimal(w["ILOSC"]) > 0)) dokument.Add2("ROZCHOD", Utils.ToCurrencyString(Math.Abs(Utils.ToDecimal(w["ILOSC"])), iPrecyzja), false);
						else dokument.Add2("ROZCHOD", Utils.ToCurrencyString(w["ILOSC"], iPrecyzja), false);
						dokument.Add("STAN", "");
					}

					// Discount factor, e.g. RABAT 10 gives 0.9.
					decimal x = (100 - Utils.ToDecimal(w["RABAT"])) / 100;

					// Unit price in PLN after discount: CENA 50, RABAT 10, WALUTA_KURS 4 gives 50
					// × 0.9 × 4 = 180.
					dokument.Add2("CENA_NETTO", Utils.ToCurrencyString(Math.Abs(Utils.ToDecimal(w["CENA"]) * x) * Utils.ToDecimal(w["WALUTA_KURS"]), 2), false);
					dokument.Add2("CENA_BRUTTO", Utils.ToCurrencyString(Math.Abs(Utils.ToDecimal(w["CENA_BRUTTO"]) * x) * Utils.ToDecimal(w["WALUTA_KURS"]), 2), false);

					// Differential lines are left out of the averages; purchases need both header
					// and line multipliers positive.
					if ((!Utils.ToBool(w["ROZNICOWA"])) && (Utils.ToInt(w["MNOZNIK"]) > 0) && (Utils.ToInt(w["MNOZNIK_POZ"]) > 0))
					{
						przychod_razem += Utils.ToDecimal(w["ILOSC"]);
						netto_przychod += Utils.ToDecimal(w["WARTOSC_NETTO_PLN"]);
						brutto_przychod += Utils.ToDecimal(w["WARTOSC_BRUTTO_PLN"]);
					}

					// Sales are counted when the header multiplier alone is negative.
					if ((!Utils.ToBool(w["ROZNICOWA"])) && (Utils.ToInt(w["MNOZNIK"]) < 0))
					{
						rozchod_razem += Utils.ToDecimal(w["ILOSC"]);
						netto_rozchod += Utils.ToDecimal(w["WARTOSC_NETTO_PLN"]);
						brutto_rozchod += Utils.ToDecimal(w["WARTOSC_BRUTTO_PLN"]);
					}
				}
				else
				{
					dokument.Add("PRZYCHOD", "-");
					dokument.Add("ROZCHOD", "-");
					dokument.Add("STAN", "");
					dokument.Add("CENA_NETTO", "-");
					dokument.Add("CENA_BRUTTO", "-");
				}
				dokument.Close2("OBROT");
			}
			dokument.Close2("OBROTY");
			// base.OpenGrid parses the stream into DataTable, which the loop below edits in place.
			this.Stream = dokument.ToStream();
			base.OpenGrid();

			// Oblicza stan towaru...
			float stan = 0;
			// With the view sorted newest first, walking from the last index runs from the oldest
			// row to the newest.
			for (int j = this.DataTable.DefaultView.Count - 1; j >= 0; j--)
			{
				DataRowView dataRowView = this.DataTable.DefaultView[j];
				// Services and composite items keep no balance: services show "-", composite goods
				// keep stan at 0.
				if ((!Utils.ToBool(dane["USLUGA"])) && (!Utils.ToBool(dane["SKLADNIKI"])))
				{
					if (j == this.DataTable.DefaultView.Count - 1)
					{
						// The oldest row seeds the balance from its own STAN, which is the
						// opening-balance row whenever one was emitted.
						stan = Utils.ToFloat(dataRowView["STAN"]);
					}
					stan += Utils.ToFloat(dataRowView["PRZYCHOD"]);
					stan -= Utils.ToFloat(dataRowView["ROZCHOD"]);
					// An inventory row replaces the running balance with its counted quantity.
					if (Utils.ToInt(dataRowView["RODZAJ"]) == 3) stan = Utils.ToFloat(dataRowView["STAN"]);
				}
				dataRowView.BeginEdit();
				if (!Utils.ToBool(dane["USLUGA"]))
				{
					dataRowView["STAN"] = Utils.ToCurrencyString(stan, iPrecyzja);
				}
				else
				{
					dataRowView["STAN"] = "-";
				}
				dataRowView.EndEdit();
			}

			// Average purchase price is value over quantity, e.g. 300 net over 3 units gives 100;
			// with no quantity the averages are set to 0 rather than dividing.
			if (przychod_razem != 0)
			{
				base.GridSums[0].Value = netto_przychod / przychod_razem;
				base.GridSums[1].Value = brutto_przychod / przychod_razem;
			}
			else
			{
				base.GridSums[0].Value = 0m;
				base.GridSums[1].Value = 0m;
			}

			// Same for sales, using the outflow totals for sums 2 and 3.
			if (rozchod_razem != 0)
			{
				base.GridSums[2].Value = netto_rozchod / rozchod_razem;
				base.GridSums[3].Value = brutto_rozchod / rozchod_razem;
			}
			else
			{
				base.GridSums[2].Value = 0m;
				base.GridSums[3].Value = 0m;
			}
		}
	}
}
