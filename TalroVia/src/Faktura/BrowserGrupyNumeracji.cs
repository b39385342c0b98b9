/*
 * Shows document numbering groups from GRUPA in a grid sorted by identifier, opening
 * EditorGrupaNumeracji for edits.
 */
using Galnevex.Library;
using System;

namespace TalroVia.Faktura
{
	public class BrowserGrupyNumeracji : Browser
	{
        public BrowserGrupyNumeracji()
		{
			TableName = "GRUPA";
			SortColumn = "IDENTYFIKATOR";
			Title = "Grupy numeracji dokumentów";
			ImageFileName = "numeracja.png";
			Editor = typeof(EditorGrupaNumeracji);

			AddColumn("Identyfikator", "IDENTYFIKATOR", GridColumnType.String);
		}
	}
}
