/*
 * Contains the static database facade and the abstract driver it forwards to, along with an
 * in-process clipboard that copies rows together with their child rows. DataBase holds one static
 * DataBaseDriver, which has to be assigned before any other call, and most DataBase methods just
 * delegate to it. Table relationships are read from the driver's DataSet: Clone follows them to
 * copy child rows, and DeleteCascade follows them to remove them. Clipboard only records a table
 * name, row ids and whether the operation was a copy or a cut. Paste then does the work through
 * Clone and, for a cut, DeleteCascade.
 */
using System;
using System.Data;
using System.Linq;

namespace Galnevex.Library
{
	/// <summary>
	/// All state is static, so there is one clipboard for the whole process. Each Copy or Cut
	/// replaces whatever was held before.
	/// </summary>
	public class Clipboard
	{
		private static string tableName;
		private static System.Collections.ObjectModel.Collection<long> identities;
		private static ClipboardMethod clipboardMethod;
		/// <summary>
		/// True until the first Copy or Cut. It is set back to true after pasting a cut.
		/// </summary>
		private static bool isEmpty = true;

		/// <summary>
		/// Set by every row Clone inserts, including child rows copied in recursion. After a paste
		/// it therefore holds the id of the last row written at any level.
		/// </summary>
		private static long lastInsertedId;

		public static void Copy(string tableName, long identity)
		{
			Clipboard.tableName = tableName;
			identities = new System.Collections.ObjectModel.Collection<long>();
			identities.Add(identity);
			clipboardMethod = ClipboardMethod.Copy;

			isEmpty = false;
		}

		public static void Copy(string tableName, System.Collections.ObjectModel.Collection<DataRow> selectedRows)
		{
			Clipboard.tableName = tableName;
			identities = new System.Collections.ObjectModel.Collection<long>();

			foreach (DataRow DataRow in selectedRows)
			{
				// The first column of each row is taken to be its identity.
				identities.Add(Utils.ToLong(DataRow[0]));
			}

			clipboardMethod = ClipboardMethod.Copy;

			isEmpty = false;
		}

		public static void Copy(string tableName, DataRowCollection dataRows)
		{
			Clipboard.tableName = tableName;
			identities = new System.Collections.ObjectModel.Collection<long>();

			foreach (DataRow DataRow in dataRows)
			{
				identities.Add(Utils.ToLong(DataRow[0]));
			}

			clipboardMethod = ClipboardMethod.Copy;

			isEmpty = false;
		}

		public static void Cut(string tableName, long identity)
		{
			Clipboard.tableName = tableName;
			identities = new System.Collections.ObjectModel.Collection<long>();
			identities.Add(identity);
			clipboardMethod = ClipboardMethod.Cut;

			isEmpty = false;
		}

		public static void Cut(string tableName, System.Collections.ObjectModel.Collection<DataRow> selectedRows)
		{
			Clipboard.tableName = tableName;
			identities = new System.Collections.ObjectModel.Collection<long>();

			foreach (DataRow DataRow in selectedRows)
			{
				identities.Add(Utils.ToLong(DataRow[0]));
			}

			clipboardMethod = ClipboardMethod.Cut;

			isEmpty = false;
		}

		/// <summary>
		/// Copies the rows selected by id into tableName and then recurses into every child
		/// relation of tableName found in the DataSet. When replace and subTable are both set, id
		/// is a parent key: the rows read are the children of that parent, and each copy gets newId
		/// in the parent-identity column. When only replace is set, the single row is copied and
		/// its subTableName identity column is pointed at newId, which moves the copy under another
		/// master. Returns the first-column id of the last row inserted, or 0 if nothing was
		/// selected.
		/// </summary>
		public static long Clone(string tableName, long id, bool replace = false, bool subTable = false, string subTableName = "", long newId = 0, string excludedTables = "")
		{
			System.Collections.IEnumerator TablesEnumerator;
			DataTable MasterTable;
			DataTable DataTable;
			System.Collections.IEnumerator DataRowsEnumerator;
			System.Collections.IEnumerator ParentRelationsEnumerator;
			DataRow DataRow;
			DataRow NewDataRow;
			DataRelation DataRelation;
			long ClonedId = 0;

			if (replace && subTable)
			{
				DataTable = DataBase.Select("*", tableName, DataFunctions.WhereIdentity(subTableName, id));
			}
			else
			{
				DataTable = DataBase.Select("*", tableName, DataFunctions.WhereIdentity(tableName, id));
			}

			DataRowsEnumerator = DataTable.Rows.GetEnumerator();

			while (DataRowsEnumerator.MoveNext())
			{
				DataRow = (DataRow)DataRowsEnumerator.Current;

				NewDataRow = DataBase.Insert(tableName, delegate (DataRow newDataRow)
				{
					foreach (DataColumn DataColumn in DataTable.Columns)
					{
						// The identity column is left out so that Insert can assign a new id.
						if (DataColumn.ColumnName != DataFunctions.Identity(tableName))
						{
							newDataRow[DataColumn.ColumnName] = DataRow[DataColumn.ColumnName];
						}
					}

					if (replace)
					{
						newDataRow[DataFunctions.Identity(subTableName)] = newId;
					}
				});

				DataBase.Post(NewDataRow);

				lastInsertedId = Utils.ToLong(NewDataRow[0]);

				// The list is wrapped in commas and its spaces are removed. For example "A, B"
				// becomes ",A,B,", so the check below matches ",B," exactly and not a table whose
				// name merely contains B.
				excludedTables = "," + excludedTables.Replace(" ", "") + ",";

				ClonedId = Utils.ToLong(NewDataRow[0]);

				TablesEnumerator = DataBase.DataSet.Tables.GetEnumerator();

				while (TablesEnumerator.MoveNext())
				{
					MasterTable = (DataTable)TablesEnumerator.Current;

					// Only relations where this table is the parent are followed. Child tables
					// named in excludedTables are skipped along with all of their own descendants.
					if (MasterTable.TableName == tableName)
					{
                        ParentRelationsEnumerator = MasterTable.ChildRelations.GetEnumerator();

						while (ParentRelationsEnumerator.MoveNext())
						{
							DataRelation = (DataRelation)ParentRelationsEnumerator.Current;

							if (excludedTables.IndexOf("," + DataRelation.ChildTable.TableName + ",") < 0)
							{
								// The source row's id is passed, so children are read from the
								// source row, not the copy.
								Clone(DataRelation.ChildTable.TableName, Utils.ToLong(DataRow[0]), true, true, tableName, Utils.ToLong(NewDataRow[0]), excludedTables);
							}
						}
					}
				}
			}

			return ClonedId;
		}

        /// <summary>
        /// Pastes the held ids into tableName. If the held table name differs, nothing happens and
        /// null is returned. With a masterTableName, each copy is attached to filterId as its
        /// master.
        /// </summary>
        public static System.Collections.ObjectModel.Collection<long> Paste(string tableName, string masterTableName = null, long filterId = 0, string excludedTables = "")
		{
			var NewIdentities = new System.Collections.ObjectModel.Collection<long>();
			if (Clipboard.tableName != tableName)
			{
				return null;
			}

			// A transaction is opened only for multi-row pastes. A single-row paste runs without
			// one.
			if (identities.Count > 1)
			{
				DataBase.BeginTransaction();
			}

			// Ids are processed in ascending order, so the returned ids follow the source ids'
			// order and not the order they were selected in.
			foreach(long Id in from id1 in identities orderby id1 select id1)
			{
				if (masterTableName == null || masterTableName.Length == 0)
				{
					NewIdentities.Add(Clone(tableName, Id, false, false, "", 0, excludedTables));
				}
				else
				{
					NewIdentities.Add(Clone(tableName, Id, true, false, masterTableName, filterId, excludedTables));
				}

				// For a cut, each source row is deleted right after its copy is made, and the
				// clipboard is marked empty.
				if (clipboardMethod == ClipboardMethod.Cut)
				{
					DataBase.DeleteCascade(tableName, Id);
					isEmpty = true;
				}
			}

			if (identities.Count > 1)
			{
				DataBase.Commit();
			}

			return NewIdentities;
		}

		public static bool IsEmpty
		{
			get
			{
				return isEmpty;
			}
		}

		public static long LastInsertedId
		{
			get
			{
				return lastInsertedId;
			}
		}
	}

	/// <summary>
	/// Static entry point used throughout the library. It delegates to the driver held in
	/// dataBaseDriver and keeps the current file name for Rename.
	/// </summary>
	public class DataBase
	{
		private static string fileName;
		private static DataBaseDriver dataBaseDriver;
		private static long insertCount;

		public static void Open(string fileName)
		{
			DataBase.fileName = fileName;

			dataBaseDriver.Open(fileName);
		}

	    public static void Rename(string fileName)
		{
			string NewFileName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(DataBase.fileName), fileName);

			// The driver is closed before the move, and the database is reopened under the new
			// name afterwards. The new file stays in the same directory as the old one.
			Close();

			System.IO.File.Move(DataBase.fileName, NewFileName);

			DataBase.fileName = NewFileName;

			Open(NewFileName);
		}

	    public static void CreateDataSet()
        {
			dataBaseDriver.CreateDataSet();
        }

		public static void Close()
		{
			dataBaseDriver.Close();
		}

		public static void BeginTransaction()
		{
			dataBaseDriver.BeginTransaction();
		}

		public static void Commit()
		{
			dataBaseDriver.Commit();
		}

		public static void Rollback()
		{
			dataBaseDriver.Rollback();
		}

		public static bool IsTransaction()
		{
			return dataBaseDriver.IsTransaction();
		}

		public static void Command(string sql)
		{
			dataBaseDriver.Command(sql);
		}


		public static DataTable Select(string query)
		{
			return dataBaseDriver.Select(query);
		}

		public static DataTable Select(string fields, string from, string where = "", string orderBy = "", string groupBy = "", int limit = 0, int offset = 0)
		{
			return dataBaseDriver.Select(fields, from, where, orderBy, groupBy, limit, offset);
		}

		public static DataRow TopSelect(string fields, string from, string where = "", string orderBy = "", string groupBy = "")
		{
			return dataBaseDriver.TopSelect(fields, from, where, orderBy, groupBy);
		}

		public static object SimpleSelect(string field, string from, string where = "", string orderBy = "", string groupBy = "")
		{
			return dataBaseDriver.SimpleSelect(field, from, where, orderBy, groupBy);
		}


		public static void Delete(string tableName, string where = "")
		{
			dataBaseDriver.Delete(tableName, where);
		}

	    public static void Delete(string tableName, long id)
		{
		    Delete(tableName, DataFunctions.WhereIdentity(tableName, id));
		}

		public static void DeleteCascade(string tableName, long id)
		{
			// Looks the table up in the DataSet and clears the matching rows in each direct child
			// table, then deletes the row itself. Rows of children's children are not visited by
			// this loop.
			foreach (DataTable DataTable in DataSet.Tables)
			{
				if (DataTable.TableName == tableName)
				{
					foreach (DataRelation DataRelation in DataTable.ChildRelations)
					{
						// Child rows are matched on a column named after the parent's identity, so
						// each child table must carry that column.
						Delete(DataRelation.ChildTable.TableName, DataFunctions.WhereIdentity(tableName, id));
					}

				    break;
				}
			}

			Delete(tableName, id);
		}


		public static DataRow Insert(DataTable dataTable, SetDataRowDelegate setDataRow = null)
		{
			return dataBaseDriver.Insert(dataTable, setDataRow);
		}

		public static DataRow Insert(string tableName, SetDataRowDelegate setDataRow = null)
		{
			return dataBaseDriver.Insert(tableName, setDataRow);
		}


		public static DataRow Update(string table, long id)
		{
			return dataBaseDriver.Update(table, id);
		}


		public static void Post(DataRow dataRow)
		{
			dataBaseDriver.Post(dataRow);
		}

	    public static long GetId()
		{
			// The counter is static and grows for the life of the process. It keeps ids made
			// within the same tick or minute apart from one another.
			insertCount++;

			if (DataBaseEngine == DataBaseEngine.SQLite)
			{
				// For SQLite the id is the current tick count plus the counter, so two calls in
				// the same tick still differ.
				return DateTime.Now.Ticks + insertCount;
			}
			else
			{
				DateTime dt = DateTime.Now;

				// Otherwise the id is a count of minutes since a fixed base year, multiplied by
				// 1000, plus the counter modulo 1000. With the counter at 1234 the last three
				// digits are 234, so ids only stay distinct for up to 1000 calls within one
				// minute.
				return ((dt.Year - 2022) * 365 * 24 * 60 + dt.DayOfYear * 24 * 60 + dt.Hour * 60 + dt.Minute) * 1000L + insertCount % 1000;
			}
		}

		public static bool Active
		{
			get
			{
				return dataBaseDriver.IsActive();
			}
		}

		public static DataBaseDriver DataBaseDriver
		{
			get
			{
				return dataBaseDriver;
			}

			set
			{
				dataBaseDriver = value;
			}
		}

		public static DataSet DataSet
		{
			get
			{
				return dataBaseDriver.DataSet;
			}
		}

		public static string FileName
		{
			get
			{
				return fileName;
			}
		}

		public static DataBaseEngine DataBaseEngine
		{
			get
			{
				return dataBaseDriver.GetDataBaseEngine();
			}
		}

		public static DataBaseDriver GetNewInstance()
		{
			return dataBaseDriver.GetNewInstance();
		}
	}

	/// <summary>
	/// Base class for concrete storage engines. It owns the DataSet that holds table and relation
	/// metadata, and it records the name passed to Open.
	/// </summary>
	public abstract class DataBaseDriver
	{
		protected DataSet dataSet;

		private string dataBaseName;

		public DataBaseDriver()
		{
			// Every driver starts with an empty DataSet, so the DataSet property is never null
			// after construction.
			ClearDataSet();
		}

	    public virtual void Open(string dataBaseName)
		{
			this.dataBaseName = dataBaseName;
		}

		public virtual void Close()
		{
			// Close forgets the name, so DataBaseName is empty until the next Open.
			dataBaseName = "";
		}

		public abstract bool IsActive();

		public abstract void CreateDataSet();

		public abstract void BeginTransaction();

		public abstract void Commit();

		public abstract void Rollback();

		public abstract bool IsTransaction();

		public abstract void Command(string sql);

		public abstract DataTable Select(string query);

		public abstract DataTable Select(string fields, string from, string where = "", string orderBy = "", string groupBy = "", int limit = 0, int offset = 0);

		public abstract DataRow TopSelect(string fields, string from, string where = "", string orderBy = "", string groupBy = "");

		public abstract object SimpleSelect(string field, string from, string where = "", string orderBy = "", string groupBy = "");

		public abstract void Delete(string tableName, string where = "");

		public void Delete(string tableName, long id)
		{
		    this.Delete(tableName, DataFunctions.WhereIdentity(tableName, id));
		}

		public abstract DataRow Insert(DataTable dataTable, SetDataRowDelegate setDataRow = null);

		public abstract DataRow Insert(string table, SetDataRowDelegate setDataRow = null);

		public abstract DataRow Update(string table, long id);

		public abstract void Post(DataRow dataRow);

		public void ClearDataSet()
		{
			// Constraints are off, so rows can be loaded into the DataSet without relation or key
			// checks failing.
			dataSet = new DataSet()
			{
				EnforceConstraints = false
			};
		}

		public abstract DataBaseEngine GetDataBaseEngine();

		public DataBaseDriver GetNewInstance()
		{
		    // Creates another driver of the same concrete type through reflection. The subclass
		    // therefore needs a public parameterless constructor.
		    return GetType().GetConstructor(Type.EmptyTypes).Invoke(null) as DataBaseDriver;
		}

		public string DataBaseName
		{
			get
			{
				return dataBaseName;
			}
		}

		public DataSet DataSet
		{
			get
			{
				return dataSet;
			}
		}
	}

	/// <summary>
	/// Immutable description of one database file. ToString returns the display name, which is what
	/// list controls show.
	/// </summary>
	public class DataBaseItem
	{
		private string fileName;
		private string name;
		private DateTime dateTime;

	    public DataBaseItem(string fileName, string name, DateTime dateTime)
		{
			this.fileName = fileName;
			this.name = name;
			this.dateTime = dateTime;
		}

		public string FileName
		{
			get
			{
				return this.fileName;
			}
		}

		public string Name
		{
			get
			{
				return this.name;
			}
		}

        public DateTime DateTime
        {
            get
            {
                return this.dateTime;
            }
        }


        public override string ToString()
		{
			return this.name;
		}
	}
}
