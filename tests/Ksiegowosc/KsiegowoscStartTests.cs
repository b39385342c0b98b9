using System.Linq;
using Galnevex.Library;
using Xunit;

namespace Tests
{
    public class KsiegowoscStartTests
    {
        const string Db = "ks_start";

        static string Schema() => (string)MariaDb.Scalar(Db, Db, Db,
            "SELECT GROUP_CONCAT(CONCAT(TABLE_NAME, '.', COLUMN_NAME, ' ', COLUMN_TYPE) ORDER BY TABLE_NAME, ORDINAL_POSITION) FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = '" + Db + "'");

        static string Rows() => string.Join(",", new[] { "_USER", "KONTRAHENT_KATEGORIA", "KRAJ", "VATSPRZEDAZ_RODZAJ", "VATZAKUPY_RODZAJ", "_KSEF_DOCUMENT_TYPE", "ZUS", "OKRES" }
            .Select(t => MariaDb.Scalar(Db, Db, Db, "SELECT COUNT(*) FROM " + t)));

        [Fact]
        public void FirstStartMakesTheSchemaOfANewDatabaseAndTheSecondChangesNothing()
        {
            KsiegowoscDb.Open(Db);
            Assert.True(UserContext.IsLogged);
            // Data of the jobs that the start's steps must leave as it is: a ZUS month and a period opened again.
            MariaDb.Command(Db, Db, Db, "INSERT INTO ZUS (ID_ZUS, ROK, MIESIAC, ZDROWOTNE) VALUES (1, 2025, 3, 100)");
            MariaDb.Command(Db, Db, Db, "INSERT INTO OKRES (ID_OKRES, RODZAJ, ROK, MIESIAC, ZAMKNIETY) VALUES (1, 1, 2025, 3, FALSE)");
            string schema = Schema(), rows = Rows();
            KsiegowoscDb.Connect();
            Assert.Equal(schema, Schema());
            Assert.Equal(rows, Rows());
            Assert.Equal(2025, System.Convert.ToInt32(MariaDb.Scalar(Db, Db, Db, "SELECT ROK FROM ZUS")));
            Assert.Equal(0, System.Convert.ToInt32(MariaDb.Scalar(Db, Db, Db, "SELECT ZAMKNIETY FROM OKRES")));
            Settings.Close();
            DataBase.Close();
        }
    }
}
