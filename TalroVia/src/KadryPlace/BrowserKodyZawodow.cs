/*
 * Shows occupation codes from table w in a two-column grid with deleting and pasting turned off,
 * keeping only rows whose typ is 'Z'.
 */
using System.Data;

namespace TalroVia.KadryPlace
{
  public class BrowserKodyZawodow : Galnevex.Library.Browser
  {
    public BrowserKodyZawodow()
    {
      TableName = "w";
      Title = "Kody zawodów";
      FileName = "KodyZawodow.xml";
      ImageFileName = "kodyzawodow.png";
      AddColumn("Kod", "kod", Galnevex.Library.GridColumnType.AlignLeft);
      AddColumn("Opis", "opis", Galnevex.Library.GridColumnType.Text);
      IsDelete = false;
      IsPaste = false;
    }

    public override void AfterOpen()
    {
      // Clone copies the schema without rows, so only rows matching typ = 'Z' are imported, and
      // the filtered copy replaces DataTable before base.AfterOpen runs.
      var dt = DataTable.Clone();
      foreach (DataRow dr in DataTable.Select("typ = 'Z'"))
      {
        dt.ImportRow(dr);
      }
      DataTable = dt;
      base.AfterOpen();
    }
  }
}
