/*
 * Keeps every row of the _SETTING table in one static DataTable, loaded lazily on first use. It
 * serves typed reads and writes of values addressed by section and key, stored as text in PATH and
 * VAL. Writes only change the cached table; Refresh posts added and modified rows to the database
 * and reloads the table, and Close does the same before dropping the cache. Rows with no ID__USER,
 * or ID__USER 0, are shared, while the User variants match the current UserContext.UserId. Every
 * access to the cache takes the lock on syncRoot.
 */
using System;
using System.Data;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Galnevex.Library
{
	/// <summary>Obsługa ustawień programu.</summary>
	public class Settings
	{
		/// <summary>
		/// Cache of _SETTING; null before the first Initialize and again after Close.
		/// </summary>
		static DataTable dataTableSettings;
		static DateTime lastRefresh;
		static bool initialized = false;
		static readonly object syncRoot = new object();
		/// <summary>
		/// Next temporary id for a new unsaved row, kept below every id in the cache so that local
		/// rows never clash with loaded ones.
		/// </summary>
		static long tempSettingId = -1;

		/// <summary>
		/// Loads the cache once, and every public accessor calls it inside the lock. If the table
		/// lacks ID__USER, the column is added in the database and the table is read again, because
		/// the cached schema would not contain it otherwise.
		/// </summary>
		static void Initialize()
		{
			lock (syncRoot)
			{
				if (initialized) return;

				dataTableSettings = DataBase.Select("*", "_SETTING", "", "", "", 0, 0);
				PrepareSettingsTable();
				if (!dataTableSettings.Columns.Contains("ID__USER"))
				{
					DataBase.Command("ALTER TABLE _SETTING ADD ID__USER INT");
					dataTableSettings.Dispose();
					dataTableSettings = DataBase.Select("*", "_SETTING", "", "", "", 0, 0);
					PrepareSettingsTable();
				}

				initialized = true;
				lastRefresh = DateTime.Now;
			}
		}

		/// <summary>
		/// Finds a negative id lower than every ID__SETTING in the cache. Example: ids 5, -1 and -3
		/// move tempSettingId from -1 to -2 after the -1 row and to -4 after the -3 row, so new
		/// rows get -4, -5 and so on. When the column auto-increments, it is also set to count down
		/// from there.
		/// </summary>
		static void PrepareSettingsTable()
		{
			if (dataTableSettings == null) return;
			if (!dataTableSettings.Columns.Contains("ID__SETTING")) return;

			DataColumn idColumn = dataTableSettings.Columns["ID__SETTING"];
			tempSettingId = -1;

			foreach (DataRow row in dataTableSettings.Rows)
			{
				// Rows with a null id take no part in choosing the range.
				if (row.IsNull(idColumn)) continue;

				long id = Convert.ToInt64(row[idColumn]);
				if (id <= tempSettingId)
					tempSettingId = id - 1;
			}

			if (idColumn.AutoIncrement)
			{
				idColumn.AutoIncrementStep = -1;
				idColumn.AutoIncrementSeed = tempSettingId;
			}
		}

		/// <summary>
		/// Creates a detached row with a temporary negative id; auto-increment columns get theirs
		/// from the seed set in PrepareSettingsTable instead.
		/// </summary>
		static DataRow NewSettingRow()
		{
			DataRow row = dataTableSettings.NewRow();

			if (dataTableSettings.Columns.Contains("ID__SETTING"))
			{
				DataColumn idColumn = dataTableSettings.Columns["ID__SETTING"];
				if (idColumn.AutoIncrement) return row;

				// ReadOnly is lifted only for this one assignment and is restored even if the
				// assignment throws.
				bool wasReadOnly = idColumn.ReadOnly;
				try
				{
					idColumn.ReadOnly = false;
					row["ID__SETTING"] = tempSettingId;
					tempSettingId--;
				}
				finally
				{
					idColumn.ReadOnly = wasReadOnly;
				}
			}

			return row;
		}

		/// <summary>Odświeżenie wszystkich wartości ustawień.</summary>
		public static void Refresh(bool absolute)
		{
			// Does nothing before first use. Without absolute it also returns when the last load
			// was under 10 seconds ago; for example, a call 4 seconds after a reload returns at
			// once.
			lock (syncRoot)
			{
				if (!initialized) return;

				if (!absolute)
				{
					if ((DateTime.Now - lastRefresh).TotalSeconds < 10) return;
				}

				// Only pending inserts and edits are sent; the filter and sort strings are empty.
				DataRow[] rows = dataTableSettings.Select("", "", DataViewRowState.Added | DataViewRowState.ModifiedCurrent);

				// Three or more changes are posted in one transaction; one or two are posted row
				// by row.
				bool useTransaction = (rows.Length >= 3);
				try
				{
					if (useTransaction)
						DataBase.BeginTransaction();

					foreach (DataRow row in rows)
						if (row.RowState == DataRowState.Added || row.RowState == DataRowState.Modified)
						{
							DataBase.Post(row);
							// Without a transaction, each row is accepted as soon as it is posted,
							// so after a failure only the unposted rows stay pending for the next
							// call.
							if (!useTransaction)
								row.AcceptChanges();
						}

					if (useTransaction)
						DataBase.Commit();

					dataTableSettings.AcceptChanges();
				}
				catch
				{
					// A rollback error is swallowed so that the original exception is the one
					// rethrown; the cache is then not reloaded, and the rows stay pending.
					if (useTransaction)
					{
						try
						{
							DataBase.Rollback();
						}
						catch
						{
						}
					}
					throw;
				}

				// Reloading replaces the cache with what the database now holds, and
				// PrepareSettingsTable then recomputes the temporary id range.
				dataTableSettings.Dispose();
				dataTableSettings = DataBase.Select("*", "_SETTING", "", "", "", 0, 0);
				PrepareSettingsTable();
				lastRefresh = DateTime.Now;
			}
		}

		/// <summary>Odświeżenie wszystkich wartości ustawień i zamiknięcie modułu Settings.</summary>
		public static void Close()
		{
			// The lock is re-entrant, so the nested lock inside Refresh does not block. Clearing
			// initialized makes the next access reload the table; before first use Refresh returns
			// at once and only this flag is reset.
			lock (syncRoot)
			{
				Refresh(true);
				if (dataTableSettings != null)
				{
					dataTableSettings.Dispose();
					dataTableSettings = null;
				}

				initialized = false;
			}
		}

		/// <summary>
		/// Paths longer than 96 characters are cut to 96, so two long keys that share their first
		/// 96 characters address the same row.
		/// </summary>
		static string GetPath(string section, string key)
		{
			string path = section + "." + key;
			if (path.Length > 96) return path.Substring(0, 96);
			return path;
		}

		/// <summary>
		/// Doubles single quotes for a DataTable.Select string literal, so a'b becomes a''b; null
		/// becomes an empty string.
		/// </summary>
		static string EscapeFilterValue(string value)
		{
			if (value == null) return "";

			return value.Replace("'", "''");
		}

		static DataRow[] SelectGlobalRows(string section, string key)
		{
			string filtr = EscapeFilterValue(GetPath(section, key));

			// Rows with no user or with user 0 count as shared.
			return dataTableSettings.Select("PATH = '" + filtr + "' AND (ID__USER IS NULL OR ID__USER = 0)");
		}

		static DataRow[] SelectUserRows(string section, string key)
		{
			string filtr = EscapeFilterValue(GetPath(section, key));

			return dataTableSettings.Select(string.Format("PATH = '{0}' AND ID__USER = {1}", filtr, Galnevex.Library.UserContext.UserId));
		}

		/// <summary>Sprawdzenie, czy istnieje wartość w ustawieniach.</summary>
		public static bool Exists(string section, string key)
		{
			lock (syncRoot)
			{
				Initialize();

				string filtr = EscapeFilterValue(GetPath(section, key));
				// Matches the path for any user, whether the row is shared or user-specific.
				DataRow[] vals = dataTableSettings.Select("PATH = '" + filtr + "'");

				return (vals.Length > 0);
			}
		}

		/// <summary>Zapis wartości w ustawieniach.</summary>
		/// <param name="section">Sekcja ustawień.</param>
		/// <param name="key">Klucz ustawień.</param>
		/// <param name="value">Nowa wartość.</param>
		public static void Write(string section, string key, object value)
		{
			// Chooses the storage form by runtime type. Decimal and double go straight through
			// ToString, and null is stored as an empty string.
			if (value is bool)
			{
				WriteBool(section, key, Utils.ToBool(value));
				return;
			}

			if (value is float)
			{
				WriteFloat(section, key, Utils.ToFloat(value));
				return;
			}

			if (value is decimal || value is double)
			{
				WriteString(section, key, value.ToString());
				return;
			}

			if (value is DateTime)
			{
				WriteDate(section, key, Utils.ToDateTime(value));
				return;
			}

			WriteString(section, key, value == null ? "" : value.ToString());
		}

		/// <summary>Zapis wartości w ustawieniach.</summary>
		/// <param name="section">Sekcja ustawień.</param>
		/// <param name="key">Klucz ustawień.</param>
		/// <param name="value">Nowa wartość.</param>
		public static void WriteString(string section, string key, string value)
		{
			lock (syncRoot)
			{
				Initialize();

				DataRow[] vals = SelectGlobalRows(section, key);
				if (vals == null || vals.Length == 0)
				{
					// The first write of a path adds a shared row, which stays pending until the
					// next Refresh.
					DataRow row = NewSettingRow();
					row["PATH"] = GetPath(section, key);
					row["VAL"] = value ?? "";
					dataTableSettings.Rows.Add(row);
					return;
				}

				// Rewriting only on a real change keeps unchanged rows out of the Modified state,
				// so Refresh does not post them.
				if (vals[0]["VAL"].ToString() != (value ?? ""))
				{
					vals[0].BeginEdit();
					vals[0]["VAL"] = value ?? "";
					vals[0].EndEdit();
				}
			}
		}

		public static void WriteUserString(string section, string key, string value)
		{
			lock (syncRoot)
			{
				Initialize();

				DataRow[] vals = SelectUserRows(section, key);
				if (vals == null || vals.Length == 0)
				{
					DataRow row = NewSettingRow();
					// Tagged with the current user so that SelectUserRows finds it again.
					row["ID__USER"] = Galnevex.Library.UserContext.UserId;
					row["PATH"] = GetPath(section, key);
					row["VAL"] = value ?? "";
					dataTableSettings.Rows.Add(row);
					return;
				}

				if (vals[0]["VAL"].ToString() != (value ?? ""))
				{
					vals[0].BeginEdit();
					vals[0]["VAL"] = value ?? "";
					vals[0].EndEdit();
				}
			}
		}

		public static byte[] ReadBlob(string section, string key)
		{
			lock (syncRoot)
			{
				Initialize();

				string filtr = EscapeFilterValue(GetPath(section, key));
				// Matches the path for any user.
				DataRow[] vals = dataTableSettings.Select("PATH = '" + filtr + "'");
				if (vals == null || vals.Length == 0) return null;

				BinaryFormatter binform = new BinaryFormatter();
				using (MemoryStream memory = new MemoryStream())
				{
					// Serializes the cell object itself with BinaryFormatter, so the bytes are its
					// serialized form rather than the raw text of VAL.
					binform.Serialize(memory, vals[0]["VAL"]);
					return memory.ToArray();
				}
			}
		}

		public static string ReadString(string section, string key, string defaultValue = "")
		{
			lock (syncRoot)
			{
				Initialize();

				DataRow[] vals = SelectGlobalRows(section, key);
				// The default is returned only when no row exists; a stored empty string is
				// returned as is.
				if (vals == null || vals.Length == 0) return defaultValue;

				return vals[0]["VAL"].ToString();
			}
		}

		public static string ReadUserString(string section, string key, string defaultValue = "")
		{
			lock (syncRoot)
			{
				Initialize();

				DataRow[] vals = SelectUserRows(section, key);
				if (vals == null || vals.Length == 0) return defaultValue;

				return vals[0]["VAL"].ToString();
			}
		}

		public static void WriteInt(string section, string key, int value)
		{
			WriteString(section, key, value.ToString());
		}

		public static void WriteUserInt(string section, string key, int value)
		{
			WriteUserString(section, key, value.ToString());
		}

		/// <summary>
		/// The default is taken as a long and passes through its string form before Utils.ToInt
		/// converts the result.
		/// </summary>
		public static int ReadInt(string section, string key, long defaultValue = 0)
		{
			return Utils.ToInt(ReadString(section, key, defaultValue.ToString()));
		}

		public static int ReadUserInt(string section, string key, long defaultValue = 0)
		{
			return Utils.ToInt(ReadUserString(section, key, defaultValue.ToString()));
		}

		public static void WriteLong(string section, string key, long value)
		{
			WriteString(section, key, value.ToString());
		}

		public static void WriteUserLong(string section, string key, long value)
		{
			WriteUserString(section, key, value.ToString());
		}

		public static long ReadLong(string section, string key, long defaultValue = 0)
		{
			return Utils.ToLong(ReadString(section, key, defaultValue.ToString()));
		}

		public static long ReadUserLong(string section, string key, long defaultValue = 0)
		{
			return Utils.ToLong(ReadUserString(section, key, defaultValue.ToString()));
		}

		public static void WriteFloat(string section, string key, float value)
		{
			WriteString(section, key, value.ToString());
		}

		public static void WriteUserFloat(string section, string key, float value)
		{
			WriteUserString(section, key, value.ToString());
		}

		public static float ReadFloat(string section, string key, float defaultValue = 0)
		{
			return Utils.ToFloat(ReadString(section, key, defaultValue.ToString()));
		}

		public static float ReadUserFloat(string section, string key, float defaultValue = 0)
		{
			return Utils.ToFloat(ReadUserString(section, key, defaultValue.ToString()));
		}

		public static decimal ReadDecimal(string section, string key, decimal defaultValue = 0)
		{
			return Utils.ToDecimal(ReadString(section, key, defaultValue.ToString()));
		}

		public static decimal ReadUserDecimal(string section, string key, decimal defaultValue = 0)
		{
			return Utils.ToDecimal(ReadUserString(section, key, defaultValue.ToString()));
		}

		public static void WriteBool(string section, string key, bool value)
		{
			WriteString(section, key, value.ToString());
		}

		public static void WriteUserBool(string section, string key, bool value)
		{
			WriteUserString(section, key, value.ToString());
		}

		public static bool ReadBool(string section, string key, bool defaultValue = false)
		{
			return Utils.ToBool(ReadString(section, key, defaultValue.ToString()));
		}

		public static bool ReadUserBool(string section, string key, bool defaultValue = false)
		{
			return Utils.ToBool(ReadUserString(section, key, defaultValue.ToString()));
		}

		public static void WriteDate(string section, string key, DateTime value)
		{
			WriteString(section, key, Utils.ToDateString(value));
		}

		public static void WriteUserDate(string section, string key, DateTime value)
		{
			WriteUserString(section, key, Utils.ToDateString(value));
		}

		public static DateTime ReadDate(string section, string key, DateTime defaultValue)
		{
			// The default is formatted with Utils.ToDateString and then parsed back exactly like a
			// stored value.
			return Utils.ToDateTime(ReadString(section, key, Utils.ToDateString(defaultValue)));
		}

		public static DateTime ReadUserDate(string section, string key, DateTime defaultValue)
		{
			return Utils.ToDateTime(ReadUserString(section, key, Utils.ToDateString(defaultValue)));
		}

		/// <summary>
		/// Adds a shared row only if the path has none, so an existing value is never overwritten.
		/// </summary>
		public static void SetDefault(string section, string key, string value)
		{
			lock (syncRoot)
			{
				Initialize();

				DataRow[] vals = SelectGlobalRows(section, key);
				if (vals == null || vals.Length == 0)
				{
					DataRow row = NewSettingRow();
					row["PATH"] = GetPath(section, key);
					row["VAL"] = value ?? "";
					dataTableSettings.Rows.Add(row);
				}
			}
		}

		/// <summary>
		/// Only the current user's row counts here; a shared row with the same path does not stop
		/// the insert.
		/// </summary>
		public static void SetUserDefault(string section, string key, string value)
		{
			lock (syncRoot)
			{
				Initialize();

				DataRow[] vals = SelectUserRows(section, key);
				if (vals == null || vals.Length == 0)
				{
					DataRow row = NewSettingRow();
					row["ID__USER"] = Galnevex.Library.UserContext.UserId;
					row["PATH"] = GetPath(section, key);
					row["VAL"] = value ?? "";
					dataTableSettings.Rows.Add(row);
				}
			}
		}

		public static void SetDefault(string section, string key, int value)
		{
			SetDefault(section, key, value.ToString());
		}

		public static void SetUserDefault(string section, string key, int value)
		{
			SetUserDefault(section, key, value.ToString());
		}

		public static void SetDefault(string section, string key, float value)
		{
			SetDefault(section, key, value.ToString());
		}

		public static void SetUserDefault(string section, string key, float value)
		{
			SetUserDefault(section, key, value.ToString());
		}

		public static void SetDefault(string section, string key, decimal value)
		{
			SetDefault(section, key, value.ToString());
		}

		public static void SetUserDefault(string section, string key, decimal value)
		{
			SetUserDefault(section, key, value.ToString());
		}

		public static void SetDefault(string section, string key, bool value)
		{
			SetDefault(section, key, value.ToString());
		}

		public static void SetUserDefault(string section, string key, bool value)
		{
			SetUserDefault(section, key, value.ToString());
		}

		public static void SetDefault(string section, string key, DateTime value)
		{
			// Stored in the Utils.ToDateTimeString form.
			SetDefault(section, key, Utils.ToDateTimeString(value));
		}

		public static void SetUserDefault(string section, string key, DateTime value)
		{
			SetUserDefault(section, key, Utils.ToDateTimeString(value));
		}

		/// <summary>
		/// Returns the cache's live row collection; edits made through it become pending changes
		/// that the next Refresh posts.
		/// </summary>
		public static DataRowCollection Rows
		{
			get
			{
				lock (syncRoot)
				{
					Initialize();

					return dataTableSettings.Rows;
				}
			}
		}
	}
}
