/*
 * Edits the company settings stored under the DaneFirmy section: tax number, name, address, postal
 * code, town and bank account, plus a VAT flag only when Faktura.JestSprzedazMagazyn is true.
 * Edits to some fields trigger REST lookups. A NIP fills the other company fields, a postal code
 * fills the town, and an account number is reformatted and then fills the bank name and SWIFT.
 * Saving stores the town as NAGLOWEK.MIEJSCE_WYSTAWIENIA under SaveFields when no such setting
 * exists yet. It then saves and calls Ksiegowanie.Detekcja.
 */
using Galnevex.Library;
using System;
using System.Threading;

namespace TalroVia.Faktura {

public class EditorDaneFirmy : Configuration {
  public EditorDaneFirmy() {

    ImageFileName = "danefirmy.png";
    Title = "Dane początkowe";
  }

  public override void Create() {

    AddSection("Dane firmy");
    AddDataField("NIP", "DaneFirmy", "NIP", EditorFieldType.NIP, false, 0, "");
    AddDataField("Pełna nazwa firmy\n(lub imię i nazwisko)", "DaneFirmy", "NazwaFirmy", EditorFieldType.String, true, 0, "");
    AddDataField("Ulica, nr budynku, nr lokalu", "DaneFirmy", "Adres", EditorFieldType.Address, true, 0, "");
    AddDataField("Kod pocztowy", "DaneFirmy", "Kod", EditorFieldType.PostCode, true, 0, "");
    AddDataField("Miejscowość", "DaneFirmy", "Miejscowosc", EditorFieldType.City, true, 0, "");

    // The VAT field is added only under this flag, so ValueChanged checks the same flag before
    // writing DaneFirmy.VAT.
    if (Faktura.JestSprzedazMagazyn)
      AddDataField("Firma jest podatnikiem VAT", "DaneFirmy", "VAT", EditorFieldType.Boolean, false, 0, "");

    AddSeparator("Bank");
    AddDataField("Numer konta", "DaneFirmy", "Konto1", EditorFieldType.IBAN, false, 0, "");
    AddDataField("Nazwa banku", "DaneFirmy", "Bank1", EditorFieldType.Address, false, 0, "");
  }


  protected override void ValueChanged(EditorField editorField) {

    base.ValueChanged(editorField);

    if (editorField.ColumnName == "DaneFirmy.NIP") {
      // The NIP lookup is handed to Controller.Thread as a delegate and applies its results only
      // when a company comes back with a Status other than -1.
      Controller.Thread(() => {

        Company company = new REST().Company(editorField.Value.ToString());

        if (company != null && company.Status != -1) {

          // All assignments sit between LockNotify and UnlockNotify, followed by a single Refresh;
          // keep any new field inside that pair.
          LockNotify();

          this["DaneFirmy.KRS"].Value = company.KRS;
          this["DaneFirmy.REGON"].Value = company.REGON;
          this["DaneFirmy.NazwaFirmy"].Value = company.Nazwa;
          this["DaneFirmy.Adres"].Value = company.Adres;
          this["DaneFirmy.Kod"].Value = company.KodPocztowy;
          this["DaneFirmy.Miejscowosc"].Value = company.Miejscowosc;
          this["DaneFirmy.Powiat"].Value = company.Powiat;
          this["DaneFirmy.Gmina"].Value = company.Gmina;
          this["DaneFirmy.Wojewodztwo"].Value = company.Wojewodztwo;
          this["DaneFirmy.Telefon"].Value = company.Telefon1;
          this["DaneFirmy.Email"].Value = company.Email;
          this["DaneFirmy.www"].Value = company.www;
          this["DaneFirmy.OsobowoscPrawna"].Value = company.OsobaPrawna;
          // The account goes through Utils.FormatIBAN, the same formatting applied when the user
          // edits Konto1.
          this["DaneFirmy.Konto1"].Value = Utils.FormatIBAN(company.Konto);
          this["DaneFirmy.Bank1"].Value = company.Bank;
          this["DaneFirmy.SWIFT1"].Value = company.SWIFT;

          if (Faktura.JestSprzedazMagazyn)
            this["DaneFirmy.VAT"].Value = company.PodatnikVAT;

          UnlockNotify(); 

          Refresh();
        }
      });
    }

    if (editorField.ColumnName == "DaneFirmy.Kod") {

      // Unlike the NIP lookup, this call runs directly inside ValueChanged. The town is
      // overwritten only when a non-empty city comes back, so an unknown code keeps what the user
      // typed.
      PostCode postCode = new REST().PostCode(editorField.Value.ToString());

      if (postCode != null && Utils.ToString(postCode.City) != "") 
        this["DaneFirmy.Miejscowosc"].Value = postCode.City;
    }

    if (editorField.ColumnName == "DaneFirmy.Konto1") {

      // The value is reformatted first, so the IBAN lookup receives the formatted string; a null
      // result leaves bank name and SWIFT unchanged.
      editorField.Value = Utils.FormatIBAN(editorField.AsString);

      IBAN iBAN = new REST().IBAN(editorField.AsString);

      if (iBAN != null) {
        this["DaneFirmy.Bank1"].Value = iBAN.Bank;
        this["DaneFirmy.SWIFT1"].Value = iBAN.SWIFT;
      }
    }   
  }

  protected override void SaveData() {

    // Exists is checked first, so a place already stored is not replaced by the town on later
    // saves.
    if (!Settings.Exists("SaveFields", "NAGLOWEK.MIEJSCE_WYSTAWIENIA"))
      Settings.WriteString("SaveFields", "NAGLOWEK.MIEJSCE_WYSTAWIENIA", this["DaneFirmy.Miejscowosc"].AsString);

    base.SaveData();

    // Called only after base.SaveData has run.
    Ksiegowanie.Detekcja();
  }
}
}
