/*
 * Holds the cloud synchronization switch and connection values kept in Settings under section
 * "Cloud", plus a cached copy of the _SYNCHRONIZER table. Initialize reads only the Activate flag,
 * and SetConnection stores new values in Settings. Open loads the table and copies the stored
 * values into the fields, so it must run after SetConnection for the fields to reflect new values.
 */
using System;
using System.Data;
using Galnevex.Library;

namespace Galnevex.Library
{
	/// <summary>Synchronizacja z serwerem.</summary>
	public class Synchronizer
	{
		DataTable data;
		bool activate;
		string database;
		string user;
		string password;
		bool logOn;
		DataBase external;
		DateTime lastSynchronize;

		/// <summary>Konstruktor.</summary>
		public Synchronizer()
		{
			data = null;
			external = null;
			activate = false;
			lastSynchronize = new DateTime(2020, 1, 1);
		}

		public void Initialize()
		{
			// A missing Activate value reads as false.
			activate = Settings.ReadBool("Cloud", "Activate");
		}

		/// <summary>Ustawia połączenie z serwerem.</summary>
		public void SetConnection(string user, string password, string database)
		{
			// These writes go to the Settings cache only and reach the database on the next
			// Settings.Refresh. The user and password fields are filled by a later Open, not here.
			activate = true;

			Settings.WriteBool("Cloud", "Activate", true);
			Settings.WriteString("Cloud", "Login", user);
			Settings.WriteString("Cloud", "Password", password);
			Settings.WriteBool("Cloud", "LogOn", true);
		}

		public void Open(bool refresh)
		{
			// With refresh set, the cached table is dropped so it is read again; otherwise an
			// already loaded table is kept.
			if (refresh && data != null) data = null;
			if (data == null) data = DataBase.Select("*", "_SYNCHRONIZER", "", "ID__SYNCHRONIZER", "", 0, 0);

			// Only the digits of the stored DaneFirmy NIP value are kept.
			this.database = Utils.OnlyNumbers(Settings.ReadString("DaneFirmy", "NIP"));
			this.user = Settings.ReadString("Cloud", "Login");
			this.password = Settings.ReadString("Cloud", "Password");
			this.logOn = Settings.ReadBool("Cloud", "LogOn");
		}

		bool Contains(long id)
		{
			return false;
		}

		void AddId(long id)
		{
		}

		void DeleteId(long id)
		{
		}

		public void Post(DataTable dataTable, string application)
		{
		}

		public void Update(string tableName, string where)
		{
		}

		public void Delete(string tableName, string where)
		{
		}

		public void SQLCommand(string sql)
		{
		}

		public void CommitTrans()
		{
		}

		public void RollBackTrans()
		{
		}

		public bool CompareApplications(int app1, int app2)
		{
			return true;
		}

		public void Synchronize(bool compress, bool refresh)
		{
		}

		public void Download()
		{
		}

		public void Upload()
		{
		}

		public string UserStatus(string login, string password, string database)
		{
			return "";
		}

		public void Progress()
		{
		}

		public void CloseProgress()
		{
		}

		public void Lock()
		{
		}

		public void Unlock()
		{
		}
	}
}
