/*
 * Lists VAT rates from the VAT table sorted by identifier, with rate, PTU, country and a
 * basic-rate flag; every column except the flag is shown as text, and edits go through EditorVAT.
 */
using Galnevex.Library;
using System;

namespace TalroVia.Faktura
{
	public class BrowserVAT : Browser
	{
        public BrowserVAT()
		{
			TableName = "VAT";
			SortColumn = "IDENTYFIKATOR";
			Title = "Stawki VAT";
			ImageFileName = "stawkivat.png";
			Editor = typeof(EditorVAT);

			AddColumn("Identyfikator", "IDENTYFIKATOR", GridColumnType.String);
			AddColumn("Stawka [%]", "STAWKA", GridColumnType.String);
			AddColumn("PTU", "PTU", GridColumnType.String);
			AddColumn("Kraj", "KRAJ", GridColumnType.String);
			AddColumn("Stawka podstawowa", "PODSTAWOWA", GridColumnType.Boolean);
		}
	}
}
