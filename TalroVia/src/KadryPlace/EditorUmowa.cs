/*
 * Builds the editing form for one UMOWA row and saves it. Create picks sections and fields from
 * the contract kind in ID_ZATRUDNIENIE and from preferences. SetDefault and
 * UstawDomyslneParametryRozliczen fill a new record, and ValueChanged keeps dependent fields
 * enabled, padded or recomputed while the user types. AbsoluteValidation checks dates, the
 * work-time fraction and the PPK percent. SaveData derives summary columns, deletes attendance and
 * payroll rows outside the contract period, recalculates the boundary months and refreshes the
 * employee's employment period after the base save. The two code helper objects are created in
 * Create and reused by ValueChanged, so Create must run first.
 */
using System;
using Galnevex.Library;
using TalroVia.Classes.KadryPlace;

namespace TalroVia.KadryPlace
{
    /// <summary>
    /// Field layout, defaults and save-time side effects all branch on the Umowa predicates (Praca,
    /// Zlecenia, Dzielo, OsobaWspolpracujaca, OkresProbny) applied to ID_ZATRUDNIENIE. Adding a new
    /// contract kind therefore means checking every branch in Create, SetDefault,
    /// UstawDomyslneParametryRozliczen and SaveData.
    /// </summary>
    public class EditorUmowa : Editor
    {
        /// <summary>
        /// Default KOD_UBEZPIECZENIA for every kind that is neither a cooperating person nor a
        /// mandate contract, so a contract for a specific work also receives it. It is assigned in
        /// UstawDomyslneParametryRozliczen.
        /// </summary>
        private const string KodPracownik = "011000";
        /// <summary>
        /// Default KOD_UBEZPIECZENIA for mandate contracts. It is chosen only when the contract is
        /// not a cooperating-person kind, because that check comes first.
        /// </summary>
        private const string KodZleceniobiorca = "041100";
        /// <summary>
        /// Default KOD_UBEZPIECZENIA for cooperating-person contracts. It takes precedence over the
        /// other two codes.
        /// </summary>
        private const string KodOsobaWspolpracujaca = "051100";
        /// <summary>
        /// Created in Create and passed to AddDataField as the value provider of KOD_ZAWODU. It is
        /// null until Create runs.
        /// </summary>
        private KodZawodu kodZawodu;
        /// <summary>
        /// Created in Create. Besides serving as the KOD_UBEZPIECZENIA field provider, it is
        /// queried in ValueChanged to decide which contribution checkboxes are ticked, so that
        /// handler depends on Create having run.
        /// </summary>
        private KodTytuluUbezpieczenia kodTytuluUbezpieczenia;

        public EditorUmowa()
        {
            // Binds the editor to the UMOWA table. SaveData also uses Id as ID_UMOWA in its
            // queries.
            TableName = "UMOWA";
        }

        /// <summary>
        /// Builds a DateTime carrying only a time of day, for the Time field PELEN_ETAT_CZAS. The
        /// date part is fixed and ignored by readers, which use only Hour and Minute.
        /// </summary>
        private static DateTime Czas(int godziny, int minuty)
        {
            // Out-of-range stored values are clamped rather than rejected, so the DateTime
            // constructor cannot throw. For example, 25 hours becomes 23 and -5 becomes 0.
            godziny = Math.Max(0, Math.Min(23, godziny));
            minuty = Math.Max(0, Math.Min(59, minuty));
            return new DateTime(2000, 1, 1, godziny, minuty, 0);
        }

        /// <summary>
        /// Rebuilds the initial value of the combined time field from the two stored columns. An
        /// empty PELEN_ETAT defaults to 8 hours and an empty PELEN_ETAT_MIN to 0, giving 08:00.
        /// </summary>
        private DateTime PelnyEtatCzas()
        {
            int godziny = this["PELEN_ETAT"].IsNull ? 8 : this["PELEN_ETAT"].AsInt;
            int minuty = this["PELEN_ETAT_MIN"].IsNull ? 0 : this["PELEN_ETAT_MIN"].AsInt;
            return Czas(godziny, minuty);
        }

        /// <summary>
        /// True for work contracts that are not a cooperating-person kind. Create uses the result
        /// as the podatki flag to show the FEP, sickness-base, tax-free amount and tax-relief
        /// fields.
        /// </summary>
        private bool UmowaPracownicza(int idZatrudnienie)
        {
            return Umowa.Praca(idZatrudnienie) && !Umowa.OsobaWspolpracujaca(idZatrudnienie);
        }

        // Kontrolki dostępne wyłącznie w niektórych typach umowy (np. PPK tylko dla
        // umowy o pracę i zlecenia) nie występują na formularzu każdego typu umowy. Te wrappery
        // zabezpieczają dostęp do takich pól.
        private bool PoleNaFormularzu(string columnName)
        {
            // Scans every section because a field may live in any of them. The section indexer
            // yields null for a column it does not hold, so a column absent from all sections
            // returns false.
            foreach (Galnevex.Library.EditorSection sekcja in Sections)
            {
                if (sekcja[columnName] != null)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Used by ValueChanged for checkboxes that exist only for some contract kinds. Writing to
        /// an absent field is skipped instead of attempted.
        /// </summary>
        private void UstawJesliNaFormularzu(string columnName, object value)
        {
            if (PoleNaFormularzu(columnName))
                this[columnName].Value = value;
        }

        /// <summary>
        /// Same guard as UstawJesliNaFormularzu, but it toggles Enabled instead of setting the
        /// value.
        /// </summary>
        private void WlaczJesliNaFormularzu(string columnName, bool enabled)
        {
            if (PoleNaFormularzu(columnName))
                this[columnName].Enabled = enabled;
        }

        // Godzina z wyboru "Godziny/minuty pełnego etatu dziennie" rozpisywana na dwie kolumny modelu (godz/min),
        // ponieważ Grid i harmonogram czasu pracy operują istniejącymi kolumnami PELEN_ETAT / PELEN_ETAT_MIN.
        private void ZapiszPelnyEtatCzas()
        {
            // Does nothing when the combined field was never added (non-work contracts) or is
            // empty, so PELEN_ETAT and PELEN_ETAT_MIN keep their previous values. For example,
            // 07:30 writes 7 and 30.
            if (!FieldExist("PELEN_ETAT_CZAS") || this["PELEN_ETAT_CZAS"].IsNull)
                return;

            DateTime czas = this["PELEN_ETAT_CZAS"].AsDateTime;
            this["PELEN_ETAT"].Value = czas.Hour;
            this["PELEN_ETAT_MIN"].Value = czas.Minute;
        }

        /// <summary>
        /// Recalculates the payroll row of the same contract and month as the given attendance row.
        /// The month is matched through the attendance row's ID_MIESIAC.
        /// </summary>
        private void PrzeliczWyplateDlaObecnosci(System.Data.DataRow obecnosc)
        {
            // SaveData passes rows from TopSelect, which may find nothing. A null row means there
            // is nothing to recalculate.
            if (obecnosc == null)
                return;

            System.Data.DataRow wyplata = DataBase.TopSelect("*", "WYPLATA", string.Format("ID_UMOWA = {0} AND ID_MIESIAC = {1}", Id, Utils.ToLong(obecnosc["ID_MIESIAC"])), "", "");
            Wynagrodzenia.PrzeliczWyplate(wyplata);
        }

        public override void Create()
        {
            // The helpers are recreated each time Create runs, and they must exist before the ZUS
            // fields below are added and before any ValueChanged call that reads
            // KOD_UBEZPIECZENIA.
            kodZawodu = new KodZawodu();
            kodTytuluUbezpieczenia = new KodTytuluUbezpieczenia();

            // In edit mode the window title names the employee. A contract whose ID_PRACOWNIK no
            // longer matches an employee row aborts the editor before any section is built.
            if (EditorMode == Galnevex.Library.EditorMode.Edit)
            {
                System.Data.DataRow pracownik = DataBase.TopSelect("*", "PRACOWNIK", string.Format("ID_PRACOWNIK = {0}", this["ID_PRACOWNIK"].AsLong), "", "");

                if (pracownik == null)
                {
                    Abort("");
                    return;
                }

                // Trim runs before the closing quote is appended, so an empty IMIE2 leaves no
                // trailing space inside the quotes.
                Title = string.Format("Edycja: \"{0} {1} {2}", pracownik["NAZWISKO"], pracownik["IMIE"], pracownik["IMIE2"]).Trim() + "\"";
            }

            AddSection("Umowa");

            // The employee picker appears only when adding. In edit mode ID_PRACOWNIK stays as
            // loaded, although SaveData still compares it with the stored value.
            if (EditorMode == Galnevex.Library.EditorMode.Add)
            {
                AddDataField("Pracownik", "ID_PRACOWNIK", "ID_PRACOWNIK", "NAZWISKO, IMIE", "PRACOWNIK", "", "NAZWISKO", true, typeof(BrowserPracownicy), "ID_PRACOWNIK", false);
            }

            AddDataField("Dzień zawarcia umowy", "DATA_UMOWY", EditorFieldType.Date, true, 0, "", null);

            // Work-contract layout. Besides dates and place, it has the work-time fraction, pay
            // components, deductions, conditions and terms.
            if (Umowa.Praca(this["ID_ZATRUDNIENIE"].AsInt))
            {
                AddDataField("Dzień rozpoczęcia pracy", "DATA_ZATRUDNIENIA", EditorFieldType.Date, true, 0, "", null);

                // The end-date field is shown for probation contracts, or for any work contract
                // that already has an end date, so an existing value stays editable.
                if (Umowa.OkresProbny(this["ID_ZATRUDNIENIE"].AsInt) || !this["DATA_WYGASNIECIA"].IsNull)
                {
                    AddDataField("Data zakończenia umowy", "DATA_WYGASNIECIA", EditorFieldType.Date, true, 0, "", null);
                }

                // Department and position pickers appear only when the matching preference is
                // enabled. Otherwise those columns are not shown for editing.
                if (Settings.ReadBool("Preferencje", "StosujDzialy", false))
                {
                    AddDataField("Dział lub jednostka organizacyjna", "ID_DZIAL", "ID_DZIAL", "NAZWA", "DZIAL", "", "NAZWA", false, typeof(BrowserDzialy), "ID_DZIAL", false);
                }

                if (Settings.ReadBool("Preferencje", "StosujStanowiskaSluzbowe", false))
                {
                    AddDataField("Stanowisko służbowe", "ID_STANOWISKO", "ID_STANOWISKO", "NAZWA", "STANOWISKO", "", "NAZWA", false, typeof(BrowserStanowiska), "ID_STANOWISKO", false);
                }

                AddDataField("Rodzaj umówionej pracy", "RODZAJ", Galnevex.Library.EditorFieldType.Text, true, 0, "", null);
                AddDataField("Miejsce wykonywania pracy", "MIEJSCE", Galnevex.Library.EditorFieldType.Description, true, 0, "", null);

                AddSeparator("Wymiar czasu pracy");
                AddDataField("Etat", "ETAT", Galnevex.Library.EditorFieldType.Natural, true, 0, "", null);
                // ETAT over ETAT_PRZEZ is the work-time fraction, for example 1 and 2 for half
                // time. AbsoluteValidation rejects a zero in either field, and
                // PrzeliczHarmonogramDlaEtatu recomputes the schedule from both.
                AddDataField("Etat - mianownik", "ETAT_PRZEZ", Galnevex.Library.EditorFieldType.Natural, true, 0, "", null);

                // Godzina pracy na pełnym etacie (dzieli pola PELEN_ETAT i PELEN_ETAT_MIN modelu).
                AddDataField("Godziny/minuty pełnego etatu dziennie", "PELEN_ETAT_CZAS", EditorFieldType.Time, true, 0, "", PelnyEtatCzas());

                AddSection("Wynagrodzenie");
                AddDataField("Rodzaj wynagrodzenia", "RODZAJ_WYNAGRODZENIA", new RodzajWynagrodzenia(), false, null, false);
                AddDataField("Płaca podstawowa [zł]", "PLACA_PODSTAWOWA", Galnevex.Library.EditorFieldType.Decimal, true, 0, "", null);
                // The three allowance labels are taken from preferences, with " [zł]" appended. An
                // empty preference leaves just the currency suffix as the label.
                AddDataField(Settings.ReadString("Preferencje", "Dodatek1", "") + " [zł]", "DODATEK1", Galnevex.Library.EditorFieldType.Decimal, false, 0, "", null);
                AddDataField(Settings.ReadString("Preferencje", "Dodatek2", "") + " [zł]", "DODATEK2", Galnevex.Library.EditorFieldType.Decimal, false, 0, "", null);
                AddDataField(Settings.ReadString("Preferencje", "Dodatek3", "") + " [zł]", "DODATEK3", Galnevex.Library.EditorFieldType.Decimal, false, 0, "", null);
                AddDataField("Stawka godzinowa [zł]", "STAWKA_GODZINOWA", Galnevex.Library.EditorFieldType.Decimal, false, 0, "", null);
                // Opens the net/gross calculator. Its result goes to PLACA_PODSTAWOWA or
                // STAWKA_GODZINOWA depending on RODZAJ_WYNAGRODZENIA.
                AddButton("Przelicz netto/brutto", "calculator.png", new EventHandler(PrzeliczUmowaClick));

                AddSeparator("Inne niepodlegające obciążeniom składkowo-podatkowym");
                AddDataField("Dodatki [zł]", "DODATEK", Galnevex.Library.EditorFieldType.Decimal, false, 0, "", null);
                AddDataField("Inne świadczenia [zł]", "INNE_SWIADCZENIA", Galnevex.Library.EditorFieldType.Decimal, false, 0, "", null);

                AddSeparator("Stałe potrącenia");
                AddDataField("Składka grupowego ubezpieczenia na życie [zł]", "UBEZPIECZENIE", Galnevex.Library.EditorFieldType.Decimal, false, 0, "", null);
                AddDataField("Zajęcie komornicze [zł]", "ZAJECIE_KOMORNICZE", Galnevex.Library.EditorFieldType.Decimal, false, 0, "", null);
                AddDataField("Inne potrącenia [zł]", "INNE", Galnevex.Library.EditorFieldType.Decimal, false, 0, "", null);

                AddSeparator("Forma płatności wynagrodzenia");
                AddDataField("Forma płatności", "ID_PLATNOSC", new FormaPlatnosciWynagrodzenia(), false, null, false);

                AddSection("Warunki");
                AddDataField("Inne warunki zatrudnienia", "INNE_WARUNKI", Galnevex.Library.EditorFieldType.Description, false, 0, "", null);
                AddDataField("Cel lub przyczyny uzasadniające zawarcie umowy", "PRZYCZYNY", Galnevex.Library.EditorFieldType.Text, false, 0, "", null);

                // The extra-provisions field is offered only when the record already holds text,
                // so new contracts do not show it.
                if (this["INNE_POSTANOWIENIA"].AsString.Length > 0)
                {
                    AddDataField("Inne postanowienia szczegółowe", "INNE_POSTANOWIENIA", Galnevex.Library.EditorFieldType.Text, false, 0, "", null);
                }

                AddSection("Terminy");

                // Probation-only fields. They include the two extension flags that SetDefault
                // switches on.
                if (Umowa.OkresProbny(this["ID_ZATRUDNIENIE"].AsInt))
                {
                    AddDataField("Przedłużenie umowy o 1 miesiąc na podstawie art. 25 § 2(3) Kodeksu pracy", "PRZEDLUZENIE_MIESIAC", Galnevex.Library.EditorFieldType.Boolean, false, 0, "", null);
                    AddDataField("Przedłużenie umowy o urlop i inne usprawiedliwione nieobecności", "PRZEDLUZENIE_URLOP", Galnevex.Library.EditorFieldType.Boolean, false, 0, "", null);
                    AddDataField("Okres na który strony zawrą umowę na czas określony po okresie próbnym", "OKRES_PO_PROBIE", Galnevex.Library.EditorFieldType.Description, false, 0, "", null);
                    AddDataField("Data zakończenia umowy", "DATA_WYGASNIECIA", Galnevex.Library.EditorFieldType.Date, true, 0, "", null);
                }

                AddDataField("Liczba godzin pracy po przekroczeniu\r\nktórych przysługuje dodatkowe wynagrodzenie", "MAKSYMALNA_ILOSC_GODZIN", Galnevex.Library.EditorFieldType.Integer, false, 0, "", null);

                // The annual leave field is hidden for cooperating-person work contracts.
                // SetDefault still writes 26 days into the column.
                if (!Umowa.OsobaWspolpracujaca(this["ID_ZATRUDNIENIE"].AsInt))
                {
                    AddDataField("Przysługująca liczba dni urlopu w roku", "ILOSC_DNI_URLOPU", Galnevex.Library.EditorFieldType.Natural, false, 0, "", null);
                }

                // Running the handlers once after the fields exist applies the initial enabled
                // state. For example, monthly pay (1) disables the hourly rate, and hourly pay (2)
                // disables the base pay and the three allowances.
                ValueChanged(this["RODZAJ_WYNAGRODZENIA"]);
                ValueChanged(this["ID_KOSZT_UZYSKANIA"]);
            }
            else
            {
                // Non-work contracts. Mandate contracts get subject, gross pay, payment form,
                // dates and a notice period; contracts for a specific work get subject, dates,
                // gross pay, payment form, payment term and penalty.
                if (Umowa.Zlecenia(this["ID_ZATRUDNIENIE"].AsInt))
                {
                    AddDataField("Przedmiot zlecenia", "RODZAJ", Galnevex.Library.EditorFieldType.Text, true, 0, "", null);
                    AddDataField("Wynagrodzenie brutto [zł]", "PLACA_PODSTAWOWA", Galnevex.Library.EditorFieldType.Decimal, true, 0, "", null);
                    AddButton("Przelicz netto/brutto", "calculator.png", new EventHandler(PrzeliczUmowaClick));
                    AddDataField("Forma płatności wynagrodzenia", "ID_PLATNOSC", new FormaPlatnosciWynagrodzenia(), false, null, false);

                    AddDataField("Dzień rozpoczęcia zlecenia", "DATA_ZATRUDNIENIA", Galnevex.Library.EditorFieldType.Date, true, 0, "", null);
                    AddDataField("Dzień wygaśnięcia umowy", "DATA_WYGASNIECIA", Galnevex.Library.EditorFieldType.Date, true, 0, "", null);

                    if (Umowa.Zlecenia(this["ID_ZATRUDNIENIE"].AsInt))
                    {
                        // Preference value 1 stores the notice period in months, and any other
                        // value stores it in weeks. SaveData clears the column that does not
                        // match, so only one notice unit survives a save.
                        if (Settings.ReadInt("Preferencje", "LiczenieWypowiedzeniaUmZlec", 0) == 1)
                        {
                            AddDataField("Liczba miesięcy wypowiedzenia", "OKRES_WYPOWIEDZENIA", Galnevex.Library.EditorFieldType.Natural, false, 0, "", null);
                        }
                        else
                        {
                            AddDataField("Liczba tygodni wypowiedzenia", "TYGODNIE_WYPOWIEDZENIA", Galnevex.Library.EditorFieldType.Natural, false, 0, "", null);
                        }
                    }
                }
                else
                {
                    if (Umowa.Dzielo(this["ID_ZATRUDNIENIE"].AsInt))
                    {
                        AddDataField("Przedmiot umowy o dzieło", "RODZAJ", Galnevex.Library.EditorFieldType.Text, true, 0, "", null);
                        AddDataField("Dzień rozpoczęcia pracy", "DATA_ZATRUDNIENIA", Galnevex.Library.EditorFieldType.Date, true, 0, "", null);
                        AddDataField("Dzień zakończenia pracy", "DATA_WYGASNIECIA", Galnevex.Library.EditorFieldType.Date, true, 0, "", null);
                        AddDataField("Wynagrodzenie brutto [zł]", "PLACA_PODSTAWOWA", Galnevex.Library.EditorFieldType.Decimal, true, 0, "", null);
                        AddButton("Przelicz netto/brutto", "calculator.png", new EventHandler(PrzeliczUmowaClick));

                        AddDataField("Forma płatności wynagrodzenia", "ID_PLATNOSC", new FormaPlatnosciWynagrodzenia(), false, null, false);
                        AddDataField("Liczba dni terminu płatności", "TERMIN_PLATNOSCI", Galnevex.Library.EditorFieldType.Natural, false, 0, "", null);
                        AddDataField("Kara umowna [zł]", "KARA_UMOWNA", Galnevex.Library.EditorFieldType.Decimal, false, 0, "", null);
                    }
                }
            }

            // The remaining sections depend only on the contract kind, so the kind is read once
            // and reused below.
            int idZatrudnieniePrac = this["ID_ZATRUDNIENIE"].AsInt;
            if (Umowa.Praca(idZatrudnieniePrac) || idZatrudnieniePrac == 7)
            {
                // The working-time schedule grid is added for work contracts and also for kind 7.
                // PrzeliczHarmonogramDlaEtatu finds this grid by type to reload it.
                AddSection("Harmonogram", new GridHarmonogramCzasuPracy(this), false);
            }

            // These four flags decide which of the ZUS, PIT and PPK sections and fields appear.
            // Fields left out here are the reason ValueChanged and AbsoluteValidation check
            // PoleNaFormularzu before touching them.
            bool podatki = UmowaPracownicza(idZatrudnieniePrac);
            bool zlecenia = Umowa.Zlecenia(idZatrudnieniePrac);
            bool dzielo = Umowa.Dzielo(idZatrudnieniePrac);
            bool osobaWspolpracujaca = Umowa.OsobaWspolpracujaca(idZatrudnieniePrac);

            // No ZUS section for a contract for a specific work. UstawDomyslneParametryRozliczen
            // also sets every contribution flag to false for that kind.
            if (!dzielo)
            {
                AddSection("ZUS");
                AddDataField("Kod tytułu ubezpieczenia", "KOD_UBEZPIECZENIA", kodTytuluUbezpieczenia, true, null, false);
                // The code fields get lookup dictionaries. The DictionaryField names which
                // dictionary column is taken as the value.
                this["KOD_UBEZPIECZENIA"].Dictionary = typeof(BrowserTytulyUbezpieczen);
                this["KOD_UBEZPIECZENIA"].DictionaryField = "k2";
                if (!osobaWspolpracujaca)
                {
                    AddDataField("Kod zawodu", "KOD_ZAWODU", kodZawodu, false, null, false);
                    this["KOD_ZAWODU"].Dictionary = typeof(TreeKodyZawodow);
                    this["KOD_ZAWODU"].DictionaryField = "kod";
                }
                AddDataField("Odprowadzaj składki ubezpieczenia emerytalnego", "UWZGLEDNIJ_EMERYTALNE", Galnevex.Library.EditorFieldType.CheckBox, false, 0, "", null);
                AddDataField("Odprowadzaj składki na ubezpieczenie rentowe", "UWZGLEDNIJ_RENTOWE", Galnevex.Library.EditorFieldType.CheckBox, false, 0, "", null);
                AddDataField("Odprowadzaj składki na ubezpieczenie chorobowe", "UWZGLEDNIJ_CHOROBOWE", Galnevex.Library.EditorFieldType.CheckBox, false, 0, "", null);
                AddDataField("Odprowadzaj składki na ubezpieczenie zdrowotne", "UWZGLEDNIJ_ZDROWOTNE", Galnevex.Library.EditorFieldType.CheckBox, false, 0, "", null);
                AddDataField("Odprowadzaj składki na ubezpieczenie wypadkowe", "UWZGLEDNIJ_WYPADKOWE", Galnevex.Library.EditorFieldType.CheckBox, false, 0, "", null);
                if (!osobaWspolpracujaca)
                {
                    AddDataField("Odprowadzaj składki na Fundusz Pracy", "UWZGLEDNIJ_FUNDUSZ_PRACY", Galnevex.Library.EditorFieldType.CheckBox, false, 0, "", null);
                    AddDataField("Odprowadzaj składki na Fundusz Gwarantowanych Świadczeń Pracowniczych", "UWZGLEDNIJ_FGSP", Galnevex.Library.EditorFieldType.CheckBox, false, 0, "", null);
                }
                if (podatki)
                {
                    AddDataField("Odprowadzaj składkę na Fundusz Emerytur Pomostowych", "ODPROWADZAJ_FEP", Galnevex.Library.EditorFieldType.CheckBox, false, 0, "", null);
                    AddDataField("Przy wyliczaniu chorobowego uwzględniaj minimalną podstawę chorobowego", "MINIMALNA_PODSTAWA_CHOROBOWEGO", Galnevex.Library.EditorFieldType.CheckBox, false, 0, "", null);
                    AddDataField("Zasiłek wypłacany po 14 dniach choroby", "ZASILEK_PO14", Galnevex.Library.EditorFieldType.CheckBox, false, 0, "", null);
                }
            }

            // Cooperating-person contracts get no PIT section at all. Within it, some fields
            // depend on podatki, dzielo or zlecenia.
            if (!osobaWspolpracujaca)
            {
                AddSection("PIT");
                if (podatki)
                {
                    AddDataField("Uwzględniaj kwotę wolną od podatku", "UWZGLEDNIJ_KWOTE_WOLNA", Galnevex.Library.EditorFieldType.CheckBox, false, 0, "", null);
                }
                if (!dzielo)
                {
                    AddDataField("Stosuj \"zerowy PIT dla młodych\"", "ZEROWY_PIT", Galnevex.Library.EditorFieldType.CheckBox, false, 0, "", null);
                    AddDataField("Stosuj zerowy PIT dla osób pracujących po osiągnięciu wieku emerytalnego lub ulgę 4+", "PIT0_SENIOR", Galnevex.Library.EditorFieldType.CheckBox, false, 0, "", null);
                }
                AddDataField("Wynagrodzenie z tytułu przeniesienia praw autorskich / licencji", "PRZENIESIENIE_PRAW", Galnevex.Library.EditorFieldType.CheckBox, false, 0, "", null);
                if (zlecenia || dzielo)
                {
                    AddDataField("W umowach do 200 zł stosuj zryczałtowany podatek dochodowy", "PONIZEJ_PODATEK_ZRYCZALTOWANY", Galnevex.Library.EditorFieldType.CheckBox, false, 0, "", null);
                }
                AddDataField("Koszty uzyskania przychodu", "ID_KOSZT_UZYSKANIA", new KosztUzyskania(), false, null, false);
                AddDataField("Procent wynagrodzenia podlegający 50% kosztom", "PROCENT_TWORCA", Galnevex.Library.EditorFieldType.Decimal, false, 0, "", null);
                AddDataField("Stawka podatku dochodowego", "PROG_PODATKOWY", new RodzajPodatku(), false, null, false);
                if (podatki)
                {
                    AddDataField("Ulga dla klasy średniej", "ULGA_DLA_SREDNIEJ_RODZAJ", new UlgaDlaKlasySredniej(), false, null, false);
                    AddDataField("Kwota zmniejszająca podatek", "KWOTA_ZMNIEJSZAJACA_PODATEK", new KwotaZmniejszajacaPodatek(), false, null, false);
                }
            }

            // PPK is offered for work contracts other than cooperating persons, and for mandate
            // contracts. Its percent field is enabled by ValueChanged only while JEST_PPK is
            // ticked.
            if (podatki | zlecenia)
            {
                AddSection("PPK");
                AddDataField("Odliczaj wpłaty na Pracownicze Plany Kapitałowe", "JEST_PPK", Galnevex.Library.EditorFieldType.CheckBox, false, 0, "", null);
                AddDataField("Procent wpłaty pracownika na PPK [%]", "PPK_PRACOWNIK_PROCENT", Galnevex.Library.EditorFieldType.Decimal, false, 0, "", null);
            }

            AddSection("Uwagi");
            AddDataField("Uwagi", "UWAGI", Galnevex.Library.EditorFieldType.Text, false, 0, "", null);

            // Dismissal fields exist only for saved work contracts. The ValueChanged call enables
            // the date, mode and legal-basis fields only when ZWOLNIONY is set.
            if (Umowa.Praca(this["ID_ZATRUDNIENIE"].AsInt) && EditorMode == Galnevex.Library.EditorMode.Edit)
            {
                AddSection("Zwolnienie");
                AddDataField("Pracownik zwolniony", "ZWOLNIONY", Galnevex.Library.EditorFieldType.Boolean, false, 0, "", null);
                AddDataField("Data zwolnienia", "DATA_ZWOLNIENIA", Galnevex.Library.EditorFieldType.Date, false, 0, "", null);
                AddDataField("Tryb zwolnienia", "ID_ZWOLNIENIE", new RodzajZwolnienia(), false, null, false);
                AddDataField("Podstawa prawna zwolnienia", "PODSTAWA_ZWOLNIENIA", Galnevex.Library.EditorFieldType.Description, false, 0, "", null);
                ValueChanged(this["ZWOLNIONY"]);
            }
        }

        /// <summary>
        /// Fills a new record. ID_ZATRUDNIENIE must already be set, because the end date, the
        /// visibility flag, the settlement defaults and the payment term all branch on it.
        /// </summary>
        protected override void SetDefault()
        {
            this["DATA_UMOWY"].Value = Now;
            // Defaults the start to the first day of the following month. AddMonths(1) handles
            // December by moving to January of the next year.
            this["DATA_ZATRUDNIENIA"].Value = new DateTime(DateTime.Now.AddMonths(1).Year, DateTime.Now.AddMonths(1).Month, 1);

            if (Umowa.OkresProbny(this["ID_ZATRUDNIENIE"].AsInt))
            {
                // Probation ends three months minus one day after the start. A start on the 1st
                // therefore ends on the last day of the third month.
                this["DATA_WYGASNIECIA"].Value = this["DATA_ZATRUDNIENIA"].AsDateTime.AddMonths(3).AddDays(-1.0);
            }
            else
            {
                if (Umowa.CzasOkreslony(this["ID_ZATRUDNIENIE"].AsInt))
                {
                    // A fixed-term contract defaults to one year minus one day. Indefinite and
                    // other kinds keep an empty end date.
                    this["DATA_WYGASNIECIA"].Value = this["DATA_ZATRUDNIENIA"].AsDateTime.AddYears(1).AddDays(-1.0);
                }
            }

            this["RODZAJ_WYNAGRODZENIA"].Value = RodzajWynagrodzenia.Miesieczne;
            this["ID_PLATNOSC"].Value = FormaPlatnosciWynagrodzenia.Przelew;

            // Default schedule is Monday to Friday, 8 hours from 08:00 to 16:00, with no weekend
            // work. These are the same values PrzeliczHarmonogramDlaEtatu produces for a full 1/1
            // time fraction.
            this["HARMONOGRAM_PONIEDZIALEK_G"].Value = 8;
            this["HARMONOGRAM_PONIEDZIALEK_M"].Value = 0;

            this["HARMONOGRAM_WTOREK_G"].Value = 8;
            this["HARMONOGRAM_WTOREK_M"].Value = 0;

            this["HARMONOGRAM_SRODA_G"].Value = 8;
            this["HARMONOGRAM_SRODA_M"].Value = 0;

            this["HARMONOGRAM_CZWARTEK_G"].Value = 8;
            this["HARMONOGRAM_CZWARTEK_M"].Value = 0;

            this["HARMONOGRAM_PIATEK_G"].Value = 8;
            this["HARMONOGRAM_PIATEK_M"].Value = 0;

            this["HARMONOGRAM_SOBOTA_G"].Value = 0;
            this["HARMONOGRAM_SOBOTA_M"].Value = 0;

            this["HARMONOGRAM_NIEDZIELA_G"].Value = 0;
            this["HARMONOGRAM_NIEDZIELA_M"].Value = 0;

            this["GODZINY_PONIEDZIALEK_START_G"].Value = 8;
            this["GODZINY_WTOREK_START_G"].Value = 8;
            this["GODZINY_SRODA_START_G"].Value = 8;
            this["GODZINY_CZWARTEK_START_G"].Value = 8;
            this["GODZINY_PIATEK_START_G"].Value = 8;
            this["GODZINY_SOBOTA_START_G"].Value = 0;
            this["GODZINY_NIEDZIELA_START_G"].Value = 0;

            this["GODZINY_PONIEDZIALEK_START_M"].Value = 0;
            this["GODZINY_WTOREK_START_M"].Value = 0;
            this["GODZINY_SRODA_START_M"].Value = 0;
            this["GODZINY_CZWARTEK_START_M"].Value = 0;
            this["GODZINY_PIATEK_START_M"].Value = 0;
            this["GODZINY_SOBOTA_START_M"].Value = 0;
            this["GODZINY_NIEDZIELA_START_M"].Value = 0;

            this["GODZINY_PONIEDZIALEK_KONIEC_G"].Value = 16;
            this["GODZINY_WTOREK_KONIEC_G"].Value = 16;
            this["GODZINY_SRODA_KONIEC_G"].Value = 16;
            this["GODZINY_CZWARTEK_KONIEC_G"].Value = 16;
            this["GODZINY_PIATEK_KONIEC_G"].Value = 16;
            this["GODZINY_SOBOTA_KONIEC_G"].Value = 0;
            this["GODZINY_NIEDZIELA_KONIEC_G"].Value = 0;

            this["GODZINY_PONIEDZIALEK_KONIEC_M"].Value = 0;
            this["GODZINY_WTOREK_KONIEC_M"].Value = 0;
            this["GODZINY_SRODA_KONIEC_M"].Value = 0;
            this["GODZINY_CZWARTEK_KONIEC_M"].Value = 0;
            this["GODZINY_PIATEK_KONIEC_M"].Value = 0;
            this["GODZINY_SOBOTA_KONIEC_M"].Value = 0;
            this["GODZINY_NIEDZIELA_KONIEC_M"].Value = 0;

            this["ANEKS"].Value = false;
            // Place of work is built from the company's town and address, joined by ", ". With
            // both settings empty it is just ", ".
            this["MIEJSCE"].Value = Settings.ReadString("DaneFirmy", "Miejscowosc", "") + ", " + Settings.ReadString("DaneFirmy", "Adres", "");

            // Full time 1/1 at 8:00 hours a day. This matches the default schedule above.
            this["ETAT"].Value = 1;
            this["ETAT_PRZEZ"].Value = 1;
            this["PELEN_ETAT"].Value = 8;
            this["PELEN_ETAT_MIN"].Value = 0;
            this["ILOSC_DNI_URLOPU"].Value = 26;
            this["UKRYJ_NA_LISCIE"].Value = false;

            // The end date is marked visible for every kind except indefinite contracts and
            // cooperating persons.
            this["WIDOCZNA_DATA_WYGASNIECIA"].Value = this["ID_ZATRUDNIENIE"].AsInt != RodzajZatrudnienia.CzasNieokreslony && !Umowa.OsobaWspolpracujaca(this["ID_ZATRUDNIENIE"].AsInt);
            this["PRZEDLUZENIE_URLOP"].Value = true;
            this["PRZEDLUZENIE_MIESIAC"].Value = true;
            // Settlement defaults are set last, so they see the final ID_ZATRUDNIENIE.
            UstawDomyslneParametryRozliczen();

            if (Umowa.Dzielo(this["ID_ZATRUDNIENIE"].AsInt))
            {
                this["TERMIN_PLATNOSCI"].Value = Settings.ReadInt("Preferencje", "TerminPlatnosci", 0);
            }
        }

        /// <summary>
        /// Presets the ZUS, PIT and PPK columns from the contract kind. umowaZlecenieZUS is always
        /// true for non-mandate kinds; for mandate contracts it follows the UmowaZlecenieZUS
        /// preference, which defaults to true.
        /// </summary>
        protected void UstawDomyslneParametryRozliczen()
        {
            int idZatrudnienie = this["ID_ZATRUDNIENIE"].AsInt;
            bool dzielo = Umowa.Dzielo(idZatrudnienie);
            bool zlecenia = Umowa.Zlecenia(idZatrudnienie);
            bool umowaZlecenieZUS = !zlecenia || Settings.ReadBool("Preferencje", "UmowaZlecenieZUS", true);

            // Order matters: the cooperating-person check comes before the mandate check, so a
            // kind matching both receives KodOsobaWspolpracujaca.
            if (Umowa.OsobaWspolpracujaca(idZatrudnienie))
            {
                this["KOD_UBEZPIECZENIA"].Value = KodOsobaWspolpracujaca;
            }
            else if (zlecenia)
            {
                this["KOD_UBEZPIECZENIA"].Value = KodZleceniobiorca;
            }
            else
            {
                this["KOD_UBEZPIECZENIA"].Value = KodPracownik;
            }

            this["ODPROWADZAJ_FEP"].Value = false;
            // For a mandate contract with the preference off, pension, disability, accident, FP
            // and FGSP are false, sickness and the tax-free amount are false, and health stays
            // true. For a contract for a specific work, every contribution flag is false.
            this["UWZGLEDNIJ_KWOTE_WOLNA"].Value = !zlecenia && !dzielo;
            this["UWZGLEDNIJ_FUNDUSZ_PRACY"].Value = !dzielo & umowaZlecenieZUS;
            this["UWZGLEDNIJ_FGSP"].Value = !dzielo & umowaZlecenieZUS;
            this["UWZGLEDNIJ_EMERYTALNE"].Value = !dzielo & umowaZlecenieZUS;
            this["UWZGLEDNIJ_RENTOWE"].Value = !dzielo & umowaZlecenieZUS;
            this["UWZGLEDNIJ_CHOROBOWE"].Value = !zlecenia && !dzielo;
            this["UWZGLEDNIJ_ZDROWOTNE"].Value = !dzielo;
            this["UWZGLEDNIJ_WYPADKOWE"].Value = !dzielo & umowaZlecenieZUS;
            this["MINIMALNA_PODSTAWA_CHOROBOWEGO"].Value = true;
            this["ZASILEK_PO14"].Value = false;

            this["PONIZEJ_PODATEK_ZRYCZALTOWANY"].Value = true;
            this["ID_KOSZT_UZYSKANIA"].Value = KosztUzyskania.Standardowe;
            // 100 means the whole pay is subject to the 50% cost rate. The field only takes effect
            // when ID_KOSZT_UZYSKANIA is a creator option, which is also when ValueChanged enables
            // it.
            this["PROCENT_TWORCA"].Value = 100;

            this["PROG_PODATKOWY"].Value = 0;
            this["ULGA_DLA_SREDNIEJ_RODZAJ"].Value = 0;
            this["KWOTA_ZMNIEJSZAJACA_PODATEK"].Value = 0;

            this["JEST_PPK"].Value = false;
            // The employee PPK percent defaults to 2 but stays unused while JEST_PPK is false.
            // AbsoluteValidation accepts only values strictly between 0 and 100.
            this["PPK_PRACOWNIK_PROCENT"].Value = 2;

            this["ZEROWY_PIT"].Value = false;
            this["PIT0_SENIOR"].Value = false;
            this["PRZENIESIENIE_PRAW"].Value = false;
        }

        /// <summary>
        /// Dispatches on the changed column. Each branch updates only fields derived from that one
        /// column.
        /// </summary>
        protected override void ValueChanged(EditorField editorField)
        {
            if (editorField.ColumnName == "KOD_ZAWODU")
            {
                string kod = editorField.AsString.Trim();

                // Short occupation codes are right-padded with zeros to six characters, for
                // example "1234" becomes "123400". Empty input and codes of six or more characters
                // are left unchanged.
                if ((kod.Length > 0) && (kod.Length < 6))
                {
                    // The padded value is written back into the field being handled. The finally
                    // block guarantees UnlockNotify runs even if the assignment throws.
                    LockNotify();

                    try
                    {
                        this["KOD_ZAWODU"].Value = kod.PadRight(6, '0');
                    }
                    finally
                    {
                        UnlockNotify();
                    }
                }
            }
            else if (editorField.ColumnName == "ID_PRACOWNIK")
            {
            }
            else if (editorField.ColumnName == "PELEN_ETAT_CZAS")
            {
                // The combined time must be split into PELEN_ETAT and PELEN_ETAT_MIN first,
                // because the schedule recalculation reads those two columns.
                ZapiszPelnyEtatCzas();
                PrzeliczHarmonogramDlaEtatu();
            }
            else if (editorField.ColumnName == "ETAT" || editorField.ColumnName == "ETAT_PRZEZ")
            {
                PrzeliczHarmonogramDlaEtatu();
            }
            else if (editorField.ColumnName == "RODZAJ_WYNAGRODZENIA")
            {
                // Value 1 enables the base pay and allowances, and value 2 enables only the hourly
                // rate. Any other value disables all five fields.
                base["PLACA_PODSTAWOWA"].Enabled = editorField.AsInt == 1;
                base["DODATEK1"].Enabled = editorField.AsInt == 1;
                base["DODATEK2"].Enabled = editorField.AsInt == 1;
                base["DODATEK3"].Enabled = editorField.AsInt == 1;
                base["STAWKA_GODZINOWA"].Enabled = editorField.AsInt == 2;
            }
            else if (editorField.ColumnName == "ZWOLNIONY")
            {
                base["DATA_ZWOLNIENIA"].Enabled = editorField.AsBoolean;
                base["ID_ZWOLNIENIE"].Enabled = editorField.AsBoolean;
                base["PODSTAWA_ZWOLNIENIA"].Enabled = editorField.AsBoolean;
            }
            else if (editorField.ColumnName == "KOD_UBEZPIECZENIA")
            {
                // The code helper decides which contributions apply to the chosen insurance code.
                // The results overwrite any manual ticks, and each write is skipped when that
                // checkbox is not on this form.
                bool podlegaUbezpieczeniom = kodTytuluUbezpieczenia.PodlegaUbezpieczeniomSpolecznym(editorField.AsString);
                UstawJesliNaFormularzu("UWZGLEDNIJ_EMERYTALNE", podlegaUbezpieczeniom);
                UstawJesliNaFormularzu("UWZGLEDNIJ_RENTOWE", podlegaUbezpieczeniom);
                UstawJesliNaFormularzu("UWZGLEDNIJ_CHOROBOWE", podlegaUbezpieczeniom);
                UstawJesliNaFormularzu("UWZGLEDNIJ_WYPADKOWE", podlegaUbezpieczeniom);
                UstawJesliNaFormularzu("UWZGLEDNIJ_ZDROWOTNE", kodTytuluUbezpieczenia.PodlegaUbezpieczeniuZdrowotnemu(editorField.AsString));
                UstawJesliNaFormularzu("ODPROWADZAJ_FEP", kodTytuluUbezpieczenia.JestFEP(editorField.AsString));
            }
            else if (editorField.ColumnName == "ID_KOSZT_UZYSKANIA")
            {
                // The creator percentage is editable only for cost options that
                // KosztUzyskania.Tworca accepts.
                WlaczJesliNaFormularzu("PROCENT_TWORCA", KosztUzyskania.Tworca(this["ID_KOSZT_UZYSKANIA"].AsInt));
            }
            else if (editorField.ColumnName == "JEST_PPK")
            {
                WlaczJesliNaFormularzu("PPK_PRACOWNIK_PROCENT", this["JEST_PPK"].AsBoolean);
            }
        }

        /// <summary>
        /// Wylicza dzienny czas pracy od poniedziałku do piątku z pełnego etatu proporcjonalnie do ułamka etatu
        /// i przesuwa godziny zakończenia pracy.
        /// </summary>
        private void PrzeliczHarmonogramDlaEtatu()
        {
            // Guards the division below. A zero denominator leaves the schedule untouched, and
            // AbsoluteValidation refuses to save it.
            int etatPrzez = this["ETAT_PRZEZ"].AsInt;
            if (etatPrzez == 0)
                return;

            int pelenEtatMin = this["PELEN_ETAT"].AsInt * 60 + this["PELEN_ETAT_MIN"].AsInt;
            // Integer division truncates. For example, 8:00 at 1/3 gives 480 × 1 / 3 = 160
            // minutes, or 2 h 40 min, and 1/2 gives 240 minutes, or 4 h 0 min.
            int minuty = pelenEtatMin * this["ETAT"].AsInt / etatPrzez;

            // Only weekdays are rewritten; Saturday and Sunday keep whatever hours they had.
            foreach (string dzien in new[] { "PONIEDZIALEK", "WTOREK", "SRODA", "CZWARTEK", "PIATEK" })
            {
                this["HARMONOGRAM_" + dzien + "_G"].Value = minuty / 60;
                this["HARMONOGRAM_" + dzien + "_M"].Value = minuty % 60;

                // Despite its name, start holds the end time: the day's start time plus the
                // computed minutes, wrapped past midnight. For example, 08:00 + 240 min gives
                // 12:00, and 22:00 + 240 min gives 1560 % 1440 = 120, which is 02:00.
                int start = (this["GODZINY_" + dzien + "_START_G"].AsInt * 60 + this["GODZINY_" + dzien + "_START_M"].AsInt + minuty) % (24 * 60);
                this["GODZINY_" + dzien + "_KONIEC_G"].Value = start / 60;
                this["GODZINY_" + dzien + "_KONIEC_M"].Value = start % 60;
            }

            // The schedule grid is reloaded so it shows the new values. Only the first section
            // holding that grid is reopened.
            foreach (Galnevex.Library.EditorSection sekcja in Sections)
            {
                if (sekcja.Grid is GridHarmonogramCzasuPracy)
                {
                    sekcja.Grid.Open();
                    break;
                }
            }
        }

        /// <summary>
        /// Opens the calculator editor on this contract. The fields are changed only when
        /// Controller.Open returns true.
        /// </summary>
        private void PrzeliczUmowaClick(object sender, EventArgs e)
        {
            Galnevex.Library.Editor editorPrzelicznik = new EditorPrzelicznikUmowy(this);
            if (Galnevex.Library.Controller.Open(editorPrzelicznik))
            {
                if (this["RODZAJ_WYNAGRODZENIA"].AsInt == RodzajWynagrodzenia.Godzinowe)
                {
                    // Hourly contracts receive the gross result as the hourly rate, and all others
                    // as the base pay, rounded to two decimal places. Refresh then redisplays the
                    // form.
                    this["STAWKA_GODZINOWA"].Value = Utils.Round2(((EditorPrzelicznikUmowy)editorPrzelicznik).Brutto);
                }
                else
                {
                    this["PLACA_PODSTAWOWA"].Value = Utils.Round2(((EditorPrzelicznikUmowy)editorPrzelicznik).Brutto);
                }

                this.Refresh();
            }
        }

        /// <summary>
        /// Checks run in order, and the first failing one sets message and returns false. Dates are
        /// compared without their time of day, so a start equal to the end or dismissal date
        /// passes.
        /// </summary>
        public override bool AbsoluteValidation(out string message)
        {
            message = "";

            DateTime data = this["DATA_ZATRUDNIENIA"].AsDateTime.Date;

            if (!this["DATA_WYGASNIECIA"].IsNull)
            {
                if (data > this["DATA_WYGASNIECIA"].AsDateTime.Date)
                {
                    message = "Data rozpoczęcia pracy nie może być późniejsza niż data zakończenia umowy.";
                    return false;
                }
            }

            // The dismissal date is checked only when ZWOLNIONY is set. A date left behind after
            // unticking it is ignored here.
            if (this["ZWOLNIONY"].AsBoolean && !this["DATA_ZWOLNIENIA"].IsNull)
            {
                if (data > this["DATA_ZWOLNIENIA"].AsDateTime.Date)
                {
                    message = "Data rozpoczęcia pracy nie może być późniejsza niż data zwolnienia.";
                    return false;
                }
            }

            // A zero numerator or denominator would make ETATOZN meaningless, and a zero
            // denominator would stop the schedule recalculation.
            if (this["ETAT"].AsInt == 0 || this["ETAT_PRZEZ"].AsInt == 0)
            {
                message = "W określeniu etatu nie może znajdować się zero.";
                return false;
            }

            // PPK is validated only when its checkbox exists on this form and is ticked. The
            // percent must then lie strictly between 0 and 100.
            if (this.PoleNaFormularzu("JEST_PPK") && this["JEST_PPK"].AsBoolean)
            {
                if (this["PPK_PRACOWNIK_PROCENT"].AsFloat <= 0f || this["PPK_PRACOWNIK_PROCENT"].AsFloat >= 100f)
                {
                    message = "Podano niewłaściwy procent odliczeń na Pracownicze Plany Kapitałowe.";
                    return false;
                }
            }

            return true;
        }

        protected override void SaveData()
        {
            // Read from the database before base.SaveData writes the row, so it holds the
            // previously stored employee. It is compared at the end to refresh that employee's
            // period as well.
            long idOld = Utils.ToLong(DataBase.SimpleSelect("ID_PRACOWNIK", "UMOWA", string.Format("ID_UMOWA = {0}", Id), "", ""));
            long idNew = this["ID_PRACOWNIK"].AsLong;

            // Repeated here so the hour and minute columns match the combined field even if its
            // change handler did not fire before saving.
            ZapiszPelnyEtatCzas();

            // Derived columns: ETATOZN is the fraction as text, for example "1 / 2". BRUTTO sums
            // the base pay and the three allowances, for example 4000 + 200 + 0 + 0 = 4200; the
            // hourly rate and the non-contribution amounts are not included.
            this["ETATOZN"].Value = string.Format("{0} / {1}", this["ETAT"].AsInt, this["ETAT_PRZEZ"].AsInt);
            this["BRUTTO"].Value = this["PLACA_PODSTAWOWA"].AsDecimal + this["DODATEK1"].AsDecimal + this["DODATEK2"].AsDecimal + this["DODATEK3"].AsDecimal;

            // For mandate contracts, preference 1 keeps months and clears weeks, and preference 0
            // keeps weeks and clears months. Any other kind clears both columns.
            if (Settings.ReadInt("Preferencje", "LiczenieWypowiedzeniaUmZlec", 0) == 1 || !Umowa.Zlecenia(this["ID_ZATRUDNIENIE"].AsInt))
            {
                this["TYGODNIE_WYPOWIEDZENIA"].Clear();
            }

            if (Settings.ReadInt("Preferencje", "LiczenieWypowiedzeniaUmZlec", 0) == 0 || !Umowa.Zlecenia(this["ID_ZATRUDNIENIE"].AsInt))
            {
                this["OKRES_WYPOWIEDZENIA"].Clear();
            }

            // Usuwanie ewentualnej obecności za okresy wcześniejsze niż umowa i ewentualnych obecności za okresy dłuższe niż umowa
            // (miało miejsce przy próbnych wydrukach kart badań lekarskich)
            DataBase.Command(string.Format("DELETE FROM OBECNOSC_DZIEN WHERE ID_OBECNOSC IN (SELECT ID_OBECNOSC FROM OBECNOSC WHERE ID_UMOWA = {0}) AND DATA < {1}", Id, Utils.ToOADateString(this["DATA_ZATRUDNIENIA"].AsDateTime.Date)));
            // Whole attendance and payroll months before the start month are deleted; the start
            // month itself is kept. The day rows are deleted first, while their OBECNOSC parents
            // still exist for the subquery to find.
            DataBase.Command(string.Format("DELETE FROM OBECNOSC WHERE ID_UMOWA = {0} AND (ROK < {1} OR ROK = {2} AND MIESIAC < {3})", Id, this["DATA_ZATRUDNIENIA"].AsDateTime.Year, this["DATA_ZATRUDNIENIA"].AsDateTime.Year, this["DATA_ZATRUDNIENIA"].AsDateTime.Month));
            DataBase.Command(string.Format("DELETE FROM WYPLATA WHERE ID_UMOWA = {0} AND (ROK < {1} OR ROK = {2} AND MIESIAC < {3})", Id, this["DATA_ZATRUDNIENIA"].AsDateTime.Year, this["DATA_ZATRUDNIENIA"].AsDateTime.Year, this["DATA_ZATRUDNIENIA"].AsDateTime.Month));

            // After deleting days before the start date, the start month's attendance is
            // recalculated from the remaining days, and then its payroll row. For example, a start
            // on the 15th keeps that month but drops its days 1 to 14.
            System.Data.DataRow obecnoscStart = DataBase.TopSelect("*", "OBECNOSC", string.Format("ID_UMOWA = {0} AND ROK = {1} AND MIESIAC = {2}", Id, this["DATA_ZATRUDNIENIA"].AsDateTime.Year, this["DATA_ZATRUDNIENIA"].AsDateTime.Month), "", "");
            if (obecnoscStart != null)
            {
                ObecnoscHelper.RecalkulujObecnosc(Utils.ToLong(obecnoscStart["ID_OBECNOSC"]));
                PrzeliczWyplateDlaObecnosci(obecnoscStart);
            }

            // Usuwanie ewentualnej obecności za okresy późniejsze niż zakończenie umowy
            if (!this["DATA_WYGASNIECIA"].IsNull)
            {
                // Mirrors the start-side cleanup: days after the end date and whole months after
                // the end month are deleted, then the end month is recalculated.
                DataBase.Command(string.Format("DELETE FROM OBECNOSC_DZIEN WHERE ID_OBECNOSC IN (SELECT ID_OBECNOSC FROM OBECNOSC WHERE ID_UMOWA = {0}) AND DATA > {1}", Id, Utils.ToOADateString(this["DATA_WYGASNIECIA"].AsDateTime.Date)));
                DataBase.Command(string.Format("DELETE FROM OBECNOSC WHERE ID_UMOWA = {0} AND (ROK > {1} OR ROK = {2} AND MIESIAC > {3})", Id, this["DATA_WYGASNIECIA"].AsDateTime.Year, this["DATA_WYGASNIECIA"].AsDateTime.Year, this["DATA_WYGASNIECIA"].AsDateTime.Month));
                DataBase.Command(string.Format("DELETE FROM WYPLATA WHERE ID_UMOWA = {0} AND (ROK > {1} OR ROK = {2} AND MIESIAC > {3})", Id, this["DATA_WYGASNIECIA"].AsDateTime.Year, this["DATA_WYGASNIECIA"].AsDateTime.Year, this["DATA_WYGASNIECIA"].AsDateTime.Month));

                System.Data.DataRow obecnoscEnd = DataBase.TopSelect("*", "OBECNOSC", string.Format("ID_UMOWA = {0} AND ROK = {1} AND MIESIAC = {2}", Id, this["DATA_WYGASNIECIA"].AsDateTime.Year, this["DATA_WYGASNIECIA"].AsDateTime.Month), "", "");
                if (obecnoscEnd != null)
                {
                    ObecnoscHelper.RecalkulujObecnosc(Utils.ToLong(obecnoscEnd["ID_OBECNOSC"]));
                    PrzeliczWyplateDlaObecnosci(obecnoscEnd);
                }
            }

            // Usuwanie ewentualnej obecności za okresy po zwolnieniu pracownika
            if (this["ZWOLNIONY"].AsBoolean && !this["DATA_ZWOLNIENIA"].IsNull)
            {
                // When the dismissal flag is set and a date is given, attendance and pay after the
                // dismissal date are cut the same way as after the end date. Both cuts may run;
                // the one with the earlier date wins.
                DataBase.Command(string.Format("DELETE FROM OBECNOSC_DZIEN WHERE ID_OBECNOSC IN (SELECT ID_OBECNOSC FROM OBECNOSC WHERE ID_UMOWA = {0}) AND DATA > {1}", Id, Utils.ToOADateString(this["DATA_ZWOLNIENIA"].AsDateTime.Date)));
                // Uses the same pattern as the end-date cleanup, keyed on the dismissal month.
                DataBase.Command(string.Format("DELETE FROM OBECNOSC WHERE ID_UMOWA = {0} AND (ROK > {1} OR ROK = {2} AND MIESIAC > {3})", Id, this["DATA_ZWOLNIENIA"].AsDateTime.Year, this["DATA_ZWOLNIENIA"].AsDateTime.Year, this["DATA_ZWOLNIENIA"].AsDateTime.Month));
                DataBase.Command(string.Format("DELETE FROM WYPLATA WHERE ID_UMOWA = {0} AND (ROK > {1} OR ROK = {2} AND MIESIAC > {3})", Id, this["DATA_ZWOLNIENIA"].AsDateTime.Year, this["DATA_ZWOLNIENIA"].AsDateTime.Year, this["DATA_ZWOLNIENIA"].AsDateTime.Month));

                System.Data.DataRow obecnoscZwolnienie = DataBase.TopSelect("*", "OBECNOSC", string.Format("ID_UMOWA = {0} AND ROK = {1} AND MIESIAC = {2}", Id, this["DATA_ZWOLNIENIA"].AsDateTime.Year, this["DATA_ZWOLNIENIA"].AsDateTime.Month), "", "");
                if (obecnoscZwolnienie != null)
                {
                    ObecnoscHelper.RecalkulujObecnosc(Utils.ToLong(obecnoscZwolnienie["ID_OBECNOSC"]));
                    PrzeliczWyplateDlaObecnosci(obecnoscZwolnienie);
                }
            }

            // For an annex, the amended contract is ended on the day before this one starts; a
            // start on the 1st ends it on the last day of the previous month. It is posted before
            // this record's own save.
            if (this["ANEKS"].AsBoolean)
            {
                System.Data.DataRow umowaAneksowana = DataBase.TopSelect("*", "UMOWA", string.Format("ID_UMOWA = {0}", this["ID_UMOWA_ANEKSOWANA"].AsLong), "", "");

                if (umowaAneksowana != null)
                {
                    umowaAneksowana.BeginEdit();
                    umowaAneksowana["DATA_WYGASNIECIA"] = this["DATA_ZATRUDNIENIA"].AsDateTime.AddDays(-1.0);
                    DataBase.Post(umowaAneksowana);
                }
            }

            // The employment-period updates below run after this save, so they see the new dates
            // and employee.
            base.SaveData();

            // Uaktualnienie okresu zatrudnienia pracownika
            PracownikZatrudnienie.Uaktualnij(idNew);

            // Przy zmianie pracownika uaktualnienie również okresu zatrudnienia poprzedniego pracownika
            if ((idOld != 0) && (idOld != idNew))
            {
                // When the contract was moved to another employee, the previous employee's
                // employment period is refreshed too.
                PracownikZatrudnienie.Uaktualnij(idOld);
            }
        }
    }
}
