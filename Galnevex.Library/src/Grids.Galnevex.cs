/*
 * Lists the attachments of a record and lets the user open one. OpenFile reloads the selected row
 * from the database, writes its DATA bytes to a "temp_" file in the working directory, and
 * launches that file. Any failure along the way is reported as a single error message.
 */
using System;

namespace Galnevex.Library
{
	public class GridAttachment : Grid
	{
		public GridAttachment()
		{
			// Attachments is set on the grid before its table, editor and columns are configured.
			Attachments = true;

			TableName = "_ATTACHMENT";
			Title = "Załączniki";
			ImageFileName = "attachment.png";

			Editor = typeof(EditorAttachment);

			AddColumn("Nazwa pliku", "FILENAME", GridColumnType.LongText);
			AddColumn("Typ pliku", "TYPE", GridColumnType.Text);
			AddColumn("Data pliku", "DATETIME_CREATE", GridColumnType.Date);
			AddColumn("Opis", "DESCRIPTION", GridColumnType.LongText);

			AddOption(OpenFile, "Otwórz", "fileopen.png", "Otwórz załącznik...", "O, Control", "Kliknij, aby otworzyć załącznik...");
		}

		public void OpenFile(object sender, EventArgs e)
		{
			try
			{
				// The whole row is read again by the current Id, since the columns added to this
				// grid do not include DATA.
				System.Data.DataRow DataRow = DataBase.TopSelect("*", TableName, DataFunctions.WhereIdentity(TableName, Id));

				if (DataRow != null && DataRow["DATA"] != null)
				{
					string FileName = "temp_" + System.IO.Path.GetFileName(DataRow["FILENAME"].ToString());

					// An existing temporary file with the same name is overwritten each time an
					// attachment is opened.
					System.IO.File.WriteAllBytes(FileName, (byte[]) DataRow["DATA"]);
					System.Diagnostics.Process.Start(FileName);
				}
			}
			catch (Exception)
			{
			    // Every exception, whether from the query, the cast, the write or the process
			    // start, ends up in this one message.
			    Controller.Error("Nie można otworzyć załącznika.");
			}
		}
	}
}
