using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace Galnevex.Library
{
    /// <summary>
    /// Funkcje wspomagające manipulację danymi
    /// </summary>
    public class DataFunctions
    {
        // Wykonanie zapytania wraz z funkcją do bazy danych
        public static object Function(string name, string field, string from, string where = "")
        {
            // Only the first column of the first returned row is read. If no row comes back, the
            // result is null.
            var dataRow = DataBase.TopSelect(Function(name, field), from, where, "", "");
            if (dataRow != null)
            {
                return dataRow[0];
            }
            return null;
        }

        // Funkcja minimum
        public static object Min(string field, string from, string where = "")
        {
            return Function("MIN", field, from, where);
        }

        // Funkcja maksimum
        public static object Max(string field, string from, string where = "")
        {
            return Function("MAX", field, from, where);
        }

        // Funkcja suma
        public static object Sum(string field, string from, string where = "")
        {
            return Function("SUM", field, from, where);
        }

        // Funkcja liczebności
        public static long Count(string from, string where = "")
        {
            // Count relies on Utils.ToLong to convert the driver-specific numeric type returned by
            // COUNT(*).
            return Utils.ToLong(Function("COUNT", "*", from, where));
        }

        // Operator AND dwóch operandów warunkowych
        public static string And(string operand1, string operand2)
        {
            // Empty or null operands are dropped, so conditions can be chained without checks. Two
            // empty operands give "".
            if (!string.IsNullOrEmpty(operand1) && !string.IsNullOrEmpty(operand2))
            {
                return "((" + operand1 + ") AND (" + operand2 + "))";
            }
            else if (!string.IsNullOrEmpty(operand1) && string.IsNullOrEmpty(operand2))
            {
                return operand1;
            }
            else if (string.IsNullOrEmpty(operand1) && !string.IsNullOrEmpty(operand2))
            {
                return operand2;
            }
            return "";
        }

        // Operator AND trzech operandów warunkowych
        public static string And(string operand1, string operand2, string operand3)
        {
            // Because the calls nest, the result with three operands is "((((a) AND (b))) AND
            // (c))".
            return And(And(operand1, operand2), operand3);
        }

        // Operator OR dwóch operandów warunkowych
        public static string Or(string operand1, string operand2)
        {
            if (!string.IsNullOrEmpty(operand1) && !string.IsNullOrEmpty(operand2))
            {
                return "((" + operand1 + ") OR (" + operand2 + "))";
            }
            else if (!string.IsNullOrEmpty(operand1) && string.IsNullOrEmpty(operand2))
            {
                return operand1;
            }
            else if (string.IsNullOrEmpty(operand1) && !string.IsNullOrEmpty(operand2))
            {
                return operand2;
            }
            return "";
        }

        // Operator IN. Wymagany jest string - lista wartości, która jest poprzedzana identyfikatorem koszyka.
        public static string In(string variable, string list)
        {
            // A list already wrapped in parentheses, such as a subquery, is used as it is.
            // Anything else gets wrapped; null or "" gives "IN (NULL)", which matches no row.
            if (list != null && list.Length >= 2 && list[0] == '(' && list[list.Length - 1] == ')')
            {
                return variable + " IN " + list;
            }
            return variable + " IN (" + (string.IsNullOrEmpty(list) ? "NULL" : list) + ")";
        }

        // Operator IN z wykorzystaniem listy identyfikatorów rekordów
        public static string In(string variable, DataRowCollection ids)
        {
            return In(variable, GetIdentities(ids));
        }

        // Operator IN z wykorzystaniem listy identyfikatorów rekordów
        public static string In(string variable, Collection<DataRow> ids)
        {
            return In(variable, GetIdentities(ids));
        }

        // Operator IN z wykorzystaniem listy identyfikatorów rekordów
        public static string In(string variable, Collection<long> ids)
        {
            return In(variable, GetIdentities(ids));
        }

        // Operator NOT IN. Wymagany jest string - lista wartości, która jest poprzedzana identyfikatorem koszyka.
        public static string NotIn(string variable, string list)
        {
            if (list != null && list.Length >= 2 && list[0] == '(' && list[list.Length - 1] == ')')
            {
                return variable + " NOT IN " + list;
            }
            return variable + " NOT IN (" + list + ")";
        }

        // Dodawanie nawiasów dla zapytań
        public static string Bracket(string command)
        {
            // Bracket throws on a null command, while an empty command yields "" instead of "()".
            if (command.Length > 0)
            {
                return "(" + command + ")";
            }
            return "";
        }

        // Aliasy tabel
        public static string Alias(string tableName)
        {
            // Outside WinForms the alias is readable and stable, for example "T" + "DOC_ITEM"
            // gives "TDOCITEM". On WinForms it comes from the string hash of .NET Framework, which
            // queries of the program also write out, e.g. T730393937 for NAGLOWEK.
            if(!Utils.IsWinForms)
            {
                return "T" + tableName.Replace("_", "");
            }
            return "T" + Math.Abs(HashCode(tableName));
        }

        // The string hash of .NET Framework, the same under every runtime (Mono's differs)
        private static int HashCode(string text)
        {
            int hash1 = (5381 << 16) + 5381;
            int hash2 = hash1;
            for (int index = 0; index < text.Length; index += 4)
            {
                hash1 = ((hash1 << 5) + hash1 + (hash1 >> 27)) ^ (text[index] | (index + 1 < text.Length ? text[index + 1] << 16 : 0));
                if (index + 2 < text.Length)
                {
                    hash2 = ((hash2 << 5) + hash2 + (hash2 >> 27)) ^ (text[index + 2] | (index + 3 < text.Length ? text[index + 3] << 16 : 0));
                }
            }
            return hash1 + hash2 * 1566083941;
        }

        // Alias tabeli do użycia w zapytaniu FROM
        public static string TableAlias(string tableName)
        {
            return tableName + " " + Alias(tableName);
        }

        // Pełna kolumna z aliasem tabeli do użycia w zapytaniu
        public static string ColumnAlias(string tableName, string columnName)
        {
            return Alias(tableName) + "." + columnName;
        }

        // Alias dla pola sortowania, aktywuje się w przypadku zastosowania zapytań złączonych
        public static string OrderByAlias(string query, string orderBy)
        {
            // When the sort field is a column alias, "expr AS x" in a query that is not a UNION,
            // the expression before AS is returned. For example, "SELECT a+b AS x, c" with "x"
            // gives "a+b".
            if (query.IndexOf(" AS " + orderBy + ",") > 0 || query.IndexOf(" AS " + orderBy + " ") > 0)
            {
                if (query.IndexOf("UNION") < 0)
                {
                    var index1 = query.IndexOf(" AS " + orderBy + ",");
                    if (index1 < 0)
                    {
                        index1 = query.IndexOf(" AS " + orderBy + " ");
                    }
                    // The search goes back from AS to the previous comma, or to the previous space
                    // if there is none. The expression therefore must not contain a comma, or it
                    // gets cut.
                    var index2 = query.LastIndexOf(",", index1);
                    if (index2 < 0)
                    {
                        index2 = query.LastIndexOf(" ", index1 - 1);
                    }
                    index2++;
                    return query.Substring(index2, index1 - index2);
                }
            }
            return orderBy;
        }

        // Pobranie nazwy tabeli ze złożonego zapytania
        public static string TableName(string query)
        {
            if (string.IsNullOrEmpty(query))
            {
                return "";
            }

            // Usunięcie podwójnych znaków branku
            query = query.Replace("\r\n", " ");
            query = query.Replace("\n", " ");

            // The last FROM is used, so the table comes from the outermost or final FROM clause.
            // Opening parentheses after it are skipped.
            var index1 = query.LastIndexOf("FROM ");
            if (index1 < 0)
            {
                index1 = 0;
            }
            else
            {
                index1 += 5;
            }
            // A query with no FROM starts at index 0. An input made only of "(" characters would
            // run past the end of the string.
            while (query[index1] == '(')
            {
                index1++;
            }
            var index2 = query.IndexOf(" ", index1);
            if (index2 < 0)
            {
                index2 = query.Length;
            }
            return query.Substring(index1, index2 - index1);
        }

        // Generowanie listy wszystkich wartości dla wskazanego pola
        public static string[] StringList(string field, string tableName, string where = "", string orderBy = "", string groupBy = "")
        {
            var dataTable = DataBase.Select(field, tableName, where, orderBy, groupBy, 0, 0);
            var list = new string[dataTable.Rows.Count];
            for (var index = 0; index < dataTable.Rows.Count; index++)
            {
                list[index] = dataTable.Rows[index][0].ToString();
            }
            return list;
        }

        // Dodawanie apostrofów dla zapisu do bazy danych
        public static string Apostrophes(string argument)
        {
            return "'" + argument + "'";
        }

        // Funkcja zbiorcza
        public static string Function(string name, string arg)
        {
            return name + "(" + arg + ")";
        }

        // Unikalny identyfikator dla tabeli
        public static string Identity(string table)
        {
            return "ID_" + table;
        }

        // Unikalny identyfikator dla rodzica tabeli
        public static string ParentIdentity(string table)
        {
            return "ID_" + table + "_ID";
        }

        // Wyszukiwanie w bazie - IN
        public static string WhereIn(string field, string values)
        {
            return field + " IN (" + values + ")";
        }

        // Wyszukiwanie w bazie - porównanie identycznych wartości
        public static string WhereEquals(string field, string value)
        {
            // Single quotes are doubled so the value stays inside the SQL string literal.
            return field + " = '" + value.Replace("'", "''") + "'";
        }

        // Wyszukiwanie w bazie - porównanie identycznych wartości numerycznych
        public static string WhereEquals(string field, float value)
        {
            // The value is formatted with the invariant culture, so the decimal separator is
            // always a dot.
            return field + " = " + value.ToString(CultureInfo.InvariantCulture);
        }

        // Wyszukiwanie w bazie - porównanie identycznych wartości numerycznych
        public static string WhereEquals(string field, long value)
        {
            return field + " = " + value.ToString();
        }

        // Wyszukiwanie w bazie - porównanie identycznych wartości logicznych
        public static string WhereEquals(string field, bool value)
        {
            if (value)
            {
                return field + " = TRUE";
            }
            else
            {
                // The false case uses "<> TRUE". Note that in SQL, NULL values match neither
                // branch.
                return field + " <> TRUE";
            }
        }

        // Wyszukiwanie w bazie - porównanie nierównych wartości
        public static string WhereNotEquals(string field, long value)
        {
            return field + " <> " + value.ToString();
        }

        // Wyszukiwanie w bazie - porównanie nierównych wartości
        public static string WhereNotEquals(string field, string value)
        {
            // Inequality is expressed as NOT LIKE. Wildcards such as % and _ in the value are
            // therefore still active.
            return "NOT ("+ field + " LIKE '" + value.Replace("'", "''") + "')";
        }

        // Wyszukiwanie w bazie - porównanie pola z wzorcem Like
        public static string Like(string field, string pattern)
        {
            // The pattern is wrapped in % signs, so this is a substring match. Quotes are escaped,
            // but wildcards in the pattern are not.
            return field + " LIKE '%" + pattern.Replace("'", "''") + "%'";
        }

        // Wyszukiwanie w bazie - identyfikator równy
        public static string WhereIdentity(string table, long id)
        {
            return Identity(table) + " = " + id.ToString();
        }

        // Wyszukiwanie w bazie - identyfikator nierówny
        public static string WhereNotIdentity(string table, long id)
        {
            return Identity(table) + " <> " + id.ToString();
        }

        // Nazwa pola bez aliasu
        public static string FieldName(string field)
        {
            var index = field.IndexOf(" AS ");
            if (index > 0)
            {
                // Only the text after " AS " is returned. For example, "a+b AS x" gives "x".
                return field.Substring(index + 4, field.Length - index - 4);
            }
            return field;
        }

        // Uniwersalne odnajdywanie rekordu o wskazanych wymaganiach
        public static DataRow Search(DataTable dataTable, string where)
        {

            var data = dataTable.Select(where);
            if (data.Length > 0)
            {
                return data[0];
            }
            return null;
        }

        // Uniwersalne odnajdywanie rekordu o wskazanych wymaganiach
        public static DataRow Search(DataTable dataTable, string fieldName, object value)
        {
            DataRow[] data;
            if (value is string)
            {
                // An empty string also matches NULL, so blank and missing values count as the
                // same.
                if (value.ToString().Length == 0)
                {
                    data = dataTable.Select(fieldName + " = '' OR " + fieldName + " IS NULL");
                }
                else
                {
                    data = dataTable.Select(fieldName + " = " + Apostrophes(value.ToString().Replace("'", "''")));
                }
            }
            else
            {
                if (value == null)
                {
                    data = dataTable.Select(fieldName + " IS NULL");
                }
                else
                {
                    // Non-string values are formatted with the invariant culture; dates are
                    // written as #...# literals.
                    data = dataTable.Select(fieldName + " = " + (value is DateTime ? "#" + ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.fffffff", CultureInfo.InvariantCulture) + "#" : Convert.ToString(value, CultureInfo.InvariantCulture)));
                }
            }
            if (data.Length > 0)
            {
                return data[0];
            }
            return null;
        }

        // Wstawianie nowego rekordu lub aktualizowanie istniejącego
        public static DataRow InsertUpdateIfExists(DataTable dataTable, string where, SetDataRowDelegate setDataRow = null)
        {
            var dataRow = Search(dataTable, where);
            if (dataRow != null)
            {
                // The found row is left in edit mode. The caller has to end or cancel the edit.
                dataRow.BeginEdit();
                if (setDataRow != null)
                {
                    setDataRow(dataRow);
                }
                return dataRow;
            }
            return DataBase.Insert(dataTable.TableName, setDataRow);
        }

        // Wstawianie nowego rekordu lub aktualizowanie istniejącego
        public static DataRow InsertUpdateIfExists(DataTable dataTable, string fieldName, object value)
        {
            var dataRow = Search(dataTable, fieldName, value);
            if (dataRow != null)
            {
                dataRow.BeginEdit();
                return dataRow;
            }
            return DataBase.Insert(dataTable.TableName, null);
        }

        // Polecenie do aktualizacji bazy danych lub aktualizowania istniejącego rekordu
        public static DataRow InsertUpdateIfExists(string tableName, string fieldName, long id)
        {
            var dataRow = DataBase.TopSelect("*", tableName, WhereEquals(fieldName, id), "", "");
            if (dataRow != null)
            {
                dataRow.BeginEdit();
            }
            else
            {
                dataRow = DataBase.Insert(tableName, null);
            }
            return dataRow;
        }

        // Polecenie do aktualizacji bazy danych lub aktualizowania istniejącego rekordu
        public static DataRow InsertUpdateIfExists(string tableName, string where, SetDataRowDelegate setDataRow = null)
        {
            var dataRow = DataBase.TopSelect("*", tableName, where, "", "");
            if (dataRow != null)
            {
                dataRow.BeginEdit();
                if (setDataRow != null)
                {
                    setDataRow(dataRow);
                }
            }
            else
            {
                // TableName takes the table from a query, so tableName may be a full query. The
                // plain name is used for the insert.
                dataRow = DataBase.Insert(TableName(tableName), setDataRow);
            }
            return dataRow;
        }

        // Wstawianie nowego rekordu - nie wstawi nowego wiersza, jeżeli takowy już istnieje
        public static DataRow InsertIfExists(DataTable dataTable, string where, SetDataRowDelegate setDataRow = null)
        {
            var dataRow = Search(dataTable, where);
            if (dataRow == null)
            {
                return DataBase.Insert(dataTable.TableName, setDataRow);
            }
            // Null means the row already existed and nothing was inserted. Callers must check for
            // null before using the result.
            return null;
        }

        // Wstawianie nowego rekordu
        public static DataRow InsertIfExists(DataTable dataTable, string fieldName, object value)
        {
            var dataRow = Search(dataTable, fieldName, value);
            if (dataRow == null)
            {
                return DataBase.Insert(dataTable.TableName, null);
            }
            return null;
        }

        // Polecenie do aktualizacji bazy danych
        public static DataRow InsertIfExists(string tableName, string fieldName, long id)
        {
            var dataRow = DataBase.TopSelect("*", tableName, WhereEquals(fieldName, id), "", "");
            if (dataRow == null)
            {
                return DataBase.Insert(tableName, null);
            }
            return null;
        }

        // Polecenie do aktualizacji bazy danych
        public static DataRow InsertIfExists(string tableName, string where, SetDataRowDelegate setDataRow = null)
        {
            var dataRow = DataBase.TopSelect("*", tableName, where, "", "");
            if (dataRow == null)
            {
                return DataBase.Insert(TableName(tableName), setDataRow);
            }
            return null;
        }

        // Sumowanie wskazanego wiersza formularza
        public static decimal Sum(DataRow dataRow, string fields)
        {
            var sum = new decimal();
            var list = fields.Split(',');
            for (var i = 0; i < list.Length; i++)
            {
                // Fields are separated by commas, and spaces around each name are ignored. A
                // missing column throws.
                sum += Utils.ToDecimal(dataRow[list[i].Trim()]);
            }
            return sum;
        }

        // Sumowanie wskazanego wiersza formularza
        public static decimal Sum(Editor editor, string fields)
        {
            var sum = new decimal();
            var list = fields.Split(',');
            for (var i = 0; i < list.Length; i++)
            {
                sum += editor[list[i].Trim()].AsDecimal;
            }
            return sum;
        }

        // Sumowanie dla wskazanego filtra
        public static IDictionary<string, decimal> Sums(DataTable dataTable, string fields, string where = "")
        {
            IDictionary<string, decimal> sums = new Dictionary<string, decimal>();

            var list = fields.Split(',');
            for (var i = 0; i < list.Length; i++)
            {
                list[i] = list[i].Trim();
            }

            foreach (var item in list)
            {
                // A field name listed twice throws here, because Add rejects duplicate keys.
                sums.Add(item, decimal.Zero);
            }

            foreach (DataRow dataRow in dataTable.Select(where))
            {
                foreach (var item in list)
                {
                    sums[item] = sums[item] + Utils.ToDecimal(dataRow[item]);
                }
            }
            return sums;
        }

        // Zaokrąglenie sumy do liczby całkowitej
        public static IDictionary<string, int> Round(IDictionary<string, decimal> sum)
        {
            IDictionary<string, int> sums = new Dictionary<string, int> { };

            foreach (var item in sum.Keys)
            {
                // The value is rounded to 2 decimals first and then converted to int by
                // Utils.ToInt.
                sums.Add(item, Utils.ToInt(Math.Round(sum[item], 2)));
            }
            return sums;
        }

        // Konwertowanie tabeli do kolekcji
        public static Collection<DataRow> ToCollection(DataTable dataTable)
        {
            Collection<DataRow> collection = new Collection<DataRow>() {};

            foreach (DataRow dataRow in dataTable.Rows)
            {
                collection.Add(dataRow);
            }
            return collection;
        }

        // Wyciąganie listy identyfikatorów z listy wierszy
        public static string GetIdentities(DataRowCollection dataRows)
        {
            var list = "";
            foreach (DataRow dataRow in dataRows)
            {
                if (list.Length > 0)
                {
                    list += ", ";
                }
                // The first column is taken as the identifier. An empty collection gives "".
                list += dataRow[0];
            }
            return list;
        }
        
        // Wyciąganie listy identyfikatorów z listy wierszy
        public static string GetIdentities(Collection<DataRow> dataRows)
        {
            var list = "";
            foreach (DataRow dataRow in dataRows)
            {
                if (list.Length > 0)
                {
                    list += ", ";
                }
                list += dataRow[0];
            }
            return list;
        }

        // Wyciąganie listy identyfikatorów z listy wierszy
        public static string GetIdentities(Collection<long> ids)
        {
            var list = "";
            foreach (long id in ids)
            {
                if (list.Length > 0)
                {
                    list += ", ";
                }
                list += id.ToString();
            }
            return list;
        }

        // Bezpieczne uzyskiwanie wartości z DataRow
        public static string GetValue(DataRow dataRow, string column)
        {
            if (dataRow != null && dataRow.Table != null && dataRow.Table.Columns.Contains(column))
            {
                return dataRow[column].ToString();
            }
            return "";
        }

        // Zamiana znaków na znaki zarezerwowane
        public static DataRow ReplaceSpecialCharacters(DataRow dataRow)
        {
            foreach (DataColumn dataColumn in dataRow.Table.Columns)
            {
                if (dataRow.IsNull(dataColumn) && dataColumn.DataType != typeof(string))
                {
                    continue;
                }
                var value = dataRow[dataColumn.ColumnName].ToString();
                // Quotes are doubled in every column except empty non-text ones, and each value is
                // written back as a string. Running this twice doubles them again.
                value = value.Replace("'", "''");
                dataRow[dataColumn.ColumnName] = value;
            }
            return dataRow;
        }
    }
}
