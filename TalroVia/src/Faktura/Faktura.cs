/*
 * Configures an application shell that serves two editions, chosen by the value passed to the
 * constructor. The constructor stores that value in a static field, and the Create override, the
 * static Jest properties and SetDefaultSettings all read it back. Create then builds either the
 * Faktura VAT menu or the Sprzedaż i magazyn menu. Some menu branches depend on settings that
 * SetDefaultSettings registers defaults for. AddRelations declares parent-child links between
 * tables and alters MySQL column types when one link fails. Several private routines bulk-update
 * or inspect database rows.
 */
using System;
using System.Data;
using Galnevex.Library;
using TalroVia.KSeF;

namespace TalroVia.Faktura
{
    public partial class Faktura : Main
    {
        /// <summary>
        /// Static, so every instance and both static properties share one value. Each constructor
        /// call overwrites it, so the most recently constructed instance decides the edition for
        /// all code that reads it.
        /// </summary>
        public static Aplikacja aplikacja;

        /// <summary>
        /// Constructor for main class, it defines default title and subtitle and default trial period
        /// </summary>
        public Faktura(Aplikacja aplikacja)
        {
            // The field is set first because Create, SetDefaultSettings and the Jest properties
            // read the static field rather than the constructor parameter.
            Faktura.aplikacja = aplikacja;
            Title = "Pakiet Przedsiębiorcy";
            // Any value other than FakturaVAT gets the Sprzedaż i magazyn subtitle, which matches
            // the else branch in Create.
            if (aplikacja == Aplikacja.FakturaVAT)
                Subtitle = "Faktura VAT";
            else
                Subtitle = "Sprzedaż i magazyn";
            // Sets the trial length in days on the License object.
            License.TrialDays = 14;
        }

        /// <summary>
        /// Builds the smaller Faktura VAT menu: a flat row of top-level windows followed by one
        /// Słowniki group. AddSubWindow takes no parent argument, so call order alone places each
        /// entry under the preceding AddWindow("Słowniki") call. Reordering these lines changes the
        /// menu structure.
        /// </summary>
        private void CreateFaktura()
        {
            //Create menu options specific for Faktura VAT
            SetDefualtSize(1050, 730);
            // The register uses the overload with a bool in place of an OptionActions mask. Every
            // other top-level browser here passes Show, Print and CreateReport.
            AddWindow(typeof(BrowserDokumenty), "Rejestr faktur", "dokumenty.png", true);
            AddWindow(typeof(BrowserWszystkieNaleznosciZobowiazania), "Należności", "rozliczenia.png", OptionActions.Show | OptionActions.Print | OptionActions.CreateReport);
            AddWindow(typeof(BrowserKontrahenciDokument), "Kontrahenci", "kontrahenci.png", OptionActions.Show | OptionActions.Print | OptionActions.CreateReport);
            AddWindow(typeof(BrowserKartotekiDokument), "Towary i usługi", "kartoteki.png", OptionActions.Show | OptionActions.Print | OptionActions.CreateReport);
            AddWindow(typeof(BrowserRejestrVATSprzedaz), "Rejestr VAT", "rejestryvat.png", OptionActions.Show | OptionActions.Print | OptionActions.CreateReport);
            AddWindow(typeof(BrowserDokumentyKSeF), "KSeF", "ksef.png", OptionActions.Show | OptionActions.Print | OptionActions.CreateReport);
            AddWindow(typeof(BrowserJPK), "JPK", "jpk.png", OptionActions.Show | OptionActions.Print | OptionActions.CreateReport);
            AddWindow(typeof(ReportsFaktura), "Zestawienia", "zestawienia.png", OptionActions.Show | OptionActions.Print | OptionActions.CreateReport);
            // This AddWindow has no window type and acts only as the parent for the AddSubWindow
            // calls that follow.
            AddWindow("Słowniki", "slowniki.png");
            // No default for StarzyKontrahenci is registered in SetDefaultSettings, so when it is
            // absent the fallback false applies and the browser variant is used instead of the
            // tree.
            if (Settings.ReadBool("Ogolne", "StarzyKontrahenci", false))
                AddSubWindow(typeof(TreeKontrahenciRodzaje), "Rodzaje kontrahentów...", "groupofusers.png", OptionActions.Show | OptionActions.Create);
            else
                AddSubWindow(typeof(BrowserKontrahenciRodzaje), "Rodzaje kontrahentów...", "groupofusers.png", OptionActions.Show | OptionActions.Create);
            AddSubWindow(typeof(BrowserKraje), "Kraje...", "kraje.png", OptionActions.Show | OptionActions.Create);
            AddSubWindow(typeof(BrowserPolaDodatkoweKontrahenci), "Pola dodatkowe dla kontrahentów...", "attributes.png", OptionActions.Show | OptionActions.Create);
            AddSubWindow(typeof(BrowserDefaultMails), "Domyślne treści e-maili...", "email.png", OptionActions.Show | OptionActions.Create);
            // Each parameterless AddSubWindow adds an entry without a window type between groups
            // of dictionary entries.
            AddSubWindow();
            AddSubWindow(typeof(TreeTowaryUslugiKategorie), "Kategorie towarów i usług...", "kartotekikategorie.png", OptionActions.Show | OptionActions.Create);
            AddSubWindow(typeof(BrowserJM), "Jednostki miar...", "jm.png", OptionActions.Show | OptionActions.Create);
            AddSubWindow(typeof(BrowserVAT), "Stawki VAT...", "stawkivat.png", OptionActions.Show | OptionActions.Create);
            AddSubWindow(typeof(BrowserPolaDodatkoweKartoteki), "Pola dodatkowe dla towarów i usług...", "attributes.png", OptionActions.Show | OptionActions.Create);
            AddSubWindow();
            AddSubWindow(typeof(BrowserGrupyNumeracji), "Grupy numeracji dokumentów...", "numeracja.png", OptionActions.Show | OptionActions.Create);
            AddSubWindow(typeof(BrowserFormyPlatnosci), "Formy płatności...", "formyplatnosci.png", OptionActions.Show | OptionActions.Create);
            AddSubWindow(typeof(BrowserWaluty), "Waluty...", "waluty.png", OptionActions.Show | OptionActions.Create);
            AddSubWindow(typeof(BrowserUwagi), "Uwagi do dokumentów...", "uwagidodokumentow.png", OptionActions.Show | OptionActions.Create);
            AddSubWindow(typeof(BrowserPowodKorekty), "Powody korekty...", "powodykorekty.png", OptionActions.Show | OptionActions.Create);
            AddSubWindow();
            AddSubWindow(typeof(BrowserUstawieniaDokumentow), "Ustawienia dokumentów...", "dokumenty.png", OptionActions.Show | OptionActions.Create);
        }

        /// <summary>
        /// Builds the larger Sprzedaż i magazyn menu with a bigger default size (1200×820 against
        /// 1050×730). The document windows change with the TypyOsobno setting, and the Allegro
        /// entry appears only when that setting is true.
        /// </summary>
        private void CreateSprzedazMagazyn()
        {
            //Create menu options specific for Sprzedaż i magazyn
            SetDefualtSize(1200, 820);
            // TypyOsobno true gives separate Sprzedaż, Zakupy and Magazyn entries. False, the
            // default registered in SetDefaultSettings, gives one combined Dokumenty window.
            if (Settings.ReadBool("Dokumenty", "TypyOsobno", false))
            {
                //Dokumenty rozdzielone na typy (sprzedaż, zakup, magazyn)
                AddWindow("Sprzedaż", "sprzedaz.png");
                // Only the sales documents browser uses the bool overload in this branch, as
                // BrowserDokumenty does in the other branch.
                AddSubWindow(typeof(BrowserDokumentySprzedazy), "Dokumenty sprzedaży", "dokumenty.png", true);
                AddSubWindow();
                // The fallback passed here is false, while SetDefaultSettings registers true for
                // the same key. Which value applies to an unset key depends on how Settings
                // combines the two.
                if (Settings.ReadBool("Ogolne", "Allegro", false))
                    AddSubWindow(typeof(BrowserAllegro), "Allegro", "allegro.png", OptionActions.Show | OptionActions.Print | OptionActions.CreateReport);
                AddSubWindow(typeof(BrowserDokumentyZamowieniaOdOdbiorcow), "Zamówienia i proformy", "dokumenty.png", OptionActions.Show | OptionActions.Print | OptionActions.CreateReport);
                //
                AddWindow("Zakupy", "zakupy.png");
                AddSubWindow(typeof(BrowserDokumentyZakupu), "Dokumenty zakupu", "dokumenty.png", OptionActions.Show | OptionActions.Print | OptionActions.CreateReport);
                AddSubWindow();
                AddSubWindow(typeof(BrowserDokumentyZamowieniaDoDostawcow), "Zamówienia do dostawców", "dokumenty.png", OptionActions.Show | OptionActions.Print | OptionActions.CreateReport);
                //
                AddWindow(typeof(BrowserDokumentyMagazynowe), "Magazyn", "magazyn.png", OptionActions.Show | OptionActions.Print | OptionActions.CreateReport);
            }
            else
            {   //Dokumenty wszystkie razem pod jednym przyciskiem
                // This is the same combined browser that the Faktura VAT edition opens as Rejestr
                // faktur.
                AddWindow(typeof(BrowserDokumenty), "Dokumenty", "dokumenty.png", true);
                if (Settings.ReadBool("Ogolne", "Allegro", false))
                    AddWindow(typeof(BrowserAllegro), "Allegro", "allegro.png", OptionActions.Show | OptionActions.Print | OptionActions.CreateReport);
            }
            //Rozrachunki
            AddWindow("Rozrachunki", "rozliczenia.png");
            // The two Rozrachunki entries attach to the group window added just above them.
            AddSubWindow(typeof(BrowserNaleznosciZobowiazania2), "Należności i zobowiązania", "naleznoscizobowiazania.png", OptionActions.Show | OptionActions.Print | OptionActions.CreateReport);
            AddSubWindow(typeof(BrowserRozrachunki), "Kasa i bank", "rozliczenia.png", OptionActions.Show | OptionActions.Print | OptionActions.CreateReport);
            //Kontrahenci i towary
            AddWindow(typeof(BrowserKontrahenciDokument), "Kontrahenci", "kontrahenci.png", OptionActions.Show | OptionActions.Print | OptionActions.CreateReport);
            AddWindow(typeof(BrowserKartotekiDokument), "Towary i usługi", "kartoteki.png", OptionActions.Show | OptionActions.Print | OptionActions.CreateReport);
            AddWindow(typeof(BrowserInwentaryzacja), "Inwentaryzacja", "inwentaryzacja.png", OptionActions.Show | OptionActions.Print | OptionActions.CreateReport);
            //Rejestry
            AddWindow("Rejestry VAT", "rejestryvat.png");
            // In this edition the VAT registers form a group with separate sales and purchase
            // entries. The Faktura VAT edition has only the sales register as a top-level window.
            AddSubWindow(typeof(BrowserRejestrVATSprzedaz), "Rejestr VAT sprzedaży", "rejestrvatsprzedazy.png", OptionActions.Show | OptionActions.Print | OptionActions.CreateReport);
            AddSubWindow(typeof(BrowserRejestrVATZakupy), "Rejestr VAT zakupów", "rejestrvatzakupow.png", OptionActions.Show | OptionActions.Print | OptionActions.CreateReport);
            // From here to the end, the entries repeat those of CreateFaktura in the same order. A
            // change to the dictionary list or to these top-level windows usually has to be made
            // in both methods.
            AddWindow(typeof(BrowserDokumentyKSeF), "KSeF", "ksef.png", OptionActions.Show | OptionActions.Print | OptionActions.CreateReport);
            AddWindow(typeof(BrowserJPK), "JPK", "jpk.png", OptionActions.Show | OptionActions.Print | OptionActions.CreateReport);
            AddWindow(typeof(ReportsFaktura), "Zestawienia", "zestawienia.png", OptionActions.Show | OptionActions.Print | OptionActions.CreateReport);
            AddWindow("Słowniki", "slowniki.png");
            // This is the same contractor-kinds switch as in CreateFaktura, with the same false
            // fallback.
            if (Settings.ReadBool("Ogolne", "StarzyKontrahenci", false))
                AddSubWindow(typeof(TreeKontrahenciRodzaje), "Rodzaje kontrahentów...", "groupofusers.png", OptionActions.Show | OptionActions.Create);
            else
                AddSubWindow(typeof(BrowserKontrahenciRodzaje), "Rodzaje kontrahentów...", "groupofusers.png", OptionActions.Show | OptionActions.Create);
            AddSubWindow(typeof(BrowserKraje), "Kraje...", "kraje.png", OptionActions.Show | OptionActions.Create);
            AddSubWindow(typeof(BrowserPolaDodatkoweKontrahenci), "Pola dodatkowe dla kontrahentów...", "attributes.png", OptionActions.Show | OptionActions.Create);
            AddSubWindow(typeof(BrowserDefaultMails), "Domyślne treści e-maili...", "email.png", OptionActions.Show | OptionActions.Create);
            AddSubWindow();
            AddSubWindow(typeof(TreeTowaryUslugiKategorie), "Kategorie towarów i usług...", "kartotekikategorie.png", OptionActions.Show | OptionActions.Create);
            AddSubWindow(typeof(BrowserJM), "Jednostki miar...", "jm.png", OptionActions.Show | OptionActions.Create);
            AddSubWindow(typeof(BrowserVAT), "Stawki VAT...", "stawkivat.png", OptionActions.Show | OptionActions.Create);
            AddSubWindow(typeof(BrowserPolaDodatkoweKartoteki), "Pola dodatkowe dla towarów i usług...", "attributes.png", OptionActions.Show | OptionActions.Create);
            AddSubWindow();
            AddSubWindow(typeof(BrowserGrupyNumeracji), "Grupy numeracji dokumentów...", "numeracja.png", OptionActions.Show | OptionActions.Create);
            AddSubWindow(typeof(BrowserFormyPlatnosci), "Formy płatności...", "formyplatnosci.png", OptionActions.Show | OptionActions.Create);
            AddSubWindow(typeof(BrowserWaluty), "Waluty...", "waluty.png", OptionActions.Show | OptionActions.Create);
            AddSubWindow(typeof(BrowserUwagi), "Uwagi do dokumentów...", "uwagidodokumentow.png", OptionActions.Show | OptionActions.Create);
            AddSubWindow(typeof(BrowserPowodKorekty), "Powody korekty...", "powodykorekty.png", OptionActions.Show | OptionActions.Create);
            AddSubWindow();
            AddSubWindow(typeof(BrowserUstawieniaDokumentow), "Ustawienia dokumentów...", "dokumenty.png", OptionActions.Show | OptionActions.Create);
        }

        /// <summary>
        /// Builds the menu. When the stored company name is empty, the configuration window is
        /// first set to the company data editor. Ksiegowanie.Detekcja is then called, the edition's
        /// menu is built from the static field, and the configuration window is added last.
        /// </summary>
        protected override void Create()
        {
            //Start from the creation of company data
            if (Settings.ReadString("DaneFirmy", "NazwaFirmy", "") == "")
                this.Configuration = typeof(EditorDaneFirmy);
            Ksiegowanie.Detekcja();
            // This reads the static field, so it follows whichever edition the latest constructor
            // stored.
            if (aplikacja == Aplikacja.FakturaVAT)
                CreateFaktura();
            else
                CreateSprzedazMagazyn();
            // This is added after either edition's menu, so Konfiguracja is the last top-level
            // entry in both editions.
            AddWindow(typeof(ConfigurationFaktura), "Konfiguracja", "configure.png", OptionActions.Show | OptionActions.Print | OptionActions.CreateReport);
        }

        /// <summary>
        /// Deklaracja powiązań między tabelami
        /// Declariation of table relations
        /// </summary>
        protected override void AddRelations()
        {
            // Each AddRelation names the parent table first and the child table second. NAGLOWEK
            // is the parent of the next three as well.
            AddRelation("NAGLOWEK", "POZYCJA");
            AddRelation("NAGLOWEK", "ZESTAWIENIE_VAT");
            AddRelation("NAGLOWEK", "SPLATA");
            AddRelation("NAGLOWEK", "POTRACENIE");
            // Any exception from this one relation is caught. On MySQL the NAGLOWEK_PODMIOT3 and
            // DODATKOWY_OPIS key columns are changed to BIGINT, and on other engines the failure
            // is ignored. The relation is not retried here, so it stays unregistered for this run.
            try
            {
                AddRelation("NAGLOWEK", "NAGLOWEK_PODMIOT3");
            }
            catch
            {
                if (DataBase.DataBaseEngine == DataBaseEngine.MySQL)
                {
                    // The table's own key becomes BIGINT AUTO_INCREMENT, and the following
                    // statements widen the columns that refer to NAGLOWEK and to the contractor.
                    DataBase.Command(@"ALTER TABLE NAGLOWEK_PODMIOT3 MODIFY COLUMN ID_NAGLOWEK_PODMIOT3 BIGINT AUTO_INCREMENT");
                    DataBase.Command(@"ALTER TABLE NAGLOWEK_PODMIOT3 MODIFY COLUMN ID_NAGLOWEK BIGINT");
                    DataBase.Command(@"ALTER TABLE NAGLOWEK_PODMIOT3 MODIFY COLUMN ID_KONTRAHENT BIGINT");
                    DataBase.Command(@"ALTER TABLE DODATKOWY_OPIS MODIFY COLUMN ID_NAGLOWEK BIGINT");
                    DataBase.Command(@"ALTER TABLE DODATKOWY_OPIS MODIFY COLUMN ID_NAGLOWEK BIGINT");
                }
            }
            // This call sits outside the try, so an exception here leaves AddRelations and skips
            // the two relations below. On MySQL it runs after DODATKOWY_OPIS.ID_NAGLOWEK may have
            // been widened in the catch block.
            AddRelation("NAGLOWEK", "DODATKOWY_OPIS");
            // These two relations link tables with no connection to NAGLOWEK.
            AddRelation("ALLEGRO", "ALLEGRO_POZYCJA");
            AddRelation("INWENTARYZACJA_NAGLOWEK", "INWENTARYZACJA_POZYCJA");
        }

        /// <summary>
        /// Wersja Faktura VAT
        /// </summary>
        public static bool JestFakturaVAT
        {
            // Compares the static field, so the result reflects the most recent constructor call.
            // Before any construction, the field holds the enum's default value.
            get
            {
                return Faktura.aplikacja == Aplikacja.FakturaVAT;
            }
        }

        /// <summary>
        /// Wersja sprzedaż i magazyn
        /// </summary>
        public static bool JestSprzedazMagazyn
        {
            // This needs an exact match. If the field held a value other than the two editions,
            // both properties would return false, while the constructor and Create would still
            // treat it as Sprzedaż i magazyn.
            get
            {
                return Faktura.aplikacja == Aplikacja.SprzedazMagazyn;
            }
        }

        /// <summary>
        /// Registers fallback values as section, key and value triples. The first block uses
        /// SetDefault, and the later block uses SetUserDefault for per-browser layout keys.
        /// TypyOsobno and Allegro are read back by CreateSprzedazMagazyn.
        /// </summary>
        protected override void SetDefaultSettings()
        {
            // The base defaults are registered before this application's entries.
            base.SetDefaultSettings();
            Settings.SetDefault("DaneFirmy", "MetodaKasowa", false);
            Settings.SetDefault("DaneFirmy", "VAT", true);
            Settings.SetDefault("Wydruk", "OznaczenieSprzedawca", "Sprzedawca");
            Settings.SetDefault("Wydruk", "OznaczenieNabywca", "Nabywca");
            Settings.SetDefault("Wydruk", "OznaczenieAdresat", "Adresat");
            Settings.SetDefault("Wydruk", "OznaczeniePodmiot3", "Odbiorca");
            Settings.SetDefault("Ogolne", "Cecha", "Indeks");
            Settings.SetDefault("Ogolne", "Waluta", 0);
            Settings.SetDefault("Ogolne", "PrecyzjaJM", 2);
            Settings.SetDefault("Ogolne", "PrecyzjaCen", 2);
            Settings.SetDefault("Ogolne", "Cena1", "Cena 1");
            Settings.SetDefault("Ogolne", "Cena2", "Cena 2");
            Settings.SetDefault("Ogolne", "Cena3", "Cena 3");
            Settings.SetDefault("Ogolne", "Cena4", "Cena 4");
            Settings.SetDefault("Ogolne", "WyliczanieCen", 1);
            // DateTime.Now is evaluated each time this method runs, so this default is the time of
            // that run. The Rok and Miesiac defaults for both VAT registers are taken the same
            // way.
            Settings.SetDefault("Ogolne", "StanyDzien", DateTime.Now);
            Settings.SetDefault("Wydruk", "OryginalKopia", false);
            Settings.SetDefault("Wydruk", "DrukujEtykieteOryginalKopia", false);
            Settings.SetDefault("Wydruk", "DrukujWystawce", true);
            Settings.SetDefault("Wydruk", "DrukujOdbiorce", true);
            Settings.SetDefault("Wydruk", "StopkaMarza", 2);
            Settings.SetDefault("Wydruk", "DrukujDataSprzedazy", 0);
            Settings.SetDefault("Wydruk", "IloscDniTerminu", 0);
            Settings.SetDefault("Wydruk", "DrukujZestawienieVATPLN", true);
            Settings.SetDefault("Wydruk", "OznaczeniaJPK", true);
            Settings.SetDefault("Wydruk", "SumaJM", false);
            Settings.SetDefault("Wydruk", "DrukujCenyNaWZPZ", true);
            Settings.SetDefault("Wydruk", "DrukujSumy", true);
            Settings.SetDefault("Wydruk", "DrukujDaneZrodlowego", true);
            Settings.SetDefault("Wydruk", "WyrownanieUwag", 1);
            Settings.SetDefault("Wydruk", "RozmiarUwag", 1);
            Settings.SetDefault("Wydruk", "LogoSzerokosc", 25);
            Settings.SetDefault("Wydruk", "LogoRownaj", 0);
            Settings.SetDefault("Wydruk", "PieczecSzerokosc", 25);
            Settings.SetDefault("Wydruk", "PieczecRownaj", 2);
            Settings.SetDefault("Wydruk", "DrukujKursWDT", false);
            Settings.SetDefault("DrukarkaFiskalna", "NumerySystemowe", true);
            Settings.SetDefault("Dokumenty", "ZestawieniePozycja", 0);
            Settings.SetDefault("Dokumenty", "WspolnaNumeracja", true);
            Settings.SetDefault("Dokumenty", "PoTerminieNaCzerwono", true);
            Settings.SetDefault("Dokumenty", "UwzglednijProformy", true);
            Settings.SetDefault("Dokumenty", "DomyslneSplitPayment", false);
            Settings.SetDefault("Dokumenty", "OstrzegajSplitPayment", true);
            Settings.SetDefault("Dokumenty", "NettoBrutto", true);
            Settings.SetDefault("Dokumenty", "ProponujFiskalizacje", false);
            Settings.SetDefault("Dokumenty", "RabatOdWartosci", -1);
            Settings.SetDefault("Dokumenty", "OstatniaCenaZakupu", true);
            Settings.SetDefault("Dokumenty", "OstatniaCenaSprzedazy", true);
            Settings.SetDefault("Dokumenty", "NiePozwalajPrzedInwent", true);
            Settings.SetDefault("Dokumenty", "AutoKartoteki", false);
            Settings.SetDefault("Dokumenty", "AutoKontrahenci", false);
            Settings.SetDefault("Dokumenty", "ZapisKontrah", false);
            Settings.SetDefault("Dokumenty", "ZapisTowaru", false);
            Settings.SetDefault("Dokumenty", "SprawdzajKontrah", true);
            Settings.SetDefault("Dokumenty", "GrupujKartoteki", true);
            Settings.SetDefault("Dokumenty", "NiePozwalajNaMinus", false);
            Settings.SetDefault("Dokumenty", "NiePozwalajPonizejCeny", false);
            Settings.SetDefault("Dokumenty", "PonownaAutoryzacja", true);
            Settings.SetDefault("Dokumenty", "NickAllegro", true);
            Settings.SetDefault("Dokumenty", "NiePozwalajZeroZlotych", true);
            Settings.SetDefault("Ogolne", "KartotekaNiePozwalajIdentyfikator", false);
            Settings.SetDefault("Ogolne", "KartotekaNiePozwalajKodKreskowy", false);
            Settings.SetDefault("Ogolne", "KartotekaNiePozwalajCecha", false);
            // This registers true for the key that CreateSprzedazMagazyn reads with a false
            // fallback.
            Settings.SetDefault("Ogolne", "Allegro", true);
            Settings.SetDefault("Dokumenty", "AllegroAktualneDaty", true);
            Settings.SetDefault("Kontrahenta", "AllegroImportOdbiorcy", true);
            Settings.SetDefault("Kontrahenci", "KontrahentNiePowtarzajIdentyfikator", false);
            Settings.SetDefault("Kontrahenci", "KontrahentNiePowtarzajNIP", false);
            Settings.SetDefault("Choice", "ID_DOKUMENT", 2);
            Settings.SetDefault("Choice", "RODZAJ_CEN", 6);
            Settings.SetDefault("EditorDokument", "PLN_NA_WALUTOWYCH", false);
            Settings.SetDefault("EditorPozycja", "WDT_VAT_IDENTYFIKATOR", "0% wdt");
            Settings.SetDefault("EditorPozycja", "WDT_VAT_STAWKA", 0);
            Settings.SetDefault("Rozrachunki", "Numeracja", 3);
            Settings.SetDefault("Rozrachunki", "PrzedrostekKP", "KP");
            Settings.SetDefault("Rozrachunki", "PrzedrostekKW", "KW");
            Settings.SetDefault("Ksiegowanie", "AutomatycznaKsiegowanie", true);
            Settings.SetDefault("EditorDokument", "WALUTA_IDENTYFIKATOR", "EUR");
            Settings.SetDefault("Dokumenty", "AutoMarza", true);
            Settings.SetDefault("RejestrVATSprzedaz", "Rok", DateTime.Now.Year);
            Settings.SetDefault("RejestrVATSprzedaz", "Miesiac", DateTime.Now.Month);
            Settings.SetDefault("RejestrVATSprzedaz", "Dokument", 0);
            Settings.SetDefault("RejestrVATSprzedaz", "Rodzaj", 0);
            Settings.SetDefault("RejestrVATZakupy", "Rok", DateTime.Now.Year);
            Settings.SetDefault("RejestrVATZakupy", "Miesiac", DateTime.Now.Month);
            Settings.SetDefault("RejestrVATZakupy", "Dokument", 0);
            Settings.SetDefault("RejestrVATZakupy", "Rodzaj", 0);
            Settings.SetDefault("JPK_V7", "ParagonyOsobno", true);
            // The false default leaves the combined Dokumenty window in CreateSprzedazMagazyn.
            Settings.SetDefault("Dokumenty", "TypyOsobno", false);
            Settings.SetDefault("DrukarkaFiskalna", "StronaKodowa", 0);
            Settings.SetDefault("Mail", "Way", 0);

            // These layout defaults follow the edition: true for Sprzedaż i magazyn and false for
            // Faktura VAT. They depend on the static field, so they are only correct once a
            // constructor has stored the edition.
            Settings.SetUserDefault("BrowserKontrahenciDokument", "ShowDetails", JestSprzedazMagazyn);
            Settings.SetUserDefault("BrowserKontrahenci", "ShowDetails", false);
            Settings.SetUserDefault("BrowserKontrahenci", "IsTreeViewLeftTop", false);
            Settings.SetUserDefault("BrowserKartotekiDokument", "ShowDetails", JestSprzedazMagazyn);
            Settings.SetUserDefault("BrowserKartotekiDokument", "IsTreeViewLeftTop", JestSprzedazMagazyn);
            Settings.SetUserDefault("BrowserKartoteki", "ShowDetails", false);
            Settings.SetUserDefault("BrowserKartoteki", "IsTreeViewLeftTop", JestSprzedazMagazyn);
            Settings.SetUserDefault("BrowserDokumenty", "ShowDetails", JestSprzedazMagazyn);
            Settings.SetUserDefault("BrowserDokumenty", "IsTreeViewLeftBottom", JestSprzedazMagazyn);
            // Most browsers default to tab index 1. BrowserNaleznosciZobowiazania2 and
            // BrowserWszystkieNaleznosciZobowiazania below use index 2.
            Settings.SetUserDefault("BrowserDokumenty", "TabControl.SelectedIndex", 1);
            Settings.SetUserDefault("BrowserDokumentyParagony", "TabControl.SelectedIndex", 1);
            Settings.SetUserDefault("BrowserDokumentyZaliczki", "TabControl.SelectedIndex", 1);
            Settings.SetUserDefault("BrowserDokumentyZamowieniaDoDostawcow", "TabControl.SelectedIndex", 1);
            Settings.SetUserDefault("BrowserDokumentyZamowieniaOdOdbiorcow", "TabControl.SelectedIndex", 1);
            Settings.SetUserDefault("BrowserDokumentySprzedazy", "TabControl.SelectedIndex", 1);
            Settings.SetUserDefault("BrowserDokumentyZakupu", "TabControl.SelectedIndex", 1);
            Settings.SetUserDefault("BrowserDokumentyMagazynowe", "TabControl.SelectedIndex", 1);
            // BrowserKontrahenciDokument has no edition-dependent IsTreeViewLeftTop value, unlike
            // BrowserKartotekiDokument; it is always false.
            Settings.SetUserDefault("BrowserKontrahenciDokument", "IsTreeViewLeftTop", false);
            Settings.SetUserDefault("BrowserKontrahenciDokument", "TabControl.SelectedIndex", 1);
            Settings.SetUserDefault("BrowserKartotekiDokument", "TabControl.SelectedIndex", 1);
            Settings.SetUserDefault("BrowserRejestrVATSprzedaz", "TabControl.SelectedIndex", 1);
            Settings.SetUserDefault("BrowserZestawieniePozycji", "IsTreeViewLeftTop", false);
            Settings.SetUserDefault("BrowserZestawieniePozycji", "IsTreeViewLeftBottom", false);
            Settings.SetUserDefault("BrowserZestawieniePozycji", "IsTreeViewRightTop", false);
            Settings.SetUserDefault("BrowserZestawieniePozycji", "IsTreeViewRightBottom", false);
            Settings.SetUserDefault("BrowserNaleznosciZobowiazania2", "TabControl.SelectedIndex", 2);
            Settings.SetUserDefault("BrowserWszystkieNaleznosciZobowiazania", "IsTreeViewLeftTop", false);
            Settings.SetUserDefault("BrowserWszystkieNaleznosciZobowiazania", "IsTreeViewLeftBottom", false);
            Settings.SetUserDefault("BrowserWszystkieNaleznosciZobowiazania", "IsTreeViewRightTop", false);
            Settings.SetUserDefault("BrowserWszystkieNaleznosciZobowiazania", "TabControl.SelectedIndex", 2);
            Settings.SetUserDefault("BrowserWszystkieNaleznosciZobowiazania", "ShowDetails", false);
            Settings.SetUserDefault("BrowserJPK", "ShowDetails", false);
            Settings.SetUserDefault("BrowserUstawieniaDokumentow", "ShowDetails", false);
            Settings.SetUserDefault("BrowserZestawieniePozycjiSprzedaz", "IsTreeViewLeftTop", false);
            Settings.SetUserDefault("BrowserZestawieniePozycjiSprzedaz", "IsTreeViewLeftBottom", false);
            Settings.SetUserDefault("BrowserZestawieniePozycjiSprzedaz", "IsTreeViewRightTop", false);
            Settings.SetUserDefault("BrowserZestawieniePozycjiSprzedaz", "IsTreeViewRightBottom", false);
            Settings.SetUserDefault("BrowserZestawieniePozycjiZakupy", "IsTreeViewLeftTop", false);
            Settings.SetUserDefault("BrowserZestawieniePozycjiZakupy", "IsTreeViewLeftBottom", false);
            Settings.SetUserDefault("BrowserZestawieniePozycjiZakupy", "IsTreeViewRightTop", false);
            Settings.SetUserDefault("BrowserZestawieniePozycjiZakupy", "IsTreeViewRightBottom", false);
            Settings.SetUserDefault("BrowserZestawieniePozycjiSprzedaz", "ShowDetails", false);
            Settings.SetUserDefault("BrowserZestawieniePozycjiZakupy", "ShowDetails", false);
            Settings.SetUserDefault("BrowserDokumentyKSeF", "TabControl.SelectedIndex", 1);

            Settings.SetDefault("KSeF", "AuthorizationMethod", -1);
            // The default is a constant from the KSeF namespace imported at the top of the file.
            Settings.SetDefault("KSeF", "Podpis.Domyslny", ListaCertyfikatowKSeF.PozwalajNaWybor);
            Settings.SetDefault("DataGridView", "Proportional", true);
            Settings.SetDefault("Dokument", "WielePodmiotowTrzecich", false);
            Settings.SetDefault("Wydruk", "AutomatyczniePoZapisie", true);
            Settings.SetDefault("KSeF", "SzablonMF", true);
        }

        /// <summary>
        /// Builds a MySQL script from the tables in DataBase.DataSet and shows it through
        /// Controller.Information without running it. For each table T, it emits one line that
        /// makes ID_T BIGINT AUTO_INCREMENT. It then adds an indented line for every other table
        /// holding a column named ID_T. For example, NAGLOWEK plus POZYCJA with an ID_NAGLOWEK
        /// column yields "ALTER TABLE NAGLOWEK MODIFY ID_NAGLOWEK BIGINT AUTO_INCREMENT;" and "
        /// ALTER TABLE POZYCJA MODIFY ID_NAGLOWEK BIGINT;".
        /// </summary>
        private void UstawBigInt()
        {
            // This runs first so that DataBase.DataSet.Tables holds the tables the loops
            // enumerate.
            DataBase.CreateDataSet();
            var mySql = new System.Text.StringBuilder();
            foreach (DataTable d in DataBase.DataSet.Tables)
            {
                mySql.AppendLine("ALTER TABLE " + d.TableName + " MODIFY ID_" + d.TableName + " BIGINT AUTO_INCREMENT;");
                // The inner loop checks every other table's columns, so the work grows with the
                // square of the table count. A table's own key is covered by the line above, not
                // repeated here.
                foreach (DataTable dd in DataBase.DataSet.Tables)
                    if (dd.TableName != d.TableName)
                        foreach (var ddc in dd.Columns)
                            if (((DataColumn)ddc).ColumnName == "ID_" + d.TableName)
                                mySql.AppendLine("  ALTER TABLE " + dd.TableName + " MODIFY ID_" + d.TableName + " BIGINT;");
            }
            // The script is only shown as text; nothing here sends it to the database.
            Controller.Information(mySql.ToString());
        }

        private void PrzepiszDatyKartotek()
        {
        }

        /// <summary>
        /// Keeps each NAGLOWEK row's issue date but replaces its time of day with a random one,
        /// copies the result to DATA_SPRZEDAZY, and posts the row. For example, a date at 00:00:00
        /// might become the same day at 14:07:33.
        /// </summary>
        private void UstawLosoweGodziny()
        {
            // One Random instance serves the whole loop, so the rows draw successive values from
            // one sequence.
            Random random = new System.Random();
            foreach (DataRow d in DataBase.Select("*", "NAGLOWEK", "", "", "", 0, 0).Rows)
            {
                DateTime dt = Utils.ToDate(d["DATA_WYSTAWIENIA"]);
                d.BeginEdit();
                // The upper bound of Random.Next is exclusive, so hours fall in 0–22 and minutes
                // and seconds in 0–58.
                d["DATA_WYSTAWIENIA"] = new DateTime(dt.Year, dt.Month, dt.Day, random.Next(0, 23), random.Next(0, 59), random.Next(0, 59));
                // The sale date receives the full new value, time included, so both columns end up
                // equal for every row.
                d["DATA_SPRZEDAZY"] = d["DATA_WYSTAWIENIA"];
                // Each row is posted inside the loop, so rows processed before an exception keep
                // their changes.
                DataBase.Post(d);
            }
        }

        /// <summary>
        /// Renumbers WYDRUK.PRIORYTET as 0, 1, 2 and so on, following the current PRIORYTET order
        /// passed as the sort argument. Gaps and ties disappear: priorities 5, 5 and 9 become 0, 1
        /// and 2. The relative order of tied rows is whatever the query returns.
        /// </summary>
        private void UstawPriorytetyKolumn()
        {
            DataTable dtw = DataBase.Select("*", "WYDRUK", "", "PRIORYTET", "", 0, 0);
            int priorytet = 0;
            foreach (DataRow d in dtw.Rows)
            {
                d.BeginEdit();
                // The post-increment gives the first row 0 and the last row the count minus one.
                d["PRIORYTET"] = priorytet++;
                DataBase.Post(d);
            }
        }

        /// <summary>
        /// For headers with ID_DOKUMENT 16 or 90 whose POTRACENIA is null or 0, stores the sum of
        /// their POTRACENIE.WARTOSC rows in POTRACENIA. A header with deduction rows of 10 and 15
        /// gets 25. Grouping by header id and POTRACENIA gives one row per header.
        /// </summary>
        private void PrzeliczFPPRS()
        {
            foreach (DataRow d in DataBase.Select("N.ID_NAGLOWEK, N.POTRACENIA, SUM(P.WARTOSC) AS SUMA", "NAGLOWEK N LEFT OUTER JOIN POTRACENIE P ON P.ID_NAGLOWEK = N.ID_NAGLOWEK", "N.ID_DOKUMENT IN (16, 90) AND (N.POTRACENIA IS NULL OR N.POTRACENIA = 0)", "", "N.ID_NAGLOWEK, N.POTRACENIA", 0, 0).Rows)
            {
                d.BeginEdit();
                // Because of the left outer join, a header with no POTRACENIE rows gets a null
                // SUMA, so POTRACENIA is set to a database null rather than 0.
                d["POTRACENIA"] = d["SUMA"];
                // Each row is posted as soon as it is changed, and the database is updated one
                // header at a time.
                DataBase.Post(d);
            }
        }
    }
}
