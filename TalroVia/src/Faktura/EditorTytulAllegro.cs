/*
 * Edits one auction title in KARTOTEKA_ALLEGRO, opened from BrowserTytulyAllegro; Create adds a
 * single TYTUL field.
 */
namespace TalroVia.Faktura
{
	using Galnevex.Library;

	public class EditorTytulAllegro : Editor
	{
		public EditorTytulAllegro()
		{
			this.TableName = "KARTOTEKA_ALLEGRO";
			this.ImageFileName = "tytulyaukcji.png";
		}

		public override void Create()
		{
			this.AddSection("Dane podstawowe");
			this.AddDataField("Tytuł aukcji allegro", "TYTUL", EditorFieldType.TextBoxList, true, 0, "", null);
		}
	}
}
