/*
 * Shows a query result as a grid. The constructor declares fixed columns, runs a fixed query
 * through PrepareData and sets IsInsert, IsDelete, IsUpdate and IsPaste to false. PrepareData adds
 * one text column per result column and serialises the result to XML for Stream.
 */
using System;

namespace Galnevex.Library
{
  public class GridSQLQuery : Grid
  {
    public GridSQLQuery()
    {
      TableName = "Row";

      this.Editor = typeof(EditorUser); // typ obiektu do edycji rekordu

      Title = "Wynik zapytania";
      ImageFileName = "sql.png";

      AddColumn("Nazwa kolumny", "ColumnName", GridColumnType.Text);
      AddColumn("Wartość", "Value", GridColumnType.Text);
      AddColumn("Typ", "DataType", GridColumnType.Text);
      AddColumn("Rozmiar", "MaxLength", GridColumnType.Integer);
      AddColumn("Tylko do odczytu", "ReadOnly", GridColumnType.Boolean);

      PrepareData("SELECT * FROM NAGLOWEK");

      IsInsert = false;
      IsDelete = false;
      IsUpdate = false;
      IsPaste = false;
      IsPrint = true; // pokazuj ikonę drukowania
      IsViewSummary = true;
    }

    public void PrepareData(string query)
    {
      XMLBuilder xmlBuilder = new XMLBuilder();

      xmlBuilder.Open("Rows", "", "", "", "", "", "", "", "");

      // Columns are taken from the first row, so an empty result adds none and only the Rows
      // element is written.
      bool first = true;
      foreach (System.Data.DataRow dataRow in DataBase.Select(query).Rows)
      {
        if (first == true)
        {
          foreach (System.Data.DataColumn dataColumn in dataRow.Table.Columns)
            AddColumn(dataColumn.ColumnName, dataColumn.ColumnName, GridColumnType.Text);

          first = false;
        }

        // Each column value gets its own Row element, so two rows of three columns produce six Row
        // elements.
        foreach (System.Data.DataColumn dataColumn in dataRow.Table.Columns)
        {
          xmlBuilder.Open("Row", "", "", "", "", "", "", "", "");
          xmlBuilder.Add(dataColumn.ColumnName, dataRow[dataColumn.ColumnName], false, "", "", "", "", "", "", "", "");
          xmlBuilder.Close("Row");
        }
      }

      xmlBuilder.Close("Rows");

      Stream = xmlBuilder.ToStream();
    }
  }
}
