/*
 * Lists payment forms from PLATNOSC, sorted by identifier and edited through EditorFormyPlatnosci;
 * the derived browser keeps the same grid but shows only some of the rows.
 */
using Galnevex.Library;
using System;

namespace TalroVia.Faktura
{
	public class BrowserFormyPlatnosci : Browser
	{
        public BrowserFormyPlatnosci()
		{
			TableName = "PLATNOSC";
			SortColumn = "IDENTYFIKATOR";
			Title = "Formy płatności";
			ImageFileName = "formyplatnosci.png";
			Editor = typeof(EditorFormyPlatnosci);

			AddColumn("Nazwa", "IDENTYFIKATOR");
			AddColumn("Płatność natychmiastowa", "ZAPLACONO", GridColumnType.Boolean);
		}
	}

	public class BrowserFormyPlatnosciOdroczone : BrowserFormyPlatnosci
	{
        public BrowserFormyPlatnosciOdroczone()
		{
			// Hides forms flagged as immediate payment and shows only the rest.
			SetWhere(10, "ZAPLACONO = FALSE");
		}
	}
}
