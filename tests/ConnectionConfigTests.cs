using System;
using System.Data.SQLite;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using ConnectionConfig;
using Xunit;

namespace Tests
{
    public class ConnectionConfigTests
    {
        /// <summary>
        /// Host and port always point at the local server on 3306; only the database and
        /// credentials vary, which is all that separates the wrong-password test from the others.
        /// </summary>
        static void Fill(FormMain form, string database, string user, string password)
        {
            ((RadioButton)Private.Get(form, "radioButtonSrcRemote")).Checked = true;
            ((TextBox)Private.Get(form, "textBoxSrcHost")).Text = "127.0.0.1";
            ((NumericUpDown)Private.Get(form, "numericUpDownSrcPort")).Value = 3306;
            ((TextBox)Private.Get(form, "textBoxSrcDataBase")).Text = database;
            ((TextBox)Private.Get(form, "textBoxSrcUserName")).Text = user;
            ((TextBox)Private.Get(form, "textBoxSrcPasswd")).Text = password;
        }

        [Fact]
        public void SavesConnectionAndShowsItAgainAtNextStart()
        {
            MariaDb.Ensure("tests_cc", "tests_cc", "haslo_cc");
            // The tables are created only when absent, so a second run against the same database
            // does not fail here.
            MariaDb.Command("tests_cc", "tests_cc", "haslo_cc", "CREATE TABLE IF NOT EXISTS T1 (ID INT); CREATE TABLE IF NOT EXISTS T2 (ID INT); CREATE TABLE IF NOT EXISTS T3 (ID INT); CREATE TABLE IF NOT EXISTS T4 (ID INT)");
            string old = Environment.CurrentDirectory;
            // A new temporary folder for each run keeps the saved connection.xml apart from other
            // runs, so the second form can only be showing what this run saved.
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "cc" + Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                var form = new FormMain();
                form.Show();
                Fill(form, "tests_cc", "tests_cc", "haslo_cc");
                // Each handler is called directly with a null sender, and every message box it
                // opens is answered OK; the connection must be reported as made before the save is
                // tried.
                var texts = Dialogs.Answer(DialogResult.OK, () => Private.Call(form, "buttonTest_Click", null, EventArgs.Empty));
                Assert.Equal(new[] { "Połączenie z bazą danych zostało nawiązane." }, texts);
                texts = Dialogs.Answer(DialogResult.OK, () => Private.Call(form, "buttonSave_Click", null, EventArgs.Empty));
                Assert.Equal(new[] { "Dane konfiguracyjne zostały zapisane." }, texts);
                form.Close();

                // The second form is built after the first is closed, so the remote choice,
                // database and password it shows must come from the file just written.
                Assert.Contains("<Method>Remote</Method>", File.ReadAllText("connection.xml"));
                var again = new FormMain();
                again.Show();
                Assert.True(((RadioButton)Private.Get(again, "radioButtonSrcRemote")).Checked);
                Assert.Equal("tests_cc", ((TextBox)Private.Get(again, "textBoxSrcDataBase")).Text);
                Assert.Equal("haslo_cc", ((TextBox)Private.Get(again, "textBoxSrcPasswd")).Text);
                again.Close();
            }
            finally
            {
                // Restored in finally, so a failed assertion does not leave later tests working in
                // the temporary folder.
                Environment.CurrentDirectory = old;
            }
        }

        [Fact]
        public void WrongPasswordIsRefusedWithTheProgramsMessage()
        {
            MariaDb.Ensure("tests_cc", "tests_cc", "haslo_cc");
            var form = new FormMain();
            form.Show();
            // Same database and user as the saved-connection test, only the password is wrong, and
            // the test button must answer with the program's refusal.
            Fill(form, "tests_cc", "tests_cc", "zle_haslo");
            var texts = Dialogs.Answer(DialogResult.OK, () => Private.Call(form, "buttonTest_Click", null, EventArgs.Empty));
            Assert.Equal(new[] { "Nie można nawiązać połączenia z bazą danych." }, texts);
            form.Close();
        }

        [Fact]
        public void CopiesTablesAndRowsBetweenServerDatabases()
        {
            MariaDb.Ensure("tests_ccsrc", "tests_ccsrc", "zrodlo");
            MariaDb.Ensure("tests_ccdst", "tests_ccdst", "cel");
            // The source is rebuilt each run with two rows holding Polish letters, a decimal and a
            // date; the destination table is dropped so the first copy must create it.
            MariaDb.Command("tests_ccsrc", "tests_ccsrc", "zrodlo", "DROP TABLE IF EXISTS KONTRAHENT; CREATE TABLE KONTRAHENT (ID INT AUTO_INCREMENT PRIMARY KEY, NAZWA VARCHAR(100), KWOTA DECIMAL(18,2), DATA DATETIME); " +
                "INSERT INTO KONTRAHENT (NAZWA, KWOTA, DATA) VALUES ('Łódzka Spółka', 10.50, '2026-01-02'), ('Żabka', 3, '2026-02-03')");
            MariaDb.Command("tests_ccdst", "tests_ccdst", "cel", "DROP TABLE IF EXISTS KONTRAHENT");

            var src = new DataBase();
            Assert.True(src.Connect("127.0.0.1", "tests_ccsrc", "tests_ccsrc", "zrodlo", 3306, DataBaseMode.OpenWrite));
            var dst = new DataBase();
            // The destination is opened in Create mode and the source in OpenWrite mode.
            Assert.True(dst.Connect("127.0.0.1", "tests_ccdst", "tests_ccdst", "cel", 3306, DataBaseMode.Create));
            Assert.True(src.CopyTo(dst));
            // Copied again, the rows meet the same keys there: the copy fails instead of reporting success.
            Assert.Contains("Duplicate entry", Assert.ThrowsAny<Exception>(() => src.CopyTo(dst)).Message);
            src.Close();
            dst.Close();

            // Still two rows after both copies: the failed second copy left none of its rows
            // behind.
            Assert.Equal(2L, Convert.ToInt64(MariaDb.Scalar("tests_ccdst", "tests_ccdst", "cel", "SELECT COUNT(*) FROM KONTRAHENT")));
            // Matching on 10.5 shows the amount arrived as a number, and the name must come back
            // with its Polish letters intact.
            Assert.Equal("Łódzka Spółka", MariaDb.Scalar("tests_ccdst", "tests_ccdst", "cel", "SELECT NAZWA FROM KONTRAHENT WHERE KWOTA = 10.5"));
        }

        [Fact]
        public void TransfersSQLiteFileIntoEmptyServerDatabase()
        {
            MariaDb.Ensure("sq_transfer", "sq_transfer", "sq_haslo");
            // Both tables are dropped so the server database holds neither of them when the
            // transfer begins.
            MariaDb.Command("sq_transfer", "sq_transfer", "sq_haslo", "DROP TABLE IF EXISTS KONTRAHENT, DOKUMENT");
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "sq" + Guid.NewGuid().ToString("N"))).FullName;
            string file = Path.Combine(folder, "zrodlo.db");
            using (var c = new SQLiteConnection("Data Source=" + file + "; Version=3", true))
            {
                c.Open();
                // The rows cover edge values: typographic quotes and Polish letters, NULLs in
                // several columns, a negative amount, 0.01, a count of 3000000000 that is past the
                // Int32 range, and a leap day.
                using (var cmd = new SQLiteCommand("CREATE TABLE KONTRAHENT (ID INTEGER PRIMARY KEY AUTOINCREMENT, NAZWA TEXT, MIASTO VARCHAR(50), SALDO NUMERIC, DODANY DATETIME);" +
                    "INSERT INTO KONTRAHENT (NAZWA, MIASTO, SALDO, DODANY) VALUES ('Zakład „Dąb” Żółć', 'Łódź', 1234.56, '2024-03-15 10:30:00'), ('Śnieżka', NULL, -17.05, NULL);" +
                    "CREATE TABLE DOKUMENT (NUMER TEXT, KWOTA NUMERIC, ILOSC INTEGER, DATA DATETIME, UWAGI TEXT);" +
                    "INSERT INTO DOKUMENT VALUES ('FV/1/2024', 0.01, 3000000000, '2024-02-29 00:00:00', 'Zwrot — gęś'), ('FV/2/2024', 150, NULL, '2024-12-24 08:15:00', NULL);", c))
                    cmd.ExecuteNonQuery();
            }
            var form = new FormMain();
            form.Show();
            Fill(form, "sq_transfer", "sq_transfer", "sq_haslo");
            // Mono's dialog opens in the folder it remembers (~/.mono/mwf_config) and hangs when that folder is gone;
            // in a crowded folder its list's painting fails now and then, which closes every window.
            ((OpenFileDialog)Private.Get(form, "openFileDialog")).InitialDirectory = folder;
            // With every question answered Yes, the test click goes on to the window titled for
            // the source database file; the callback types the SQLite path into that dialog's
            // private file name box and presses its private Open button, and returns true only for
            // that window.
            var texts = Forms.Prowadz(DialogResult.Yes, () => Private.Call(form, "buttonTest_Click", null, EventArgs.Empty), f =>
            {
                if (f.Text != "Wskaż plik źródłowej bazy danych")
                    return false;
                var dialog = (OpenFileDialog)Private.Get(form, "openFileDialog");
                ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog)).Text = file;
                ((Button)typeof(FileDialog).GetField("openSaveButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog)).PerformClick();
                return true;
            });
            form.Close();

            // Only the last shown text is checked, and it must be the copy's success.
            Assert.Equal("Baza danych została skopiowana.", texts[texts.Count - 1]);
            // In the server table the NUMERIC columns come back with nine decimals (1234.56 as
            // 1234.560000000, -17.05 as -17.050000000), the AUTOINCREMENT ids as 1 and 2, and
            // NULLs are shown as a dash by IFNULL.
            Assert.Equal("1|Zakład „Dąb” Żółć|Łódź|1234.560000000|2024-03-15 10:30:00;2|Śnieżka|-|-17.050000000|-", MariaDb.Scalar("sq_transfer", "sq_transfer", "sq_haslo",
                "SELECT GROUP_CONCAT(CONCAT_WS('|', ID, NAZWA, IFNULL(MIASTO, '-'), SALDO, IFNULL(DODANY, '-')) ORDER BY ID SEPARATOR ';') FROM KONTRAHENT"));
            // The 3000000000 count arrives whole, and the leap-day date keeps its full time.
            Assert.Equal("FV/1/2024|0.010000000|3000000000|2024-02-29 00:00:00|Zwrot — gęś;FV/2/2024|150.000000000|-|2024-12-24 08:15:00|-", MariaDb.Scalar("sq_transfer", "sq_transfer", "sq_haslo",
                "SELECT GROUP_CONCAT(CONCAT_WS('|', NUMER, KWOTA, IFNULL(ILOSC, '-'), DATA, IFNULL(UWAGI, '-')) ORDER BY NUMER SEPARATOR ';') FROM DOKUMENT"));
        }

        [Fact]
        public void DumpsServerDatabaseIntoSQLiteFile()
        {
            MariaDb.Ensure("sq_dump", "sq_dump", "sq_haslo");
            MariaDb.Command("sq_dump", "sq_dump", "sq_haslo", "DROP TABLE IF EXISTS KONTRAHENT, DOKUMENT; CREATE TABLE KONTRAHENT (ID BIGINT PRIMARY KEY, NAZWA VARCHAR(100), SALDO DECIMAL(19,6), AKTYWNY BOOLEAN, DODANY DATETIME);" +
                "INSERT INTO KONTRAHENT VALUES (1, 'Łódzka Spółka', 1234.56, TRUE, '2024-03-15 10:30:00'), (2, 'Żabka', NULL, FALSE, NULL);" +
                "CREATE TABLE DOKUMENT (NUMER VARCHAR(20), KWOTA DECIMAL(19,2), DATA DATETIME); INSERT INTO DOKUMENT VALUES ('FV/1/2024', 0.01, '2024-02-29 00:00:00')");
            string old = Environment.CurrentDirectory;
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "sq" + Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                // The connection file is written by hand in the form the save produces, so
                // DumpToFile takes its server, port, database and credentials from it.
                File.WriteAllText("connection.xml", "<ConnectionConfig><Method>Remote</Method><Remote><Server>127.0.0.1</Server><Port>3306</Port>" +
                    "<Database>sq_dump</Database><Uid>sq_dump</Uid><Pwd>sq_haslo</Pwd></Remote></ConnectionConfig>");
                // Starting at -2 makes the check for 0 show that Start ran and returned that
                // value.
                int result = -2;
                var texts = Dialogs.Answer(DialogResult.OK, () => result = new DumpToFile("dump.db").Start());
                Assert.Equal(0, result);
                Assert.Equal(new[] { "Baza danych została skopiowana." }, texts);
                string file = Path.GetFullPath("dump.db");
                // On the SQLite side the amounts keep their own digits (1234.56, not padded), the
                // boolean arrives as 1 or 0 and NULLs as a dash; the rows are ordered in a
                // subquery so they are joined by ID.
                Assert.Equal("1|Łódzka Spółka|1234.56|1|2024-03-15 10:30:00;2|Żabka|-|0|-", ImportExportTests.Scalar(file,
                    "SELECT GROUP_CONCAT(ID || '|' || NAZWA || '|' || IFNULL(SALDO, '-') || '|' || AKTYWNY || '|' || IFNULL(DODANY, '-'), ';') FROM (SELECT * FROM KONTRAHENT ORDER BY ID)"));
                Assert.Equal("FV/1/2024|0.01|2024-02-29 00:00:00", ImportExportTests.Scalar(file, "SELECT NUMER || '|' || KWOTA || '|' || DATA FROM DOKUMENT"));
            }
            finally
            {
                Environment.CurrentDirectory = old;
            }
        }
    }
}
