/*
 * Builds the settings editor for the Rachunek module and keeps its fields consistent while the
 * user edits them. Create lays out sections, separators, buttons and fields in display order, and
 * each field is later addressed by a "Group.Name" column name. ValueChanged runs after each edit.
 * It fills company, postcode and bank data from REST lookups, clears the KSeF refresh token when
 * credentials change, and recomputes which fields are enabled. LoadFromFile stores the logo and
 * stamp images in Store. AbsoluteValidation checks rules that span several fields and stops at the
 * first one that fails.
 */
using System;
using System.IO;
using This = TalroVia.Rachunek;
using Galnevex.Library;
using TalroVia.Faktura;

namespace TalroVia.Rachunek
{
  /// <summary>
  /// Editor configuration for the module's settings. Field values are read and written through the
  /// indexer by column name, and images are kept in Store next to the field values.
  /// </summary>
  public class ConfigurationRachunek : Configuration
  {
    /// <summary>
    /// Order matters here: each AddDataField and AddSeparator attaches to the most recent
    /// AddSection, so moving a line moves the field to another tab.
    /// </summary>
    public override void Create()
    {
      AddSection("Dane firmy", "danefirmy.png");
      // The NIP field is more than plain input, because ValueChanged treats a change to it as a
      // trigger to fill the address and contact fields.
      AddDataField("NIP", "DaneFirmy", "NIP", EditorFieldType.Nip, false, 0, "");
      AddDataField("REGON", "DaneFirmy", "REGON", EditorFieldType.Regon, false, 0, "");
      AddDataField("PESEL", "DaneFirmy", "PESEL", EditorFieldType.Pesel, false, 0, "");
      AddDataField("Pełna nazwa firmy (lub imię i nazwisko)", "DaneFirmy", "NazwaFirmy", EditorFieldType.Text, false, 0, "");
      AddDataField("Ulica, nr budynku, nr lokalu", "DaneFirmy", "Adres", EditorFieldType.Text, false, 0, "");
      // Editing the postcode triggers a lookup in ValueChanged that may overwrite Miejscowosc.
      AddDataField("Kod pocztowy", "DaneFirmy", "Kod", EditorFieldType.KodPocztowy, false, 0, "");
      AddDataField("Miejscowość", "DaneFirmy", "Miejscowosc", EditorFieldType.Miasto, false, 0, "");
      AddDataField("Województwo", "DaneFirmy", "Wojewodztwo", new Wojewodztwa(), false);
      AddDataField("Powiat", "DaneFirmy", "Powiat", EditorFieldType.Text, false, 0, "");
      AddDataField("Gmina", "DaneFirmy", "Gmina", EditorFieldType.Text, false, 0, "");
      // The tax office is chosen from a lookup list instead of a typed value. The extra string
      // arguments name the columns that list uses.
      AddDataField("Urząd skarbowy podatnika", "DaneFirmy", "UrzadSkarbowy", "NAZWA", "NAZWA", "URZAD_SKARBOWY", "", "NAZWA", false);
      AddDataField("KRS", "DaneFirmy", "KRS", EditorFieldType.Text, false, 0, "");
      AddDataField("Kapitał zakładowy", "DaneFirmy", "Kapital", EditorFieldType.Text, false, 0, "");
      AddDataField("SME", "DaneFirmy", "SME", EditorFieldType.Text, false, 0, "");
      AddDataField("BDO", "DaneFirmy", "BDO", EditorFieldType.Text, false, 0, "");

      AddDataField("Nazwa dodatkowego identyfikatora", "DaneFirmy", "DodatkowyIdentyfikatorNazwa", EditorFieldType.Text, false, 0, "");
      AddDataField("Dodatkowy identyfikator", "DaneFirmy", "DodatkowyIdentyfikator", EditorFieldType.Text, false, 0, "");

      // This field is stored under the Wydruk group although it appears in the company data
      // section.
      AddDataField("Podstawa prawna zwolnienia z VAT", "Wydruk", "TrescStopki", EditorFieldType.Memo, true, 256, "");

      AddSection("Dane kontaktowe", "kontakt.png");
      AddDataField("Telefon", "DaneFirmy", "Telefon", EditorFieldType.Text, false, 0, "");
      AddDataField("Faks", "DaneFirmy", "Faks", EditorFieldType.Text, false, 0, "");
      AddDataField("E-mail", "DaneFirmy", "Email", EditorFieldType.Email, false, 0, "");
      AddDataField("www", "DaneFirmy", "www", EditorFieldType.Text, false, 0, "");

      AddSection("Konta bankowe", "konta.png");
      // Konto1..Konto4 must keep this exact numbering. ValueChanged builds the names
      // "DaneFirmy.Konto" + i, "Bank" + i and "SWIFT" + i for i from 1 to 4.
      AddDataField("Numer konta", "DaneFirmy", "Konto1", EditorFieldType.Iban, false, 0, "");
      AddDataField("Nazwa banku", "DaneFirmy", "Bank1", EditorFieldType.Text, false, 0, "");
      // The pattern accepts 6 letters, then 2 letters or digits, then an optional group of 3
      // letters or digits. For example "ABCDPLPW" (8 characters) and "ABCDPLPWXXX" (11) both
      // match.
      AddDataField("Kod SWIFT", "DaneFirmy", "SWIFT1", EditorFieldType.Text, false, 0, "[A-Z]{6}[A-Z0-9]{2}([A-Z0-9]{3}){0,1}");
      AddSeparator("Drugie konto");
      AddDataField("Numer konta", "DaneFirmy", "Konto2", EditorFieldType.Iban, false, 0, "");
      AddDataField("Nazwa banku", "DaneFirmy", "Bank2", EditorFieldType.Text, false, 0, "");
      AddDataField("Kod SWIFT", "DaneFirmy", "SWIFT2", EditorFieldType.Text, false, 0, "[A-Z]{6}[A-Z0-9]{2}([A-Z0-9]{3}){0,1}");
      AddSeparator("Trzecie konto");
      AddDataField("Numer konta", "DaneFirmy", "Konto3", EditorFieldType.Iban, false, 0, "");
      AddDataField("Nazwa banku", "DaneFirmy", "Bank3", EditorFieldType.Text, false, 0, "");
      AddDataField("Kod SWIFT", "DaneFirmy", "SWIFT3", EditorFieldType.Text, false, 0, "[A-Z]{6}[A-Z0-9]{2}([A-Z0-9]{3}){0,1}");
      AddSeparator("Czwarte konto");
      AddDataField("Numer konta", "DaneFirmy", "Konto4", EditorFieldType.Iban, false, 0, "");
      AddDataField("Nazwa banku", "DaneFirmy", "Bank4", EditorFieldType.Text, false, 0, "");
      AddDataField("Kod SWIFT", "DaneFirmy", "SWIFT4", EditorFieldType.Text, false, 0, "[A-Z]{6}[A-Z0-9]{2}([A-Z0-9]{3}){0,1}");

      AddSection("Towary i usługi", "kartoteki.png");
      AddDataField("Waluta towarów i usług", "Ogolne", "Waluta", new Waluta(), false);
      AddDataField("Liczba miejsc po przecinku w cenach", "Ogolne", "PrecyzjaCen", new IloscMiejscCena(), false);
      AddDataField("Nazwa dodatkowego pola", "Ogolne", "Cecha", EditorFieldType.Text, false, 0, "");
      AddDataField("Liczba miejsc po przecinku w JM", "Ogolne", "PrecyzjaJM", new IloscMiejscJM(), false);
      AddDataField("Nazwa dla ceny 1", "Ogolne", "Cena1", EditorFieldType.Text, false, 0, "");
      AddDataField("Nazwa dla ceny 2", "Ogolne", "Cena2", EditorFieldType.Text, false, 0, "");
      AddDataField("Nazwa dla ceny 3", "Ogolne", "Cena3", EditorFieldType.Text, false, 0, "");
      AddDataField("Nazwa dla ceny 4", "Ogolne", "Cena4", EditorFieldType.Text, false, 0, "");

      AddSection("Dokumenty", "dokumenty.png");
      AddDataField("Nazewnictwo dokumentów", "Wydruk", "Nazwa", EditorFieldType.Text, false, 0, "");
      // The ".1" suffix is part of the stored key. ValueChanged enables the Maska.1 mask only
      // while this numbering type equals 3.
      AddDataField("Rodzaj numeraji dokumentów", "Dokumenty", "Numeracja.1", new RodzajNumeracji(true), false);
      AddDataField("Schemat numeracji dokumentów", "Dokumenty", "Maska.1", EditorFieldType.Text, false, 0, "");
      // The same setting is read three times. If it holds anything other than empty, "Zamówienia"
      // or "Umowy" (for example "Projekty"), it is shown as free text so the custom value is kept.
      // Otherwise a pick list of those three values is shown.
      if (Settings.ReadString("Dokumenty", "NumerDodatkowy", "") != "" && Settings.ReadString("Dokumenty", "NumerDodatkowy", "") != "Zamówienia" && Settings.ReadString("Dokumenty", "NumerDodatkowy", "") != "Umowy")
        AddDataField("Oznaczenie dodatkowej numeracji \"Dotyczy...\"", "Dokumenty", "NumerDodatkowy", EditorFieldType.Text, false, 0, "");
      else
        AddDataField("Dodatkowa numeracja", "Dokumenty.NumerDodatkowy", new string[] { "", "Zamówienia", "Umowy" }, false, null);

      // These four labels are compared in AbsoluteValidation. The seller, buyer and addressee
      // labels must differ pairwise. The third-party label is not part of that check.
      AddDataField("Oznaczenie sprzedawcy", "Wydruk", "NazwaWystawcy", EditorFieldType.Text, true, 0, "");
      AddDataField("Oznaczenie nabywcy", "Wydruk", "NazwaOdbiorcy", EditorFieldType.Text, true, 0, "");
      AddDataField("Oznaczenie adresata", "Wydruk", "NazwaKoresp", EditorFieldType.Text, true, 0, "");
      AddDataField("Oznaczenie podmiotu trzeciego", "Wydruk", "NazwaPodmiot3", EditorFieldType.Text, true, 0, "");
      AddDataField("Dodatkowa suma w złotówkach na dokumentach walutowych", "Wydruk", "PokazujDoZaplatyPLN", EditorFieldType.Boolean, false, 0, "");
      AddDataField("Przed dodaniem dokumentu wyświetl okno wyboru kontrahenta", "Ogolne", "AutoKontrahenci", EditorFieldType.Boolean, false, 0, "");
      AddDataField("Podczas wyboru kontrahenta z bazy sprawdzaj w Internecie aktualność danych", "Ogolne", "SprawdzajKontrah", EditorFieldType.Boolean, false, 0, "");
      AddDataField("Umożliwiaj wskazanie kraju kontrahenta na rachunkach złotówkowych", "Ogolne", "KrajNaKrajowych", EditorFieldType.Boolean, false, 0, "");
      AddDataField("Przed dodaniem pozycji wyświetl okno wyboru towaru lub usługi", "Ogolne", "AutoKartoteki", EditorFieldType.Boolean, false, 0, "");
      AddDataField("Wymagaj wprowadzenia danych kontrahenta na dokumentach", "Ogolne", "KontrahentWymagany", EditorFieldType.Boolean, false, 0, "");
      AddDataField("Po dodaniu pozycji do dok. proponuj zapis towaru lub usł. do bazy", "Ogolne", "ZapisTowaru", EditorFieldType.Boolean, false, 0, "");
      AddDataField("Przy zapisie dokumentu proponuj zapis kontrahenta do bazy", "Ogolne", "ZapisKontrah", EditorFieldType.Boolean, false, 0, "");
      AddDataField("Wyróżnij na czerwono nierozliczone w terminie dokumenty", "Dokumenty", "PoTerminieNaCzerwono", EditorFieldType.Boolean, false, 0, "");
      AddDataField("W podsumowaniach uwzględniaj także dokumenty proforma", "Dokumenty", "SumaProforma", EditorFieldType.Boolean, false, 0, "");

      AddSection("Wydruki", "print.png");
      AddDataField("Automatycznie otwieraj okno wydruku po zapisie dokumentu", "Wydruk", "AutomatyczniePoZapisie", EditorFieldType.Boolean, false, 0, "");
      AddDataField("Drukuj osobno oryginał i kopię", "Wydruk", "OryginalKopia1", EditorFieldType.Boolean, false, 0, "");
      AddDataField("Oznaczaj wydruki \"oryginał\" i \"kopia\"", "Wydruk", "DrukujOryginalKopia", EditorFieldType.Boolean, false, 0, "");
      AddDataField("Drukowanie daty sprzedaży", "Wydruk", "DrukujDataSprzedazy", new SposobWyswietlaniaDatySprzedazy(), false);
      AddDataField("Drukowanie terminu płatności", "Wydruk", "IloscDniTerminu", new SposobWyswietlaniaTerminuPlatnosci(), false);
      AddDataField("Drukuj miejsce na podpis wystawcy", "Wydruk", "DrukujOsobeWystawiajaca", EditorFieldType.Boolean, false, 0, "");
      AddDataField("Drukuj miejsce na podpis odbiorcy", "Wydruk", "DrukujOsobeOdbierajaca", EditorFieldType.Boolean, false, 0, "");
      AddDataField("Dwujęzykowe tłumaczenia dokumentów walutowych", "Wydruk", "DwaJezyki", EditorFieldType.Boolean, false, 0, "");

      AddSeparator("Dodatkowe uwagi na wydruku");
      AddDataField("Wyrównanie uwag", "Wydruk", "WyrownanieUwag", new WyrownanieWydruk(), false);
      AddDataField("Treść uwag", "Wydruk", "Uwagi", EditorFieldType.Memo, false, 0, "");
      // This overload takes a browser control instead of an image name. The icon is therefore set
      // afterwards on the last section added, which must be the one created on this line.
      AddSection("Kolumny na wydruku", new BrowserKolumny(), false);
      Sections[Sections.Count - 1].ImageFileName = "kolumny.png";

      AddSection("Grafika na wydruku", "grafika.png");
      // JestLogo enables the three logo fields below it in ValueChanged, and LoadFromFile turns it
      // on after a logo file is loaded.
      AddDataField("Logo firmy na wydrukach", "Wydruk", "JestLogo", EditorFieldType.Boolean, false, 0, "");
      AddDataField("Plik z logo", "Wydruk", "Logo", EditorFieldType.LoadFile, false, 0, "");
      AddDataField("Szerokość logo [%]", "Wydruk", "LogoSzerokosc", EditorFieldType.Float, false, 0, "");
      AddDataField("Wyrównanie logo", "Wydruk", "LogoRownaj", new WyrownanieWydruk(), false);
      AddDataField("Pieczęć firmowa obok podpisu wystawcy", "Wydruk", "JestPieczec", EditorFieldType.Boolean, false, 0, "");
      AddDataField("Plik z pieczęcią", "Wydruk", "Pieczec", EditorFieldType.LoadFile, false, 0, "");
      AddDataField("Szerokość pieczęci [%]", "Wydruk", "PieczecSzerokosc", EditorFieldType.Float, false, 0, "");
      AddDataField("Wyrównanie pieczęci", "Wydruk", "PieczecRownaj", new WyrownanieWydruk(), false);

      // The fiscal printer and accounting sections exist only under WinForms. ValueChanged and
      // AbsoluteValidation index those fields by name only under WinForms.
      if (Utils.IsWinForms)
      {
        AddSection("Drukarka fiskalna", "fiscal.png");
        AddDataField("Używaj drukarki fiskalnej", "DrukarkaFiskalna", "Obsluga", EditorFieldType.Boolean, false, 0, "");
        AddDataField("Protokół", "DrukarkaFiskalna", "Protokol", new DrukarkaFiskalnaProtokol(), true);
        AddDataField("Port", "DrukarkaFiskalna", "Port", new DrukarkaFiskalnaPort(), true);
        AddDataField("Kodowanie polskich znaków", "DrukarkaFiskalna", "StronaKodowa", new Faktura.DrukarkaFiskalnaStronaKodowa(), true);

        AddSection("Księgowanie", "ksiegowanie.png");
        AddDataField("Integracja z programem do księgowości", "Ksiegowanie", "Integracja", EditorFieldType.Boolean, false, 0, "");
        AddDataField("Program do księgowości", "Ksiegowanie", "ProgramKsiegowy", new ProgramyKsiegowe(), false);
        AddDataField("Baza danych", "Ksiegowanie", "BazaDanych", EditorFieldType.Path, false, 0, "");
        AddDataField("Automatyczne księgowanie", "Ksiegowanie", "AutomatycznaKsiegowanie", EditorFieldType.Boolean, false, 0, "");
      }

      // The KSeF fields depend on each other. The authorization method decides whether the Token2
      // field or the signature field is enabled, and changing any of these three fields clears
      // KSeF.RefreshToken.
      AddSection("KSeF", "ksef.png");
      AddDataField("Metoda autoryzacji", "KSeF", "AuthorizationMethod", new MetodaAutoryzacjiKSeF(true), false);

      AddSeparator("Podpis kwalifikowany");
      AddDataField("Domyślny", "KSeF", "Podpis.Domyslny", new ListaCertyfikatowKSeF(), false);

      AddSeparator("Token");
      AddDataField("Token", "KSeF", "Token2", EditorFieldType.Token, false, 0, "");
      // Buttons do not store a value. Each one runs its handler from the bottom of this class.
      AddButton("Skąd wziąć token", "help.png", new EventHandler(PomocTokenClick));

      AddSeparator("Certyfikaty");
      AddButton("Załaduj cert. uwierzytelniający", "certyfikat.png", new EventHandler(ZaladujCertyfikatUwierzytelniajacyClick));
      AddButton("Załaduj certyfikat offline", "certyfikat.png", new EventHandler(ZaladujCertyfikatOfflineClick));

      // The Ministry template option is not offered under Cocoa. No other method reads this field
      // by name.
      if (!Utils.IsCocoa)
      {
        AddSeparator("Inne");
        AddDataField("Do wizualizacji używaj szablonu Ministerstwa Finansów", "KSeF", "SzablonMF", EditorFieldType.Boolean, false, 0, "");
      }

      // The base Create is called only after every section and field has been added.
      base.Create();
    }

    /// <summary>
    /// The base handler runs first. Then a single branch, chosen by the changed column, does its
    /// lookup or reset. After that the enable states are recomputed on every call, so they follow
    /// the current values whichever field changed.
    /// </summary>
    protected override void ValueChanged(EditorField editorField)
    {
      base.ValueChanged(editorField);

      if (editorField.ColumnName == "DaneFirmy.NIP")
      {
        // A Status of -1, or a null result, leaves every field as it was. On success, nine fields
        // are overwritten with the registry data, including fields the user may already have
        // filled in.
        var company = new REST().Company(editorField.AsString);
        if (company != null && company.Status != -1)
        {
          // The nine assignments are bracketed by LockNotify and UnlockNotify. One of them sets
          // Kod, which has its own branch in this method.
          LockNotify();
          this["DaneFirmy.NazwaFirmy"].Value = company.Nazwa;
          this["DaneFirmy.Adres"].Value = company.Adres;
          this["DaneFirmy.Kod"].Value = company.KodPocztowy;
          this["DaneFirmy.Miejscowosc"].Value = company.Miejscowosc;
          this["DaneFirmy.Wojewodztwo"].Value = company.Wojewodztwo;
          this["DaneFirmy.Powiat"].Value = company.Powiat;
          this["DaneFirmy.Gmina"].Value = company.Gmina;
          this["DaneFirmy.Telefon"].Value = company.Telefon1;
          this["DaneFirmy.www"].Value = company.www;
          UnlockNotify();
        }
      }
      else if (editorField.ColumnName == "DaneFirmy.Kod")
      {
        var postCode = new REST().PostCode(editorField.AsString);
        // The town is replaced only when the lookup returns a non-empty city. An unknown postcode
        // keeps whatever was typed.
        if (postCode != null && Utils.ToString(postCode.City) != "")
          this["DaneFirmy.Miejscowosc"].Value = postCode.City;
      }
      else if (editorField.ColumnName.IndexOf("DaneFirmy.Konto") == 0)
      {
        var rest = new REST();
        // All four account numbers are reformatted on each account edit. The bank name and SWIFT
        // are looked up only for the account whose column changed, for example Konto2 alone when
        // Konto2 was edited. A null lookup result keeps the old bank and SWIFT values.
        for (var i = 1; i <= 4; i++)
        {
          this["DaneFirmy.Konto" + i.ToString()].Value = Utils.FormatIBAN(this["DaneFirmy.Konto" + i.ToString()].AsString);
          if (this["DaneFirmy.Konto" + i.ToString()].ColumnName == editorField.ColumnName)
          {
            var iban = rest.IBAN(this["DaneFirmy.Konto" + i.ToString()].AsString);
            if (iban != null)
            {
              this["DaneFirmy.Bank" + i.ToString()].Value = iban.Bank;
              this["DaneFirmy.SWIFT" + i.ToString()].Value = iban.SWIFT;
            }
          }
        }
      }
      else if (editorField.ColumnName == "Ksiegowanie.ProgramKsiegowy")
        this["Ksiegowanie.BazaDanych"].Value = This.Ksiegowanie.BazaDanych(This.Ksiegowanie.Sciezka(editorField.AsInt));
      else if (editorField.ColumnName == "KSeF.AuthorizationMethod" || editorField.ColumnName == "KSeF.Podpis.Domyslny" || editorField.ColumnName == "KSeF.Token2")
        this["KSeF.RefreshToken"].Value = "";

      // With any numbering type other than 3, the mask field stays disabled but keeps its value.
      this["Dokumenty.Maska.1"].Enabled = this["Dokumenty.Numeracja.1"].AsInt == 3;
      if (Utils.IsWinForms)
      {
        this["DrukarkaFiskalna.Protokol"].Enabled = this["DrukarkaFiskalna.Obsluga"].AsBoolean;
        // Port and code page copy the Enabled state of Protokol, so Protokol must be set first. If
        // the lines were reordered, they would pick up the state from the previous call.
        this["DrukarkaFiskalna.Port"].Enabled = this["DrukarkaFiskalna.Protokol"].Enabled;
        this["DrukarkaFiskalna.StronaKodowa"].Enabled = this["DrukarkaFiskalna.Protokol"].Enabled;
      }
      this["Wydruk.Logo"].Enabled = this["Wydruk.JestLogo"].AsBoolean;
      // The same chaining applies here: the width and alignment follow Logo's Enabled state, which
      // is computed on the line above. The stamp fields below work the same way.
      this["Wydruk.LogoSzerokosc"].Enabled = this["Wydruk.Logo"].Enabled;
      this["Wydruk.LogoRownaj"].Enabled = this["Wydruk.Logo"].Enabled;
      this["Wydruk.Pieczec"].Enabled = this["Wydruk.JestPieczec"].AsBoolean;
      this["Wydruk.PieczecSzerokosc"].Enabled = this["Wydruk.Pieczec"].Enabled;
      this["Wydruk.PieczecRownaj"].Enabled = this["Wydruk.Pieczec"].Enabled;
      if (Utils.IsWinForms)
      {
        this["Ksiegowanie.ProgramKsiegowy"].Enabled = this["Ksiegowanie.Integracja"].AsBoolean;
        this["Ksiegowanie.BazaDanych"].Enabled = this["Ksiegowanie.ProgramKsiegowy"].Enabled;
        this["Ksiegowanie.AutomatycznaKsiegowanie"].Enabled = this["Ksiegowanie.ProgramKsiegowy"].Enabled;
      }
      // Only method 2 enables the token and only method 1 enables the signature. Any other method
      // value disables both.
      this["KSeF.Token2"].Enabled = this["KSeF.AuthorizationMethod"].AsInt == 2;
      this["KSeF.Podpis.Domyslny"].Enabled = this["KSeF.AuthorizationMethod"].AsInt == 1;
    }

    /// <summary>
    /// For the two image columns, the file content goes into Store under the column name, and the
    /// field itself holds just the file name, for example "logo.png" for a path ending in that
    /// name. The matching visibility flag is then switched on. Any other column name is ignored.
    /// </summary>
    public override void LoadFromFile(string columnName, string fileName)
    {
      if (columnName == "Wydruk.Logo")
      {
        Store.LoadFromFile("Wydruk.Logo", fileName);
        this["Wydruk.Logo"].Value = Path.GetFileName(fileName);
        this["Wydruk.JestLogo"].Value = true;
      }
      else if (columnName == "Wydruk.Pieczec")
      {
        Store.LoadFromFile("Wydruk.Pieczec", fileName);
        this["Wydruk.Pieczec"].Value = Path.GetFileName(fileName);
        this["Wydruk.JestPieczec"].Value = true;
      }
    }

    /// <summary>
    /// The checks run in a fixed order and the first failure sets message and returns false. An
    /// empty message with true means every rule passed.
    /// </summary>
    public override bool AbsoluteValidation(out string message)
    {
      message = "";

      // The labels are compared as exact strings, so two empty labels count as equal and fail. For
      // example, a seller label "Sprzedawca" and a buyer label "Sprzedawca" are rejected.
      if (this["Wydruk.NazwaWystawcy"].AsString == this["Wydruk.NazwaOdbiorcy"].AsString ||
        this["Wydruk.NazwaOdbiorcy"].AsString == this["Wydruk.NazwaKoresp"].AsString ||
        this["Wydruk.NazwaKoresp"].AsString == this["Wydruk.NazwaWystawcy"].AsString)
      {
        message = "Oznaczenia dla sprzedawcy, nabywcy oraz odbiorcy nie mogą być takie same.";
        return false;
      }

      if (Utils.IsWinForms && this["Ksiegowanie.Integracja"].AsBoolean)
      {
        // A program index of 0 is treated as no program selected. The database path is checked
        // only after a program has been chosen.
        if (this["Ksiegowanie.ProgramKsiegowy"].AsInt == 0)
        {
          message = "Włączono integrację z programem do księgowości, ale nie wskazano programu księgowego. Przejdź do zakładki \"Księgowanie\" i wskaż program księgowy lub wyłącz integrację.";
          return false;
        }
        else if (this["Ksiegowanie.BazaDanych"].AsString == "")
        {
          message = "Włączono integrację z programem do księgowości, ale nie wskazano bazy danych programu księgowego. Przejdź do zakładki \"Księgowanie\" i wskaż bazę danych programu księgowego lub wyłącz integrację.";
          return false;
        }
      }

      // An enabled logo fails only when Store holds no image and the field is null as well. Either
      // one is enough to pass.
      if (this["Wydruk.JestLogo"].AsBoolean && !Store.Exists("Wydruk.Logo") && this["Wydruk.Logo"].IsNull)
      {
        message = "Włączono widoczność logo, ale nie wczytano obrazu.";
        return false;
      }

      if (this["Wydruk.JestPieczec"].AsBoolean && !Store.Exists("Wydruk.Pieczec") && this["Wydruk.Pieczec"].IsNull)
      {
        message = "Włączono widoczność pieczęci, ale nie wczytano obrazu.";
        return false;
      }

      // The width range is inclusive: 10 and 100 pass, while 9.5 or 101 fail. The range is checked
      // only while the logo is enabled.
      if (this["Wydruk.JestLogo"].AsBoolean)
      {
        if (this["Wydruk.LogoSzerokosc"].AsFloat < 10 || this["Wydruk.LogoSzerokosc"].AsFloat > 100)
        {
          message = "Szerokość logo musi zawierać się w przedziale od 10% do 100%";
          return false;
        }
      }

      // The stamp width uses the same inclusive 10 to 100 range, and only while the stamp is
      // enabled.
      if (this["Wydruk.JestPieczec"].AsBoolean && (this["Wydruk.PieczecSzerokosc"].AsFloat < 10 || this["Wydruk.PieczecSzerokosc"].AsFloat > 100))
      {
        message = "Szerokość pieczęci musi zawierać się w przedziale od 10% do 100%";
        return false;
      }

      // The token is checked only for method 2. Surrounding whitespace is trimmed first, then an
      // empty token fails, and a non-empty token must be exactly 116 characters long.
      if (this["KSeF.AuthorizationMethod"].AsInt == 2)
      {
        if (this["KSeF.Token2"].AsString.Trim().Length == 0)
        {
          message = "Nie podano tokena autoryzacyjnego dla Krajowego Systemu e-Faktur.";
          return false;
        }

        if (this["KSeF.Token2"].AsString.Trim().Length > 0 && this["KSeF.Token2"].AsString.Trim().Length != 116)
        {
          message = "Nieprawidłowy format tokena autoryzacyjnego.";
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Opens the help page about where to get the token in the browser, through the controller.
    /// </summary>
    private void PomocTokenClick(object sender, EventArgs e)
    {
      Controller.GoToWebsite("https://www.help.example/faq/wspolne/545");
    }

    private void PomocCertyfikatClick(object sender, EventArgs e)
    {
      Controller.GoToWebsite("https://www.help.example/faq/wspolne/545");
    }

    /// <summary>
    /// Opens the editor for loading the authentication certificate through the controller. The
    /// offline certificate button below works the same way with its own editor.
    /// </summary>
    private void ZaladujCertyfikatUwierzytelniajacyClick(object sender, EventArgs e)
    {
      Controller.Update(new KSeF.EditorLadowanieCertyfikatu(), 0);
    }

    private void ZaladujCertyfikatOfflineClick(object sender, EventArgs e)
    {
      Controller.Update(new KSeF.EditorLadowanieCertyfikatuOffline(), 0);
    }
  }
}
