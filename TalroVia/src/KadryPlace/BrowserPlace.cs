/*
 * Shows a period browser over payroll rows (WYPLATA) joined through the contract to employee,
 * employment form, position and department, with about sixty amount, date and flag columns, prints
 * and toolbar options. Create builds the SQL, columns and prints, calls base.Create, and then adds
 * options, trees and the sum. OpenGrid limits rows to contracts valid in the inherited Rok and
 * Miesiac, rewrites some sorts into qualified expressions for the base load and then restores
 * them, and refreshes the payout total and the ledger status. The option handlers use the same Rok
 * and Miesiac to recalculate the selected entry, export bank transfer and PPK files, open a ZUS
 * declaration, or post and unpost the month.
 */
using Galnevex.Library;
using TalroVia.Rachunek;
using System;
using System.Diagnostics;

namespace TalroVia.KadryPlace
{
    /// <summary>
    /// Browser of monthly payroll entries, filtered to contracts active in the chosen year and
    /// month, with exports and ledger posting for that period.
    /// </summary>
    public class BrowserPlace : BrowserWidokOkresow
    {
        /// <summary>
        /// Holds the toolbar entry whose caption PokazStatusKsiegowania switches between posting
        /// and unposting; no other option's reference is kept.
        /// </summary>
        private Option optionKsiegowanie;

        /// <summary>
        /// Work before base.Create is limited to table, SQL, columns and prints; options, default
        /// visibility, trees, the sum and IsDelete come after it.
        /// </summary>
        protected override void Create()
        {
            // Names the same table that the FROM clause starts from.
            TableName = "WYPLATA";

            Title = "Listy płac";
            ImageFileName = "wyplaty.png";

            // The same editor type is created directly by PrzeliczWyplateClick to recalculate one
            // entry.
            Editor = typeof(EditorPlaca);

            // Every table is referenced through DataFunctions.Alias, so sort expressions built in
            // OpenGrid must use the same aliases.
            SQL.AppendLine("SELECT " + DataFunctions.Alias("WYPLATA") + ".*, " + DataFunctions.Alias("ZATRUDNIENIE") + ".NAZWA AS ZATRUDNIENIE_NAZWA, " + DataFunctions.Alias("STANOWISKO") + ".NAZWA AS STANOWISKO_NAZWA, " + DataFunctions.Alias("DZIAL") + ".NAZWA AS DZIAL_NAZWA,");
            // This line ends the column list, so it has no trailing comma before FROM. Employee
            // columns reach the row only through UMOWA, so a payroll row without a matching
            // contract shows empty employee fields under the LEFT OUTER JOINs.
            SQL.AppendLine(DataFunctions.Alias("PRACOWNIK") + ".PESEL, " + DataFunctions.Alias("PRACOWNIK") + ".NIP, " + DataFunctions.Alias("PRACOWNIK") + ".NAZWISKO, " + DataFunctions.Alias("PRACOWNIK") + ".IMIE, " + DataFunctions.Alias("PRACOWNIK") + ".IMIE2");

            // The five opening brackets match the closing bracket at the end of each join below,
            // nesting the joins one by one.
            SQL.AppendLine("FROM (((((WYPLATA " + DataFunctions.Alias("WYPLATA"));
            // UMOWA must be joined first because the four later joins all use its keys; its alias
            // is also what OpenGrid passes to the monthly contract condition.
            SQL.AppendLine("LEFT OUTER JOIN UMOWA " + DataFunctions.Alias("UMOWA") + " ON " + DataFunctions.Alias("UMOWA") + ".ID_UMOWA = " + DataFunctions.Alias("WYPLATA") + ".ID_UMOWA)");
            SQL.AppendLine("LEFT OUTER JOIN PRACOWNIK " + DataFunctions.Alias("PRACOWNIK") + " ON " + DataFunctions.Alias("PRACOWNIK") + ".ID_PRACOWNIK = " + DataFunctions.Alias("UMOWA") + ".ID_PRACOWNIK)");
            SQL.AppendLine("LEFT OUTER JOIN ZATRUDNIENIE " + DataFunctions.Alias("ZATRUDNIENIE") + " ON " + DataFunctions.Alias("ZATRUDNIENIE") + ".ID_ZATRUDNIENIE = " + DataFunctions.Alias("UMOWA") + ".ID_ZATRUDNIENIE)");
            SQL.AppendLine("LEFT OUTER JOIN STANOWISKO " + DataFunctions.Alias("STANOWISKO") + " ON " + DataFunctions.Alias("STANOWISKO") + ".ID_STANOWISKO = " + DataFunctions.Alias("UMOWA") + ".ID_STANOWISKO)");
            SQL.AppendLine("LEFT OUTER JOIN DZIAL " + DataFunctions.Alias("DZIAL") + " ON " + DataFunctions.Alias("DZIAL") + ".ID_DZIAL = " + DataFunctions.Alias("UMOWA") + ".ID_DZIAL)");

            // Field names here must match the AS names in the SELECT, such as DZIAL_NAZWA;
            // renaming an alias there means renaming it here too.
            AddColumn("Dział lub jednostka organizacyjna", "DZIAL_NAZWA", GridColumnType.Text);
            AddColumn("Stanowisko służbowe", "STANOWISKO_NAZWA", GridColumnType.Text);
            AddColumn("Forma zatrudnienia", "ZATRUDNIENIE_NAZWA", GridColumnType.Text);
            AddColumn("PESEL", "PESEL", GridColumnType.Text);
            AddColumn("NIP", "NIP", GridColumnType.Text);
            AddColumn("Nazwisko", "NAZWISKO", GridColumnType.Text);
            AddColumn("Imię", "IMIE", GridColumnType.Text);
            AddColumn("Drugie imię", "IMIE2", GridColumnType.Text);

            // Sorting on this column, and on PLACA_PODSTAWOWA, is rewritten by OpenGrid into a
            // WYPLATA-qualified column.
            AddColumn("Brutto [zł]", "BRUTTO", GridColumnType.Decimal);
            AddColumn("Płaca podstawowa [zł]", "PLACA_PODSTAWOWA", GridColumnType.Decimal);
            // Allowance column captions come from user preferences; an unset preference leaves
            // only the unit as the caption.
            AddColumn(Settings.ReadString("Preferencje", "Dodatek1", "") + " [zł]", "DODATEK1", GridColumnType.Decimal);
            AddColumn(Settings.ReadString("Preferencje", "Dodatek2", "") + " [zł]", "DODATEK2", GridColumnType.Decimal);
            AddColumn(Settings.ReadString("Preferencje", "Dodatek3", "") + " [zł]", "DODATEK3", GridColumnType.Decimal);
            AddColumn("Wynagrodzenie za nadgodziny [zł]", "NADGODZINY", GridColumnType.Decimal);
            AddColumn("Wynagrodzenie za okres niezdolności do pracy [zł]", "WYNAGRODZENIE_ZA_CZAS_NIEZDOLNOSCI", GridColumnType.Decimal);
            AddColumn("Wynagrodzenie za przepracowaną część miesiąca [zł]", "WYNAGRODZENIE_ZA_PRZEPRACOWANY_OKRES", GridColumnType.Decimal);
            AddColumn("Zasiłek [zł]", "ZASILEK", GridColumnType.Decimal);
            AddColumn(Settings.ReadString("Preferencje", "SwiadczeniaPodlegajaceZUS", "") + " [zl]", "SWIADCZENIE_PODLEGAJACE_ZUS", GridColumnType.Decimal);
            AddColumn(Settings.ReadString("Preferencje", "SwiadczeniaPodlegajacePDOF", "") + " [zł]", "SWIADCZENIE_PODLEGAJACE_PDOF", GridColumnType.Decimal);
            AddColumn("Ekwiwalent urlopowy [zł]", "EKWIWALENT_URLOPOWY", GridColumnType.Decimal);
            AddColumn("Podstawa naliczania ubezpieczeń społecznych [zł]", "PODSTAWA_NALICZANIA_SPOLECZNEGO", GridColumnType.Decimal);
            AddColumn("Składka ubezpieczenia emerytalnego [zł]", "SKLADKA_UBEZPIECZENIA_EMERYTALNEGO", GridColumnType.Decimal);
            AddColumn("Składka ubezpieczenia rentowego [zł]", "SKLADKA_UBEZPIECZENIA_RENTOWEGO", GridColumnType.Decimal);
            AddColumn("Składka ubezpieczenia chorobowego [zł]", "SKLADKA_UBEZPIECZENIA_CHOROBOWEGO", GridColumnType.Decimal);
            AddColumn("Suma składek na ubezpieczenia społeczne [zł]", "SUMA_UBEZPIECZEN_SPOLECZNYCH", GridColumnType.Decimal);
            AddColumn("Podstawa naliczania ubezpieczenia zdrowotnego [zł]", "PODSTAWA_NALICZANIA_ZDROWOTNEGO", GridColumnType.Decimal);
            AddColumn("Koszty uzyskania przychodu [zł]", "KOSZT_UZYSKANIA", GridColumnType.Decimal);
            AddColumn("Podstawa opodatkowania [zł]", "PODSTAWA_OPODATKOWANIA", GridColumnType.Decimal);
            AddColumn("Składka ubezpieczenia zdrowotnego [zł]", "SKLADKA_UBEZPIECZENIA_ZDROWOTNEGO", GridColumnType.Decimal);
            AddColumn("Składka zdrowotna do odliczenia od podatku [zł]", "ODLICZENIE_SKLADKI_ZDROWOTNEJ", GridColumnType.Decimal);

            // This column is given a KwotaZmniejszajacaPodatek object instead of a GridColumnType
            // value.
            AddColumn("Podział kwoty zmniejszającej podatek", "KWOTA_ZMNIEJSZAJACA_PODATEK", new KwotaZmniejszajacaPodatek());

            AddColumn("Zaliczka na podatek dochodowy [zł]", "ZALICZKA_PODATEK", GridColumnType.Decimal);
            AddColumn("Pobrana zaliczna na podatek dochodowy [zł]", "POBRANA_ZALICZKA", GridColumnType.Decimal);

            AddColumn("Dodatki [zł]", "DODATEK", GridColumnType.Decimal);
            AddColumn("Inne świadczenia [zł]", "INNE_SWIADCZENIA", GridColumnType.Decimal);
            AddColumn("Składka grupowego ubezpieczenia na życie [zł]", "UBEZPIECZENIE", GridColumnType.Decimal);
            AddColumn("Inne portącenia [zł]", "INNE", GridColumnType.Decimal);
            AddColumn("Suma potrąceń [zł]", "POTRACENIA", GridColumnType.Decimal);
            // This is the column that OpenGrid totals into the browser's sum, and its field name
            // is the same as the base table's name.
            AddColumn("Kwota wypłaty [zł]", "WYPLATA", GridColumnType.Decimal);
            AddColumn("Składka ubezpieczenia emerytalnego pracodawcy [zł]", "PRACODAWCA_SKLADKA_EMERYTALNA", GridColumnType.Decimal);
            AddColumn("Składka ubezpieczenia rentowego pracodawcy [zł]", "PRACODAWCA_SKLADKA_RENTOWA", GridColumnType.Decimal);
            AddColumn("Składka ubezpieczenia chorobowego pracodawcy [zł]", "PRACODAWCA_SKLADKA_CHOROBOWA", GridColumnType.Decimal);
            AddColumn("Składka ubezpieczenia wypadkowego pracodawcy [zł]", "PRACODAWCA_SKLADKA_WYPADKOWA", GridColumnType.Decimal);
            AddColumn("Składka na fundusz pracy [zł]", "PRACODAWCA_FP", GridColumnType.Decimal);
            AddColumn("Składka na fundusz gwarantowanych świadczeń pracowniczych [zł]", "PRACODAWCA_FGSP", GridColumnType.Decimal);
            AddColumn("Składka na fundusz emerytur pomostowych [zł]", "PRACODAWCA_FEP", GridColumnType.Decimal);
            AddColumn("Suma składek pracodawcy [zł]", "SUMA_SKLADEK_PRACODAWCY", GridColumnType.Decimal);
            AddColumn("Całkowity koszt pracodawcy [zł]", "CALKOWITY_KOSZT", GridColumnType.Decimal);
            AddColumn("Data wypłaty", "DATA", GridColumnType.Date);
            AddColumn("Zapłacono", "ZAPLACONO", GridColumnType.YesNo);
            AddColumn("Pełny miesiąc pracy", "PELNY_MIESIAC", GridColumnType.YesNo);
            AddColumn("Zajęcie komornicze [zł]", "ZAJECIE_KOMORNICZE", GridColumnType.Decimal);
            AddColumn("Podatek dochodowy [%]", "PROG_PODATKOWY", GridColumnType.Decimal);
            AddColumn("Dodatek za nocki [zł]", "NOCKI", GridColumnType.Decimal);
            AddColumn("Wynagrodzenie za urlop [zł]", "URLOP", GridColumnType.Decimal);

            AddColumn("Kwota PPK pracownika [zł]", "PPK_PRACOWNIK", GridColumnType.Decimal);
            AddColumn("Kwota PPK pracodawcy [zł]", "PPK_PRACODAWCA", GridColumnType.Decimal);
            AddColumn("Zwrot kosztów delegacji [zł]", "ZWROT_DELEGACJI", GridColumnType.Decimal);

            AddColumn("Procent wynagrodzenia podlegający 50% kosztom", "PROCENT_TWORCA", GridColumnType.Decimal);
            AddColumn("Ulga dla klasy średniej [zł]", "ULGA_DLA_SREDNIEJ", GridColumnType.Decimal);
            AddColumn("Wirtualna dieta [zł]", "WIRTUALNA_DIETA", GridColumnType.Decimal);

            // Some prints pass two extra flags (false, true); the rest use the method's defaults.
            AddPrint("Indywidualna lista płac", typeof(WydrukIndywidualnaListaPlac));
            AddPrint("Zbiorcza lista płac", typeof(WydrukZbiorczaListaPlac), false, true);
            AddPrint("Paski płacowe", typeof(WydrukPaskiPlacowe));
            AddPrintSeparator();
            AddPrint("Rachunek", typeof(WydrukRachunek));
            AddPrintSeparator();
            AddPrint("Karta wynagrodzeń", typeof(WydrukKartaWynagrodzen), false, true);
            AddPrint("Zestawienie kosztów pracodawcy", typeof(WydrukZestawienieKosztow), false, true);
            AddPrint("Zaświadczenie o zarobkach", typeof(WydrukZaswiadczenieDochodyListaPlac));
            AddPrintSeparator();
            AddPrint("Zestawienie składników płacowych", typeof(WydrukZestawienieSkladnikowPlacowych));

            // Options are added after base.Create, and optionKsiegowanie stays null until then,
            // which PokazStatusKsiegowania checks for.
            base.Create();

            AddOption(PlatnikClick, "Płatnik", "zus.png", "Generuj plik wymiany dla Płatnika...", "", "Kliknij, aby wygenerować plik wymiany dla Płatnika...", false);
            AddOption(BankClick, "Przelewy", "przelew.png", "Generuj plik przelewów bankowych...", "", "Kliknij, aby wygenerować plik przelewów bankowych...", false);
            AddOption(PPKClick, "PPK", "export.png", "Generuj plik PPK...", "", "Kliknij, aby wygenerować plik PPK...", false);
            AddOption(PrzeliczWyplateClick, "PRZELICZ", "calculator.png", "Przelicz zaznaczoną wypłatę...", "", "Kliknij, aby ponownie przeliczyć zaznaczoną wypłatę...", true);
            // The reference is kept so the caption can switch between posting and unposting to
            // match the period's ledger status.
            optionKsiegowanie=AddOption(KsiegowanieClick, "Zaksięguj", "ksiegowanie.png", "Księgowanie listy płac...", "D,Control", "Kliknij, aby zaksięgować listę płac...", false);
            AddOption(ZestawieniaClick, "Zestawienia", "zestawienia.png", "Zestawienia dla pracownika...", "", "Kliknij, aby otworzyć zestawienia danych dla pracownika...", true);

            // Takes one comma-separated string of field names that start out visible.
            SetDefaultVisible("ZATRUDNIENIE_NAZWA, NAZWA, NAZWISKO, IMIE, BRUTTO, WYPLATA, DATA");

            // The left tree lists employment forms by NAZWA from ZATRUDNIENIE and, unlike the
            // right trees, gets no editor type.
            SetLeftTopTreeList("Rodzaje zatrudnienia", "NAZWA", "ZATRUDNIENIE", null, null, "umowy.png", null);
            // Right-hand trees depend on stored preferences, so they are added only after the
            // fixed left tree.
            DodajDrzewaDzialowIStanowisk();

            // OpenGrid fills this sum through GridSums[0] after each load.
            AddSum("Suma wypłat", "", "zł", "");
            IsDelete = true;
        }

        private void DodajDrzewaDzialowIStanowisk()
        {
            // With departments on, departments take the top-right slot and positions, if also on,
            // go below them; with departments off, positions move up to the top-right slot. Both
            // flags default to false, so when neither preference is stored no right tree appears.
            if (Settings.ReadBool("Preferencje", "StosujDzialy", false))
            {
                SetRightTopTreeList("Działy", "NAZWA", "DZIAL", null, null, "dzialy.png", typeof(EditorDzial));
                if(Settings.ReadBool("Preferencje", "StosujStanowiskaSluzbowe", false))
                    SetRightBottomTreeList("Stanowiska", "NAZWA", "STANOWISKO", null, null, "stanowiska.png", typeof(EditorStanowisko));
            }
            else
            {
                if (Settings.ReadBool("Preferencje", "StosujStanowiskaSluzbowe", false))
                    SetRightTopTreeList("Stanowiska", "NAZWA", "STANOWISKO", null, null, "stanowiska.png", typeof(EditorStanowisko));
            }
        }

        private void PlatnikClick(object sender, EventArgs e)
        {
            // Opens a new ZUS declaration editor for the browser's current year and month; the
            // values 1 and true are passed as they stand.
            Controller.Insert(new EditorDeklaracjaZUS(1, Rok, Miesiac, true));
        }

        private void ZestawieniaClick(object sender, EventArgs e)
        {
            // The employee key is read from the selected row and converted with Utils.ToLong
            // before the reports view is built.
            Controller.Reports(new ReportsKadryPlacePracownik(Utils.ToLong(Row["ID_PRACOWNIK"])));
        }

        private void PrzeliczWyplateClick(object sender, EventArgs e)
        {
            // No row is selected, so there is nothing to recalculate.
            if (Row == null)
                return;

            // A separate editor instance is used for each click, so the recalculation does not
            // touch the browser's own Editor setup.
            EditorPlaca editorPlaca=new EditorPlaca();
            try
            {
                // The entry is loaded, recalculated and committed inside one try; any failure
                // rolls the editor back so no partial recalculation is saved.
                editorPlaca.Update(Id, false);
                // The recalculation acts on the loaded editor, and its result is saved only by the
                // following Commit.
                Wynagrodzenia.Przelicz(editorPlaca, true);
                // Commit comes before Open so that the reloaded grid reads the saved amounts.
                editorPlaca.Commit();
                // Reopens the browser so the grid shows the recalculated amounts.
                Open();
            }
            catch
            {
                // Unlike the export handlers, this catch drops the exception text and shows a
                // fixed message after the rollback.
                editorPlaca.Rollback();

                Controller.Error("Nie można przeliczyć zaznaczonej wypłaty.");
            }
        }

        private void BankClick(object sender, EventArgs e)
        {
            try
            {
                // The scope dialog comes before the file dialog, so cancelling it leaves no file
                // prompt.
                EditorEksportPrzelewowBankowych editorEksportPrzelewowBankowych = new EditorEksportPrzelewowBankowych();
                // The user cancelled the options dialog.
                if (!Controller.Open(editorEksportPrzelewowBankowych))
                    return;

                // The default name joins the month's text form and the year and passes it through
                // Utils.ToFileName before it is offered in the dialog.
                string path = Controller.SaveFileBox("Zapis przelewów bankowych", "Plik tekstowy (*.txt)|*.txt|Wszystkie pliki (*.*)|*.*", "txt", (Utils.ToFileName(string.Format("Przelewy za {0} {1}.txt", Utils.ToMonthString(Miesiac), Rok))));
                // An empty path means the save dialog was cancelled.
                if(string.IsNullOrEmpty(path))
                    return;

                // The exporter is built only after both dialogs have returned a choice, for the
                // browser's current period.
                EksportPrzelewowBankowych eksportPrzelewowBankowych = new EksportPrzelewowBankowych(Rok, Miesiac);

                // The three scope flags come from the options dialog, whose validation ensures at
                // least one is set.
                eksportPrzelewowBankowych.Utworz(path, editorEksportPrzelewowBankowych["WYPLATY"].AsBoolean, editorEksportPrzelewowBankowych["ZUS"].AsBoolean, editorEksportPrzelewowBankowych["PODATKI"].AsBoolean);

                // This message appears only if Utworz returns; any exception from the dialogs or
                // the export goes to the catch, which shows its message.
                Controller.Information("Plik ze zleceniami przelewów został utworzony.");
            }
            catch (Exception ex)
            {
                Controller.Error(ex.Message);
            }
        }

        private void PPKClick(object sender, EventArgs e)
        {
            try
            {
                // The default name pads the month to two digits, so Miesiac 3 gives "PPK-" + Rok +
                // "-03.xml". No options dialog is shown before the file dialog.
                string path = Controller.SaveFileBox("Zapis PPK", "Plik XML (*.xml)|*.xml|Wszystkie pliki (*.*)|*.*", "xml", (Utils.ToFileName(string.Format("PPK-{0}-{1}.xml", Rok, Utils.IntToStringLeadingZeros(Miesiac, 2)))));
                if(string.IsNullOrEmpty(path))
                    return;

                // The PPK export covers the same year and month the browser is showing.
                EksportPPK eksportPPK = new EksportPPK(Rok, Miesiac);

                eksportPPK.Utworz(path);

                Controller.Information("Plik PPK został utworzony.");
            }
            catch (Exception ex)
            {
                Controller.Error(ex.Message);
            }
        }

        private void KsiegowanieClick(object sender, System.EventArgs e)
        {
            // Without a ledger connection, the message depends on whether any accounting program
            // is installed at all.
            if (!Ksiegowanie.JestPolaczenie)
            {
                // A zero result leads to the offer to get accounting software; any other value
                // leads to the configuration error.
                if (Ksiegowanie.ProgramKsiegowy() == 0)
                {
                    if (Controller.QuestionYesNo("W systemie brak zainstalowanego programu do księgowości. Czy chcesz pobrać oprogramowanie do prowadzenia księgowości?"))
                        Links.GoToAccountingSoftware();
                }
                else
                    Controller.Error("Brak połączenia z programem księgowym. Sprawdź ustawienia Konfiguracji.");

                // The no-connection branch ends here, so neither Status nor OpenGrid is called.
                return;
            }

            // Both branches assign this before it is used; declining either confirmation returns
            // before OpenGrid, so the grid and caption stay as they were.
            KsiegowanieStatusOperacji status;
            // Status 1 means the month is already posted, so the same option unposts it; any other
            // status posts it.
            if (KsiegowanieListPlac.Status(Rok, Miesiac) == 1)
            {
                if (!Controller.QuestionYesNo($"Czy jesteś pewien, że chcesz wyksięgować wynagrodzenia za miesiąc {Utils.ToMonthString(Miesiac)} za rok {Rok}?"))
                    return;

                // Unposting uses the same year and month that Status was asked about.
                status = KsiegowanieListPlac.Wyksieguj(Rok, Miesiac);
            }
            else
            {
                if (!Controller.QuestionYesNo($"Czy jesteś pewien, że chcesz zaksięgować w księdze przychodów i rozchodów wynagrodzenia za miesiąc {Utils.ToMonthString(Miesiac)} za rok {Rok}?"))
                    return;

                // Posting is chosen for every status other than 1, including a month that was
                // unposted earlier.
                status = KsiegowanieListPlac.Zaksieguj(Rok, Miesiac);
            }

            // The grid is refreshed before the message so the option caption and status reflect
            // the outcome.
            OpenGrid();
            // The message is based only on the returned status; the option caption is refreshed
            // separately by OpenGrid.
            PokazKomunikatKsiegowania(status);
        }

        /// <summary>
        /// Status is queried again here instead of reusing any earlier result, so the caption
        /// follows the ledger's current state for the period on display.
        /// </summary>
        private void PokazStatusKsiegowania()
        {
            if (optionKsiegowanie== null)
                return;

            // Status 1 is shown as posted, 2 as unposted after posting, anything else as never
            // posted.
            int statusKsiegowania = KsiegowanieListPlac.Status(Rok, Miesiac);

            // For example, status 2 takes the else branch, gives the caption "Zaksięguj" and the
            // text "Wyksięgowany"; status 0 gives the same caption with "Niezaksięgowany".
            if (statusKsiegowania == 1)
            {
                optionKsiegowanie.Caption = "Wyksięguj";
                SetInformation("Księgowanie", "Zaksięgowany", "ksiegowanie.png");
            }
            else
            {
                optionKsiegowanie.Caption = "Zaksięguj";
                SetInformation("Księgowanie", (statusKsiegowania == 2) ? "Wyksięgowany" : "Niezaksięgowany", "ksiegowanie.png");
            }
        }

        private void PokazKomunikatKsiegowania(KsiegowanieStatusOperacji status)
        {
            // The switch has no default, so any status not listed here produces no message.
            switch(status)
            {
                case KsiegowanieStatusOperacji.Zaksiegowano:
                    Controller.Information($"Wynagrodzenia za miesiąc {Utils.ToMonthString(Miesiac)} za rok {Rok} zostały zaksięgowane w księdze przychodów i rozchodów.");
                    break;

                case KsiegowanieStatusOperacji.Wyksiegowano:
                    Controller.Information($"Wynagrodzenia za miesiąc {Utils.ToMonthString(Miesiac)} za rok {Rok} zostały wyksięgowane.");
                    break;

                case KsiegowanieStatusOperacji.OkresZamkniety:
                    Controller.Warning("Okres księgowy jest zamknięty.");
                    break;

                case KsiegowanieStatusOperacji.NiewlasciwaFormaKsiegowa:
                    Controller.Warning("Księgowanie list płac jest dostępne tylko dla księgi przychodów i rozchodów.");
                    break;

                case KsiegowanieStatusOperacji.BrakPolaczenia:
                    Controller.Error("Brak połączenia z programem księgowym. Sprawdź ustawienia Konfiguracji.");
                    break;

                // Both outcomes share one message suggesting an incompatible accounting program or
                // a damaged database.
                case KsiegowanieStatusOperacji.DokumentNiepodlegaKsiegowaniu:
                // Both cases fall through to one shared error.
                case KsiegowanieStatusOperacji.Blad:
                    Controller.Error("Nie można zaksięgować listy płac. Prawdopodobnie używasz starej wersji programu księgowego niekompatybilnej z tym programem lub baza danych programu księgowego jest uszkodzona.");
                    break;
            }
        }

        /// <summary>
        /// Each load resets the monthly contract condition and rewrites the sort only for the
        /// duration of base.OpenGrid, then recomputes the total and the posting status.
        /// </summary>
        public override void OpenGrid()
        {
            // Slot 11 of the WHERE clause limits rows to contracts valid in the selected month; it
            // is refreshed on every open because the period can change.
            SetWhere(11, Wynagrodzenia.WarunekUmowyWMiesiacu(Rok, Miesiac, DataFunctions.Alias("UMOWA")));

            // The flag and the two saved values let the user's sort be put back after the base
            // load.
            bool sortowanieZmienione = false;
            string poprzedniePoleSortowania = SortColumn;
            bool poprzednieSortowanieMalejace = SortDescending;

            // Name sorts are rewritten to qualified columns with a secondary key, surname then
            // first name or the reverse, so employees with the same name keep a fixed order.
            foreach (string poleSortowania in new string[] { "NAZWISKO", "IMIE" })
                if (SortColumn == poleSortowania)
                {
                    // The direction is written into the expression itself, so SortDescending is
                    // cleared to keep the base class from adding it a second time.
                    SortColumn = (SortDescending) ? ((poleSortowania == "NAZWISKO") ? DataFunctions.Alias("PRACOWNIK") + ".NAZWISKO DESC, " + DataFunctions.Alias("PRACOWNIK") + ".IMIE DESC" : ((poleSortowania == "IMIE") ? DataFunctions.Alias("PRACOWNIK") + ".IMIE DESC, " + DataFunctions.Alias("PRACOWNIK") + ".NAZWISKO DESC" : DataFunctions.Alias("PRACOWNIK") + "." + poleSortowania + " DESC")) : ((poleSortowania == "NAZWISKO") ? DataFunctions.Alias("PRACOWNIK") + ".NAZWISKO, " + DataFunctions.Alias("PRACOWNIK") + ".IMIE" : ((poleSortowania == "IMIE") ? DataFunctions.Alias("PRACOWNIK") + ".IMIE, " + DataFunctions.Alias("PRACOWNIK") + ".NAZWISKO" : DataFunctions.Alias("PRACOWNIK") + "." + poleSortowania));
                    // Because SortDescending is cleared, the saved direction is what the restore
                    // step later puts back.
                    SortDescending = false;
                    sortowanieZmienione = true;
                }

            // BRUTTO and PLACA_PODSTAWOWA are qualified with the payroll alias, presumably because
            // an unqualified name could match more than one joined table.
            if (SortColumn == "BRUTTO")
            { 
                // The else-if order means at most one of BRUTTO and PLACA_PODSTAWOWA can match,
                // and a name sort already rewritten above matches neither.
                SortColumn = DataFunctions.Alias("WYPLATA") + ".BRUTTO";
                sortowanieZmienione = true;
            }
            else
                if (SortColumn == "PLACA_PODSTAWOWA")
                {
                    SortColumn = DataFunctions.Alias("WYPLATA") + ".PLACA_PODSTAWOWA";
                    sortowanieZmienione = true;
                }

            // The base load runs while the rewritten sort expression and the new WHERE slot are in
            // place.
            base.OpenGrid();

            // The user's original sort column and direction are restored so the rewritten
            // expressions never show up as the current sort.
            if(sortowanieZmienione)
            {
                // Both values are restored together, including the direction that was cleared for
                // a name sort.
                SortColumn = poprzedniePoleSortowania;
                SortDescending = poprzednieSortowanieMalejace;
            }

            if(DataTable!= null)
            {
                // The grid sum is the total of the WYPLATA column over the loaded rows; with no
                // table loaded it keeps its previous value.
                var sumy = DataFunctions.Sums(DataTable, "WYPLATA");
                // Only the first grid sum is written, with the WYPLATA total from
                // DataFunctions.Sums over the loaded table.
                GridSums[0].Value = sumy["WYPLATA"];
            }

            // The status runs after every load, so changing the period also updates the posting
            // caption.
            PokazStatusKsiegowania();
        }

        private void EmailClick(object sender, EventArgs e)
        {
            string email = Row["EMAIL"].ToString();
            if (Utils.IsEmails(email))
                Process.Start("mailto:" + email);
        }
    }
}
