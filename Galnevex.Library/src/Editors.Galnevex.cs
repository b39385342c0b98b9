/*
 * Edits one row of _ATTACHMENT, whose binary content is kept in the DATA column. Loading a file
 * fills the name, type, date and bytes from disk. Opening writes the stored bytes to a temporary
 * file in the working directory and launches it with the system's default handler.
 */
using System;

namespace Galnevex.Library
{
	public class EditorAttachment : Editor
	{
		public EditorAttachment()
		{
			TableName = "_ATTACHMENT";
			DescriptionColumnName = "FILENAME";
			ImageFileName = "attachment.png";
		}

		public override void Create()
		{
			AddSection("Dane podstawowe");
			AddDataField("Plik", "FILENAME", EditorFieldType.File);
			AddDataField("Opis", "DESCRIPTION", EditorFieldType.LongText);
		}

	    /// <summary>
	    /// The columnName argument is not used. The same four columns are filled whichever field
	    /// asked for the load.
	    /// </summary>
	    public override void LoadFromFile(string columnName, string fileName)
		{
			this["FILENAME"].Value = System.IO.Path.GetFileName(fileName);
			// The type is the upper-cased extension without its dot, so "report.pdf" gives "PDF".
			this["TYPE"].Value = System.IO.Path.GetExtension(fileName).TrimStart('.').ToUpper();
			// The stored date is the file's last write time, not its creation time, kept as a
			// yyyy-MM-dd string.
			this["DATETIME_CREATE"].Value = System.IO.File.GetLastWriteTime(fileName).ToString("yyyy-MM-dd");

			// DATA is cleared before the new bytes are assigned.
			this["DATA"].Clear();
			this["DATA"].Value = System.IO.File.ReadAllBytes(fileName);
		}

	    public override void OpenFile(string columnName)
		{
			// When there is no content, nothing is written or launched.
			if(this["DATA"].IsNull)
				return;
				
			// GetFileName drops any directory part, so the temporary file always lands in the
			// working directory with a "temp_" prefix.
			string FileName = "temp_" + System.IO.Path.GetFileName(this["FILENAME"].AsString ?? "");

			System.IO.File.WriteAllBytes(FileName, (byte[])this["DATA"].Value);
			System.Diagnostics.Process.Start(FileName);
		}
	}
}
