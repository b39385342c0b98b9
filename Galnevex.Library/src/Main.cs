/*
 * Program-wide controller that holds the application title, a lock flag and the last constructed
 * instance as static state, and builds the menu of windows as Option entries. Connect handles each
 * company connection in a fixed order: it reads the stored database version, runs the overridable
 * reorganization, builds the DataSet, applies default settings, adds relations, stores the new
 * version, refreshes settings and user context, and then rebuilds the menu through Create. The
 * protected Reorganization, DropNull and RenameColumn helpers run SQL steps. The versioned ones
 * skip a step when the stored version is already at or above its number, and failing steps are
 * swallowed.
 */
using System;
using System.Data;

namespace Galnevex.Library
{
    // Klasa opisuje główny i pomocniczy programu

    public class Main
    {
        /// <summary>
        /// These are static, so the title and subtitle are shared by all Main instances and
        /// readable before one exists; Subtitle also feeds the backup folder default and the update
        /// and mail code.
        /// </summary>
        static string title;
        static string subtitle;
        /// <summary>
        /// CheckLocked reads this and refuses with a warning while it is true.
        /// </summary>
        static bool locked;

        /// <summary>
        /// Cleared on every Connect before Create, so a Create override can assign a fresh value.
        /// </summary>
        System.Type configuration;
        /// <summary>
        /// The most recently constructed instance, exposed as Self.
        /// </summary>
        static Main self;
        Options options;
        /// <summary>
        /// The group most recently opened by AddWindow(text, imageFileName). AddSubWindow appends
        /// here, so such a group must exist first or lastOptions is null.
        /// </summary>
        Options lastOptions;
        /// <summary>
        /// Set by the AddWindow and AddSubWindow overloads that take isDefault; the last call
        /// passing true wins.
        /// </summary>
        Option defaultOption;
        /// <summary>
        /// Database version stored at the previous connection; the versioned helpers run a step
        /// only when this value is below their version.
        /// </summary>
        long lastVersion;
        int width;
        int height;

        public Main()
        {
            options = new Options();

            // Default main window size until SetDefualtSize changes it.
            width  = 1200;
            height = 820;

            self = this;
        }

        // Funkcja wywoływana za każdym razem podczas połączenia z firmą

        public void Connect()
        {
            // Sprawdza lastVersion zapisaną podczas poprzedniego połączenia

            // A new, empty database has no settings table yet: the program's reorganization makes it.

            try
            {
                // Reads the version recorded last time; a missing key also yields Utils.Version.
                // Example: with a stored 5 and Utils.Version 7, Reorganization(6, ...) runs and
                // Reorganization(5, ...) is skipped.
                lastVersion = Settings.ReadInt("DataBase", "Version", Utils.Version);
            }
            catch (Exception)
            {
                // Using the current version as the fallback skips every versioned step at or below
                // it, so only the unversioned Reorganization calls act on such a database.
                lastVersion = Utils.Version;
            }

            // Schema changes happen before CreateDataSet, so the DataSet is built after them.
            DataBaseReorganization();
            DataBase.CreateDataSet();
            
            SetDefaultPredefineSettings();

            // AddRelation reads DataBase.DataSet.Tables, so this call must follow CreateDataSet.
            AddRelations(); // Dodaje powiązania relacyjne pomiedzy tabelami

            // Stored only after reorganization, so the next Connect compares against this value
            // and skips the versioned steps already run.
            Settings.WriteInt("DataBase", "Version", Utils.Version);
            Settings.WriteString("Program", "Name", AppDomain.CurrentDomain.FriendlyName);

            // Settings are refreshed after these writes and before UserContext.Initialize and the
            // overridable SetDefaultSettings run.
            Settings.Refresh(true);

            UserContext.Initialize();

            SetDefaultSettings();

            // Tworzy okna do wyświetlenia podczas połączenia

            Options.Clear();

            // The menu and configuration are reset so that Create rebuilds them from scratch on
            // each connection.
            configuration = null;
            Create();
        }

        // Funkcja wywoływana za każdym razem przed wyświetleniem firm

        virtual protected void Create()
        {
        }

        // Funkcja wywoływana za każdym razem po stworzeniu bazy danych

        virtual public void DataBaseReorganization()
        {
        }

        /// <summary>
        /// Wywołanie reorganizacji bazy danych dla określonej wersji.
        /// </summary>
        /// <param name="version">Wersja bazy danych.</param>

        public void DataBaseReorganization(int version)
        {
            // Replaces the stored version before rerunning, so steps versioned above it run again;
            // for example, version 0 makes every step with a version of 1 or more run.
            lastVersion = version;

            DataBaseReorganization();
        }

        // Funkcja wywoływana za każdym razem podczas łączenia

        virtual protected void AddRelations()
        {
        }

        // Funkcja wywoływana za każdym razem podczas łączenia

        void SetDefaultPredefineSettings()
        {
            // Baseline defaults applied on every connection, before AddRelations and the
            // overridable SetDefaultSettings.
            Settings.SetDefault("Interface", "FontFamily", "Arial");
            Settings.SetDefault("Interface", "FontSize", "Standardowa");

            Settings.SetDefault("Printer", "Font.Name", "Arial");
            Settings.SetDefault("Printer", "Font.Size", 1);
            Settings.SetDefault("Printer", "Table.Boder", 1);
            Settings.SetDefault("Printer", "Table.Header", -1);
            Settings.SetDefault("Printer", "Margin.Top", 8);
            Settings.SetDefault("Printer", "Margin.Right", 10);
            Settings.SetDefault("Printer", "Margin.Bottom", 8);
            Settings.SetDefault("Printer", "Margin.Left", 10);
            Settings.SetDefault("Printer", "Foot", true);

            Settings.SetDefault("Program", "Copy.Frequency", 4);
            Settings.SetDefault("Program", "BackupOnClose.Frequency", 4);

            // On WinForms the backup folder lies under the common application data folder and is
            // named from Subtitle through Utils.ToLink; otherwise it is Utils.TempPath.
            if (Utils.IsWinForms)
            {
                Settings.SetDefault("Program", "BackupDirectory", Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\" + Utils.ToLink(Main.Subtitle));
            }
            else
            {
                Settings.SetDefault("Program", "BackupDirectory", Utils.TempPath);
            }

            Settings.SetDefault("Mail", "Port", 587);
            Settings.SetDefault("Mail", "Way", 0);

            Settings.SetDefault("Theme", "Scale", 100);

            Settings.SetDefault("Program", "OperationsRegister", false);
        }

        protected virtual void SetDefaultSettings()
        {
        }

        // Funkcja sprawdza, czy dane dla danej firmy była konwertowana do wskazanej wersji

        protected void Reorganization(int version, Reorganization reorganization)
        {
            // Runs only for databases older than version: lastVersion 4 with version 5 runs, while
            // version 4 is skipped. Exceptions are discarded, so a failing step does not stop the
            // steps after it.
            if (lastVersion < version)
            {
                try
                {
                    reorganization();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Unversioned variant that runs on every Connect and discards any exception.
        /// </summary>
        protected void Reorganization(Reorganization reorganization)
        {
            try
            {
                reorganization();
            }
            catch (Exception)
            {
            }
        }

        protected void Reorganization(int version, string sql)
        {
            // Sprawdza, czy dane dla danej firmy była konwertowana do wskazanej wersji

            if (lastVersion < version)
            {
                try
                {
                    DataBase.Command(sql);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Returns whether the statement succeeded, which lets the helpers below stop before they
        /// drop data.
        /// </summary>
        protected bool Reorganization(string sql)
        {
            try
            {
                DataBase.Command(sql);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Rebuilds a column with the given type by copying through a TEMP column: drop the index,
        /// add TEMP, copy, drop the column, re-add it, copy back, drop TEMP, then recreate an index
        /// named after the column. Failures of the index and drop steps are ignored.
        /// </summary>
        protected void DropNull(string table, string field, string type)
        {
            Reorganization("DROP INDEX " + field + " ON " + table);
            // If TEMP cannot be added or filled, the method returns before the original column is
            // dropped, so its data is kept.
            if (!Reorganization("ALTER TABLE " + table + " ADD TEMP " + type) || !Reorganization("UPDATE " + table + " SET TEMP = " + field))
            {
                return;
            }
            Reorganization("ALTER TABLE " + table + " DROP " + field);
            // If the re-added column cannot be created or filled, the method returns here and TEMP
            // stays as the only copy of the data.
            if (!Reorganization("ALTER TABLE " + table + " ADD " + field + " " + type) || !Reorganization("UPDATE " + table + " SET " + field + " = TEMP"))
            {
                return;
            }
            Reorganization("ALTER TABLE " + table + " DROP TEMP");
            Reorganization("CREATE INDEX " + field + " ON " + table + " (" + field + ")");
        }

        /// <summary>
        /// Same sequence as the unversioned overload, but each step runs only when lastVersion is
        /// below version.
        /// </summary>
        protected void DropNull(int version, string table, string field, string type)
        {
            Reorganization(version, "DROP INDEX " + field + " ON " + table);
            // The lastVersion test comes first. For an already converted database the short
            // circuit skips the SQL and never returns early, and the versioned steps that follow
            // skip on their own.
            if (lastVersion < version && (!Reorganization("ALTER TABLE " + table + " ADD TEMP " + type) || !Reorganization("UPDATE " + table + " SET TEMP = " + field)))
            {
                return;
            }
            Reorganization(version, "ALTER TABLE " + table + " DROP " + field);
            if (lastVersion < version && (!Reorganization("ALTER TABLE " + table + " ADD " + field + " " + type) || !Reorganization("UPDATE " + table + " SET " + field + " = TEMP")))
            {
                return;
            }
            Reorganization(version, "ALTER TABLE " + table + " DROP TEMP");
            Reorganization(version, "CREATE INDEX " + field + " ON " + table + " (" + field + ")");
        }

        /// <summary>
        /// Copies name into a newly added newName column and drops name only if both the add and
        /// the copy succeeded, so the original column survives any failure.
        /// </summary>
        protected void RenameColumn(string table, string name, string newName, string type)
        {
            if (!Reorganization("ALTER TABLE " + table + " ADD " + newName + " " + type) || !Reorganization("UPDATE " + table + " SET " + newName + " = " + name))
            {
                return;
            }
            Reorganization("ALTER TABLE " + table + " DROP " + name);
        }

        protected void CreateRegisterOperation()
        {
            // This call is not wrapped in try, so any error from DataBase.Command reaches the
            // caller.
            DataBase.Command(@"
CREATE TABLE _REGISTER 
(
    ID__REGISTER    AUTOINCREMENT, 
    ID__USER        INT,
    DT              DATETIME,
    WINDOW          VARCHAR(32),
    OPERATION       VARCHAR(32),
    DETAILS         VARCHAR(128),
    TABLE_NAME      VARCHAR(32),
    IDENTITY        INT,
    PRIMARY KEY (ID__REGISTER)
)
");
        }

        protected void DropSynchronizerFields()
        {
            // The DataSet is rebuilt first, so the loop sees the tables that exist now.
            DataBase.CreateDataSet();

            foreach (DataTable table in DataBase.DataSet.Tables)
            {
                // Each drop has its own try, so a table that lacks one of the columns does not
                // stop the rest.
                try
                {
                    DataBase.Command("ALTER TABLE " + table.TableName + " DROP LAST_MODIFIED");
                }
                catch
                {
                }

                try
                {
                    DataBase.Command("ALTER TABLE " + table.TableName + " DROP MODIFIED");
                }
                catch
                {
                }
            }
        }

        protected void CopyUserSettings()
        {
            try
            {
                // Copies the shared layout settings (ID__USER NULL or 0) to every user by pairing
                // each row with every _USER row; the shared rows are then deleted below. Example:
                // 3 users and 10 matching rows give 30 inserted rows and 10 deleted. The three
                // branches express the same insert in each engine's syntax.
                if (DataBase.DataBaseEngine == DataBaseEngine.SQLite)
                {
                    DataBase.Command(@"
INSERT INTO _SETTING (`PATH`, VAL, ID__USER)
SELECT S.PATH,
       S.VAL,
       U.ID__USER
FROM ( SELECT *
       FROM _SETTING
       WHERE (`PATH` LIKE '%.Left' OR
              `PATH` LIKE '%.Top' OR
              `PATH` LIKE '%.Width' OR
              `PATH` LIKE '%.Height' OR
              `PATH` LIKE '%.TabControl.SelectedIndex' OR
              `PATH` LIKE '%.ShowDetails' OR
              `PATH` LIKE '%.ShowSums' OR
              `PATH` LIKE '%.SplitterLeft' OR
              `PATH` LIKE '%.SplitterLeftMiddle' OR
              `PATH` LIKE '%.SplitterRight' OR
              `PATH` LIKE '%.SplitterRightMiddle' OR
              `PATH` LIKE '%.SplitterBottom' OR
              `PATH` LIKE '%.IsTreeViewLeftTop' OR
              `PATH` LIKE '%.IsTreeViewLeftBottom' OR
              `PATH` LIKE '%.IsTreeViewRightTop' OR
              `PATH` LIKE '%.IsTreeViewRightBottom' OR
              `PATH` LIKE '%.FullScreen' OR
              `PATH` LIKE 'GridColumns.%' OR
              `PATH` LIKE '%LeftTopTree%' OR
              `PATH` LIKE '%LeftBottomTree%' OR
              `PATH` LIKE '%RightTopTree%' OR
              `PATH` LIKE '%RightBottomTree%') AND 
              (ID__USER IS NULL OR ID__USER = 0) ) AS S,
     _USER AS U
");
                }
                else if (DataBase.DataBaseEngine == DataBaseEngine.MySQL)
                {
                    DataBase.Command(@"
INSERT INTO _SETTING (PATH, VAL, ID__USER)
SELECT S.PATH,
       S.VAL,
       U.ID__USER
FROM ( SELECT PATH,
              VAL
       FROM _SETTING
       WHERE (PATH LIKE '%.Left' OR
              PATH LIKE '%.Top' OR
              PATH LIKE '%.Width' OR
              PATH LIKE '%.Height' OR
              PATH LIKE '%.TabControl.SelectedIndex' OR
              PATH LIKE '%.ShowDetails' OR
              PATH LIKE '%.ShowSums' OR
              PATH LIKE '%.SplitterLeft' OR
              PATH LIKE '%.SplitterLeftMiddle' OR
              PATH LIKE '%.SplitterRight' OR
              PATH LIKE '%.SplitterRightMiddle' OR
              PATH LIKE '%.SplitterBottom' OR
              PATH LIKE '%.IsTreeViewLeftTop' OR
              PATH LIKE '%.IsTreeViewLeftBottom' OR
              PATH LIKE '%.IsTreeViewRightTop' OR
              PATH LIKE '%.IsTreeViewRightBottom' OR
              PATH LIKE '%.FullScreen' OR
              PATH LIKE 'GridColumns.%' OR
              PATH LIKE '%LeftTopTree%' OR
              PATH LIKE '%LeftBottomTree%' OR
              PATH LIKE '%RightTopTree%' OR
              PATH LIKE '%RightBottomTree%') AND 
              (ID__USER IS NULL OR ID__USER = 0)) AS S
     CROSS JOIN _USER AS U
");
                }
                else
                {
                    // Branch for any other engine, with _USER in square brackets.
                    DataBase.Command(@"
INSERT INTO _SETTING (`PATH`, VAL, ID__USER)
SELECT S.PATH,
       S.VAL,
       U.ID__USER
FROM (SELECT *
      FROM _SETTING
      WHERE (`PATH` LIKE '%.Left' OR
             `PATH` LIKE '%.Top' OR
             `PATH` LIKE '%.Width' OR
             `PATH` LIKE '%.Height' OR
             `PATH` LIKE '%.TabControl.SelectedIndex' OR
             `PATH` LIKE '%.ShowDetails' OR
             `PATH` LIKE '%.ShowSums' OR
             `PATH` LIKE '%.SplitterLeft' OR
             `PATH` LIKE '%.SplitterLeftMiddle' OR
             `PATH` LIKE '%.SplitterRight' OR
             `PATH` LIKE '%.SplitterRightMiddle' OR
             `PATH` LIKE '%.SplitterBottom' OR
             `PATH` LIKE '%.IsTreeViewLeftTop' OR
             `PATH` LIKE '%.IsTreeViewLeftBottom' OR
             `PATH` LIKE '%.IsTreeViewRightTop' OR
             `PATH` LIKE '%.IsTreeViewRightBottom' OR
             `PATH` LIKE '%.FullScreen' OR
             `PATH` LIKE 'GridColumns.%' OR
             `PATH` LIKE '%LeftTopTree%' OR
             `PATH` LIKE '%LeftBottomTree%' OR
             `PATH` LIKE '%RightTopTree%' OR
             `PATH` LIKE '%RightBottomTree%') AND 
             (ID__USER IS NULL OR ID__USER = 0) ) AS S,
     [_USER] AS U
");
                }
                
                // Runs after the insert within the same try, so if the insert throws, the shared
                // rows are not deleted.
                DataBase.Command(@"
DELETE FROM _SETTING 
WHERE (`PATH` LIKE '%.Left' OR
      `PATH` LIKE '%.Top' OR
      `PATH` LIKE '%.Width' OR
      `PATH` LIKE '%.Height' OR
      `PATH` LIKE '%.TabControl.SelectedIndex' OR
      `PATH` LIKE '%.ShowDetails' OR
      `PATH` LIKE '%.ShowSums' OR
      `PATH` LIKE '%.SplitterLeft' OR
      `PATH` LIKE '%.SplitterLeftMiddle' OR
      `PATH` LIKE '%.SplitterRight' OR
      `PATH` LIKE '%.SplitterRightMiddle' OR
      `PATH` LIKE '%.SplitterBottom' OR
      `PATH` LIKE '%.IsTreeViewLeftTop' OR
      `PATH` LIKE '%.IsTreeViewLeftBottom' OR
      `PATH` LIKE '%.IsTreeViewRightTop' OR
      `PATH` LIKE '%.IsTreeViewRightBottom' OR
      `PATH` LIKE '%.FullScreen' OR
      `PATH` LIKE 'GridColumns.%' OR
      `PATH` LIKE '%LeftTopTree%' OR
      `PATH` LIKE '%LeftBottomTree%' OR
      `PATH` LIKE '%RightTopTree%' OR
      `PATH` LIKE '%RightBottomTree%') AND 
      (ID__USER IS NULL OR ID__USER = 0)
");
                Settings.Refresh(true);
            }
            catch (Exception ex)
            {
                // Any failure is shown as an error message instead of being thrown.
                Controller.Error(ex.Message);
            }
        }

        // Funkcja dodaje relacje pomiedzy tabelami

        protected void AddRelation(string parentTable, string childTable)
        {
            // Sprawdza, czy tabele istnieją

            if (DataBase.DataSet.Tables[parentTable] == null || DataBase.DataSet.Tables[childTable] == null)
            {
                // A relation naming a table that is absent from the DataSet is skipped without
                // error.
                return;
            }

            // Both columns are looked up by the parent's identity name, so the child table must
            // carry a column with the same name as the parent key.
            DataColumn parentColumn = DataBase.DataSet.Tables[parentTable].Columns[DataFunctions.Identity(parentTable)];
            DataColumn childColumn = DataBase.DataSet.Tables[childTable].Columns[DataFunctions.Identity(parentTable)];

            DataBase.DataSet.Tables[parentTable].ChildRelations.Add(parentColumn, childColumn);
        }

        /// <summary>
        /// Ustawia domyślny rozmiar okna głównego aplikacji.
        /// </summary>

        public void SetDefualtSize(int width, int height)
        {
            this.width  = width;
            this.height = height;
        }

        public void AddWindow(Type type, string text, string imageFileName, bool isDefault)
        {
            // Adds a top-level entry shown inside the main window; when isDefault is true, the
            // entry also becomes DefaultOption.
            Option option = new Option(type, OptionActions.ShowInternal, text, imageFileName, "", "", "", false);
            if (isDefault)
            {
                defaultOption = option;
            }
            options.Add(option);
        }

        public void AddWindow(Type type, string text, string imageFileName, OptionActions optionActions = OptionActions.ShowInternal)
        {
            Option option = new Option(type, optionActions, text, imageFileName, "", "", "", false);
            options.Add(option);
        }

        public void AddWindow(string text, string imageFileName)
        {
            // Starts a new group; later AddSubWindow calls fill it until this overload is called
            // again.
            lastOptions = new Options();

            Option option = new Option(lastOptions, text, imageFileName, "", "", "", false);
            options.Add(option);
        }

        public void AddSubWindow(Type type, string text, string imageFileName, OptionActions optionActions = OptionActions.ShowInternal)
        {
            Option option = new Option(type, optionActions, text, imageFileName, "", "", "", false);
            lastOptions.Add(option);
        }

        public void AddSubWindow(Type type, string text, string imageFileName, bool isDefault)
        {
            Option option = new Option(type, OptionActions.ShowInternal, text, imageFileName, "", "", "", false);
            if (isDefault)
            {
                defaultOption = option;
            }
            lastOptions.Add(option);
        }

        public void AddSubWindow()
        {
            Option option = new Option();
            lastOptions.Add(option);
        }

        public static string Title
        {
            get { return Main.title; }
            set { Main.title = value; }
        }

        public static string Subtitle
        {
            get { return Main.subtitle; }
            set { Main.subtitle = value; }
        }

        public Options Options
        {
            get { return this.options; }
        }

        public Option DefaultOption
        {
            get { return this.defaultOption; }
        }

        public System.Type Configuration
        {
            get { return this.configuration; }
            set { this.configuration = value; }
        }

        static public Main Self
        {
            get { return Main.self; }
        }

        static public bool Locked
        {
            get { return Main.locked; }
            set { Main.locked = value; }
        }

        static public bool CheckLocked()
        {
            // Returns true after warning the user, so callers stop when it returns true.
            if (Locked)
            {
                Controller.Warning("Nie można zmienić firmy podczas przetwarzania. Poczekaj na zakończenie operacji.");
                return true;
            }
            return false;
        }

        public void Refresh()
        {
            // Rebuilds the menu without reconnecting or running the reorganization.
            Options.Clear();
            Create();
        }

        public int Width
        {
            get { return width; }
        }

        public int Height
        {
            get { return height; }
        }
    }
}
