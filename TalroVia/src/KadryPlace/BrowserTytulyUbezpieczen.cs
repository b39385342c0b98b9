/*
 * Sets up a grid over table w that shows insurance title codes (k2), descriptions (k3) and social
 * and health insurance flags (k4, k8), with deleting and pasting turned off.
 */
namespace TalroVia.KadryPlace
{
  public class BrowserTytulyUbezpieczen : Galnevex.Library.Browser
  {
    public BrowserTytulyUbezpieczen()
    {
      TableName = "w";
      Title = "Kody tytułów ubezpieczenia";
      FileName = "TytulyUbezpieczen.xml";
      ImageFileName = "kodyubezpieczenia.png";
      AddColumn("Kod", "k2", Galnevex.Library.GridColumnType.AlignLeft);
      AddColumn("Opis", "k3", Galnevex.Library.GridColumnType.Text);
      AddColumn("Podlega ubezpieczeniom społecznym", "k4", Galnevex.Library.GridColumnType.Boolean);
      AddColumn("Podlega ubezpieczeniu zdrowotnemu", "k8", Galnevex.Library.GridColumnType.Boolean);
      IsDelete = false;
      IsPaste = false;
    }
  }
}
