/*
 * Defines the form for one tax office record in URZAD_SKARBOWY, placing every field in a single
 * basic-data section. The office name serves as the record description.
 */
using Library = Galnevex.Library;

namespace TalroVia.Ksiegowosc
{
  public class EditorUrzadSkarbowy : Library.Editor
  {
    public EditorUrzadSkarbowy()
    {
      TableName = "URZAD_SKARBOWY";
      DescriptionColumnName = "NAZWA";
      ImageFileName = "urzadskarbowy.png";

      AddSection("Dane podstawowe");
      AddDataField("Województwo", "WOJEWODZTWO", Library.EditorFieldType.Text, false, 0, "", null);
      AddDataField("Typ", "TYP", Library.EditorFieldType.Text, false, 0, "", null);
      // NAZWA is the only field that passes true as the fourth argument, and it is also the
      // description column set above.
      AddDataField("Nazwa", "NAZWA", Library.EditorFieldType.Text, true, 0, "", null);
      AddDataField("Kod urzędu", "KOD", Library.EditorFieldType.Text, false, 0, "", null);
      // Postal code and city use combo field types, unlike the other address fields, which are
      // plain text.
      AddDataField("Kod pocztowy", "KOD_POCZTOWY", Library.EditorFieldType.ComboPostalCode, false, 0, "", null);
      AddDataField("Miejscowość", "MIEJSCOWOSC", Library.EditorFieldType.ComboCity, false, 0, "", null);
      AddDataField("Adres", "ADRES", Library.EditorFieldType.Text, false, 0, "", null);
      AddDataField("Telefon", "TELEFON", Library.EditorFieldType.Text, false, 0, "", null);
      AddDataField("Faks", "FAX", Library.EditorFieldType.Text, false, 0, "", null);
      // EMAIL uses the Email field type, while TELEFON and FAX stay plain text.
      AddDataField("E-mail", "EMAIL", Library.EditorFieldType.Email, false, 0, "", null);
    }
  }
}
