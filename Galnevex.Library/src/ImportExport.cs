/*
 * Moves the whole database file into and out of the program. Export either copies the closed
 * database file to an .mdb or .db path, prefixes it with a 258-byte header to make a .zbd archive,
 * or zips it and uploads it together with its MD5 hash to a web service. Import reads a file's
 * first bytes to tell a .zbd archive from a bare Access or SQLite file, checks that the file
 * belongs to this program, and overwrites the current database file. The database is left closed
 * afterwards, so ImportFromDialog restarts the application. The three worker methods catch every
 * exception and report it as an Error status.
 */
using System;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text;

namespace Galnevex.Library
{
    /// <summary>
    /// Obsługa eksportu i importu bazy danych
    /// </summary>
    public class ImportExport
    {
        /// <summary>
        /// Wysyłanie backupu na serwer
        /// </summary>
        public ExportStatus ExportToRemote(string fileName = "")
        {
            if (fileName == "")
            {
                // The default is the automatic backup name, and that file must already exist: a
                // missing one makes the open below throw, and the method returns Error.
                fileName = GetAutoFileName();
            }
            try
            {
                var hash = "";
                using (var fileStream = new FileStream(fileName, FileMode.Open))
                {
                    using (var md5 = MD5.Create())
                    {
                        // The hash is taken over the raw, uncompressed file as 32 lowercase hex
                        // digits with no dashes. Computing it reads the stream to the end, which
                        // is why the stream is rewound before zipping.
                        hash = BitConverter.ToString(md5.ComputeHash(fileStream)).Replace("-", string.Empty).ToLower();
                    }

                    using (MemoryStream backupStream = new MemoryStream())
                    {
                        // The archive holds one entry named after the file. Setting leaveOpen to
                        // true keeps the memory stream usable after the archive is disposed.
                        // Disposing the archive is what writes the zip's closing directory, so the
                        // upload must come after this block.
                        using (var zip = new ZipArchive(backupStream, ZipArchiveMode.Create, true))
                        {
                            using (var zipBackupStream = zip.CreateEntry(Path.GetFileName(fileName)).Open())
                            {
                                fileStream.Seek(0, SeekOrigin.Begin);
                                fileStream.CopyTo(zipBackupStream);
                            }
                        }
                        // Rewinds so the upload sends the zip starting from its first byte.
                        backupStream.Seek(0, SeekOrigin.Begin);
                        // The uploaded name is the original file name plus .zip, and the license
                        // code and hash go in as query values. Only a reply Status of 1 counts as
                        // success.
                        var jsonParser = new JSONParser(Utils.StreamToString(Internet.Put("https://www.service.example/webservices/earchive?action=upload&key=" + License.Code + "&filename=" + Path.GetFileName(fileName) + ".zip&hash=" + hash, backupStream, "", null, "")));
                        if (Utils.ToInt(jsonParser["Status"]) != 1)
                        {
                            return ExportStatus.Error; 
                        }
                    }
                }
            }
            catch (Exception)
            {
                return ExportStatus.Error;
            }
            return ExportStatus.Exported;
        }

        /// <summary>
        /// Eksportowanie bazy danych do pliku
        /// </summary>
        public ExportStatus ExportToFile(string fileName = "")
        {
            if (fileName == "")
            {
                fileName = GetAutoFileName();
            }
            try
            {
                // The extension check is case-sensitive. Any other extension, .ZBD included, skips
                // both branches and still returns Exported without writing a file.
                if (Path.GetExtension(fileName) == ".zbd")
                {
                    // The database is closed so its file can be read whole, then reopened after
                    // writing; the catch reopens it if a failure left it closed.
                    DataBase.Close();

                    // Only bytes 0–2 and 4–7 are set, so byte 3 and bytes 8 to 257 stay zero. The
                    // database image follows at offset 258, which is exactly where ImportFromFile
                    // cuts.
                    var header = new byte[258];
                    var source = File.ReadAllBytes(DataBase.FileName);
                    // The version number is cast to ushort, which keeps only its low 16 bits.
                    // BitConverter writes it in the machine's byte order, so on little-endian
                    // machines 305 gives bytes 49 and 1.
                    var version = BitConverter.GetBytes((ushort)Utils.ToInt(Utils.Version));

                    // Nagłówek jest zapisywany w 258 pierwszych bajtach pliku .zbd

                    // 0, 1, 2 = 'ZBD' - sygnatura pliku
                    header[0] = (byte)'Z';
                    header[1] = (byte)'B';
                    header[2] = (byte)'D';

                    // 3 - rezerwa
                    // 4, 5 = Wersja bazy danych w formacie @ushort
                    header[4] = version[0];
                    header[5] = version[1];

                    // 6, 7 = Litery określające program
                    header[6] = (byte)Main.Subtitle.Substring(0, 1)[0];
                    // The first two characters of Main.Subtitle, each cast to a byte, mark the
                    // program; ImportFromFile compares them with the same two characters. A
                    // subtitle shorter than two characters throws, which ends as Error.
                    header[7] = (byte)Main.Subtitle.Substring(1, 1)[0];

                    // Tworzenie katalogu dla zapisu pliku
                    var directory = Path.GetDirectoryName(fileName);
                    if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
                    {
                        Directory.CreateDirectory(directory);
                    }

                    // Zapis pliku
                    var target = new FileStream(fileName, FileMode.Create);
                    // FileMode.Create above overwrites any existing file of that name. The header
                    // is written first, then the whole database image.
                    target.Write(header, 0, header.Length);
                    target.Write(source, 0, source.Length);
                    target.Close();
                    DataBase.Open(DataBase.FileName);
                }
                else if (Path.GetExtension(fileName) == ".mdb" || Path.GetExtension(fileName) == ".db")
                {
                    DataBase.Close();
                    // File.Copy without overwrite throws if the target already exists; the catch
                    // reopens the database and returns Error.
                    File.Copy(DataBase.FileName, fileName);
                    DataBase.Open(DataBase.FileName);
                }
            }
            catch (Exception)
            {
                // A failure can happen while the database is closed, so it is reopened here before
                // Error is reported.
                if (!DataBase.Active)
                {
                    DataBase.Open(DataBase.FileName);
                }
                return ExportStatus.Error;
            }
            return ExportStatus.Exported;
        }

        // Pełna nazwa pliku kopii zapasowej z domyślnej lokalizacji
        public string GetAutoFileName()
        {
            // Example: subtitle S and company C give "S kopia danych dla C z dnia" followed by the
            // current time, passed through Utils.ToFileName, with .zbd appended, placed in the
            // BackupDirectory setting. If that setting is empty, the name is relative to the
            // working directory.
            return Path.Combine(Settings.ReadString("Program", "BackupDirectory", ""), Utils.ToFileName(Main.Subtitle + " kopia danych dla " + Settings.ReadString("DaneFirmy", "NazwaFirmy", "") + " z dnia " + Utils.ToDateTimeString(DateTime.Now)) + ".zbd");
        }

        /// <summary>
        /// Importowanie pliku do bazy danych
        /// </summary>
        public ImportStatus ImportFromFile(string fileName)
        {
            try
            {
                // Only the first 64 bytes are examined. That covers the ZBD marker and program
                // letters of an archive, as well as the signature text at the start of a bare
                // Access or SQLite file.
                var header = new byte[64];
                var source = new FileStream(fileName, FileMode.Open);
                source.Read(header, 0, header.Length);
                source.Close();

                var text = Encoding.ASCII.GetString(header);
                // ZBD anywhere in those bytes marks an archive, and the program letters are then
                // read from offsets 6 and 7, where ExportToFile wrote them.
                if (text.IndexOf("ZBD") >= 0)
                {
                    // Sprawdzenie, czy plik pochodzi z tego samego programu
                    if (Encoding.ASCII.GetString(header, 6, 2) != Main.Subtitle.Substring(0, 2))
                    {
                        Controller.Error("Baza danych nie pochodzi z aplikacji \"" + Main.Subtitle + "\"");
                        return ImportStatus.Canceled;
                    }

                    // Sprawdzenie, czy wybrany format pliku bazy danych jest akceptowalny przez wersję pracującą na Macu

                    if(Utils.IsCocoa && text.IndexOf("Standard Jet DB") >= 0)
                    {
                        Controller.Error("Baza danych nie jest zachowana w formacie akceptowalnym przez wersję programu pod system Apple macOS. Aby przenieść bazę danych z systemu Windows do macOS wyeksportuj bazę z programu " + Main.Subtitle + " w wersji dla Windows jako typ pliku \"Sqlite (*.db)\".");
                        return ImportStatus.Canceled;
                    }

                    // Automatyczny eksport bieżącej bazy danych
                    if (new ImportExport().ExportToFile() != ExportStatus.Exported)
                    {
                        return ImportStatus.Error;
                    }

                    // Tworzenie tymczasowego pliku
                    var source1 = File.ReadAllBytes(fileName);
                    // The 258-byte header is dropped and the rest is written over the current
                    // database file. A file shorter than the header makes the array size negative,
                    // which throws and gives Error.
                    var destination1 = new byte[source1.Length - 258];
                    Buffer.BlockCopy(source1, 258, destination1, 0, source1.Length - 258);
                    DataBase.Close();
                    File.WriteAllBytes(DataBase.FileName, destination1);
                }
                else if (text.IndexOf("Standard Jet DB") >= 0 && Utils.IsWinForms)  // Import dla Windows z pliku mdb
                {
                    // Bare Access files are accepted only on WinForms and bare SQLite files only
                    // elsewhere; any other combination reaches the final Error.
                    File.Copy(fileName, "temp.mdb", true);
                    // A separate driver instance reads the Program.Name setting from the chosen
                    // file. It must equal this process's friendly name; otherwise the method
                    // returns Error without touching the current database.
                    var dataBaseDriver = DataBase.GetNewInstance();
                    dataBaseDriver.Open(fileName);
                    var item = dataBaseDriver.SimpleSelect("VAL", "_SETTING", "PATH = 'Program.Name'", "", "").ToString();
                    dataBaseDriver.Close();
                    File.Delete("temp.mdb");

                    // Import z tego samego programu
                    if (item == AppDomain.CurrentDomain.FriendlyName)
                    {
                        // A matching file replaces the current database file outright, with no
                        // automatic backup taken first.
                        DataBase.Close();
                        File.Copy(fileName, DataBase.FileName, true);
                    }
                    else
                    {
                        return ImportStatus.Error;
                    }
                }
                else if (text.IndexOf("SQLite format 3") >= 0 && !Utils.IsWinForms)  // Import dla macOS z pliku db
                {
                    // Same check as in the Access branch, but the temporary copy is kept in the
                    // program folder.
                    File.Copy(fileName, Utils.CurrentPath + "temp.db", true);
                    var dataBaseDriver = DataBase.GetNewInstance();
                    dataBaseDriver.Open(fileName);
                    var item = dataBaseDriver.SimpleSelect("VAL", "_SETTING", "PATH = 'Program.Name'", "", "").ToString();
                    dataBaseDriver.Close();
                    File.Delete(Utils.CurrentPath + "temp.db");

                    // Import z tego samego programu
                    if (item == AppDomain.CurrentDomain.FriendlyName)
                    {
                        DataBase.Close();
                        File.Copy(fileName, DataBase.FileName, true);
                    }
                    else
                    {
                        return ImportStatus.Error;
                    }
                }
                else
                {
                    return ImportStatus.Error;
                }
            }
            catch (Exception)
            {
                return ImportStatus.Error;
            }
            return ImportStatus.Imported;
        }

        // Importowanie bazy danych z pliku wskazanego w oknie dialogowym
        public void ImportFromDialog()
        {
            string fileName;
            if (Utils.IsWinForms)
            {
                // The dialog offers archives plus the platform's own bare format, matching what
                // ImportFromFile accepts on that platform.
                fileName = Controller.OpenFileBox("Import bazy danych", "Zarchiwizowana Baza Danych (*.zbd)|*.zbd|Microsoft Database Engine (*.mdb)|*.mdb|Wszystkie pliki (*.*)|*.*", "mdb");
            }
            else
            {
                fileName = Controller.OpenFileBox("Import bazy danych", "Zarchiwizowana Baza Danych (*.zbd)|*.zbd|SQLite (*.db)|*.db|Wszystkie pliki (*.*)|*.*", "db");
            }
            if (fileName.Length > 0)
            {
                var result = ImportFromFile(fileName);
                if (result == ImportStatus.Imported)
                {
                    // After a successful import the database stays closed, so the program launches
                    // a new copy of itself by its friendly name and exits this process.
                    Controller.Information("Baza danych została zaimportowana. Nastąpi zamknięcie i ponowne uruchomienie aplikacji.");
                    Process.Start(AppDomain.CurrentDomain.FriendlyName);
                    Environment.Exit(0);
                }
                // Canceled shows no message here because ImportFromFile has already shown the
                // reason.
                if (result == ImportStatus.Error)
                {
                    Controller.Error("Wystąpił błąd podczas importu bazy danych.");
                }
            }
        }

        // Eksportowanie bazy danych z pliku wskazanego w oknie dialogowym
        public void ExportFromDialog()
        {
            string fileName;
            if (Utils.IsWinForms)
            {
                fileName = Controller.SaveFileBox("Import bazy danych", "Zarchiwizowana Baza Danych (*.zbd)|*.zbd|Microsoft Database Engine (*.mdb)|*.mdb|Wszystkie pliki (*.*)|*.*", "mdb");
            }
            else
            {
                fileName = Controller.SaveFileBox("Import bazy danych", "Zarchiwizowana Baza Danych (*.zbd)|*.zbd|SQLite (*.db)|*.db|Wszystkie pliki (*.*)|*.*", "db");
            }
            if (fileName.Length > 0)
            {
                // Only Exported and Error are handled. The output format follows the extension
                // returned by the dialog, as decided inside ExportToFile.
                switch (ExportToFile(fileName))
                {
                    case ExportStatus.Exported:
                        Controller.Information("Baza danych została wyeksportowana.");
                        break;
                    case ExportStatus.Error:
                        Controller.Error("Wystąpił błąd podczas eksportu bazy danych.");
                        break;
                }
            }
        }
    }
}
