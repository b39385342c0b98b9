/*
 * Opens one connection to an Access file over ODBC, a SQLite file, a MySQL server, or a MySQL
 * server whose credentials come from a web service, and copies the connected store's tables and
 * rows into another DataBase. One of the Connect overloads must run first. It sets the engine
 * field that CreateCommand, Tables and CopyTo branch on, and the connection every query uses.
 * CopyTo reads the table list and row counts, builds a CREATE TABLE per table typed for the
 * destination's engine, then inserts every row with parameters. Progress goes to the optional
 * callback set through ProgressDelegate, as a percentage of tables plus rows handled.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Data.SQLite;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

namespace ConnectionConfig
{
    /// <summary>
    /// Cloud reaches a MySQL server through credentials fetched in Connect, so every MySQL-specific
    /// branch in this class treats Cloud the same way.
    /// </summary>
    public enum DataBaseEngine { Access, SQLite, MySQL, Cloud };
    /// <summary>
    /// Create deletes an existing Access or SQLite file before connecting, and Access then gets a
    /// fresh blank file; for MySQL and Cloud the mode has no effect in Connect.
    /// </summary>
    public enum DataBaseMode { Create, OpenWrite };
    /// <summary>
    /// progress is a percentage from 0 to 100, connected tells whether the connection is open, and
    /// finished is true only on the last call of a CopyTo that had no failed row.
    /// </summary>
    public delegate void ProgressDelegage(int progress, string description, bool connected, bool finished);

    /// <summary>
    /// Wraps one open connection to an Access, SQLite, MySQL or cloud store and copies its tables
    /// and rows into another instance.
    /// </summary>
    public class DataBase
    {
        /// <summary>
        /// Set by the last Connect call; until then it holds the enum default, Access, so
        /// CreateCommand would build ODBC commands.
        /// </summary>
        private DataBaseEngine engine;
        private DataBaseMode mode;
        /// <summary>
        /// Shared by every query on this instance; when this instance is the destination of CopyTo,
        /// insert commands are built from it directly.
        /// </summary>
        private IDbConnection connection;
        /// <summary>
        /// Counters behind CopyTo's percentage: progress advances once per table in the create pass
        /// and once per row in the copy pass, while total is fixed by TotalRows before either pass
        /// begins.
        /// </summary>
        private int progress;
        private int total;
        private ProgressDelegage progressDelegate;

        /// <summary>
        /// As Galnevex.Library.Internet.Address: with TALROVIA_SERVICES set to the base address of the stand-in of the
        /// outside services (stubs/Services), https://host/path goes to base/host/path; unset, the address is kept.
        /// </summary>
        private static string Address(string uri)
        {
            string services = Environment.GetEnvironmentVariable("TALROVIA_SERVICES");
            return string.IsNullOrEmpty(services) ? uri : services.TrimEnd('/') + "/" + uri.Substring(uri.IndexOf("://") + 3);
        }

        /// <summary>
        /// Returns whether the ACE OLE DB provider can open the given file, with any failure,
        /// including a missing provider, reported as false. It uses OLE DB while Connect uses ODBC,
        /// so a true result does not exercise Connect's Access path.
        /// </summary>
        public bool TestACE(string database)
        {
            try
            {
                System.Data.OleDb.OleDbConnection ace = new System.Data.OleDb.OleDbConnection("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + database);
                ace.Open();
                ace.Close();
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Main overload, which the others forward to. It stores engine and mode, builds the
        /// engine's connection and opens it. Any exception from file work, the download, JSON
        /// parsing or Open is caught and reported as false, and connection may then hold an
        /// unopened object. Server, username, password and port matter only for MySQL and Cloud;
        /// database is used by Access, SQLite and MySQL.
        /// </summary>
        public bool Connect(DataBaseEngine engine, string server, string database, string username, string password, int port, DataBaseMode mode)
        {
            try
            {
                this.engine = engine;
                this.mode = mode;
                if (progressDelegate != null)
                {
                    progressDelegate.Invoke(0, "Nawiązywanie połączenia z bazą danych", false, false);
                }
                if (engine == DataBaseEngine.Access)
                {
                    if (mode == DataBaseMode.Create)
                    {
                        //Jeżeli baza istnieje to ją kasujemy
                        if (System.IO.File.Exists(database))
                        {
                            System.IO.File.Delete(database);
                        }
                        //Dodane sprawdzanie czy istnieje plik blank.mdb
                        if (System.IO.File.Exists("blank.mdb"))
                        {
                            // A blank.mdb in the current working directory is the template;
                            // otherwise one is downloaded into the target path, so the connection
                            // below has a file to open.
                            System.IO.File.Copy("blank.mdb", database);
                        }
                        else
                        {
                            //Jeżeli nie istneje tworzymy bazę z pobranego pliku blank.mdb
                            WebClient WebClient = new WebClient();
                            WebClient.DownloadFile(Address("https://www.vendor.example/update/bazy-danych/blank.mdb"), database);
                        }
                    }
                    connection = new OdbcConnection("Driver=Microsoft Access Driver (*.mdb); DBQ=" + database);
                }
                else if (engine == DataBaseEngine.SQLite)
                {
                    //Jeżeli baza istnieje to ją kasujemy
                    if (mode == DataBaseMode.Create)
                    {
                        if (System.IO.File.Exists(database))
                        {
                            System.IO.File.Delete(database);
                        }
                    }
                    // In Create mode the file was just deleted; SQLite creates a missing database
                    // file when the connection opens.
                    connection = new SQLiteConnection("Data Source=" + database + "; Version=3", true);
                }
                else if (engine == DataBaseEngine.MySQL)
                {
                    connection = new MySqlConnection(string.Format("Server={0};Database={1};Uid={2};Pwd={3};Port={4}", server, database, username, password, port));
                }
                else if (engine == DataBaseEngine.Cloud)
                {
                    WebClient wc = new WebClient();
                    // Login and password are URL-escaped into the query string, with null sent as
                    // empty text; the reply must parse as a JSON object, and Address may redirect
                    // the request to another base address.
                    var json = JsonNode.Parse(wc.DownloadString(Address("https://www.vendor.example/webservices/sqlaccess?login=" + Uri.EscapeDataString(username ?? "") + "&password=" + Uri.EscapeDataString(password ?? ""))));
                    // Status 0 means access was granted, and ToString gives 0 whether it arrives
                    // as a number or a string. The reply's Server, Database, Uid, Pwd and Port
                    // then form an ordinary MySQL connection. A reply without Status makes the
                    // indexer return null, and the ToString call throws, which the catch turns
                    // into false.
                    if (json["Status"].ToString()=="0")
                    {
                        connection = new MySqlConnection(string.Format("Server={0};Database={1};Uid={2};Pwd={3};Port={4}", json["Server"], json["Database"], json["Uid"], json["Pwd"], json["Port"]));
                    }
                    else
                    {
                        // Caught by the handler below, so the caller only sees false.
                        throw new Exception("Nie można nawiązać połączenia z chmurą");
                    }
                }
                else
                {
                    // Reached only by an integer cast to DataBaseEngine outside the four defined
                    // values.
                    return false;
                }
                // Open is the step that actually reaches the file or server; the connected message
                // is sent only after it succeeds.
                connection.Open();
                if (progressDelegate != null)
                {
                    progressDelegate.Invoke(0, "Połączono z bazą danych", true, false);
                }
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// File-based shortcut: server, credentials and port are passed blank, since Access and
        /// SQLite ignore them.
        /// </summary>
        public bool Connect(DataBaseEngine engine, string filename, DataBaseMode mode)
        {
            return Connect(engine, "", filename, "", "", 0, mode);
        }

        /// <summary>
        /// Picks the engine from the extension, case-insensitively, so data.MDB means Access and
        /// data.db means SQLite; any other extension returns false without touching the file or the
        /// engine field.
        /// </summary>
        public bool Connect(string filename, DataBaseMode mode)
        {
            if (System.IO.Path.GetExtension(filename).ToLower() == ".mdb")
            {
                return Connect(DataBaseEngine.Access, filename, mode);
            }
            else if (System.IO.Path.GetExtension(filename).ToLower() == ".db")
            {
                return Connect(DataBaseEngine.SQLite, filename, mode);
            }
            return false;
        }

        /// <summary>
        /// MySQL with explicit server settings; mode is ignored for this engine.
        /// </summary>
        public bool Connect(string server, string database, string username, string password, int port, DataBaseMode mode)
        {
            return Connect(DataBaseEngine.MySQL, server, database, username, password, port, mode);
        }

        /// <summary>
        /// Cloud login: the server, database and port come from the web service reply inside
        /// Connect.
        /// </summary>
        public bool Connect(string username, string password, DataBaseMode mode)
        {
            return Connect(DataBaseEngine.Cloud, "", "", username, password, 0, mode);
        }

        /// <summary>
        /// Returns false only when no connection object was ever built; a built but never opened
        /// connection is still closed and reports true.
        /// </summary>
        public bool Close()
        {
            if (connection != null)
            {
                connection.Close();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds a command for the current engine.
        /// </summary>
        private IDbCommand SQL(string sql)
        {
            IDbCommand command = CreateCommand();
            command.CommandText = sql;
            return command;
        }

        /// <summary>
        /// Returns the first column of the first row, or null when the query yields no rows, per
        /// the IDbCommand contract.
        /// </summary>
        public object Scalar(string query)
        {
            IDbCommand command = SQL(query);
            object result = command.ExecuteScalar();
            command.Dispose();
            return result;
        }

        /// <summary>
        /// Loads the whole result into memory. DataTable.Load takes columns, types and, where the
        /// provider reports them, MaxLength and AutoIncrement from the reader, which CopyTo relies
        /// on when it builds CREATE TABLE.
        /// </summary>
        public DataTable Query(string query)
        {
            IDbCommand command = SQL(query);
            DataTable dataTable = new DataTable();
            dataTable.Load(command.ExecuteReader());
            return dataTable;
        }

        /// <summary>
        /// Returns the affected-row count from ExecuteNonQuery.
        /// </summary>
        public int Command(string command)
        {
            return SQL(command).ExecuteNonQuery();
        }

        /// <summary>
        /// The provider's command class follows engine, with Cloud using the MySQL classes. An
        /// engine outside the four gives null, and SQL would then throw on the CommandText
        /// assignment.
        /// </summary>
        public IDbCommand CreateCommand()
        {
            IDbCommand command;
            if (engine == DataBaseEngine.Access)
            {
                command = new OdbcCommand();
            }
            else if (engine == DataBaseEngine.MySQL || engine == DataBaseEngine.Cloud)
            {
                command = new MySqlCommand();
            }
            else if (engine == DataBaseEngine.SQLite)
            {
                command = new SQLiteCommand();
            }
            else
            {
                return null;
            }
            command.Connection = connection;
            return command;
        }

        /// <summary>
        /// Runs in two passes: every table is created first, then rows are copied. Failures per
        /// table are swallowed. A row that fails to insert does not stop the others; the first
        /// such error is thrown at the end, instead of the finish message.
        /// </summary>
        public bool CopyTo(DataBase destDataBase)
        {
            Exception error = null;
            progress = 0;
            // The source's own table list drives both passes; the destination's existing tables
            // are never read.
            string[] tableNames = Tables;
            // TotalRows reads Tables again, so the structure message fires twice. Example: three
            // tables of 10, 0 and 5 rows give total 3 + 2 + 15 = 20; it never falls below 2, so
            // the divisions below cannot divide by zero.
            total = TotalRows;
            foreach (string tableName in tableNames)
            {
                try
                {
                    StringBuilder createTableStringBuilder = new StringBuilder();

                    DataTable structureTable;
                    // The syntax follows the source engine: Access has TOP, while SQLite and MySQL
                    // have LIMIT. Only the column schema is read, and an empty table still yields
                    // its columns.
                    if (engine == DataBaseEngine.Access)
                    {
                        structureTable = Query("SELECT TOP 1 * FROM " + tableName);
                    }
                    else
                    {
                        structureTable = Query("SELECT * FROM " + tableName + " LIMIT 1");
                    }

                    // Table and column names go in unquoted, so they must be valid bare
                    // identifiers for the destination engine.
                    createTableStringBuilder.AppendLine("CREATE TABLE " + tableName + " (");

                    bool first = true;
                    foreach (DataColumn dataColumn in structureTable.Columns)
                    {
                        if (!first)
                        {
                            createTableStringBuilder.AppendLine(",");
                        }
                        createTableStringBuilder.Append(dataColumn.ColumnName + " ");
                        // Types are mapped by the .NET type name the source reader reported, for
                        // the destination's engine. The auto-increment check comes first, so such
                        // a column becomes the key whatever its type.
                        if (destDataBase.engine == DataBaseEngine.Access)
                        {
                            if (dataColumn.AutoIncrement)
                            {
                                createTableStringBuilder.Append("AUTOINCREMENT PRIMARY KEY");
                            }
                            else if (dataColumn.DataType.Name == "Int32")
                            {
                                createTableStringBuilder.Append("INT");
                            }
                            else if (dataColumn.DataType.Name == "Int64")
                            {
                                createTableStringBuilder.Append("INT");
                            }
                            else if (dataColumn.DataType.Name == "Boolean")
                            {
                                createTableStringBuilder.Append("YESNO");
                            }
                            else if (dataColumn.DataType.Name == "Decimal")
                            {
                                createTableStringBuilder.Append("CURRENCY");
                            }
                            else if (dataColumn.DataType.Name == "Double")
                            {
                                createTableStringBuilder.Append("FLOAT");
                            }
                            else if (dataColumn.DataType.Name == "Float")
                            {
                                createTableStringBuilder.Append("FLOAT");
                            }
                            else if (dataColumn.DataType.Name == "Single")
                            {
                                createTableStringBuilder.Append("FLOAT");
                            }
                            else if (dataColumn.DataType.Name == "DateTime")
                            {
                                createTableStringBuilder.Append("DATETIME");
                            }
                            else if (dataColumn.DataType.Name == "Byte[]")
                            {
                                createTableStringBuilder.Append("IMAGE");
                            }
                            else if (dataColumn.DataType.Name == "String")
                            {
                                // Example: MaxLength 50 gives VARCHAR(50), and 255 still fits
                                // VARCHAR, while 256 or more becomes MEMO.
                                if (dataColumn.MaxLength < 256)
                                {
                                    createTableStringBuilder.Append(string.Format("VARCHAR({0})", dataColumn.MaxLength));
                                }
                                else
                                {
                                    createTableStringBuilder.Append("MEMO");
                                }
                            }
                            else
                            {
                                // An unhandled type throws, so this table is not created.
                                throw new Exception("UWAGA NIEOPROGRAMOWANY TYP DANYCH: " + dataColumn.DataType.Name + " " + dataColumn.MaxLength);
                            }
                        }
                        else if (destDataBase.engine == DataBaseEngine.SQLite)
                        {
                            // SQLite gets broad type names; strings become TEXT whatever their
                            // length.
                            if (dataColumn.AutoIncrement)
                            {
                                createTableStringBuilder.Append("INTEGER PRIMARY KEY AUTOINCREMENT UNIQUE");
                            }
                            else if (dataColumn.DataType.Name == "Int32")
                            {
                                createTableStringBuilder.Append("INTEGER");
                            }
                            else if (dataColumn.DataType.Name == "Int64")
                            {
                                createTableStringBuilder.Append("INTEGER");
                            }
                            else if (dataColumn.DataType.Name == "Boolean")
                            {
                                createTableStringBuilder.Append("BOOLEAN");
                            }
                            else if (dataColumn.DataType.Name == "Decimal")
                            {
                                createTableStringBuilder.Append("NUMERIC");
                            }
                            else if (dataColumn.DataType.Name == "Double")
                            {
                                createTableStringBuilder.Append("REAL");
                            }
                            else if (dataColumn.DataType.Name == "Float")
                            {
                                createTableStringBuilder.Append("REAL");
                            }
                            else if (dataColumn.DataType.Name == "Single")
                            {
                                createTableStringBuilder.Append("REAL");
                            }
                            else if (dataColumn.DataType.Name == "DateTime")
                            {
                                createTableStringBuilder.Append("DATETIME");
                            }
                            else if (dataColumn.DataType.Name == "Byte[]")
                            {
                                createTableStringBuilder.Append("BLOB");
                            }
                            else if (dataColumn.DataType.Name == "String")
                            {
                                createTableStringBuilder.Append("TEXT");
                            }
                            else
                            {
                                new Exception("UWAGA NIEOPROGRAMOWANY TYP DANYCH: " + dataColumn.DataType.Name + " " + dataColumn.MaxLength);
                            }
                        }
                        else if (destDataBase.engine == DataBaseEngine.MySQL || destDataBase.engine == DataBaseEngine.Cloud)
                        {
                            // Unlike Access, Int64 keeps its width here as BIGINT, and every
                            // decimal gets the fixed DECIMAL(18,9).
                            if (dataColumn.AutoIncrement)
                            {
                                createTableStringBuilder.Append("INT AUTO_INCREMENT PRIMARY KEY");
                            }
                            else if (dataColumn.DataType.Name == "Int32")
                            {
                                createTableStringBuilder.Append("INT");
                            }
                            else if (dataColumn.DataType.Name == "Int64")
                            {
                                createTableStringBuilder.Append("BIGINT");
                            }
                            else if (dataColumn.DataType.Name == "Boolean")
                            {
                                createTableStringBuilder.Append("BOOLEAN");
                            }
                            else if (dataColumn.DataType.Name == "Decimal")
                            {
                                createTableStringBuilder.Append("DECIMAL(18,9)");
                            }
                            else if (dataColumn.DataType.Name == "Double")
                            {
                                createTableStringBuilder.Append("DOUBLE");
                            }
                            else if (dataColumn.DataType.Name == "Float")
                            {
                                createTableStringBuilder.Append("FLOAT");
                            }
                            else if (dataColumn.DataType.Name == "Single")
                            {
                                createTableStringBuilder.Append("FLOAT");
                            }
                            else if (dataColumn.DataType.Name == "DateTime")
                            {
                                createTableStringBuilder.Append("DATETIME");
                            }
                            else if (dataColumn.DataType.Name == "Byte[]")
                            {
                                createTableStringBuilder.Append("MEDIUMBLOB");
                            }
                            else if (dataColumn.DataType.Name == "String")
                            {
                                // Same 256-character split as the Access branch, with MEDIUMTEXT
                                // for longer strings.
                                if (dataColumn.MaxLength < 256)
                                {
                                    createTableStringBuilder.Append(string.Format("VARCHAR({0})", dataColumn.MaxLength));
                                }
                                else
                                {
                                    createTableStringBuilder.Append("MEDIUMTEXT");
                                }
                            }
                            else
                            {
                                throw new Exception("UWAGA NIEOPROGRAMOWANY TYP DANYCH: " + dataColumn.DataType.Name + " " + dataColumn.MaxLength);
                            }
                        }
                        first = false;
                    }
                    createTableStringBuilder.AppendLine(")");

                    try
                    {
                        // A failing CREATE, for example when the table already exists, is
                        // swallowed, and the copy pass still tries to insert into that table.
                        destDataBase.Command(createTableStringBuilder.ToString());
                    }
                    catch (Exception e)
                    {
                        createTableStringBuilder.ToString();
                    }

                    if (progressDelegate != null)
                    {
                        // Example: with total 20, the second table reads progress 1 here, giving 5
                        // percent; the counter is read before the increment below.
                        progressDelegate.Invoke((progress * 100) / total, "Tworzenie tabeli " + tableName, true, false);
                    }
                }
                catch (Exception)
                {
                }
                // Outside the try, so a table whose structure read or type mapping failed still
                // counts toward progress.
                progress++;
            }

            // Second pass: it starts only after a CREATE has been attempted for every table.
            foreach (string tableName in tableNames)
            {
                try
                {
                    // Reads the whole table at once; if the read fails, the outer catch skips the
                    // table, and its rows never add to progress.
                    DataTable dataTable = Query("SELECT * FROM " + tableName);
                    foreach (DataRow row in dataTable.Rows)
                    {
                        if (progressDelegate != null)
                        {
                            // Sent before the row's insert, so the percentage stays below 100
                            // until the final message. Example: 3 tables and 15 rows of total 20
                            // put the last row at (3 + 14) * 100 / 20 = 85.
                            progressDelegate.Invoke((progress * 100) / total, "Kopiowanie danych do tabeli " + tableName, true, false);
                        }
                        bool first = true;
                        string insertFields = "";
                        string insertParameters = "";
                        // A fresh command for each row on the destination connection, disposed
                        // after the insert; parameters are added in column order.
                        IDbCommand command = destDataBase.connection.CreateCommand();
                        foreach (DataColumn dataColumn in dataTable.Columns)
                        {
                            if (destDataBase.engine == DataBaseEngine.Access)
                            {
                                // ODBC binds parameters by position, so the names only label them;
                                // their order must match the ? markers built below.
                                OdbcCommand odbcCommand = command as OdbcCommand;
                                //ODBC zainteligently obcinal dla Memo (tekstu dłuższego niż 256 znaków) do 256 znaków
                                if (dataColumn.DataType.Name == "String" && dataColumn.MaxLength > 255)
                                {
                                    odbcCommand.Parameters.Add(dataColumn.ColumnName ?? "", OdbcType.Text).Value = row[dataColumn.ColumnName];
                                }
                                else if (dataColumn.DataType.Name == "Int64")
                                {
                                    object value = row[dataColumn.ColumnName];
                                    if (value != DBNull.Value)
                                    {
                                        // A boxed long has to be unboxed as long before narrowing
                                        // to int, matching the INT column the create pass gave
                                        // Int64 columns for Access.
                                        int v = (int)(long)value;
                                        odbcCommand.Parameters.Add(dataColumn.ColumnName ?? "", OdbcType.Int).Value = v;
                                    }
                                    else
                                    {
                                        odbcCommand.Parameters.Add(dataColumn.ColumnName ?? "", OdbcType.Int).Value = DBNull.Value;
                                    }
                                }
                                else
                                {
                                    // AddWithValue picks the ODBC type from the value itself, so
                                    // DBNull is passed as a null parameter.
                                    odbcCommand.Parameters.AddWithValue(dataColumn.ColumnName ?? "", row[dataColumn.ColumnName]);
                                }

                            }
                            else if (destDataBase.engine == DataBaseEngine.MySQL || destDataBase.engine == DataBaseEngine.Cloud)
                            {
                                MySqlCommand mySqlCommand = command as MySqlCommand;
                                // Named parameters: each matches its @name marker in the VALUES
                                // list, whatever the order.
                                mySqlCommand.Parameters.AddWithValue("@" + dataColumn.ColumnName, row[dataColumn.ColumnName]);
                            }
                            else if (destDataBase.engine == DataBaseEngine.SQLite)
                            {
                                SQLiteCommand sqliteCommand = command as SQLiteCommand;
                                sqliteCommand.Parameters.AddWithValue("@" + dataColumn.ColumnName, row[dataColumn.ColumnName]);
                            }

                            if (!first)
                            {
                                insertFields += ", ";
                                insertParameters += ", ";
                            }
                            if (destDataBase.engine == DataBaseEngine.Access)
                            {
                                insertFields += dataColumn.ColumnName;
                                insertParameters += "?";
                            }
                            else
                            {
                                insertFields += "@" + dataColumn.ColumnName;
                            }
                            first = false;
                        }
                        // Example for columns Id and Name: Access gets (Id, Name) VALUES (?, ?).
                        // The other engines collect @Id, @Name and strip the @ for the column
                        // list, giving (Id, Name) VALUES (@Id, @Name).
                        if (destDataBase.engine == DataBaseEngine.Access)
                        {
                            command.CommandText = "INSERT INTO " + tableName + " (" + insertFields.Replace("?", "") + ") VALUES (" + insertParameters + ")";
                        }
                        else
                        {
                            command.CommandText = "INSERT INTO " + tableName + " (" + insertFields.Replace("@", "") + ") VALUES (" + insertFields + ")";
                        }
                        try
                        {
                            // A row that fails to insert is skipped, still counts toward progress
                            // and makes the copy fail at the end.
                            command.ExecuteNonQuery();
                        }
                        catch (Exception e)
                        {
                            error = error ?? e;
                        }
                        command.Dispose();
                        command = null;
                        progress++;
                    }
                    dataTable.Dispose();
                    dataTable = null;
                }
                catch (Exception)
                {
                }
            }
            if (error != null)
            {
                throw error;
            }
            if (progressDelegate != null)
            {
                progressDelegate.Invoke(100, "Kopiowanie zakończone", true, true);
            }
            return true;
        }

        /// <summary>
        /// Lists the connected store's user tables by engine, and an engine outside the three
        /// branches gives an empty array. Each read also sends a zero-percent message to the
        /// callback.
        /// </summary>
        private string[] Tables
        {
            get
            {
                if (progressDelegate != null)
                {
                    progressDelegate.Invoke(0, "Pobieranie struktury bazy danych", true, false);
                }
                List<string> tables = new List<string>();
                if (engine == DataBaseEngine.Access)
                {
                        DataTable dataTable = ((connection as OdbcConnection).GetSchema(OdbcMetaDataCollectionNames.Tables));
                        foreach (DataRow row in dataTable.Rows)
                        {
                            // The ODBC table schema also lists system tables and views under other
                            // TABLE_TYPE values; only plain tables are copied.
                            if (row["TABLE_TYPE"].ToString() == "TABLE")
                            {
                                tables.Add(row["TABLE_NAME"].ToString());
                            }
                        }
                    }
                    else if (engine == DataBaseEngine.SQLite)
                    {
                        // sqlite_sequence is SQLite's internal table of AUTOINCREMENT counters,
                        // and a SQLite destination creates its own when needed.
                        DataTable dataTable = Query("SELECT * FROM SQLITE_MASTER WHERE NAME <> \"sqlite_sequence\" AND TYPE = \"table\"");
                        foreach (DataRow row in dataTable.Rows)
                        {
                            tables.Add(row["NAME"].ToString());
                        }
                    }
                    else if (engine == DataBaseEngine.MySQL || engine == DataBaseEngine.Cloud)
                    {
                        // Only the connected database's tables, not every one the account can see.
                        DataTable dataTable = Query("SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = DATABASE() AND TABLE_TYPE = \"BASE TABLE\"");
                        foreach (DataRow row in dataTable.Rows)
                        {
                            tables.Add(row["TABLE_NAME"].ToString());
                        }
                    }
                    return tables.ToArray();
            }
        }

        /// <summary>
        /// Table count plus 2 plus every table's row count. A table whose COUNT(*) fails adds
        /// nothing, and the +2 keeps the total above zero even for a store with no tables.
        /// </summary>
        private int TotalRows
        {
            get
            {
                string[] tableNames = Tables;
                int total = tableNames.Length + 2;
                foreach (string tableName in tableNames)
                {
                    try
                    {
                        total += Convert.ToInt32(Scalar("SELECT COUNT(*) FROM " + tableName));
                    }
                    catch
                    {
                    }
                }
                return total;
            }
        }

        /// <summary>
        /// True when the store lists three or fewer tables, counted by Tables, so reading it also
        /// fires the structure message.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return Tables.Length <= 3;
            }
        }

        /// <summary>
        /// Write-only. Set it before Connect to also receive the connection messages; the callback
        /// runs on the calling thread inside Connect, Tables and CopyTo.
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
