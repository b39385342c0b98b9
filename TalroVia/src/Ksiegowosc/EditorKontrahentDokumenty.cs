/*
 * Shows one KONTRAHENT row at a default size of 800 by 600 with sections holding the Księga, VAT
 * sprzedaż and VAT zakupy browsers.
 */
namespace TalroVia.Ksiegowosc
{
  public class EditorKontrahentDokumenty : Galnevex.Library.Editor
  {
    public EditorKontrahentDokumenty()
    {
      SetDefaultSize(800, 600, true);
      TableName = "KONTRAHENT";
      DescriptionColumnName = "NAZWA";
      ImageFileName = "kontrahenci.png";
      AddSection("Księga", new BrowserKsiegaUproszczony());
      AddSection("VAT sprzedaż", new BrowserVATSprzedazUproszczony());
      AddSection("VAT zakupy", new BrowserVATZakupyUproszczony());
    }
  }
}
