/*
 * Edits the settlement fields of a NAGLOWEK document: the settled flag, settlement date,
 * settlement payment form and confirmation number. An empty settlement payment form is prefilled
 * from the document's own payment form. On save, the settled flag and date are first copied to the
 * matching _KSEF_DOCUMENT row, if one exists, and then the editor's own data is saved.
 */
using Galnevex.Library;
using System.Data;

namespace TalroVia.Rachunek
{
  /// <summary>
  /// Edytor rozliczenia należności
  /// </summary> 
  public class EditorNaleznosc : Editor
  {
    /// <summary>
    /// Edytor rozliczenia należności
    /// </summary> 
    public EditorNaleznosc()
    {
      TableName = "NAGLOWEK";
      DescriptionColumnName = "NUMER";
      ImageFileName = "rozliczenia.png";
    }
    #region Protected and internal methods

    /// <summary>
    /// Zdarzenie uruchamiane przy dodaniu kontrolek do okna edytora
    /// </summary>
    public override void Create()
    {

      AddSection("Dane rozliczenia");
      AddDataField("Rozliczony", "ROZLICZONY", EditorFieldType.Boolean, false);
      AddDataField("Data rozliczenia", "ROZLICZENIE_DATA", EditorFieldType.Date, false);
      AddDataField("Forma rozliczenia", "ROZLICZENIE_PLATNOSC_IDENTYFIKATOR", "IDENTYFIKATOR", "IDENTYFIKATOR", "PLATNOSC", "", "IDENTYFIKATOR", true, typeof(BrowserFormyPlatnosci), "IDENTYFIKATOR");
      AddDataField("Numer potwierdzenia", "ROZLICZENIE_NUMER", EditorFieldType.String, false);

      if (this["ROZLICZENIE_PLATNOSC_IDENTYFIKATOR"].AsString.Length == 0)
      {
        this["ROZLICZENIE_PLATNOSC_IDENTYFIKATOR"].Value = this["PLATNOSC_IDENTYFIKATOR"].AsString;
      }

    }

    #endregion
    protected override void SaveData()
    {
      // Looks up the KSeF record by the document's KSEF_REFERENCE_NUMBER; with no match nothing is
      // copied and only the base save runs.
      DataRow KSefRow = DataBase.TopSelect("*", "_KSEF_DOCUMENT", DataFunctions.WhereEquals("KSEF_NUMBER", this["KSEF_REFERENCE_NUMBER"].AsString), "", "");
      if (KSefRow != null)
      {
        KSefRow.BeginEdit();
        KSefRow["PAID"] = base["ROZLICZONY"].AsBoolean;
        KSefRow["DATE_PAID"] = base["ROZLICZENIE_DATA"].AsDateTime;
        DataBase.Post(KSefRow);
      }

      base.SaveData();
    }

  }
}
