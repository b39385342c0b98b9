/*
 * Sets up a grid of additional VAT rates from STAWKA_VAT, sorted by country and then by rate. It
 * adds a country tree list beside the grid and names EditorStawkaVAT as its editor, which uses the
 * same table.
 */
using Library = Galnevex.Library;

namespace TalroVia.Ksiegowosc
{
  public class BrowserStawkiVAT : Library.Browser
  {
    public BrowserStawkiVAT()
    {
      TableName = "STAWKA_VAT";
      SortColumn = "KRAJ, STAWKA";

      Title = "Dodatkowe stawki VAT";
      ImageFileName = "ksiega.png";
      Editor = typeof(EditorStawkaVAT);

      AddColumn("Identyfikator", "IDENTYFIKATOR", Library.GridColumnType.Text);
      AddColumn("Stawka [%]", "STAWKA", Library.GridColumnType.NumberTax);
      AddColumn("Kraj", "KRAJ", Library.GridColumnType.Text);
      AddColumn("Aktywna", "AKTYWNA", Library.GridColumnType.CheckBox);
      AddColumn("Podstawowa", "PODSTAWOWA", Library.GridColumnType.CheckBox);

      // All five added columns are shown by default, and the names listed here must match the
      // column names passed to AddColumn.
      SetDefaultVisible("IDENTYFIKATOR, STAWKA, KRAJ, AKTYWNA, PODSTAWOWA");
      // The tree list is titled Kraje and built from the KRAJ column of the same STAWKA_VAT table;
      // the four trailing arguments are left null.
      SetLeftTopTreeList("Kraje", "KRAJ", "STAWKA_VAT", null, null, null, null);
    }
  }
}
