/*
 * Drives the Faktura program through its own editors, lists, print items and windows against a
 * test database, then checks the stored rows, the PDF text and the messages shown. Each test opens
 * a named database with Open and ends with Close in a finally block. Faktura builds the invoices
 * the tests work on, and PrintOf, Parameters and SaveToPdf turn a list's print into a temporary
 * PDF whose text is read back with pdftotext. Where the program opens modal windows, Prowadz runs
 * the action while a timer acts on each window in a fixed order of steps. Splata adds payments
 * through those windows, and Splaty adds them straight through the editors. Controller.IController
 * is shared state: tests swap in a SaveAs controller to catch the file name and path, and Close
 * puts a FormController back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Galnevex.Library;
using Galnevex.WinForms;
using TalroVia.Faktura;
using Xunit;
using static Tests.Forms;

namespace Tests
{
    /// <summary>
    /// Prints (a document and the letters beside it printed, saved as PDF and mailed), receivables
    /// (settling a document by payments, the demand and the interest note) and reports for a period
    /// of the Faktura program, then the rules they rest on: a part payment
    /// leaves the rest open, the interest of a note, a report's sums.
    /// </summary>
    public class PrintReceivablesReportTests
    {
        /// <summary>
        /// The current year, read once when the class is loaded; numbers, titles and file names
        /// printed for documents of this year are compared against it.
        /// </summary>
        static readonly int Rok = DateTime.Now.Year;

        /// <summary>
        /// Opens the named test database in the given edition, FakturaVAT when none is given; the
        /// theories below run the same steps in both editions.
        /// </summary>
        static void Open(string db, Aplikacja edition = Aplikacja.FakturaVAT)
        {
            FakturaDb.Open(db, edition);
            // The program's forms (FormBrowserDokumenty ...) are found in its assembly, loaded here.
            Assert.NotNull(typeof(TalroVia.Faktura.WinForms.FormEditorDaneFirmy).Assembly);
            // Company account 1 becomes the account of a new invoice, so no bank lookup is made.
            Settings.WriteString("DaneFirmy", "Konto1", "61 1090 1014 0000 0712 1981 2874");
        }

        static void Close()
        {
            // A test may leave a SaveAs controller in place after saving a PDF, so the default
            // FormController is restored before settings and the database are closed, and the next
            // test starts with it.
            Controller.IController = new FormController();
            Settings.Close();
            DataBase.Close();
        }

        /// <summary>
        /// A sales invoice (kind 2, yearly numbering, priced net) saved through the program's
        /// document and item editors, for a buyer of the contractors, paid by transfer in the days
        /// given, its items at 23%.
        /// </summary>
        static long Faktura(DateTime wystawiona, int dni, string nabywca, params (string Nazwa, decimal Ilosc, decimal Cena)[] pozycje)
        {
            // Numbering of document kind 2 is set up only while its NUMERACJA is still null, so in
            // one database this happens once. It starts at "1 / " plus the year of the first
            // invoice made, and later calls reuse that numbering.
            if (DataBase.SimpleSelect("NUMERACJA", "DOKUMENT", "ID_DOKUMENT = 2") is DBNull)
            {
                var numeracja = new EditorWyborNumeracji();
                numeracja.Update(2);
                numeracja["NUMERACJA"].Value = 3;
                numeracja["NUMER"].Value = "1 / " + wystawiona.Year;
                numeracja["WYLICZANIE"].Value = WyliczanieCen.OdNetto;
                numeracja.Commit();
            }
            // A new contractor row is inserted on every call, even for a name used before, so two
            // invoices to one buyer have two contractor rows; the generated ID_KONTRAHENT is read
            // from the returned row.
            long kontrahent = Convert.ToInt64(DataBase.Insert("KONTRAHENT", r =>
            {
                r["NAZWA"] = nabywca;
                r["NIP"] = "7740001454";
                r["ADRES"] = "Długa 5";
                r["KOD"] = "09-411";
                r["MIEJSCOWOSC"] = "Płock";
            })["ID_KONTRAHENT"]);
            // The choice is set to 2 before Insert, so the new document is of the kind whose
            // numbering was set up above.
            var dokument = new EditorDokument();
            dokument.CreateChoice();
            dokument.Choice.Id = 2;
            dokument.Insert();
            // The buyer as the contractor's choice fills it in, without the look-ups it starts.
            dokument.LockNotify();
            dokument["ID_KONTRAHENT"].Value = kontrahent;
            dokument["PLATNIK_NAZWA"].Value = nabywca;
            dokument["PLATNIK_NIP"].Value = "7740001454";
            dokument["PLATNIK_ADRES"].Value = "Długa 5";
            dokument["PLATNIK_KOD"].Value = "09-411";
            dokument["PLATNIK_MIEJSCOWOSC"].Value = "Płock";
            dokument["ADRESAT_EMAIL"].Value = "ksiegowosc@nabywca.example";
            dokument.UnlockNotify();
            // Dates, payment and term are set after UnlockNotify, so their changes are handled as
            // usual; the due date follows from DNI_TERMIN, e.g. issued 2025-02-22 with 7 days
            // gives 2025-03-01 in a test below.
            dokument["DATA_WYSTAWIENIA"].Value = wystawiona;
            dokument["DATA_SPRZEDAZY"].Value = wystawiona;
            dokument["PLATNOSC_IDENTYFIKATOR"].Value = "Przelew";
            dokument["DNI_TERMIN"].Value = dni;
            foreach (var p in pozycje)
            {
                // Each item editor is owned by the document's item list, so its commit lands in
                // the still unsaved document. The rate is set before the price. Example: ("Usługa
                // projektowa", 2, 100m) gives 200,00 net, 46,00 VAT and 246,00 gross at 23%.
                var pozycja = new EditorPozycja { OwnerView = dokument.BrowserPozycje };
                pozycja.Insert();
                pozycja["NAZWA"].Value = p.Nazwa;
                pozycja["ILOSC"].Value = p.Ilosc;
                pozycja["VAT_IDENTYFIKATOR"].Value = "23%";
                pozycja["CENA"].Value = p.Cena;
                pozycja.Commit();
            }
            // Committing the document saves the header together with the items committed above;
            // the id it is given is returned for the queries that follow.
            dokument.Commit();
            return dokument.Id;
        }

        /// <summary>
        /// The whole NAGLOWEK row of the document, read from the database on each call, so it shows
        /// what the last commit stored.
        /// </summary>
        static DataRow Naglowek(long id) => DataBase.TopSelect("*", "NAGLOWEK", "ID_NAGLOWEK = " + id);

        /// <summary>
        /// Clicks the first visible button of the form, at any depth, whose text matches exactly, a
        /// mnemonic's ampersand included; First throws when none matches, which fails the test.
        /// </summary>
        static void Kliknij(Control form, string text) => All(form).OfType<Button>().First(b => b.Text == text && b.Visible).PerformClick();

        /// <summary>
        /// Saves through the button whose text the editor reports as ButtonText, as a user would,
        /// so the form's own save path runs.
        /// </summary>
        static void Zapisz(FormEditor form) => Kliknij(form, form.Editor.ButtonText);

        /// <summary>The options of a list, those of its drop-downs too.</summary>
        static IEnumerable<Option> Opcje(Options options)
        {
            // Depth first: each option comes before the options of its drop-down, and those come
            // before the next option of the same list.
            foreach (Option option in options)
            {
                yield return option;
                if (option.Options != null)
                    foreach (Option inner in Opcje(option.Options))
                        yield return inner;
            }
        }

        /// <summary>
        /// Runs an action that opens the program's windows and takes the steps in turn: each step
        /// waits until its window is the one on top, then acts on it as the user would (after the
        /// timer's tick, so that the windows it opens get their own steps). Message boxes are
        /// answered; their texts are returned.
        /// </summary>
        static List<string> Prowadz(DialogResult odpowiedz, Action action, params (Func<Form, bool> Okno, Action<Form> Krok)[] kroki)
        {
            // nastepny is the index of the next step; it only moves forward, so each step runs
            // once and in the given order.
            int nastepny = 0;
            // A Windows Forms timer ticks on the UI thread, so it keeps ticking inside the message
            // loops of the modal windows the action opens.
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // The last visible open form is taken as the one on top. Message boxes are skipped
                // here and left to Dialogs.Answer. A tick with no matching window does nothing,
                // and the next tick looks again 100 ms later.
                var okna = Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList();
                Form gora = okna.LastOrDefault();
                if (nastepny < kroki.Length && gora != null && gora.GetType().FullName != "System.Windows.Forms.MessageBox+MessageBoxForm" && kroki[nastepny].Okno(gora))
                {
                    // The index moves before the step is queued, so a later tick can't run it
                    // twice. BeginInvoke runs the step after this tick handler returns, so a
                    // window the step opens is found by later ticks.
                    var krok = kroki[nastepny++].Krok;
                    gora.BeginInvoke(new Action(() => krok(gora)));
                }
            };
            timer.Start();
            List<string> messages;
            try { messages = Dialogs.Answer(odpowiedz, action); }
            finally { timer.Stop(); timer.Dispose(); }
            // Once the action returns, every step must have found its window; otherwise the
            // message names the first step that didn't, counted from 1.
            Assert.True(nastepny == kroki.Length, "Step " + (nastepny + 1) + " of " + kroki.Length + " found no window.");
            return messages;
        }

        /// <summary>
        /// A step for the editor window whose editor is of type T; the form is handed to the action
        /// as FormEditor.
        /// </summary>
        static (Func<Form, bool>, Action<Form>) Edytor<T>(Action<FormEditor> krok) where T : Editor =>
            (f => f is FormEditor form && form.Editor is T, f => krok((FormEditor)f));

        /// <summary>The item of the choice window picked, as the user picks it.</summary>
        static (Func<Form, bool>, Action<Form>) Wybor(long id) => (f => f is FormChoice, f =>
        {
            // The tree is searched two levels deep, each top node followed by its children
            // (Prepend puts the parent first), for the node whose list item carries the id.
            var tree = All(f).OfType<TreeView>().Single();
            tree.SelectedNode = tree.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>().Prepend(n)).First(n => n.Tag is DataFieldListItem item && item.Id == id);
            Kliknij(f, "&Wybierz");
        });

        static void Zamknij(Form form)
        {
            // Closes and disposes the form; the tests call it in finally blocks for the lists they
            // opened.
            form.Close();
            form.Dispose();
        }

        /// <summary>
        /// A SaveAs controller with a new temporary path on each call, named from a GUID in its
        /// 32-digit form, so the PDFs of one test don't overwrite each other.
        /// </summary>
        static SaveAs Zapis() => new SaveAs { Path = Path.Combine(Path.GetTempPath(), "h-" + Guid.NewGuid().ToString("N") + ".pdf") };

        /// <summary>The print of the list with the given title, for the documents chosen in the list.</summary>
        static PrintItem PrintOf(Browser browser, string title, params long[] ids)
        {
            // Opening the browser fills DataTable first, so that rows can be chosen from it. The
            // title must match one of the list's print items exactly. Rows keep the list's order
            // and hold only documents in ids; an id missing from the list is left out.
            browser.Open();
            PrintItem item = browser.PrintItems.Cast<PrintItem>().First(i => i.Title == title);
            item.Rows = new System.Collections.ObjectModel.Collection<DataRow>(browser.DataTable.Rows.Cast<DataRow>().Where(r => ids.Contains(Convert.ToInt64(r["ID_NAGLOWEK"]))).ToList());
            return item;
        }

        /// <summary>Sets print parameters as the print window does ("Section.Key" fields).</summary>
        static void Parameters(PrintItem item, params (string Name, EditorFieldType Type, object Value)[] values)
        {
            // A section with no name holds one field per value, named as the print window names
            // them (e.g. "NotaOdsetkowa.RodzajOdsetek"), and SetParameters reads them from it;
            // with no values the print gets an empty section.
            EditorSection parameters = new EditorSection("");
            foreach (var v in values)
            {
                parameters.AddDataField("", v.Name, v.Type, false);
                parameters[v.Name].Value = v.Value;
            }
            item.SetParameters(parameters);
        }

        static string Run(string program, string arguments)
        {
            // Standard output is redirected and read to its end before WaitForExit, so a large
            // output can't fill the pipe and block both processes.
            Process process = Process.Start(new ProcessStartInfo(program, arguments)
            { UseShellExecute = false, RedirectStandardOutput = true, StandardOutputEncoding = Encoding.UTF8 });
            string text = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return text;
        }

        /// <summary>The text of the PDF, its lines' words joined by single spaces.</summary>
        static string PdfText(string fileName)
        {
            Assert.True(File.Exists(fileName), "no PDF written");
            // With "-" as the output file, pdftotext writes to standard output. Splitting on
            // spaces and line ends and joining with one space makes the text independent of
            // layout: "2,00   100,00" across columns becomes "2,00 100,00", which the tests'
            // expected strings rely on.
            return string.Join(" ", Run("pdftotext", "-enc UTF-8 \"" + fileName + "\" -").Split(new[] { ' ', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries));
        }

        /// <summary>Saves the print through FormController.SaveToPDF; the text of the file, the name proposed and the messages shown.</summary>
        static (string Text, string Proposed, List<string> Messages) SaveToPdf(PrintItem item)
        {
            // The SaveAs controller receives the save that SaveToPDF asks for and keeps the name
            // proposed and the path used.
            SaveAs controller = Zapis();
            Controller.IController = controller;
            // Any message box is answered OK and its text collected; a refused print writes no
            // file, so Text is null and the messages hold the reason.
            var messages = Dialogs.Answer(DialogResult.OK, () => FormController.SaveToPDF(item, null));
            string text = File.Exists(controller.Path) ? PdfText(controller.Path) : null;
            // File.Delete does nothing when the file doesn't exist, so this step also holds for a
            // refused print.
            File.Delete(controller.Path);
            return (text, controller.Proposed, messages);
        }

        /// <summary>The biggest picture of the PDF, as pdfimages takes it out.</summary>
        static Bitmap Obraz(string fileName)
        {
            // pdfimages writes each picture of the PDF as a PNG into a fresh folder; the largest
            // file in bytes is taken as the picture to compare.
            string folder = Path.Combine(Path.GetTempPath(), "h-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Run("pdfimages", "-png \"" + fileName + "\" \"" + Path.Combine(folder, "i") + "\"");
            string largest = Directory.GetFiles(folder, "*.png").OrderByDescending(f => new FileInfo(f).Length).FirstOrDefault();
            Assert.True(largest != null, "no picture in the PDF");
            Bitmap bitmap;
            // The picture is copied into a new Bitmap before the folder is deleted, because a
            // Bitmap made from a file keeps that file open.
            using (var file = new Bitmap(largest))
                bitmap = new Bitmap(file);
            Directory.Delete(folder, true);
            return bitmap;
        }

        /// <summary>True when both pictures have the same size and the same dark and light pixels.</summary>
        static bool Takie(Bitmap a, Bitmap b)
        {
            // Compares every fifth pixel in each direction as dark (brightness below 0.5) or
            // light. For example, two 500 × 500 pictures are compared at 100 × 100 = 10 000
            // points, so colours and edges between the points don't matter.
            if (a.Size != b.Size)
                return false;
            for (int y = 0; y < a.Height; y += 5)
                for (int x = 0; x < a.Width; x += 5)
                    if ((a.GetPixel(x, y).GetBrightness() < 0.5f) != (b.GetPixel(x, y).GetBrightness() < 0.5f))
                        return false;
            return true;
        }

        [Fact]
        public void InvoiceWithItsKSeFCodeAndTheLettersBesideItArePrintedToPdfAndMailedFromTheList()
        {
            Open("tests_faktura_print", Aplikacja.SprzedazMagazyn);
            var sink = new SmtpSink();
            var lista = Lista(typeof(BrowserDokumenty));
            // sprzedaz stays null until the sales list is opened, so finally closes it only when
            // it exists.
            FormBrowser sprzedaz = null;
            try
            {
                DateTime wystawiona = DateTime.Today.AddDays(-30);
                // Worked totals: 2 × 100 = 200 and 1 × 50 = 50 net, 250 in all; 23% VAT is 46 +
                // 11,50 = 57,50; the gross is 307,50, due 7 days after the issue date.
                long id = Faktura(wystawiona, 7, "Nabywca Sp. z o.o.", ("Usługa projektowa", 2, 100m), ("Konsultacja", 1, 50m));
                // KSeF's answer to the invoice sent: its number and the hash of the file.
                DataBase.Command("UPDATE NAGLOWEK SET WYSLANY_DO_KSEF = TRUE, KSEF_REFERENCE_NUMBER = '5260250274-" + wystawiona.ToString("yyyyMMdd") + "-0100A0B1C2D3-E4', KSEF_HASH = 'q1+w2/e3==' WHERE ID_NAGLOWEK = " + id);
                // The list must be the program's own FormBrowserDokumenty, whose grid menu is
                // searched below.
                Assert.Equal("TalroVia.Faktura.WinForms.FormBrowserDokumenty", lista.GetType().FullName);
                lista.Browser.Open();
                // Making the invoice the current row makes it the document the menu's save acts
                // on.
                lista.Browser.Id = id;

                // "Zapisz do PDF..." of the list's menu: the invoice with the code of its KSeF number.
                SaveAs zapis = Zapis();
                // From here the menu's save goes to the SaveAs controller, which takes the
                // proposed name and writes to a temporary path.
                Controller.IController = zapis;
                // The item is found by its text in the context menu of the list's grid and
                // clicked; no message may come up.
                var messages = Dialogs.Answer(DialogResult.OK, () =>
                    All(lista).OfType<DataGridView>().Where(g => g.ContextMenuStrip != null).SelectMany(g => g.ContextMenuStrip.Items.OfType<ToolStripMenuItem>()).First(i => i.Text == "Zapisz do PDF...").PerformClick());
                Assert.Empty(messages);
                // The proposed file name is the document title with the "/" of the number written
                // as "_".
                Assert.Equal("Faktura VAT nr 1 _ " + Rok + ".pdf", zapis.Proposed);
                string faktura = PdfText(zapis.Path);
                // The expected strings follow the totals worked above: the item row 2,00 100,00
                // 200,00 23% 46,00 246,00, the sum row, the amount in words and the due date 7
                // days after issue.
                foreach (string expected in new[] { "Faktura VAT nr 1 / " + Rok, "Firma Testowa", "NIP: 5260250274", "Nabywca Sp. z o.o.", "NIP: 7740001454",
                    "Usługa projektowa", "2,00 100,00 200,00 23% 46,00 246,00", "Konsultacja", "Suma: 250,00 - 57,50 307,50", "Do zapłaty: 307,50 zł",
                    "trzysta siedem złotych 50/100", "Termin płatności: " + Utils.ToDateString(wystawiona.AddDays(7)) })
                    Assert.Contains(expected, faktura);
                // The expected code is built from the seller's NIP, the issue date as dd-MM-yyyy
                // and the stored hash in base64url form ("+" and "/" become "-" and "_", the "="
                // padding is dropped), at error correction level M. GetGraphic(20) draws 20 pixels
                // per module, so the picture in the PDF must have exactly that size for Takie to
                // accept it.
                var qr = new QRCoder.QRCode(new QRCoder.QRCodeGenerator().CreateQrCode("https://qr.ksef.mf.gov.pl/invoice/5260250274/" + wystawiona.ToString("dd-MM-yyyy") + "/q1-w2_e3", QRCoder.QRCodeGenerator.ECCLevel.M));
                using (Bitmap wydrukowany = Obraz(zapis.Path))
                using (Bitmap oczekiwany = qr.GetGraphic(20))
                    Assert.True(Takie(wydrukowany, oczekiwany), "The printed code is not the code of the invoice's KSeF number.");
                File.Delete(zapis.Path);

                // The letters beside it (the transfer order draws on the program's own picture, so it is checked where the program runs).
                foreach (var (tytul, parametry, plik, teksty) in new (string, (string, EditorFieldType, object)[], string, string[])[]
                {
                    ("Dokument magazynowy", new (string, EditorFieldType, object)[0], "WZ do faktura vat nr 1 _ " + Rok + " - WZ.pdf",
                        new[] { "Wydanie na zewnątrz", "Dotyczy Faktura VAT nr 1 / " + Rok, "Usługa projektowa", "Konsultacja" }),
                    ("Dowód wpłaty", new (string, EditorFieldType, object)[0], "Faktura VAT nr 1 _ " + Rok + " - Dowód wpłaty.pdf",
                        new[] { "Dowód wpłaty", "Nabywca Sp. z o.o.", "Faktura VAT nr 1 / " + Rok, "0,00 zł" }),
                    ("Wezwanie do zapłaty", new[] { ("WezwanieDoZaplaty.IloscDni", EditorFieldType.Integer, (object)14) }, "Wezwanie do zapłaty dla Nabywca Sp. z o.o..pdf",
                        new[] { "Wezwanie do zapłaty", "dokument Faktura VAT nr 1 / " + Rok + " z dnia " + Utils.ToDateString(wystawiona) + " na kwotę 307,50 zł (słownie: trzysta siedem złotych 50/100)",
                            "terminie 14 dni", "rachunek bankowy 61 1090 1014 0000 0712 1981 2874" }),
                    ("Nota odsetkowa", new[] { ("NotaOdsetkowa.RodzajOdsetek", EditorFieldType.Integer, (object)(int)WydrukNotaOdsetkowaRodzajOdsetek.Handlowe) }, "Nota odsetkowa dla Nabywca Sp. z o.o..pdf",
                        new[] { "Nota odsetkowa", "transakcjach handlowych", "Kwota dokumentu: 307,50 zł", "Data zapłaty: brak", "Ilość dni zwłoki:", "Kwota odsetek:" }),
                    ("Zestawienie potrąceń na FPPRS", new[] { ("WydrukFPPRSFOR.Rok", EditorFieldType.Integer, (object)Rok), ("WydrukFPPRSFOR.Kwartal", EditorFieldType.Integer, (object)1) }, "Zestawienie potrąceń na FPPRS.pdf",
                        new[] { "fundusze promocji produktów rolno-spożywczych", "Firma Testowa" }),
                    ("Zestawienie wpłat na FOR", new[] { ("WydrukFPPRSFOR.Rok", EditorFieldType.Integer, (object)Rok) }, "Zestawienie wpłat na FOR.pdf",
                        new[] { "Fundusz ochrony rolnictwa za " + Rok + " rok" }),
                    ("Zestawienie opłaty cukrowej", new[] { ("WydrukOplataCukrowa.Rok", EditorFieldType.Integer, (object)Rok), ("WydrukOplataCukrowa.Miesiac", EditorFieldType.Integer, (object)wystawiona.Month) }, "Zestawienie opłaty cukrowej.pdf",
                        new[] { "Zestawienie opłaty cukrowej", "Napoje izotoniczne" }),
                })
                {
                    // Each letter is printed for this invoice alone, with its own parameters (none
                    // for some), and saved to PDF. The proposed name and the texts are then
                    // checked, and no message may appear.
                    PrintItem item = PrintOf(lista.Browser, tytul, id);
                    Parameters(item, parametry);
                    var pdf = SaveToPdf(item);
                    Assert.Empty(pdf.Messages);
                    Assert.Equal(plik, pdf.Proposed);
                    foreach (string expected in teksty)
                        Assert.Contains(expected, pdf.Text);
                }

                // "E-mail" of the sales list (the menu's layout with the kinds apart; the list of all
                // documents, purchases too, offers none): the mail window is sent as it comes, to the
                // invoice's address, with its PDF.
                Settings.WriteString("DaneFirmy", "Email", "biuro@firma.example");
                // Mail goes by SMTP from the company address to the local sink on its port.
                // TypyOsobno switches the document menus to the layout with the kinds apart, where
                // the sales list carries "E-mail".
                Settings.WriteInt("Mail", "Way", MailSending.SMTP);
                Settings.WriteString("Mail", "Server", "127.0.0.1");
                Settings.WriteInt("Mail", "Port", sink.Port);
                Settings.WriteBool("Dokumenty", "TypyOsobno", true);
                // The default controller is back, so the mail window opens as a window instead of
                // going to a save.
                Controller.IController = new FormController();
                Assert.DoesNotContain(Opcje(lista.Browser.Options), o => o.Caption == "E-mail");
                // The sales list is opened only after the layout setting is written, so its menu
                // is built with it.
                sprzedaz = Lista(typeof(BrowserDokumentySprzedazy));
                sprzedaz.Browser.Id = id;
                Option email = Opcje(sprzedaz.Browser.Options).First(o => o.Caption == "E-mail");
                // The only step is the mail window, whose private buttonSave is clicked with its
                // fields as they were filled in; message boxes are answered OK.
                messages = Prowadz(DialogResult.OK, () => email.OnClick(email, EventArgs.Empty),
                    (f => f is FormEditor, f => ((Button)Private.Get(f, "buttonSave")).PerformClick()));
                // Once the sink has the message, its recipients, headers and attachment are
                // checked; the attachment is the invoice PDF, written to a file and read back.
                sink.Wait();
                Assert.Empty(messages);
                Assert.Equal(new[] { "ksiegowosc@nabywca.example" }, sink.Recipients);
                Assert.Contains("Subject: Faktura VAT nr 1 / " + Rok, sink.Data);
                string zalacznik = sink.Attachment();
                Assert.Contains("Faktura VAT nr 1 / " + Rok, PdfText(zalacznik));
                File.Delete(zalacznik);
                // Sending the mail marks the document as sent in its header.
                Assert.True(Utils.ToBool(Naglowek(id)["WYSLANY"]));
            }
            finally
            {
                Zamknij(lista);
                // Both lists are closed even after a failed check; sprzedaz may still be null
                // here.
                if (sprzedaz != null)
                    Zamknij(sprzedaz);
                Close();
            }
        }

        /// <summary>The receivables list of the edition, as its menu opens it.</summary>
        static Type Naleznosci(Aplikacja edition) =>
            edition == Aplikacja.FakturaVAT ? typeof(BrowserWszystkieNaleznosciZobowiazania) : typeof(BrowserNaleznosciZobowiazania2);

        /// <summary>A payment added in the settlement window of the document chosen in the list ("Rozlicz", then "Dodaj").</summary>
        static List<string> Splata(FormBrowser lista, long rodzaj, decimal kwota, Action<FormEditor> poZapisie, params (Func<Form, bool>, Action<Form>)[] dodatkowe)
        {
            // przed keeps the amount left as the settlement window showed it before the payment;
            // czas starts when the payment is saved.
            string przed = null;
            var czas = new Stopwatch();
            // Steps in order: the settlement window opened by "Rozlicz" notes the amount left and
            // clicks "Dodaj"; the choice window picks the kind; then any extra steps; then the
            // payment editor sets the amount and saves. Last comes the settlement window again.
            // Since it is the same window as the first step, its predicate waits for the amount
            // left to change (or 5 s); poZapisie then reads it before "Zapisz".
            return Prowadz(DialogResult.OK, () => Opcja(lista, "Rozlicz"), new[]
            {
                Edytor<EditorDokumentRozlicz>(f => { przed = f.Editor["KWOTA_POZOSTALO"].AsString; Kliknij(f, "Dodaj"); }),
                Wybor(rodzaj)
            }.Concat(dodatkowe).Concat(new[]
            {
                Edytor<EditorSplata>(f => { f.Editor["KWOTA"].Value = kwota; Zapisz(f); czas.Start(); }),
                // Once the payments are counted again (the amount left changes), or 5 s after the save on a loaded machine.
                ((Func<Form, bool>)(f => f is FormEditor form && form.Editor is EditorDokumentRozlicz && (form.Editor["KWOTA_POZOSTALO"].AsString != przed || czas.ElapsedMilliseconds > 5000)),
                    (Action<Form>)(f => { poZapisie((FormEditor)f); Zapisz((FormEditor)f); }))
            }).ToArray());
        }

        [Theory]
        [InlineData(Aplikacja.FakturaVAT)]
        [InlineData(Aplikacja.SprzedazMagazyn)]
        public void AnInvoiceIsSettledByPaymentsInTheReceivablesAndIsDemandedAndChargedInterestMeanwhile(Aplikacja edition)
        {
            Open("tests_faktura_receivables", edition);
            Settings.WriteBool("Dokumenty", "PoTerminieNaCzerwono", true);
            // Issued 30 days ago with 7 days to pay, so it fell due 23 days ago; the gross is 2 ×
            // 100 × 1,23 = 246.
            long id = Faktura(DateTime.Today.AddDays(-30), 7, "Nabywca Sp. z o.o.", ("Usługa", 2, 100m));
            var lista = Lista(Naleznosci(edition));
            try
            {
                // Single fails unless this invoice is the only receivable in the list.
                DataRow wiersz = lista.Browser.DataTable.Rows.Cast<DataRow>().Single();
                Assert.Equal(23, Utils.ToInt(wiersz["ILOSC_DNI_PO_TERMINIE"]));
                lista.Browser.Id = id;

                // A transfer of 100 of the 246 due: 146 is left and the invoice stays open.
                string pozostalo = null;
                // A transfer (BP) needs no numbering step; poZapisie reads the amount left once
                // the payments are counted again.
                var messages = Splata(lista, RodzajeRozrachunkow.BP, 100m, f => pozostalo = f.Editor["KWOTA_POZOSTALO"].AsString);
                Assert.Empty(messages);
                Assert.Equal("146,00", pozostalo);
                // The header stores what was paid, what is left and whether the document is
                // settled: 100, 146 and not settled.
                DataRow naglowek = Naglowek(id);
                Assert.Equal((100m, 146m, false), (Utils.ToDecimal(naglowek["KWOTA_ZAPLACONO"]), Utils.ToDecimal(naglowek["KWOTA_POZOSTALO"]), Utils.ToBool(naglowek["ROZLICZONY"])));
                // Reopening reads the list again, now with 146 left on the row.
                lista.Browser.Open();
                Assert.Equal(146m, Utils.ToDecimal(lista.Browser.DataTable.Rows.Cast<DataRow>().Single()["KWOTA_POZOSTALO"]));

                // The demand and the interest note of the receivables list, for what is left.
                var wezwanie = SaveToPdf(PrintOf(lista.Browser, "Wezwanie do zapłaty", id));
                Assert.Contains("na kwotę 146,00 zł (słownie: sto czterdzieści sześć złotych 00/100)", wezwanie.Text);
                // The interest note takes the commercial rate as its one parameter.
                PrintItem nota = PrintOf(lista.Browser, "Nota odsetkowa", id);
                Parameters(nota, ("NotaOdsetkowa.RodzajOdsetek", EditorFieldType.Integer, (int)WydrukNotaOdsetkowaRodzajOdsetek.Handlowe));
                // The delay runs from the due date moved past a weekend or holiday.
                DateTime termin = DateTime.Today.AddDays(-23);
                while (Utils.IsFreeDay(termin)) termin = termin.AddDays(1);
                // Example: a due date 23 days ago that falls on a Saturday moves to the Monday, 21
                // days ago, and the note counts 21 days of delay.
                Assert.Contains("Ilość dni zwłoki: " + (DateTime.Today - termin).Days, SaveToPdf(nota).Text);

                // The rest in cash: the first cash receipt asks for its numbering; more than is left is refused.
                Controller.IController = new FormController();
                // The extra steps save the numbering window as it comes, then meet the first
                // payment editor. It proposes 146, the amount left; 200 is typed and saved, which
                // is refused with a message while the editor stays open. The last payment-editor
                // step then saves 146, and 100 + 146 = 246 leaves nothing.
                messages = Splata(lista, RodzajeRozrachunkow.KP, 146m, f => pozostalo = f.Editor["KWOTA_POZOSTALO"].AsString,
                    (f => f is FormEditor form && form.Editor is EditorWyborNumeracjiRozrachunkow, f => Zapisz((FormEditor)f)),
                    Edytor<EditorSplata>(f => { Assert.Equal(146m, f.Editor["KWOTA"].AsDecimal); f.Editor["KWOTA"].Value = 200m; Zapisz(f); }));
                // The refusal is the only message of the whole run.
                Assert.Equal(new[] { "Suma spłat przekracza kwotę należności za dokument." }, messages);
                Assert.Equal("0,00", pozostalo);
                naglowek = Naglowek(id);
                // Fully paid: 246 paid, 0 left, settled, with today as the date of settlement, the
                // day of the last payment.
                Assert.Equal((246m, 0m, true, DateTime.Today), (Utils.ToDecimal(naglowek["KWOTA_ZAPLACONO"]), Utils.ToDecimal(naglowek["KWOTA_POZOSTALO"]), Utils.ToBool(naglowek["ROZLICZONY"]), Utils.ToDateTime(naglowek["DATA_ROZLICZENIA"]).Date));
                // Payments are read in order of amount: the transfer has an empty number, and the
                // cash receipt has the first KP number of the year.
                Assert.Equal(new[] { ("", 100m), ("KP 1 / " + Rok, 146m) },
                    DataBase.Select("NUMER, KWOTA", "SPLATA", "ID_NAGLOWEK = " + id, "KWOTA", "").Rows.Cast<DataRow>().Select(r => (r["NUMER"].ToString(), Utils.ToDecimal(r["KWOTA"]))));
                // Both payments created a row in ROZRACHUNKI dated today or later.
                Assert.Equal(2L, DataFunctions.Count("ROZRACHUNKI", "ID_NAGLOWEK = " + id + " AND DATA >= '" + DateTime.Today.ToString("yyyy-MM-dd") + "'"));
                lista.Browser.Open();
                // A settled document drops out of the receivables list.
                Assert.Empty(lista.Browser.DataTable.Rows);

                // A settled invoice is not demanded.
                var rozliczone = new BrowserDokumenty();
                // The general documents list refuses the demand for the settled invoice with a
                // message.
                messages = Dialogs.Answer(DialogResult.OK, () => FormController.SaveToPDF(PrintOf(rozliczone, "Wezwanie do zapłaty", id), null));
                Assert.Equal(new[] { "Wezwanie do zapłaty można wydrukować tylko dla dokumentów nierozliczonych." }, messages);
            }
            finally
            {
                // Closing the list and the database ends the test even after a failed check.
                Zamknij(lista);
                Close();
            }
        }

        [Theory]
        [InlineData(Aplikacja.FakturaVAT, 60)]
        [InlineData(Aplikacja.SprzedazMagazyn, 136)]
        public void EveryReportRunsForThePeriodChosenInTheReportsWindow(Aplikacja edition, int count)
        {
            // count is the number of reports the edition offers: 60 in FakturaVAT, 136 in
            // SprzedazMagazyn.
            Open("tests_faktura_reports", edition);
            try
            {
                // Only the November invoice falls in the period chosen below, and its gross 2 ×
                // 100 × 1,23 = 246 is the sum expected at the end; the December one must stay out.
                Faktura(new DateTime(2026, 11, 3), 14, "Nabywca Sp. z o.o.", ("Usługa", 2, 100m));
                Faktura(new DateTime(2026, 12, 1), 14, "Nabywca Sp. z o.o.", ("Usługa", 1, 1000m));
                ReportsFaktura reports = new ReportsFaktura();
                Assert.Equal(count, reports.ReportsList.Length);
                List<string> bledy = new List<string>();
                using (FormReports form = new FormReports(reports))
                {
                    bledy.AddRange(Dialogs.Answer(DialogResult.OK, () =>
                    {
                        // The form is shown and its messages processed before the private controls
                        // are set, so its lists are loaded.
                        form.Show();
                        Application.DoEvents();
                        ((ComboBox)Private.Get(form, "comboPeriod")).SelectedIndex = 13;
                        ((DateTimePicker)Private.Get(form, "pickerBegin")).Value = new DateTime(2026, 11, 1);
                        ((DateTimePicker)Private.Get(form, "pickerEnd")).Value = new DateTime(2026, 11, 30);
                        // Each report in turn is selected and the message queue run, so the form
                        // opens it for the period. A report without a DataTable is recorded by
                        // title instead of failing at once, so one run lists every report that
                        // fails; message boxes are collected as errors too.
                        ComboBox raporty = (ComboBox)Private.Get(form, "comboReports");
                        for (int index = 0; index < raporty.Items.Count; index++)
                        {
                            raporty.SelectedIndex = index;
                            Application.DoEvents();
                            if (reports.Report.DataTable == null)
                                bledy.Add(reports.Report.Title + ": no data");
                        }
                        // The last report chosen is the gross sales by day, whose sum label is
                        // checked once the window's run is over.
                        raporty.SelectedIndex = reports.ReportsList.Select(r => r.ToString()).ToList().IndexOf("Sprzedaż brutto wg dni");
                        Application.DoEvents();
                    }));
                    // Only the 246,00 of the November invoice counts; the 1 230,00 of 1 December
                    // is outside the period.
                    Assert.Equal("Suma: 246,00 zł", ((Label)Private.Get(form, "labelSum")).Text);
                    form.Close();
                }
                // Any message box or report without data fails the test here, with every title
                // listed.
                Assert.Empty(bledy);
            }
            finally
            {
                Close();
            }
        }

        /// <summary>The settlement of a document with its payment window closed as the form closes it: each payment, then the list of payments reread, then "Zapisz".</summary>
        static List<string> Splaty(long id, params (DateTime Data, decimal Kwota)[] splaty)
        {
            // Works without windows: the settlement editor is loaded for the document, and its
            // first section with a grid is the list of payments.
            var rozlicz = new EditorDokumentRozlicz();
            rozlicz.Update(id);
            var lista = (BrowserSplaty)rozlicz.Sections.Cast<EditorSection>().Select(s => s.Grid).First(g => g != null);
            var messages = new List<string>();
            foreach (var s in splaty)
            {
                // Each payment editor is owned by the payment list and bound to the document
                // through its FilterId.
                var splata = new EditorSplata { OwnerView = lista };
                splata["ID_NAGLOWEK"].Value = lista.FilterId;
                splata.CreateChoice();
                // CreateChoice can abort, as it does for a settled document; its message is kept
                // and the payment skipped.
                if (splata.Aborted)
                {
                    messages.Add(splata.AbortMessage);
                    continue;
                }
                // Every payment here is a transfer (BP), so no numbering comes up.
                splata.Choice.Id = RodzajeRozrachunkow.BP;
                splata.Insert();
                // The date is set while notifications are locked; the amount is then set with them
                // on.
                splata.LockNotify();
                splata["DATA"].Value = s.Data;
                splata.UnlockNotify();
                splata["KWOTA"].Value = s.Kwota;
                // Validation decides before the commit: a valid payment is committed, and a
                // refused one is rolled back with its message kept.
                if (splata.AbsoluteValidation(out string message))
                    splata.Commit();
                else
                {
                    messages.Add(message);
                    splata.Rollback();
                }
                // Rereading the list after each payment lets the next one be checked against the
                // payments already there.
                lista.Open();
            }
            // The settlement is committed even when every payment was refused, so the header's
            // paid and left amounts are stored as they stand.
            rozlicz.Commit();
            return messages;
        }

        [Fact]
        public void APartPaymentLeavesTheRestOpenAndTheDocumentIsSettledOnTheDayItIsPaidInFull()
        {
            Open("tests_faktura_part_payments");
            try
            {
                // 813,01 net at 23% gives 1000,0023, stored as 1000,00 due.
                long id = Faktura(new DateTime(2026, 3, 2), 14, "Nabywca Sp. z o.o.", ("Usługa", 1, 813.01m));
                Assert.Equal(1000m, Utils.ToDecimal(Naglowek(id)["DO_ZAPLATY"]));
                // Each entry holds paid, left, settled and the date of settlement as the header
                // stores them after a call; an empty date reads as DateTime.MinValue.
                var stany = new List<(decimal, decimal, bool, DateTime)>();
                void Stan()
                {
                    DataRow n = Naglowek(id);
                    stany.Add((Utils.ToDecimal(n["KWOTA_ZAPLACONO"]), Utils.ToDecimal(n["KWOTA_POZOSTALO"]), Utils.ToBool(n["ROZLICZONY"]), Utils.ToDateTime(n["DATA_ROZLICZENIA"])));
                }

                // 400 of 1000 is paid, leaving 600 and the document not settled.
                Assert.Empty(Splaty(id, (new DateTime(2026, 3, 20), 400m)));
                Stan();
                // 600.01 is more than is left; the document keeps its 600 open.
                Assert.Equal(new[] { "Suma spłat przekracza kwotę należności za dokument." }, Splaty(id, (new DateTime(2026, 3, 25), 600.01m)));
                Stan();
                // 250 and 350 make up the 600 left. The document is settled on 2026-04-10, the
                // later of the two dates, though the payment of 2026-04-02 is entered second.
                Assert.Empty(Splaty(id, (new DateTime(2026, 4, 10), 250m), (new DateTime(2026, 4, 2), 350m)));
                Stan();
                // Once the document is settled, a further payment aborts with its message and
                // nothing is added.
                Assert.Equal(new[] { "Dokument jest już rozliczony." }, Splaty(id, (new DateTime(2026, 4, 20), 1m)));

                // Three states: after 400, unchanged after the refused 600,01, then fully paid.
                Assert.Equal(new[]
                {
                    (400m, 600m, false, DateTime.MinValue),
                    (400m, 600m, false, DateTime.MinValue),
                    (1000m, 0m, true, new DateTime(2026, 4, 10)),
                }, stany);
            }
            finally
            {
                Close();
            }
        }

        [Fact]
        public void ANewCashPaymentTakesTheNextNumberOfTheYear()
        {
            Open("tests_faktura_payment_number");
            try
            {
                // The invoice is dated today, so the new receipt falls in this year.
                long id = Faktura(DateTime.Today, 14, "Nabywca Sp. z o.o.", ("Usługa", 1, 100m));
                // A cash receipt of this year is numbered already, yearly with the prefix KP.
                Settings.WriteInt("Rozrachunki", "Numeracja", RodzajNumeracji.Roczna);
                Settings.WriteString("Rozrachunki", "PrzedrostekKP", "KP");
                // The existing receipt needs only its kind, date and number; the next number
                // follows from it.
                DataBase.Insert("ROZRACHUNKI", r =>
                {
                    r["ID_ROZRACHUNKI_RODZAJ"] = RodzajeRozrachunkow.KP;
                    r["DATA"] = DateTime.Today;
                    r["NUMER"] = "KP 1 / " + Rok;
                });
                // Loading the settlement editor and owning the payment editor by its list is all
                // Insert needs to propose a number and a date.
                var rozlicz = new EditorDokumentRozlicz();
                rozlicz.Update(id);
                var splata = new EditorSplata { OwnerView = rozlicz.Sections.Cast<EditorSection>().Select(s => s.Grid).First(g => g != null) };
                splata["ID_NAGLOWEK"].Value = id;
                splata.CreateChoice();
                splata.Choice.Id = RodzajeRozrachunkow.KP;
                splata.Insert();
                // With KP 1 of this year already there, the proposal is KP 2 of this year, dated
                // today.
                Assert.Equal(("KP 2 / " + Rok, DateTime.Today), (splata["NUMER"].AsString, splata["DATA"].AsDateTime));
            }
            finally
            {
                Close();
            }
        }

        [Fact]
        public void InterestIsChargedOnWhatIsLeftBetweenPaymentsFromTheWorkingDayAfterTheDueDate()
        {
            Open("tests_faktura_interest");
            try
            {
                // Due Saturday 2025-03-01, so late from Monday 2025-03-03; 400 paid on 2025-03-13 and
                // the rest on 2025-04-02, at the commercial rate of 15.75% of the half year:
                // 1000 × 10 × 0.1575 / 365 + 600 × 20 × 0.1575 / 365 = 4.3151 + 5.1781.
                long id = Faktura(new DateTime(2025, 2, 22), 7, "Nabywca Sp. z o.o.", ("Usługa", 1, 813.01m));
                // The issue date plus 7 days is stored as the due date unchanged, even on a
                // Saturday; only the note moves the start of the delay.
                Assert.Equal(new DateTime(2025, 3, 1), Utils.ToDateTime(Naglowek(id)["DATA_TERMIN"]).Date);
                // Both payments go in one settlement, which leaves the document settled on
                // 2025-04-02.
                Assert.Empty(Splaty(id, (new DateTime(2025, 3, 13), 400m), (new DateTime(2025, 4, 2), 600m)));

                // The note is printed through the general documents list, which still holds the
                // settled document.
                PrintItem nota = PrintOf(new BrowserDokumenty(), "Nota odsetkowa", id);
                Parameters(nota, ("NotaOdsetkowa.RodzajOdsetek", EditorFieldType.Integer, (int)WydrukNotaOdsetkowaRodzajOdsetek.Handlowe));
                string text = SaveToPdf(nota).Text;
                // Total 4,3151 + 5,1781 = 9,4932, printed 9,49. The delay is 10 + 20 = 30 days,
                // from the Monday to the final payment. The document's amount is the gross 1
                // 000,00.
                foreach (string expected in new[] { "kwoty: 9,49 zł (słownie: dziewięć złotych 49/100)", "Kwota dokumentu: 1 000,00 zł", "Termin płatności: 2025-03-01",
                    "Data zapłaty: 2025-04-02", "Ilość dni zwłoki: 30", "Kwota odsetek: 9,49 zł" })
                    Assert.Contains(expected, text);
            }
            finally
            {
                Close();
            }
        }

        [Fact]
        public void EachPayersNoteChargesThatPayersOwnDocument()
        {
            Open("tests_faktura_interest_payers");
            try
            {
                // Two payers with one invoice each: 100 net gives 123,00 gross due 2025-02-10, and
                // 200 net gives 246,00 due 2025-02-17.
                long pierwsza = Faktura(new DateTime(2025, 2, 3), 7, "Nabywca Sp. z o.o.", ("Usługa", 1, 100m));
                long druga = Faktura(new DateTime(2025, 2, 10), 7, "Odbiorca S.A.", ("Usługa", 1, 200m));

                // Both documents go into one print, and each payer's note must show the amount and
                // due date of that payer's own document.
                PrintItem nota = PrintOf(new BrowserDokumenty(), "Nota odsetkowa", pierwsza, druga);
                Parameters(nota, ("NotaOdsetkowa.RodzajOdsetek", EditorFieldType.Integer, (int)WydrukNotaOdsetkowaRodzajOdsetek.Handlowe));
                string text = SaveToPdf(nota).Text;
                foreach (string expected in new[] { "Kwota dokumentu: 123,00 zł", "Termin płatności: 2025-02-10", "Kwota dokumentu: 246,00 zł", "Termin płatności: 2025-02-17" })
                    Assert.Contains(expected, text);
            }
            finally
            {
                Close();
            }
        }

        [Fact]
        public void SugarFeeChargesACaffeineDrinkTenGroszePerLitre()
        {
            Open("tests_faktura_sugar_fee", Aplikacja.SprzedazMagazyn);
            try
            {
                // The item is added by name only; it is linked to the card below.
                long id = Faktura(new DateTime(2026, 5, 4), 7, "Nabywca Sp. z o.o.", ("Napój energetyczny", 6, 5m));
                // The card marks the goods as under the sugar fee and with caffeine, 0,5 per unit
                // of measure.
                object napoj = DataBase.Insert("KARTOTEKA", r =>
                {
                    r["IDENTYFIKATOR"] = "NAPOJ";
                    r["NAZWA"] = "Napój energetyczny";
                    r["JEST_OPLATA_CUKROWA"] = true;
                    r["JEST_KOFEINA"] = true;
                    r["OBJETOSC_JM"] = 0.5m;
                })["ID_KARTOTEKA"];
                // Linking every item of the invoice to the card lets the statement read its volume
                // and flags.
                DataBase.Command("UPDATE POZYCJA SET ID_KARTOTEKA = " + napoj + " WHERE ID_NAGLOWEK = " + id);

                // 6 cans of 0.5 l, 3 000 ml at 0.10 zł a litre.
                PrintItem item = PrintOf(new BrowserDokumenty(), "Zestawienie opłaty cukrowej", id);
                // May 2026 is the month of the invoice.
                Parameters(item, ("WydrukOplataCukrowa.Rok", EditorFieldType.Integer, 2026), ("WydrukOplataCukrowa.Miesiac", EditorFieldType.Integer, 5));
                string text = SaveToPdf(item).Text;
                // The row shows 3 000,00 and a fee of 0,30 twice, with dashes in the other
                // columns.
                Assert.Contains("3 000,00 - - - 0,30 0,30", text);
            }
            finally
            {
                Close();
            }
        }

        [Fact]
        public void AReportSumsTheSalesOfThePeriodWithoutCancelledDocuments()
        {
            Open("tests_faktura_report_sums");
            try
            {
                // Times of day matter: two invoices fall on 2026-11-03, one at 23:00 on the
                // period's last day, one on the day after it, and a cancelled one in the middle.
                Faktura(new DateTime(2026, 11, 3, 9, 30, 0), 14, "Nabywca Sp. z o.o.", ("Usługa", 2, 100m));
                Faktura(new DateTime(2026, 11, 3, 16, 0, 0), 14, "Odbiorca S.A.", ("Usługa", 1, 100m));
                Faktura(new DateTime(2026, 11, 30, 23, 0, 0), 14, "Odbiorca S.A.", ("Usługa", 1, 50m));
                Faktura(new DateTime(2026, 12, 1), 14, "Odbiorca S.A.", ("Usługa", 1, 1000m));
                long anulowana = Faktura(new DateTime(2026, 11, 15), 14, "Odbiorca S.A.", ("Usługa", 1, 500m));
                // The cancellation is written straight to the database, and the reports must leave
                // the document out.
                DataBase.Command("UPDATE NAGLOWEK SET ANULOWANY = TRUE WHERE ID_NAGLOWEK = " + anulowana);
                // Opens one report for November 2026, found by its title as ReportsList shows it,
                // with the sort and direction passed as given.
                ReportsFaktura Report(string title, int sort = 0, int direction = 0)
                {
                    ReportsFaktura reports = new ReportsFaktura();
                    reports.BeginDate = new DateTime(2026, 11, 1);
                    reports.EndDate = new DateTime(2026, 11, 30);
                    reports.CurrentReportIndex = reports.ReportsList.Select(r => r.ToString()).ToList().IndexOf(title);
                    reports.Sort = sort;
                    reports.Direction = direction;
                    reports.Open();
                    return reports;
                }

                ReportsFaktura dni = Report("Sprzedaż brutto wg dni");
                // Gross by day: 246 + 123 = 369 on 3 November and 61,50 on 30 November; the 23:00
                // invoice counts, so the end date takes the whole day. The 1 230 of December and
                // the cancelled 615 stay out.
                Assert.Equal(new[] { "2026-11-03 369,00", "2026-11-30 61,50" },
                    dni.Report.DataTable.Rows.Cast<DataRow>().Select(r => Utils.ToDateString(r[0]) + " " + Utils.ToCurrencyString(r[1], 2)));
                // 369 + 61,50 = 430,50.
                Assert.Equal(430.5m, dni.Sum);
                // With sort 1 and direction 1 the rows come in the order below: 200 for the first
                // buyer, and 100 + 50 = 150 for the other.
                ReportsFaktura kontrahenci = Report("Sprzedaż netto wg kontrahentów", 1, 1);
                Assert.Equal(new[] { "Nabywca Sp. z o.o. 200,00", "Odbiorca S.A. 150,00" },
                    kontrahenci.Report.DataTable.Rows.Cast<DataRow>().Select(r => r[0] + " " + Utils.ToCurrencyString(r[1], 2)));
                Assert.Equal(350m, kontrahenci.Sum);
                // Net by month gives one row, 200 + 100 + 50 = 350 for 2026-11.
                Assert.Equal(new[] { "2026-11 350,00" },
                    Report("Sprzedaż netto wg miesięcy").Report.DataTable.Rows.Cast<DataRow>().Select(r => r[0] + " " + Utils.ToCurrencyString(r[1], 2)));
            }
            finally
            {
                Close();
            }
        }
    }
}
