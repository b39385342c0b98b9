/*
 * Checks a bill's prints (preview, PDF of the bill and of the letters printed from it), its
 * sending by SMTP and the reports, against a shared test database. Bill inserts header and item
 * rows straight into the tables, the way the bill editor stores them, and PrintOf finds a print of
 * the documents list by its title and limits it to that bill's row. Parameters fills the print's
 * options, SaveToPdf saves the print through the program's controller to a temp path, and PdfText
 * turns the PDF into text with the pdftotext tool and deletes the file. Every test opens the
 * database first and closes it in finally.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Galnevex.Library;
using Galnevex.WinForms;
using TalroVia.Rachunek;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Printing a bill and the letters beside it from the documents list (preview, PDF, e-mail),
    /// and the reports ("Zestawienia").
    /// </summary>
    public class PrintAndReportTests
    {
        /// <summary>
        /// Every test in the class opens the same database name, and Open is called again at the
        /// start of each one.
        /// </summary>
        const string Db = "tests_print_report";

        /// <summary>A fresh database opened as the program opens it, with its licence read.</summary>
        static void Open()
        {
            RachunekDb.Open(Db);
            License.Initialize();
        }

        static void Close()
        {
            Settings.Close();
            DataBase.Close();
        }

        /// <summary>A bill (kind 1) with its items, signed as the bill editor stores it (MNOZNIK -1).</summary>
        internal static long Bill(string numer, DateTime wystawiony, DateTime termin, string nabywca, params (string Nazwa, decimal Ilosc, decimal Cena)[] pozycje)
        {
            // The header value is the plain sum of quantity × price, because the items carry no
            // discount; worked: 2 × 150.5 + 1 × 40 = 341.
            decimal wartosc = pozycje.Sum(p => p.Ilosc * p.Cena);
            DataRow naglowek = DataBase.Insert("NAGLOWEK", r =>
            {
                r["ID_DOKUMENT"] = 1;
                r["NUMER"] = numer;
                r["DATA_WYSTAWIENIA"] = wystawiony;
                r["DATA_SPRZEDAZY"] = wystawiony;
                r["MIEJSCE_WYSTAWIENIA"] = "Warszawa";
                r["PLATNIK_NAZWA"] = nabywca;
                r["PLATNIK_ADRES"] = "Krótka 5";
                r["PLATNIK_KOD"] = "30-001";
                r["PLATNIK_MIEJSCOWOSC"] = "Kraków";
                r["PLATNIK_NIP"] = "6770065406";
                r["ADRESAT_EMAIL"] = "jan@nabywca.example";
                r["PLATNOSC_IDENTYFIKATOR"] = "przelew";
                r["ZAPLACONO"] = false;
                r["ROZLICZONY"] = false;
                r["DATA_TERMIN"] = termin;
                // The days to payment are derived from the two dates, so they match the due date
                // stored beside them.
                r["DNI_TERMIN"] = (termin - wystawiony).Days;
                r["KONTO"] = "10105000997603123456789123";
                r["BANK"] = "Bank Testowy";
                r["WALUTA_IDENTYFIKATOR"] = "PLN";
                r["WALUTA_SYMBOL"] = "zł";
                r["WALUTA_KURS"] = 1;
                // The header and each item use the same multiplier, -1.
                r["MNOZNIK"] = -1;
                r["WARTOSC"] = wartosc;
                r["WARTOSC_WALUTA"] = wartosc;
            });
            long id = Convert.ToInt64(naglowek["ID_NAGLOWEK"]);
            // Item numbers run from 1 in the order the tuples are given.
            int lp = 0;
            foreach (var p in pozycje)
                DataBase.Insert("POZYCJA", r =>
                {
                    r["ID_NAGLOWEK"] = id;
                    r["LP"] = ++lp;
                    r["MNOZNIK"] = -1;
                    r["NAZWA"] = p.Nazwa;
                    r["JM_IDENTYFIKATOR"] = "godz.";
                    r["ILOSC"] = p.Ilosc;
                    r["CENA"] = p.Cena;
                    r["CENA_WALUTA"] = p.Cena;
                    r["RABAT"] = 0;
                    r["WARTOSC"] = p.Ilosc * p.Cena;
                    r["WARTOSC_WALUTA"] = p.Ilosc * p.Cena;
                    r["ROZNICOWA"] = false;
                });
            return id;
        }

        /// <summary>Bill 1/2026 issued 30 days ago, due a week later and not paid.</summary>
        static long Bill() => Bill("1/2026", Issued, Issued.AddDays(7), "Jan Kowalski Usługi",
            ("Usługa konsultingowa", 2, 150.5m), ("Dojazd do klienta", 1, 40m));

        /// <summary>
        /// Taken relative to today, so the default bill is always past its due date, which the
        /// payment demand and interest note need.
        /// </summary>
        static DateTime Issued => DateTime.Today.AddDays(-30);

        /// <summary>The print of the documents list with the given title, for the bill chosen in the list.</summary>
        internal static PrintItem PrintOf(string title, long id)
        {
            BrowserDokumenty browser = new BrowserDokumenty();
            // The list is opened so that its DataTable and its print items exist before one is
            // picked.
            browser.Open();
            // First throws when no print of the list carries the title.
            PrintItem item = browser.PrintItems.Cast<PrintItem>().First(i => i.Title == title);
            // The print gets only the rows of this bill, as if it were the one selected in the
            // list.
            item.Rows = new System.Collections.ObjectModel.Collection<DataRow>(browser.DataTable.Rows.Cast<DataRow>().Where(r => Convert.ToInt64(r["ID_NAGLOWEK"]) == id).ToList());
            return item;
        }

        /// <summary>Sets print parameters as the documents list does ("Section.Key" fields).</summary>
        static void Parameters(PrintItem item, params (string Name, EditorFieldType Type, object Value)[] values)
        {
            // The section gets an empty name and the fields carry the full "Section.Key" names,
            // the form the print reads its parameters in.
            EditorSection parameters = new EditorSection("");
            foreach (var v in values)
            {
                parameters.AddDataField("", v.Name, v.Type, false);
                parameters[v.Name].Value = v.Value;
            }
            item.SetParameters(parameters);
        }

        /// <summary>Saves the print through FormController.SaveToPDF; the text of the file and the name proposed.</summary>
        static (string Text, string Proposed, string File) SaveToPdf(PrintItem item)
        {
            // The file name gets a GUID so parallel or repeated runs do not collide in the temp
            // folder.
            SaveAs controller = new SaveAs { Path = Path.Combine(Path.GetTempPath(), "h-" + Guid.NewGuid().ToString("N") + ".pdf") };
            Controller.IController = controller;
            FormController.SaveToPDF(item, null);
            // PdfText deletes the PDF, so the returned File path no longer exists once this method
            // returns.
            return (PdfText(controller.Path), controller.Proposed, controller.Path);
        }

        static string Run(string program, string arguments)
        {
            // The tool must be on the PATH; its output is read back as UTF-8 so Polish letters
            // compare correctly.
            Process process = Process.Start(new ProcessStartInfo(program, arguments)
            { UseShellExecute = false, RedirectStandardOutput = true, StandardOutputEncoding = Encoding.UTF8 });
            // Output is read to its end before waiting, so a full pipe cannot block the child
            // while the test waits for it.
            string text = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return text;
        }

        static string PdfText(string fileName)
        {
            Assert.True(File.Exists(fileName), "no PDF written");
            // "-layout" keeps the columns of the print on one line, and "-" sends the text to
            // standard output instead of a file.
            string text = Run("pdftotext", "-enc UTF-8 -layout \"" + fileName + "\" -");
            File.Delete(fileName);
            return text;
        }

        [Fact]
        public void BillShowsInThePreviewAndItsPdfHoldsNumberSellerBuyerItemsAndTotal()
        {
            Open();
            try
            {
                long id = Bill();
                PrintItem item = PrintOf("Rachunek", id);
                using (FormPrintPreview preview = new FormPrintPreview(item))
                {
                    // The preview has to build, and the bill with its two items fills two pages.
                    Assert.True(preview.Build());
                    Assert.Equal(2, preview.PrintManager.PageCount);
                }

                // As "Zapisz do PDF" of the list, "Oryginał..." of its submenu (Wydruk/OryginalKopia1 is on).
                Assert.True(Settings.ReadBool("Wydruk", "OryginalKopia1", false));
                // Only the original is chosen, so the name is proposed with "oryginał" and the
                // text holds no copy.
                Parameters(item, ("Dokument.JestOryginal", EditorFieldType.checkbox, true), ("Dokument.JestKopia", EditorFieldType.checkbox, false),
                    ("Dokument.JestOryginalKopia", EditorFieldType.checkbox, false));
                var pdf = SaveToPdf(item);

                // The "/" of the number cannot stand in a file name, so 1/2026 is proposed as
                // 1_2026.
                Assert.Equal("Rachunek nr 1_2026 - oryginał.pdf", pdf.Proposed);
                Assert.DoesNotContain("kopia", pdf.Text);
                // Amounts come with a decimal comma, and 341,00 is also written out in Polish
                // words.
                foreach (string expected in new[] { "Rachunek nr 1/2026", "oryginał", "Firma Testowa", "NIP: 5260250274", "Jan Kowalski Usługi",
                    "Usługa konsultingowa", "150,50", "301,00", "Dojazd do klienta", "Razem:", "341,00", "Do zapłaty: 341,00 zł", "trzysta czterdzieści jeden złotych 00/100" })
                    Assert.Contains(expected, pdf.Text);
            }
            finally
            {
                Close();
            }
        }

        [Fact]
        public void PaymentReceiptKpNamesTheBillPayerAndAmount()
        {
            Open();
            try
            {
                // Settled in cash under the receipt number KP 1/2026.
                long id = Bill();
                // The settlement date and receipt number are written straight into the header; the
                // KP print reads both of them.
                DataBase.Command("UPDATE NAGLOWEK SET ROZLICZONY = TRUE, ROZLICZENIE_DATA = '" + DateTime.Today.ToString("yyyy-MM-dd") + "', ROZLICZENIE_NUMER = 'KP 1/2026' WHERE ID_NAGLOWEK = " + id);
                PrintItem item = PrintOf("Dowód wpłaty KP / BP", id);
                // The kind chosen is KP, and it shows up both in the proposed name and in the
                // title.
                Parameters(item, ("WydrukDowodWplaty.Rodzaj", EditorFieldType.Integer, DowodWplatyRodzaj.KP));
                var pdf = SaveToPdf(item);

                Assert.Equal("Dowód wpłaty KP nr KP 1_2026.pdf", pdf.Proposed);
                foreach (string expected in new[] { "Dowód wpłaty KP nr KP 1/2026", "Data wystawienia: " + DateTime.Today.ToString("yyyy-MM-dd"), "Firma Testowa",
                    "Jan Kowalski Usługi", "Rachunek nr 1/2026", "Z dnia " + Issued.ToString("yyyy-MM-dd"), "341,00 zł", "Słownie: trzysta czterdzieści jeden 00/100" })
                    Assert.Contains(expected, pdf.Text);
            }
            finally
            {
                Close();
            }
        }

        [Fact]
        public void PaymentDemandCallsForTheAmountOfTheBill()
        {
            Open();
            try
            {
                PrintItem item = PrintOf("Wezwanie do zapłaty", Bill());
                Parameters(item, ("WezwanieDoZaplaty.Rodzaj", EditorFieldType.Integer, WydrukWezwanieDoZaplatyRodzaj.Przedsadowne),
                    ("WezwanieDoZaplaty.IloscDni", EditorFieldType.NumericInteger, 14), ("WezwanieDoZaplaty.PodpisWierzyciela", EditorFieldType.String, "Anna Nowak"));
                var pdf = SaveToPdf(item);

                Assert.Equal("Przedsądowne wezwanie do zapłaty dla Jan Kowalski Usługi.pdf", pdf.Proposed);
                // All runs of whitespace are joined into single spaces, because the layout text
                // breaks the demand's sentences across lines and columns.
                string text = string.Join(" ", pdf.Text.Split(new[] { ' ', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries));
                foreach (string expected in new[] { "Przedsądowne wezwanie do zapłaty", "Jan Kowalski Usługi", "dokument Rachunek nr 1/2026 z dnia " + Issued.ToString("yyyy-MM-dd"),
                    "na kwotę 341,00 zł (słownie: trzysta czterdzieści jeden złotych 00/100)", "terminie 14 dni", "rachunek bankowy 10105000997603123456789123",
                    "na drogę postępowania sądowego", "Anna Nowak", "Podpis wierzyciela" })
                    Assert.Contains(expected, text);
            }
            finally
            {
                Close();
            }
        }

        [Fact]
        public void PaymentDemandIsRefusedForAPaidBillOrOneNotYetDue()
        {
            Open();
            try
            {
                long paid = Bill();
                DataBase.Command("UPDATE NAGLOWEK SET ZAPLACONO = TRUE WHERE ID_NAGLOWEK = " + paid);
                long notDue = Bill("2/2026", DateTime.Today, DateTime.Today.AddDays(1), "Jan Kowalski Usługi", ("Usługa", 1, 10m));
                // Each case pairs a bill with a part of the refusal message that it must produce.
                foreach (var (id, message) in new[] { (paid, "z odroczonym terminem płatności"), (notDue, "upłynął termin płatności") })
                {
                    // A fresh SaveAs for each case, so a name proposed in the first pass cannot
                    // leak into the second.
                    SaveAs controller = new SaveAs();
                    Controller.IController = controller;
                    var texts = Dialogs.Answer(DialogResult.OK, () => FormController.SaveToPDF(PrintOf("Wezwanie do zapłaty", id), null));
                    Assert.Contains(texts, t => t.Contains(message));
                    // No name is proposed, which shows the refusal stopped the save before it
                    // asked where to write.
                    Assert.Null(controller.Proposed);
                }
            }
            finally
            {
                Close();
            }
        }

        [Fact]
        public void InterestNoteShowsTheDelayOfAnOpenBill()
        {
            Open();
            try
            {
                // The bill is open and overdue, so the note has no payment date and counts the
                // delay up to now.
                var pdf = SaveToPdf(PrintOf("Nota odsetkowa", Bill()));

                Assert.Equal("Nota odsetkowa dla Jan Kowalski Usługi.pdf", pdf.Proposed);
                foreach (string expected in new[] { "Nota odsetkowa dla Rachunek nr 1/2026", "Jan Kowalski Usługi", "transakcjach handlowych", "Kwota dokumentu: 341,00 zł",
                    "Termin zapłaty: " + Issued.AddDays(7).ToString("yyyy-MM-dd"), "Data zapłaty: brak", "Ilość dni zwłoki:", "Kwota odsetek:" })
                    Assert.Contains(expected, pdf.Text);
            }
            finally
            {
                Close();
            }
        }

        [Fact]
        public void InterestIsChargedForTheDaysLateAtTheRatesOfTheirPeriods()
        {
            Open();
            try
            {
                // Fixed 11.25%: due Monday 2025-03-03, settled 2025-04-02, 30 days: 1000 × 30 × 0.1125 / 365 = 9.2466.
                // Commercial rates: due Monday 2025-12-15, settled 2026-01-14: 16 days at 15.25% and 14 at 14% = 6.6849 + 5.3699.
                foreach (var (rodzaj, termin, zaplata, dni, odsetki) in new[] {
                    (WydrukNotaOdsetkowaRodzajOdsetek.Umowne, new DateTime(2025, 3, 3), new DateTime(2025, 4, 2), 30, "9,25"),
                    (WydrukNotaOdsetkowaRodzajOdsetek.TransakcjeHandlowe, new DateTime(2025, 12, 15), new DateTime(2026, 1, 14), 30, "12,05") })
                {
                    // Each bill is issued a week before its due date, for 1000 zł, so the interest
                    // depends only on the rate and the days late.
                    long id = Bill("N/" + rodzaj, termin.AddDays(-7), termin, "Jan Kowalski Usługi", ("Usługa", 1, 1000m));
                    // The settlement date is the day the delay ends, and the note shows it as the
                    // payment date.
                    DataBase.Command("UPDATE NAGLOWEK SET ROZLICZONY = TRUE, ROZLICZENIE_DATA = '" + zaplata.ToString("yyyy-MM-dd") + "' WHERE ID_NAGLOWEK = " + id);
                    PrintItem item = PrintOf("Nota odsetkowa", id);
                    // The rate of 11.25% is passed in both cases; for commercial interest the
                    // amount follows the period rates in the comment above, 6.6849 + 5.3699 =
                    // 12.0548, printed as 12,05.
                    Parameters(item, ("NotaOdsetkowa.RodzajOdsetek", EditorFieldType.Integer, rodzaj), ("NotaOdsetkowa.StopaProcentowa", EditorFieldType.Decimal, 11.25m));
                    string text = SaveToPdf(item).Text;

                    Assert.Contains("Data zapłaty: " + zaplata.ToString("yyyy-MM-dd"), text);
                    Assert.Contains("Ilość dni zwłoki: " + dni + " dni", text);
                    Assert.Contains("Kwota odsetek: " + odsetki + " zł", text);
                }
            }
            finally
            {
                Close();
            }
        }

        [Fact]
        public void BillIsMailedOverSmtpWithItsPdfAttached()
        {
            Open();
            SmtpSink sink = new SmtpSink();
            try
            {
                long id = Bill();
                // The firm's address is needed as the sender, and the SMTP server and port point
                // at the local sink.
                Settings.WriteString("DaneFirmy", "Email", "biuro@firma.example");
                Settings.WriteInt("Mail", "Way", MailSending.SMTP);
                Settings.WriteString("Mail", "Server", "127.0.0.1");
                Settings.WriteInt("Mail", "Port", sink.Port);
                // The real controller is put back, since a SaveAs left by another test would take
                // the place of the mail window's dialogs.
                Controller.IController = new FormController();

                // "Wyślij" of the mail window, pressed as soon as it shows.
                bool sent = false;
                // A Windows Forms timer ticks on the UI thread, so it can find and press the mail
                // window while that window runs its own message loop.
                System.Windows.Forms.Timer press = new System.Windows.Forms.Timer { Interval = 200 };
                press.Tick += (s, e) =>
                {
                    FormEditor form = Application.OpenForms.OfType<FormEditor>().FirstOrDefault(f => f.Visible);
                    if (form != null)
                    {
                        // The timer stops before the click, so the button is pressed only once.
                        press.Stop();
                        ((Button)Private.Get(form, "buttonSave")).PerformClick();
                    }
                };
                press.Start();
                var texts = Dialogs.Answer(DialogResult.OK, () => sent = FormSendMail.OpenSendMail(PrintOf("Rachunek", id)));
                press.Dispose();
                // The sink is waited on before it is read, so the message has fully arrived before
                // the checks.
                sink.Wait();

                Assert.Empty(texts);
                Assert.True(sent);
                Assert.Equal(new[] { "jan@nabywca.example" }, sink.Recipients);
                Assert.Contains("Subject: Rachunek nr 1/2026", sink.Data);
                Assert.Contains("filename=\"Rachunek nr 1_2026.pdf\"", sink.Data);
                string[] lines = sink.Data.Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
                // The attachment starts after the blank line that ends the headers of its
                // application/pdf part.
                int start = Array.FindIndex(lines, l => l.ToLowerInvariant().StartsWith("content-type: application/pdf"));
                start = Array.IndexOf(lines, "", start) + 1;
                // Its base64 lines run until a blank line or the next MIME boundary, and they are
                // joined into one string before decoding.
                string attachment = string.Concat(lines.Skip(start).TakeWhile(l => l.Length > 0 && !l.StartsWith("--")));
                string fileName = Path.Combine(Path.GetTempPath(), "h-" + Guid.NewGuid().ToString("N") + ".pdf");
                File.WriteAllBytes(fileName, Convert.FromBase64String(attachment));
                Assert.Contains("Rachunek nr 1/2026", PdfText(fileName));
                // After sending, the header must be marked as sent.
                Assert.True(Utils.ToBool(DataBase.SimpleSelect("WYSLANY", "NAGLOWEK", "ID_NAGLOWEK = " + id, "", "")));
            }
            finally
            {
                Close();
            }
        }

        [Fact]
        public void ReportOfThePeriodListsItsRowsAndSum()
        {
            Open();
            try
            {
                // The first two bills fall on the same day at different hours, so the daily report
                // has to add them up into one day: 100 + 60 = 160.
                Bill("1/2026", new DateTime(2026, 11, 3, 9, 30, 0), new DateTime(2026, 11, 10), "Jan Kowalski Usługi", ("Usługa", 1, 100m));
                Bill("2/2026", new DateTime(2026, 11, 3, 16, 0, 0), new DateTime(2026, 11, 10), "Anna Nowak", ("Usługa", 2, 30m));
                // A bill issued late in the evening of the period's last day still counts, while
                // bill 4, issued the day after the period ends, does not.
                Bill("3/2026", new DateTime(2026, 11, 30, 23, 0, 0), new DateTime(2026, 12, 7), "Anna Nowak", ("Usługa", 1, 49.5m));
                Bill("4/2026", new DateTime(2026, 12, 1), new DateTime(2026, 12, 8), "Anna Nowak", ("Usługa", 1, 1000m));
                long proforma = Bill("P 1/2026", new DateTime(2026, 11, 15), new DateTime(2026, 11, 22), "Anna Nowak", ("Usługa", 1, 500m));
                // Kind 5 turns this bill into a pro-forma, which is left out of the later sums.
                DataBase.Command("UPDATE NAGLOWEK SET ID_DOKUMENT = 5 WHERE ID_NAGLOWEK = " + proforma);
                ReportsRachunek Report(string title, int sort = 0, int direction = 0)
                {
                    ReportsRachunek reports = new ReportsRachunek();
                    reports.BeginDate = new DateTime(2026, 11, 1);
                    reports.EndDate = new DateTime(2026, 11, 30);
                    // The report is chosen by its title; an unknown title gives an index of -1.
                    reports.CurrentReportIndex = reports.ReportsList.Select(r => r.ToString()).ToList().IndexOf(title);
                    reports.Sort = sort;
                    reports.Direction = direction;
                    reports.Open();
                    return reports;
                }

                // A pro-forma counts while Dokumenty/SumaProforma is on, as it is by default.
                Assert.Equal(709.5m, Report("Wartościowa sprzedaż według dni").Sum);
                Settings.WriteBool("Dokumenty", "SumaProforma", false);
                ReportsRachunek days = Report("Wartościowa sprzedaż według dni");
                Assert.Equal(new[] { "2026-11-03 160,00", "2026-11-30 49,50" },
                    days.Report.DataTable.Rows.Cast<DataRow>().Select(r => Utils.ToDateString(r[0]) + " " + Utils.ToCurrencyString(r[1], 2)));
                // Without the pro-forma the sum drops to 160 + 49.5 = 209.5.
                Assert.Equal(209.5m, days.Sum);
                ReportsRachunek buyers = Report("Wartościowa sprzedaż według kontrahentów", 1, 1);
                Assert.Equal(new[] { "Anna Nowak 109,50", "Jan Kowalski Usługi 100,00" },
                    buyers.Report.DataTable.Rows.Cast<DataRow>().Select(r => r[0] + " " + Utils.ToCurrencyString(r[1], 2)));
                Assert.Equal(209.5m, buyers.Sum);
            }
            finally
            {
                Close();
            }
        }

        [Fact]
        public void EveryReportRunsOnTheServer()
        {
            Open();
            try
            {
                Bill();
                ReportsRachunek reports = new ReportsRachunek();
                reports.BeginDate = Issued;
                reports.EndDate = Issued;
                // There are 20 reports, and each one runs against the one bill of the day.
                Assert.Equal(20, reports.ReportsList.Length);
                for (int index = 0; index < reports.ReportsList.Length; index++)
                {
                    reports.CurrentReportIndex = index;
                    reports.Open();
                    // Quantity reports add up 2 + 1 = 3 units, and the value reports add up the
                    // bill's 341.
                    Assert.True(reports.Sum == (reports.Report.Title.StartsWith("Ilościowa") ? 3m : 341m), reports.Report.Title + ": " + reports.Sum);
                }
            }
            finally
            {
                Close();
            }
        }

        [Fact]
        public void ALabelMeasuredToFitIsNotSplit()
        {
            Open();
            try
            {
                PrintManager printManager = new PrintManager();
                PrinterGDI printer = new PrinterGDI();
                printManager.Printer = printer;
                PrintFunctions printFunctions = new PrintFunctions(printManager);
                foreach (string label in new[] { "Bank:", "NIP:", "Konto:", "Miejsce wystawienia:" })
                {
                    PrintText text = printFunctions.Text(label, 0);
                    // Wrapping at one less than the measured width must still give back the whole
                    // label, so the measured width leaves at least one unit of room.
                    Assert.Equal(label, printer.WrapLine(label, text.Width - 1));
                }
            }
            finally
            {
                Close();
            }
        }
    }
}
