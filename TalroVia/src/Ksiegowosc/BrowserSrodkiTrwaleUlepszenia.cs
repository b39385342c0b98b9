/*
 * Lists fixed-asset improvement records from the ULEPSZENIE table in a grid with date,
 * description, document and value columns. It names EditorSrodkiTrwaleUlepszenia as its editor,
 * which works on the same table.
 */
using Library = Galnevex.Library;

namespace TalroVia.Ksiegowosc
{
  /// <summary>
  /// Przeglądarka usprawnień środków trwałych.
  /// </summary>
  public class BrowserSrodkiTrwaleUlepszenia : Library.Browser
  {
    public BrowserSrodkiTrwaleUlepszenia()
    {
      TableName = "ULEPSZENIE";
      SortColumn = "DATA_ULEPSZENIA";
      // Together with the date sort column, this puts the most recent improvements first.
      SortDescending = true;

      Title = "Ulepszenie środka trwałego";
      ImageFileName = "srodkitrwale.png";
      Editor = typeof(EditorSrodkiTrwaleUlepszenia);

      AddColumn("Data", "DATA_ULEPSZENIA", Library.GridColumnType.Date);
      AddColumn("Opis", "OPIS", Library.GridColumnType.TextBreak);
      AddColumn("Dokument", "DOKUMENT", Library.GridColumnType.Text);
      AddColumn("Wartość [zł]", "WARTOSC", Library.GridColumnType.Number2);
    }
  }
}
