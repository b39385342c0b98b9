using System;
using System.Threading;
using Galnevex.Library;

namespace TalroVia.Faktura
{
    /// <summary>
    /// <para>
    /// Edytor o nazwie "Kontrahenci".
    /// Ten edytor umożliwia edytowanie informaci o kontrahencie w tabeli KONTRAHENT.
    /// </para>
    /// <para>
    /// Pola edytora - poniżej w kolejności z których kolumn pochodzą dane.
    /// "Rodzaj kontrahenta" - w tym polu wybieramy rodzaj kontrahenta; (tabela: KONTRAHENT, kolumna: ID_KONTRAHENT_KATEGORIA);
    /// "NIP" - do tego pola wpisujemy NIP kontrahenta; (tabela: KONTRAHENT, kolumna: NIP);
    /// "PESEL" - do tego pola wpisujemy PESEL kontrahenta; (tabela: KONTRAHENT, kolumna: PESEL);
    /// "Identyfikator" - do tego pola wpisujemy identyfikator kontrahenta; (tabela: KONTRAHENT, kolumna: IDENTYFIKATOR);
    /// "Nazwa firmy (lub imię i nazwisko)" - do tego pola wpisujemy nazwę kontrahenta; (tabela: KONTRAHENT, kolumna: NAZWA);
    /// "Ulica, nr budynku, nr lokalu" - do tego pola wpisujemy ulicę, numer budynku, numer lokalu kontrahenta; (tabela: KONTRAHENT, kolumna: ADRES);
    /// "Kod pocztowy" - do tego pola wpisujemy kod pocztowy kontrahenta; (tabela: KONTRAHENT, kolumna: KOD);
    /// "Miejscowość" - do tego pola wpisujemy miejscowość kontrahenta; (tabela: KONTRAHENT, kolumna: MIEJSCOWOSC);
    /// "Kraj" - do tego pola wpisujemy kraj kontrahenta; (tabela: KONTRAHENT, kolumna: ID_KRAJ);
    /// "GLN" - do tego pola wpisujemy numer GLN kontrahenta (jak dostaniemy od kontrahenta nie zmieniamy!); (tabela: KONTRAHENT, kolumna: GLN);
    /// "Numer rachunku bankowego" - do tego pola wpisujemy konto bankowe kontrahenta; (tabela: KONTRAHENT, kolumna: KONTO);
    /// "Nazwa adresata" - do tego pola wpisujemy nazwę adresata kontrahenta - tej nazwy używamy na wysyłanych dokumentach magazynowych; (tabela: KONTRAHENT, kolumna: ADRESAT_NAZWA);
    /// "Ulica, nr budynku, nr lokalu" - do tego pola wpisujemy ulicę, numer budynku, numer lokalu adresata kontrahenta; (tabela: KONTRAHENT, kolumna: ADRESAT_ADRES);
    /// "Kod pocztowy" - do tego pola wpisujemy kod pocztowy adresata kontrahenta; (tabela: KONTRAHENT, kolumna: ADRESAT_KOD);
    /// "Miejscowość" - do tego pola wpisujemy miejscowość adresata kontrahenta; (tabela: KONTRAHENT, kolumna: ADRESAT_MIEJSCOWOSC);
    /// "Kraj" - do tego pola wpisujemy kraj adresata kontrahenta; (tabela: KONTRAHENT, kolumna: ID_ADRESAT_KRAJ);
    /// "GLN" - do tego pola wpisujemy GLN adresata kontrahenta; (tabela: KONTRAHENT, kolumna: ADRESAT_GLN);
    /// "Osoba kontaktowa" - do tego pola wpisujemy nazwę osoby kontaktowej kontrahenta; (tabela: KONTRAHENT, kolumna: OSOBA_KONTAKTOWA);
    /// "Telefon" - do tego pola wpisujemy numer telefonu kontrahenta; (tabela: KONTRAHENT, kolumna: TELEFON);
    /// "Faks" - do tego pola wpisujemy numer faksu kontrahenta; (tabela: KONTRAHENT, kolumna: FAKS);
    /// "E-mail" - do tego pola wpisujemy adres e-mail kontrahenta; (tabela: KONTRAHENT, kolumna: EMAIL);
    /// "www" - do tego pola wpisujemy adres strony www kontrahenta; (tabela: KONTRAHENT, kolumna: WWW);
    /// "Jednostka samorządu terytorialnego" - zaznaczenie tego pola przy kontrahencie wskazuje, że jest on jednostką samorządu terytorialnego; (tabela: KONTRAHENT, kolumna: JST);
    /// "Członek grupy VAT" - zaznaczenie tego pola przy kontrahencie wskazuje, że jest on członkiem grupy VAT; (tabela: KONTRAHENT, kolumna: GRUPA_VAT);
    /// "Podmiot powiązany" - zaznaczenie tego pola przy kontrahencie wskazuje, że jest on podmiotem powiązanym; (tabela: KONTRAHENT, kolumna: PODMIOT_POWIAZANY);
    /// "Rodzaj stosowanej ceny" - w tym polu określamy, któren z cen kartoteki towarowej program wstawi do faktur dla kontrahenta; (tabela: KONTRAHENT, kolumna: CENA);
    /// "Rabat dla kontrahenta [%]" - do tego pola wpisujemy rabat kontrahenta; (tabela: KONTRAHENT, kolumna: RABAT);
    /// "Forma płatności" - do tego pola wpisujemy zasadniczą formę płatności kontrahenta; (tabela: KONTRAHENT, kolumna: ID_PLATNOSC);
    /// "Liczba dni terminu płatności" - do tego pola wpisujemy zasadniczą liczbę dni terminu płatności, od chwili wystawienia faktury, jakie mają na zapłatę należności, kontrahenta; (tabela: KONTRAHENT, kolumna: TERMIN_PLATNOSCI);
    /// "Indywidualne konto do wpłat" - w tym polu można określić inne niż firmowe, konto które obsługuje należności od kontrahenta; (tabela: KONTRAHENT, kolumna: KONTO_INDYWIDUALNE);
    /// "Stosuj podzieloną płatność" - zaznaczenie tego pola przy kontrahencie wskazuje, że stosujemy wobec niego podzieloną płatność; (tabela: KONTRAHENT, kolumna: SPLIT_PAYMENT);
    /// "Zakupy od kontrahenta podlegają FOR" - zaznaczenie tego pola przy kontrahencie wskazuje, że zakupy od niego podlegają FOR; (tabela: KONTRAHENT, kolumna: PODLEGA_FOR);
    /// "Uwagi" - do tego pola wpisujemy uwagi (tabela: KONTRAHENT, kolumna: UWAGI);
    /// </para>
    /// </summary>
    public class EditorKontrahent : Editor
    {
        /// <summary>
        /// Description comes from NAZWA; the category id is kept as a save field.
        /// </summary>
        public EditorKontrahent()
        {
            // Tabela na której będzie operować edytor.
            TableName = "KONTRAHENT";

            // Nazwa kolumny która będzie używana jako opis rekordu.
            DescriptionColumnName = "NAZWA";

            // Ścieżka do grafiki do wyświetlania tego edytora.
            ImageFileName = "kontrahenci.png";

            // ID_KONTRAHENT_KATEGORIA is registered as a field to keep when saving.
            SetSaveFields("ID_KONTRAHENT_KATEGORIA");
        }

        /// <summary>
        /// Tworzenie zestawu pól do edycji. Sekcji. Zestawu ustawień edytora.
        /// </summary>
        public override void Create()
        {
            AddSection("Dane firmy");

            // Category is a required lookup: it stores the id and shows IDENTYFIKATOR from
            // KONTRAHENT_KATEGORIA, picked with BrowserKontrahenciRodzaje.
            AddDataField("Rodzaj kontrahenta", "ID_KONTRAHENT_KATEGORIA", "ID_KONTRAHENT_KATEGORIA", "IDENTYFIKATOR", "KONTRAHENT_KATEGORIA", "", "", true, typeof(BrowserKontrahenciRodzaje), "ID_KONTRAHENT_KATEGORIA");
            // NIP is plain text so foreign tax numbers can be entered; AbsoluteValidation checks
            // the Polish format.
            AddDataField("NIP", "NIP", EditorFieldType.String);
            AddDataField("PESEL", "PESEL", EditorFieldType.PESEL);

            // Same setting as in the browser: the identifier field exists only for
            // "StarzyKontrahenci", and is then required.
            if (Settings.ReadBool("Ogolne", "StarzyKontrahenci", false))
            {
                AddDataField("Identyfikator", "IDENTYFIKATOR", EditorFieldType.String, true);
            }

            AddDataField("Nazwa firmy (lub imię i nazwisko)", "NAZWA", EditorFieldType.Memo, true);
            AddDataField("Ulica, nr budynku, nr lokalu", "ADRES", EditorFieldType.String);
            AddDataField("Kod pocztowy", "KOD", EditorFieldType.PostCode);
            AddDataField("Miejscowość", "MIEJSCOWOSC", EditorFieldType.City);
            AddDataField("Kraj", "ID_KRAJ", "ID_KRAJ", "NAZWA", "KRAJ", "", "NAZWA");
            // GLN fields take at most 13 characters.
            AddDataField("GLN", "GLN", EditorFieldType.String, false, 13);
            AddDataField("Numer rachunku bankowego", "KONTO", EditorFieldType.IBAN);

            AddSection("Dane adresowe");

            AddDataField("Nazwa adresata", "ADRESAT_NAZWA", EditorFieldType.String);
            AddDataField("Ulica, nr budynku, nr lokalu", "ADRESAT_ADRES", EditorFieldType.String);
            AddDataField("Kod pocztowy", "ADRESAT_KOD", EditorFieldType.PostCode);
            AddDataField("Miejscowość", "ADRESAT_MIEJSCOWOSC", EditorFieldType.City);
            AddDataField("Kraj", "ID_ADRESAT_KRAJ", "ID_KRAJ", "NAZWA", "KRAJ", "", "NAZWA");
            AddDataField("GLN", "ADRESAT_GLN", EditorFieldType.String, false, 13);

            AddSection("Dane kontaktowe");

            AddDataField("Osoba kontaktowa", "OSOBA_KONTAKTOWA", EditorFieldType.String);
            AddDataField("Telefon", "TELEFON", EditorFieldType.String);
            AddDataField("Faks", "FAKS", EditorFieldType.String);
            AddDataField("E-mail", "EMAIL", EditorFieldType.EMail);
            AddDataField("www", "WWW", EditorFieldType.String);

            AddSection("Indywidualne ustawienia");
            AddDataField("Jednostka samorządu terytorialnego", "JST", EditorFieldType.Bool);
            AddDataField("Członek grupy VAT", "GRUPA_VAT", EditorFieldType.Bool);
            AddDataField("Podmiot powiązany", "PODMIOT_POWIAZANY", EditorFieldType.Bool);

            AddDataField("Rodzaj stosowanej ceny", "CENA", new RodzajeDefiniowanychCen(), false);
            AddDataField("Rabat dla kontrahenta [%]", "RABAT", EditorFieldType.Percent);
            AddDataField("Forma płatności", "ID_PLATNOSC", "ID_PLATNOSC", "IDENTYFIKATOR", "PLATNOSC", "", "IDENTYFIKATOR", false, typeof(BrowserFormyPlatnosci), "ID_PLATNOSC");
            AddDataField("Liczba dni terminu płatności", "TERMIN_PLATNOSCI", EditorFieldType.Integer);
            AddDataField("Indywidualne konto do wpłat", "KONTO_INDYWIDUALNE", EditorFieldType.IBAN);
            AddDataField("Stosuj podzieloną płatność", "SPLIT_PAYMENT", EditorFieldType.Bool);
            AddDataField("Zakupy od kontrahenta podlegają FOR", "PODLEGA_FOR", EditorFieldType.Bool);

            // The price list section shows only with warehouse sales.
            if (Faktura.JestSprzedazMagazyn)
            {
                AddSection("Cennik", new BrowserCenniki(), false);
            }

            AddSection("Uwagi");
            AddDataField("Uwagi", "UWAGI", EditorFieldType.Memo);
            AddSectionAttributes();
        }

        /// <summary>
        /// Looks up the KRAJ row whose name matches "Polska"; used as the default country and for
        /// NIP and postal code checks.
        /// </summary>
        object PolskaID()
        {
            return DataBase.SimpleSelect("ID_KRAJ", "KRAJ", DataFunctions.Like("NAZWA", "Polska"));
        }

        /// <summary>
        /// New records start in Poland, with category 1000 when none was given, neither supplier
        /// nor buyer, no split payment, not related, and price type 1.
        /// </summary>
        protected override void SetDefault()
        {
            this["ID_KRAJ"].Value = PolskaID();

            if (this["ID_KONTRAHENT_KATEGORIA"].AsInt == 0)
            {
                this["ID_KONTRAHENT_KATEGORIA"].Value = 1000;
            }

            this["RODZAJ_DOSTAWCA"].Value = false;
            this["RODZAJ_ODBIORCA"].Value = false;
            this["SPLIT_PAYMENT"].Value = false;
            this["PODMIOT_POWIAZANY"].Value = false;

            this["CENA"].Value = 1;
        }

        protected override void ValueChanged(EditorField editorField)
        {
            base.ValueChanged(editorField);

            // The company lookup by NIP runs on a separate thread so the editor does not wait for
            // the service.
            if (editorField.ColumnName == "NIP")
            {
                Controller.Thread((ThreadStart)delegate
                {
                    Company ret = new REST().Company(editorField.Value.ToString());

                    // A found company (Status other than -1) fills name, address, contact and
                    // account and sets the country to Poland, overwriting what was typed.
                    if (ret != null && ret.Status != -1)
                    {
                        this["NAZWA"].Value = ret.Nazwa;
                        this["ADRES"].Value = ret.Adres;
                        this["KOD"].Value = ret.KodPocztowy;
                        this["MIEJSCOWOSC"].Value = ret.Miejscowosc;
                        this["TELEFON"].Value = ret.Telefon1;
                        this["EMAIL"].Value = ret.Email;
                        this["WWW"].Value = ret.www;
                        this["KONTO"].Value = ret.Konto;

                        this["ID_KRAJ"].Value = PolskaID();

                        Refresh();
                    }
                    else
                    {
                        // Otherwise the country is taken from KRAJ by the SKROT returned by
                        // Utils.GetCountry for the typed value.
                        this["ID_KRAJ"].Value = Utils.ToDBValue(DataBase.SimpleSelect("ID_KRAJ", "KRAJ", DataFunctions.WhereEquals("SKROT", Utils.GetCountry(editorField.Value.ToString()))));

                        Refresh();
                    }
                });
            }
            else if (editorField.ColumnName == "KOD")
            {
                // Postal code lookup runs on the editor's own thread; the city and Poland as
                // country are set only when a non-empty city comes back, otherwise the fields stay
                // as they were.
                PostCode ret = new REST().PostCode(editorField.Value.ToString());

                if (ret != null && Utils.ToString(ret.City) != "")
                {
                    this["MIEJSCOWOSC"].Value = ret.City;
                    this["ID_KRAJ"].Value = PolskaID();
                }
            }
            else if (editorField.ColumnName == "ADRESAT_KOD")
            {
                PostCode ret = new REST().PostCode(editorField.Value.ToString());

                if (ret != null && Utils.ToString(ret.City) != "")
                {
                    this["ADRESAT_MIEJSCOWOSC"].Value = ret.City;
                    this["ID_ADRESAT_KRAJ"].Value = PolskaID();
                }
            }
            else if (editorField.ColumnName == "KONTO")
            {
                // Account numbers are reformatted by Utils.FormatIBAN after each change.
                this["KONTO"].Value = Utils.FormatIBAN(this["KONTO"].AsString);
            }
            else if (editorField.ColumnName == "KONTO_INDYWIDUALNE")
            {
                this["KONTO_INDYWIDUALNE"].Value = Utils.FormatIBAN(this["KONTO_INDYWIDUALNE"].AsString);
            }
        }

        /// <summary>
        /// Returns false with a message for the first failed rule; checks run in order NIP format,
        /// duplicate NIP, discount range.
        /// </summary>
        public override bool AbsoluteValidation(out string message)
        {
            message = "";

            // Jeżeli NIP nie jest poprawnym NIP-em polskim.
            if (this["NIP"].AsString.Length > 0 && Utils.IsNIPIdWew(this["NIP"].AsString) == false)
            {
                // A NIP failing Utils.IsNIPIdWew is rejected only for Poland or no country (id 0);
                // foreign partners may keep any tax number.
                if (this["ID_KRAJ"].AsLong == Utils.ToLong(PolskaID()) || this["ID_KRAJ"].AsLong == 0)
                {
                    message = "Nieprawidłowy NIP w polu \"NIP\".";
                    return false;
                }
            }

            // Duplicate NIP is checked only when adding and only with "KontrahentNiePowtarzajNIP";
            // an empty NIP is never checked.
            if (EditorMode == EditorMode.AddRecord && this["NIP"].AsString.Length > 0 && Settings.ReadBool("Kontrahenci", "KontrahentNiePowtarzajNIP", false))
            {
                if (DataBase.TopSelect("NIP", "KONTRAHENT", DataFunctions.WhereEquals("NIP", this["NIP"].AsString)) != null)
                {
                    message = "W bazie danych znajduje się już kontrahent o numerze NIP \"" + this["NIP"].AsString + "\".";
                    return false;
                }
            }

            // Discount must be in the range 0 to below 100, so 99.9 passes and 100 fails.
            if (this["RABAT"].AsFloat < 0)
            {
                message = "Rabat dla kontrahenta nie może być ujemny.";
                return false;
            }

            if (this["RABAT"].AsFloat >= 100)
            {
                message = "Rabat dla kontrahenta nie może być większy niż 100%.";
                return false;
            }

            return true;
        }

        /// <summary>
        /// After saving, with automatic posting on, the partner is also written to the accounting
        /// through Ksiegowanie.
        /// </summary>
        protected override void SaveData()
        {
            base.SaveData();

            if (Settings.ReadBool("Ksiegowanie", "AutomatycznaKsiegowanie", false))
            {
                Ksiegowanie.ZapiszKontrahenta(Id);
            }
        }
    }
}
