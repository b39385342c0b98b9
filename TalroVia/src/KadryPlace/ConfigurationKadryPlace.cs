/*
 * Builds the company settings editor and keeps its fields consistent. Create registers sections
 * and fields, each bound to a table and a column that later code addresses as "Table.Column".
 * ValueChanged fills or reformats related fields after an edit: a NIP lookup over REST, post code
 * to city, account formatting, and accounting program to database path. It then recomputes which
 * fields are enabled. AbsoluteValidation rejects accounting integration that has no program or
 * database, and SaveData copies the two custom attendance marks into NIEOBECNOSC before the base
 * save.
 */
using System.Data;
using Galnevex.Library;

namespace TalroVia.KadryPlace
{
  public class ConfigurationKadryPlace : Galnevex.Library.Configuration
  {
    /// <summary>
    /// Sections, separators and fields are registered in the order they are listed, and base.Create
    /// runs last, once every field exists.
    /// </summary>
    public override void Create()
    {
      AddSection("Dane firmy", "danefirmy.png");
      // A change to this NIP field drives ValueChanged, which can overwrite REGON, the name, the
      // address and the three account numbers below.
      AddDataField("NIP", "DaneFirmy", "NIP", EditorFieldType.NIP, false);
      AddDataField("REGON", "DaneFirmy", "REGON", EditorFieldType.REGON, false);
      AddDataField("Pełna nazwa firmy (lub imię i nazwisko)", "DaneFirmy", "NazwaFirmy", EditorFieldType.LongNazwa);
      AddDataField("Nazwa skrócona", "DaneFirmy", "NazwaSkrocona");
      AddDataField("Ulica, nr budynku, nr lokalu", "DaneFirmy", "Adres");
      // Editing the post code may replace Miejscowosc with the city returned by the REST lookup.
      AddDataField("Kod pocztowy", "DaneFirmy", "Kod", EditorFieldType.PostCode);
      AddDataField("Miejscowość", "DaneFirmy", "Miejscowosc", EditorFieldType.City);
      AddDataField("Województwo", "DaneFirmy", "Wojewodztwo", new Wojewodztwa());
      AddDataField("PKD", "DaneFirmy", "PKD");
      // Each of the three account fields is rewritten through Utils.FormatIBAN whenever it
      // changes. KontoUS and KontoZUS are also filled from the NIP by Mikrorachunek.
      AddDataField("Numer rachunku bankowego pracodawcy", "DaneFirmy", "Konto", EditorFieldType.Account);
      AddDataField("Numer mikrorachunku podatkowego", "DaneFirmy", "KontoUS", EditorFieldType.Account);
      AddDataField("Numer mikrorachunku składkowego ZUS", "DaneFirmy", "KontoZUS", EditorFieldType.Account);
      AddDataField("Urząd skarbowy", "DaneFirmy", "UrzadSkarbowy", "NAZWA", "NAZWA", "URZAD_SKARBOWY");
      AddSection("Pracownicy, umowy", "umowy.png");
      AddDataField("Umożliwiaj stosowanie stanowisk służbowych", "Preferencje", "StosujStanowiskaSluzbowe", EditorFieldType.CheckBox);
      AddDataField("Umożliwiaj stosowanie działów", "Preferencje", "StosujDzialy", EditorFieldType.CheckBox);
      AddDataField("Okres wypowiedzenia umowy zlecenia liczony w", "Preferencje", "LiczenieWypowiedzeniaUmZlec", new LiczenieWypowiedzeniaUmowyZlecenia());
      AddSection("Składniki płacowe", "skladnikiplacowe.png");
      AddDataField("Oznaczenie dodatku do płacy 1", "Preferencje", "Dodatek1");
      AddDataField("Dodatek do płacy 1 - uwzględniaj przy L4", "Preferencje", "Dodatek1UwzgledniajPrzyL4", EditorFieldType.CheckBox);
      AddDataField("Dodatek do płacy 1 - uwzględniaj przy urlopach", "Preferencje", "Dodatek1UwzgledniajPrzyUrlopach", EditorFieldType.CheckBox);
      AddDataField("Dodatek do płacy 1 - uwzględniaj przy nadgodzinach", "Preferencje", "Dodatek1UwzgledniajPrzyNadgodzinach", EditorFieldType.CheckBox);
      AddDataField("Oznaczenie dodatku do płacy 2", "Preferencje", "Dodatek2");
      AddDataField("Dodatek do płacy 2 - uwzględniaj przy L4", "Preferencje", "Dodatek2UwzgledniajPrzyL4", EditorFieldType.CheckBox);
      AddDataField("Dodatek do płacy 2 - uwzględniaj przy urlopach", "Preferencje", "Dodatek2UwzgledniajPrzyUrlopach", EditorFieldType.CheckBox);
      AddDataField("Dodatek do płacy 2 - uwzględniaj przy nadgodzinach", "Preferencje", "Dodatek2UwzgledniajPrzyNadgodzinach", EditorFieldType.CheckBox);
      AddDataField("Oznaczenie dodatku do płacy 3", "Preferencje", "Dodatek3");
      AddDataField("Dodatek do płacy 3 - uwzględniaj przy L4", "Preferencje", "Dodatek3UwzgledniajPrzyL4", EditorFieldType.CheckBox);
      AddDataField("Dodatek do płacy 3 - uwzględniaj przy urlopach", "Preferencje", "Dodatek3UwzgledniajPrzyUrlopach", EditorFieldType.CheckBox);
      AddDataField("Dodatek do płacy 3 - uwzględniaj przy nadgodzinach", "Preferencje", "Dodatek3UwzgledniajPrzyNadgodzinach", EditorFieldType.CheckBox);
      AddSeparator("Dodatki i potrącenia");
      AddDataField("Oznaczenie świadczenia podl. ZUS, ale niepodl. PDOF", "Preferencje", "SwiadczeniaPodlegajaceZUS");
      AddDataField("Oznaczenie świadczenia podl. PDOF, niepodl. ZUS", "Preferencje", "SwiadczeniaPodlegajacePDOF");
      AddDataField("Oznaczenie innego składnika niepodl. PDOF i ZUS 1", "Preferencje", "InneObciazenia1");
      AddDataField("Oznaczenie innego składnika niepodl. PDOF i ZUS 2", "Preferencje", "InneObciazenia2");
      AddDataField("Oznaczenie innego potrącenia z płacy 1", "Preferencje", "Inne1");
      AddDataField("Oznaczenie innego potrącenia z płacy 2", "Preferencje", "Inne2");
      AddSection("Listy obecności", "obecnosci.png");
      AddDataField("Drukuj na pustych listach obecności zakres godzin pracy i wyszarzone pola dni wolnych", "Preferencje", "DrukujGodzinyPracy", EditorFieldType.CheckBox);
      AddDataField("Stosuj ewidencję czasu pracy z zakresem godzinowym", "Preferencje", "EwidencjaGodzinowa", EditorFieldType.CheckBox);
      // These two name and symbol pairs are also written to NIEOBECNOSC rows 31 and 32 by
      // SaveData.
      AddDataField("Nazwa własnego dodatkowego oznaczenia obecności 1", "Preferencje", "ObecnoscInneNazwa1");
      AddDataField("Symbol własnego dodatkowego oznaczenia obecności 1", "Preferencje", "ObecnoscInneSkrot1");
      AddDataField("Nazwa własnego dodatkowego oznaczenia obecności 2", "Preferencje", "ObecnoscInneNazwa2");
      AddDataField("Symbol własnego dodatkowego oznaczenia obecności 2", "Preferencje", "ObecnoscInneSkrot2");
      AddSection("Listy płac", "wyplaty.png");
      AddDataField("Domyślny dzień wypłaty w miesiącu", "Preferencje", "DzienWyplaty", EditorFieldType.DayOfMonth);
      AddDataField("Wypłata w miesiącu pracy", "Preferencje", "WyplataMiesiacPracy", EditorFieldType.CheckBox);
      AddDataField("Liczba dni terminu płatności dla umów zlecenia i o dzieło", "Preferencje", "TerminPlatnosci", EditorFieldType.DayOfMonth);
      // While this box is checked, ValueChanged disables the percentage field below, so a custom
      // rate can be edited only with the standard rate off.
      AddDataField("Stosuj standardowy procent składki na ubezpieczenie wypadkowe", "Preferencje", "StandardowyProcentUbWypadkowe", EditorFieldType.CheckBox);
      AddDataField("Procent składki na ubezpieczenie wypadkowe [%]", "Preferencje", "Wypadkowe", EditorFieldType.Wypadkowe);
      AddDataField("Uwzględnij ZUS na umowach zlecenie", "Preferencje", "UmowaZlecenieZUS", EditorFieldType.CheckBox);
      // PracodawcaPPK below is enabled only while this box is checked.
      AddDataField("Odliczaj wpłaty na Pracownicze Plany Kapitałowe", "Preferencje", "OdliczajPPK", EditorFieldType.CheckBox);
      AddDataField("Procent wpłat pracodawcy na PPK [%]", "Preferencje", "PracodawcaPPK", EditorFieldType.Wypadkowe);
      AddDataField("Uwzględniaj 50% koszty uzyskania przychodu za dni wolne w przypadku twórców", "Preferencje", "UwzgledniajWolne50", EditorFieldType.CheckBox);
      AddDataField("Zasiłek opiekuńczy oraz chorobowy powyżej 33 dni wypłaca pracodawca", "Preferencje", "ChorobowePracodawca", EditorFieldType.CheckBox);
      AddDataField("Procent wypłacanego wynagrodzenia podczas przestoju [%]", "Preferencje", "ProcentPrzestoju", EditorFieldType.Wypadkowe);
      AddDataField("Na wydrukach zbiorczych list płac pomiń pracowników z zerowym wynagrodzeniem", "Preferencje", "PominZerowych", EditorFieldType.CheckBox);
      AddSection("Księgowanie", "ksiegowanie.png");
      // Integracja gates the next three fields, which are enabled only while it is checked. When
      // it is on, AbsoluteValidation requires both a program and a database.
      AddDataField("Integracja z programem do księgowości", "Ksiegowanie", "Integracja", EditorFieldType.CheckBox);
      // Choosing a program overwrites BazaDanych with the path derived from the selected program
      // number.
      AddDataField("Program do księgowości", "Ksiegowanie", "ProgramKsiegowy", new TalroVia.Rachunek.ProgramyKsiegowe());
      AddDataField("Baza danych", "Ksiegowanie", "BazaDanych", EditorFieldType.Path);
      AddDataField("Automatyczne księgowanie", "Ksiegowanie", "AutomatycznaKsiegowanie", EditorFieldType.CheckBox);
      AddSection("Dane właściciela", "wlasciciel.png");
      AddDataField("Nazwisko i imię", "Wlasciciel", "NazwiskoImie");
      AddDataField("NIP", "Wlasciciel", "NIP", EditorFieldType.NIP);
      AddDataField("PESEL", "Wlasciciel", "PESEL", EditorFieldType.PESEL);
      AddDataField("Dowód osobisty", "Wlasciciel", "DowodOsobisty");
      AddDataField("Ulica, nr budynku, nr lokalu", "Wlasciciel", "Adres");
      AddDataField("Kod pocztowy", "Wlasciciel", "Kod", EditorFieldType.PostCode);
      AddDataField("Miejscowość", "Wlasciciel", "Miejscowosc", EditorFieldType.City);
      AddDataField("Data urodzenia", "Wlasciciel", "DataUrodzenia", EditorFieldType.Date);
      AddDataField("Kod tytułu ubezpieczenia", "Wlasciciel", "KodUbezpieczenia", new KodTytuluUbezpieczenia());
      AddDataField("Forma opodatkowania właściciela", "Wlasciciel", "Podatek", new FormaOpodatkowaniaWlasciciela());
      base.Create();
    }

    /// <summary>
    /// base.ValueChanged runs first. At most one branch then reacts to the changed column, and the
    /// enabled-state block at the end runs after every change, whichever field it was.
    /// </summary>
    protected override void ValueChanged(Galnevex.Library.EditorField editorField)
    {
      base.ValueChanged(editorField);
      if (editorField.ColumnName == "DaneFirmy.NIP")
      {
        REST rest = new REST();
        Company company = rest.Company(editorField.AsString);
        // The lookup result is used only when it is not null and its Status is not -1; otherwise
        // no field is touched.
        if ((company != null) && company.Status != -1)
        {
          // These assignments overwrite whatever the user had typed in the matching fields.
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
          this["DaneFirmy.Konto"].Value = Utils.FormatIBAN(company.Konto);
          // The short name is copied from the full name only while it is still empty, so a short
          // name the user chose survives a later NIP lookup.
          if (this["DaneFirmy.NazwaSkrocona"].AsString == "")
          {
            this["DaneFirmy.NazwaSkrocona"].Value = company.Nazwa;
          }
          VerifyVAT verify_vat = rest.VerifyVAT(editorField.AsString);
          // VAT becomes true only when the returned Code is exactly "C"; any other code clears it.
          this["DaneFirmy.VAT"].Value = (verify_vat.Code == "C");
          // The micro-accounts are computed locally from the NIP digits, not taken from the
          // lookup. The tax account is stored in both Mikrorachunek and KontoUS.
          Mikrorachunek m = new Mikrorachunek();
          var vat = m.Podatkowy(editorField.AsString);
          this["DaneFirmy.Mikrorachunek"].Value = vat;
          this["DaneFirmy.KontoUS"].Value = vat;
          this["DaneFirmy.KontoZUS"].Value = m.ZUS(editorField.AsString);
        }
      }
      else if (editorField.ColumnName == "DaneFirmy.Kod")
      {
        REST rest = new REST();
        PostCode post = rest.PostCode(editorField.AsString);
        // The city is replaced only when the lookup returns a non-empty city, so an unknown code
        // leaves the typed city as it was.
        if ((post != null) && (Utils.ToString(post.City) != ""))
        {
          this["DaneFirmy.Miejscowosc"].Value = post.City;
        }
      }
      else if ((editorField.ColumnName == "DaneFirmy.Konto") || (editorField.ColumnName == "DaneFirmy.Mikrorachunek") || (editorField.ColumnName == "DaneFirmy.KontoUS") || (editorField.ColumnName == "DaneFirmy.KontoZUS"))
      {
        // Account fields are normalised in place through FormatIBAN as soon as they change.
        editorField.Value = Utils.FormatIBAN(editorField.AsString);
      }
      else if (editorField.ColumnName == "Ksiegowanie.ProgramKsiegowy")
      {
        // The selected program number is mapped by Ksiegowanie.Sciezka and then by
        // Ksiegowanie.BazaDanych, replacing any database path chosen earlier.
        this["Ksiegowanie.BazaDanych"].Value = TalroVia.Rachunek.Ksiegowanie.BazaDanych(TalroVia.Rachunek.Ksiegowanie.Sciezka(editorField.AsInt));
      }
      // Order matters here. ProgramKsiegowy is enabled from Integracja first, and the next two
      // lines copy that new state; placed above this line, they would copy the previous state.
      this["Ksiegowanie.ProgramKsiegowy"].Enabled = this["Ksiegowanie.Integracja"].AsBoolean;
      this["Ksiegowanie.BazaDanych"].Enabled = this["Ksiegowanie.ProgramKsiegowy"].Enabled;
      this["Ksiegowanie.AutomatycznaKsiegowanie"].Enabled = this["Ksiegowanie.ProgramKsiegowy"].Enabled;
      this["Preferencje.PracodawcaPPK"].Enabled = this["Preferencje.OdliczajPPK"].AsBoolean;
      // This one is inverted: the custom rate is editable only when the standard rate is not used.
      this["Preferencje.Wypadkowe"].Enabled = !this["Preferencje.StandardowyProcentUbWypadkowe"].AsBoolean;
    }

    /// <summary>
    /// Returns false with a user message at the first failed check. With integration off, every
    /// check is skipped and true is returned, even if no program is chosen.
    /// </summary>
    public override bool AbsoluteValidation(out string message)
    {
      message = "";
      if (this["Ksiegowanie.Integracja"].AsBoolean)
      {
        // Program 0 counts as none chosen, and it is checked before the database path.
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
      return true;
    }

    /// <summary>
    /// Runs before base.SaveData, so both NIEOBECNOSC rows are posted first. Each row gets NAZWA
    /// and SYMBOL from the matching preference pair.
    /// </summary>
    protected override void SaveData()
    {
      // Row 31 receives the first custom mark and row 32 the second; each row is changed and then
      // passed to DataBase.Post.
      DataRow drInneObciazenia1 = Galnevex.Library.DataBase.Update("NIEOBECNOSC", 31);
      drInneObciazenia1["NAZWA"] = this["Preferencje.ObecnoscInneNazwa1"].AsString;
      drInneObciazenia1["SYMBOL"] = this["Preferencje.ObecnoscInneSkrot1"].AsString;
      Galnevex.Library.DataBase.Post(drInneObciazenia1);
      DataRow drInneObciazenia2 = Galnevex.Library.DataBase.Update("NIEOBECNOSC", 32);
      drInneObciazenia2["NAZWA"] = this["Preferencje.ObecnoscInneNazwa2"].AsString;
      drInneObciazenia2["SYMBOL"] = this["Preferencje.ObecnoscInneSkrot2"].AsString;
      Galnevex.Library.DataBase.Post(drInneObciazenia2);
      base.SaveData();
    }
  }
}
