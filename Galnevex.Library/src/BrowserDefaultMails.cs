/*
 * Grid over the EMAIL table showing SUBJECT and CONTENT as long text, with sorting locked and
 * EditorDefaultMails as the editor for rows.
 */
namespace Galnevex.Library
{
  public class BrowserDefaultMails : Browser
  {
    public BrowserDefaultMails()
    {
      TableName = "EMAIL";
      SortLocked = true;
      Title = "Domyślne treści e-maili";
      ImageFileName = "email.png";
      Editor = typeof(EditorDefaultMails);

      AddColumn("Identyfikator", "SUBJECT");
      AddColumn("Treść", "CONTENT", GridColumnType.LongText);
      IsReadOnly = true;
      IsUpdate = true;
    }
  }
}
