/*
 * Keeps named binary blobs in the _ATTACHMENT table, each in a row with TABLE_NAME '(STORE)' and
 * FILENAME set to the identity wrapped in parentheses. Reads and writes go straight to the
 * database, using the same filter for every lookup. The file, stream and text helpers all wrap
 * WriteBytes or ReadBytes.
 */
using System;
using System.Data;
using System.IO;
using System.Text;

namespace Galnevex.Library
{
	public class Store
	{
		static string EscapeIdentity(string identity)
		{
			// Quotes are doubled for the filter literal; a null identity matches the name '()'.
			if (identity == null) return "";

			return identity.Replace("'", "''");
		}

		/// <summary>Store exists check</summary>
		public static bool Exists(string identity)
		{
			return DataBase.TopSelect("*", "_ATTACHMENT", "TABLE_NAME = '(STORE)' AND FILENAME = '(" + EscapeIdentity(identity) + ")'", "", "") != null;
		}

		/// <summary>Store a BYTE[]</summary>
		public static void WriteBytes(string identity, byte[] byteArray)
		{
			// Updates the existing row or inserts a new one; DATETIME_CREATE is reset on every
			// write.
			DataRow row = DataBase.TopSelect("*", "_ATTACHMENT", "TABLE_NAME = '(STORE)' AND FILENAME = '(" + EscapeIdentity(identity) + ")'", "", "");
			if (row == null)
				row = DataBase.Insert("_ATTACHMENT", null);
			else
				row.BeginEdit();

			row["TABLE_NAME"] = "(STORE)";
			// Assigned as a column value rather than placed in a filter, so the identity is stored
			// unescaped.
			row["FILENAME"] = "(" + identity + ")";
			row["DATETIME_CREATE"] = DateTime.Now;
			row["DATA"] = byteArray;
			DataBase.Post(row);
		}

		public static void LoadFromFile(string identity, string fileName)
		{
			WriteBytes(identity, File.ReadAllBytes(fileName));
		}

		/// <summary>Read a BLOB value into BYTE[]</summary>
		public static byte[] ReadBytes(string identity)
		{
			DataRow row = DataBase.TopSelect("*", "_ATTACHMENT", "TABLE_NAME = '(STORE)' AND FILENAME = '(" + EscapeIdentity(identity) + ")'", "", "");
			if (row == null) return null;

			return (byte[])row["DATA"];
		}

		public static Stream ReadStream(string identity)
		{
			byte[] bytes = ReadBytes(identity);
			// An empty blob gives null, just like a missing one.
			if (bytes == null || bytes.Length == 0) return null;

			return new MemoryStream(bytes);
		}

		public static string ReadString(string identity)
		{
			// A missing entry gives an empty text.
			return Encoding.UTF8.GetString(ReadBytes(identity) ?? new byte[0]);
		}

		public static void SaveToFile(string identity, string fileName)
		{
			File.WriteAllBytes(fileName, ReadBytes(identity));
		}
	}
}
