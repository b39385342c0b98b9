/*
 * Defines the form for one fixed-asset improvement record in ULEPSZENIE, with the same four
 * columns that BrowserSrodkiTrwaleUlepszenia shows. It also overrides SetDefault to prefill the
 * improvement date with Now.
 */
using Library = Galnevex.Library;

namespace TalroVia.Ksiegowosc
{
  /// <summary>
  /// Edytor usprawnień środków trwałych.
  /// </summary>
  public class EditorSrodkiTrwaleUlepszenia : Library.Editor
  {
    public EditorSrodkiTrwaleUlepszenia()
    {
      TableName = "ULEPSZENIE";
      // OPIS serves as the record's description.
      DescriptionColumnName = "OPIS";
      ImageFileName = "srodkitrwale.png";

      AddSection("Dane podstawowe");
      // All four fields pass true as the fourth argument.
      AddDataField("Data", "DATA_ULEPSZENIA", Library.EditorFieldType.Date, true, 0, "", null);
      AddDataField("Opis", "OPIS", Library.EditorFieldType.TextBreak, true, 0, "", null);
      AddDataField("Dokument", "DOKUMENT", Library.EditorFieldType.Text, true, 0, "", null);
      AddDataField("Wartość [zł]", "WARTOSC", Library.EditorFieldType.Number2, true, 0, "", null);
    }

    /// <summary>
    /// Only the date is prefilled here; the description, document and value fields get no default
    /// in this override.
    /// </summary>
    protected override void SetDefault()
    {
      // Ustaw bieżącą datę ulepszenia
      this["DATA_ULEPSZENIA"].Value = Now;
    }
  }
}
