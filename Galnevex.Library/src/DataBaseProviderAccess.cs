using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;

namespace Galnevex.Library
{
	/// <summary>
	/// Driver of an Access .mdb file through the Windows ODBC driver "Microsoft Access Driver
	/// (*.mdb)", as ConnectionConfig and ImportExport connect; the database name given to Open is
	/// the file. The SQL is Access's own, so it runs as written. It needs Windows.
	/// </summary>
	public class DataBaseProviderAccess : DataBaseProviderMySQL
	{
		protected override DbConnection CreateConnection(string dataBaseName)
		{
			return new OdbcConnection("Driver={Microsoft Access Driver (*.mdb)};DBQ=" + dataBaseName);
		}

		protected override DbDataAdapter CreateAdapter(DbCommand command)
		{
			return new OdbcDataAdapter((OdbcCommand)command);
		}

		/// <summary>The Access driver binds parameters by position.</summary>
		protected override string ParameterName(int index)
		{
			return "?";
		}

		public override DataBaseEngine GetDataBaseEngine()
		{
			return DataBaseEngine.Access;
		}

		protected override IEnumerable<string> TableNames()
		{
			var names = new List<string>();
			foreach (DataRow row in ((OdbcConnection)connection).GetSchema(OdbcMetaDataCollectionNames.Tables).Rows)
			{
				if (row["TABLE_TYPE"].ToString() == "TABLE")
				{
					names.Add(row["TABLE_NAME"].ToString());
				}
			}
			return names;
		}

		protected override string ToDialect(string sql)
		{
			return sql;
		}

		protected override string Top(int limit)
		{
			return limit > 0 ? "TOP " + limit + " " : "";
		}

		protected override string Limit(int limit, int offset)
		{
			return "";
		}
	}
}
