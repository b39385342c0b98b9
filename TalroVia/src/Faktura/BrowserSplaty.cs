using Galnevex.Library;
using System;
using System.Data;

namespace TalroVia.Faktura
{
	/// <summary>
	/// Payments of one document; the grid reads SPLATA rows and joins their NAGLOWEK record,
	/// filtered by the document id.
	/// </summary>
	public class BrowserSplaty : Browser
	{
		// przeglądarka wyświetla na ekranie wszystkie wpłaty i wypłaty
		
		private Browser dokumenty;
		private Editor dokument;

		// konstruktor przeglądarki

		public BrowserSplaty(Browser dokumenty, EditorDokumentRozlicz dokument)
		{
			// TableName names the joined alias, so deleting swaps it for SPLATA.
			TableName = "NAGLOWEK2";
			SortColumn = "DATA"; 
			SortDescending = true;
			Title = "Spłaty";
			ImageFileName = "rozliczenia.png";
			Editor = typeof(EditorSplata);

			// The payment number is exposed as SPLATA_NUMER so it does not collide with the
			// document number of the join.
			SetQuery("SELECT " + DataFunctions.Alias("NAGLOWEK") + ".*, " + DataFunctions.Alias("NAGLOWEK") + ".NUMER AS SPLATA_NUMER " +
                     "FROM (SPLATA " + DataFunctions.Alias("NAGLOWEK") + " LEFT OUTER JOIN NAGLOWEK " + DataFunctions.Alias("NAGLOWEK2") + " ON " +
                     DataFunctions.Alias("NAGLOWEK") + ".ID_NAGLOWEK = " + DataFunctions.Alias("NAGLOWEK2") + ".ID_NAGLOWEK)");

            AddColumn("Data", "DATA", GridColumnType.Date);
			AddColumn("Numer lub identyfikator", "SPLATA_NUMER", GridColumnType.String);
			AddColumn("Kwota [zł]", "KWOTA_PLN", GridColumnType.Currency);
			AddColumn("Kwota", "KWOTA", GridColumnType.Currency);

			// zapamiętaj przeglądarkę dokumentów i edytor rozliczenia dokumentu

			this.dokument = dokument;
			this.dokumenty = dokumenty;
			
			// aplikacja nie używa opcji wklej
			
			IsPaste = false;
		}
		
		// formularz do druków

		protected override void Create()
		{
			base.Create();

			// The transfer order print is offered only in the WinForms client.
			if (Utils.IsWinForms)
				AddPrint("Polecenie przelewu / wpłaty gotówkowej", typeof(WydrukPoleceniePrzelewuSplata), false, false);

			AddPrint("Dowód wpłaty / wypłaty", typeof(WydrukDokumentKasowySplata), false, false);
		}

		// przy otwieraniu przeglądarki zmień nazwę kolumny dotyczą identyfikatora dokumentu rozliczenia

		public override void OpenGrid()
		{
			// The alias cannot be sorted in SQL, so the sort uses the joined number column and the
			// alias is restored afterwards.
			bool Sorted = false;

			if (SortColumn == "SPLATA_NUMER")
			{
				SortColumn = DataFunctions.Alias("NAGLOWEK2") + ".NUMER";
				Sorted = true;
			}

			base.OpenGrid();

			if (Sorted)
				SortColumn = "SPLATA_NUMER";
		}
		
		// przy otwieraniu przeglądarki pokaż opis dokumentu, do którego należy rozliczenie

		public override void AfterOpen()
		{
			base.AfterOpen();

			// Reads the parent document again so captions, subtitle and totals follow its current
			// state.
			DataRow dokument = DataBase.TopSelect("N.*, D.NAZWA AS DOKUMENT_NAZWA", "NAGLOWEK N LEFT OUTER JOIN DOKUMENT D ON D.ID_DOKUMENT = N.ID_DOKUMENT",
				"N.ID_NAGLOWEK = " + FilterId, "", "");

			if (dokument != null)
			{
				// The currency symbol may be null, which leaves empty brackets in the caption.
				this["KWOTA"].Caption = "Kwota [" + dokument["WALUTA_SYMBOL"]?.ToString() + "]";

				// pokazuj w siatce kolumnę z kwotami wyrażonymi w walucie dokumentu (walutowe PLN nie są walutowe)

				this["KWOTA"].Visible = Dokument.Walutowy(dokument["ID_DOKUMENT"]) && !Galnevex.Library.Utils.ToBool(dokument["PLN_NA_WALUTOWYCH"]);
				// Exactly one of the two amount columns is shown at a time.
				this["KWOTA_PLN"].Visible = !this["KWOTA"].Visible;

				if (Dokument.Przychod(dokument["ID_DOKUMENT"]))
					SubTitle = dokument["DOKUMENT_NAZWA"]?.ToString() + " nr " + dokument["NUMER"]?.ToString() + " z dnia " +
												 Galnevex.Library.Utils.ToDateString(dokument["DATA_WYSTAWIENIA"]) + " od " + dokument["PLATNIK_NAZWA"]?.ToString();
				else
					SubTitle = dokument["DOKUMENT_NAZWA"]?.ToString() + " nr " + dokument["NUMER"]?.ToString() + " z dnia " +
												 Galnevex.Library.Utils.ToDateString(dokument["DATA_WYSTAWIENIA"]) + " dla " + dokument["PLATNIK_NAZWA"]?.ToString();
			}
			else
			{
				// Without a document only PLN amounts are shown.
				this["KWOTA_PLN"].Visible = true;
				this["KWOTA"].Visible = false;
			}

			// przekaż edytorowi dokumentu kwoty zapłacone i pozostałe do zapłaty
			
			if (this.dokument != null && dokument != null)
			{
				// Totals are handed to the owning editor as strings rounded to 2 places; the
				// embedded list built with a null browser still has an editor to receive them.
				this.dokument["KWOTA_ZAPLACONO_PLN"].Value = Galnevex.Library.Utils.ToCurrencyString(dokument["KWOTA_ZAPLACONO_PLN"], 2);
				this.dokument["KWOTA_POZOSTALO_PLN"].Value = Galnevex.Library.Utils.ToCurrencyString(dokument["KWOTA_POZOSTALO_PLN"], 2);
				this.dokument["KWOTA_ZAPLACONO"].Value = Galnevex.Library.Utils.ToCurrencyString(dokument["KWOTA_ZAPLACONO"], 2);
				this.dokument["KWOTA_POZOSTALO"].Value = Galnevex.Library.Utils.ToCurrencyString(dokument["KWOTA_POZOSTALO"], 2);
				// The settlement the payments made (Rozrachunki.PrzeliczSplaty) is kept when the
				// editor saves the document.
				this.dokument["ROZLICZONY"].Value = dokument["ROZLICZONY"];
				this.dokument["DATA_ROZLICZENIA"].Value = dokument["DATA_ROZLICZENIA"];
				this.dokument["DATA_REJESTR"].Value = dokument["DATA_REJESTR"];
			}
		}

		// przesłonięcie Delete - sprawdź czy spłatę można usunąć

		public override void Delete()
		{
			// nie można usunąć rozliczenia jeżeli dotyczy ono dokumentu rozliczonego z góry

			foreach (DataRow r in SelectedRows)
			{
				if (RodzajeRozrachunkow.Oplacony(DataBase.SimpleSelect("ID_ROZRACHUNKI_RODZAJ", "ROZRACHUNKI", "ID_ROZRACHUNKI = " + r["ID_ROZRACHUNKI"]?.ToString(), "", "")))
				{
					// Payments of documents settled in advance cannot be removed here.
					Controller.Warning("Nie można usunąć wpłaty ponieważ dotyczy dokumentu rozliczonego z góry.");
					return;
				}

				// nie można usunąć rozliczenia jeżeli dotyczy wpłaty początkowej

				if (Galnevex.Library.Utils.ToBool(r["WPLATA_POCZATKOWA"]))
				{
					Controller.Warning("Nie można usunąć rozliczenia ponieważ dotyczy wpłaty początkowej zdefiniowanej na dokumencie.");
					return;
				}
			}

			// usuwanie spłaty - zmień tymczasowo nazwę tabeli na SPLATA
			
			string tableName = TableName;

            // The base delete works on TableName, so it points at SPLATA only for this call and is
            // restored afterwards.
            TableName = "SPLATA";
            base.Delete();
            TableName = tableName;
		}

		// po usunięciu spłat przelicz rozliczenia dokumentów

		public override void AfterDelete()
		{
			// jeżeli rozliczenie to dotyczyło wpłaty początkowej na dokumencie to ustaw dane rozliczenia na dokumencie
			// na NULL ponieważ rozliczenie jest usuwane
			
			if (Galnevex.Library.Utils.ToBool(Row["WPLATA_POCZATKOWA"]))
			{
				// An initial payment also lives on the document header, so its amounts are cleared
				// there as well.
				DataBase.Command("UPDATE NAGLOWEK SET WPLATA = NULL, WPLATA_PLN = NULL WHERE ID_NAGLOWEK = " + Row["ID_NAGLOWEK"]?.ToString());
			}

			// przelicz rozliczenie na dokumencie i płatnościach
			
			Rozrachunki rozrachunki = new Rozrachunki();

            // Each removed payment also drops its settlement entry, and the document balance is
            // then recomputed.
            foreach (DataRow r in SelectedRows)
			{
				// usuń z tabeli rozrachunków rozliczenie

				DataBase.Delete("ROZRACHUNKI", "ID_ROZRACHUNKI = " + r["ID_ROZRACHUNKI"]?.ToString());
				
				// przelicz rozliczenie na dokumencie

	            rozrachunki.DodajRozliczenie(Galnevex.Library.Utils.ToLong(r["ID_NAGLOWEK"]));
            }

            // odśwież przeglądarkę rozliczeń

			if (dokumenty != null)
				dokumenty.Open();

			base.AfterDelete();
		}

		public Browser Dokumenty
		{
			get
			{
				return dokumenty;
			}
		}
	}

	// edytor rozliczenia dokumentu z listą spłat i podsumowaniem kwot

	public class EditorDokumentRozlicz : Editor
	{
		// konstruktor edytora

        public EditorDokumentRozlicz()
		{
			TableName = "NAGLOWEK";
			DescriptionColumnName = "NUMER";
			ImageFileName = "rozliczenia.png";
		}

		// definicja edycji

		public override void Create()
		{
			// lista spłat dokumentu
			
			AddSection("Spłaty", new BrowserSplaty(null, this), false);

			// wyświetl kwoty liczone w walutach

			AddSection("Podsumowanie");

			// Foreign-currency documents kept in PLN show PLN amounts; all others show amounts in
			// the document's currency.
			if (Dokument.Walutowy(this["ID_DOKUMENT"].AsLong) && this["PLN_NA_WALUTOWYCH"].AsBoolean)
			{
				AddDataField("Do zapłaty [zł]", "DO_ZAPLATY_PLN", EditorFieldType.Label, false);
				AddDataField("Zapłacono [zł]", "KWOTA_ZAPLACONO_PLN", EditorFieldType.Label, false);
				AddDataField("Pozostało [zł]", "KWOTA_POZOSTALO_PLN", EditorFieldType.Label, false);
			}
			else
			{
				AddDataField("Do zapłaty [" + this["WALUTA_SYMBOL"].AsString + "]", "DO_ZAPLATY", EditorFieldType.Label, false);
				AddDataField("Zapłacono [" + this["WALUTA_SYMBOL"].AsString + "]", "KWOTA_ZAPLACONO", EditorFieldType.Label, false);
				AddDataField("Pozostało [" + this["WALUTA_SYMBOL"].AsString + "]", "KWOTA_POZOSTALO", EditorFieldType.Label, false);
			}
		}
		
		// przesłonięcie Update - sprawdź czy dokument podlega rozliczeniu

		public override void Update(long identity)
		{
			// pobierz rekord dokumentu

			DataRow dokument;

			// With an owner view the fields come from its row, otherwise only type and paid flag
			// are read from the database.
			if (OwnerView != null)
			{
				// edycja dokumentu - dane czytaj z rekordu widoku nadrzędnego

				dokument = OwnerView.Row;
			}
			else
			{
				// wybór dokumentu - z bazy

				dokument = DataBase.TopSelect("ID_DOKUMENT, ZAPLACONO", "NAGLOWEK", "ID_NAGLOWEK = " + identity, "", "");
			}

			// nie można zaznaczać dokumentów korygujących

			if (Galnevex.Library.Utils.ToInt(dokument["ID_DOKUMENT"]) == Dokument.DokumentZakupNotaKorygujaca)
				Abort("Noty korygujące nie podlegają rozliczeniu.");

			// nie można zaznaczać proform

			else if (Dokument.Proforma(dokument["ID_DOKUMENT"]))
				Abort("Dokumenty proforma nie podlegają bezpośredniemu rozliczeniu. Utwórz najpierw fakturę do proformy poprzez użycie opcji \"Realizuj\".");
			
			// nie można zaznaczać zamówień

			else if (Dokument.Zamowienie(dokument["ID_DOKUMENT"]))
				Abort("Zamówienia nie podlegają bezpośredniemu rozliczeniu. Utwórz najpierw fakturę do zamówienia poprzez użycie opcji \"Realizuj\".");
			
			// nie można zaznaczać ofert

			else if (Dokument.Oferta(dokument["ID_DOKUMENT"]))
				Abort("Oferty nie podlegają rozliczeniu.");
			
			// nie można zaznaczać dokumentów magazynowych

			else if (Dokument.Magazyn(dokument["ID_DOKUMENT"]))
				Abort("Dokumenty magazynowe nie podlegają rozliczeniu.");
			
			// nie można zaznaczać dokumentów rozliczonych z góry

			else if (Utils.ToBool(dokument["ZAPLACONO"]))
				Abort("Rozliczyć można tylko dokument z odroczonym terminem płatności.");

			// zapisz dane edytora

			base.Update(identity);
		}
	}
}
