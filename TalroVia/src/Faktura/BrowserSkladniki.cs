/*
 * Lists an item's components from KARTOTEKA_SKLADNIK, joined to KARTOTEKA for name and last
 * purchase prices and to JM for the unit, with values computed as price times quantity. Open adds
 * the net total for the item in FilterId, and OpenGrid swaps computed or joined sort columns for
 * SQL expressions around the base call.
 */
using Galnevex.Library;
using System;

namespace TalroVia.Faktura
{
	public class BrowserSkladniki : Browser
	{
        public BrowserSkladniki()
		{
			TableName = "KARTOTEKA_SKLADNIK";
			Title = "Składniki";
			ImageFileName = "skladniki.png";
			Editor = typeof(EditorSkladnik);
			SortColumn = "NAZWA";

			SubTitle = "@NAZWA";

            SQL.AppendLine("SELECT");
            SQL.AppendLine(DataFunctions.Alias("KARTOTEKA_SKLADNIK") + ".*,");
            // The unit comes from a subquery on K.ID_JM, not from the J join, which gives the grid
            // its own JM_IDENTYFIKATOR alias.
            SQL.AppendLine("(SELECT IDENTYFIKATOR FROM JM WHERE ID_JM = K.ID_JM) AS JM_IDENTYFIKATOR,");
            SQL.AppendLine("K.NAZWA,");
            SQL.AppendLine("K.CENA_ZAKUPU_OSTATNIA_NETTO * " + DataFunctions.Alias("KARTOTEKA_SKLADNIK") + ".ILOSC AS WARTOSC_NETTO,");
            SQL.AppendLine("K.CENA_ZAKUPU_OSTATNIA * " + DataFunctions.Alias("KARTOTEKA_SKLADNIK") + ".ILOSC AS WARTOSC_BRUTTO");
            SQL.AppendLine("FROM (KARTOTEKA_SKLADNIK " + DataFunctions.Alias("KARTOTEKA_SKLADNIK"));
            SQL.AppendLine("LEFT OUTER JOIN KARTOTEKA K ON K.ID_KARTOTEKA = " + DataFunctions.Alias("KARTOTEKA_SKLADNIK") + ".ID_SKLADNIK)");
            SQL.AppendLine("LEFT OUTER JOIN JM J ON J.ID_JM = K.ID_JM");

			AddColumn("Nazwa towaru (składnika)", "NAZWA");
			AddColumn("JM", "JM_IDENTYFIKATOR", GridColumnType.String);
			// The column type is the PrecyzjaJM setting (default 0) plus 7, so changing that
			// precision selects a different GridColumnType value.
			AddColumn("Ilość", "ILOSC", (GridColumnType)(Settings.ReadInt("Ogolne", "PrecyzjaJM", 0) + 7));
			AddColumn("Wartość netto [zł]", "WARTOSC_NETTO", GridColumnType.Currency);
			AddColumn("Wartość brutto [zł]", "WARTOSC_BRUTTO", GridColumnType.Currency);
			AddSum("Suma netto", "", "zł", "");
		}

		public override void Open()
		{
			base.Open();

			// Sums every component of the item with the same net formula as WARTOSC_NETTO, in a
			// separate query; GridSums[0] is the one sum added in the constructor.
			GridSums[0].Value = Galnevex.Library.Utils.ToDecimal(DataBase.SimpleSelect("SUM(K.CENA_ZAKUPU_OSTATNIA_NETTO * S.ILOSC)",
				"KARTOTEKA_SKLADNIK S LEFT OUTER JOIN KARTOTEKA K ON K.ID_KARTOTEKA = S.ID_SKLADNIK", "S.ID_KARTOTEKA = " + FilterId, "", ""));
		}

		// sortowanie po kolumnach obliczonych

		public override void OpenGrid()
		{
			bool sorted = false;
			string column = SortColumn;
			bool descending = SortDescending;

			if (SortColumn == "WARTOSC_NETTO")
			{
				if (SortDescending)
					SortColumn = "K.CENA_ZAKUPU_OSTATNIA_NETTO * " + DataFunctions.Alias("KARTOTEKA_SKLADNIK") + ".ILOSC DESC";
				else
					SortColumn = "K.CENA_ZAKUPU_OSTATNIA_NETTO * " + DataFunctions.Alias("KARTOTEKA_SKLADNIK") + ".ILOSC";

				// The direction is now part of the expression text, so the flag is cleared to keep
				// the base from adding its own.
				SortDescending = false;
				sorted = true;
			}
			else if (SortColumn == "WARTOSC_BRUTTO")
			{
				if (SortDescending)
					SortColumn = "K.CENA_ZAKUPU_OSTATNIA * " + DataFunctions.Alias("KARTOTEKA_SKLADNIK") + ".ILOSC DESC";
				else
					SortColumn = "K.CENA_ZAKUPU_OSTATNIA * " + DataFunctions.Alias("KARTOTEKA_SKLADNIK") + ".ILOSC";

				SortDescending = false;
				sorted = true;
			}
			else if (SortColumn == "JM_IDENTYFIKATOR")
			{
				if (SortDescending)
					SortColumn = "K.ID_JM DESC";
				else
					SortColumn = "K.ID_JM";
				
				SortDescending = false;
				sorted = true;
			}
			else if (SortColumn == "NAZWA")
			{
				if (SortDescending)
					SortColumn = "K.NAZWA DESC";
				else
					SortColumn = "K.NAZWA";

				SortDescending = false;
				sorted = true;
			}

			base.OpenGrid();

			// Restores the grid-level name and direction so the UI keeps showing the column name
			// rather than the SQL expression.
			if (sorted)
			{
				SortColumn = column;
				SortDescending = descending;
			}
		}

	}
}
