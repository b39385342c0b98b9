/*
 * Keeps a process-wide view of the program's database files and how to reach them.
 * DetectDataBaseEngine reads connection.xml to pick the engine, and the engine and platform then
 * pick the file extension. CreateDataBasesList scans the program folder for files with that
 * extension, skips the template, and stores the rest in a static array. Every list property and
 * lookup reads that array, so DetectDataBaseEngine must run before CreateDataBasesList, and
 * CreateDataBasesList before any of them; otherwise the array is still null and they throw.
 * SingleDataBaseNameIn works out the single database a program folder should open, as either a
 * MySQL connection string or a file path.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Galnevex.Library
{
    /// <summary>
    /// Obsługa baz danych
    /// </summary>
    public class DataBaseManager
    {
        // Lista baz danych
        private static DataBaseItem[] dataBaseItems;

        // Silnik bazy danych
        private static DataBaseEngine dataBaseEngine;

        // Wykrywanie rodzaju silnika bazy danych
        public static void DetectDataBaseEngine()
        {
            // The engine falls through to Access when connection.xml is missing, when it has no
            // ConnectionConfig part, or when Method is not exactly Remote or Cloud (the comparison
            // is case-sensitive). This method never chooses SQLite.
            var fileName = Path.Combine(Utils.CurrentPath, "connection.xml");
            if (File.Exists(fileName))
            {
                var xmlParser = new XMLParser();
                xmlParser.Load(fileName);
                if (xmlParser.GetNextPart("ConnectionConfig"))
                {
                    var method = xmlParser["Method"].ToString();
                    if (method == "Remote" || method == "Cloud")
                    {
                        dataBaseEngine = DataBaseEngine.MySQL;
                        return;
                    }
                }
            }
            dataBaseEngine = DataBaseEngine.Access;
        }

        // Tworzenie listy baz danych
        public static void CreateDataBasesList()
        {
            // The pattern follows Extension, so the engine must already be detected. The template
            // is dropped by exact string comparison, which matches only when TemplateFileName is
            // built the same way as the paths returned here.
            var files = Directory.GetFiles(Utils.CurrentPath, "*." + Extension);
            var list = new List<DataBaseItem>();
            foreach (var file in files)
            {
                if (file != TemplateFileName)
                {
                    // Each item keeps the full path, the name without extension and the last write
                    // time, which LastUsedDataBase compares later.
                    list.Add(new DataBaseItem(file, Path.GetFileNameWithoutExtension(file), File.GetLastWriteTime(file)));
                }
            }
            // The previous list is replaced completely; a folder with no matching files gives an
            // empty array rather than null.
            dataBaseItems = list.ToArray();
        }

        // Rozszerzenie baz danych, ma znaczenie tylko dla silnika SQLite.
        public static string Extension
        {
            get
            {
                // MySQL on a WinForms build still yields mdb, so the scans look for .mdb files; on
                // a Cocoa build every engine gives db.
                if (dataBaseEngine == DataBaseEngine.SQLite || Utils.IsCocoa)
                {
                    return "db";
                }
                return "mdb";
            }
        }

        // Lista baz danych
        public static DataBaseItem[] DataBaseItems
        {
            get
            {
                return dataBaseItems;
            }
        }

        // Lista baz danych w formacie dla pola TListSelect
        public static System.Collections.ObjectModel.Collection<DataFieldListItem> DataBaseListItems{
            get{
                var items = new System.Collections.ObjectModel.Collection<DataFieldListItem>();
                // A new collection is built on every read, pairing each full path as the value
                // with the bare name as the text.
                foreach (var dataBaseItem in DataBaseItems)
                {
                    items.Add(new DataFieldListItem(dataBaseItem.FileName, dataBaseItem.Name));
                }
                return items;
            }
        }

        // Ostatnia używana baza danych
        public static DataBaseItem LastUsedDataBase
        {
            get
            {
                // Only files written after this start point can be chosen; if none qualify, the
                // result is null.
                var date = new DateTime(2000, 1, 1);
                DataBaseItem item = null;
                foreach (var dataBaseItem in dataBaseItems)
                {
                    // The comparison is strict, so of two equally dated items the first one is
                    // kept. For example, items written at t1 and at a later t2 give the t2 item.
                    if (dataBaseItem.DateTime > date)
                    {
                        date = dataBaseItem.DateTime;
                        item = dataBaseItem;
                    }
                }
                return item;
            }
        }

        // Obecna używana baza danych
        public static DataBaseItem CurrentDataBase
        {
            get
            {
                foreach (var dataBaseItem in dataBaseItems)
                {
                    // Only file names are compared, case-sensitively, so a file with the same name
                    // in another folder still counts as the current one.
                    if (Path.GetFileName(dataBaseItem.FileName) == Path.GetFileName(DataBase.FileName))
                    {
                        return dataBaseItem;
                    }
                }
                return null;
            }
        }

        // Sprawdzenie, czy baza o wskazanej nazwie w postaci zarówno pełnej ścieżki do pliku bazy danych
        // jak i jej nazwy istnieje
        public static bool DataBaseExists(string name)
        {
            foreach (var dataBaseItem in dataBaseItems)
            {
                // Names match regardless of letter case and file names match exactly. So the bare
                // name "shop" finds Shop.mdb, and so does any path that ends in Shop.mdb.
                if (dataBaseItem.Name.ToUpper() == name.ToUpper() ||
                Path.GetFileName(dataBaseItem.FileName) == Path.GetFileName(name))
                {
                    return true;
                }
            }
            return false;
        }

        // Pobieranie elementu bazy danych
        public static DataBaseItem GetDataBaseItem(string name)
        {
            foreach (var dataBaseItem in dataBaseItems)
            {
                // Unlike DataBaseExists, this match is exact and case-sensitive and looks only at
                // the bare name; no match gives null.
                if (dataBaseItem.Name == name)
                {
                    return dataBaseItem;
                }
            }
            return null;
        }

        // Liczba baz danych
        public static int Count
        {
            get
            {
                return dataBaseItems.Length;
            }
        }

        // Silnik bazy danych
        public static DataBaseEngine DataBaseEngine
        {
            get
            {
                return dataBaseEngine;
            }
        }

        // Pełna nazwa pliku wzorcowej bazy danych
        public static string TemplateFileName
        {
            get
            {
                if (Utils.IsCocoa)
                {
                    // On Cocoa the template sits in the bundle resources under the working
                    // directory, and the scans' template checks compare against that location.
                    return Directory.GetCurrentDirectory() + "/Contents/Resources/database_template." + Extension;
                }
                else
                {
                    // The parts are joined with no separator added, so the template exclusion in
                    // the scans works only when Utils.CurrentPath ends with a separator.
                    return Utils.CurrentPath + "database_template." + Extension;
                }
            }
        }

        // Pełna nazwa pliku domyślnej bazy danych
        public static string DefaultFileName
        {
            get
            {
                return Utils.CurrentPath + "/database." + Extension;
            }
        }

        // Nazwa pierwszej bazy znalezionej na liście - w programach typu single data base
        public static string SingleDataBaseName
        {
            get
            {
                return SingleDataBaseNameIn(Utils.CurrentPath);
            }
        }

        // Ta sama nazwa dla programu w folderze path (jego connection.xml)
        public static string SingleDataBaseNameIn(string path)
        {
            {
                var fileName = System.IO.Path.Combine(path, "connection.xml");

                // For MySQL the result is a connection string rather than a file path. The engine
                // must already be set, but note that DetectDataBaseEngine reads the program's own
                // connection.xml, while this method reads the one in path.
                if (dataBaseEngine == DataBaseEngine.MySQL)
                {
                    var xmlParser = new XMLParser();
                    xmlParser.Load(fileName);
                    if (xmlParser.GetNextPart("ConnectionConfig"))
                    {
                        var method = xmlParser["Method"].ToString();
                        if (method == "Remote" || method == "Cloud")
                        {
                            if (method == "Remote")
                            {
                                // Example: Server s, Port 3306, Database d, Uid u and Pwd p give
                                // "Server=s;Port=3306;Database=d;Uid=u;Pwd=p".
                                return "Server=" + xmlParser["Server"] + ";Port=" + xmlParser["Port"]
                                    + ";Database=" + xmlParser["Database"]
                                    + ";Uid=" + xmlParser["Uid"] + ";Pwd=" + xmlParser["Pwd"];
                            }
                            else if (method == "Cloud")
                            {
                                // Login and password are URL-escaped before the request. The reply
                                // is parsed as JSON, and a Status of 0 means the service returned
                                // connection details in the same five fields.
                                var jsonParser = new JSONParser(Internet.Get("https://www.service.example/webservices/sqlaccess?login=" + Uri.EscapeDataString(xmlParser["Login"].ToString()) + "&password=" + Uri.EscapeDataString(xmlParser["Password"].ToString()), null, ""));
                                if (Utils.ToInt(jsonParser["Status"]) == 0)
                                {
                                    return "Server=" + jsonParser["Server"] + ";Port=" + jsonParser["Port"]
                                        + ";Database=" + jsonParser["Database"]
                                        + ";Uid=" + jsonParser["Uid"] + ";Pwd=" + jsonParser["Pwd"];
                                }
                                else
                                {
                                    // Any other status shows the error and ends the process with
                                    // exit code 0, so the caller gets no value on this path.
                                    Controller.Error("Nieprawidłowe dane logowania do bazy SQL.");
                                    System.Environment.Exit(0);                                    
                                }
                            }
                            else
                            {
                                return xmlParser["FileName"].ToString();
                            }
                        }
                    }
                    // A missing ConnectionConfig part or an unknown Method gives an empty string.
                    return "";
                }
                // Multi-database programs take the first non-template file with the right
                // extension, in whatever order Directory.GetFiles returns; if there is none, the
                // result is an empty string.
                if (License.IsMultiDataBase)
                {
                    var files = System.IO.Directory.GetFiles(path, "*." + Extension);
                    foreach (var item in files)
                    {
                        if (item != TemplateFileName)
                        {
                            return item;
                        }
                    }
                    return "";
                }
                var fileNameIni = System.IO.Path.Combine(path, "connection.ini");
                // This default candidate is used unless connection.ini names a different file.
                var databaseFileName = System.IO.Path.Combine(path, "database." + Extension);
                if (System.IO.File.Exists(fileNameIni))
                {
                    var text = System.IO.File.ReadAllText(fileNameIni);
                    // Example: for the text "A=1\r\nDatabaseName=C:\d\x.mdb\r\nB=2", the key is
                    // found at index 5. The value starts 13 characters later, which is the length
                    // of "DatabaseName=", and stops before the next CRLF, giving C:\d\x.mdb.
                    var index1 = text.IndexOf("DatabaseName=");
                    // Only CRLF ends the value. With LF-only line endings, everything after the
                    // key up to the end of the file becomes the value.
                    var index2 = index1 >= 0 ? text.IndexOf("\r\n", index1) : -1;
                    if (index2 < 0)
                    {
                        index2 = text.Length;
                    }
                    // The test is index1 >= 0, so a key at the very start of the file is also
                    // honoured; without the key the default database name is kept.
                    if (index1 >= 0)
                    {
                        databaseFileName = text.Substring(index1 + 13, index2 - index1 - 13);
                    }
                }
                // When the chosen file does not exist, the first non-template file in the folder
                // replaces it; if there is none, the missing path is still returned.
                if (!System.IO.File.Exists(databaseFileName))
                {
                    var files = System.IO.Directory.GetFiles(path, "*." + Extension);
                    foreach (var item in files)
                    {
                        if (item != TemplateFileName)
                        {
                            databaseFileName = item;
                            break;
                        }
                    }
                }
                return databaseFileName;
            }
        }
    }
}
