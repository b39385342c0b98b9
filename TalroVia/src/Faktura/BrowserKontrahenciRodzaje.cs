/*
 * Offers two views of the contractor kinds in KONTRAHENT_KATEGORIA: a category tree labelled by
 * IDENTYFIKATOR and a flat grid sorted by it, both editing through EditorKontrahentRodzaj.
 */
using Galnevex.Library;
using System;

namespace TalroVia.Faktura
{
	// rodzaje kontrahentów
	
	public class TreeKontrahenciRodzaje : TreeCategory
	{
        public TreeKontrahenciRodzaje()
		{
			TableName = "KONTRAHENT_KATEGORIA";
			ColumnName = "IDENTYFIKATOR";
			Title = "Rodzaje kontrahentów";
			ImageFileName = "groupofusers.png";
			Editor = typeof(EditorKontrahentRodzaj);

			AddDetail("Identyfikator", "IDENTYFIKATOR", GridColumnType.String);
		}
	}

	/// <summary>
	/// Repeats the tree's table, title, icon and editor; the two classes share no code, so each
	/// keeps its own copy of these settings.
	/// </summary>
	public class BrowserKontrahenciRodzaje : Browser
	{
        public BrowserKontrahenciRodzaje()
		{
			TableName = "KONTRAHENT_KATEGORIA";
			SortColumn = "IDENTYFIKATOR";
			Title = "Rodzaje kontrahentów";
			ImageFileName = "groupofusers.png";
			Editor = typeof(EditorKontrahentRodzaj);

            AddColumn("Identyfikator", "IDENTYFIKATOR", GridColumnType.String);
        }
	}
}
