/*
 * Lists countries from KRAJ sorted by name, showing the country code and an EU-membership flag,
 * and edits them with EditorKraje.
 */
using Galnevex.Library;
using System;

namespace TalroVia.Faktura
{
	public class BrowserKraje : Browser
	{
        public BrowserKraje()
		{
			TableName = "KRAJ";
			SortColumn = "NAZWA";
			Title = "Kraje";
			ImageFileName = "kraje.png";
			Editor = typeof(EditorKraje);

			AddColumn("Nazwa", "NAZWA");
			AddColumn("Kod kraju", "SKROT", GridColumnType.String);
			AddColumn("Kraj UE", "KRAJ_UE", GridColumnType.Boolean);
		}
	}
}
