/*
 * Lists database backup files and restores a chosen one. BrowserBackups is a read-only list with a
 * restore option, and the actual restore is left to its two subclasses. BrowserLocalBackups reads
 * .zbd files from the configured backup directory, and BrowserRemoteBackups reads its list from a
 * web service. Each subclass restores through its own static delegate, which has to be assigned
 * before a restore runs. EditorBackupManager shows the local list always and the remote one only
 * when the license allows it.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace Galnevex.Library
{
    /// <summary>
    /// Base list shared by local and remote backups. Subclasses supply the rows through Stream and
    /// override Restore.
    /// </summary>
    public class BrowserBackups:Browser
	{
	    public BrowserBackups()
		{
			TableName = "Row";
			Editor = typeof(EditorUser);
			Title = "Użytkownicy";
			ImageFileName = "backup.png";
			SortColumn = "DateTime";
			SortDescending = true;

			AddColumn("ID_Row");
			AddColumn("FileName");
			AddColumn("Data kopii", "DateTime", GridColumnType.DateTime);

			// Under Cocoa the size column is plain text; elsewhere it is a number shown with one
			// decimal place.
			if (Utils.IsCocoa)
			{
				AddColumn("Rozmiar pliku [MB]", "Size", GridColumnType.Text);
			}
			else
			{
				AddColumn("Rozmiar pliku [MB]", "Size", GridColumnType.Float1);
			}

			// Rows can't be inserted or edited here, only deleted or restored.
			IsInsert = false;
			IsUpdate = false;

			AddOption(RestoreClick, "Przywróć", "check.png");
		}

	    private void RestoreClick(object sender, EventArgs e)
		{
			if (SelectedCount == 0)
			{
				Controller.Warning("Brak kopii zapasowych.");
			}
			else if (Controller.QuestionYesNo("Czy na pewno przywrócić zaznaczoną bazę danych?"))
			{
				// A successful restore ends the process with exit code 0 straight after the
				// message, so nothing after this point runs.
				if(Restore())
				{
					Controller.Information("Baza danych została przywrócona. Nastąpi ponowne uruchomienie programu.");

					Environment.Exit(0);
				}
				else
				{
					Controller.Error("Nie można przywrócić bazy danych.");
				}
			}
		}

		/// <summary>
		/// The base list has nothing to restore and reports failure, which makes RestoreClick show
		/// the error message.
		/// </summary>
		protected virtual bool Restore()
		{
			return false;
		}
	}

	public class BrowserLocalBackups:BrowserBackups
	{
		/// <summary>
		/// Static, so every instance of this class shares one restore callback.
		/// </summary>
		private static RestoreDelegate restore;

		/// <summary>
		/// Builds a _Backup XML document with one Row per matching file and hands it to the base
		/// Open as the data source.
		/// </summary>
		public override void Open()
		{
			var Builder = new XMLBuilder();

			Builder.Open("_Backup");

			DirectoryInfo Directory;
			FileInfo[] FilesInfo;

			Directory = new DirectoryInfo(Settings.ReadString("Program", "BackupDirectory", ""));

			// The company name is made into a file name and then a link-style mask. Only files
			// whose names contain this mask are listed.
			string CompanyMask = Utils.ToLink(Utils.ToFileName(Settings.ReadString("DaneFirmy", "NazwaFirmy", "")));

			FilesInfo = Directory.GetFiles();

			long Position = 0;

			foreach (FileInfo FileInfo in FilesInfo)
			{
				// The extension check is case-insensitive, but the mask match is an ordinal,
				// case-sensitive substring search.
				if (FileInfo.Extension.ToLower() == ".zbd" && FileInfo.Name.IndexOf(CompanyMask) >= 0)
				{
					// ID_Row numbers the matching files 1, 2, 3 in the order the directory returns
					// them.
					Position++;

					Builder.Open("Row");
					Builder.Add("ID_Row",  Position, false);
					Builder.Add("FileName", FileInfo.Name, false);
					Builder.Add("DateTime", Utils.ToDateTimeString(FileInfo.CreationTime), false);
					// Bytes are converted to megabytes, so 3,145,728 bytes becomes 3.0.
					Builder.Add("Size", FileInfo.Length / 1024.0 / 1024.0, false);
					Builder.Close("Row");
				}
			}

			Builder.Close("_Backup");

			// When no file matched, an empty root element is supplied so the grid still gets a
			// valid document.
			if (Position > 0)
			{
				Stream = Builder.ToStream();
			}
			else
			{
				Stream = Utils.ToStream("<_Backup></_Backup>");
			}

			base.Open();
		}

		public override void Delete()
		{
			// Deletes the selected file from disk and then rebuilds the whole list from the
			// directory.
			System.IO.File.Delete(Path.Combine(Settings.ReadString("Program", "BackupDirectory", ""), Row["FileName"].ToString()));

			Open();
		}

		public static RestoreDelegate RestoreDelegate
		{
			get
			{
				return restore;
			}

			set
			{
				restore = value;
			}
		}

		protected override bool Restore()
		{
			// The local restore delegate receives the full path in the backup directory.
			return restore.Invoke(Path.Combine(Settings.ReadString("Program", "BackupDirectory", ""), Row["FileName"].ToString()));
		}
	}

	public class BrowserRemoteBackups:BrowserBackups
	{
		private static RestoreDelegate restore;

		private static string NormalizeString(string input)
		{
			if (string.IsNullOrEmpty(input))
				return string.Empty;
			
			string normalized = input.ToUpperInvariant();
			normalized = Regex.Replace(normalized, @"[^A-Z0-9]", "");
			return normalized;
		}

		public override void Open()
		{
			string normalizedMask = Utils.ToLink(Utils.ToFileName(Settings.ReadString("DaneFirmy", "NazwaFirmy", "")));

			// The company mask and the license code are sent as query parameters. The service's
			// response body becomes the grid's XML source unchanged.
			System.IO.Stream ResponseStream = Internet.Get("https://www.earchive-service.example/webservices/earchive?action=list&key=" + License.Code + "&mask=" + normalizedMask);

			Stream = Utils.ToStream(Utils.StreamToString(ResponseStream));

			base.Open();
		}

		public override void Delete()
		{
			// Deletes on the service side and then fetches the list again.
			Internet.Get("https://www.earchive-service.example/webservices/earchive?action=delete&key=" + License.Code + "&filename=" + Row["FileName"]?.ToString());

			Open();
		}


		protected override bool Restore()
		{
			// Unlike the local list, only the file name is passed, with no directory.
			return restore.Invoke(Row["FileName"].ToString());
		}

		public static RestoreDelegate RestoreDelegate
		{
			get
			{
				return restore;
			}

			set
			{
				restore = value;
			}
		}
	}

	public class EditorBackupManager:Editor
	{
		public EditorBackupManager()
		{
			// A missing backup directory aborts the editor before its sections are created.
			if (!Directory.Exists(Settings.ReadString("Program", "BackupDirectory", "")))
			{
				Abort("Wskazany folder nie istnieje.");
			}

			Title = "Kopie zapasowe";
			ImageFileName = "backup.png";

		}

		public override void Create()
		{
			AddSection("Kopie lokalne", new BrowserLocalBackups());

			// The remote e-archive section appears only for licenses with IsArchive set.
			if (License.IsArchive)
			{
				AddSection("E-archiwum", new BrowserRemoteBackups());
			}
		}
	}
}
