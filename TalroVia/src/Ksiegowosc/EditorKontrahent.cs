/*
 * Edits one row of the KONTRAHENT table, with NAZWA as its description. Create lays out the
 * company, mailing and contact fields, and SetDefault fills a new record. ValueChanged fills
 * fields from REST lookups on the NIP and on both postal codes, writing through the editor's
 * indexer by column name.
 */
using Galnevex.Library;

namespace TalroVia.Ksiegowosc
{
  public class EditorKontrahent : Editor
  {
    public EditorKontrahent()
    {
      TableName = "KONTRAHENT";
      DescriptionColumnName = "NAZWA";
      ImageFileName = "kontrahenci.png";
      SetSaveFields("ID_KONTRAHENT_KATEGORIA");
    }
    public override void Create()
    {
      // Dane firmy
      AddSection("Dane firmy");
      {
        AddDataField("Rodzaj kontrahenta", "ID_KONTRAHENT_KATEGORIA", "ID_KONTRAHENT_KATEGORIA", "IDENTYFIKATOR", "KONTRAHENT_KATEGORIA", "", "", false, typeof(BrowserKontrahenciRodzaje), "ID_KONTRAHENT_KATEGORIA");
        AddDataField("NIP", "NIP", EditorFieldType.EditorTextMaskNIP, false);
        // The Identyfikator field exists only when the Ogolne StarzyKontrahenci setting is true;
        // the last branch of ValueChanged checks the same setting before reading it.
        if (Settings.ReadBool("Ogolne", "StarzyKontrahenci", false))
          AddDataField("Identyfikator", "IDENTYFIKATOR", EditorFieldType.EditorText, true);
        AddDataField("Nazwa firmy (lub imię i nazwisko)", "NAZWA", EditorFieldType.EditorTextMulti, true);
        AddDataField("Ulica, nr budynku, nr lokalu", "ADRES", EditorFieldType.EditorText, false);
        AddDataField("Kod pocztowy", "KOD", EditorFieldType.EditorTextMaskPostCode, false);
        AddDataField("Miejscowość", "MIEJSCOWOSC", EditorFieldType.EditorTextMaskCity, false);
        AddDataField("Kraj", "ID_KRAJ", "ID_KRAJ", "NAZWA", "KRAJ", "", "NAZWA", false);
        AddSeparator("Dane adresowe");
        AddDataField("Nazwa adresata", "ADRESAT_NAZWA", EditorFieldType.EditorText, false);
        AddDataField("Ulica, nr budynku, nr lokalu", "ADRESAT_ADRES", EditorFieldType.EditorText, false);
        AddDataField("Kod pocztowy", "ADRESAT_KOD", EditorFieldType.EditorTextMaskPostCode, false);
        AddDataField("Miejscowość", "ADRESAT_MIEJSCOWOSC", EditorFieldType.EditorTextMaskCity, false);
        AddDataField("Kraj", "ID_ADRESAT_KRAJ", "ID_KRAJ", "NAZWA", "KRAJ", "", "NAZWA", false);
        AddSeparator("Dane kontaktowe");
        AddDataField("Osoba kontaktowa", "OSOBA_KONTAKTOWA", EditorFieldType.EditorText, false);
        AddDataField("Telefon", "TELEFON", EditorFieldType.EditorText, false);
        AddDataField("Faks", "FAKS", EditorFieldType.EditorText, false);
        AddDataField("E-mail", "EMAIL", EditorFieldType.EditorTextEmails, false);
        AddDataField("www", "WWW", EditorFieldType.EditorText, false);
      }
    }
    protected override void SetDefault()
    {
      // Country defaults to the KRAJ row whose NAZWA matches "Polska"; ValueChanged repeats this
      // query after a successful postal-code lookup.
      this["ID_KRAJ"].Value = DataBase.SimpleSelect("ID_KRAJ", "KRAJ", DataFunctions.Like("NAZWA", "Polska"), "", "");
      this["ID_KONTRAHENT_KATEGORIA"].Value = 1000;  // Zwykły
      // RODZAJ_DOSTAWCA and RODZAJ_ODBIORCA start set and RODZAJ_URZAD and PODMIOT_POWIAZANY start
      // cleared, although Create adds no field for any of them.
      this["RODZAJ_DOSTAWCA"].Value = true;
      this["RODZAJ_ODBIORCA"].Value = true;
      this["RODZAJ_URZAD"].Value = false;
      this["PODMIOT_POWIAZANY"].Value = false;
    }
    protected override void ValueChanged(EditorField editorField)
    {
      base.ValueChanged(editorField);
      if (editorField.ColumnName == "NIP")
      {
        Galnevex.Library.REST rest = new Galnevex.Library.REST();
        Galnevex.Library.Company company = rest.Company(editorField.Value.ToString());
        // Only a non-null result with Status other than -1 is used; the seven assignments run
        // between LockNotify and UnlockNotify, and unlike the company settings no REGON or VAT
        // data is copied here.
        if (company != null && company.Status != -1)
        {
          LockNotify();
          this["NAZWA"].Value = company.Nazwa;
          this["ADRES"].Value = company.Adres;
          this["KOD"].Value = company.KodPocztowy;
          this["MIEJSCOWOSC"].Value = company.Miejscowosc;
          this["TELEFON"].Value = company.Telefon1;
          this["EMAIL"].Value = company.Email;
          this["WWW"].Value = company.www;
          UnlockNotify();
        }
      }
      else if (editorField.ColumnName == "KOD")
      {
        Galnevex.Library.REST rest = new Galnevex.Library.REST();
        Galnevex.Library.PostCode postCode = rest.PostCode(editorField.Value.ToString());
        // A found city also sets ID_KRAJ to the Polska row, replacing any country picked before;
        // when no city is found, both fields stay as they were.
        if (postCode != null && Galnevex.Library.Utils.ToString(postCode.City) != "")
        {
          this["MIEJSCOWOSC"].Value = postCode.City;
          this["ID_KRAJ"].Value = DataBase.SimpleSelect("ID_KRAJ", "KRAJ", DataFunctions.Like("NAZWA", "Polska"), "", "");
        }
      }
      else if (editorField.ColumnName == "ADRESAT_KOD")
      {
        Galnevex.Library.REST rest = new Galnevex.Library.REST();
        Galnevex.Library.PostCode postCode = rest.PostCode(editorField.Value.ToString());
        // Same as the KOD branch, but it fills the addressee's city and ID_ADRESAT_KRAJ.
        if (postCode != null && Galnevex.Library.Utils.ToString(postCode.City) != "")
        {
          this["ADRESAT_MIEJSCOWOSC"].Value = postCode.City;
          this["ID_ADRESAT_KRAJ"].Value = DataBase.SimpleSelect("ID_KRAJ", "KRAJ", DataFunctions.Like("NAZWA", "Polska"), "", "");
        }
      }
      else if (Settings.ReadBool("Ogolne", "StarzyKontrahenci", false) && editorField.ColumnName == "IDENTYFIKATOR" && this["NAZWA"].IsNull)
        this["NAZWA"].Value = this["IDENTYFIKATOR"].AsString;
    }
  }
}
