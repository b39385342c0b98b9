/*
 * Exercises the library's printing and reporting against a test MariaDB database that `Open`
 * rebuilds before every test: a bill printout to PDF and to a preview page, the reports window and
 * its chart paging, refusal to mail without a sender address, and the text-file fiscal printer.
 * Each test calls `Open` first and closes `DataBase` in `finally`. `Bill` wraps the first bill row
 * in a `PrintItem` bound to `WydrukRachunekProba`. That print module loads the bill header and
 * items in `LoadData`, then lays them out in `CreatePrint`. `SavingController` stands in for the
 * user, so dialogs neither block nor need a screen answer.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Galnevex.Library;
using Galnevex.WinForms;
using Xunit;

namespace Tests
{
    public class PrintUiTests
    {
        /// <summary>
        /// Used as database name, user and password alike, both for `MariaDb` calls and the
        /// connection string.
        /// </summary>
        const string Db = "tests_print";

        /// <summary>A bill print: number, seller, buyer, items and total.</summary>
        public class WydrukRachunekProba : PrintModule
        {
            /// <summary>
            /// Header row of the bill being printed; `LoadData` fills it and `CreatePrint` reads
            /// the number, buyer and total from it.
            /// </summary>
            DataRow naglowek;
            DataTable pozycje;

            public WydrukRachunekProba(PrintManager printManager, Collection<DataRow> dataRows) : base(printManager, dataRows)
            {
            }

            /// <summary>
            /// Runs before `CreatePrint`, which relies on `naglowek`, `pozycje` and `Title` set
            /// here.
            /// </summary>
            protected override void LoadData()
            {
                naglowek = DataBase.TopSelect("*", "NAGLOWEK", "ID_NAGLOWEK = " + Id);
                // Items are ordered by `LP` so they print in their numbered order.
                pozycje = DataBase.Select("*", "POZYCJA", "ID_NAGLOWEK = " + Id, "LP");
                Title = "Rachunek nr " + naglowek["NUMER"];
                // The test expects `%NUMER%` replaced by the bill number, with its slash turned
                // into an underscore and `.pdf` appended.
                FileNamePattern = "Rachunek nr %NUMER%";
            }

            /// <summary>
            /// Output goes through `PrintManager` between `BeginDocument` and `EndDocument`: title
            /// header, seller from settings, buyer, an item table, then the total line.
            /// </summary>
            public override void CreatePrint()
            {
                PrintFunctions f = PrintFunctions;
                BeginDocument();
                PrintManager.Add(f.HeaderLarge(Title));
                PrintManager.Add(f.DoubleText("Sprzedawca", Settings.ReadString("DaneFirmy", "NazwaFirmy", ""), 50));
                PrintManager.Add(f.DoubleText("Nabywca", naglowek["PLATNIK_NAZWA"].ToString(), 50));
                // Each item becomes one table row of name and value; `Close` ends the table before
                // it is added to the page.
                PrintTable table = f.Table();
                foreach (DataRow pozycja in pozycje.Rows)
                {
                    table.NewRow();
                    table.Add(f.Text(pozycja["NAZWA"].ToString(), 70));
                    table.Add(f.Sum("WARTOSC", pozycja["WARTOSC"], 30));
                }
                table.Close();
                PrintManager.Add(table);
                // With the test data the total is 150, which the PDF test expects as "150,00 zł".
                PrintManager.Add(f.DoubleText("Razem do zapłaty", naglowek["WARTOSC"].ToCurrencyString() + " zł", 100));
                EndDocument();
            }
        }

        /// <summary>
        /// One report summing bill values per buyer over a period; `%BEGIN_DATE%` and `%END_DATE%`
        /// are filled from the chosen period.
        /// </summary>
        public class ReportsProba : Reports
        {
            public ReportsProba()
            {
                AddReport("Sprzedaż według kontrahentów", "SELECT N.PLATNIK_NAZWA, ROUND(SUM(N.WARTOSC), 2) FROM NAGLOWEK N WHERE N.DATA_SPRZEDAZY >= %BEGIN_DATE% AND N.DATA_SPRZEDAZY < %END_DATE% GROUP BY N.PLATNIK_NAZWA", "Nazwa kontrahenta", "Suma [zł]");
            }
        }

        /// <summary>Answers the save box with a path and keeps the name it proposed.</summary>
        class SavingController : IController
        {
            /// <summary>
            /// Returned from `SaveFileBox` as the chosen file.
            /// </summary>
            public string Path;
            /// <summary>
            /// Records the file name the save box was offered, so a test can check the proposed
            /// name.
            /// </summary>
            public string Proposed;
            public string Message;
            /// <summary>
            /// Keeps the last message and answers OK, so message boxes never wait for a user.
            /// </summary>
            public Result Show(string message, MessageType type) { Message = message; return Result.Ok; }
            public string SaveFileBox(string title, string filter, string defaultExt, string fileName = "") { Proposed = fileName; return Path; }
            /// <summary>
            /// Every dialog a test does not expect throws, so an unplanned dialog fails the test
            /// instead of hanging.
            /// </summary>
            public Result Input(string text, out object output, object value = null) => throw new NotSupportedException();
            public string OpenFileBox(string title, string filter, string defaultExt, string fileName = "") => throw new NotSupportedException();
            public long Insert(Editor editor) => throw new NotSupportedException();
            public bool Open(Editor editor) => throw new NotSupportedException();
            public bool Update(Editor editor, long id) => throw new NotSupportedException();
            public long Choice(Choice choice) => throw new NotSupportedException();
            public void Reports(Reports reports) => throw new NotSupportedException();
            public bool BrowserOpen(Browser browser, bool isDialog) => throw new NotSupportedException();
            public bool ViewOpen(Galnevex.Library.View view, bool isDialog) => throw new NotSupportedException();
            public void WebBrowser(string url) => throw new NotSupportedException();
            public void WebBrowser2(string url) => throw new NotSupportedException();
            public void GoToWebsite(string url) => throw new NotSupportedException();
            public void Thread(ThreadStart thread) => throw new NotSupportedException();
        }

        /// <summary>A bill R 1/2025 with two items, dated today, and two more bills 40 days back.</summary>
        static void Open()
        {
            // Tables are dropped and recreated, so auto-increment restarts and the first bill gets
            // ID 1, which the items' `ID_NAGLOWEK` and `Bill` both rely on.
            MariaDb.Ensure(Db, Db, Db);
            string today = DateTime.Today.ToString("yyyy-MM-dd");
            // Forty days back lies inside the 50-to-30-day window the reports test picks, while
            // today's bill lies outside it.
            string earlier = DateTime.Today.AddDays(-40).ToString("yyyy-MM-dd");
            MariaDb.Command(Db, Db, Db,
                "DROP TABLE IF EXISTS _SETTING; DROP TABLE IF EXISTS NAGLOWEK; DROP TABLE IF EXISTS POZYCJA;" +
                "CREATE TABLE _SETTING (ID__SETTING BIGINT AUTO_INCREMENT PRIMARY KEY, PATH VARCHAR(100), VAL MEDIUMTEXT, ID__USER INT);" +
                "CREATE TABLE NAGLOWEK (ID_NAGLOWEK BIGINT AUTO_INCREMENT PRIMARY KEY, NUMER VARCHAR(30), DATA_SPRZEDAZY DATETIME, WARTOSC DECIMAL(19,4), PLATNIK_NAZWA VARCHAR(100));" +
                "CREATE TABLE POZYCJA (ID_POZYCJA BIGINT AUTO_INCREMENT PRIMARY KEY, ID_NAGLOWEK BIGINT, LP INT, NAZWA VARCHAR(200), WARTOSC DECIMAL(19,4));" +
                "INSERT INTO NAGLOWEK (NUMER, DATA_SPRZEDAZY, WARTOSC, PLATNIK_NAZWA) VALUES ('R 1/2025', '" + today + "', 150, 'Żabka Jan Kowalski'), " +
                "('R 2/2025', '" + earlier + "', 80.5, 'Bogdan Nowak'), ('R 3/2025', '" + earlier + "', 19.5, 'Bogdan Nowak');" +
                "INSERT INTO POZYCJA (ID_NAGLOWEK, LP, NAZWA, WARTOSC) VALUES (1, 1, 'Usługa hydrauliczna', 100), (1, 2, 'Uszczelka gumowa', 50);");
            // A connection left open by an earlier test is closed before the driver is replaced.
            if (DataBase.DataBaseDriver != null && DataBase.Active)
                DataBase.Close();
            DataBase.DataBaseDriver = new DataBaseProviderMySQL();
            DataBase.Open(string.Format("Server=127.0.0.1;Port=3306;Database={0};Uid={0};Pwd={0}", Db));
            DataBase.CreateDataSet();
            // Written after `_SETTING` exists and the connection is open; the bill print reads it
            // back as the seller.
            Settings.WriteString("DaneFirmy", "NazwaFirmy", "Hydro-Serwis Sp. z o.o.");
            Utils.IsWinForms = true;
            // The preview test casts the printer to `PrinterGDI`, which depends on the WinForms
            // drivers set here.
            PrintImageDriver.Instance = new PrintImageDriverWinForms();
        }

        /// <summary>
        /// Binds the print to the bill with ID 1, which `Open` inserts with two items.
        /// </summary>
        static PrintItem Bill()
        {
            PrintItem printItem = new PrintItem("Rachunek", typeof(WydrukRachunekProba), false);
            printItem.Rows = new Collection<DataRow> { DataBase.Select("*", "NAGLOWEK", "ID_NAGLOWEK = 1").Rows[0] };
            return printItem;
        }

        [Fact]
        public void SaveToPdfWritesTheBillUnderItsNumber()
        {
            Open();
            // A unique temp name keeps parallel or repeated runs from colliding.
            string fileName = Path.Combine(Path.GetTempPath(), "rachunek-" + Guid.NewGuid().ToString("N") + ".pdf");
            SavingController controller = new SavingController { Path = fileName };
            Controller.IController = controller;
            try
            {
                // `controller.Path` answers the save box, so the PDF is written to `fileName`
                // without user input.
                FormController.SaveToPDF(Bill(), null);

                Assert.Equal("Rachunek nr R 1_2025.pdf", controller.Proposed);
                // Reads the PDF's text through the `pdftotext` command-line tool, which must be on
                // the path, writing UTF-8 to standard output so the Polish letters compare
                // correctly.
                Process pdftotext = Process.Start(new ProcessStartInfo("pdftotext", "-enc UTF-8 \"" + fileName + "\" -")
                { UseShellExecute = false, RedirectStandardOutput = true, StandardOutputEncoding = System.Text.Encoding.UTF8 });
                string text = pdftotext.StandardOutput.ReadToEnd();
                // Output is read to the end before waiting, so a full pipe cannot block the child
                // process.
                pdftotext.WaitForExit();
                foreach (string expected in new[] { "Rachunek nr R 1/2025", "Hydro-Serwis Sp. z o.o.", "Żabka Jan Kowalski", "Usługa hydrauliczna", "Uszczelka gumowa", "150,00 zł" })
                    Assert.Contains(expected, text);
            }
            finally
            {
                File.Delete(fileName);
                DataBase.Close();
            }
        }

        [Fact]
        public void PreviewDrawsThePageOfTheBill()
        {
            Open();
            // A quiet controller, so any message box the preview raises does not block.
            Controller.IController = new SavingController();
            try
            {
                using (FormPrintPreview preview = new FormPrintPreview(Bill()))
                {
                    // `Build` runs the print module; the two-item bill is expected to fit on one
                    // page.
                    Assert.True(preview.Build());
                    Assert.Equal(1, preview.PrintManager.PageCount);
                    Assert.Equal("Rachunek nr R 1/2025", preview.PrintManager.Title);
                    PrinterGDI printer = (PrinterGDI)preview.PrintManager.Printer;
                    // Renders page 1 to a bitmap, which is disposed after the pixel checks.
                    using (Bitmap page = printer.PreparePage(preview.PrintManager, 1, 1))
                    {
                        Assert.Equal(826, page.Width);
                        int dark = 0;
                        // Only the top quarter is scanned, where the title and the seller and
                        // buyer lines sit; more than 500 dark pixels shows text was actually
                        // drawn.
                        for (int y = 0; y < page.Height / 4; y++)
                            for (int x = 0; x < page.Width; x++)
                                if (page.GetPixel(x, y).GetBrightness() < 0.5f)
                                    dark++;
                        Assert.True(dark > 500, "too little drawn: " + dark);
                    }
                }
            }
            finally
            {
                DataBase.Close();
            }
        }

        [Fact]
        public void ReportsWindowSumsThePeriodChosen()
        {
            Open();
            Controller.IController = new SavingController();
            try
            {
                ReportsProba reports = new ReportsProba();
                using (FormReports form = new FormReports(reports))
                {
                    form.Show();
                    // `DoEvents` lets the shown form finish loading before its private controls
                    // are set. The asserts that follow expect the sum to be recomputed from the
                    // control change events alone. From 50 to 30 days back, only the two bills
                    // dated 40 days back qualify: 80.5 + 19.5 = 100. Both have the same buyer, so
                    // there is one row.
                    Application.DoEvents();
                    ((ComboBox)Private.Get(form, "comboPeriod")).SelectedIndex = 13;
                    ((DateTimePicker)Private.Get(form, "pickerBegin")).Value = DateTime.Today.AddDays(-50);
                    ((DateTimePicker)Private.Get(form, "pickerEnd")).Value = DateTime.Today.AddDays(-30);
                    Assert.Equal(100m, reports.Sum);
                    Assert.Equal("Suma: 100,00 zł", ((Label)Private.Get(form, "labelSum")).Text);
                    Assert.Equal(1, reports.Report.DataTable.Rows.Count);
                    Assert.NotNull(((PictureBox)Private.Get(form, "pictureChart")).Image);
                    form.Close();
                }
                // The chosen period index is expected to be saved in settings by the time the form
                // is closed.
                Assert.Equal(13, Settings.ReadInt("Report", "Period", 0));
            }
            finally
            {
                DataBase.Close();
            }
        }

        [Fact]
        public void ChartPagesBarsThatDoNotFit()
        {
            Open();
            try
            {
                // The cross join with six `SEQ` values adds 6 rows per existing bill, 18 in all.
                // Buyer names are `K` plus ID plus `SEQ`, for example 11 to 61 for ID 1, so all 18
                // differ and each makes its own bar.
                MariaDb.Command(Db, Db, Db, "INSERT INTO NAGLOWEK (NUMER, DATA_SPRZEDAZY, WARTOSC, PLATNIK_NAZWA) SELECT CONCAT('X', ID_NAGLOWEK), DATA_SPRZEDAZY, 10, CONCAT('K', ID_NAGLOWEK + SEQ) FROM NAGLOWEK, (SELECT 10 SEQ UNION SELECT 20 UNION SELECT 30 UNION SELECT 40 UNION SELECT 50 UNION SELECT 60) S");
                ReportsProba reports = new ReportsProba();
                reports.BeginDate = DateTime.Today.AddDays(-100);
                reports.EndDate = DateTime.Today;
                reports.Open();
                using (Bitmap bitmap = new Bitmap(300, 200))
                {
                    // On 300 pixels the bars cannot all fit, so a scroll range must appear.
                    // Scrolling to its end and redrawing must keep the value at the maximum.
                    reports.Report.PrepareChart(bitmap, 300, 200);
                    Assert.True(reports.Report.ScrollVisible);
                    Assert.True(reports.Report.ScrollMax > 0);
                    reports.Report.ScrollValue = reports.Report.ScrollMax;
                    reports.Report.PrepareChart(bitmap, 300, 200);
                    Assert.Equal(reports.Report.ScrollMax, reports.Report.ScrollValue);
                }
                using (Bitmap bitmap = new Bitmap(3000, 200))
                {
                    // Set before the wide draw; at 3000 pixels every bar fits, so the scroll bar
                    // hides and the position is expected back at 0.
                    reports.Report.FirstDraw = true;
                    reports.Report.PrepareChart(bitmap, 3000, 200);
                    Assert.False(reports.Report.ScrollVisible);
                    Assert.Equal(0, reports.Report.ScrollValue);
                }
            }
            finally
            {
                DataBase.Close();
            }
        }

        [Fact]
        public void MailWithoutSenderAddressIsRefused()
        {
            Open();
            // The real `FormController` is used so the refusal shows as a message box, which
            // `Dialogs.Answer` confirms with OK while collecting its text.
            Controller.IController = new FormController();
            try
            {
                // Starts true so the assert proves `OpenSendMail` returned false rather than never
                // running; `Open` stores no sender address.
                bool sent = true;
                var texts = Dialogs.Answer(DialogResult.OK, () => sent = FormSendMail.OpenSendMail(Bill()));
                Assert.False(sent);
                Assert.Contains(texts, t => t.StartsWith("Brak adresu e-mail nadawcy"));
            }
            finally
            {
                DataBase.Close();
            }
        }

        [Fact]
        public void FiscalStandInWritesTheReceiptAndRefusesMisuse()
        {
            Open();
            string fileName = Path.Combine(Path.GetTempPath(), "paragon-" + Guid.NewGuid().ToString("N") + ".txt");
            // Pointing the fiscal printer's port at a temp file makes `Thermal` write the receipt
            // there as text.
            Settings.WriteString("DrukarkaFiskalna", "Port", fileName);
            try
            {
                DrukarkaFiskalna drukarka = new Thermal();
                drukarka.Otworz();
                // A line before `Start` is refused.
                Assert.Throws<InvalidOperationException>(() => drukarka.Linia(1, "Usługa", 1, "szt.", "A", 10, 10, 0, 2));
                drukarka.Start("R 1/2025", "", 2);
                drukarka.Linia(1, "Usługa hydrauliczna", 2, "godz.", "A", 50, 100, 0, 2);
                // `Stop` is refused after a line but before a payment form is given.
                Assert.Throws<InvalidOperationException>(() => drukarka.Stop(100, 100));
                // The last argument sets the quantity's decimals: 2 prints "2.00 godz." and 0
                // prints "10 szt.". The values are 2 × 50 = 100 and 10 × 5 = 50, so payment and
                // total are both 150.
                drukarka.Linia(2, "Uszczelka gumowa", 10, "szt.", "A", 5, 50, 0, 0);
                drukarka.FormaPlatnosci("Gotówka", 150);
                drukarka.Stop(150, 150);
                drukarka.Zamknij();

                string text = File.ReadAllText(fileName);
                Assert.Contains("Numer: R 1/2025", text);
                Assert.Contains("1. Usługa hydrauliczna | 2.00 godz. x 50.00 = 100.00 | PTU A", text);
                Assert.Contains("2. Uszczelka gumowa | 10 szt. x 5.00 = 50.00", text);
                Assert.Contains("Płatność: Gotówka 150.00", text);
                Assert.Contains("SUMA: 150.00", text);
            }
            finally
            {
                File.Delete(fileName);
                DataBase.Close();
            }
        }
    }
}
