/*
 * Lists employment contracts joined with their employee, employment kind, department and position,
 * and drives the actions around them. The glowny flag picks between the main window, which has
 * date, kind, department and position trees plus an active/finished filter, and a plain picker
 * sorted by contract date, which PowiazUmoweClick opens to choose a target contract. Before each
 * load, OpenGrid moves a NAZWISKO or IMIE sort onto the employee table, applies the status filter
 * through UstawWarunki in the main window, and then restores the sort. Delete and PowiazUmoweClick
 * change a contract together with its attendance and payout rows.
 */
using System;
using System.Diagnostics;
using Galnevex.Library;
using TalroVia.Classes;
using TalroVia.Classes.KadryPlace;
using TalroVia.KadryPlace;

namespace TalroVia.KadryPlace
{
    public class BrowserUmowy : Browser
	{
		#region Zmienne

		/// <summary>
		/// True for the main contracts window and false for the picker variant; it decides the
		/// default sort, the trees, the filter options, the visible columns and whether OpenGrid
		/// applies the status filter.
		/// </summary>
		private bool glowny;
		/// <summary>
		/// Filter toggles that are created only when glowny is true; in the picker variant they
		/// stay null, so every use of them must sit behind a glowny check.
		/// </summary>
		private Option pokazujAktywne;
		private Option pokazujZakonczone;

        #endregion

        #region Konstruktor
        
		/// <summary>
		/// The parameterless constructor builds the main window.
		/// </summary>
		public BrowserUmowy()
        {
            glowny = true;
            UtworzOkno();
        }

        /// <summary>
        /// Pass false to get the picker variant used by PowiazUmoweClick, which has no trees or
        /// filters and lists the newest contracts first.
        /// </summary>
        public BrowserUmowy(bool glowny)
        {
            this.glowny = glowny;
            UtworzOkno();
        }

        /// <summary>
        /// Sets the table, query, columns, trees and options; both constructors call it after
        /// glowny is set, because most branches depend on that flag.
        /// </summary>
        private void UtworzOkno()
        {
            TableName = "UMOWA";
            Title = "Umowy";
            ImageFileName = "umowy.png";

            // The picker has no date tree, so it sorts by contract date with the newest first,
            // leaving the main window on the base default sort.
            if (!glowny)
            {
                SortColumn = "DATA_UMOWY";
                SortDescending = true;
            }

            Editor = typeof(EditorUmowaNowa);

            // The employee, kind, department and position tables are joined with LEFT OUTER JOIN,
            // so a contract that lacks any of them still appears, with nulls in those columns. The
            // names of the kind, department and position come back as ZATRUDNIENIE_NAZWA,
            // DZIAL_NAZWA and STANOWISKO_NAZWA, which the columns below refer to.
            SQL.AppendLine("SELECT");
            SQL.AppendLine(DataFunctions.Alias("UMOWA") + ".*,");
            SQL.AppendLine(DataFunctions.Alias("PRACOWNIK") + ".PESEL, " + DataFunctions.Alias("PRACOWNIK") + ".NIP, " + DataFunctions.Alias("PRACOWNIK") + ".NAZWISKO, " + DataFunctions.Alias("PRACOWNIK") + ".IMIE, " + DataFunctions.Alias("PRACOWNIK") + ".IMIE2,");
            SQL.AppendLine(DataFunctions.Alias("ZATRUDNIENIE") + ".NAZWA AS ZATRUDNIENIE_NAZWA,");
            SQL.AppendLine(DataFunctions.Alias("DZIAL") + ".NAZWA AS DZIAL_NAZWA,");
            SQL.AppendLine(DataFunctions.Alias("STANOWISKO") + ".NAZWA AS STANOWISKO_NAZWA");
            // The FROM clause opens four parentheses, and each of the four joins closes one of
            // them; adding or removing a join means changing that count as well.
            SQL.AppendLine("FROM ((((UMOWA " + DataFunctions.Alias("UMOWA") + " LEFT OUTER JOIN PRACOWNIK " + DataFunctions.Alias("PRACOWNIK") + " ON " + DataFunctions.Alias("UMOWA") + ".ID_PRACOWNIK = " + DataFunctions.Alias("PRACOWNIK") + ".ID_PRACOWNIK)");
            SQL.AppendLine("LEFT OUTER JOIN ZATRUDNIENIE " + DataFunctions.Alias("ZATRUDNIENIE") + " ON " + DataFunctions.Alias("UMOWA") + ".ID_ZATRUDNIENIE = " + DataFunctions.Alias("ZATRUDNIENIE") + ".ID_ZATRUDNIENIE)");
            SQL.AppendLine("LEFT OUTER JOIN DZIAL " + DataFunctions.Alias("DZIAL") + " ON " + DataFunctions.Alias("UMOWA") + ".ID_DZIAL = " + DataFunctions.Alias("DZIAL") + ".ID_DZIAL)");
            SQL.AppendLine("LEFT OUTER JOIN STANOWISKO " + DataFunctions.Alias("STANOWISKO") + " ON " + DataFunctions.Alias("UMOWA") + ".ID_STANOWISKO = " + DataFunctions.Alias("STANOWISKO") + ".ID_STANOWISKO)");

            AddColumn("Forma zatrudnienia", "ZATRUDNIENIE_NAZWA", GridColumnType.Text);
            AddColumn("Dział lub jednostka organizacyjna", "DZIAL_NAZWA", GridColumnType.Text);
            AddColumn("Stanowisko służbowe", "STANOWISKO_NAZWA", GridColumnType.Text);

            AddColumn("PESEL", "PESEL", GridColumnType.Text);
            AddColumn("NIP", "NIP", GridColumnType.Text);            
            AddColumn("Nazwisko", "NAZWISKO", GridColumnType.Text);
            AddColumn("Imię", "IMIE", GridColumnType.Text);
            AddColumn("Drugie imię", "IMIE2", GridColumnType.Text);

            AddColumn("Data umowy", "DATA_UMOWY", GridColumnType.Date);
            AddColumn("Data zatrudnienia", "DATA_ZATRUDNIENIA", GridColumnType.Date);
            AddColumn("Data wygaśnięcia umowy", "DATA_WYGASNIECIA", GridColumnType.Date);

            AddColumn("Rodzaj umówionej pracy", "RODZAJ", GridColumnType.Text);
            AddColumn("Miejsce wykonywania pracy", "MIEJSCE", GridColumnType.Text);
            AddColumn("Etat", "ETATOZN", GridColumnType.Text);
            AddColumn("Inne warunki zatrudnienia", "INNE_WARUNKI", GridColumnType.Text);
            AddColumn("Inne postanowienia szczegółowe", "INNE_POSTANOWIENIA", GridColumnType.Text);

            AddColumn("Rodzaj wynagrodzenia", "RODZAJ_WYNAGRODZENIA", new RodzajWynagrodzenia());
            AddColumn("Płaca podstawowa [zł]", "PLACA_PODSTAWOWA", GridColumnType.Money);

            // The headers of the three allowance columns come from the user's preferences; an
            // unset preference leaves a header of just " [zł]".
            AddColumn(Settings.ReadString("Preferencje", "Dodatek1", "") + " [zł]", "DODATEK1", GridColumnType.Money);
            AddColumn(Settings.ReadString("Preferencje", "Dodatek2", "") + " [zł]", "DODATEK2", GridColumnType.Money);
            AddColumn(Settings.ReadString("Preferencje", "Dodatek3", "") + " [zł]", "DODATEK3", GridColumnType.Money);

            AddColumn("Wynagrodzenie brutto [zł]", "BRUTTO", GridColumnType.Money);
            AddColumn("Stawka godzinowa [zł]", "STAWKA_GODZINOWA", GridColumnType.Money);

            AddColumn("Pracownik zwolniony", "ZWOLNIONY", GridColumnType.YesNo);
            AddColumn("Data zwolnienia", "DATA_ZWOLNIENIA", GridColumnType.Date);
            AddColumn("Tryb zwolnienia", "ID_ZWOLNIENIE", new RodzajZwolnienia());
            AddColumn("Podstawa prawna zwolnienia", "PODSTAWA_ZWOLNIENIA", GridColumnType.Text);
            AddColumn("Kara umowna [zł]", "KARA_UMOWNA", GridColumnType.Text);
            AddColumn("Okres wypowiedzenia [miesiące]", "OKRES_WYPOWIEDZENIA", GridColumnType.Number);
            AddColumn("Okres wypowiedzenia [tygodnie]", "TYGODNIE_WYPOWIEDZENIA", GridColumnType.Number);

            AddColumn("Forma płatności wynagrodzenia", "ID_PLATNOSC", new FormaPlatnosciWynagrodzenia());

            AddColumn("Maksymalna tygodniowa liczba godzin pracy", "MAKSYMALNA_ILOSC_GODZIN", GridColumnType.Decimal3);
            AddColumn("Przyczyny uzasadniające zawarcie umowy", "PRZYCZYNY", GridColumnType.Text);
            AddColumn("Zajęcie komornicze [zł]", "ZAJECIE_KOMORNICZE", GridColumnType.Text);
            AddColumn("Stawka podatku [%]", "PROG_PODATKOWY", new RodzajPodatku());
            AddColumn("Podział kwoty zmniejszającej podatek", "KWOTA_ZMNIEJSZAJACA_PODATEK", new KwotaZmniejszajacaPodatek());
            AddColumn(Settings.ReadString("Preferencje", "Inne1", "") + " [zł]", "UBEZPIECZENIE", GridColumnType.Text);
            AddColumn(Settings.ReadString("Preferencje", "Inne2", "") + " [zł]", "INNE", GridColumnType.Text);
            AddColumn("Procent wynagrodzenia podlegający 50% kosztom", "PROCENT_TWORCA", GridColumnType.Text);            

            // Each contract row has a working-time schedule grid as its preview.
            AddGridPreview(new GridHarmonogramCzasuPracy(null), "");

            if (glowny)
            {
                SetLeftTopTreeDate("Daty zatrudnienia", "DATA_ZATRUDNIENIA", "UMOWA", null, null);
                SetLeftBottomTreeList("Rodzaje zatrudnienia", "NAZWA", "ZATRUDNIENIE", null, null, "umowy.png", null);

                // Which right-hand trees appear depends on the department and position
                // preferences.
                DodajDrzewaDzialowIStanowisk();
                
                Options opcje = new Options();
                pokazujAktywne = opcje.Add(AktywneClick, "Pokazuj aktywne umowy");
                // Both filter states are read back from the "Umowy" settings, where AktywneClick
                // and ZakonczoneClick store them.
                pokazujAktywne.Check = Settings.ReadBool("Umowy", "Aktywne", false);
                pokazujZakonczone = opcje.Add(ZakonczoneClick, "Pokazuj zakończone umowy");
                pokazujZakonczone.Check = Settings.ReadBool("Umowy", "Zakonczone", false);
                AddOption(opcje, "Filtry", "filter.png", "Wybierz status wyświetlanych umów");
                
                AddOptionSeparator();

                // The main window also shows the employee's surname and first name by default; the
                // picker omits them.
                SetDefaultVisible("ZATRUDNIENIE_NAZWA, DATA_ZATRUDNIENIA, DATA_WYGASNIECIA, NAZWISKO, IMIE, RODZAJ_WYNAGRODZENIA, ETATOZN, BRUTTO");
            }
            else
            {
                SetDefaultVisible("ZATRUDNIENIE_NAZWA, DATA_ZATRUDNIENIA, DATA_WYGASNIECIA, RODZAJ_WYNAGRODZENIA, ETATOZN, BRUTTO");
            }

            // The annex, Płatnik export, work-certificate, relinking and report options are added
            // in both variants.
            AddOption(typeof(EditorUmowaAneks), OptionActions.EditMessage, "Aneks", "aneks.png", "Aneksuj umowę...", "Control,N", "Kliknij, aby aneksować umowę...", true);           

            Options zus = new Options();
            zus.Add(PlatnikZUSZUAClick, "ZUS ZUA");
            zus.Add(PlatnikZUSZZAClick, "ZUS ZZA");
            AddOption(zus, "PŁATNIK", "zus.png", "Generuj plik wymiany dla Płatnika...", "", "Kliknij, aby wygenerować plik wymiany dla Płatnika...", false);

            AddOption(typeof(EditorSwiadectwoPracy), OptionActions.Edit, "", "swiadectwopracy.png", "Edytuj świadectwo pracy...", "Control,W", "Kliknij, aby edytować świadectwo pracy...", true);
            AddOptionSeparator();
            AddOption(PowiazUmoweClick, "POWIĄŻ", "umowy.png", "Powiąż umowę z innym pracownikiem...", "", "Kliknij, aby przenieść umowę wraz z wypłatami i obecnościami pod innego pracownika...", true);
            AddOption(ZestawieniaClick, "Zestawienia", "zestawienia.png", "Zestawienia dla pracownika...", "", "Kliknij, aby otworzyć zestawienia danych dla pracownika...", true);
        }

        /// <summary>
        /// With departments on, the departments tree goes top right and the positions tree, if
        /// enabled, goes bottom right. With departments off, the positions tree moves up into the
        /// top-right slot, so there is no empty top panel.
        /// </summary>
        private void DodajDrzewaDzialowIStanowisk()
        {
            if (Settings.ReadBool("Preferencje", "StosujDzialy", false))
            {
                SetRightTopTreeList("Działy", "NAZWA", "DZIAL", null, null, "dzialy.png", typeof(EditorDzial));
                if (Settings.ReadBool("Preferencje", "StosujStanowiskaSluzbowe", false)) SetRightBottomTreeList("Stanowiska", "NAZWA", "STANOWISKO", null, null, "stanowiska.png", typeof(EditorStanowisko));
            }
            else
            {
                if (Settings.ReadBool("Preferencje", "StosujStanowiskaSluzbowe", false)) SetRightTopTreeList("Stanowiska", "NAZWA", "STANOWISKO", null, null, "stanowiska.png", typeof(EditorStanowisko));
            }
        }

        /// <summary>
        /// Adds the print menu after base.Create has run, grouped by separators into contract,
        /// termination and certificate documents, then referral and earnings certificate, then
        /// information.
        /// </summary>
        protected override void Create()
        {
            base.Create();

            AddPrint("Umowa", typeof(WydrukUmowa));
            AddPrintSeparator();
            AddPrint("Wypowiedzenie umowy", typeof(WydrukWypowiedzenieUmowy));
            AddPrint("Świadectwo pracy", typeof(WydrukSwiadectwoPracy));
            AddPrint("Drukuj informację w sprawie przechowywania dokumentacji pracowniczej", typeof(WydrukInformacjaPrzechowywanie));
            AddPrintSeparator();
            AddPrint("Skierowanie na badania", typeof(WydrukSkierowanieBadania));
            AddPrint("Zaświadczenie o zarobkach", typeof(WydrukZaswiadczenieDochodyUmowa));
            AddPrintSeparator();
            AddPrint("Informacje", typeof(WydrukInformacje));
        }
		#endregion

		#region Usuwanie
		/// <summary>
		/// Deletes the selected contracts and their dependants inside one transaction, children
		/// first: the attendance days, found through the attendances that point at these contracts,
		/// then the attendances, the payouts and finally the contracts. Any failure rolls
		/// everything back and rethrows, so the list is reopened only after a successful commit.
		/// </summary>
		public override void Delete()
		{
			DataBase.BeginTransaction();
			try
			{
				DataBase.Command("DELETE FROM OBECNOSC_DZIEN WHERE ID_OBECNOSC IN (SELECT ID_OBECNOSC FROM OBECNOSC WHERE ID_UMOWA IN (" + SelectedRowsIds + "))");
				DataBase.Command("DELETE FROM OBECNOSC WHERE ID_UMOWA IN (" + SelectedRowsIds + ")");
				DataBase.Command("DELETE FROM WYPLATA WHERE ID_UMOWA IN (" + SelectedRowsIds + ")");
				DataBase.Command("DELETE FROM UMOWA WHERE ID_UMOWA IN (" + SelectedRowsIds + ")");
				DataBase.Commit();
			}
			catch
			{
				DataBase.Rollback();
				throw;
			}
			Open();
		}
        #endregion

        #region Eventy

        /// <summary>
        /// Asks for an output file and exports the current contract (Id) through
        /// KEDU.ZgloszenieDoUbezpieczen with false as the last argument. A cancelled or empty file
        /// name does nothing.
        /// </summary>
        private void PlatnikZUSZUAClick(object sender, EventArgs e)
		{
			string nazwa = Controller.SaveFileBox("Podaj nazwę pliku wymiany dla Płatnika", "KEDU (*.xml)|*.xml|Wszystkie pliki (*.*)|*.*", "xml", "ZUS_ZUA.xml");

			if (!String.IsNullOrEmpty(nazwa))
			{
				KEDU kedu = new KEDU();
				kedu.ZgloszenieDoUbezpieczen(nazwa, Id, false);
				Controller.Information("Plik został utworzony.");
			}
		}

		/// <summary>
		/// The same as PlatnikZUSZUAClick, except that it passes true as the last argument and
		/// suggests a different default file name.
		/// </summary>
		private void PlatnikZUSZZAClick(object sender, EventArgs e)
		{
			string nazwa = Controller.SaveFileBox("Podaj nazwę pliku wymiany dla Płatnika", "KEDU (*.xml)|*.xml|Wszystkie pliki (*.*)|*.*", "xml", "ZUS_ZZA.xml");

			if (!String.IsNullOrEmpty(nazwa))
			{
				KEDU kedu = new KEDU();
				kedu.ZgloszenieDoUbezpieczen(nazwa, Id, true);
				Controller.Information("Plik został utworzony.");
			}
		}

		/// <summary>
		/// Opens the employee reports for the employee of the current row; it does nothing when no
		/// row is selected.
		/// </summary>
		private void ZestawieniaClick(object sender, EventArgs e)
		{
			if (Row == null) return;

			Controller.Reports(new ReportsKadryPlacePracownik(Utils.ToLong(Row["ID_PRACOWNIK"])));
		}

		/// <summary>
		/// Moves the current contract to the employee of another contract chosen by the user. A
		/// picker that excludes the current contract (Id) opens in a modal window, and cancelling
		/// it stops here. The employee id of the chosen row becomes the new owner. The contract,
		/// its payouts and its attendances are then repointed, the employment data of both the old
		/// and the new employee is refreshed, and the list is reopened.
		/// </summary>
		private void PowiazUmoweClick(object sender, EventArgs e)
		{
			if (Row == null) return;

			Controller.Information("Wybierz z listy umowę, pod którą ma zostać podpięta wskazana umowa.");

			BrowserUmowy bUmowy = new BrowserUmowy(false);
			bUmowy.SetWhere(20, String.Format("{0}.ID_UMOWA <> {1}", DataFunctions.Alias("UMOWA"), Id));
			if (!Controller.BrowserOpen(bUmowy, true)) return;

			long idPracownikStary = Utils.ToLong(Row["ID_PRACOWNIK"]);
			long idPracownikNowy = Utils.ToLong(bUmowy.Row["ID_PRACOWNIK"]);

			// An id of 0 means the chosen contract has no employee, so there is nobody to move it
			// to.
			if (idPracownikNowy == 0)
			{
				Controller.Warning("Wybrana umowa nie ma przypisanego pracownika.");
				return;
			}

			// Names are built as "NAZWISKO IMIE" and trimmed, so a missing first name leaves no
			// trailing space in the confirmation question.
			string sNazwaStary = String.Format("{0} {1}", Row["NAZWISKO"], Row["IMIE"]).Trim();
			string sNazwaNowy = String.Format("{0} {1}", bUmowy.Row["NAZWISKO"], bUmowy.Row["IMIE"]).Trim();
			if (!Controller.QuestionYesNo("Czy na pewno powiązać umowę pracownika " + sNazwaStary + " z umową pracownika " + sNazwaNowy + "?")) return;

			DataBase.Command(String.Format("UPDATE UMOWA SET ID_PRACOWNIK = {0} WHERE ID_UMOWA = {1}", idPracownikNowy, Id));
			DataBase.Command(String.Format("UPDATE WYPLATA SET ID_PRACOWNIK = {0} WHERE ID_UMOWA = {1}", idPracownikNowy, Id));
			DataBase.Command(String.Format("UPDATE OBECNOSC SET ID_PRACOWNIK = {0} WHERE ID_UMOWA = {1}", idPracownikNowy, Id));

			// Both employees are refreshed, because the old one has lost this contract and the new
			// one has gained it.
			PracownikZatrudnienie.Uaktualnij(idPracownikStary);
			PracownikZatrudnienie.Uaktualnij(idPracownikNowy);

			Open();
		}
		#endregion

		#region Metody
		/// <summary>
		/// Writes the status condition into where-slot 10. Only the active option checked gives
		/// "not dismissed, expiry empty or today or later, hired on or before today"; only the
		/// finished option checked gives "dismissed, or not dismissed with an expiry before today".
		/// Both checked or both unchecked clears the slot. A contract that is not dismissed, starts
		/// after today and has no expiry before today matches neither condition, so it shows only
		/// when the slot is cleared.
		/// </summary>
		private void UstawWarunki()
		{
			//Jeżeli nie wybrano żadnych filtrów to, tak jakby whybrane zostały wszystkie,
			//co daje na koniec taki sam efekt
			bool zadenFiltr = !pokazujAktywne.Check && !pokazujZakonczone.Check;
			bool filtrAktywne = pokazujAktywne.Check || zadenFiltr;
			bool filtrZakonczone = pokazujZakonczone.Check || zadenFiltr;

			string u = DataFunctions.Alias("UMOWA");

			//Jeżeli wybrano wyświetlanie umów aktywnych i zakończonych,
			//to nie musimy stosować filtra
			if (filtrAktywne && filtrZakonczone)
			{
				SetWhere(10, "");
				return;
			}

			//Umowy aktywne
			if (filtrAktywne)
				SetWhere(10, "(" + u + ".ZWOLNIONY = FALSE OR " + u + ".ZWOLNIONY IS NULL) " +
					"AND (" + u + ".DATA_WYGASNIECIA IS NULL OR " + u + ".DATA_WYGASNIECIA >= DATE()) " +
					"AND " + u + ".DATA_ZATRUDNIENIA <= DATE()");
			else //Umowy zakończone
				SetWhere(10, u + ".ZWOLNIONY = TRUE OR ((" + u + ".ZWOLNIONY = FALSE OR " + u + ".ZWOLNIONY IS NULL) " +
					"AND " + u + ".DATA_WYGASNIECIA IS NOT NULL AND " + u + ".DATA_WYGASNIECIA < DATE())");
		}
		#endregion

		#region Wyświetlanie tabeli
		/// <summary>
		/// Runs before each grid load. A sort on NAZWISKO or IMIE is turned into a sort on the
		/// employee table's qualified columns, with the other name as a tiebreaker and the
		/// direction written into the text. For example, NAZWISKO descending becomes
		/// "&lt;alias&gt;.NAZWISKO DESC, &lt;alias&gt;.IMIE DESC" with SortDescending set to false.
		/// </summary>
		public override void OpenGrid()
		{
			bool zmiana = false;
			string zmianaColumn = SortColumn;
			bool zmianaDescending = SortDescending;

			//Jeżeli sortowanie po NAZWISKO/IMIE to sortowanie musi odbyć się na tabeli PRACOWNIK
			foreach (string sNaglowek in new string[] { "NAZWISKO", "IMIE" })
			{
				if (SortColumn == sNaglowek)
				{
					if (SortDescending)
					{
						if (sNaglowek == "NAZWISKO")
						{
							SortColumn = DataFunctions.Alias("PRACOWNIK") + ".NAZWISKO DESC, " + DataFunctions.Alias("PRACOWNIK") + ".IMIE DESC";
						}
						else if (sNaglowek == "IMIE")
						{
							SortColumn = DataFunctions.Alias("PRACOWNIK") + ".IMIE DESC, " + DataFunctions.Alias("PRACOWNIK") + ".NAZWISKO DESC";
						}
						else
						{
							SortColumn = sNaglowek + " DESC";
						}
					}
					else
					{
						if (sNaglowek == "NAZWISKO")
						{
							SortColumn = DataFunctions.Alias("PRACOWNIK") + ".NAZWISKO, " + DataFunctions.Alias("PRACOWNIK") + ".IMIE";
						}
						else if (sNaglowek == "IMIE")
						{
							SortColumn = DataFunctions.Alias("PRACOWNIK") + ".IMIE, " + DataFunctions.Alias("PRACOWNIK") + ".NAZWISKO";
						}
						else
						{
							SortColumn = sNaglowek;
						}
					}
					// The direction is already part of SortColumn, so SortDescending is cleared
					// for the load.
					SortDescending = false;
					zmiana = true;
				}
			}

			// Only the main window has the filter options that UstawWarunki reads.
			if (glowny)
			{
				UstawWarunki();
			}

			base.OpenGrid();

			//Przywracam zmiany
			if (zmiana)
			{
				// The user's original column and direction are put back, so the rewritten sort
				// text never stays visible as the sort setting.
				SortColumn = zmianaColumn;
				SortDescending = zmianaDescending;
			}
		}

		/// <summary>
		/// Toggles the option, saves it so the next window opens with the same filter, and reopens
		/// the list so that UstawWarunki applies it.
		/// </summary>
		private void AktywneClick(object sender, EventArgs e)
		{
			pokazujAktywne.Check = !pokazujAktywne.Check;
			Settings.WriteBool("Umowy", "Aktywne", pokazujAktywne.Check);
			Open();
		}

		private void ZakonczoneClick(object sender, EventArgs e)
		{
			pokazujZakonczone.Check = !pokazujZakonczone.Check;
			Settings.WriteBool("Umowy", "Zakonczone", pokazujZakonczone.Check);
			Open();
		}

		private void EmailClick(object sender, EventArgs e)
		{
			string emailTo = Row["EMAIL"].ToString();

			//Na wszelki na wszelki wypadek, żeby nie wywalało programu
			if (Utils.IsEmails(emailTo)) Process.Start("mailto:" + emailTo);
		}
		#endregion
	}
}
