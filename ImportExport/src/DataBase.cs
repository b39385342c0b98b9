/*
 * Copies every user table, first its structure and then its rows, from one Access (through ODBC)
 * or SQLite database file into another, reporting progress through a callback. Connect picks the
 * driver from the engine and sets the engine field that CreateCommand, Tables and CopyTo branch
 * on, so it must run before any query. CopyTo lists the source tables and sizes the progress total
 * from their row counts. It then builds one CREATE TABLE per table from the column types of a
 * one-row sample, mapped for the destination engine, and inserts each source row with a
 * parameterized INSERT on the destination connection. The progress and total fields carry the step
 * count across both passes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Data.SQLite;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace ImportExport
{
    public enum DataBaseEngine { Access, SQLite };
    public enum DataBaseMode { Create, OpenWrite };
	/// <summary>
	/// Callers pass a percentage from 0 to 100, a message, whether the connection is open, and true
	/// only on the final call after copying ends.
	/// </summary>
	public delegate void ProgressDelegage(int progress, string description, bool connected, bool finished);
    public class DataBase
    {
		DataBaseEngine engine;
		DataBaseMode mode;
		IDbConnection connection;

		/// <summary>
		/// Steps done so far, one per created table and one per copied row; CopyTo reports progress
		/// * 100 / total.
		/// </summary>
		int progress;
		int total;
		ProgressDelegage progressDelegate;

		/// <summary>
		/// Create mode replaces the target file: for Access it is overwritten with a copy of
		/// blank.mdb from the working directory, and for SQLite it is deleted so that opening
		/// creates a new one. Returns false only for an unknown engine; failures while opening
		/// throw.
		/// </summary>
		public bool Connect(DataBaseEngine engine, string server, string database, string username, string password, int port, DataBaseMode mode)
        {
			this.engine = engine;
			this.mode = mode;

			if (progressDelegate != null)
				progressDelegate(0, "Nawiązywanie połączenia z bazą danych", false, false);

			if (engine == DataBaseEngine.Access)
			{
				if (mode == DataBaseMode.Create)
				{
					if (File.Exists(database))
						File.Delete(database);
					File.Copy("blank.mdb", database);
				}

				connection = new OdbcConnection("Driver=Microsoft Access Driver (*.mdb); DBQ=" + database);
			}
			else if (engine == DataBaseEngine.SQLite)
			{
				if (mode == DataBaseMode.Create)
				{
					if (File.Exists(database))
						File.Delete(database);
				}

				connection = new SQLiteConnection("Data Source=" + database + "; Version=3", true);
			}
			else
				return false;

			connection.Open();

			if (progressDelegate != null)
				progressDelegate(0, "Połączono z bazą danych", true, false);

			return true;
		}
		public bool Connect(DataBaseEngine engine, string filename, DataBaseMode mode)
		{
			return Connect(engine, "", filename, "", "", 0, mode);
		}
		/// <summary>
		/// The extension check ignores case, so "Data.MDB" opens as Access; any other extension
		/// returns false without connecting.
		/// </summary>
		public bool Connect(string filename, DataBaseMode mode)
        {
			if (Path.GetExtension(filename).ToLower() == ".mdb")
				return Connect(DataBaseEngine.Access, filename, mode);

			if (Path.GetExtension(filename).ToLower() == ".db")
				return Connect(DataBaseEngine.SQLite, filename, mode);

			return false;
		}
		public bool Close()
        {
			connection.Close();
			return true;
		}

		IDbCommand SQL(string sql)
        {
			IDbCommand cmd = CreateCommand();
			cmd.CommandText = sql;
			return cmd;
		}

		public object Scalar(string query)
		{
			IDbCommand cmd = SQL(query);
			object value = cmd.ExecuteScalar();
			cmd.Dispose();
			return value;
		}
		public DataTable Query(string query)
		{
			IDbCommand cmd = SQL(query);
			DataTable dt = new DataTable();
			dt.Load(cmd.ExecuteReader());
			return dt;
		}
		public int Command(string command)
		{
			IDbCommand cmd = SQL(command);
			return cmd.ExecuteNonQuery();
		}
		/// <summary>
		/// Before Connect the engine field holds its default, Access, so this returns an
		/// OdbcCommand with a null connection.
		/// </summary>
		public IDbCommand CreateCommand()
		{
			IDbCommand cmd;

			if (engine == DataBaseEngine.Access)
				cmd = new OdbcCommand();
			else if (engine == DataBaseEngine.SQLite)
				cmd = new SQLiteCommand();
			else
				return null;

			cmd.Connection = connection;
			return cmd;
		}

		/// <summary>
		/// Access reads the ODBC schema and keeps only rows typed "TABLE", which leaves out views
		/// and system tables. SQLite reads sqlite_master and skips its internal sqlite_sequence
		/// table.
		/// </summary>
		string[] Tables
		{
			get
			{
				if (progressDelegate != null)
					progressDelegate(0, "Pobieranie struktury bazy danych", true, false);

				List<string> tables = new List<string>();

				if (engine == DataBaseEngine.Access)
				{
					var schema = (connection as OdbcConnection).GetSchema(OdbcMetaDataCollectionNames.Tables);

					foreach (DataRow row in schema.Rows)
						if (row["TABLE_TYPE"].ToString() == "TABLE")
							tables.Add(row["TABLE_NAME"].ToString());
				}
				else if (engine == DataBaseEngine.SQLite)
				{
					DataTable dt = Query("SELECT * FROM SQLITE_MASTER WHERE NAME <> \"sqlite_sequence\" AND TYPE = \"table\"");
					foreach (DataRow row in dt.Rows)
						tables.Add(row["NAME"].ToString());
				}

				return tables.ToArray();
			}
		}
		/// <summary>
		/// Counts one step per table plus two, plus every row. For example, three tables holding
		/// 10, 0 and 5 rows give 3 + 2 + 15 = 20, and CopyTo advances to 18 of those steps before
		/// the closing 100 report.
		/// </summary>
		int TotalRows
		{
			get
			{
				string[] tables = Tables;
				int total = tables.Length + 2;
				foreach (string table in tables)
					total += Convert.ToInt32(Scalar("SELECT COUNT(*) FROM " + table));
				return total;
				
			}
		}

		/// <summary>
		/// Tables is read twice, here and inside TotalRows, so the structure message is reported
		/// twice.
		/// </summary>
		public bool CopyTo(DataBase destDataBase)
		{
			progress = 0;

			string[] s_tables = Tables;

			total = TotalRows;

			foreach (string d_table in s_tables)
			{
				StringBuilder sb = new StringBuilder();

				DataTable dt;

				// A single row is enough because only column metadata is used. TOP or LIMIT is
				// chosen by the source engine.
				if (engine == DataBaseEngine.Access)
					dt = Query("SELECT TOP 1 * FROM " + d_table);
				else
					dt = Query("SELECT * FROM " + d_table +  " LIMIT 1");

				sb.AppendLine("CREATE TABLE " + d_table + " (");

				bool first = true;

				foreach (DataColumn dc in dt.Columns)
				{
					if (!first)
						sb.AppendLine(",");

					sb.Append(dc.ColumnName + " ");
					
					// Access Creation
					if (destDataBase.engine == DataBaseEngine.Access)
					{
						// AutoIncrement columns become the primary key. Strings with MaxLength
						// under 256 become VARCHAR of that length and longer ones MEMO; for
						// example, 50 gives VARCHAR(50) and 1000 gives MEMO.
						if (dc.AutoIncrement)
							sb.Append("AUTOINCREMENT PRIMARY KEY");
						else if (dc.DataType.Name == "Int32")
							sb.Append("INT");
						else if (dc.DataType.Name == "Int64")
							sb.Append("INT");
						else if (dc.DataType.Name == "Boolean")
							sb.Append("YESNO");
						else if (dc.DataType.Name == "Decimal")
							sb.Append("CURRENCY");
						else if (dc.DataType.Name == "Double")
							sb.Append("FLOAT");
						else if (dc.DataType.Name == "Float")
							sb.Append("FLOAT");
						else if (dc.DataType.Name == "Single")
							sb.Append("FLOAT");
						else if (dc.DataType.Name == "DateTime")
							sb.Append("DATETIME");
						else if (dc.DataType.Name == "Byte[]")
							sb.Append("IMAGE");
						else if (dc.DataType.Name == "String")
						{
							if (dc.MaxLength < 256)
								sb.Append(String.Format("VARCHAR({0})", dc.MaxLength));
							else
								sb.Append("MEMO");
						}
						else
							throw new Exception("UWAGA NIEOPROGRAMOWANY TYP DANYCH: " + dc.DataType.Name + " " + dc.MaxLength);
					}
					// SQLite Creation
					else if (destDataBase.engine == DataBaseEngine.SQLite)
                    {
						// SQLite stores booleans as INTEGER and DateTime values as TEXT, which the
						// insert pass below relies on when it converts booleans to 1 or 0.
						if (dc.AutoIncrement)
							sb.Append("INTEGER PRIMARY KEY AUTOINCREMENT UNIQUE");
						else if (dc.DataType.Name == "Int32")
							sb.Append("INTEGER");
						else if (dc.DataType.Name == "Int64")
							sb.Append("INTEGER");
						else if (dc.DataType.Name == "Boolean")
							sb.Append("INTEGER");
						else if (dc.DataType.Name == "Decimal")
							sb.Append("REAL");
						else if (dc.DataType.Name == "Double")
							sb.Append("REAL");
						else if (dc.DataType.Name == "Float")
							sb.Append("REAL");
						else if (dc.DataType.Name == "Single")
							sb.Append("REAL");
						else if (dc.DataType.Name == "DateTime")
							sb.Append("TEXT");
						else if (dc.DataType.Name == "Byte[]")
							sb.Append("BLOB");
						else if (dc.DataType.Name == "String")
							sb.Append("TEXT");
						else
							new Exception("UWAGA NIEOPROGRAMOWANY TYP DANYCH: " + dc.DataType.Name + " " + dc.MaxLength);
					}
					first = false;
				}

				sb.AppendLine(")");

				// If the CREATE statement fails, the exception is caught and the loop moves on to
				// the next table, so rows are still inserted into whatever table exists.
				try
				{
					destDataBase.Command(sb.ToString());
				}
				catch (Exception)
				{
					sb.ToString();
				}

				if (progressDelegate != null)
					progressDelegate(progress * 100 / total, "Tworzenie tabeli " + d_table, true, false);
				progress++;
			}

			foreach (string table in s_tables)
			{
				DataTable dt = Query("SELECT * FROM " + table);

				foreach (DataRow row in dt.Rows)
				{
					if (progressDelegate != null)
						progressDelegate(progress * 100 / total, "Kopiowanie danych do tabeli " + table, true, false);

					bool first = true;
					string fields = "";
					string values = "";

					// The command comes from the destination connection, so it targets the
					// destination whatever this instance's engine is.
					IDbCommand cmd = destDataBase.connection.CreateCommand();

					foreach (DataColumn dc in dt.Columns)
                    {
						// ODBC binds ? placeholders by position, so parameters must be added in
						// the same order as the column list. Strings longer than 255 are bound as
						// Text to match the MEMO columns created above.
						if (destDataBase.engine == DataBaseEngine.Access)
						{
							OdbcCommand odbcCommand = cmd as OdbcCommand;
							if (dc.DataType.Name == "String" && dc.MaxLength > 255)
								odbcCommand.Parameters.Add(dc.ColumnName ?? "", OdbcType.Text).Value = row[dc.ColumnName];
							else
								odbcCommand.Parameters.AddWithValue(dc.ColumnName ?? "", row[dc.ColumnName]);
						}
						else if (destDataBase.engine == DataBaseEngine.SQLite)
						{
							SQLiteCommand sqliteCommand = cmd as SQLiteCommand;

							// In the _SETTING table, any value whose text is "True" or "False" is
							// stored as 1 or 0 regardless of the column type; other values pass
							// through unchanged.
							if (table == "_SETTING")
							{
								if (row[dc.ColumnName].ToString() == "True")
									sqliteCommand.Parameters.AddWithValue("@" + dc.ColumnName, 1);
								else if (row[dc.ColumnName].ToString() == "False")
									sqliteCommand.Parameters.AddWithValue("@" + dc.ColumnName, 0);
								else
									sqliteCommand.Parameters.AddWithValue("@" + dc.ColumnName, row[dc.ColumnName]);
							}
							else if (dc.DataType.Name == "Boolean")
							{
								if (Convert.ToBoolean(row[dc.ColumnName]) == true)
									sqliteCommand.Parameters.AddWithValue("@" + dc.ColumnName, 1);
								else
									sqliteCommand.Parameters.AddWithValue("@" + dc.ColumnName, 0);
							}
							else
								sqliteCommand.Parameters.AddWithValue("@" + dc.ColumnName, row[dc.ColumnName]);
						}

						if (!first)
                        {
							fields += ", ";
							values += ", ";
						}
						if (destDataBase.engine == DataBaseEngine.Access)
                        {
							fields += dc.ColumnName;
							values += "?";
						}
						else
							fields += "@" + dc.ColumnName;

						first = false;
					}

					// For columns Id and Name, Access gets "INSERT INTO T (Id, Name) VALUES (?,
					// ?)" and SQLite gets "... (Id, Name) VALUES (@Id, @Name)", with the @
					// prefixes stripped only from the column list.
					if (destDataBase.engine == DataBaseEngine.Access)
						cmd.CommandText = "INSERT INTO " + table + " (" + fields.Replace("?", "") + ") VALUES (" + values + ")";
					else
						cmd.CommandText = "INSERT INTO " + table + " (" + fields.Replace("@", "") + ") VALUES (" + fields + ")";

					// A failing row shows an error box and copying continues; progress still
					// advances for that row.
					try
					{
						cmd.ExecuteNonQuery();
					}
					catch(Exception ex)
					{
						MessageBox.Show(ex.Message, "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}

					cmd.Dispose();
					cmd = null;

					progress++;
				}

				dt.Dispose();
				dt = null;
			}

			if (progressDelegate != null)
				progressDelegate(100, "Kopiowanie zakończone", true, true);
			return true;
		}

		/// <summary>
		/// Write-only; it must be set before Connect for the connection messages to be reported.
		/// </summary>
		public ProgressDelegage ProgressDelegate
        {
			set
            {
				progressDelegate = value;
            }	
        }

	}
}
