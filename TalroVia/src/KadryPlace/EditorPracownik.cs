/*
 * Edits a PRACOWNIK record. Create builds the personal, address, contact and deadline sections,
 * and SetDefault fills a new record. ValueChanged fills address details from a postcode lookup,
 * reformats the bank account and derives the birth date from the start of the PESEL. One PESEL
 * decoder backs both validation methods, and License.IsTrial decides which of them runs the
 * checks: licensed use gets a plain error, trial use gets a message phrased as a question. After
 * the base save, the editor may offer to open a new contract editor for an employee who has no
 * UMOWA rows.
 */
using Galnevex.Library;
using System;

namespace TalroVia.KadryPlace
{
    public class EditorPracownik : Editor
    {
        /// <summary>
        /// When true, SaveData skips the question about adding a contract. The parameterless
        /// constructor passes false, so by default the question is asked.
        /// </summary>
        private bool pominPytanieOUmowePoZapisie;

        public EditorPracownik()
            : this(false)
        {
        }

        public EditorPracownik(bool pominPytanieOUmowePoZapisie)
		{
            this.pominPytanieOUmowePoZapisie = pominPytanieOUmowePoZapisie;

            TableName = "PRACOWNIK";
			DescriptionColumnName = "NAZWISKO";
			ImageFileName = "pracownicy.png";
		}

		public override void Create()
        {
            AddSection("Dane pracownika");
            // PESEL, NIP and KONTO use plain text fields under a trial license and hint field
            // types otherwise. This follows the same license split as the two validation methods.
            AddDataField("PESEL", "PESEL", License.IsTrial ? EditorFieldType.Text : EditorFieldType.TextWithPESELHint);
            AddDataField("NIP", "NIP", License.IsTrial ? EditorFieldType.Text : EditorFieldType.TextWithNIPPZPOSSHint);
            AddDataField("Nazwisko", "NAZWISKO", EditorFieldType.Text, true);
            AddDataField("Imię", "IMIE", EditorFieldType.Text, true);
            AddDataField("Drugie imię", "IMIE2");
            AddDataField("Imię ojca", "IMIE_OJCA", EditorFieldType.Text, true);
            AddDataField("Imię matki", "IMIE_MATKI", EditorFieldType.Text, true);
            AddDataField(
                "Data urodzenia",
                "DATA_URODZENIA",
                EditorFieldType.Date,
                true);
            AddDataField(
                "Rodzaj dokumentu tożsamości",
                "RODZAJ_DOKUMENTU",
                new DokumentTozsamosci(),
                true,
                null,
                false);
            AddDataField("Numer dokumentu", "NUMER_DOKUMENTU");
            // Uses the same argument pattern as the URZAD_SKARBOWY lookup below, with KRAJ as the
            // table. SetDefault preselects the KRAJ row whose NAZWA is Polska.
            AddDataField("Kraj wydania dokumentu", "ID_KRAJ", "ID_KRAJ", "NAZWA", "KRAJ", "", "NAZWA", true);
            AddDataField("Numer rachunku bankowego", "KONTO", License.IsTrial ? EditorFieldType.Text : EditorFieldType.TextWithIBANHint);
            AddDataField(
                "Urząd skarbowy",
                "ID_URZAD_SKARBOWY",
                "ID_URZAD_SKARBOWY",
                "NAZWA",
                "URZAD_SKARBOWY",
                "",
                "NAZWA",
                true);

            AddSection("Adresy");
            // Each of the three address blocks has its own postcode field. ValueChanged maps each
            // postcode column to the city, gmina, powiat and voivodeship columns with the same
            // prefix.
            AddSeparator("Adres zameldowania");
            AddDataField("Ulica, nr budynku, nr lokalu", "ADRES");
            AddDataField("Kod pocztowy", "KOD_POCZTOWY", EditorFieldType.PostCode, false, 0);
            AddDataField("Miejscowość", "MIEJSCOWOSC", EditorFieldType.City, false, 0);
            AddDataField("Gmina", "GMINA");
            AddDataField("Powiat", "POWIAT");
            AddDataField("Województwo", "WOJEWODZTWO", new Wojewodztwa(), false);
            AddSeparator("Adres zamieszkania");
            AddDataField("Ulica, nr budynku, nr lokalu", "ZAMIESZKANIE_ADRES");
            AddDataField("Kod pocztowy", "ZAMIESZKANIE_KOD_POCZTOWY", EditorFieldType.PostCode, false, 0);
            AddDataField("Miejscowość", "ZAMIESZKANIE_MIEJSCOWOSC", EditorFieldType.City, false, 0);
            AddDataField("Gmina", "ZAMIESZKANIE_GMINA");
            AddDataField("Powiat", "ZAMIESZKANIE_POWIAT");
            AddDataField("Województwo", "ZAMIESZKANIE_WOJEWODZTWO", new Wojewodztwa(), false);
            AddSeparator("Adres do korespondencji");
            AddDataField("Ulica, nr budynku, nr lokalu", "KORESPONDENCJA_ADRES");
            AddDataField(
                "Kod pocztowy",
                "KORESPONDENCJA_KOD_POCZTOWY",
                EditorFieldType.PostCode,
                false,
                0);
            AddDataField("Miejscowość", "KORESPONDENCJA_MIEJSCOWOSC", EditorFieldType.City, false, 0);
            AddDataField("Gmina", "KORESPONDENCJA_GMINA");
            AddDataField("Powiat", "KORESPONDENCJA_POWIAT");
            AddDataField("Województwo", "KORESPONDENCJA_WOJEWODZTWO", new Wojewodztwa(), false);

            AddSection("Dane kontaktowe");
            AddDataField("Telefon", "TELEFON");
            AddDataField("E-mail", "EMAIL", EditorFieldType.Email);

            AddSection("Terminy");
            AddDataField("Termin kolejnego szkolenia BHP", "DATA_BHP", EditorFieldType.Date);
            AddDataField("Termin kolejnego badania okresowego", "DATA_BADANIA", EditorFieldType.Date);
        }

        protected override void SetDefault()
        {
            // Several columns set here have no field added in Create, such as ZATRUDNIONY,
            // ILOSC_DNI_URLOPU and the tax and insurance settings. For a new record, this is the
            // only place this editor gives them values.
            this["DATA_URODZENIA"].Value = new DateTime(1990, 1, 1);
            this["DATA_BADANIA"].Value = Now;
            this["DATA_BHP"].Value = Now;
            this["RODZAJ_DOKUMENTU"].Value = DokumentTozsamosci.DowodOsobisty;
            // The country is looked up by the literal name Polska, so renaming that KRAJ row
            // changes what this default finds.
            this["ID_KRAJ"].Value = DataBase.SimpleSelect("ID_KRAJ", "KRAJ", "NAZWA = 'Polska'");
            this["ZATRUDNIONY"].Value = false;
            this["ILOSC_DNI_URLOPU"].Value = 26;
            this["KOD_UBEZPIECZENIA"].Value = "011000";
            this["UWZGLEDNIJ_KWOTE_WOLNA"].Value = true;
            this["MINIMALNA_PODSTAWA_CHOROBOWEGO"].Value = true;
            this["ID_KOSZT_UZYSKANIA"].Value = 2;
            this["PROG_PODATKOWY"].Value = 0;
            this["KWOTA_ZMNIEJSZAJACA_PODATEK"].Value = 0;
            this["PPK_PRACOWNIK_PROCENT"].Value = 2;
            this["ULGA_DLA_SREDNIEJ_RODZAJ"].Value = 0;
        }

        protected override void ValueChanged(EditorField editorField)
        {
            // The lookup runs for any of the three postcode columns. Its result is applied only
            // when it is non-null and has a non-empty City, so an unknown code leaves the address
            // fields as typed.
            if (editorField.ColumnName == "KOD_POCZTOWY" || editorField.ColumnName == "ZAMIESZKANIE_KOD_POCZTOWY" || editorField.ColumnName == "KORESPONDENCJA_KOD_POCZTOWY")
            {
                PostCode postcode = new REST().PostCode(editorField.Value.ToString());
                if (postcode != null && Utils.ToString(postcode.City) != "")
                {
                    // The changed column decides which address block is overwritten. All four
                    // fields of that block are replaced, including any the user entered by hand.
                    if (editorField.ColumnName == "KOD_POCZTOWY")
                    {
                        this["MIEJSCOWOSC"].Value = postcode.City;
                        this["GMINA"].Value = postcode.Community;
                        this["POWIAT"].Value = postcode.County;
                        this["WOJEWODZTWO"].Value = postcode.Voivodeship;
                    }
                    else if (editorField.ColumnName == "ZAMIESZKANIE_KOD_POCZTOWY")
                    {
                        this["ZAMIESZKANIE_MIEJSCOWOSC"].Value = postcode.City;
                        this["ZAMIESZKANIE_GMINA"].Value = postcode.Community;
                        this["ZAMIESZKANIE_POWIAT"].Value = postcode.County;
                        this["ZAMIESZKANIE_WOJEWODZTWO"].Value = postcode.Voivodeship;
                    }
                    else if (editorField.ColumnName == "KORESPONDENCJA_KOD_POCZTOWY")
                    {
                        this["KORESPONDENCJA_MIEJSCOWOSC"].Value = postcode.City;
                        this["KORESPONDENCJA_GMINA"].Value = postcode.Community;
                        this["KORESPONDENCJA_POWIAT"].Value = postcode.County;
                        this["KORESPONDENCJA_WOJEWODZTWO"].Value = postcode.Voivodeship;
                    }
                }
            }
            else if (editorField.ColumnName == "KONTO")
            {
                // The stored account number is replaced by its Utils.FormatIBAN form whenever the
                // field changes.
                this["KONTO"].Value = Utils.FormatIBAN(this["KONTO"].AsString);
            }
            else if (editorField.ColumnName == "PESEL" && editorField.AsString.Length >= 6 && TryGetBirthDateFromPesel(this["PESEL"].AsString, out DateTime dateOfBirth))
            {
                // This runs only when the PESEL has at least six characters and they decode to a
                // real date. Otherwise the birth date keeps its current value.
                this["DATA_URODZENIA"].Value = dateOfBirth;
            }
        }

        /// <summary>
        /// Reads characters 1-2 as the year, 3-4 as the month and 5-6 as the day, where the month's
        /// range also selects the century. Returns false with DateTime.MinValue for null, blank or
        /// short input, or when the decoded parts are not a valid date.
        /// </summary>
        private static bool TryGetBirthDateFromPesel(string pesel, out DateTime dataUrodzenia)
        {
            dataUrodzenia = DateTime.MinValue;
            if (string.IsNullOrWhiteSpace(pesel) || pesel.Length < 6)
            {
                return false;
            }

            int year = Utils.ToInt(pesel.Substring(0, 2));
            int month = Utils.ToInt(pesel.Substring(2, 2));
            int day = Utils.ToInt(pesel.Substring(4, 2));

            // Month ranges select the century: 81-92 gives the 1800s, 61-72 the 2200s, 41-52 the
            // 2100s and 21-32 the 2000s, and anything else is taken as the 1900s. Example:
            // "022315" gives month 23-20=3 and year 2+2000, which is 15 March 2002. "020315" gives
            // 15 March 1902.
            if (month >= 81 && month <= 92)
            {
                month -= 80;
                year += 1800;
            }
            else if (month >= 61 && month <= 72)
            {
                month -= 60;
                year += 2200;
            }
            else if (month >= 41 && month <= 52)
            {
                month -= 40;
                year += 2100;
            }
            else if (month >= 21 && month <= 32)
            {
                month -= 20;
                year += 2000;
            }
            else
            {
                // Months outside 1-12 that reach this branch, such as 35 or 95, stay unadjusted
                // and are rejected by the DateTime constructor below.
                year += 1900;
            }

            // The DateTime constructor throws for month 0, day 0 or a day past the end of the
            // month, such as 31 April. The catch turns that into false.
            try
            {
                dataUrodzenia = new DateTime(year, month, day);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Under a full license, a non-empty trimmed PESEL must pass Utils.IsPESEL and must decode
        /// to the same date as DATA_URODZENIA. An empty PESEL always passes, and under a trial
        /// license this method always returns true.
        /// </summary>
        public override bool AbsoluteValidation(out string message)
        {
            message = "";

            if (!License.IsTrial)
            {
                string pesel = this["PESEL"].AsString.Trim();
                if (!string.IsNullOrEmpty(pesel))
                {
                    if (!Utils.IsPESEL(pesel) || !TryGetBirthDateFromPesel(pesel, out DateTime dataUrodzeniaPrzezPesel))
                    {
                        message = "Nieprawidłowy numer PESEL.";
                        return false;
                    }

                    // Only the date parts are compared, so a time of day stored in DATA_URODZENIA
                    // cannot cause a mismatch.
                    if (dataUrodzeniaPrzezPesel.Date != this["DATA_URODZENIA"].AsDateTime.Date)
                    {
                        message = "Niezgodność numeru PESEL z datą urodzenia.";
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Under a trial license this runs the same checks, in the same order, as
        /// AbsoluteValidation. The difference is that its messages ask whether to save anyway.
        /// Under a full license it always returns true.
        /// </summary>
        public override bool ConditionalValidation(out string message)
        {
            message = "";

            if (License.IsTrial)
            {
                string pesel = this["PESEL"].AsString.Trim();
                if (!string.IsNullOrEmpty(pesel))
                {
                    if (!Utils.IsPESEL(pesel) || !TryGetBirthDateFromPesel(pesel, out DateTime dataUrodzeniaPrzezPesel))
                    {
                        message = "Nieprawidłowy numer PESEL. Czy mimo to chcesz zapisać pracownika?";
                        return false;
                    }

                    if (dataUrodzeniaPrzezPesel.Date != this["DATA_URODZENIA"].AsDateTime.Date)
                    {
                        message = "Niezgodność numeru PESEL z datą urodzenia. Czy mimo to chcesz zapisać pracownika?";
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// base.SaveData runs first, and then the UMOWA count for this Id decides whether to ask.
        /// The question is skipped when the constructor flag is set or when at least one contract
        /// exists.
        /// </summary>
        protected override void SaveData()
        {
            base.SaveData();

            if (!pominPytanieOUmowePoZapisie && DataFunctions.Count("UMOWA", string.Format("ID_PRACOWNIK = {0}", Id)) == 0 && Controller.QuestionYesNo("Pracownik nie ma jeszcze żadnych umów. Czy chcesz dodać umowę?"))
            {
                // A yes answer opens EditorUmowaNowa for the same employee Id through
                // Controller.Insert.
                Controller.Insert(new EditorUmowaNowa(Id));
            }
        }
    }
}
