/*
 * Lists the stored Allegro auction titles from KARTOTEKA_ALLEGRO, sorted by title, and edits them
 * with EditorTytulAllegro.
 */
namespace TalroVia.Faktura
{
	using Galnevex.Library;

	public class BrowserTytulyAllegro : Browser
	{
		public BrowserTytulyAllegro()
		{
			this.TableName = "KARTOTEKA_ALLEGRO";
			this.Title = "Allegro";
			this.ImageFileName = "allegro.png";
			this.Editor = typeof(EditorTytulAllegro);
			this.SortColumn = "TYTUL";

			this.AddColumn("Tytuł aukcji", "TYTUL", GridColumnType.TextList);
		}
	}
}
