/*
 * Lists monthly or quarterly income tax advances for one tax year and one owner, and edits single
 * advances with their computed figures. The browser keeps the year and owner in fields loaded from
 * settings, filters the list and totals on them, and lets the user change them. The editor
 * recomputes each record through ZaliczkiPodatkuDochodowego whenever the period, owner or an
 * amount changes, and again on defaults and on save. A flag in the editor stops the fields written
 * by a recalculation from starting another one.
 */
using System;
using System.Data;
using Galnevex.Library;

namespace TalroVia.Ksiegowosc
{
	public class BrowserZaliczkiPIT : Browser
	{
		/// <summary>
		/// Current year filter, read from settings in Create and replaced by the year option;
		/// BeforeOpen builds the list condition from it.
		/// </summary>
		private int rok;
		/// <summary>
		/// Current owner id, loaded and changed the same way as the year.
		/// </summary>
		private long wlasciciel;
		/// <summary>
		/// Condition stored by BeforeOpen so that AfterOpen sums exactly the rows the list shows.
		/// </summary>
		private string biezacyWarunek;

		public BrowserZaliczkiPIT()
		{
			Title = "Zaliczki na podatek dochodowy";
			TableName = "PODATEK_DOCHODOWY";
			SortColumn = "OKRES_OD";
			SortDescending = true;
			ImageFileName = "ksiega.png";
			Editor = typeof (EditorZaliczkaPIT);
		}

		protected override void Create()
		{
			// With no stored value the current calendar year is used, and the owner comes from
			// DomyslnyWlasciciel.
			rok = Settings.ReadInt("PodatekDochodowy", "Rok", DateTime.Now.Year);
			wlasciciel = Settings.ReadLong("PodatekDochodowy", "Wlasciciel", ZaliczkiPodatkuDochodowego.DomyslnyWlasciciel());

			AddColumn("Rok", "ROK", GridColumnType.Integer);
			AddColumn("Miesiąc", "MIESIAC", new Months());
			AddColumn("Kwartał", "KWARTAL", new Quarters());
			AddColumn("Okres od", "OKRES_OD", GridColumnType.Date);
			AddColumn("Okres do", "OKRES_DO", GridColumnType.Date);
			AddColumn("Właściciel", "NAZWISKOIMIE", "WLASCICIEL", GridColumnType.Text);
			AddColumn("Przychód [zł]", "PRZYCHOD", GridColumnType.Currency);
			AddColumn("Koszty uzyskania przychodu [zł]", "KOSZTY", GridColumnType.Currency);
			AddColumn("Strata z lat ubiegłych [zł]", "STRATA", GridColumnType.Currency);
			AddColumn("Dochód [zł]", "DOCHOD", GridColumnType.Currency);
			AddColumn("Strata [zł]", "PODSTAWA_UJEMNA", GridColumnType.Currency);
			AddColumn("Ubezpieczenia społeczne [zł]", "SKLADKI_ZUS", GridColumnType.Currency);
			AddColumn("Składki społeczne odliczane od dochodu [zł]", "ODLICZENIE_ZUS", GridColumnType.Currency);
			AddColumn("Składki zdrowotne w kosztach [zł]", "ZDROWOTNE_KOSZTY", GridColumnType.Currency);
			AddColumn("Podstawa opodatkowania [zł]", "PODSTAWA_OPODATKOWANIA", GridColumnType.Currency);
			AddColumn("Ulga dla klasy średniej [zł]", "ULGA_DLA_KLASY_SREDNIEJ", GridColumnType.Currency);
			AddColumn("Odliczenie składki zdrowotnej [zł]", "ODLICZENIE_ZDROWOTNEJ", GridColumnType.Currency);
			AddColumn("Suma poprzednich zaliczek [zł]", "SUMA_ZALICZEK", GridColumnType.Currency);
			AddColumn("Suma odliczeń [zł]", "SUMA_ODLICZEN", GridColumnType.Currency);
			AddColumn("Kwota podatku [zł]", "KWOTA", GridColumnType.Currency);
			AddColumn("Zapłacono", "ZAPLACONY", GridColumnType.Boolean);
			AddColumn("Data opłacenia", "DATA_WPLATY", GridColumnType.Date);

			// The owner column, added with column NAZWISKOIMIE and table WLASCICIEL, is referred
			// to here as WLASCICIEL_NAZWISKOIMIE.
			SetDefaultVisible("ROK, MIESIAC, KWARTAL, WLASCICIEL_NAZWISKOIMIE, PRZYCHOD, KOSZTY, PODSTAWA_OPODATKOWANIA, KWOTA, ZAPLACONY, DATA_WPLATY");

			AddOption(WybierzRokClick, "Rok", "ksiega.png", "Zmień rok podatku dochodowego...", "Control,R", "Kliknij, aby zmienić rok podatku dochodowego...", false);
			// The owner option is offered only when more than one owner exists; BeforeOpen repeats
			// this test before showing the owner's name.
			if (ZaliczkiPodatkuDochodowego.IloscWlascicieli() > 1)
			{
				AddOption(WybierzWlascicielaClick, "Właściciel", "ksiega.png", "Zmień właściciela dla podatku dochodowego...", "Control,W", "Kliknij, aby zmienić właściciela...", false);
			}
			AddOptionSeparator();
			AddOption(DrukujPrzelewClick, "Przelew", "ksiega.png", "Drukuj polecenie przelewu podatku dochodowego...", "", "Kliknij, aby wydrukować polecenie przelewu...", false);
			AddOption(DrukujWyliczenieClick, "Wyliczenie", "ksiega.png", "Drukuj zestawienie składników podatku dochodowego...", "", "Kliknij, aby wydrukować zestawienie składników...", false);
		}

		public override void BeforeOpen()
		{
			// The filter must be set before base.BeforeOpen so the list opens already limited to
			// the chosen year and owner.
			biezacyWarunek = ZaliczkiPodatkuDochodowego.WarunekRoku(rok, wlasciciel);
			SetWhere(DataSetType.Visible, biezacyWarunek);
			SetInformation("Rok", rok.ToString(), "calendar.png");
			if (ZaliczkiPodatkuDochodowego.IloscWlascicieli() > 1)
			{
				SetInformation("Właściciel", ZaliczkiPodatkuDochodowego.NazwaWlasciciela(wlasciciel), "groupofusers.png");
			}
			base.BeforeOpen();
		}

		public override void AfterOpen()
		{
			base.AfterOpen();
			// Totals use the stored condition; if TopSelect returns no row, zero is shown for each
			// of the three sums.
			DataRow suma = DataBase.TopSelect("SUM(KWOTA) AS KWOTA, SUM(PRZYCHOD) AS PRZYCHOD, SUM(KOSZTY) AS KOSZTY", TableName, biezacyWarunek, "", "");
			SetInformation("Suma zaliczek", Utils.ToCurrencyString(suma == null ? 0 : suma["KWOTA"], 2) + " zł", "");
			SetInformation("Przychód", Utils.ToCurrencyString(suma == null ? 0 : suma["PRZYCHOD"], 2) + " zł", "");
			SetInformation("Koszty", Utils.ToCurrencyString(suma == null ? 0 : suma["KOSZTY"], 2) + " zł", "");
		}

		private void WybierzRokClick(object sender, EventArgs e)
		{
			object value;
			// Anything other than OK leaves the year and the list unchanged.
			if (Controller.Input("Podaj rok podatku dochodowego:", out value, rok) != Result.OK)
			{
				return;
			}
			int newRok = Utils.ToInt(value);
			// Accepts years 1900 to 2500 inclusive: 2024 passes, while 1899 only shows a warning
			// and changes neither the field nor the settings.
			if (newRok < 1900 || newRok > 2500)
			{
				Controller.Warning("Podano nieprawidłowy rok.");
				return;
			}
			rok = newRok;
			// Written to settings so that the next browser created starts at this year; Open then
			// reloads the list, which passes through BeforeOpen with the new year.
			Settings.WriteInt("PodatekDochodowy", "Rok", rok);
			Open();
		}

		private void WybierzWlascicielaClick(object sender, EventArgs e)
		{
			object value;
			if (Controller.Input("Podaj identyfikator właściciela:", out value, wlasciciel) != Result.OK)
			{
				return;
			}
			long noweId = Utils.ToLong(value);
			// Short-circuit: an id of zero or less is rejected without a query; otherwise the id
			// must match a row in WLASCICIEL.
			if (noweId <= 0 || DataBase.TopSelect("*", "WLASCICIEL", string.Format("ID_WLASCICIEL = {0}", noweId), "", "") == null)
			{
				Controller.Warning("Nie znaleziono właściciela o podanym identyfikatorze.");
				return;
			}
			wlasciciel = noweId;
			// Saved like the year, then the list is reopened for the new owner.
			Settings.WriteLong("PodatekDochodowy", "Wlasciciel", wlasciciel);
			Open();
		}

		private void DrukujPrzelewClick(object sender, EventArgs e)
		{
			Controller.Warning("Wydruk polecenia przelewu podatku dochodowego wymaga jeszcze przeniesienia modułu wydruku z Delphi.");
		}

		private void DrukujWyliczenieClick(object sender, EventArgs e)
		{
			Controller.Warning("Wydruk zestawienia składników podatku dochodowego wymaga jeszcze przeniesienia raportu z Delphi.");
		}
	}

	public class EditorZaliczkaPIT : Editor
	{
		/// <summary>
		/// True while Przelicz or ObliczPodatek writes fields, so ValueChanged ignores those writes
		/// instead of starting a nested recalculation.
		/// </summary>
		private bool przeliczanie;

		public EditorZaliczkaPIT()
		{
			TableName = "PODATEK_DOCHODOWY";
			ImageFileName = "ksiega.png";
		}

		public override void Create()
		{
			AddSection("Zaliczka PIT");
			AddDataField("Właściciel", "ID_WLASCICIEL", "ID_WLASCICIEL", "NAZWISKOIMIE", "WLASCICIEL", "", "NAZWISKOIMIE", true, typeof (BrowserWspolnicy), "ID_WLASCICIEL", false);
			AddDataField("Rok", "ROK", EditorFieldType.Integer, true, 0, "", null);
			AddDataField("Miesiąc", "MIESIAC", new Months(), true, null, false);
			AddDataField("Kwartał", "KWARTAL", new Quarters(), true, null, false);
			AddDataField("Okres od", "OKRES_OD", EditorFieldType.Date, false, 0, "", null);
			AddDataField("Okres do", "OKRES_DO", EditorFieldType.Date, false, 0, "", null);
			// Manual recalculation of the whole record, using the same path as a period or owner
			// change.
			AddButton("Przelicz", "ksiega.png", PrzeliczClick);

			AddSeparator("Obliczenie zaliczki");
			AddDataField("Przychód [zł]", "PRZYCHOD", EditorFieldType.Currency, false, 0, "", null);
			AddDataField("Koszty uzyskania przychodu [zł]", "KOSZTY", EditorFieldType.Currency, false, 0, "", null);
			AddDataField("Strata z lat ubiegłych [zł]", "STRATA", EditorFieldType.Currency, false, 0, "", null);
			AddDataField("Dochód [zł]", "DOCHOD", EditorFieldType.Currency, false, 0, "", null);
			AddDataField("Strata [zł]", "PODSTAWA_UJEMNA", EditorFieldType.Currency, false, 0, "", null);
			AddDataField("Ubezpieczenia społeczne [zł]", "SKLADKI_ZUS", EditorFieldType.Currency, false, 0, "", null);
			AddDataField("Składki społeczne odliczane od dochodu [zł]", "ODLICZENIE_ZUS", EditorFieldType.Currency, false, 0, "", null);
			AddDataField("Składki zdrowotne w kosztach [zł]", "ZDROWOTNE_KOSZTY", EditorFieldType.Currency, false, 0, "", null);
			AddDataField("Podstawa opodatkowania [zł]", "PODSTAWA_OPODATKOWANIA", EditorFieldType.Currency, false, 0, "", null);
			AddDataField("Ulga dla klasy średniej [zł]", "ULGA_DLA_KLASY_SREDNIEJ", EditorFieldType.Currency, false, 0, "", null);
			AddDataField("Odliczenie składki zdrowotnej [zł]", "ODLICZENIE_ZDROWOTNEJ", EditorFieldType.Currency, false, 0, "", null);
			AddDataField("Suma zapłaconych zaliczek [zł]", "SUMA_ZALICZEK", EditorFieldType.Currency, false, 0, "", null);
			AddDataField("Inne odliczenia [zł]", "INNE_ODLICZENIA", EditorFieldType.Currency, false, 0, "", null);
			AddDataField("Suma odliczeń [zł]", "SUMA_ODLICZEN", EditorFieldType.Currency, false, 0, "", null);
			AddDataField("Kwota podatku [zł]", "KWOTA", EditorFieldType.Currency, false, 0, "", null);

			AddSeparator("Status");
			AddDataField("Pokaż wyliczenie na wydruku", "POKAZ_WYLICZENIE", EditorFieldType.Boolean, false, 0, "", null);
			AddDataField("Zapłacono", "ZAPLACONY", EditorFieldType.Boolean, false, 0, "", null);
			AddDataField("Data opłacenia", "DATA_WPLATY", EditorFieldType.Date, false, 0, "", null);
		}

		/// <summary>
		/// Sets owner, payment status, printout flag and default period first, then recalculates,
		/// so a new record opens with figures already filled in.
		/// </summary>
		protected override void SetDefault()
		{
			this["ID_WLASCICIEL"].Value = ZaliczkiPodatkuDochodowego.DomyslnyWlasciciel();
			this["ZAPLACONY"].Value = false;
			this["POKAZ_WYLICZENIE"].Value = true;
			ZaliczkiPodatkuDochodowego.UstawDomyslnyOkres(this, RodzajZaliczkiPodatkowej.Ksiega);
			Przelicz();
		}

		protected override void SaveData()
		{
			// Recalculates before saving so the stored amounts match the current inputs, then
			// remembers year and owner so a new browser opens on them.
			Przelicz();
			Settings.WriteInt("PodatekDochodowy", "Rok", this["ROK"].AsInt);
			Settings.WriteLong("PodatekDochodowy", "Wlasciciel", this["ID_WLASCICIEL"].AsLong);
			base.SaveData();
		}

		protected override void ValueChanged(EditorField editorField)
		{
			// The base handler runs for every change, including those made during a recalculation;
			// only the recomputation below is skipped.
			base.ValueChanged(editorField);
			if (przeliczanie)
			{
				return;
			}
			// A change of period or owner runs the full WyliczKsiega through Przelicz; returning
			// here keeps the amount branch below from also running.
			if (editorField.ColumnName == "ROK" || editorField.ColumnName == "MIESIAC" || editorField.ColumnName == "KWARTAL" || editorField.ColumnName == "ID_WLASCICIEL")
			{
				Przelicz();
				return;
			}
			// A change to one of these amounts only recomputes the tax with ObliczPodatekKsiega;
			// other fields such as KWOTA, DOCHOD or ZAPLACONY trigger nothing.
			if (editorField.ColumnName == "PRZYCHOD" || editorField.ColumnName == "KOSZTY" || editorField.ColumnName == "STRATA" || editorField.ColumnName == "SKLADKI_ZUS" || editorField.ColumnName == "ODLICZENIE_ZUS" || editorField.ColumnName == "ZDROWOTNE_KOSZTY" || editorField.ColumnName == "ODLICZENIE_ZDROWOTNEJ" || editorField.ColumnName == "INNE_ODLICZENIA" || editorField.ColumnName == "SUMA_ZALICZEK")
			{
				ObliczPodatek();
			}
		}

		public override bool AbsoluteValidation(out string message)
		{
			message = "";
			// UstawOkres runs first so that both checks and the period text in the messages work
			// on the period it sets.
			ZaliczkiPodatkuDochodowego.UstawOkres(this);
			// A closed period is reported before a duplicate, so a record that is both closed and
			// duplicated gets only the closed message.
			if (!ZaliczkiPodatkuDochodowego.OkresPodatkuOtwarty(this))
			{
				message = "Okres podatku dochodowego " + ZaliczkiPodatkuDochodowego.OkresOpis(this) + " jest zamknięty.";
				return false;
			}
			if (ZaliczkiPodatkuDochodowego.DuplikatOkresu(this))
			{
				message = "Zaliczka podatku dochodowego dla okresu " + ZaliczkiPodatkuDochodowego.OkresOpis(this) + " już istnieje.";
				return false;
			}
			return true;
		}

		private void PrzeliczClick(object sender, EventArgs e)
		{
			Przelicz();
		}

		/// <summary>
		/// Full recalculation with field notifications locked and the guard flag raised.
		/// </summary>
		private void Przelicz()
		{
			try
			{
				przeliczanie = true;
				LockNotify();
				ZaliczkiPodatkuDochodowego.WyliczKsiega(this);
			}
			finally
			{
				UnlockNotify();
				przeliczanie = false;
			}
		}

		/// <summary>
		/// Same locking pattern as Przelicz, but it only sets the period and recomputes the tax
		/// from the amounts already in the fields.
		/// </summary>
		private void ObliczPodatek()
		{
			try
			{
				przeliczanie = true;
				LockNotify();
				ZaliczkiPodatkuDochodowego.UstawOkres(this);
				ZaliczkiPodatkuDochodowego.ObliczPodatekKsiega(this);
			}
			finally
			{
				UnlockNotify();
				przeliczanie = false;
			}
		}
	}
}
