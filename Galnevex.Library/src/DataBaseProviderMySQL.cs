using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Text.RegularExpressions;
using MySql.Data.MySqlClient;

namespace Galnevex.Library
{
	/// <summary>
	/// Returns whether restoring from the named file succeeded.
	/// </summary>
	public delegate bool RestoreDelegate(string fileName);
	
	/// <summary>
	/// Callback that hands back a file name through its out parameter.
	/// </summary>
	public delegate void ReplaceMethodDelegate(out string fileName);

	/// <summary>
	/// Driver of a MySQL or MariaDB server; the database name given to Open is the connection
	/// string that DataBaseManager.SingleDataBaseName builds from connection.xml. The program's SQL
	/// is written in Access's dialect, so each statement is carried over to MySQL before it runs.
	/// New rows get their id from DataBase.GetId when they are inserted.
	/// </summary>
	public class DataBaseProviderMySQL : DataBaseDriver
	{
		protected DbConnection connection;
		private DbTransaction transaction;
		private int transactionLevel;

		public override void Open(string dataBaseName)
		{
			base.Open(dataBaseName);
			connection = CreateConnection(dataBaseName);
			connection.Open();
			if (GetDataBaseEngine() == DataBaseEngine.MySQL)
			{
				// Access joins text with &, which becomes || here; the server stays lenient about
				// values as Access is.
				Execute("SET SESSION sql_mode = 'PIPES_AS_CONCAT,NO_ENGINE_SUBSTITUTION'");
			}
		}

		protected virtual DbConnection CreateConnection(string dataBaseName)
		{
			return new MySqlConnection(dataBaseName + ";CharSet=utf8mb4;Convert Zero Datetime=True;Allow User Variables=True");
		}

		protected virtual DbDataAdapter CreateAdapter(DbCommand command)
		{
			return new MySqlDataAdapter((MySqlCommand)command);
		}

		/// <summary>Parameter marker of the n-th value in a statement.</summary>
		protected virtual string ParameterName(int index)
		{
			return "@p" + index;
		}

		public override void Close()
		{
			if (connection != null)
			{
				connection.Close();
				connection = null;
			}
			transaction = null;
			transactionLevel = 0;
			base.Close();
		}

		public override bool IsActive()
		{
			return connection != null && connection.State == ConnectionState.Open;
		}

		public override DataBaseEngine GetDataBaseEngine()
		{
			return DataBaseEngine.MySQL;
		}

		protected virtual IEnumerable<string> TableNames()
		{
			var names = new List<string>();
			foreach (DataRow row in Select("SHOW TABLES").Rows)
			{
				names.Add(row[0].ToString());
			}
			return names;
		}

		/// <summary>
		/// Loads the schema of every table into the DataSet, so that new rows take the table's
		/// columns and Clipboard.Clone finds its relations.
		/// </summary>
		public override void CreateDataSet()
		{
			ClearDataSet();
			foreach (string name in TableNames())
			{
				using (DbCommand command = CreateCommand("SELECT * FROM " + name + " WHERE 1 = 0"))
				using (DbDataAdapter adapter = CreateAdapter(command))
				{
					adapter.FillSchema(dataSet.Tables.Add(name), SchemaType.Source);
				}
			}
		}

		/// <summary>
		/// Transactions nest: an inner level is a savepoint, so its rollback undoes only its own
		/// work.
		/// </summary>
		public override void BeginTransaction()
		{
			if (transactionLevel == 0)
			{
				transaction = connection.BeginTransaction();
			}
			else
			{
				Execute("SAVEPOINT LEVEL" + transactionLevel);
			}
			transactionLevel++;
		}

		public override void Commit()
		{
			if (transactionLevel == 0)
			{
				return;
			}
			transactionLevel--;
			if (transactionLevel == 0)
			{
				transaction.Commit();
				transaction = null;
			}
			else
			{
				Execute("RELEASE SAVEPOINT LEVEL" + transactionLevel);
			}
		}

		public override void Rollback()
		{
			if (transactionLevel == 0)
			{
				return;
			}
			transactionLevel--;
			if (transactionLevel == 0)
			{
				transaction.Rollback();
				transaction = null;
			}
			else
			{
				Execute("ROLLBACK TO SAVEPOINT LEVEL" + transactionLevel);
			}
		}

		public override bool IsTransaction()
		{
			return transactionLevel > 0;
		}

		protected DbCommand CreateCommand(string sql)
		{
			DbCommand command = connection.CreateCommand();
			command.CommandText = sql;
			command.Transaction = transaction;
			return command;
		}

		private void Execute(string sql)
		{
			lock (connection)
			using (DbCommand command = CreateCommand(sql))
			{
				command.ExecuteNonQuery();
			}
		}

		/// <summary>The statement in this engine's dialect.</summary>
		protected virtual string ToDialect(string sql)
		{
			return Translate(sql);
		}

		public override void Command(string sql)
		{
			Execute(ToDialect(sql));
		}

		public override DataTable Select(string query)
		{
			DataTable dataTable = new DataTable(DataFunctions.TableName(query));
			// Work started with Controller.Thread shares the one connection with the windows.
			lock (connection)
			using (DbCommand command = CreateCommand(ToDialect(query)))
			using (DbDataReader reader = command.ExecuteReader())
			{
				dataTable.Load(reader);
			}
			// Access hands money over without the trailing zeros of the column's scale (540, not
			// 540.0000), and the program shows some numbers as they come.
			foreach (DataColumn dataColumn in dataTable.Columns)
			{
				if (dataColumn.DataType == typeof(decimal))
				{
					foreach (DataRow dataRow in dataTable.Rows)
					{
						if (!dataRow.IsNull(dataColumn))
						{
							dataRow[dataColumn] = (decimal)dataRow[dataColumn] / 1.0000000000000000000000000000m;
						}
					}
				}
			}
			dataTable.AcceptChanges();
			return AllowNulls(dataTable);
		}

		public override DataTable Select(string fields, string from, string where = "", string orderBy = "", string groupBy = "", int limit = 0, int offset = 0)
		{
			StringBuilder query = new StringBuilder("SELECT " + Top(limit) + fields + " FROM " + from);
			if (!string.IsNullOrEmpty(where))
			{
				query.Append(" WHERE " + where);
			}
			if (!string.IsNullOrEmpty(groupBy))
			{
				query.Append(" GROUP BY " + groupBy);
			}
			if (!string.IsNullOrEmpty(orderBy))
			{
				query.Append(" ORDER BY " + orderBy);
			}
			query.Append(Limit(limit, offset));
			DataTable dataTable = Select(query.ToString());
			dataTable.TableName = DataFunctions.TableName("FROM " + from);
			return dataTable;
		}

		protected virtual string Top(int limit)
		{
			return "";
		}

		protected virtual string Limit(int limit, int offset)
		{
			if (limit > 0)
			{
				return " LIMIT " + limit + (offset > 0 ? " OFFSET " + offset : "");
			}
			return "";
		}

		public override DataRow TopSelect(string fields, string from, string where = "", string orderBy = "", string groupBy = "")
		{
			DataTable dataTable = Select(fields, from, where, orderBy, groupBy, 1);
			if (dataTable.Rows.Count > 0)
			{
				return dataTable.Rows[0];
			}
			return null;
		}

		public override object SimpleSelect(string field, string from, string where = "", string orderBy = "", string groupBy = "")
		{
			DataRow dataRow = TopSelect(field, from, where, orderBy, groupBy);
			if (dataRow != null)
			{
				return dataRow[0];
			}
			return null;
		}

		public override void Delete(string tableName, string where = "")
		{
			Command("DELETE FROM " + tableName + (string.IsNullOrEmpty(where) ? "" : " WHERE " + where));
		}

		/// <summary>
		/// The new row gets its id in the first column, is filled by setDataRow and is written at
		/// once, so its children can point at it; Post writes later changes.
		/// </summary>
		public override DataRow Insert(DataTable dataTable, SetDataRowDelegate setDataRow = null)
		{
			DataRow dataRow = dataTable.NewRow();
			dataTable.Columns[0].ReadOnly = false;
			dataRow[0] = DataBase.GetId();
			if (setDataRow != null)
			{
				setDataRow(dataRow);
			}
			// An editor copies all its fields into the row, the empty identity field too.
			if (dataRow.IsNull(0) || Convert.ToInt64(dataRow[0]) <= 0)
			{
				dataRow[0] = DataBase.GetId();
			}
			dataTable.Rows.Add(dataRow);
			Post(dataRow);
			return dataRow;
		}

		public override DataRow Insert(string table, SetDataRowDelegate setDataRow = null)
		{
			DataTable dataTable = AllowNulls(dataSet.Tables[table].Clone());
			dataTable.TableName = table;
			return Insert(dataTable, setDataRow);
		}

		/// <summary>
		/// Rows handed out take an empty value in any column, as an editor first copies all its
		/// fields into the row and sets the identity last.
		/// </summary>
		private static DataTable AllowNulls(DataTable dataTable)
		{
			dataTable.PrimaryKey = null;
			foreach (DataColumn dataColumn in dataTable.Columns)
			{
				dataColumn.AllowDBNull = true;
			}
			return dataTable;
		}

		public override DataRow Update(string table, long id)
		{
			DataTable dataTable = Select("*", table, DataFunctions.WhereIdentity(table, id));
			dataTable.TableName = table;
			if (dataTable.Rows.Count > 0)
			{
				return dataTable.Rows[0];
			}
			return null;
		}

		/// <summary>
		/// A row added to its table and not yet written is inserted, with a new id when it has none
		/// of its own (Settings gives its new rows temporary negative keys); any other row is
		/// updated by its id.
		/// </summary>
		public override void Post(DataRow dataRow)
		{
			DataTable dataTable = dataRow.Table;
			string table = dataTable.TableName;
			DataColumn identity = dataTable.Columns.Contains(DataFunctions.Identity(table)) ? dataTable.Columns[DataFunctions.Identity(table)] : dataTable.Columns[0];
			bool insert = dataRow.RowState == DataRowState.Added || dataRow.RowState == DataRowState.Detached;
			if (insert && (dataRow.IsNull(identity) || Convert.ToInt64(dataRow[identity]) <= 0))
			{
				identity.ReadOnly = false;
				dataRow[identity] = DataBase.GetId();
			}

			var columns = new List<DataColumn>();
			foreach (DataColumn dataColumn in dataTable.Columns)
			{
				if (dataSet.Tables.Contains(table) && !dataSet.Tables[table].Columns.Contains(dataColumn.ColumnName))
				{
					continue;
				}
				if (insert || dataColumn != identity)
				{
					columns.Add(dataColumn);
				}
			}

			using (DbCommand command = CreateCommand(""))
			{
				var names = new StringBuilder();
				var values = new StringBuilder();
				for (int index = 0; index < columns.Count; index++)
				{
					string separator = index > 0 ? ", " : "";
					DbParameter parameter = command.CreateParameter();
					parameter.ParameterName = ParameterName(index);
					// A Yes/No column holds no empty value in Access: an empty one is written as false.
					parameter.Value = columns[index].DataType == typeof(bool) && dataRow.IsNull(columns[index]) ? false : dataRow[columns[index]];
					command.Parameters.Add(parameter);
					if (insert)
					{
						names.Append(separator + columns[index].ColumnName);
						values.Append(separator + ParameterName(index));
					}
					else
					{
						names.Append(separator + columns[index].ColumnName + " = " + ParameterName(index));
					}
				}
				if (insert)
				{
					command.CommandText = "INSERT INTO " + table + " (" + names + ") VALUES (" + values + ")";
				}
				else
				{
					DbParameter parameter = command.CreateParameter();
					parameter.ParameterName = ParameterName(columns.Count);
					parameter.Value = dataRow[identity];
					command.Parameters.Add(parameter);
					command.CommandText = "UPDATE " + table + " SET " + names + " WHERE " + identity.ColumnName + " = " + ParameterName(columns.Count);
				}
				if (columns.Count > 0)
				{
					lock (connection)
					{
						command.ExecuteNonQuery();
					}
				}
			}
			if (dataRow.RowState != DataRowState.Detached)
			{
				dataRow.AcceptChanges();
			}
		}

		/// <summary>
		/// Carries a statement in Access's dialect over to MySQL: DATEVALUE, IIF, DATEDIFF,
		/// DATEADD, DATESERIAL, CCUR, CDATE, INT, FIX, CINT, CBOOL, SWITCH, FIRST, DATE(), NOW, TOP n and
		/// the &amp; operator. Text in quotes is left alone, and so is SQL written for MySQL.
		/// </summary>
		public static string Translate(string sql)
		{
			if (string.IsNullOrEmpty(sql))
			{
				return sql;
			}
			var result = new StringBuilder();
			int index = 0;
			while (index < sql.Length)
			{
				char c = sql[index];
				if (c == '\'' || c == '"' || c == '`')
				{
					int end = EndOfQuoted(sql, index);
					result.Append(sql, index, end - index);
					index = end;
					continue;
				}
				// Access also joins text with + where one side is a text in quotes.
				if ((c == '&' && !(index + 1 < sql.Length && sql[index + 1] == '&')) ||
					(c == '+' && (result.ToString().TrimEnd().EndsWith("'") || sql.Substring(index + 1).TrimStart().StartsWith("'"))))
				{
					result.Append("||");
					index++;
					continue;
				}
				if (c == '[')
				{
					int end = sql.IndexOf(']', index);
					if (end > index)
					{
						result.Append('`').Append(sql, index + 1, end - index - 1).Append('`');
						index = end + 1;
						continue;
					}
				}
				if (char.IsLetter(c) || c == '_')
				{
					int end = index;
					while (end < sql.Length && (char.IsLetterOrDigit(sql[end]) || sql[end] == '_' || sql[end] == '.'))
					{
						end++;
					}
					string word = sql.Substring(index, end - index);
					int open = end;
					while (open < sql.Length && sql[open] == ' ')
					{
						open++;
					}
					bool isCall = open < sql.Length && sql[open] == '(';
					string replacement = isCall ? TranslateFunction(word.ToUpperInvariant(), sql, open, out end) : null;
					if (replacement != null)
					{
						result.Append(replacement);
					}
					else if (word.ToUpperInvariant() == "NOW" && !isCall)
					{
						result.Append("NOW()");
					}
					else if (word.ToUpperInvariant() == "SELECT" && Regex.IsMatch(sql.Substring(end), @"^\s+(DISTINCT\s+)?TOP\s+\d+\s", RegexOptions.IgnoreCase))
					{
						Match top = Regex.Match(sql.Substring(end), @"^(\s+(DISTINCT)?)\s*TOP\s+(\d+)", RegexOptions.IgnoreCase);
						int close = EndOfQuery(sql, end);
						result.Append(word).Append(top.Groups[1].Value)
							.Append(Translate(sql.Substring(end + top.Length, close - end - top.Length)))
							.Append(" LIMIT ").Append(top.Groups[3].Value);
						end = close;
					}
					else
					{
						result.Append(word);
					}
					index = end;
					continue;
				}
				result.Append(c);
				index++;
			}
			return result.ToString();
		}

		static readonly Dictionary<string, string> units = new Dictionary<string, string>
		{
			{ "yyyy", "YEAR" }, { "q", "QUARTER" }, { "m", "MONTH" }, { "y", "DAY" }, { "d", "DAY" },
			{ "w", "DAY" }, { "ww", "WEEK" }, { "h", "HOUR" }, { "n", "MINUTE" }, { "s", "SECOND" }
		};

		static string Unit(string argument)
		{
			string unit;
			return units.TryGetValue(argument.Trim().Trim('\'', '"').ToLowerInvariant(), out unit) ? unit : null;
		}

		/// <summary>
		/// Returns the MySQL form of an Access function call whose "(" is at open, or null when the
		/// name needs none; end is set past the call's ")".
		/// </summary>
		static string TranslateFunction(string name, string sql, int open, out int end)
		{
			end = open;
			switch (name)
			{
				case "DATEVALUE": case "IIF": case "DATEDIFF": case "DATEADD": case "DATESERIAL": case "CCUR":
				case "CDATE": case "INT": case "FIX": case "CINT": case "CBOOL": case "SWITCH": case "FIRST": case "DATE": case "FORMAT":
					break;
				default:
					return null;
			}
			List<string> a = Arguments(sql, open, out end);
			for (int i = 0; i < a.Count; i++)
			{
				a[i] = Translate(a[i]);
			}
			switch (name)
			{
				case "DATEVALUE":
					return "DATE(" + string.Join(",", a) + ")";
				case "IIF":
					return "IF(" + string.Join(",", a) + ")";
				case "DATE":
					if (a.Count == 1 && a[0].Trim().Length == 0)
					{
						return "CURDATE()";
					}
					return "DATE(" + string.Join(",", a) + ")";
				case "DATEDIFF":
					if (a.Count == 3 && Unit(a[0]) == "DAY")
					{
						return "DATEDIFF(" + a[2] + "," + a[1] + ")";
					}
					if (a.Count == 3 && Unit(a[0]) != null)
					{
						return "TIMESTAMPDIFF(" + Unit(a[0]) + ", " + a[1] + ", " + a[2] + ")";
					}
					return "DATEDIFF(" + string.Join(",", a) + ")";
				case "DATEADD":
					if (a.Count == 3 && Unit(a[0]) != null)
					{
						return "TIMESTAMPADD(" + Unit(a[0]) + ", " + a[1] + ", " + a[2] + ")";
					}
					return "DATE_ADD(" + string.Join(",", a) + ")";
				case "DATESERIAL":
					return "DATE_ADD(DATE_ADD(MAKEDATE(" + a[0] + ", 1), INTERVAL (" + a[1] + ") - 1 MONTH), INTERVAL (" + a[2] + ") - 1 DAY)";
				case "CCUR":
					return "CAST((" + a[0] + ") AS DECIMAL(19,4))";
				case "CDATE":
					return "CAST((" + a[0] + ") AS DATETIME)";
				case "INT":
					return "FLOOR(" + a[0] + ")";
				case "FIX":
					return "TRUNCATE(" + a[0] + ", 0)";
				case "CINT":
					return "ROUND(" + a[0] + ")";
				case "CBOOL":
					return "((" + a[0] + ") <> 0)";
				case "FIRST":
					return "MIN(" + a[0] + ")";
				case "FORMAT":
					return FormatDigits(a);
				case "SWITCH":
					var text = new StringBuilder("CASE");
					for (int i = 0; i + 1 < a.Count; i += 2)
					{
						text.Append(" WHEN " + a[i] + " THEN " + a[i + 1]);
					}
					return text.Append(" END").ToString();
			}
			return null;
		}

		/// <summary>
		/// Access's Format(number, '####-##') fills the pattern's digit places from the number's
		/// digits; a MySQL FORMAT(number, decimals) is left as it is.
		/// </summary>
		static string FormatDigits(List<string> a)
		{
			string pattern = a.Count == 2 ? a[1].Trim() : "";
			if (pattern.Length < 2 || pattern[0] != '\'')
			{
				return "FORMAT(" + string.Join(",", a) + ")";
			}
			pattern = pattern.Substring(1, pattern.Length - 2);
			int digits = pattern.Split('#', '0').Length - 1;
			string number = "LPAD(CAST(ROUND(" + a[0] + ") AS CHAR), " + digits + ", '0')";
			var parts = new List<string>();
			int position = 1;
			int index = 0;
			while (index < pattern.Length)
			{
				int start = index;
				bool digit = pattern[index] == '#' || pattern[index] == '0';
				while (index < pattern.Length && (pattern[index] == '#' || pattern[index] == '0') == digit)
				{
					index++;
				}
				if (digit)
				{
					parts.Add("SUBSTRING(" + number + ", " + position + ", " + (index - start) + ")");
					position += index - start;
				}
				else
				{
					parts.Add("'" + pattern.Substring(start, index - start) + "'");
				}
			}
			return "CONCAT(" + string.Join(", ", parts) + ")";
		}

		/// <summary>Splits the arguments of the call whose "(" is at open by its top-level commas.</summary>
		static List<string> Arguments(string sql, int open, out int end)
		{
			var list = new List<string>();
			int depth = 0;
			int start = open + 1;
			int index = open;
			while (index < sql.Length)
			{
				char c = sql[index];
				if (c == '\'' || c == '"' || c == '`')
				{
					index = EndOfQuoted(sql, index);
					continue;
				}
				if (c == '(')
				{
					depth++;
				}
				else if (c == ')')
				{
					depth--;
					if (depth == 0)
					{
						list.Add(sql.Substring(start, index - start));
						end = index + 1;
						return list;
					}
				}
				else if (c == ',' && depth == 1)
				{
					list.Add(sql.Substring(start, index - start));
					start = index + 1;
				}
				index++;
			}
			list.Add(sql.Substring(start));
			end = sql.Length;
			return list;
		}

		/// <summary>Position of the ")" that closes the query starting at start, or the end of the text.</summary>
		static int EndOfQuery(string sql, int start)
		{
			int depth = 0;
			int index = start;
			while (index < sql.Length)
			{
				char c = sql[index];
				if (c == '\'' || c == '"' || c == '`')
				{
					index = EndOfQuoted(sql, index);
					continue;
				}
				if (c == '(')
				{
					depth++;
				}
				else if (c == ')')
				{
					if (depth == 0)
					{
						return index;
					}
					depth--;
				}
				index++;
			}
			return sql.Length;
		}

		static int EndOfQuoted(string sql, int start)
		{
			char quote = sql[start];
			int index = start + 1;
			while (index < sql.Length)
			{
				if (sql[index] == quote)
				{
					if (index + 1 < sql.Length && sql[index + 1] == quote)
					{
						index += 2;
						continue;
					}
					return index + 1;
				}
				index++;
			}
			return sql.Length;
		}
	}
}
