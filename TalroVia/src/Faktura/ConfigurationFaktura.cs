/*
 * Builds the settings editor for invoicing. Create registers sections, separators, buttons and
 * data fields, and each field is bound to a settings group and key that the rest of the class
 * reads back through this["Group.Key"]. Faktura.JestSprzedazMagazyn and the platform checks decide
 * which fields exist, and some keys get a different label in each variant. After every edit,
 * ValueChanged fills related fields from REST lookups (company by NIP, city by postal code, bank
 * by IBAN) and then recomputes which fields are enabled. LoadFromFile copies logo and stamp images
 * into Store, and AbsoluteValidation checks cross-field rules and returns the message of the first
 * rule that fails.
 */
using Galnevex.Library;
using TalroVia.KSeF;
using TalroVia.Rachunek;
using System;
using System.IO;

namespace TalroVia.Faktura
{
	/// <summary>
	/// Configuration subclass whose fields are addressed as "Group.Key", where the group and key
	/// are the second and third arguments given to AddDataField in Create.
	/// </summary>
	public class ConfigurationFaktura : Configuration
	{

		/// <summary>
		/// Wewnętrzna metoda tworzy widok
		/// </summary>
		public override void Create()
		{
			#region Dane firmy

			// Fields appear in the order they are added, each under the most recent AddSection or
			// AddSeparator call, so moving a call also moves the field in the view.
			AddSection("Dane firmy", "danefirmy.png");

			// ValueChanged watches this NIP field: a successful company lookup overwrites the
			// name, REGON, address, postal code, city, region fields, phone, www and the
			// legal-person flag of this group.
			AddDataField("NIP", "DaneFirmy", "NIP", EditorFieldType.PolishNIP);
			AddDataField("REGON", "DaneFirmy", "REGON", EditorFieldType.PolishREGON);
			AddDataField("                    Pełna nazwa firmy (lub imię i nazwisko)", "DaneFirmy", "NazwaFirmy", EditorFieldType.MultilineText);
			AddDataField("Ulica, nr budynku, nr lokalu", "DaneFirmy", "Adres");
			AddDataField("Kod pocztowy", "DaneFirmy", "Kod", EditorFieldType.PostCode);
			AddDataField("Miejscowość", "DaneFirmy", "Miejscowosc", EditorFieldType.City);
			AddDataField("Województwo", "DaneFirmy", "Wojewodztwo", new Wojewodztwa());
			AddDataField("Powiat", "DaneFirmy", "Powiat");
			AddDataField("Gmina", "DaneFirmy", "Gmina");
			AddDataField("Firma posiada osobowość prawną", "DaneFirmy", "OsobowoscPrawna", EditorFieldType.Boolean);
			AddDataField("Firma jest podatnikiem VAT", "DaneFirmy", "VAT", EditorFieldType.Boolean);
			AddDataField("Firma rozlicza VAT metodą kasową", "DaneFirmy", "MetodaKasowa", EditorFieldType.Boolean);
			AddDataField("Firma rozlicza PIT metodą kasową", "DaneFirmy", "PITKasowy", EditorFieldType.Boolean);

			AddSeparator("Opcjonalnie inne dane wystawcy");

			// The optional issuer block uses the group Wystawca. Its NIP lookup in ValueChanged
			// fills only REGON, name, address, postal code and city, and its postal code has its
			// own city lookup.
			AddDataField("NIP", "Wystawca", "NIP", EditorFieldType.PolishNIP);
			AddDataField("REGON", "Wystawca", "REGON", EditorFieldType.PolishREGON);
			AddDataField("Pełna nazwa firmy (lub imię i nazwisko)", "Wystawca", "NazwaFirmy");
			AddDataField("Ulica, nr budynku, nr lokalu", "Wystawca", "Adres");
			AddDataField("Kod pocztowy", "Wystawca", "Kod", EditorFieldType.PostCode);
			AddDataField("Miejscowość", "Wystawca", "Miejscowosc", EditorFieldType.City);
			AddDataField("Rola", "Wystawca", "Rola", new Podmiot3RolaWystawcy());

			#endregion

			#region Dodatkowe identyfikatory

			AddSection("Dodatkowe identyfikatory", "identyfikator.png");

			AddDataField("KRS", "DaneFirmy", "KRS");
			AddDataField("Kapitał zakładowy", "DaneFirmy", "Kapital");
			// SME is registered only when Faktura.JestSprzedazMagazyn is true. The same flag adds,
			// hides or relabels fields throughout Create, so the two variants do not share one
			// field set.
			if (Faktura.JestSprzedazMagazyn)
			{
				AddDataField("SME", "DaneFirmy", "SME");
			}
			AddDataField("BDO", "DaneFirmy", "BDO");
			AddDataField("EORI", "DaneFirmy", "EORI");
			AddDataField("REX", "DaneFirmy", "REX");
			AddDataField("GLN", "DaneFirmy", "GLN");
			AddDataField("Nazwa dodatkowego identyfikatora", "DaneFirmy", "DodatkowyIdentyfikatorNazwa");
			AddDataField("Dodatkowy identyfikator", "DaneFirmy", "DodatkowyIdentyfikator");

			#endregion

			#region Dane kontaktowe

			AddSection("Dane kontaktowe", "kontakt.png");

			AddDataField("Telefon", "DaneFirmy", "Telefon");
			AddDataField("Faks", "DaneFirmy", "Faks");
			AddDataField("E-mail", "DaneFirmy", "Email", EditorFieldType.Email);
			AddDataField("www", "DaneFirmy", "www");

			#endregion

			#region Konta bankowe

			AddSection("Konta bankowe", "konta.png");

			// Konto1 to Konto4 are handled as a group in ValueChanged: an edit to any of them
			// reformats all four and fills Bank and SWIFT for the edited one only.
			AddDataField("Numer konta", "DaneFirmy", "Konto1", EditorFieldType.Iban);
			AddDataField("Nazwa banku", "DaneFirmy", "Bank1");
			// The mask accepts 8 or 11 characters: six letters, then two letters or digits, then
			// an optional group of three letters or digits. A 9- or 10-character code does not
			// match.
			AddDataField("Kod SWIFT", "DaneFirmy", "SWIFT1", mask: "[A-Z]{6}[A-Z0-9]{2}([A-Z0-9]{3}){0,1}");

			AddSeparator("Drugie konto");

			AddDataField("Numer konta", "DaneFirmy", "Konto2", EditorFieldType.Iban);
			AddDataField("Nazwa banku", "DaneFirmy", "Bank2");
			AddDataField("Kod SWIFT", "DaneFirmy", "SWIFT2", mask: "[A-Z]{6}[A-Z0-9]{2}([A-Z0-9]{3}){0,1}");

			AddSeparator("Trzecie konto");

			AddDataField("Numer konta", "DaneFirmy", "Konto3", EditorFieldType.Iban);
			AddDataField("Nazwa banku", "DaneFirmy", "Bank3");
			AddDataField("Kod SWIFT", "DaneFirmy", "SWIFT3", mask: "[A-Z]{6}[A-Z0-9]{2}([A-Z0-9]{3}){0,1}");

			AddSeparator("Czwarte konto");

			AddDataField("Numer konta", "DaneFirmy", "Konto4", EditorFieldType.Iban);
			AddDataField("Nazwa banku", "DaneFirmy", "Bank4");
			AddDataField("Kod SWIFT", "DaneFirmy", "SWIFT4", mask: "[A-Z]{6}[A-Z0-9]{2}([A-Z0-9]{3}){0,1}");

			#endregion

			#region Opcje kontrahenta

			AddSection("Kontrahenci", "kontrahenci.png");

			AddDataField("Rodzaje kontrahentów w formie drzewa hierarchicznego", "Ogolne", "StarzyKontrahenci", EditorFieldType.Boolean);
			// Shown only in the variant without JestSprzedazMagazyn. In other places the flag adds
			// fields instead of removing them.
			if (!Faktura.JestSprzedazMagazyn)
			{
				AddDataField("Przed dodaniem dokumentu wyświetl okno wyboru kontrahenta", "Dokumenty", "AutoKontrahenci", EditorFieldType.Boolean);
			}
			AddDataField("Nie pozwalaj na dodanie kontrahenta o tym samym NIP", "Kontrahenci", "KontrahentNiePowtarzajNIP", EditorFieldType.Boolean);
			AddDataField("Podczas wyboru kontrahenta z bazy sprawdzaj w Internecie aktualność danych", "Dokumenty", "SprawdzajKontrah", EditorFieldType.Boolean);
			AddDataField("Umożliwiaj wskazanie kraju kontrahenta na dokumentach złotówkowych", "Dokument", "KrajNaKrajowych", EditorFieldType.Boolean);
			AddDataField("Umożliwiaj wskazanie wielu podmiotów trzecich na dokumencie", "Dokument", "WielePodmiotowTrzecich", EditorFieldType.Boolean);
			AddDataField("Podczas zapisu dokumentu proponuj dodanie kontrahenta do bazy danych", "Dokumenty", "ZapisKontrah", EditorFieldType.Boolean);

			#endregion

			#region Ustawienia kartotek

			AddSection("Towary i usługi", "kartoteki.png");

			if (!Faktura.JestSprzedazMagazyn)
			{
				AddDataField("Przed dodaniem pozycji wyświetl okno wyboru towaru lub usługi", "Dokumenty", "AutoKartoteki", EditorFieldType.Boolean);
			}
			AddDataField("Nazwa dodatkowego pola", "Ogolne", "Cecha");
			AddDataField("Liczba miejsc po przecinku w JM", "Ogolne", "PrecyzjaJM", new IloscMiejscJM());

			AddSeparator("Ceny");

			AddDataField("Waluta towarów i usług", "Ogolne", "Waluta", new Waluta());
			AddDataField("Liczba miejsc po przecinku w ceanch", "Ogolne", "PrecyzjaCen", new IloscMiejscCena());
			AddDataField("Nazwa dla ceny 1", "Ogolne", "Cena1");
			AddDataField("Nazwa dla ceny 2", "Ogolne", "Cena2");
			AddDataField("Nazwa dla ceny 3", "Ogolne", "Cena3");
			AddDataField("Nazwa dla ceny 4", "Ogolne", "Cena4");
			AddDataField("Sposób wyliczania cen", "Ogolne", "WyliczanieCen", new WyliczanieCen());

			AddSeparator("Blokady");

			AddDataField("Nie pozwalaj na dodanie towaru lub usługi o tym samym identyfikatorze", "Ogolne", "KartotekaNiePozwalajIdentyfikator", EditorFieldType.Boolean);
			AddDataField("Nie pozwalaj na dodanie towaru lub usługi o tym samym kodzie kreskowym", "Ogolne", "KartotekaNiePozwalajKodKreskowy", EditorFieldType.Boolean);
			// The label joins the current stored value of Ogolne.Cecha when Create runs. Renaming
			// that field does not change this label until Create runs again, and an empty value
			// leaves the label ending in "o tym samym ".
			AddDataField("Nie pozwalaj na dodanie towaru lub usługi o tym samym " + Settings.ReadString("Ogolne", "Cecha", ""), "Ogolne", "KartotekaNiePozwalajCecha", EditorFieldType.Boolean);
			AddDataField("Podczas zapisu pozycji proponuj dodanie towaru lub usługi do bazy danych", "Dokumenty", "ZapisTowaru", EditorFieldType.Boolean);

			#endregion

			#region Ustawienia dokumentu

			AddSection("Dokument", "sprzedaz.png");

			// AbsoluteValidation compares the seller, buyer and addressee labels pairwise, so all
			// three must differ. The third-party label is not part of that check.
			AddDataField("Oznaczenie sprzedawcy", "Wydruk", "OznaczenieSprzedawca", EditorFieldType.Text, true, 0, "");
			AddDataField("Oznaczenie nabywcy", "Wydruk", "OznaczenieNabywca", EditorFieldType.Text, true, 0, "");
			AddDataField("Oznaczenie adresata", "Wydruk", "OznaczenieAdresat", EditorFieldType.Text, true, 0, "");
			AddDataField("Oznaczenie podmiotu trzeciego", "Wydruk", "OznaczeniePodmiot3", EditorFieldType.Text, true, 0, "");
			AddDataField("Stosuj wspólną numerację dla wszystkich rodzajów dokumentów sprzedaży", "Dokumenty", "WspolnaNumeracja", EditorFieldType.Boolean);

			AddSeparator("Płatności");

			AddDataField("Przy dodawaniu nowych dokumentów zaznaczaj domyślnie Split payment", "Dokumenty", "DomyslneSplitPayment", EditorFieldType.Boolean);
			AddDataField("Ostrzegaj o konieczności zastosowania Split payment", "Dokumenty", "OstrzegajSplitPayment", EditorFieldType.Boolean);

			AddSeparator("Pozycje dokumentu");

			if (Faktura.JestSprzedazMagazyn)
			{
				AddDataField("Przy dodawaniu pozycji do dokumentów możliwość wyliczania marży i narzutu", "Dokumenty", "AutoMarza", EditorFieldType.Boolean);
			}
			AddDataField("Przy dodawaniu pozycji do dokumentów sprzedaży podpowiadaj ostatnią cenę sprzedaży", "Dokumenty", "OstatniaCenaSprzedazy", EditorFieldType.Boolean);
			AddDataField("Przy dodawaniu pozycji do dokumentów zakupu podpowiadaj ostatnią cenę zakupu", "Dokumenty", "OstatniaCenaZakupu", EditorFieldType.Boolean);
			AddDataField("Możlwiość wpisywania cen netto i brutto", "Dokumenty", "NettoBrutto", EditorFieldType.Boolean);
			AddDataField("Sposób wyliczania rabatów", "Dokumenty", "RabatOdWartosci", new WyliczanieRabatow());
			AddDataField("Ostrzegaj przed próbą ponownego dodania tego samego towaru lub usługi", "Dokumenty", "OstrzegajPrzedPonownymDodaniem", EditorFieldType.Boolean);
			if (Faktura.JestSprzedazMagazyn)
			{
				AddDataField("Ostrzegaj przed próbą realizacji ilości, która spowoduje przekroczenie dostępnego stanu", "Dokumenty", "NiePozwalajNaMinus", EditorFieldType.Boolean);
				AddDataField("Ostrzegaj przed próbą sprzedaży poniżej ostatniej ceny zakupu", "Dokumenty", "NiePozwalajPonizejCeny", EditorFieldType.Boolean);
			}
			AddDataField("Nie pozwalaj na dodanie towaru lub usługi w zerowej cenie", "Dokumenty", "NiePozwalajZeroZlotych", EditorFieldType.Boolean);

			AddSeparator("Podsumowanie");

			AddDataField("Sposób wyliczania zestawienia VAT", "Dokumenty", "ZestawieniePozycja", new WyliczanieZestawieniaVAT());

			AddSeparator("Uwagi");

			AddDataField("Treść uwag", "Dokumenty", "Uwagi", EditorFieldType.MultilineText);

			#endregion

			#region Inne ustawienia

			AddSection("Dokumenty", "dokumenty.png");

			if (Faktura.JestSprzedazMagazyn)
			{
				// The key NiePozwalajPrzedInwent is registered in both branches with a different
				// label, so the stored setting is the same in either variant.
				AddDataField("Osobne widoki dla wszystkich typów dokumentów", "Dokumenty", "TypyOsobno", EditorFieldType.Boolean);
				AddDataField("Nie pozwalaj na modyfikację dokumentów rozliczonych, wysłanych do KSeF, zafiskalizowanych i sprzed inwentaryzacji", "Dokumenty", "NiePozwalajPrzedInwent", EditorFieldType.Boolean);
			}
			else
			{
				AddDataField("Nie pozwalaj na modyfikację dokumentów rozliczonych, wysłanych do KSeF i zafiskalizowanych", "Dokumenty", "NiePozwalajPrzedInwent", EditorFieldType.Boolean);
			}
			AddDataField("Podczas realizacji dokumentów grupuj te same towary i usługi", "Dokumenty", "GrupujKartoteki", EditorFieldType.Boolean);
			AddDataField("Wyróżnij na czerwono dokumenty nierozliczone w terminie", "Dokumenty", "PoTerminieNaCzerwono", EditorFieldType.Boolean);
			if (Faktura.JestSprzedazMagazyn)
			{
				// The key UwzglednijProformy is shared by both branches; only the wording differs.
				AddDataField("W podsumowaniach uwzględniaj także dokumenty powiązane i proforma", "Dokumenty", "UwzglednijProformy", EditorFieldType.Boolean);
			}
			else
			{
				AddDataField("W podsumowaniach uwzględniaj także proformy", "Dokumenty", "UwzglednijProformy", EditorFieldType.Boolean);
			}

			// This whole section exists only in the JestSprzedazMagazyn variant.
			if (Faktura.JestSprzedazMagazyn)
			{
				#region Allegro

				AddSection("Allegro", "allegro.png");

				AddDataField("Integracja z Allegro", "Ogolne", "Allegro", EditorFieldType.Boolean);
				AddDataField("Przy każdym logowaniu wymuszaj ponowną autoryzację", "Dokumenty", "PonownaAutoryzacja", EditorFieldType.Boolean);
				AddDataField("Dokumentom realizowanym na podstawie aukcji nadawaj aktualne daty sprzedaży", "Dokumenty", "AllegroAktualneDaty", EditorFieldType.Boolean);
				AddDataField("Przenoś do dokumentów dane odbiorcy", "Kontrahenta", "AllegroImportOdbiorcy", EditorFieldType.Boolean);
				AddDataField("Umieszczaj w uwagach dokumentu nick kupującego", "Dokumenty", "NickAllegro", EditorFieldType.Boolean);
				AddDataField("Do aukcji płatnych przy odbiorze generuj dokumenty oznaczone jako opłacone", "Dokumenty", "AllegroPobranie", EditorFieldType.Boolean);

				#endregion
			}

			#region Rozrachunki

			AddSection("Rozrachunki", "rozliczenia.png");

			// The boolean passed to RodzajNumeracji configures that option list. The KP and KW
			// prefix fields below are plain text.
			AddDataField("Rodzaj numeracji dokumentów kasowych", "Rozrachunki", "Numeracja", new RodzajNumeracji(false));
			AddDataField("Oznaczenie wpłat gotówkowych", "Rozrachunki", "PrzedrostekKP");
			AddDataField("Oznaczenie wypłat gotówkowych", "Rozrachunki", "PrzedrostekKW");

			#endregion

			#endregion

			AddSection("Wydruki", "print.png");
			AddDataField("Automatycznie otwieraj okno potwierdzenia wydruku po zapisie dokumentu", "Wydruk", "AutomatyczniePoZapisie", EditorFieldType.Boolean);
			AddDataField("Drukuj osobno oryginał i kopię", "Wydruk", "OryginalKopia", EditorFieldType.Boolean);
			AddDataField("Oznaczaj wydruki \"oryginał\" i \"kopia\"", "Wydruk", "DrukujEtykieteOryginalKopia", EditorFieldType.Boolean);
			AddDataField("Drukuj na dokumentach powiązanych numer i datę dokumentu źródłowego", "Wydruk", "DrukujDaneZrodlowego", EditorFieldType.Boolean);
			AddDataField("Drukowanie daty sprzedaży", "Wydruk", "DrukujDataSprzedazy", new SposobWyswietlaniaDatySprzedazy());
			AddDataField("Drukowanie terminu płatności", "Wydruk", "IloscDniTerminu", new SposobWyswietlaniaTerminuPlatnosci());
			AddDataField("Drukuj miejsce na podpis wystawcy", "Wydruk", "DrukujWystawce", EditorFieldType.Boolean);
			AddDataField("Drukuj miejsce na podpis odbiorcy", "Wydruk", "DrukujOdbiorce", EditorFieldType.Boolean);
			AddDataField("Dwujęzykowe tłumaczenia dokumentów walutowych", "Wydruk", "DwaJezyki", EditorFieldType.Boolean);
			AddDataField("Drukuj dodatkowe zestawienie VAT i przelicznik na fakturach walutowych", "Wydruk", "DrukujZestawienieVATPLN", EditorFieldType.Boolean);
			AddDataField("Drukuj kurs i numer tabeli kursowej na dostawach wewnątrzwspólnotowych", "Wydruk", "DrukujKursWDT", EditorFieldType.Boolean);

			// DrukujCenyNaWZPZ and DrukujSumy keep their keys in both variants; only the labels
			// say whether WZ documents are included.
			if (Faktura.JestSprzedazMagazyn)
			{
				AddDataField("Drukuj ceny na WZ i potwierdzeniu WDT", "Wydruk", "DrukujCenyNaWZPZ", EditorFieldType.Boolean);
				AddDataField("Drukuj podsumowania na WZ i potwierdzeniu WDT", "Wydruk", "DrukujSumy", EditorFieldType.Boolean);
			}
			else
			{
				AddDataField("Drukuj ceny na potwierdzeniu WDT", "Wydruk", "DrukujCenyNaWZPZ", EditorFieldType.Boolean);
				AddDataField("Drukuj podsumowania na potwierdzeniu WDT", "Wydruk", "DrukujSumy", EditorFieldType.Boolean);
			}

			AddDataField("Drukuj zgrupowane podsumowanie JM na WZ i potwierdzeniu WDT", "Wydruk", "SumaJM", EditorFieldType.Boolean);
			AddDataField("Procedura marży na wydrukach", "Wydruk", "StopkaMarza", new ProceduraMarzy());

			AddSection("Grafika na wydruku", "grafika.png");

			// Logo and stamp each have a flag, a file, a width and an alignment. ValueChanged
			// enables the last three only while the flag is on, and AbsoluteValidation requires an
			// image and a width from 10 to 100 whenever the flag is on.
			AddDataField("Logo", "Wydruk", "JestLogo", EditorFieldType.Boolean);
			AddDataField("Plik z logo", "Wydruk", "Logo", EditorFieldType.File);
			AddDataField("Szerokość logo [%]", "Wydruk", "LogoSzerokosc", EditorFieldType.Float);
			AddDataField("Wyrównanie logo", "Wydruk", "LogoRownaj", new WyrownanieWydruk());

			AddDataField("Pieczęć", "Wydruk", "JestPieczec", EditorFieldType.Boolean);
			AddDataField("Plik z pieczęcią", "Wydruk", "Pieczec", EditorFieldType.File);
			AddDataField("Szerokość pieczęci [%]", "Wydruk", "PieczecSzerokosc", EditorFieldType.Float);
			AddDataField("Wyrównanie pieczęci", "Wydruk", "PieczecRownaj", new WyrownanieWydruk());

			AddSeparator("Dodatkowe uwagi tekstowe");

			AddDataField("Wyrównanie", "Wydruk", "WyrownanieUwag", new WyrownanieWydruk());
			AddDataField("Rozmiar czcionki", "Wydruk", "RozmiarUwag", new FontSize());

			// This AddSection overload takes a browser and no image, so the image is set right
			// after on Sections[Sections.Count - 1]. That works only while no other section is
			// added in between.
			AddSection("Kolumny na wydruku", new BrowserKolumny(), false);
			Sections[Sections.Count - 1].ImageFileName = "kolumny.png";

			// The fiscal printer and accounting sections are registered only when Utils.IsWinForms
			// is true.
			if (Utils.IsWinForms)
			{
				#region Drukarka fiskalna

				AddSection("Drukarka fiskalna", "fiscal.png");

				// Obsluga controls the enabled state of Protokol, and through it Port,
				// StronaKodowa, ProponujFiskalizacje and NumerySystemowe, in ValueChanged.
				AddDataField("Używaj drukarki fiskalnej", "DrukarkaFiskalna", "Obsluga", EditorFieldType.Boolean, false);
				AddDataField("Protokół", "DrukarkaFiskalna", "Protokol", new DrukarkaFiskalnaProtokol(), true);
				AddDataField("Port", "DrukarkaFiskalna", "Port", new DrukarkaFiskalnaPort(), true);
				AddDataField("Kodowanie polskich znaków", "DrukarkaFiskalna", "StronaKodowa", new DrukarkaFiskalnaStronaKodowa(), true);
				AddDataField("Po zapisie dokumentu proponuj fiskalizację", "Dokumenty", "ProponujFiskalizacje", EditorFieldType.Boolean);
				AddDataField("Umieszczaj na wydrukach fiskalnych numer dokumentu z programu", "DrukarkaFiskalna", "NumerySystemowe", EditorFieldType.Boolean);

				#endregion

				#region Księgowanie

				AddSection("Księgowanie", "ksiegowanie.png");

				AddDataField("Integracja z programem do księgowości", "Ksiegowanie", "Integracja", EditorFieldType.Boolean);
				// Picking a program in ValueChanged overwrites BazaDanych with the path derived
				// from Ksiegowanie.Sciezka for the chosen value.
				AddDataField("Program do księgowości", "Ksiegowanie", "ProgramKsiegowy", new ProgramyKsiegowe());
				AddDataField("Baza danych", "Ksiegowanie", "BazaDanych", EditorFieldType.Directory);
				AddDataField("Automatyczne księgowanie", "Ksiegowanie", "AutomatycznaKsiegowanie", EditorFieldType.Boolean);

				#endregion
			}

			#region KSeF

			AddSection("KSeF", "ksef.png");

			// In ValueChanged, method value 1 enables the default signature field and value 2
			// enables the token. Changing the method, the signature or the token clears
			// KSeF.RefreshToken.
			AddDataField("Metoda autoryzacji", "KSeF", "AuthorizationMethod", new MetodaAutoryzacjiKSeF(true));

			AddSeparator("Podpis kwalifikowany");

			AddDataField("Domyślny", "KSeF", "Podpis.Domyslny", new ListaCertyfikatowKSeF());

			AddSeparator("Token");

			AddDataField("Token", "KSeF", "Token2", EditorFieldType.Memo);
			// Buttons are given handler methods of this class. They open help or
			// certificate-loading editors through Controller instead of editing a stored field.
			AddButton("Skąd wziąć token", "help.png", PomocTokenClick);

			AddSeparator("Certyfikaty");

			AddButton("Załaduj cert. uwierzytelniający", "certyfikat.png", ZaladujCertyfikatUwierzytelniajacyClick);
			AddButton("Załaduj certyfikat offline", "certyfikat.png", ZaladujCertyfikatOfflineClick);

			// The template option is not registered when Utils.IsCocoa is true.
			if (!Utils.IsCocoa)
			{
				AddSeparator("Inne");

				AddDataField("Do wizualizacji używaj szablonu Ministerstwa Finansów", "KSeF", "SzablonMF", EditorFieldType.Boolean);
			}

			#endregion

			// base.Create runs only after every section is registered. GridUsers is checked for
			// null before its editor is replaced with EditorUserFaktura.
			base.Create();

			if (GridUsers != null)
				GridUsers.Editor = typeof(EditorUserFaktura);
		}

		protected override void ValueChanged(EditorField editorField)
		{
			// The base handler runs before the lookups and the enabled-state updates below.
			base.ValueChanged(editorField);

			// Lookups run on every change of the NIP field. A failed lookup (null or Status -1)
			// leaves every company field as it was.
			if (editorField.ColumnName == "DaneFirmy.NIP")
			{
				REST rest = new REST();
				Company company = rest.Company(editorField.AsString);

				// Status -1 is treated as "not found", the same as a null result.
				if ((company != null) && (company.Status != -1))
				{
					this["DaneFirmy.NazwaFirmy"].Value = company.Nazwa;
					this["DaneFirmy.REGON"].Value = company.REGON;
					this["DaneFirmy.Adres"].Value = company.Adres;
					this["DaneFirmy.Kod"].Value = company.KodPocztowy;
					this["DaneFirmy.Miejscowosc"].Value = company.Miejscowosc;
					this["DaneFirmy.Wojewodztwo"].Value = company.Wojewodztwo;
					this["DaneFirmy.Powiat"].Value = company.Powiat;
					this["DaneFirmy.Gmina"].Value = company.Gmina;
					this["DaneFirmy.Telefon"].Value = company.Telefon1;
					this["DaneFirmy.www"].Value = company.www;
					this["DaneFirmy.OsobowoscPrawna"].Value = company.OsobaPrawna;
					if (Faktura.JestSprzedazMagazyn)
					{
						// The VAT flag is refreshed only in the JestSprzedazMagazyn variant. It
						// becomes true only when the returned Code equals "C"; any other code
						// clears it.
						VerifyVAT verifyVat = rest.VerifyVAT(editorField.AsString);
						this["DaneFirmy.VAT"].Value = (verifyVat.Code == "C");
					}
				}
			}
			else if (editorField.ColumnName == "DaneFirmy.Kod")
			{
				// The city is replaced only when the lookup returns a non-empty city, so an
				// unknown postal code keeps the city that was typed.
				PostCode postCode = new REST().PostCode(editorField.AsString);
				if ((postCode != null) && (Utils.ToString(postCode.City) != ""))
					this["DaneFirmy.Miejscowosc"].Value = postCode.City;
			}

			// A separate if chain, so the Wystawca fields are tested independently of the
			// DaneFirmy chain above. A column name can match at most one branch.
			if (editorField.ColumnName == "Wystawca.NIP")
			{
				Company company = new REST().Company(editorField.AsString);

				if ((company != null) && (company.Status != -1))
				{
					this["Wystawca.REGON"].Value = company.REGON;
					this["Wystawca.NazwaFirmy"].Value = company.Nazwa;
					this["Wystawca.Adres"].Value = company.Adres;
					this["Wystawca.Kod"].Value = company.KodPocztowy;
					this["Wystawca.Miejscowosc"].Value = company.Miejscowosc;
				}
			}
			else if (editorField.ColumnName == "Wystawca.Kod")
			{
				PostCode postCode = new REST().PostCode(editorField.AsString);
				if ((postCode != null) && (Utils.ToString(postCode.City) != ""))
					this["Wystawca.Miejscowosc"].Value = postCode.City;
			}

			if (editorField.ColumnName == "Ksiegowanie.ProgramKsiegowy")
			{
				// Choosing a program resets the database path, replacing any directory set
				// earlier.
				this["Ksiegowanie.BazaDanych"].Value = Ksiegowanie.BazaDanych(Ksiegowanie.Sciezka(editorField.AsInt));
			}

			// IndexOf == 0 is a prefix test, so it matches Konto1 to Konto4. For example, editing
			// Konto2 reformats all four numbers and calls rest.IBAN only when i is 2.
			if (editorField.ColumnName.IndexOf("DaneFirmy.Konto") == 0)
			{
				REST rest = new REST();

				for (int i = 1; i <= 4; i++)
				{
					// Reformatting runs before the lookup, so the IBAN service receives the
					// formatted number. The other three accounts are rewritten on every account
					// edit.
					this["DaneFirmy.Konto" + i.ToString()].Value = Utils.FormatIBAN(this["DaneFirmy.Konto" + i.ToString()].AsString);
					if (this["DaneFirmy.Konto" + i.ToString()].ColumnName == editorField.ColumnName)
					{
						IBAN iban = rest.IBAN(this["DaneFirmy.Konto" + i.ToString()].AsString);
						// When the lookup returns null, the existing bank name and SWIFT stay
						// unchanged.
						if (iban != null)
						{
							this["DaneFirmy.Bank" + i.ToString()].Value = iban.Bank;
							this["DaneFirmy.SWIFT" + i.ToString()].Value = iban.SWIFT;
						}
					}
				}
			}

			// Any change to the authorization method, the default signature or the token discards
			// the stored refresh token, so it is not reused with other credentials.
			if ((editorField.ColumnName == "KSeF.AuthorizationMethod") || (editorField.ColumnName == "KSeF.Podpis.Domyslny") || (editorField.ColumnName == "KSeF.Token2"))
			{
				this["KSeF.RefreshToken"].Value = "";
			}

			// The enabled states below are recomputed after every change, whatever field triggered
			// it. The mask is editable only when the numbering type is 4.
			this["Dokumenty.Maska.1"].Enabled = (this["Dokumenty.Numeracja.1"].AsInt == 4);
			this["DrukarkaFiskalna.Protokol"].Enabled = this["DrukarkaFiskalna.Obsluga"].AsBoolean;
			// Dependent fields copy the Enabled state of their parent rather than its value, so
			// turning Obsluga off disables the whole printer chain in one pass.
			this["DrukarkaFiskalna.Port"].Enabled = (this["DrukarkaFiskalna.Protokol"].Enabled);
			this["DrukarkaFiskalna.StronaKodowa"].Enabled = (this["DrukarkaFiskalna.Protokol"].Enabled);
			this["Dokumenty.ProponujFiskalizacje"].Enabled = (this["DrukarkaFiskalna.Protokol"].Enabled);
			this["DrukarkaFiskalna.NumerySystemowe"].Enabled = (this["DrukarkaFiskalna.Protokol"].Enabled);
			// The logo width and alignment follow the Enabled state of Wydruk.Logo, which follows
			// JestLogo. The stamp uses the same pattern.
			this["Wydruk.Logo"].Enabled = this["Wydruk.JestLogo"].AsBoolean;
			this["Wydruk.LogoSzerokosc"].Enabled = this["Wydruk.Logo"].Enabled;
			this["Wydruk.LogoRownaj"].Enabled = this["Wydruk.Logo"].Enabled;
			this["Wydruk.Pieczec"].Enabled = this["Wydruk.JestPieczec"].AsBoolean;
			this["Wydruk.PieczecSzerokosc"].Enabled = this["Wydruk.Pieczec"].Enabled;
			this["Wydruk.PieczecRownaj"].Enabled = this["Wydruk.Pieczec"].Enabled;
			// BazaDanych and AutomatycznaKsiegowanie are enabled only while ProgramKsiegowy is,
			// which means only while Integracja is checked.
			this["Ksiegowanie.ProgramKsiegowy"].Enabled = this["Ksiegowanie.Integracja"].AsBoolean;
			this["Ksiegowanie.BazaDanych"].Enabled = this["Ksiegowanie.ProgramKsiegowy"].Enabled;
			this["Ksiegowanie.AutomatycznaKsiegowanie"].Enabled = this["Ksiegowanie.ProgramKsiegowy"].Enabled;
			// Method 2 enables only the token and method 1 only the signature. Any other value
			// disables both.
			this["KSeF.Token2"].Enabled = this["KSeF.AuthorizationMethod"].AsInt == 2;
			this["KSeF.Podpis.Domyslny"].Enabled = this["KSeF.AuthorizationMethod"].AsInt == 1;
		}

		/// <summary>
		/// Handles only the logo and stamp columns and ignores any other column. The image content
		/// goes into Store under the column name, while the field keeps only the file name.
		/// </summary>
		public override void LoadFromFile(string columnName, string fileName)
		{
			if (columnName == "Wydruk.Logo")
			{
				Store.LoadFromFile("Wydruk.Logo", fileName);
				this["Wydruk.Logo"].Value = Path.GetFileName(fileName);
				// Loading a file turns the visibility flag on, so the image is used without a
				// separate click.
				this["Wydruk.JestLogo"].Value = true;
			}
			else if (columnName == "Wydruk.Pieczec")
			{
				// Same steps as the logo branch, using the stamp's Store key, file name field and
				// flag.
				Store.LoadFromFile("Wydruk.Pieczec", fileName);
				this["Wydruk.Pieczec"].Value = Path.GetFileName(fileName);
				this["Wydruk.JestPieczec"].Value = true;
			}
		}

		public override bool AbsoluteValidation(out string message)
		{
			// Checks run in a fixed order and the first one that fails sets message and returns
			// false, so only one problem is reported at a time.
			message = "";

			// For example, seller "Sprzedawca", buyer "Nabywca" and addressee "Nabywca" fail on
			// the second comparison. Three empty labels also fail, because they are equal.
			if ((this["Wydruk.OznaczenieSprzedawca"].AsString == this["Wydruk.OznaczenieNabywca"].AsString) ||
				 (this["Wydruk.OznaczenieNabywca"].AsString == this["Wydruk.OznaczenieAdresat"].AsString) ||
				(this["Wydruk.OznaczenieAdresat"].AsString == this["Wydruk.OznaczenieSprzedawca"].AsString))
			{
				message = "Oznaczenia dla sprzedawcy, nabywcy oraz odbiorcy nie mogą być takie same.";
				return false;
			}

			// When integration is off, no accounting field is checked at all.
			if (this["Ksiegowanie.Integracja"].AsBoolean)
			{
				if (this["Ksiegowanie.ProgramKsiegowy"].AsInt == 0)
				{
					message = "Włączono integrację z programem do księgowości, ale nie wskazano programu księgowego. Przejdź do zakładki \"Księgowanie\" i wskaż program księgowy lub wyłącz integrację.";
					return false;
				}
				if (this["Ksiegowanie.BazaDanych"].AsString == "")
				{
					message = "Włączono integrację z programem do księgowości, ale nie wskazano bazy danych programu księgowego. Przejdź do zakładki \"Księgowanie\" i wskaż bazę danych programu księgowego lub wyłącz integrację.";
					return false;
				}
			}

			// Fails only when the flag is on, Store has no logo entry and the field is null.
			// Either a stored image or a non-null file name lets the check pass.
			if (this["Wydruk.JestLogo"].AsBoolean && !Store.Exists("Wydruk.Logo") && (this["Wydruk.Logo"].IsNull))
			{
				message = "Włączono widoczność logo, ale nie wczytano obrazu.";
				return false;
			}

			if (this["Wydruk.JestPieczec"].AsBoolean && !Store.Exists("Wydruk.Pieczec") && (this["Wydruk.Pieczec"].IsNull))
			{
				message = "Włączono widoczność pieczęci, ale nie wczytano obrazu.";
				return false;
			}

			if (this["Wydruk.JestLogo"].AsBoolean)
			{
				// The bounds are inclusive: 10 and 100 pass, while 9.5 or 100.5 fail.
				if ((this["Wydruk.LogoSzerokosc"].AsFloat < 10) || (this["Wydruk.LogoSzerokosc"].AsFloat > 100))
				{
					message = "Szerokość logo musi zawierać się w przedziale od 10% do 100%.";
					return false;
				}
			}

			if (this["Wydruk.JestPieczec"].AsBoolean)
			{
				if ((this["Wydruk.PieczecSzerokosc"].AsFloat < 10) || (this["Wydruk.PieczecSzerokosc"].AsFloat > 100))
				{
					message = "Szerokość pieczęci musi zawierać się w przedziale od 10% do 100%.";
					return false;
				}
			}

			// The token is checked only for method 2. With other methods an empty or malformed
			// token is accepted.
			if (this["KSeF.AuthorizationMethod"].AsInt == 2)
			{
				if (this["KSeF.Token2"].AsString.Trim().Length == 0)
				{
					message = "Nie podano tokena autoryzacyjnego dla Krajowego Systemu e-Faktur.";
					return false;
				}

				// After trimming, a non-empty token must be exactly 116 characters long. For
				// example, a 115-character token gets the format message instead of the
				// missing-token message.
				if ((this["KSeF.Token2"].AsString.Trim().Length > 0) && (this["KSeF.Token2"].AsString.Trim().Length != 116))
				{
					message = "Nieprawidłowy format tokena autoryzacyjnego.";
					return false;
				}
			}

			return true;
		}

		private void PomocTokenClick(object sender, EventArgs e)
		{
			// Opens the token help page through Controller.GoToWebsite.
			Controller.GoToWebsite("https://www.help-portal.example/faq/wspolne/545");
		}

		private void ZaladujCertyfikatUwierzytelniajacyClick(object sender, EventArgs e)
		{
			// The refresh token is cleared only when Controller.Update returns true, so a new
			// authentication certificate is not paired with the old refresh token.
			if (Controller.Update(new EditorLadowanieCertyfikatu(), 0))
				this["KSeF.RefreshToken"].Value = "";
		}

		private void ZaladujCertyfikatOfflineClick(object sender, EventArgs e)
		{
			// Opens the offline certificate editor. The result of Controller.Update is not used
			// and no field is changed.
			Controller.Update(new EditorLadowanieCertyfikatuOffline(), 0);
		}

		private void ZaladujCertyfikatUwierzytelniajacyUzytkownikaClick(object sender, EventArgs e)
		{
			// Opens EditorLadowanieCertyfikatuUzytkownika through Controller.Update and ignores
			// the result.
			Controller.Update(new EditorLadowanieCertyfikatuUzytkownika(), 0);
		}
	}
}
