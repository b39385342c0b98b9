using System;
using System.IO;
using System.Windows.Forms;
using ConnectionConfig;
using Xunit;

namespace Tests
{
    public class ConnectionConfigTests
    {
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
            MariaDb.Command("tests_cc", "tests_cc", "haslo_cc", "CREATE TABLE IF NOT EXISTS T1 (ID INT); CREATE TABLE IF NOT EXISTS T2 (ID INT); CREATE TABLE IF NOT EXISTS T3 (ID INT); CREATE TABLE IF NOT EXISTS T4 (ID INT)");
            string old = Environment.CurrentDirectory;
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "cc" + Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                var form = new FormMain();
                form.Show();
                Fill(form, "tests_cc", "tests_cc", "haslo_cc");
                var texts = Dialogs.Answer(DialogResult.OK, () => Private.Call(form, "buttonTest_Click", null, EventArgs.Empty));
                Assert.Equal(new[] { "Połączenie z bazą danych zostało nawiązane." }, texts);
                texts = Dialogs.Answer(DialogResult.OK, () => Private.Call(form, "buttonSave_Click", null, EventArgs.Empty));
                Assert.Equal(new[] { "Dane konfiguracyjne zostały zapisane." }, texts);
                form.Close();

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
                Environment.CurrentDirectory = old;
            }
        }

        [Fact]
        public void WrongPasswordIsRefusedWithTheProgramsMessage()
        {
            MariaDb.Ensure("tests_cc", "tests_cc", "haslo_cc");
            var form = new FormMain();
            form.Show();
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
            MariaDb.Command("tests_ccsrc", "tests_ccsrc", "zrodlo", "DROP TABLE IF EXISTS KONTRAHENT; CREATE TABLE KONTRAHENT (ID INT AUTO_INCREMENT PRIMARY KEY, NAZWA VARCHAR(100), KWOTA DECIMAL(18,2), DATA DATETIME); " +
                "INSERT INTO KONTRAHENT (NAZWA, KWOTA, DATA) VALUES ('Łódzka Spółka', 10.50, '2026-01-02'), ('Żabka', 3, '2026-02-03')");
            MariaDb.Command("tests_ccdst", "tests_ccdst", "cel", "DROP TABLE IF EXISTS KONTRAHENT");

            var src = new DataBase();
            Assert.True(src.Connect("127.0.0.1", "tests_ccsrc", "tests_ccsrc", "zrodlo", 3306, DataBaseMode.OpenWrite));
            var dst = new DataBase();
            Assert.True(dst.Connect("127.0.0.1", "tests_ccdst", "tests_ccdst", "cel", 3306, DataBaseMode.Create));
            Assert.True(src.CopyTo(dst));
            src.Close();
            dst.Close();

            Assert.Equal(2L, Convert.ToInt64(MariaDb.Scalar("tests_ccdst", "tests_ccdst", "cel", "SELECT COUNT(*) FROM KONTRAHENT")));
            Assert.Equal("Łódzka Spółka", MariaDb.Scalar("tests_ccdst", "tests_ccdst", "cel", "SELECT NAZWA FROM KONTRAHENT WHERE KWOTA = 10.5"));
        }
    }
}
