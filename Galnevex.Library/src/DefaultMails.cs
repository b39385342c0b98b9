/*
 * Fills email body templates stored in the EMAIL table with values from a data row. Each
 * %ColumnName% in the CONTENT text is replaced by that column's value, formatted by the column's
 * type. The second GetContent looks the row up by table and identity and passes it to the first.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;

namespace Galnevex.Library
{
  public class DefaultMails : Collection<DataFieldListItem>
  {
    public const int Others = 10000;

    public DefaultMails()
    {
      Add(new DataFieldListItem(Others, "Pozostałe wydruki"));
    }

    /// <summary>
    /// Returns "" when no EMAIL row matches idEmail. For example, "Total %AMOUNT%" with a decimal
    /// AMOUNT of 12.5 gets ToCurrencyString(2) of 12.5 in place of the placeholder.
    /// </summary>
    public static string GetContent(long idEmail, DataRow dataRow)
    {
      DataRow emailData = DataBase.TopSelect("CONTENT", "EMAIL", "ID_EMAIL = " + idEmail.ToString(), "", "");

      if (emailData != null)
      {
        string content = emailData["CONTENT"].ToString();
        foreach (DataColumn column in dataRow.Table.Columns)
        {
          if (column.DataType == typeof(DateTime))
          {
            // The date form replaces a DateTime column's placeholder first, so the plain-text
            // replacement that follows finds none of it left.
            content = content.Replace("%" + column.ColumnName + "%", dataRow[column.ColumnName].ToDateString());
          }
          if (column.DataType == typeof(decimal))
          {
            content = content.Replace("%" + column.ColumnName + "%", dataRow[column.ColumnName].ToCurrencyString(2));
          }
          else
          {
            content = content.Replace("%" + column.ColumnName + "%", dataRow[column.ColumnName].ToString());
          }
        }
        return content;
      }

      return "";
    }


    /// <summary>
    /// Loads the whole row whose identity is id in tableName and uses its columns as the
    /// placeholder source.
    /// </summary>
    public static string GetContent(long idEmail, string tableName, long id)
    {
      return GetContent(idEmail, DataBase.TopSelect("*", tableName, DataFunctions.WhereIdentity(tableName, id), "", ""));
    }
  }
}
