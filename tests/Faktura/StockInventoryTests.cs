/*
 * Drives the sales-and-warehouse edition through its own windows and editors against a fresh
 * database per test, then checks the stored rows, the stock and the printed PDF text. Each test
 * calls Open first and Close in its finally block, so settings and the database never carry over
 * to the next test. UI paths go through Forms.Prowadz: an action opens windows, and the step
 * functions built here (Edytor, Wybor, BezKontrahenta, Krok) each claim the window they recognise.
 * The closing rule tests skip the windows and build cards and documents straight through editors.
 * Stock is read back from the card's STAN_AKTUALNY or recomputed by MagazynNaDzien.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Galnevex.Library;
using Galnevex.WinForms;
using TalroVia.Faktura;
using Xunit;
using static Tests.Forms;

namespace Tests
{
    /// <summary>
    /// Goods and services (the card, repricing, labels, stock on a day), warehouse documents and stock,
    /// and stock-taking of the Sprzedaż i magazyn edition, then the rules they rest on.
    /// </summary>
    public class StockInventoryTests
    {
        /// <summary>
        /// Captured once when the class is first used, so every document a test dates with it and
        /// every MagazynNaDzien query agree on the same day.
        /// </summary>
        static readonly DateTime Dzis = DateTime.Today;

        /// <summary>
        /// Every test starts here with its own database name, so the tests do not share rows.
        /// </summary>
        static void Open(string db)
        {
            // Opens the database as the sales-and-warehouse edition, which decides which lists,
            // documents and options the program offers.
            FakturaDb.Open(db, Aplikacja.SprzedazMagazyn);
            // The program's forms (FormEditorDokument, FormEditorInwentaryzacja ...) are found in its assembly once it is loaded.
            Assert.NotNull(typeof(TalroVia.Faktura.WinForms.FormEditorInwentaryzacja).Assembly);
        }

        /// <summary>
        /// Undoes what Open and the tests set up; it runs in each test's finally block even after a
        /// failed assertion.
        /// </summary>
        static void Close()
        {
            // Puts back the program's controller in case a test left a SaveAs in place, before
            // settings and the database close.
            Controller.IController = new FormController();
            Settings.Close();
            DataBase.Close();
        }

        /// <summary>
        /// First throws if no button on the form or its nested controls has the text, so a renamed
        /// button fails the test at once.
        /// </summary>
        static void Kliknij(Control form, string text) => All(form).OfType<Button>().First(b => b.Text == text).PerformClick();

        /// <summary>
        /// Clicks whatever button the editor names as its save button, since its caption differs
        /// between editors.
        /// </summary>
        static void Zapisz(FormEditor form) => Kliknij(form, form.Editor.ButtonText);

        /// <summary>The page of the form's section, brought to the front as the user clicks its tab.</summary>
        static TabPage Zakladka(Form form, string text)
        {
            // Single throws when the tab is missing or its title is not unique; the parent cast
            // assumes the page sits directly in a TabControl.
            var page = All(form).OfType<TabPage>().Single(t => t.Text == text);
            ((TabControl)page.Parent).SelectedTab = page;
            // Lets the tab switch be processed before the caller looks for buttons on the page.
            Application.DoEvents();
            return page;
        }

        /// <summary>An item of the list's tool bar or menu, clicked as the user clicks it.</summary>
        static void Kliknij(FormBrowser form, string text) =>
            All(form).OfType<ToolStrip>().SelectMany(t => Pozycje(t.Items)).First(i => i.Text == text).PerformClick();

        /// <summary>
        /// Walks tool strip items depth first, yielding each item before the entries of its
        /// drop-down, so options hidden in sub-menus are found too.
        /// </summary>
        static IEnumerable<ToolStripItem> Pozycje(ToolStripItemCollection items)
        {
            foreach (ToolStripItem item in items)
            {
                yield return item;
                // Only drop-down items have children; plain buttons and separators end the
                // recursion here.
                if (item is ToolStripDropDownItem dropDown)
                    foreach (ToolStripItem sub in Pozycje(dropDown.DropDownItems))
                        yield return sub;
            }
        }

        /// <summary>The item of the choice window, picked as the user picks it.</summary>
        static void Wybierz(Form form, long id)
        {
            // The choice window is expected to hold exactly one tree; Single throws otherwise.
            var tree = All(form).OfType<TreeView>().Single();
            // Only the second level is searched: the roots are passed over and their children are
            // matched by the Id of the list item in their Tag.
            tree.SelectedNode = tree.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()).First(n => ((DataFieldListItem)n.Tag).Id == id);
            // Confirms the choice as the window's own button does, which closes it and hands the
            // picked kind back to the caller.
            Kliknij(form, "&Wybierz");
        }

        /// <summary>A step for the form of an editor of the type.</summary>
        static Func<Form, bool> Edytor<T>(Action<FormEditor> act) where T : Editor => f =>
        {
            // Returning false leaves the window for a later step, or for a later tick of Prowadz
            // when no step takes it yet.
            if (!(f is FormEditor form) || !(form.Editor is T))
                return false;
            act(form);
            return true;
        };

        /// <summary>A step for a list opened for picking: the record of the id is picked.</summary>
        static Func<Form, bool> Wybor(long id) => f =>
        {
            // Only lists opened for picking are taken, and the contractors list is left to
            // BezKontrahenta, so the two steps never compete for one window.
            if (!(f is FormBrowser form) || !form.IsDictionary || form.Browser is BrowserKontrahenci)
                return false;
            // Setting Id selects the record in the list, so the following click returns that
            // record to whatever opened the list.
            form.Browser.Id = id;
            // The cast picks the button overload; with a FormBrowser argument the tool-strip
            // overload of Kliknij would be chosen instead.
            Kliknij((Control)form, "&Wybierz");
            return true;
        };

        /// <summary>A step for the contractors list that a new document opens for picking: closed with nothing picked.</summary>
        static Func<Form, bool> BezKontrahenta() => f =>
        {
            if (!(f is FormBrowser form) || !(form.Browser is BrowserKontrahenci))
                return false;
            // Cancelling leaves the document without a picked contractor, so the payer fields the
            // test types stay as entered.
            Kliknij((Control)form, "Anuluj");
            return true;
        };

        /// <summary>
        /// Yields options depth first, each option before its nested ones, so options inside
        /// sub-menus are found.
        /// </summary>
        static IEnumerable<Option> Opcje(Options options)
        {
            foreach (Option option in options)
            {
                yield return option;
                if (option.Options != null)
                    foreach (Option sub in Opcje(option.Options))
                        yield return sub;
            }
        }

        /// <summary>
        /// First throws when no option of the view, at any depth, has the caption.
        /// </summary>
        static Option Opcja(Galnevex.Library.View view, string caption) => Opcje(view.Options).First(o => o.Caption == caption);

        /// <summary>
        /// Read from the database each time it is used, because each test opens its own database.
        /// </summary>
        static long VAT23 => Convert.ToInt64(DataBase.SimpleSelect("ID_VAT", "VAT", "IDENTYFIKATOR = '23%'"));

        /// <summary>A goods card saved in its editor: 23% VAT, "szt.", the net price 1 and the opening stock.</summary>
        static long Towar(string identyfikator, decimal cenaNetto, decimal stanPoczatkowy = 0)
        {
            // Uses the editor directly, with no window, so no message box or picking list is
            // involved.
            var editor = new EditorKartoteka();
            editor.Insert();
            editor["IDENTYFIKATOR"].Value = identyfikator;
            editor["ID_JM"].Value = 1L;
            editor["ID_VAT"].Value = VAT23;
            editor["CENA1"].Value = cenaNetto;
            editor["STAN_POCZATKOWY"].Value = stanPoczatkowy;
            // Commit stores the card; its Id is read afterwards so the caller can refer to the new
            // row.
            editor.Commit();
            return editor.Id;
        }

        /// <summary>The numbering of a kind chosen as FormEditorWyborNumeracji saves it (yearly, net prices).</summary>
        static void Numeracja(params int[] rodzaje)
        {
            // Saves a numbering for each listed kind beforehand, so documents of those kinds can
            // be saved by editor code without the numbering window that the UI test answers by
            // hand.
            foreach (int rodzaj in rodzaje)
            {
                var numeracja = new EditorWyborNumeracji();
                numeracja.Update(rodzaj);
                numeracja["NUMERACJA"].Value = 3;
                // Starts the number at 1 in the current year, the form the document list test
                // expects in its NUMER column.
                numeracja["NUMER"].Value = "1 / " + DateTime.Now.Year;
                numeracja["WYLICZANIE"].Value = 1;
                numeracja.Commit();
            }
        }

        /// <summary>
        /// Takes the first section grid of the document that is a BrowserPozycje; First throws if
        /// the document has none.
        /// </summary>
        static Grid Pozycje(Editor dokument) => dokument.Sections.Cast<EditorSection>().Select(s => s.Grid).First(g => g is BrowserPozycje);

        /// <summary>A goods line (card, quantity, net price) added in the document's items grid.</summary>
        static void Pozycja(EditorDokument dokument, long kartoteka, decimal ilosc, decimal cena)
        {
            // OwnerView ties the line to the document's items grid, so committing the line adds it
            // to the document still being edited.
            var pozycja = new EditorPozycja { OwnerView = Pozycje(dokument) };
            pozycja.Insert();
            pozycja["ID_KARTOTEKA"].Value = kartoteka;
            pozycja["ILOSC"].Value = ilosc;
            pozycja["CENA"].Value = cena;
            pozycja.Commit();
        }

        /// <summary>A new document of the kind, as chosen in the editor's choice.</summary>
        static EditorDokument Nowy(int rodzaj)
        {
            // Creates the choice and sets its Id as the user's pick would, so Insert builds a
            // document of that kind.
            var dokument = new EditorDokument();
            dokument.CreateChoice();
            dokument.Choice.Id = rodzaj;
            return dokument;
        }

        /// <summary>A saved document of the kind on the day with goods lines (card, quantity, net price).</summary>
        static long Dokument(int rodzaj, DateTime data, params (long Kartoteka, decimal Ilosc, decimal Cena)[] pozycje)
        {
            // Insert starts the new document; lines need it to exist before they are added to its
            // grid.
            var dokument = Nowy(rodzaj);
            dokument.Insert();
            // The same day is used for the issue date and the sale date, so stock on that day
            // counts the document.
            dokument["DATA_WYSTAWIENIA"].Value = data;
            dokument["DATA_SPRZEDAZY"].Value = data;
            foreach (var p in pozycje)
                Pozycja(dokument, p.Kartoteka, p.Ilosc, p.Cena);
            dokument.Commit();
            return dokument.Id;
        }

        /// <summary>
        /// Reads the stored current stock of the card, the value the program keeps up to date when
        /// documents and stock-takings are saved.
        /// </summary>
        static decimal Stan(long kartoteka) => Convert.ToDecimal(DataBase.SimpleSelect("STAN_AKTUALNY", "KARTOTEKA", "ID_KARTOTEKA = " + kartoteka));

        /// <summary>The text of a print of the list (its print of the title, for the selected rows) saved as PDF as "Zapisz do PDF" does.</summary>
        static string Pdf(Galnevex.Library.View view, string title)
        {
            // First throws when the view offers no print with that title.
            PrintItem item = view.PrintItems.Cast<PrintItem>().First(i => i.Title == title);
            // Prints only the rows selected in the view; callers set Browser.Id first so just one
            // record is on the print.
            item.Rows = new System.Collections.ObjectModel.Collection<DataRow>(view.SelectedRows.ToList());
            // A fresh file name in the temp folder each time, so runs never read an earlier PDF.
            string plik = Path.Combine(Path.GetTempPath(), "h25-" + Guid.NewGuid().ToString("N") + ".pdf");
            // The SaveAs controller answers the save box with the file path instead of showing a
            // dialog.
            Controller.IController = new SaveAs { Path = plik };
            try
            {
                // Message boxes shown while saving are answered OK and collected; any message
                // fails the test.
                var messages = Dialogs.Answer(DialogResult.OK, () => FormController.SaveToPDF(item, null));
                Assert.Empty(messages);
                // pdftotext writes the text to standard output ('-'), in UTF-8 and with the page
                // layout kept, so Polish characters and column text can be matched.
                var process = Process.Start(new ProcessStartInfo("pdftotext", "-enc UTF-8 -layout \"" + plik + "\" -")
                { UseShellExecute = false, RedirectStandardOutput = true, StandardOutputEncoding = Encoding.UTF8 });
                // Reading all output before WaitForExit keeps the process from blocking on a full
                // output pipe.
                string text = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return text;
            }
            finally
            {
                // The finally block restores the controller and deletes the file even when saving
                // or the text extraction failed.
                Controller.IController = new FormController();
                File.Delete(plik);
            }
        }

        [Fact]
        public void GoodsCardIsSavedRepricedLabelledAndCountedOnADay()
        {
            // The card is made through the list's own Dodaj button, so the test covers the card
            // editor window and its checks.
            Open("tests_stock_goods");
            var lista = Lista(typeof(BrowserKartotekiDokument));
            try
            {
                // A new card from the list; the same identifier again is refused while the setting forbids it.
                Settings.WriteBool("Ogolne", "KartotekaNiePozwalajIdentyfikator", true);
                // The first Dodaj saves the card; the second types the same identifier, the save
                // is refused with a message, and Anuluj asks about unsaved changes, answered No,
                // so that window closes without saving.
                var messages = Prowadz(DialogResult.No, () => { Kliknij(lista, "Dodaj"); Kliknij(lista, "Dodaj"); },
                    Edytor<EditorKartoteka>(f =>
                    {
                        f.Editor["IDENTYFIKATOR"].Value = "Kabel HDMI";
                        f.Editor["EAN"].Value = "5901234123457";
                        f.Editor["ID_JM"].Value = 1L;
                        f.Editor["ID_VAT"].Value = VAT23;
                        f.Editor["CENA1"].Value = 100m;
                        f.Editor["STAN_POCZATKOWY"].Value = 5m;
                        Zapisz(f);
                    }),
                    Edytor<EditorKartoteka>(f =>
                    {
                        f.Editor["IDENTYFIKATOR"].Value = "Kabel HDMI";
                        Zapisz(f);
                        Kliknij(f, "Anuluj");
                    }));
                Assert.Equal(new[] { "W bazie danych znajduje się już towar lub usługa o identyfikatorze \"Kabel HDMI\".", "Czy zapisać wprowadzone zmiany?" }, messages);
                DataRow karta = DataBase.TopSelect("*", "KARTOTEKA", "IDENTYFIKATOR = 'Kabel HDMI'");
                long id = Convert.ToInt64(karta["ID_KARTOTEKA"]);
                // Exactly one card with the identifier proves the refused second save left nothing
                // behind.
                Assert.Equal(1L, DataFunctions.Count("KARTOTEKA", "IDENTYFIKATOR = 'Kabel HDMI'"));
                // The name was never typed, so the card is expected to take its name from the
                // identifier.
                Assert.Equal("Kabel HDMI", karta["NAZWA"]);
                // Gross price 1 is derived from the net price and the 23% rate: 100 × 1.23 = 123.
                Assert.Equal(123m, Convert.ToDecimal(karta["CENA_BRUTTO1"]));
                // The opening stock of 5 is the current stock while no document has moved it.
                Assert.Equal(5m, Convert.ToDecimal(karta["STAN_AKTUALNY"]));

                // Repricing of the selected card: price 1 up by 10%.
                lista.Browser.Id = id;
                messages = Prowadz(() => Kliknij(lista, "Przeceń towary lub usługi..."),
                    Edytor<EditorKartotekaPrzecena>(f =>
                    {
                        f.Editor["RODZAJ"].Value = RodzajPrzeceny.Podwyzka;
                        f.Editor["CENA"].Value = RodzajeCen.Cena1;
                        f.Editor["PROCENT"].Value = 10m;
                        Zapisz(f);
                    }));
                Assert.Empty(messages);
                karta = DataBase.TopSelect("*", "KARTOTEKA", "ID_KARTOTEKA = " + id);
                // Raising price 1 by 10%: 100 × 1.10 = 110 net, 110 × 1.23 = 135.30 gross, and
                // 135.30 − 110 = 25.30 VAT.
                Assert.Equal(110m, Convert.ToDecimal(karta["CENA1"]));
                Assert.Equal(135.30m, Convert.ToDecimal(karta["CENA_BRUTTO1"]));
                Assert.Equal(25.30m, Convert.ToDecimal(karta["WARTOSC_VAT1"]));

                // Labels of the goods at price 1.
                lista.Browser.Open();
                lista.Browser.Id = id;
                string etykiety = Pdf(lista.Browser, "Etykiety towarowe");
                // The label shows the gross price 1 after repricing, with a decimal comma, and the
                // card's bar code.
                foreach (string expected in new[] { "Kabel HDMI", "135,30 zł", "Kod kreskowy: 5901234123457" })
                    Assert.Contains(expected, etykiety);

                // Stock on a day, from the list's option.
                messages = Prowadz(() => Kliknij(lista, "Stany na dzień..."));
                Assert.Empty(messages);
                // The stock-on-a-day list is told apart from the goods list by its browser type.
                var stany = Application.OpenForms.OfType<FormBrowser>().Single(f => f.Browser is TalroVia.Classes.Faktura.BrowserStanyNaDzien);
                try
                {
                    DataRow wiersz = stany.Browser.DataTable.Rows.Cast<DataRow>().Single(r => Convert.ToInt64(r["ID_KARTOTEKA"]) == id);
                    Assert.Equal(5m, Convert.ToDecimal(wiersz["STAN_NA_DZIEN"]));
                    // Value at net price 1: 5 in stock × 110 = 550.
                    Assert.Equal(550m, Convert.ToDecimal(wiersz["WARTOSC_NETTO1"]));
                }
                finally { stany?.Close(); }
            }
            finally
            {
                lista.Close();
                lista.Dispose();
                Close();
            }
        }

        [Fact]
        public void ReceiptAndIssueAreSavedListedPrintedAndMoveTheStock()
        {
            Open("tests_stock_documents");
            // This setting is written before the list is created.
            Settings.WriteBool("Dokumenty", "TypyOsobno", true);
            var lista = Lista(typeof(BrowserDokumentyMagazynowe));
            try
            {
                // Made through the editor, not the UI, because this test is about the documents,
                // not the card.
                long towar = Towar("Kabel HDMI", 20m);
                // With this setting on, an issue above the available stock raises the warning
                // checked below.
                Settings.WriteBool("Dokumenty", "NiePozwalajNaMinus", true);
                // One entry per line editor in window order: the receipt's line is saved with 10;
                // the issue's line first tries 12, then 3.
                var ilosci = new Queue<decimal[]>(new[] { new[] { 10m }, new[] { 12m, 3m } });
                void Linia(FormEditor f)
                {
                    // Each line editor takes the next entry, so the receipt and the issue get
                    // different quantities from one step body.
                    var kolejne = ilosci.Dequeue();
                    f.Editor["ID_KARTOTEKA"].Value = towar;
                    f.Editor["CENA"].Value = 12m;
                    // Each quantity is typed and saved in turn; when the first save does not close
                    // the editor, the next quantity is tried.
                    foreach (decimal ilosc in kolejne)
                    {
                        f.Editor["ILOSC"].Value = ilosc;
                        Zapisz(f);
                    }
                }
                // The document and the line open a list for picking (the contractor, the goods) once
                // shown; each waits for its list to be handled first.
                int wybrane = 0;
                // The step keeps the inner step's result; && adds one to the counter only when the
                // inner step took the window, and the increment always compares true.
                Func<Form, bool> Wybrany(Func<Form, bool> krok) => f => krok(f) && ++wybrane > 0;
                // The step takes no window until n picking lists have been handled, so an editor
                // left behind a picking list is retried on later ticks.
                Func<Form, bool> Po(int n, Func<Form, bool> krok) => f => wybrane >= n && krok(f);
                void Dokument(FormEditor f)
                {
                    f.Editor["PLATNIK_NAZWA"].Value = "Hurtownia Kabli";
                    f.Editor["PLATNIK_ADRES"].Value = "Długa 5";
                    f.Editor["PLATNIK_KOD"].Value = "09-400";
                    f.Editor["PLATNIK_MIEJSCOWOSC"].Value = "Płock";
                    // Adds a line from the Pozycje tab; that opens the line editor, handled by its
                    // own step while this one waits.
                    Kliknij(Zakladka(f, "Pozycje"), "Dodaj");
                    Zapisz(f);
                }
                // The numbering window shows when a kind has no numbering yet; each document's
                // step list includes one answer for it.
                Func<Form, bool> Numeracja() => Edytor<EditorWyborNumeracji>(f =>
                {
                    f.Editor["NUMERACJA"].Value = RodzajNumeracji.Roczna;
                    f.Editor["NUMER"].Value = "1 / " + DateTime.Now.Year;
                    f.Editor["WYLICZANIE"].Value = WyliczanieCen.OdNetto;
                    Zapisz(f);
                });

                // A receipt of 10 at 12.00, then an issue: 12 is more than there is and asks first, declined; 3 is issued.
                var messages = Prowadz(() => { Kliknij(lista, "Dodaj"); Kliknij(lista, "Dodaj"); },
                    Krok<FormChoice>(f => Wybierz(f, TalroVia.Faktura.Dokument.DokumentMagazynPZ)), Numeracja(),
                    Po(1, Edytor<EditorDokument>(Dokument)), Wybrany(BezKontrahenta()), Po(2, Edytor<EditorPozycja>(Linia)), Wybrany(Wybor(towar)),
                    Krok<FormChoice>(f => Wybierz(f, TalroVia.Faktura.Dokument.DokumentMagazynWZ)), Numeracja(),
                    Po(3, Edytor<EditorDokument>(Dokument)), Wybrany(BezKontrahenta()), Po(4, Edytor<EditorPozycja>(Linia)), Wybrany(Wybor(towar)));
                // The only message is the stock warning from trying to issue 12 when 10 were
                // received.
                Assert.Equal(new[] { "Uwaga! Wprowadzona ilość spowoduje przekroczenie dostępnego stanu magazynowego. Czy na pewno chcesz dodać towar lub usługę?" }, messages);
                // The stock is 10 received minus 3 issued = 7; the 12 was never stored.
                Assert.Equal(7m, Stan(towar));

                // Both are in the warehouse documents list, and the issue prints.
                lista.Browser.Open();
                // Rows are keyed by document kind; ToDictionary would throw if a kind appeared
                // twice.
                var wiersze = lista.Browser.DataTable.Rows.Cast<DataRow>().ToDictionary(r => Convert.ToInt32(r["ID_DOKUMENT"]));
                Assert.Equal(new[] { TalroVia.Faktura.Dokument.DokumentMagazynWZ, TalroVia.Faktura.Dokument.DokumentMagazynPZ }, wiersze.Keys.OrderBy(k => k));
                // Each kind has its own numbering, so both documents are number 1 of the year.
                Assert.All(wiersze.Values, r => Assert.Equal("1 / " + DateTime.Now.Year, r["NUMER"]));
                // Selects the issue's header so the print covers it alone.
                lista.Browser.Id = Convert.ToInt64(wiersze[TalroVia.Faktura.Dokument.DokumentMagazynWZ]["ID_NAGLOWEK"]);
                string text = Pdf(lista.Browser, "Dokument magazynowy");
                // The print carries the kind and number, the payer typed in the editor, the goods
                // and the company data that MariaDb.CompanyData writes.
                foreach (string expected in new[] { "WZ nr 1 / " + DateTime.Now.Year, "Hurtownia Kabli", "Kabel HDMI", "Firma Testowa" })
                    Assert.Contains(expected, text);
            }
            finally
            {
                lista.Close();
                lista.Dispose();
                Close();
            }
        }

        [Fact]
        public void StockTakingIsFilledCountedClosedAndPrinted()
        {
            Open("tests_stock_inventory");
            var lista = Lista(typeof(BrowserInwentaryzacja));
            try
            {
                // Opening stocks: cable 10 at 20, mouse 4 at 40.
                long kabel = Towar("Kabel HDMI", 20m, 10);
                long mysz = Towar("Mysz", 40m, 4);

                // A new stock-taking at price 1 net fills itself with the goods; adding a listed card
                // again is refused; the mouse is counted 3.
                BrowserInwentaryzacjaPozycja pozycje = null;
                // Dodaj opens the kind choice; the editor step adds a line and then edits the
                // mouse's line; the picking list and the line editor these open come up while the
                // step waits and are handled by the next two steps.
                var messages = Prowadz(() => Kliknij(lista, "Dodaj"),
                    Krok<FormChoice>(f => Wybierz(f, RodzajeInwentaryzacji.Cena1Netto)),
                    Edytor<EditorInwentaryzacja>(f =>
                    {
                        Assert.IsType<TalroVia.Faktura.WinForms.FormEditorInwentaryzacja>(f);
                        f.Editor["RODZAJ"].Value = "Okresowa";
                        f.Editor["OSOBA"].Value = "Jan Kowalski";
                        // The stock-taking's own lines grid, filled with the goods as soon as the
                        // editor opens.
                        pozycje = f.Editor.Sections.Cast<EditorSection>().Select(s => s.Grid).OfType<BrowserInwentaryzacjaPozycja>().Single();
                        var strona = Zakladka(f, "Pozycje");
                        // Opens the goods list; picking the cable, already on the list, gives the
                        // refusal message.
                        Kliknij(strona, "Dodaj");
                        // Single throws unless exactly one line is the mouse's, which also checks
                        // the automatic fill.
                        pozycje.Id = Convert.ToInt64(pozycje.DataTable.Rows.Cast<DataRow>().Single(r => Convert.ToInt64(r["ID_KARTOTEKA"]) == mysz)["ID_INWENTARYZACJA_POZYCJA"]);
                        // Popraw opens the line editor for the selected mouse line, where the
                        // counted quantity is entered.
                        Kliknij(strona, "Popraw");
                        Zapisz(f);
                    }),
                    Wybor(kabel),
                    Edytor<EditorInwentaryzacjaPozycja>(f =>
                    {
                        f.Editor["ILOSC_SPISANA"].Value = 3m;
                        Zapisz(f);
                    }));
                Assert.Equal(new[] { "Wybrany towar znajduje się już na spisie." }, messages);
                DataRow naglowek = DataBase.TopSelect("*", "INWENTARYZACJA_NAGLOWEK", "");
                long id = Convert.ToInt64(naglowek["ID_INWENTARYZACJA_NAGLOWEK"]);
                // Two lines, one per card: the refused cable was not added again.
                Assert.Equal(2L, DataFunctions.Count("INWENTARYZACJA_POZYCJA", "ID_INWENTARYZACJA_NAGLOWEK = " + id));
                // Book value 10 × 20 + 4 × 40 = 360; counted 10 × 20 + 3 × 40 = 320; difference
                // 320 − 360 = −40.
                Assert.Equal(360m, Convert.ToDecimal(naglowek["WARTOSC_KSIEGOWA"]));
                Assert.Equal(320m, Convert.ToDecimal(naglowek["WARTOSC_SPISANA"]));
                Assert.Equal(-40m, Convert.ToDecimal(naglowek["ROZNICA"]));

                // Closed from the list, it sets the stock; the recount takes stock-takings from
                // before its own second (MagazynNaDzien: DATA < now), as a user's pace gives.
                System.Threading.Thread.Sleep(1100);
                // Reopened so the new stock-taking is in the list before it is selected.
                lista.Browser.Open();
                lista.Browser.Id = id;
                // Closing works on the list's selected stock-taking and shows no message.
                messages = Prowadz(() => Kliknij(lista, "Zamknij inwentaryzację"));
                Assert.Empty(messages);
                Assert.True(Utils.ToBool(DataBase.SimpleSelect("ZAMKNIETA", "INWENTARYZACJA_NAGLOWEK", "ID_INWENTARYZACJA_NAGLOWEK = " + id)));
                // The stock is recounted on the program's worker thread (Controller.Thread).
                for (int i = 0; i < 50 && Stan(mysz) != 3m; i++)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(100);
                }
                // The mouse takes the counted 3; the cable, counted at its book 10, keeps 10.
                Assert.Equal(3m, Stan(mysz));
                Assert.Equal(10m, Stan(kabel));

                lista.Browser.Id = id;
                // The sheet prints the header data typed in the editor, both goods, and the
                // difference with a decimal comma.
                string text = Pdf(lista.Browser, "Arkusz spisu z natury");
                foreach (string expected in new[] { "Arkusz spisu z natury", "Firma Testowa", "Okresowa", "Jan Kowalski", "Kabel HDMI", "Mysz", "-40,00" })
                    Assert.Contains(expected, text);
            }
            finally
            {
                lista.Close();
                lista.Dispose();
                Close();
            }
        }

        [Fact]
        public void StockAfterAReceiptThenAnIssue()
        {
            Open("tests_stock_rule");
            try
            {
                // Numbering for both kinds is saved first, so the documents below save without the
                // numbering window.
                Numeracja(TalroVia.Faktura.Dokument.DokumentMagazynPZ, TalroVia.Faktura.Dokument.DokumentMagazynWZ);
                long towar = Towar("Kabel HDMI", 20m, 5);
                Assert.Equal(5m, Stan(towar));
                // Receipt of 10: 5 + 10 = 15.
                Dokument(TalroVia.Faktura.Dokument.DokumentMagazynPZ, Dzis, (towar, 10, 12m));
                Assert.Equal(15m, Stan(towar));
                // Issue of 3: 15 − 3 = 12; the issue's price does not change the quantity.
                Dokument(TalroVia.Faktura.Dokument.DokumentMagazynWZ, Dzis, (towar, 3, 20m));
                Assert.Equal(12m, Stan(towar));
                // Recomputing the stock for the day gives the same 12 as the stored STAN_AKTUALNY.
                Assert.Equal(12m, new MagazynNaDzien(Dzis, null, 0, 0).Kartoteka(towar).Ilosc);
            }
            finally { Close(); }
        }

        [Fact]
        public void AnItemIssuedToNothingKeepsTheAveragePriceOfItsDeliveries()
        {
            Open("tests_stock_average");
            try
            {
                Numeracja(TalroVia.Faktura.Dokument.DokumentMagazynPZ, TalroVia.Faktura.Dokument.DokumentMagazynWZ);
                long towar = Towar("Kabel HDMI", 20m);
                // One delivery of 10 at 5 net; the card's own price of 20 is not a delivery price.
                Dokument(TalroVia.Faktura.Dokument.DokumentMagazynPZ, Dzis, (towar, 10, 5m));
                // Everything is issued at 20, bringing the quantity to 0.
                Dokument(TalroVia.Faktura.Dokument.DokumentMagazynWZ, Dzis, (towar, 10, 20m));
                var stan = new MagazynNaDzien(Dzis, null, 0, 0).Kartoteka(towar);
                // With nothing left, the average still comes from the deliveries: 5 net and 5 ×
                // 1.23 = 6.15 gross.
                Assert.Equal((0m, 5m, 6.15m), (stan.Ilosc, stan.SredniaNetto, stan.SredniaBrutto));
            }
            finally { Close(); }
        }

        [Fact]
        public void TheGoodsOptionOfTheDeliveryHistoryOpensTheGoodsCard()
        {
            Open("tests_stock_delivery_history");
            try
            {
                // Only the receipt kind needs a numbering here.
                Numeracja(TalroVia.Faktura.Dokument.DokumentMagazynPZ);
                long towar = Towar("Kabel HDMI", 20m);
                Dokument(TalroVia.Faktura.Dokument.DokumentMagazynPZ, Dzis, (towar, 10, 5m));
                // FilterId limits the delivery history to the card, whose only delivery is the
                // receipt just saved.
                var historia = new GridHistoriaDostaw { FilterId = towar };
                historia.Open();
                // The option works on the selected rows, so the single delivery row is selected by
                // hand.
                historia.SelectedRows.Add(historia.DataTable.Rows[0]);
                Editor otwarty = null;
                // Looked up before Prowadz so a missing option fails outside the window handling.
                Option towarOpcja = Opcja(historia, "Towar");
                // Whatever editor the option opens is noted and cancelled.
                var messages = Prowadz(() => towarOpcja.OnClick(towarOpcja, EventArgs.Empty), f =>
                {
                    if (!(f is FormEditor form))
                        return false;
                    otwarty = form.Editor;
                    Kliknij(form, "Anuluj");
                    return true;
                });
                Assert.Empty(messages);
                Assert.IsType<EditorKartoteka>(otwarty);
                // The editor opened for the card of the selected delivery.
                Assert.Equal(towar, otwarty.Id);
            }
            finally { Close(); }
        }

        [Fact]
        public void DeletingAGoodsLineTogetherWithALineWithoutACardGivesTheStockBack()
        {
            Open("tests_stock_delete_lines");
            try
            {
                // Only the issue kind is used here.
                Numeracja(TalroVia.Faktura.Dokument.DokumentMagazynWZ);
                long towar = Towar("Kabel HDMI", 20m, 5);
                // Issuing 3 of 5 leaves 2.
                long wz = Dokument(TalroVia.Faktura.Dokument.DokumentMagazynWZ, Dzis, (towar, 3, 20m));
                var dokument = new EditorDokument();
                // Opens the saved issue for editing, so its grid and lines belong to this editor.
                dokument.Update(wz);
                // A line typed by name, with no goods card.
                var linia = new EditorPozycja { OwnerView = dokument.BrowserPozycje };
                linia.Insert();
                linia["NAZWA"].Value = "Transport";
                linia["ILOSC"].Value = 1m;
                linia["CENA"].Value = 10m;
                linia.Commit();
                // Still 2: a line without a goods card does not move stock.
                Assert.Equal(2m, Stan(towar));

                // Loads both lines, the goods line and the card-less one, so both can be selected.
                dokument.BrowserPozycje.Open();
                foreach (DataRow wiersz in dokument.BrowserPozycje.DataTable.Rows)
                    dokument.BrowserPozycje.SelectedRows.Add(wiersz);
                // Deletes every selected line at once, the goods line together with the card-less
                // one.
                dokument.BrowserPozycje.Delete();
                dokument.Commit();
                Assert.Equal(0L, DataFunctions.Count("POZYCJA", "ID_NAGLOWEK = " + wz));
                // Once the document is saved without lines, the 3 issued return: 2 + 3 = 5.
                Assert.Equal(5m, Stan(towar));
            }
            finally { Close(); }
        }
    }
}
