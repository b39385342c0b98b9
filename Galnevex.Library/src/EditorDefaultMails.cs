/*
 * Editor for one EMAIL row that exposes only its CONTENT text as a required long-text field.
 */
namespace Galnevex.Library
{

  public class EditorDefaultMails : Editor
  {
    public EditorDefaultMails()
    {
      TableName = "EMAIL";
      ImageFileName = "email.png";

      AddSection("Domyślna treść e-maila");
      AddDataField("Treść", "CONTENT", EditorFieldType.LongText, true);
    }

  }
}
