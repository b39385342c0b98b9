using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using Galnevex.Library;
using Xunit;

namespace Tests
{
    public class PrintTests
    {
        /// <summary>Stand-in database that serves only an empty settings table.</summary>
        class SettingsOnlyDriver : DataBaseDriver
        {
            /// <summary>
            /// Every Select of this driver answers with this table: the settings columns and no
            /// rows.
            /// </summary>
            DataTable Settings()
            {
                DataTable table = new DataTable("_SETTING");
                table.Columns.Add("ID__SETTING", typeof(long));
                table.Columns.Add("PATH", typeof(string));
                table.Columns.Add("VAL", typeof(string));
                table.Columns.Add("ID__USER", typeof(long));
                return table;
            }

            public override bool IsActive() { return true; }
            public override void CreateDataSet() { }
            public override void BeginTransaction() { }
            public override void Commit() { }
            public override void Rollback() { }
            public override bool IsTransaction() { return false; }
            public override void Command(string sql) { }
            public override DataTable Select(string query) { return Settings(); }
            public override DataTable Select(string fields, string from, string where = "", string orderBy = "", string groupBy = "", int limit = 0, int offset = 0) { return Settings(); }
            /// <summary>
            /// No row and no value are found for any query.
            /// </summary>
            public override DataRow TopSelect(string fields, string from, string where = "", string orderBy = "", string groupBy = "") { return null; }
            public override object SimpleSelect(string field, string from, string where = "", string orderBy = "", string groupBy = "") { return null; }
            public override void Delete(string tableName, string where = "") { }
            /// <summary>
            /// Writing through this driver throws, so a print that tried to store anything would
            /// fail the test.
            /// </summary>
            public override DataRow Insert(DataTable dataTable, SetDataRowDelegate setDataRow = null) { throw new NotSupportedException(); }
            public override DataRow Insert(string table, SetDataRowDelegate setDataRow = null) { throw new NotSupportedException(); }
            public override DataRow Update(string table, long id) { throw new NotSupportedException(); }
            public override void Post(DataRow dataRow) { }
            public override DataBaseEngine GetDataBaseEngine() { return DataBaseEngine.MySQL; }
        }

        /// <summary>
        /// A print module of a header and one "Numer" line. It reads only the first row, so it
        /// needs at least one.
        /// </summary>
        public class WydrukProba : PrintModule
        {
            public WydrukProba(PrintManager printManager, Collection<DataRow> dataRows) : base(printManager, dataRows)
            {
            }

            protected override void LoadData()
            {
                // %NUMER% is filled from the row's NUMER column: "FV 1/2024" gives "Faktura nr FV
                // 1/2024".
                FileNamePattern = "Faktura nr %NUMER%";
            }

            public override void CreatePrint()
            {
                BeginDocument();
                PrintManager.Add(PrintFunctions.HeaderLarge("Zażółć gęślą jaźń"));
                PrintManager.Add(PrintFunctions.DoubleText("Numer", DataRows[0]["NUMER"].ToString(), 100));
                EndDocument();
            }
        }

        /// <summary>Prints the module of a print item into a PDF file, as saving to PDF does.</summary>
        static PrintManager PrintToPdf(string fileName)
        {
            DataTable table = new DataTable();
            table.Columns.Add("ID_NAGLOWEK", typeof(long));
            table.Columns.Add("NUMER", typeof(string));
            table.Rows.Add(7L, "FV 1/2024");
            PrintItem printItem = new PrintItem("Faktura", typeof(WydrukProba), false);
            printItem.Rows = new Collection<DataRow> { table.Rows[0] };

            PrintManager printManager = new PrintManager();
            printManager.Printer = new PrinterPDF();
            // The orientation is taken from the item before the module prints.
            printManager.Landscape = printItem.Landscape;
            printItem.CreatePrint(printManager);
            printManager.Prepare();
            printManager.SaveToFile(fileName);
            return printManager;
        }

        /// <summary>
        /// Runs the action with SettingsOnlyDriver as the database driver and puts the previous
        /// driver back even when the action throws. Settings are closed before the driver is
        /// restored, so they are not left holding what SettingsOnlyDriver served.
        /// </summary>
        static T WithSettings<T>(Func<T> action)
        {
            DataBaseDriver driver = DataBase.DataBaseDriver;
            DataBase.DataBaseDriver = new SettingsOnlyDriver();
            try { return action(); }
            finally
            {
                Galnevex.Library.Settings.Close();
                DataBase.DataBaseDriver = driver;
            }
        }

        [Fact]
        public void PolishTextOfAPrintModuleComesOutOfThePdf()
        {
            // A unique temporary name keeps runs apart, and the file is deleted whether the test
            // passes or not.
            string fileName = Path.Combine(Path.GetTempPath(), "PrintTests-" + Guid.NewGuid().ToString("N") + ".pdf");
            try
            {
                WithSettings(() => PrintToPdf(fileName));
                // pdftotext must be on the PATH. "-" sends the text to standard output, and UTF-8
                // on both sides keeps the Polish letters intact.
                Process pdftotext = Process.Start(new ProcessStartInfo("pdftotext", "-enc UTF-8 \"" + fileName + "\" -")
                { UseShellExecute = false, RedirectStandardOutput = true, StandardOutputEncoding = System.Text.Encoding.UTF8 });
                // The output is read to the end before waiting, so a full pipe cannot block the
                // child and leave the wait hanging.
                string text = pdftotext.StandardOutput.ReadToEnd();
                pdftotext.WaitForExit();

                Assert.Contains("Zażółć gęślą jaźń", text);
                // The label and the value are expected joined by a colon and a space.
                Assert.Contains("Numer: FV 1/2024", text);
            }
            finally
            {
                File.Delete(fileName);
            }
        }

        [Fact]
        public void TextAfterTheLastPageBreakGetsItsOwnPage()
        {
            int pages = WithSettings(() =>
            {
                PrintManager printManager = new PrintManager();
                printManager.Printer = new PrinterPDF();
                printManager.Add(new PrintText(printManager.Printer, "Strona pierwsza", 100));
                // The text added after the break starts the second page.
                printManager.NextPage();
                printManager.Add(new PrintText(printManager.Printer, "Strona druga", 100));
                return printManager.PageCount;
            });
            Assert.Equal(2, pages);
        }

        [Fact]
        public void DocumentFileNameIsThePatternFilledFromTheRow()
        {
            string fileName = Path.Combine(Path.GetTempPath(), "PrintTests-" + Guid.NewGuid().ToString("N") + ".pdf");
            try
            {
                PrintManager printManager = WithSettings(() => PrintToPdf(fileName));

                Assert.Equal("Faktura nr FV 1/2024", printManager.FileName);
                Assert.Equal("Faktura", printManager.Title);
            }
            finally
            {
                File.Delete(fileName);
            }
        }
    }
}
