using System;
using System.Diagnostics;
using Galnevex.Library;

namespace TalroVia.Faktura
{
    /// <summary>
    /// <para>
    /// Okno śledzące "Kontrahenci".
    /// Za pomocą tego śledzącego można tworzyć, sortować, usuwać i edytować kontrahentów.
    /// Śledzący ma drzewo rodzajów kontrahentów.
    /// Dodatkowym opcją śledzącego jest "E-mail" ("M,Control").
    /// Dodatkowym opcją śledzącego jest "www" ("W,Control").
    /// Dodatkowym opcją śledzącego jest "Weryfikuj" ("L,Control").
    /// Dodatkowym opcją śledzącego jest wydruk "Potwierdzenie salda".
    /// Śledzący ma podgląd z dodatkowymi (wewnętrznymi) śledzącymi:
    /// "Dokumenty" lub "Faktury" (klasa: BrowserDokumenty),
    /// "Pozycje do faktury" (klasa: BrowserKontrahentPozycje),
    /// "Należności" (klasa: BrowserNaleznosci),
    /// "Zobowiązania" (klasa: BrowserZobowiazania),
    /// "Zapłaty" (klasa: BrowserSplaty),
    /// cennik przy sprzedaży magazynowej (klasa: BrowserCenniki).
    /// </para>
    /// <para>
    /// Pola śledzącego - poniżej w kolejności z których kolumn pochodzą dane.
    /// "Rodzaj kontrahenta" - rodzaj kontrahenta (to pole pochodzi z tabeli: KONTRAHENT_KATEGORIA, kolumna: IDENTYFIKATOR);
    /// "NIP" - do tego pola wpisujemy NIP kontrahenta (to pole pochodzi z tabeli: KONTRAHENT, kolumna: NIP); (jako numer: 10 cyfr z myślnikami, lub bez myślników); 
    /// "PESEL" - do tego pola wpisujemy PESEL kontrahenta (to pole pochodzi z tabeli: KONTRAHENT, kolumna: PESEL); (jako szereg cyfr: 11 cyfr);
    /// "Identyfikator" - do tego pola wpisujemy identyfikator kontrahenta (to pole pochodzi z tabeli: KONTRAHENT, kolumna: IDENTYFIKATOR); (dowolny, alfanumeryczny, unikalne dla kontrahenta ciąg znaków);
    /// "Nazwa firmy (lub imię i nazwisko)" - do tego pola wpisujemy nazwę kontrahenta (to pole pochodzi z tabeli: KONTRAHENT, kolumna: NAZWA); (pole wymagane);
    /// "Ulica, nr budynku, nr lokalu" - do tego pola wpisujemy ulicę, numer budynku, numer lokalu kontrahenta (to pole pochodzi z tabeli: KONTRAHENT, kolumna: ADRES); 
    /// "Kod pocztowy" - do tego pola wpisujemy kod pocztowy kontrahenta (to pole pochodzi z tabeli: KONTRAHENT, kolumna: KOD); 
    /// "Miejscowość" - do tego pola wpisujemy miejscowość kontrahenta (to pole pochodzi z tabeli: KONTRAHENT, kolumna: MIEJSCOWOSC); 
    /// "Kraj" - do tego pola wpisujemy kraj kontrahenta (to pole pochodzi z tabeli: KONTRAHENT, kolumna: ID_KRAJ); 
    /// "GLN" - do tego pola wpisujemy numer GLN kontrahenta (jak dostaniemy od kontrahenta nie zmieniamy!) (to pole pochodzi z tabeli: KONTRAHENT, kolumna: GLN); (jako szereg cyfr: 13 cyfr);
    /// "Jednostka samorządu terytorialnego" - Zaznaczenie tego pola przy kontrahencie wskazuje, że jest on jednostką samorządu terytorialnego (to pole pochodzi z tabeli: KONTRAHENT, kolumna: JST);
    /// "Członek grupy VAT" - Zaznaczenie tego pola przy kontrahencie wskazuje, że jest on członkiem grupy VAT (to pole pochodzi z tabeli: KONTRAHENT, kolumna: GRUPA_VAT);
    /// "Podmiot powiązany" - Zaznaczenie tego pola przy kontrahencie wskazuje, że jest on podmiotem powiązanym (to pole pochodzi z tabeli: KONTRAHENT, kolumna: PODMIOT_POWIAZANY);
    /// "Nazwa adresata" - do tego pola wpisujemy nazwę adresata kontrahenta - tej nazwy używamy na wysyłanych dokumentach magazynowych (to pole pochodzi z tabeli: KONTRAHENT, kolumna: ADRESAT_NAZWA);
    /// "Adres adresata" - do tego pola wpisujemy ulicę, numer budynku, numer lokalu adresata kontrahenta (to pole pochodzi z tabeli: KONTRAHENT, kolumna: ADRESAT_ADRES);
    /// "Kod pocztowy adresata" - do tego pola wpisujemy kod pocztowy adresata kontrahenta (to pole pochodzi z tabeli: KONTRAHENT, kolumna: ADRESAT_KOD);
    /// "Miejscowość adresata" - do tego pola wpisujemy miejscowość adresata kontrahenta (to pole pochodzi z tabeli: KONTRAHENT, kolumna: ADRESAT_MIEJSCOWOSC);
    /// "GLN adresata" - do tego pola wpisujemy GLN adresata kontrahenta (to pole pochodzi z tabeli: KONTRAHENT, kolumna: ADRESAT_GLN);
    /// "Osoba kontaktowa" - do tego pola wpisujemy nazwę osoby kontaktowej kontrahenta (to pole pochodzi z tabeli: KONTRAHENT, kolumna: OSOBA_KONTAKTOWA); 
    /// "Telefon" - do tego pola wpisujemy numer telefonu kontrahenta (to pole pochodzi z tabeli: KONTRAHENT, kolumna: TELEFON); 
    /// "Faks" - do tego pola wpisujemy numer faksu kontrahenta (to pole pochodzi z tabeli: KONTRAHENT, kolumna: FAKS); 
    /// "E-mail" - do tego pola wpisujemy adres e-mail kontrahenta (to pole pochodzi z tabeli: KONTRAHENT, kolumna: EMAIL); 
    /// "www" - do tego pola wpisujemy adres strony www kontrahenta (to pole pochodzi z tabeli: KONTRAHENT, kolumna: WWW); 
    /// "Uwagi" - do tego pola wpisujemy uwagi (to pole pochodzi z tabeli: KONTRAHENT, kolumna: UWAGI);
    /// "Numer konta" - do tego pola wpisujemy konto bankowe kontrahenta (to pole pochodzi z tabeli: KONTRAHENT, kolumna: KONTO);
    /// "Rodzaj stosowanej ceny" - w tym polu określamy, któren z cen kartoteki towarowej program wstawi do faktur dla kontrahenta (to pole pochodzi z tabeli: KONTRAHENT, kolumna: CENA);
    /// "Rabat [%]" - do tego pola wpisujemy rabat kontrahenta (to pole pochodzi z tabeli: KONTRAHENT, kolumna: RABAT);
    /// "Forma płatności" - do tego pola wpisujemy zasadniczą formę płatności kontrahenta (to pole pochodzi z tabeli: KONTRAHENT, kolumna: ID_PLATNOSC);
    /// "Liczba dni terminu płatności" - do tego pola wpisujemy zasadniczą liczbę dni terminu płatności, od chwili wystawienia faktury, jakie mają na zapłatę należności, kontrahenta (to pole pochodzi z tabeli: KONTRAHENT, kolumna: TERMIN_PLATNOSCI);
    /// "Indywidualne konto do wpłat" - w tym polu można określić inne niż firmowe, konto które obsługuje należności od kontrahenta (to pole pochodzi z tabeli: KONTRAHENT, kolumna: KONTO_INDYWIDUALNE);
    /// "Stosuj podzieloną płatność" - Zaznaczenie tego pola przy kontrahencie wskazuje, że stosujemy wobec niego podzieloną płatność (to pole pochodzi z tabeli: KONTRAHENT, kolumna: SPLIT_PAYMENT);
    /// "Zakupy od kontrahenta podlegają FOR" - Zaznaczenie tego pola przy kontrahencie wskazuje, że zakupy od niego podlegają FOR (to pole pochodzi z tabeli: KONTRAHENT, kolumna: PODLEGA_FOR);
    /// </para>
    /// </summary>
    public class BrowserKontrahenci : Browser
    {
        /// <summary>
        /// Builds the browser once: table, columns, previews, options, print and category tree.
        /// Column order here is the display order in the grid.
        /// </summary>
        protected override void Create()
        {
            // Tabela na której będą operować funkcje śledzące.
            TableName = "KONTRAHENT";

            // Nazwa śledzącego (tego okna).
            Title = "Kontrahenci";

            // Ścieżka do grafiki do wyświetlania tego śledzącego.
            ImageFileName = "kontrahenci.png";

            // Kolumna tabeli po której śledzący będzie sortowany domyślnie.
            SortColumn = "NAZWA";

            // Typ okna edytora używanego do edytowania danych tego śledzącego.
            Editor = typeof(EditorKontrahent);

            // Three-argument form shows a column of a joined table: IDENTYFIKATOR from
            // KONTRAHENT_KATEGORIA, not the partner's own IDENTYFIKATOR.
            AddColumn("Rodzaj kontrahenta", "IDENTYFIKATOR", "KONTRAHENT_KATEGORIA");
            AddColumn("NIP", "NIP");
            AddColumn("PESEL", "PESEL");

            // The Identyfikator column is shown only with the "StarzyKontrahenci" setting; the
            // same setting also picks the tree type below and the editor field, so the three
            // should stay in step.
            if (Settings.ReadBool("Ogolne", "StarzyKontrahenci", false))
            {
                AddColumn("Identyfikator", "IDENTYFIKATOR");
            }

            AddColumn("Nazwa firmy (lub imię i nazwisko)", "NAZWA", GridColumnType.TextAutoExpand);
            AddColumn("Ulica, nr budynku, nr lokalu", "ADRES", GridColumnType.TextAutoExpand);
            AddColumn("Kod pocztowy", "KOD");
            AddColumn("Miejscowość", "MIEJSCOWOSC");
            // NAZWA here is the country name from KRAJ, distinct from the partner's NAZWA added
            // above.
            AddColumn("Kraj", "NAZWA", "KRAJ");
            AddColumn("GLN", "GLN");
            AddColumn("Jednostka samorządu terytorialnego", "JST", GridColumnType.BoolText);
            AddColumn("Członek grupy VAT", "GRUPA_VAT", GridColumnType.BoolText);
            AddColumn("Podmiot powiązany", "PODMIOT_POWIAZANY", GridColumnType.BoolText);
            AddColumn("Nazwa adresata", "ADRESAT_NAZWA");
            AddColumn("Adres adresata", "ADRESAT_ADRES");
            AddColumn("Kod pocztowy adresata", "ADRESAT_KOD");
            AddColumn("Miejscowość adresata", "ADRESAT_MIEJSCOWOSC");
            AddColumn("GLN adresata", "ADRESAT_GLN");
            AddColumn("Osoba kontaktowa", "OSOBA_KONTAKTOWA");
            AddColumn("Telefon", "TELEFON");
            AddColumn("Faks", "FAKS");
            AddColumn("E-mail", "EMAIL");
            AddColumn("www", "WWW");
            AddColumn("Uwagi", "UWAGI", GridColumnType.TextAutoExpand);
            AddColumn("Numer konta", "KONTO");
            // Values in CENA are shown through the RodzajeDefiniowanychCen list, so a stored
            // number displays as the price type name.
            AddColumn("Rodzaj stosowanej ceny", "CENA", new RodzajeDefiniowanychCen());
            AddColumn("Rabat [%]", "RABAT", GridColumnType.Percent);
            // Shows the payment form's IDENTYFIKATOR from PLATNOSC, joined through the partner's
            // payment id.
            AddColumn("Forma płatności", "IDENTYFIKATOR", "PLATNOSC");
            AddColumn("Liczba dni terminu płatności", "TERMIN_PLATNOSCI", GridColumnType.Integer);
            AddColumn("Indywidualne konto do wpłat", "KONTO_INDYWIDUALNE");
            AddColumn("Stosuj podzieloną płatność", "SPLIT_PAYMENT", GridColumnType.BoolText);
            AddColumn("Zakupy od kontrahenta podlegają FOR", "PODLEGA_FOR", GridColumnType.BoolText);
            // The documents preview is titled by mode: "Dokumenty" with warehouse sales, "Faktury"
            // otherwise.
            BrowserDokumenty kontrahentDokumenty = new BrowserDokumenty();

            if (Faktura.JestSprzedazMagazyn)
            {
                kontrahentDokumenty.Title = "Dokumenty";
            }
            else
            {
                kontrahentDokumenty.Title = "Faktury";
            }

            AddGridPreview(kontrahentDokumenty);
            AddGridPreview(new BrowserKontrahentPozycje());
            AddGridPreview(new BrowserNaleznosci());
            AddGridPreview(new BrowserZobowiazania());
            // Passed two nulls, so this preview is not narrowed by those arguments.
            AddGridPreview(new BrowserSplaty(null, null));

            // The price list preview exists only with warehouse sales, matching the "Cennik"
            // section in the editor.
            if (Faktura.JestSprzedazMagazyn)
            {
                AddGridPreview(new BrowserCenniki());
            }

            // Mail setting "Way" equal to 1 opens the system mail handler through mailto; any
            // other value, including the default 0, uses the SendMail window and refreshes the
            // browser afterwards.
            if (Settings.ReadInt("Mail", "Way", 0) == 1)
            {
                AddOption(EmailClick, "E-mail", "email.png", "Wyślij e-mail do kontrahenta...", "M,Control", "Kliknij, aby wysłać e-mail do kontrahenta...", true);
            }
            else
            {
                AddOption(typeof(SendMail), OptionActions.AddAndBrowserRefresh, "E-mail", "email.png", "Wyślij e-mail do kontrahenta...", "M,Control", "Kliknij, aby wysłać e-mail do kontrahenta...", true);
            }

            AddOption(WWWClick, "www", "www.png", "Idź do strony www kontrahenta...", "W,Control", "Kliknij, aby otworzyć stronę www kontrahenta...", true);
            AddOption(WeryfikujClick, "Weryfikuj", "check.png", "Zweryfikuj kontrahenta...", "L,Control", "Kliknij, aby zweryfikować kontrahenta...", true);

            // Balance confirmation printout for the partners in this browser.
            AddPrint("Potwierdzenie salda", typeof(WydrukPotwierdzenieSalda));

            // With the "StarzyKontrahenci" setting the categories show as a tree, otherwise as a
            // flat list; both edit through EditorKontrahentRodzaj.
            if (Settings.ReadBool("Ogolne", "StarzyKontrahenci", false))
            {
                SetLeftTopTreeCategory("Rodzaje kontrahentów", "IDENTYFIKATOR", "KONTRAHENT_KATEGORIA", null, null, "groupofusers.png", typeof(EditorKontrahentRodzaj));
            }
            else
            {
                SetLeftTopTreeList("Rodzaje kontrahentów", "IDENTYFIKATOR", "KONTRAHENT_KATEGORIA", null, null, "groupofusers.png", typeof(EditorKontrahentRodzaj));
            }

            // Only these columns are visible by default; the rest can be turned on by the user.
            SetDefaultVisible("NIP, NAZWA, ADRES, MIEJSCOWOSC, TELEFON, EMAIL");

            EnableAttributes();
        }


        /// <summary>
        /// Opens the mail handler only when the EMAIL field passes Utils.IsEmails; an empty or
        /// invalid address does nothing, with no message.
        /// </summary>
        void EmailClick(object sender, EventArgs e)
        {
            string email = Row["EMAIL"].ToString();

            if (Utils.IsEmails(email))
            {
                Process.Start("mailto:" + email);
            }
        }

        void WWWClick(object sender, EventArgs e)
        {
            // Row values are turned to text, so an empty field gives "" and the click does
            // nothing.
            string www = Row["WWW"].ToString();

            if (www != "")
            {
                if (www.IndexOf("http://") == 0 || www.IndexOf("https://") == 0)
                {
                    Controller.GoToWebsite(www);
                    return;
                }

                Controller.GoToWebsite("http://" + www);
            }
        }

        /// <summary>
        /// Checks the partner's VAT status using both the NIP and the bank account of the selected
        /// row.
        /// </summary>
        void WeryfikujClick(object sender, EventArgs e)
        {
            CzynnyPodatnikVAT vatVerifier = new CzynnyPodatnikVAT();
            vatVerifier.Weryfikacja(Row["NIP"].ToString(), Row["KONTO"].ToString(), true);
        }
    }
}
