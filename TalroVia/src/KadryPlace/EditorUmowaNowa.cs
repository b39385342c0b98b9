/*
 * Creates new employment contracts. Before the form opens, CreateChoice makes sure at least one
 * employee exists and offers a contract template; if no template is picked, the user chooses the
 * employment kind instead. SetDefault then fills the form, with the template row from CreateChoice
 * supplying the kind and the kind-specific fields. A nonzero domyslnyIdPracownik fixes the
 * employee for the new contract.
 */
using System;
using System.Data;
using Galnevex.Library;
using TalroVia.KadryPlace;
using TalroVia.Classes;

namespace TalroVia.KadryPlace
{
	public class EditorUmowaNowa : EditorUmowa
	{
		#region Zmienne
		/// <summary>
		/// The employee the contract is created for; 0 means the user picks one.
		/// </summary>
		long domyslnyIdPracownik;
		/// <summary>
		/// The template chosen in CreateChoice; it stays null when none is chosen.
		/// </summary>
		DataRow wzorUmowy;
		#endregion

		#region Konstruktor
		public EditorUmowaNowa() : this(0) { }

		public EditorUmowaNowa(long domyslnyIdPracownik)
		{
			this.domyslnyIdPracownik = domyslnyIdPracownik;
			ImageFileName = "umowy.png";

			// With an employee given in advance, no automatic action runs on ID_PRACOWNIK.
			AutoActionFieldName = (domyslnyIdPracownik > 0) ? "" : "ID_PRACOWNIK";
		}
		#endregion

		#region Dodawanie
		public override void CreateChoice()
		{
			base.CreateChoice();

			// If there are no employees at all, one has to be added first. A result of 0 or less
			// from the insert aborts the contract; otherwise the new employee becomes the default.
			if (domyslnyIdPracownik == 0 && DataFunctions.Count("PRACOWNIK", "") == 0)
			{
				Controller.Information("Nie utworzono jeszcze kartoteki żadnego pracownika. Najpierw trzeba dodać pracownika.");
				domyslnyIdPracownik = Controller.Insert(new EditorPracownik(true));

				if (domyslnyIdPracownik <= 0)
				{
					domyslnyIdPracownik = 0;
					Abort("");
					return;
				}

				AutoActionFieldName = "";
			}

			//Czy istnieją wzory umów
			if (DataFunctions.Count("WZOR_UMOWY", "") > 0)
			{
				//Otwieram listę z wzorami umów i czekam na wybór
				BrowserWzorceUmow bUmow = new BrowserWzorceUmow();

				if (Controller.BrowserOpen(bUmow, true))
				{
					// Cancelling the template list leaves wzorUmowy null, so the kind choice below
					// is offered instead.
					wzorUmowy = bUmow.Row;
				}
			}

			if (wzorUmowy == null)
			{
				SetChoice("Wybierz", "ID_ZATRUDNIENIE", "umowy.png", null);
				AddChoiceSection("Rodzaje zatrudnienia", new RodzajZatrudnienia());
			}
		}

		protected override void SetDefault()
		{
			// A template's kind is known before the defaults that follow from the kind (dates,
			// insurance title and contributions), as a chosen kind is.
			if (wzorUmowy != null)
				this["ID_ZATRUDNIENIE"].Value = wzorUmowy["ID_ZATRUDNIENIE"];
			base.SetDefault();

			if (domyslnyIdPracownik > 0)
			{
				this["ID_PRACOWNIK"].Value = domyslnyIdPracownik;
			}

			//Jeżeli wybrano wzór umowy
			if (wzorUmowy != null)
			{
				// The template's kind is set again after base.SetDefault and then used to pick
				// which fields to copy: location, pay and conditions for an employment contract;
				// pay and notice periods for a mandate contract; pay, payment term and penalty for
				// a contract for specific work.
				this["ID_ZATRUDNIENIE"].Value = wzorUmowy["ID_ZATRUDNIENIE"];
				this["RODZAJ"].Value = wzorUmowy["RODZAJ"];

				//Umowa o pracę
				if (Umowa.Praca(this["ID_ZATRUDNIENIE"].AsInt))
				{
					this["MIEJSCE"].Value = wzorUmowy["MIEJSCE"];
					this["RODZAJ_WYNAGRODZENIA"].Value = wzorUmowy["RODZAJ_WYNAGRODZENIA"];
					this["PLACA_PODSTAWOWA"].Value = wzorUmowy["PLACA_PODSTAWOWA"];
					this["DODATEK1"].Value = wzorUmowy["DODATEK1"];
					this["DODATEK2"].Value = wzorUmowy["DODATEK2"];
					this["DODATEK3"].Value = wzorUmowy["DODATEK3"];
					this["STAWKA_GODZINOWA"].Value = wzorUmowy["STAWKA_GODZINOWA"];
					this["INNE_WARUNKI"].Value = wzorUmowy["INNE_WARUNKI"];
					this["PRZYCZYNY"].Value = wzorUmowy["PRZYCZYNY"];
				}
				//Umowa zlecenia
				else if (Umowa.Zlecenia(this["ID_ZATRUDNIENIE"].AsInt))
				{
					this["PLACA_PODSTAWOWA"].Value = wzorUmowy["PLACA_PODSTAWOWA"];
					this["OKRES_WYPOWIEDZENIA"].Value = wzorUmowy["OKRES_WYPOWIEDZENIA"];
					this["TYGODNIE_WYPOWIEDZENIA"].Value = wzorUmowy["TYGODNIE_WYPOWIEDZENIA"];
				}
				//Umowa o dzieło
				else if (Umowa.Dzielo(this["ID_ZATRUDNIENIE"].AsInt))
				{
					this["PLACA_PODSTAWOWA"].Value = wzorUmowy["PLACA_PODSTAWOWA"];
					this["TERMIN_PLATNOSCI"].Value = wzorUmowy["TERMIN_PLATNOSCI"];
					this["KARA_UMOWNA"].Value = wzorUmowy["KARA_UMOWNA"];
				}
			}
		}
        #endregion
    }
}
