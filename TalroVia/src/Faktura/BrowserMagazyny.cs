/*
 * Lists warehouses from MAGAZYN with name and availability columns; no sort column is set here,
 * and edits go through EditorMagazyn.
 */
using Galnevex.Library;
using System;

namespace TalroVia.Faktura
{
	public class BrowserMagazyny : Browser
	{
        public BrowserMagazyny()
		{
			TableName = "MAGAZYN";
			Title = "Magazyny";
			ImageFileName = "magazyn.png";
			Editor = typeof(EditorMagazyn);

			AddColumn("Nazwa", "NAZWA", GridColumnType.String);
			AddColumn("Dostępny", "DOSTEPNY", GridColumnType.Boolean);
		}
	}
}
