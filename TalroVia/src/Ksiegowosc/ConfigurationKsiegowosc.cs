/*
 * Holds the company settings screen. Create declares sections of fields, each bound to a section
 * and key such as DaneFirmy and NIP, and the other methods read and write those fields by the
 * joined name, such as DaneFirmy.NIP. ValueChanged responds to edits with Galnevex.Library.REST
 * lookups that fill neighbouring fields. It also enables the KSeF token field only for
 * authorization method 2, the same method under which AbsoluteValidation checks the token and
 * returns a Polish message on failure.
 */
using Galnevex.Library;
using System;

namespace TalroVia.Ksiegowosc
{
  public class ConfigurationKsiegowosc : Configuration
  {
    public override void Create()
    {
      // Dane firmy
      AddSection("Dane firmy", "danefirmy.png");
      { // NIP
        AddDataField("NIP", "DaneFirmy", "NIP", EditorFieldType.EditorTextMaskNIP, false, 0, "");
      }
      AddDataField("REGON", "DaneFirmy", "REGON", EditorFieldType.EditorTextMaskREGON, false, 0, "");
      AddDataField("                    Pełna nazwa firmy (lub imię i nazwisko)", "DaneFirmy", "NazwaFirmy", EditorFieldType.EditorTextMulti, false, 0, "");
      AddDataField("Ulica, nr budynku, nr lokalu", "DaneFirmy", "Adres", EditorFieldType.EditorText, false, 0, "");
      AddDataField("Kod pocztowy", "DaneFirmy", "Kod", EditorFieldType.EditorTextMaskPostCode, false, 0, "");
      AddDataField("Miejscowość", "DaneFirmy", "Miejscowosc", EditorFieldType.EditorTextMaskCity, false, 0, "");
      AddDataField("Powiat", "DaneFirmy", "Powiat", EditorFieldType.EditorText, false, 0, "");
      AddDataField("Gmina", "DaneFirmy", "Gmina", EditorFieldType.EditorText, false, 0, "");
      AddDataField("Firma jest podatnikiem VAT", "DaneFirmy", "VAT", EditorFieldType.EditorCheck, false, 0, "");
      {
        AddDataField("Mikrorachunek podatkowy", "DaneFirmy", "Mikrorachunek", EditorFieldType.EditorTextMaskBankAccountNumber, false, 0, "");
      }
      AddDataField("Numer rachunku składkowego ZUS", "ZUS", "KontoZUS", EditorFieldType.EditorTextMaskBankAccountNumber, false, 0, "");
      // Ogólne
      AddSection("Ogólne", "ksiega.png");
      // These three fields take an editor object instead of an EditorFieldType, so their choices
      // come from SposobPodpowiadaniaDat, SposobPobieraniaAdresu and RodzajNumeracjiDokumentow.
      AddDataField("Domyślna data przy dodawaniu danych", "Preferencje", "PodpowiadajDaty", new SposobPodpowiadaniaDat(), false);
      AddDataField("Sposób pobierania adresów", "Ksiega", "PelenAdres", new SposobPobieraniaAdresu(), false);
      AddDataField("Rodzaj numeracji DW oraz not księgowych i korygujących", "Preferencje", "RodzajNumeracjiDokumentow", new RodzajNumeracjiDokumentow(), false);
      // Dane kontaktowe
      AddSection("Dane kontaktowe", "kontakt.png");
      AddDataField("Telefon", "DaneFirmy", "Telefon", EditorFieldType.EditorText, false, 0, "");
      AddDataField("Faks", "DaneFirmy", "Faks", EditorFieldType.EditorText, false, 0, "");
      AddDataField("E-mail", "DaneFirmy", "Email", EditorFieldType.EditorTextEmail, false, 0, "");
      AddDataField("www", "DaneFirmy", "www", EditorFieldType.EditorText, false, 0, "");
      // Wspólnicy
      AddSection("Wspólnicy", "kontakt.png", new BrowserWspolnicy(), false);
      // KSeF
      AddSection("KSeF", "ksef.png");
      // Of the values offered by MetodaAutoryzacjiKSeF, only 2 enables Token2 in ValueChanged and
      // triggers the token checks in AbsoluteValidation.
      AddDataField("Metoda autoryzacji", "KSeF", "AuthorizationMethod", new MetodaAutoryzacjiKSeF(true), false);
      AddDataField("Token autoryzacyjny", "KSeF", "Token2", EditorFieldType.EditorText, false, 0, "");
      base.Create();
    }
    protected override void ValueChanged(EditorField editorField)
    {
      // The base handler runs first, then at most one branch below; the Token2 enable step after
      // them runs on every edit.
      base.ValueChanged(editorField);
      if (editorField.ColumnName == "DaneFirmy.NIP")
      {
        Galnevex.Library.REST rest = new Galnevex.Library.REST();
        Galnevex.Library.Company company = rest.Company(editorField.AsString);
        // A null result or Status -1 leaves every field untouched; otherwise the lookup overwrites
        // name, REGON, address, region and contact fields even if the user typed them.
        if (company != null && company.Status != -1)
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
          // A second lookup checks the same NIP; the VAT box is ticked only when Code is exactly
          // "C", so any other code clears it.
          VerifyVAT verifyVAT = rest.VerifyVAT(editorField.AsString);
          this["DaneFirmy.VAT"].Value = verifyVAT.Code == "C";
          Mikrorachunek mikrorachunek = new Mikrorachunek();
          // Both account numbers are computed from the NIP by Mikrorachunek, one for the tax field
          // and one for the ZUS field.
          this["DaneFirmy.Mikrorachunek"].Value = mikrorachunek.Podatkowy(editorField.AsString);
          this["ZUS.KontoZUS"].Value = mikrorachunek.ZUS(editorField.AsString);
        }
      }
      else if (editorField.ColumnName == "DaneFirmy.Kod")
      {
        Galnevex.Library.REST rest = new Galnevex.Library.REST();
        Galnevex.Library.PostCode postCode = rest.PostCode(editorField.AsString);
        // The city is replaced only when the lookup returns a non-empty City, so an unknown code
        // keeps what was typed.
        if (postCode != null && Galnevex.Library.Utils.ToString(postCode.City) != "")
        {
          this["DaneFirmy.Miejscowosc"].Value = postCode.City;
        }
      }
      // A new method or token drops the stored session, which the old credentials opened.
      else if (editorField.ColumnName == "KSeF.AuthorizationMethod" || editorField.ColumnName == "KSeF.Token2")
        this["KSeF.RefreshToken"].Value = "";
      // Because this runs after every edit, the token field stays enabled exactly while
      // AuthorizationMethod reads as 2.
      this["KSeF.Token2"].Enabled = this["KSeF.AuthorizationMethod"].AsInt == 2;
    }
    public override bool AbsoluteValidation(out string message)
    {
      message = "";
      if (this["KSeF.AuthorizationMethod"].AsInt == 2)
      {
        // A whitespace-only token counts as missing, and both checks trim first, so surrounding
        // spaces never change the length tested below.
        if (this["KSeF.Token2"].AsString.Trim().Length == 0)
        {
          message = "Nie podano tokena autoryzacyjnego dla Krajowego Systemu e-Faktur.";
          return false;
        }
        // After trimming the token must be exactly 116 characters (a KSeF token as KSeF.KSeF reads it).
        if (this["KSeF.Token2"].AsString.Trim().Length != 116)
        {
          message = "Nieprawidłowy format tokena autoryzacyjnego.";
          return false;
        }
      }
      return true;
    }
  }
}
