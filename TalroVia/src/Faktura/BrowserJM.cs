/*
 * Shows units of measure from JM with identifier and name columns, sorted by identifier and edited
 * through EditorJM.
 */
using Galnevex.Library;
using System;

namespace TalroVia.Faktura
{
	public class BrowserJM : Browser
	{
        public BrowserJM()
		{
			TableName = "JM";
			SortColumn = "IDENTYFIKATOR";
			Title = "Jednostki miar";
			ImageFileName = "jm.png";
			Editor = typeof(EditorJM);

			AddColumn("Identyfikator", "IDENTYFIKATOR", GridColumnType.String);
			AddColumn("Nazwa", "NAZWA");
		}
	}
}
