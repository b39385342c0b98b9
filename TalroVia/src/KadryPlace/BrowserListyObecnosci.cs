/*
 * Defines the attendance-list browser for one month. It builds a SELECT that joins each OBECNOSC
 * row through its contract to the employee, employment form, department and position, and turns
 * every hours-and-minutes pair into a single minute total. It then registers grid columns, prints,
 * toolbar options and three preview grids. OpenGrid limits rows to contracts matching the chosen
 * Rok and Miesiac, and for name sorts it swaps in a qualified two-key sort only for the duration
 * of the base call. The option handlers act on the selected row's Id and reopen the browser when
 * its data may have changed.
 */
using System;
using System.IO;
using Galnevex.Library;

namespace TalroVia.KadryPlace
{
    public class BrowserListyObecnosci : BrowserWidokOkresow
    {
        protected override void Create()
        {
            TableName = "OBECNOSC";
            Title = "Listy obecności";
            ImageFileName = "obecnosci.png";
            Editor = typeof(EditorObecnosci);

            // The four joined lookup tables each contribute a column called NAZWA, so each one is
            // renamed here to the distinct alias that its grid column binds to.
            SQL.AppendLine("SELECT " + DataFunctions.Alias("OBECNOSC") + ".*, " +
                           DataFunctions.Alias("ZATRUDNIENIE") + ".NAZWA AS ZATRUDNIENIE_NAZWA, " +
                           DataFunctions.Alias("DZIAL") + ".NAZWA AS DZIAL_NAZWA, " +
                           DataFunctions.Alias("STANOWISKO") + ".NAZWA AS STANOWISKO_NAZWA,");

            // Employee fields come from PRACOWNIK, which is reached only through UMOWA, so a list
            // whose contract row is missing shows these fields as empty.
            SQL.AppendLine(DataFunctions.Alias("PRACOWNIK") + ".PESEL, " +
                           DataFunctions.Alias("PRACOWNIK") + ".NIP, " +
                           DataFunctions.Alias("PRACOWNIK") + ".NAZWISKO, " +
                           DataFunctions.Alias("PRACOWNIK") + ".IMIE, " +
                           DataFunctions.Alias("PRACOWNIK") + ".IMIE2,");

            // Each time category is stored as separate hours and minutes columns. Multiplying the
            // hours by 60 and adding the minutes gives one minute count for the Time grid columns,
            // e.g. 7 hours 30 minutes gives 7 * 60 + 30 = 450. The same pattern repeats for every
            // category below.
            SQL.AppendLine(DataFunctions.Alias("OBECNOSC") + ".ILOSC_FAKTYCZNA_G * 60 + " +
                           DataFunctions.Alias("OBECNOSC") + ".ILOSC_FAKTYCZNA_M AS ILOSC_FAKTYCZNA,");

            // The alias ends in _CZAS, and the normative-hours grid column binds to exactly that
            // name.
            SQL.AppendLine(DataFunctions.Alias("OBECNOSC") + ".ILOSC_NORMATYWNA_G * 60 + " +
                           DataFunctions.Alias("OBECNOSC") + ".ILOSC_NORMATYWNA_M AS ILOSC_NORMATYWNA_CZAS,");

            SQL.AppendLine(DataFunctions.Alias("OBECNOSC") + ".NADGODZINY50_G * 60 + " +
                           DataFunctions.Alias("OBECNOSC") + ".NADGODZINY50_M AS NADGODZINY50,");

            SQL.AppendLine(DataFunctions.Alias("OBECNOSC") + ".NADGODZINY100_G * 60 + " +
                           DataFunctions.Alias("OBECNOSC") + ".NADGODZINY100_M AS NADGODZINY100,");

            SQL.AppendLine(DataFunctions.Alias("OBECNOSC") + ".SWIETA_G * 60 + " +
                           DataFunctions.Alias("OBECNOSC") + ".SWIETA_M AS SWIETA,");

            SQL.AppendLine(DataFunctions.Alias("OBECNOSC") + ".DNI_WOLNE_G * 60 + " +
                           DataFunctions.Alias("OBECNOSC") + ".DNI_WOLNE_M AS DNI_WOLNE,");

            SQL.AppendLine(DataFunctions.Alias("OBECNOSC") + ".NOCKI_G * 60 + " +
                           DataFunctions.Alias("OBECNOSC") + ".NOCKI_M AS NOCKI,");

            SQL.AppendLine(DataFunctions.Alias("OBECNOSC") + ".DUZYR_G * 60 + " +
                           DataFunctions.Alias("OBECNOSC") + ".DUZYR_M AS DUZYR,");

            SQL.AppendLine(DataFunctions.Alias("OBECNOSC") + ".MLODOCIANY_G * 60 + " +
                           DataFunctions.Alias("OBECNOSC") + ".MLODOCIANY_M AS MLODOCIANY,");

            SQL.AppendLine(DataFunctions.Alias("OBECNOSC") + ".INNE_G * 60 + " +
                           DataFunctions.Alias("OBECNOSC") + ".INNE_M AS INNE,");

            SQL.AppendLine(DataFunctions.Alias("OBECNOSC") + ".PLATNA_OPIEKA_DZIECKO_G * 60 + " +
                           DataFunctions.Alias("OBECNOSC") + ".PLATNA_OPIEKA_DZIECKO_M AS PLATNA_OPIEKA_DZIECKO,");

            // The last select item has no trailing comma because the FROM clause follows directly.
            SQL.AppendLine(DataFunctions.Alias("OBECNOSC") + ".SILA_WYZSZA_G * 60 + " +
                           DataFunctions.Alias("OBECNOSC") + ".SILA_WYZSZA_M AS SILA_WYZSZA");

            // The five opening parentheses match the closing parenthesis at the end of each of the
            // five joins below, which nests every join inside the previous one. Adding or removing
            // a join means changing this count as well.
            SQL.AppendLine("FROM (((((OBECNOSC " + DataFunctions.Alias("OBECNOSC"));

            // Left outer joins keep every attendance row even when a contract or lookup row is
            // missing. The four later joins all key off UMOWA, so this join has to come first.
            SQL.AppendLine("LEFT OUTER JOIN UMOWA " + DataFunctions.Alias("UMOWA") +
                           " ON " + DataFunctions.Alias("UMOWA") + ".ID_UMOWA = " +
                           DataFunctions.Alias("OBECNOSC") + ".ID_UMOWA)");

            SQL.AppendLine("LEFT OUTER JOIN PRACOWNIK " + DataFunctions.Alias("PRACOWNIK") +
                           " ON " + DataFunctions.Alias("PRACOWNIK") + ".ID_PRACOWNIK = " +
                           DataFunctions.Alias("UMOWA") + ".ID_PRACOWNIK)");

            SQL.AppendLine("LEFT OUTER JOIN ZATRUDNIENIE " + DataFunctions.Alias("ZATRUDNIENIE") +
                           " ON " + DataFunctions.Alias("ZATRUDNIENIE") + ".ID_ZATRUDNIENIE = " +
                           DataFunctions.Alias("UMOWA") + ".ID_ZATRUDNIENIE)");

            SQL.AppendLine("LEFT OUTER JOIN DZIAL " + DataFunctions.Alias("DZIAL") +
                           " ON " + DataFunctions.Alias("DZIAL") + ".ID_DZIAL = " +
                           DataFunctions.Alias("UMOWA") + ".ID_DZIAL)");

            SQL.AppendLine("LEFT OUTER JOIN STANOWISKO " + DataFunctions.Alias("STANOWISKO") +
                           " ON " + DataFunctions.Alias("STANOWISKO") + ".ID_STANOWISKO = " +
                           DataFunctions.Alias("UMOWA") + ".ID_STANOWISKO)");

            // Field names here must match the aliases or OBECNOSC columns that the query produces.
            // The Time columns show the minute totals computed above.
            AddColumn("Forma zatrudnienia", "ZATRUDNIENIE_NAZWA");
            AddColumn("Dział lub jednostka organizacyjna", "DZIAL_NAZWA");
            AddColumn("Stanowisko służbowe", "STANOWISKO_NAZWA");
            AddColumn("PESEL", "PESEL");
            AddColumn("NIP", "NIP");
            AddColumn("Nazwisko", "NAZWISKO");
            AddColumn("Imię", "IMIE");
            AddColumn("Drugie imię", "IMIE2");
            AddColumn("Całkowita liczba godzin pracy", "ILOSC_FAKTYCZNA", GridColumnType.Time);
            AddColumn("Liczba przepracowanych dni", "OBECNY", GridColumnType.Number);
            AddColumn("Normatywna liczba dni", "NORMATYWNA_ILOSC_DNI", GridColumnType.Number);
            AddColumn("Normatywna liczba godzin pracy", "ILOSC_NORMATYWNA_CZAS", GridColumnType.Time);
            AddColumn("Nadgodziny 50%", "NADGODZINY50", GridColumnType.Time);
            AddColumn("Nadgodziny 100%", "NADGODZINY100", GridColumnType.Time);
            AddColumn("Święta", "SWIETA", GridColumnType.Time);
            AddColumn("Dni wolne", "DNI_WOLNE", GridColumnType.Time);
            AddColumn("Nocki", "NOCKI", GridColumnType.Time);
            AddColumn("Dyżur", "DUZYR", GridColumnType.Time);
            AddColumn("Prace wzbronione przez młodocianego", "MLODOCIANY", GridColumnType.Time);
            AddColumn("Inne", "INNE", GridColumnType.Time);
            AddColumn("Płatna opieka", "PLATNA_OPIEKA_DZIECKO", GridColumnType.Time);
            AddColumn("Siła wyższa", "SILA_WYZSZA", GridColumnType.Time);
            AddColumn("Przerwa", "PRZERWA", GridColumnType.Time);
            AddColumn("Urlop wypoczynkowy", "URLOP_WYPOCZYNKOWY", GridColumnType.Real);
            AddColumn("Urlop szkoleniowy", "URLOP_SZKOLENIOWY", GridColumnType.Real);
            AddColumn("Urlop na żądanie", "URLOP_NA_ZADANIE", GridColumnType.Real);
            AddColumn("Urlop macierzyński", "URLOP_MACIERZYNSKI", GridColumnType.Real);
            AddColumn("Urlop ojcowski", "URLOP_OJCOWSKI", GridColumnType.Real);
            AddColumn("Urlop wychowawczy", "URLOP_WYCHOWAWCZY", GridColumnType.Real);
            AddColumn("Urlop rodzicielski", "URLOP_RODZICIELSKI", GridColumnType.Real);
            AddColumn("Urlop rodzicielski 81,5%", "URLOP_RODZICIELSKI_815", GridColumnType.Real);
            AddColumn("Urlop bezpłatny", "URLOP_BEZPLATNY", GridColumnType.Real);
            AddColumn("Urlop opiekuńczy", "URLOP_OPIEKUNCZY", GridColumnType.Real);
            AddColumn("Urlop okolicznościowy", "URLOP_OKOLICZNOSCIOWY", GridColumnType.Real);
            AddColumn("Niepłatne zwolnienie od pracy", "ZWOLNIENIE", GridColumnType.Real);
            AddColumn("Chorobowe", "CHOROBOWE", GridColumnType.Real);
            AddColumn("Zasiłek rehabilitacyjny", "ZASILEK_REHABILITACYJNY", GridColumnType.Real);
            AddColumn("Opiekuńczy", "OPIEKA", GridColumnType.Real);
            AddColumn("Usprawiedliwione płatne", "USPRAWIEDLIWIONE", GridColumnType.Real);
            AddColumn("Usprawiedliwione bezpłatne", "NIEOBECNOSC_USPRAWIEDLIWIONA_BEZPLATNA", GridColumnType.Real);
            AddColumn("Nieusprawiedliwione", "NIEUSPRAWIEDLIWIONE", GridColumnType.Real);
            AddColumn("Delegacje krajowe", "DELEGACJA", GridColumnType.Real);
            AddColumn("Pakiet mobilności", "PAKIET_MOBILNOSCI", GridColumnType.Real);
            AddColumn("Pełnopłatna opieka nad dzieckiem", "PLATNA_OPIEKA_DZIECKO", GridColumnType.Real);
            AddColumn("Liczba dni niezdolności do pracy w dni robocze", "NIEZDOLNOSC_ROBOCZE", GridColumnType.Real);
            AddColumn("Honorowe krwiodawstwo", "HONOROWE_KRWIODASTWO", GridColumnType.Real);
            AddColumn("Przestój ekonomiczny", "PRZESTOJ", GridColumnType.Real);
            
            AddPrint("Pusta miesięczna lista obecności", typeof (WydrukListaObecnosci), false, false);
            AddPrintSeparator();
            AddPrint("Indywidualna miesięczna ewidencja czasu pracy", typeof (WydrukMiesiecznaIndywidualnaEwidencjaCzasuPracy), false, true);
            AddPrint("Indywidualna roczna ewidencja czasu pracy", typeof (WydrukRocznaIndywidualnaEwidencjaCzasuPracy), false, true);
            AddPrintSeparator();
            AddPrint("Zbiorcza miesięczna ewidencja czasu pracy", typeof (WydrukMiesiecznaZbiorczaEwidencjaCzasuPracy), false, false);
            AddPrint("Zbiorcza roczna ewidencja czasu pracy", typeof(WydrukRocznaZbiorczaEwidencjaCzasuPracy), false, false);
            AddPrintSeparator();
            AddPrint("Karta urlopowa", typeof(WydrukKartaUrlopowa), false, false);
            AddPrint("Wniosek urlopowy", typeof (WydrukWniosekUrlopowy), false, false);

            // Base setup runs at this point: after the query, columns and prints exist, and before
            // the options, previews and trees are added.
            base.Create();

            // The row-based options below return without doing anything when no row is selected.
            // The calculators do not look at the selected row.
            AddOption(WpiszNieobecnosciClick, "Wpisz nieobecności", "obecnosci.png", "Wpisz nieobecności dla zakresu dat...", "", "Kliknij, aby masowo wpisać nieobecności...", true);
            AddOptionSeparator();
            AddOption(ZmienIloscGodzinClick, "GODZINY", "czas.png", "Zmień normatywną ilość godzin...", "", "Kliknij, aby zmienić normatywną ilość godzin...", true);
            AddOption(UaktualnijHarmonogramClick, "HARMONOGRAM", "refresh.png", "Uaktualnij harmonogram czasu pracy...", "", "Kliknij, aby odtworzyć harmonogram z umowy...", true);
            // The two calculators are grouped under one option built from a separate Options list
            // rather than getting a button each.
            Options options = new Options();
            options.Add(KalkulatorPodrozyClick, "Kalkulator podróży");
            options.Add(KalkulatorDietyWirtualnejClick, "Kalkulator wirtualnej diety");
            AddOption(options, "KALKULATORY", "czas.png", "Kalkulatory delegacji i diet", "", "Kliknij, aby otworzyć kalkulator...", false);

            // These preview grids sit alongside the list. The two summary grids build their
            // queries from FilterId, treated as an OBECNOSC id.
            AddGridPreview(new BrowserEwidencjaCzasuPracy(null));
            AddGridPreview(new GridPodsumowanieGodzinPracy());
            AddGridPreview(new GridPodsumowanieNieobecnosci());

            // Sets the initial visible subset of the many registered columns, given as a
            // comma-separated list of field names.
            SetDefaultVisible("ZATRUDNIENIE_NAZWA, NAZWISKO, IMIE, OBECNY, ILOSC_FAKTYCZNA, CHOROBOWE, URLOP_WYPOCZYNKOWY");
            SetLeftTopTreeList("Rodzaje zatrudnienia", "NAZWA", "ZATRUDNIENIE", null, null, "umowy.png", null);

            // The right-hand trees depend on user preferences, so they are added last through a
            // separate method.
            DodajDrzewaDzialowIStanowisk();
        }

        /// <summary>
        /// Chooses the right-hand trees from two preference flags, both defaulting to false. With
        /// both on, departments go at the top and positions at the bottom. With only positions on,
        /// positions take the top slot. With only departments on, just the top tree appears, and
        /// with neither on, no right tree is added.
        /// </summary>
        private void DodajDrzewaDzialowIStanowisk()
        {
            if (Settings.ReadBool("Preferencje", "StosujDzialy", false))
            {
                SetRightTopTreeList("Działy", "NAZWA", "DZIAL", null, null, "dzialy.png", typeof(EditorDzial));

                if (Settings.ReadBool("Preferencje", "StosujStanowiskaSluzbowe", false))
                    SetRightBottomTreeList("Stanowiska", "NAZWA", "STANOWISKO", null, null, "stanowiska.png", typeof(EditorStanowisko));
            }
            else if (Settings.ReadBool("Preferencje", "StosujStanowiskaSluzbowe", false))
            {
                SetRightTopTreeList("Stanowiska", "NAZWA", "STANOWISKO", null, null, "stanowiska.png", typeof(EditorStanowisko));
            }
        }

        public override void OpenGrid()
        {
            // Restricts rows to contracts matching the selected Rok and Miesiac. The UMOWA alias
            // is passed so the condition refers to the joined contract table.
            SetWhere(11, Wynagrodzenia.WarunekUmowyWMiesiacu(Rok, Miesiac, DataFunctions.Alias("UMOWA")));

            // The original sort column and direction are saved so they can be put back after
            // base.OpenGrid.
            bool sortowaniePoNazwiskuINazwieZmienione = false;
            string osm = SortColumn;
            bool dsc = SortDescending;

            // At most one name can match, because once SortColumn is rewritten it no longer equals
            // either bare name.
            foreach (string s in new[] { "NAZWISKO", "IMIE" })
            {
                if (SortColumn == s)
                {
                    // The direction is written into the sort text itself. For example, sorting
                    // NAZWISKO descending becomes the PRACOWNIK alias's NAZWISKO DESC, IMIE DESC,
                    // so surname ties are broken by first name in the same direction.
                    if (SortDescending)
                    {
                        if (s == "NAZWISKO")
                            SortColumn = DataFunctions.Alias("PRACOWNIK") + ".NAZWISKO DESC, " + DataFunctions.Alias("PRACOWNIK") + ".IMIE DESC";
                        else if (s == "IMIE")
                            SortColumn = DataFunctions.Alias("PRACOWNIK") + ".IMIE DESC, " + DataFunctions.Alias("PRACOWNIK") + ".NAZWISKO DESC";
                        else
                            SortColumn = DataFunctions.Alias("PRACOWNIK") + "." + s + " DESC";
                    }
                    else
                    {
                        if (s == "NAZWISKO")
                            SortColumn = DataFunctions.Alias("PRACOWNIK") + ".NAZWISKO, " + DataFunctions.Alias("PRACOWNIK") + ".IMIE";
                        else if (s == "IMIE")
                            SortColumn = DataFunctions.Alias("PRACOWNIK") + ".IMIE, " + DataFunctions.Alias("PRACOWNIK") + ".NAZWISKO";
                        else
                            SortColumn = DataFunctions.Alias("PRACOWNIK") + "." + s;
                    }

                    // SortDescending is cleared because the direction is already embedded in
                    // SortColumn for each key.
                    SortDescending = false;
                    sortowaniePoNazwiskuINazwieZmienione = true;
                }
            }

            base.OpenGrid();

            // Restoring the saved values puts back the plain column name and the original
            // direction. The next OpenGrid therefore sees NAZWISKO or IMIE again and rewrites it
            // afresh.
            if (sortowaniePoNazwiskuINazwieZmienione)
            {
                SortColumn = osm;
                SortDescending = dsc;
            }
        }

        private void EmailClick(object sender, EventArgs e)
        {
            string email = Row["EMAIL"].ToString();
            if (Utils.IsEmails(email))
                System.Diagnostics.Process.Start("mailto:" + email);
        }

        /// <summary>
        /// Opens the mass-absence editor for the current Id and reloads only when Controller.Update
        /// returns true.
        /// </summary>
        private void WpiszNieobecnosciClick(object sender, EventArgs e)
        {
            if (Row == null)
                return;

            if (Controller.Update(new EditorWpiszNieobecnosci(), Id))
                Open();
        }

        /// <summary>
        /// Follows the same flow as the absence option but uses the hours editor.
        /// </summary>
        private void ZmienIloscGodzinClick(object sender, EventArgs e)
        {
            if (Row == null)
                return;

            if (Controller.Update(new EditorZmienIloscGodzin(), Id))
                Open();
        }

        /// <summary>
        /// Regenerates the list from the contract schedule behind two gates. The whole selected
        /// month must be open, and the user must confirm the overwrite. Only then does
        /// UaktualnijHarmonogram run and the browser reopen.
        /// </summary>
        private void UaktualnijHarmonogramClick(object sender, EventArgs e)
        {
            if (Row == null)
                return;

            // The period runs from day 1 to the last day given by DateTime.DaysInMonth, e.g. month
            // 2 of a leap year gives days 1 to 29. When the period is not open, the out message is
            // shown as a warning.
            if (!OperacjeObecnosci.OkresOtwarty(new DateTime(Rok, Miesiac, 1), new DateTime(Rok, Miesiac, DateTime.DaysInMonth(Rok, Miesiac)), out string wiadomosc))
            {
                Controller.Warning(wiadomosc);
                return;
            }

            if (!Controller.QuestionYesNo("Ta operacja bezpowrotnie odtworzy całą listę obecności z harmonogramu umowy. Wszystkie ręcznie wpisane godziny pracy, nieobecności, nadgodziny, dodatki i zwroty delegacji zostaną nadpisane. Przed kontynuowaniem zalecane jest wykonanie kopii bazy. Czy na pewno kontynuować?"))
                return;

            OperacjeObecnosci.UaktualnijHarmonogram(Id);
            Open();
        }

        /// <summary>
        /// The calculators open through Controller.Open rather than Update, so nothing is reloaded
        /// afterwards.
        /// </summary>
        private void KalkulatorPodrozyClick(object sender, EventArgs e)
        {
            Controller.Open(new EditorKalkulatorPodrozy(0));
        }

        private void KalkulatorDietyWirtualnejClick(object sender, EventArgs e)
        {
            Controller.Open(new EditorKalkulatorDietaWirtualna(0));
        }
    }
}
