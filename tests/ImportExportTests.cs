/*
 * Runs the import/export program's entry point in process and checks its results on SQLite files
 * it creates in a unique temporary folder. Run finds the non-public static Main of
 * ImportExport.Program by reflection and returns its exit code, and Scalar opens a connection of
 * its own to read one value back from a file. One test builds a source database of two tables,
 * copies it with the "Kopiowanie" argument, and compares the text, real and BLOB values, the row
 * count and a column type in the copy. The other checks the exit codes for too few arguments and
 * for a missing source.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Reflection;
using Xunit;

namespace Tests
{
    public class ImportExportTests
    {
        static int Run(params string[] args)
        {
            var main = typeof(ImportExport.DataBase).Assembly.GetType("ImportExport.Program")
                .GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
            // The argument array is wrapped in an object[] so Invoke passes it as Main's one
            // string[] parameter, and the boxed result is unboxed as an int exit code.
            return (int)main.Invoke(null, new object[] { args });
        }

        internal static object Scalar(string file, string sql)
        {
            using (var c = new SQLiteConnection("Data Source=" + file + "; Version=3", true))
            {
                c.Open();
                using (var cmd = new SQLiteCommand(sql, c))
                    return cmd.ExecuteScalar();
            }
        }

        [Fact]
        public void CopiesEveryTableAndRowOfSQLiteFile()
        {
            // A Guid in "N" form gives each run its own folder, so the source and the copy never
            // meet files left by an earlier run.
            string dir = Path.Combine(Path.GetTempPath(), "ie" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string src = Path.Combine(dir, "src.db"), dst = Path.Combine(dir, "dst.db");
            using (var c = new SQLiteConnection("Data Source=" + src + "; Version=3", true))
            {
                c.Open();
                using (var cmd = new SQLiteCommand("CREATE TABLE KONTRAHENT (ID INTEGER PRIMARY KEY AUTOINCREMENT, NAZWA TEXT, KWOTA REAL, ILOSC INTEGER, DATA TEXT, PLIK BLOB);" +
                    "INSERT INTO KONTRAHENT (NAZWA, KWOTA, ILOSC, DATA, PLIK) VALUES ('Zażółć gęślą jaźń', 12.5, 7, '2026-01-02', X'DEADBEEF');" +
                    "CREATE TABLE UWAGI (A INTEGER, B TEXT); INSERT INTO UWAGI VALUES (1, 'x'); INSERT INTO UWAGI VALUES (2, 'y');", c))
                    cmd.ExecuteNonQuery();
            }

            Assert.Equal(0, Run(src, dst, "Kopiowanie"));

            Assert.Equal("Zażółć gęślą jaźń", Scalar(dst, "SELECT NAZWA FROM KONTRAHENT"));
            Assert.Equal(12.5, Convert.ToDouble(Scalar(dst, "SELECT KWOTA FROM KONTRAHENT")));
            Assert.Equal("2026-01-02", Scalar(dst, "SELECT DATA FROM KONTRAHENT"));
            Assert.Equal(new byte[] { 0xDE, 0xAD, 0xBE, 0xEF }, Scalar(dst, "SELECT PLIK FROM KONTRAHENT"));
            Assert.Equal(2L, Scalar(dst, "SELECT COUNT(*) FROM UWAGI"));
            // The INTEGER (Int64) column keeps its type.
            Assert.Contains("ILOSC INTEGER", (string)Scalar(dst, "SELECT sql FROM sqlite_master WHERE name = 'KONTRAHENT'"));
        }

        [Fact]
        public void ExitCodesForMissingArgumentsAndSource()
        {
            Assert.Equal(-1, Run("a.db", "b.db"));
            Assert.Equal(-3, Run(Path.Combine(Path.GetTempPath(), "brak" + Guid.NewGuid().ToString("N") + ".db"), "b.db", "x"));
        }
    }
}
