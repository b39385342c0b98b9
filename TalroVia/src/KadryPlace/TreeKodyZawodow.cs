/*
 * Sets up a tree view of occupation codes from table w, with id_w as the identity column,
 * parent_id as the parent column, opis as the shown column and deleting turned off.
 */
namespace TalroVia.KadryPlace
{
  public class TreeKodyZawodow : Galnevex.Library.TreeCategory
  {
    public TreeKodyZawodow()
    {
      TableName = "w";
      Title = "Kody zawodów";
      FileName = "KodyZawodow.xml";
      ImageFileName = "kodyzawodow.png";
      ColumnName = "opis";
      IdentityColumnName = "id_w";
      ParentIdentityColumnName = "parent_id";
      AddDetail("Kod", "kod", Galnevex.Library.GridColumnType.AlignLeft);
      AddDetail("Opis", "opis", Galnevex.Library.GridColumnType.AlignLeft);
      IsDelete = false;
    }
  }
}
