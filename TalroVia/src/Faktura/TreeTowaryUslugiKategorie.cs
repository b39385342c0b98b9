/*
 * Displays KARTOTEKA_KATEGORIA as a category tree labelled by IDENTYFIKATOR, with
 * EditorTowaryUslugiKategorie editing the nodes and rejecting parent cycles.
 */
using Galnevex.Library;
using System;

namespace TalroVia.Faktura
{
	public class TreeTowaryUslugiKategorie : TreeCategory
	{
        public TreeTowaryUslugiKategorie()
		{
			TableName = "KARTOTEKA_KATEGORIA";
			Title = "Kategorie towarów i usług";
			ImageFileName = "kartotekikategorie.png";
			Editor = typeof(EditorTowaryUslugiKategorie);
			ColumnName = "IDENTYFIKATOR";

			AddDetail("Identyfikator", "IDENTYFIKATOR", GridColumnType.String);
		}
	}
}
