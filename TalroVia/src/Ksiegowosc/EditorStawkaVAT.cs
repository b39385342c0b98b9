/*
 * Defines the form for one additional VAT rate in STAWKA_VAT, with the identifier serving as the
 * record description.
 */
using Library = Galnevex.Library;

namespace TalroVia.Ksiegowosc
{
  /// <summary>
  /// Edytor dodatkowych stawek VAT.
  /// </summary>
  public class EditorStawkaVAT : Library.Editor
  {
    public EditorStawkaVAT()
    {
      TableName = "STAWKA_VAT";
      DescriptionColumnName = "IDENTYFIKATOR";
      ImageFileName = "ksiega.png";

      AddSection("Dane podstawowe");
      AddDataField("Identyfikator", "IDENTYFIKATOR", Library.EditorFieldType.Text, true, 0, "", null);
      // STAWKA uses the TaxPercent field type, which pairs with the NumberTax column in the
      // browser. Only IDENTYFIKATOR and STAWKA pass true as the fourth argument.
      AddDataField("Stawka [%]", "STAWKA", Library.EditorFieldType.TaxPercent, true, 0, "", null);
      AddDataField("Kraj", "KRAJ", Library.EditorFieldType.Text, false, 0, "", null);
      AddDataField("Aktywna", "AKTYWNA", Library.EditorFieldType.CheckBox, false, 0, "", null);
      AddDataField("Podstawowa", "PODSTAWOWA", Library.EditorFieldType.CheckBox, false, 0, "", null);
    }
  }
}
