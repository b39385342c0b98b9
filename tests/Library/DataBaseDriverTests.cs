/*
 * Checks the library's MySQL driver against a local MariaDB server. Each test first calls Open,
 * which drops and recreates its tables through the MariaDb helpers so no test sees another's rows.
 * It then points DataBase at that database with DataBaseProviderMySQL and works only through the
 * library's calls: Insert and Post, nested transactions, Settings, Access-dialect report queries,
 * Clipboard.Clone and the backup import. The last test calls the static Translate directly and
 * needs no connection.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using Galnevex.Library;
using Xunit;

namespace Tests
{
    /// <summary>The MySQL driver against the MariaDB that scripts/mariadb.sh starts.</summary>
    public class DataBaseDriverTests
    {
        /// <summary>
        /// The connection string uses the same database, user and password that Open passes to
        /// Ensure.
        /// </summary>
        const string Connection = "Server=127.0.0.1;Port=3306;Database=tests_driver;Uid=tests_driver;Pwd=tests_driver";

        /// <summary>
        /// Resets KONTRAHENT, _SETTING and NAGLOWEK to empty tables, then opens the library on
        /// them. The driver is assigned before DataBase.Open. CreateDataSet runs last, after the
        /// connection exists, so the DataSet is built from the tables as they now stand.
        /// </summary>
        static void Open()
        {
            MariaDb.Ensure("tests_driver", "tests_driver", "tests_driver");
            MariaDb.Command("tests_driver", "tests_driver", "tests_driver",
                "DROP TABLE IF EXISTS KONTRAHENT; DROP TABLE IF EXISTS _SETTING; DROP TABLE IF EXISTS NAGLOWEK;" +
                "CREATE TABLE KONTRAHENT (ID_KONTRAHENT BIGINT PRIMARY KEY, NAZWA VARCHAR(100), KWOTA DECIMAL(19,4), AKTYWNY BOOLEAN);" +
                "CREATE TABLE _SETTING (ID__SETTING BIGINT PRIMARY KEY, PATH VARCHAR(100), VAL MEDIUMTEXT, ID__USER INT);" +
                "CREATE TABLE NAGLOWEK (ID_NAGLOWEK BIGINT PRIMARY KEY, DATA_SPRZEDAZY DATETIME, WARTOSC DECIMAL(19,4), ADRESAT_NAZWA VARCHAR(100), PLATNIK_NAZWA VARCHAR(100))");
            // Closes whatever program database an earlier test left open before the driver is
            // swapped.
            MariaDb.CloseProgramDataBase();
            DataBase.DataBaseDriver = new DataBaseProviderMySQL();
            DataBase.Open(Connection);
            DataBase.CreateDataSet();
        }

        [Fact]
        public void InsertGivesTheRowItsIdAndPostWritesChanges()
        {
            Open();
            DataRow row = DataBase.Insert("KONTRAHENT", r => { r["NAZWA"] = "Żuraw Sp. z o.o."; r["AKTYWNY"] = true; });
            // Column 0 is ID_KONTRAHENT, the first column of the table, so a positive value shows
            // that Insert gave the row its id.
            long id = Utils.ToLong(row[0]);
            Assert.True(id > 0);
            // This change to KWOTA only reaches the table through Post; TopSelect reads the row
            // back from the server to prove it.
            row["KWOTA"] = 12.34m;
            DataBase.Post(row);

            DataRow back = DataBase.TopSelect("*", "KONTRAHENT", DataFunctions.WhereIdentity("KONTRAHENT", id));
            Assert.Equal("Żuraw Sp. z o.o.", back["NAZWA"]);
            Assert.Equal(12.34m, Utils.ToDecimal(back["KWOTA"]));
            // Only one row exists and it has AKTYWNY set, so a count of 1 shows the BOOLEAN column
            // matches TRUE.
            Assert.Equal(1L, DataFunctions.Count("KONTRAHENT", "AKTYWNY = TRUE"));
            DataBase.Close();
        }

        [Fact]
        public void RolledBackTransactionLeavesNothing()
        {
            Open();
            DataBase.BeginTransaction();
            DataBase.Insert("KONTRAHENT", r => r["NAZWA"] = "A");
            // This second BeginTransaction is nested inside the first.
            DataBase.BeginTransaction();
            DataBase.Insert("KONTRAHENT", r => r["NAZWA"] = "B");
            // The inner Rollback undoes only "B", so a count of 1 shows "A" from the outer
            // transaction survives it.
            DataBase.Rollback();
            Assert.Equal(1L, DataFunctions.Count("KONTRAHENT"));
            // The outer Rollback removes "A" as well, and after two begins and two rollbacks no
            // transaction is left open.
            DataBase.Rollback();
            Assert.False(DataBase.IsTransaction());
            Assert.Equal(0L, DataFunctions.Count("KONTRAHENT"));
            DataBase.Close();
        }

        [Fact]
        public void SettingsAreWrittenAndReadBackThroughTheSettingTable()
        {
            Open();
            Settings.WriteString("DaneFirmy", "NazwaFirmy", "Łąka");
            Settings.WriteInt("Ogolne", "PrecyzjaCen", 3);
            Settings.Close();
            // The raw SELECT shows the value was stored in _SETTING under the path section.key,
            // not just kept in memory.
            Assert.Equal("Łąka", DataBase.SimpleSelect("VAL", "_SETTING", "PATH = 'DaneFirmy.NazwaFirmy'"));
            Assert.Equal("Łąka", Settings.ReadString("DaneFirmy", "NazwaFirmy", ""));
            // The default passed here is 2, so getting 3 back proves the value was read from the
            // table.
            Assert.Equal(3, Settings.ReadInt("Ogolne", "PrecyzjaCen", 2));
            Settings.Close();
            DataBase.Close();
        }

        [Fact]
        public void AccessDialectReportQueryReturnsTheRightRows()
        {
            Open();
            DataBase.Insert("NAGLOWEK", r => { r["DATA_SPRZEDAZY"] = new DateTime(2026, 3, 2, 10, 0, 0); r["WARTOSC"] = 100m; r["PLATNIK_NAZWA"] = "Płatnik"; r["ADRESAT_NAZWA"] = ""; });
            DataBase.Insert("NAGLOWEK", r => { r["DATA_SPRZEDAZY"] = new DateTime(2026, 3, 2, 15, 0, 0); r["WARTOSC"] = 50m; r["PLATNIK_NAZWA"] = "Płatnik"; r["ADRESAT_NAZWA"] = "Adresat"; });
            DataBase.Insert("NAGLOWEK", r => { r["DATA_SPRZEDAZY"] = new DateTime(2026, 4, 1); r["WARTOSC"] = 7m; r["PLATNIK_NAZWA"] = "Inny"; r["ADRESAT_NAZWA"] = ""; });
            // Queries of ReportsRachunek, with the period as Reports.Open fills it in.
            string begin = new DateTime(2026, 3, 1).ToOADateString(), end = new DateTime(2026, 3, 31).AddDays(1).AddMilliseconds(-1).ToOADateString();
            // DATEVALUE puts the 10:00 and 15:00 rows of March 2 on one day, giving 100 + 50 =
            // 150. The April 1 row falls outside the period.
            DataTable byDay = DataBase.Select("SELECT DATEVALUE(N.DATA_SPRZEDAZY), ROUND(SUM(N.WARTOSC), 2) FROM NAGLOWEK N WHERE DATEVALUE(N.DATA_SPRZEDAZY) >= " + begin + " AND DATEVALUE(N.DATA_SPRZEDAZY) < " + end + "  GROUP BY DATEVALUE(N.DATA_SPRZEDAZY)");
            Assert.Single(byDay.Rows);
            Assert.Equal(150m, Utils.ToDecimal(byDay.Rows[0][1]));
            // IIF takes ADRESAT_NAZWA when it is not empty and otherwise PLATNIK_NAZWA. That gives
            // one group per name for the two March rows, and the ascending order puts "Adresat"
            // first.
            DataTable byRecipient = DataBase.Select("SELECT IIF(N.ADRESAT_NAZWA <> '',ADRESAT_NAZWA,PLATNIK_NAZWA), ROUND(SUM(N.WARTOSC), 2) FROM NAGLOWEK N WHERE N.DATA_SPRZEDAZY >= " + begin + " AND N.DATA_SPRZEDAZY < " + end + "  GROUP BY IIF(N.ADRESAT_NAZWA <> '',ADRESAT_NAZWA,PLATNIK_NAZWA) ORDER BY IIF(N.ADRESAT_NAZWA <> '',ADRESAT_NAZWA,PLATNIK_NAZWA) ASC");
            Assert.Equal(2, byRecipient.Rows.Count);
            Assert.Equal("Adresat", byRecipient.Rows[0][0]);
            Assert.Equal("Płatnik", byRecipient.Rows[1][0]);
            DataBase.Close();
        }

        [Fact]
        public void CloneCopiesTheGrandchildrenOfEachCopiedChild()
        {
            MariaDb.Ensure("tests_driver", "tests_driver", "tests_driver");
            // ETAP 1 belongs to order 5 and task 1 to ETAP 1, so only stage 2 and task 2 hang
            // under order 1. Order 1 and stage 1 share the id 1. A copy that picked grandchildren
            // by the order's id would get the wrong task and fail the single-row check.
            MariaDb.Command("tests_driver", "tests_driver", "tests_driver",
                "DROP TABLE IF EXISTS ZLECENIE, ETAP, ZADANIE;" +
                "CREATE TABLE ZLECENIE (ID_ZLECENIE BIGINT PRIMARY KEY, NAZWA VARCHAR(100));" +
                "CREATE TABLE ETAP (ID_ETAP BIGINT PRIMARY KEY, ID_ZLECENIE BIGINT, NAZWA VARCHAR(100));" +
                "CREATE TABLE ZADANIE (ID_ZADANIE BIGINT PRIMARY KEY, ID_ETAP BIGINT, NAZWA VARCHAR(100));" +
                "INSERT INTO ZLECENIE VALUES (1, 'Remont');" +
                "INSERT INTO ETAP VALUES (1, 5, 'Inny etap'), (2, 1, 'Malowanie');" +
                "INSERT INTO ZADANIE VALUES (1, 1, 'Zadanie innego etapu'), (2, 2, 'Gruntowanie')");
            Open();
            // The test adds the order→stage and stage→task relations to the DataSet itself, after
            // Open has built it.
            DataBase.DataSet.Tables["ZLECENIE"].ChildRelations.Add(DataBase.DataSet.Tables["ZLECENIE"].Columns["ID_ZLECENIE"], DataBase.DataSet.Tables["ETAP"].Columns["ID_ZLECENIE"]);
            DataBase.DataSet.Tables["ETAP"].ChildRelations.Add(DataBase.DataSet.Tables["ETAP"].Columns["ID_ETAP"], DataBase.DataSet.Tables["ZADANIE"].Columns["ID_ETAP"]);

            // Clone returns the id of the new order, and the copied stage and its task are found
            // through that id.
            long kopia = Clipboard.Clone("ZLECENIE", 1);
            long etap = Utils.ToLong(DataBase.SimpleSelect("ID_ETAP", "ETAP", "ID_ZLECENIE = " + kopia));
            DataTable zadania = DataBase.Select("*", "ZADANIE", "ID_ETAP = " + etap);
            Assert.Single(zadania.Rows);
            Assert.Equal("Gruntowanie", zadania.Rows[0]["NAZWA"]);
            DataBase.Close();
        }

        [Fact]
        public void ABackupIsNotImportedWhenTheCurrentDataCannotBeSavedFirst()
        {
            Open();
            // Two characters of Subtitle go into the file header, so it is given a value when
            // empty and Substring cannot throw.
            if (string.IsNullOrEmpty(Main.Subtitle))
                Main.Subtitle = "Testy";
            string file = Path.Combine(Path.GetTempPath(), "kopia" + Guid.NewGuid().ToString("N") + ".zbd");
            // The file is 300 zero bytes with "ZBD" at offset 0 and the first two characters of
            // Subtitle at offset 6.
            byte[] zbd = new byte[300];
            Encoding.ASCII.GetBytes("ZBD").CopyTo(zbd, 0);
            Encoding.ASCII.GetBytes(Main.Subtitle.Substring(0, 2)).CopyTo(zbd, 6);
            File.WriteAllBytes(file, zbd);
            // The current data sit on the server, so their automatic backup file cannot be made.
            Assert.Equal(ImportStatus.Error, new Galnevex.Library.ImportExport().ImportFromFile(file));
            // The refused import leaves the current connection open.
            Assert.True(DataBase.Active);
            File.Delete(file);
            DataBase.Close();
        }

        [Fact]
        public void TranslatesTheAccessFunctionsTheCodeUses()
        {
            // TOP n is dropped from each SELECT, including the subquery, and LIMIT n is added at
            // the end of that same SELECT. The space left where TOP stood remains as a double
            // space.
            Assert.Equal("SELECT  * FROM A WHERE X = (SELECT  B FROM C ORDER BY D LIMIT 2) LIMIT 1",
                DataBaseProviderMySQL.Translate("SELECT TOP 1 * FROM A WHERE X = (SELECT TOP 2 B FROM C ORDER BY D)"));
            // IIF becomes IF and NOW becomes NOW(). DATEDIFF loses its 'd' unit and takes its two
            // dates in reverse order.
            Assert.Equal("IF(DATEDIFF( NOW(), DATA_TERMIN) > 0, 1, 0)", DataBaseProviderMySQL.Translate("IIF(DATEDIFF('d', DATA_TERMIN, NOW) > 0, 1, 0)"));
            // The Access & concatenation becomes ||, while the & inside the quoted literal is
            // kept.
            Assert.Equal("P.NAZWISKO || ' & ' || P.IMIE", DataBaseProviderMySQL.Translate("P.NAZWISKO & ' & ' & P.IMIE"));
            // + is turned into || only next to a string literal; the numeric A + 1 keeps its plus.
            Assert.Equal("NAZWA_WYDRUK || ' nr ' || NUMER, A + 1", DataBaseProviderMySQL.Translate("NAZWA_WYDRUK + ' nr ' + NUMER, A + 1"));
            // DATE() with no argument becomes CURDATE(), but DATE(Y) with an argument is left as
            // it is.
            Assert.Equal("X <= CURDATE() AND DATE(Y) = 1", DataBaseProviderMySQL.Translate("X <= DATE() AND DATE(Y) = 1"));
        }
    }
}
