/*
 * Runs xUnit tests that drive the Faktura program's own editors, views and forms against a
 * database opened by name, then check the result in the database, in Settings or in a file the
 * program wrote. Each test calls Open first and ends in a finally block that calls Close, so the
 * controller, the settings and the database are reset before the next test. The helpers share that
 * one open database: Faktura saves an invoice, Dokumenty shows the document list on it, and Opcja
 * finds a tool bar button to click. Drukarka points the fiscal printer at a temporary file, and
 * Kontroler takes the place of the controller so the save box and choices need no user.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Galnevex.Library;
using Galnevex.WinForms;
using TalroVia.Faktura;
using Xunit;
using static Tests.Forms;

namespace Tests
{
    /// <summary>
    /// The dictionaries under "Słowniki", company data and "Konfiguracja", a fiscal receipt through
    /// the device stand-in and KSeF (the FA(3) XML, sending up to the login, the KSeF window) of the
    /// Faktura program, then the rules they rest on.
    /// </summary>
    public class DictionaryConfigurationTests
    {
        /// <summary>
        /// Opens the named test database for the given edition, with the VAT invoice edition when
        /// none is passed; every test calls this before any editor or view is created.
        /// </summary>
        static void Open(string db, Aplikacja edition = Aplikacja.FakturaVAT)
        {
            // Everything after this call reads and writes through DataBase and Settings, which
            // stay open until Close.
            FakturaDb.Open(db, edition);
            // The program's forms (FormEditorDaneFirmy ...) are found in its assembly once it is loaded.
            Assert.NotNull(typeof(TalroVia.Faktura.WinForms.FormEditorDaneFirmy).Assembly);
        }

        /// <summary>
        /// Undoes what a test may have changed globally: a test may put a Kontroler in place, and
        /// this puts a fresh FormController back so the next test does not inherit it.
        /// </summary>
        static void Close()
        {
            Controller.IController = new FormController();
            // Settings are closed before the database, in the reverse of the order Open leaves
            // them in use.
            Settings.Close();
            DataBase.Close();
        }

        /// <summary>A dictionary of the "Słowniki" menu: its view, a row to add and a change.</summary>
        class Slownik
        {
            /// <summary>
            /// A factory rather than a view, so each dictionary gets a new view when the loop
            /// reaches it. The first entry of Add is the value checked after the insert, and Change
            /// is the one column updated afterwards.
            /// </summary>
            public Func<Galnevex.Library.View> View;
            public (string Column, object Value)[] Add;
            public (string Column, object Value) Change;
        }

        /// <summary>A saved invoice of two items at 23% and 8%, priced gross and paid in cash, numbered 7 of the year, made in the program's editors.</summary>
        static long Faktura(string vatDrugiej = "8%", int rodzaj = Dokument.DokumentSprzedazFaktura, decimal zaliczka = 0, params (string, decimal, decimal, string)[] dodatkowe)
        {
            // The numbering is committed before the document is created so the new invoice takes
            // the text "7 / year", which the receipt and XML tests later expect to see.
            var numeracja = new EditorWyborNumeracji();
            numeracja.Update(rodzaj);
            numeracja["NUMERACJA"].Value = 3;
            numeracja["NUMER"].Value = "7 / " + DateTime.Now.Year;
            numeracja["WYLICZANIE"].Value = 2;
            numeracja.Commit();
            // The buyer is inserted directly as a contractor row, and the generated ID_KONTRAHENT
            // of the returned row is what the document links to.
            long kontrahent = Convert.ToInt64(DataBase.Insert("KONTRAHENT", r =>
            {
                r["NAZWA"] = "Nabywca Sp. z o.o.";
                r["NIP"] = "7740001454";
                r["ADRES"] = "Długa 5";
                r["KOD"] = "09-411";
                r["MIEJSCOWOSC"] = "Płock";
            })["ID_KONTRAHENT"]);
            // CreateChoice and Choice.Id pick the document kind before Insert, so the editor is
            // set up for that kind, such as an advance invoice when rodzaj says so.
            var dokument = new EditorDokument();
            dokument.CreateChoice();
            dokument.Choice.Id = rodzaj;
            dokument.Insert();
            // The buyer as the contractor's choice fills it in (that runs on a worker thread of its own).
            Wpisz(dokument, ("ID_KONTRAHENT", kontrahent), ("PLATNIK_NAZWA", "Nabywca Sp. z o.o."), ("PLATNIK_NIP", "7740001454"),
                ("PLATNIK_ADRES", "Długa 5"), ("PLATNIK_KOD", "09-411"), ("PLATNIK_MIEJSCOWOSC", "Płock"));
            dokument["PLATNOSC_IDENTYFIKATOR"].Value = "Gotówka";
            // The item editors need the items grid as their owner; it is the first section grid
            // that is a BrowserPozycje, and First throws if the editor has none.
            Grid pozycje = dokument.Sections.Cast<EditorSection>().Select(s => s.Grid).First(g => g is BrowserPozycje);
            // The two fixed items come first and any extra items follow in order; vatDrugiej only
            // replaces the rate of the second item. With the defaults the gross values are 2 ×
            // 123.00 = 246.00 at 23% and 3 × 21.60 = 64.80 at 8%, which is 310.80 in all.
            foreach (var (nazwa, ilosc, cena, vat) in new[] { ("Kabel HDMI", 2m, 123m, "23%"), ("Książka", 3m, 21.60m, vatDrugiej) }.Concat(dodatkowe))
            {
                var pozycja = new EditorPozycja { OwnerView = pozycje };
                pozycja.Insert();
                pozycja["NAZWA"].Value = nazwa;
                pozycja["JM_IDENTYFIKATOR"].Value = "szt.";
                pozycja["ILOSC"].Value = ilosc;
                pozycja["VAT_IDENTYFIKATOR"].Value = vat;
                // The gross price is set after the rate, so the item is priced gross at a rate
                // already known.
                pozycja["CENA_BRUTTO"].Value = cena;
                pozycja.Commit();
            }
            // Zero means no advance, so the field is left as the editor set it; the advance test
            // passes 167.70 here.
            if (zaliczka != 0)
                dokument["ZALICZKA"].Value = zaliczka;
            // The document is committed after its items, and its Id is only returned once this
            // save has happened.
            dokument.Commit();
            return dokument.Id;
        }

        /// <summary>The documents list as the main window makes it, shown, with the document selected.</summary>
        static FormBrowser Dokumenty(long id)
        {
            // The form is made through CreateViewForm, the same way the main window makes it, so
            // its tool bar options are those the user would see.
            var form = (FormBrowser)FormController.CreateViewForm(typeof(BrowserDokumenty));
            form.Show();
            // Pumps pending window messages so the shown form finishes loading before a row is
            // selected.
            Application.DoEvents();
            // Selecting the document makes it the one the tool bar actions work on; the
            // configuration test passes 0 and only looks at the options.
            form.Browser.Id = id;
            return form;
        }

        /// <summary>
        /// Closes and disposes the form before the global Close, so the form is gone before the
        /// database it reads is closed.
        /// </summary>
        static void Close(Form form)
        {
            form.Close();
            form.Dispose();
            Close();
        }

        /// <summary>
        /// Options is enumerated without a type, so this casts each item in the foreach and yields
        /// a sequence that LINQ can query.
        /// </summary>
        static IEnumerable<Option> Lista(Options options)
        {
            foreach (Option option in options)
                yield return option;
        }

        /// <summary>The option of the caption, on the tool bar or in one of its drop-downs.</summary>
        static Option Opcja(Options options, string caption) =>
            Lista(options).SelectMany(o => o.Options != null ? Lista(o.Options).Prepend(o) : new[] { o }).First(o => o.Caption == caption);

        /// <summary>The fiscal printer switched on, its stand-in writing to a file of its own.</summary>
        static string Drukarka()
        {
            // A new GUID in the name gives each test its own receipt file, so one run never reads
            // lines that another run left behind.
            string paragon = Path.Combine(Path.GetTempPath(), "tests_faktura_fiscal_" + Guid.NewGuid().ToString("N") + ".txt");
            Settings.WriteBool("DrukarkaFiskalna", "Obsluga", true);
            Settings.WriteInt("DrukarkaFiskalna", "Protokol", TalroVia.Rachunek.DrukarkaFiskalnaProtokol.Posnet);
            Settings.WriteString("DrukarkaFiskalna", "Port", paragon);
            Settings.WriteBool("DrukarkaFiskalna", "NumerySystemowe", true);
            return paragon;
        }

        /// <summary>
        /// The program's controller, except that the save box answers with a path, a choice with
        /// the given id, and a web page to open is only noted.
        /// </summary>
        class Kontroler : IController
        {
            /// <summary>
            /// The real controller that every call not replaced below is passed on to.
            /// </summary>
            readonly FormController form = new FormController();
            public string Path;
            public long Wybor;
            public string Strona;
            public Result Show(string message, MessageType type) => form.Show(message, type);
            public Result Input(string text, out object output, object value = null) => form.Input(text, out output, value);
            /// <summary>
            /// Returns the preset Path whatever the title, filter or name, so the save needs no
            /// dialog and the test knows the file to read.
            /// </summary>
            public string SaveFileBox(string title, string filter, string defaultExt, string fileName = "") => Path;
            public string OpenFileBox(string title, string filter, string defaultExt, string fileName = "") => form.OpenFileBox(title, filter, defaultExt, fileName);
            public long Insert(Editor editor) => form.Insert(editor);
            public bool Open(Editor editor) => form.Open(editor);
            public bool Update(Editor editor, long id) => form.Update(editor, id);
            /// <summary>
            /// Sets the choice to the preset id and returns that id, since the value of an
            /// assignment is the value assigned.
            /// </summary>
            public long Choice(Choice choice) => choice.Id = Wybor;
            public void Reports(Reports reports) => form.Reports(reports);
            public bool BrowserOpen(Browser browser, bool isDialog) => form.BrowserOpen(browser, isDialog);
            public bool ViewOpen(Galnevex.Library.View view, bool isDialog) => form.ViewOpen(view, isDialog);
            public void WebBrowser(string url) => form.WebBrowser(url);
            public void WebBrowser2(string url) => form.WebBrowser2(url);
            /// <summary>
            /// Only records the address in Strona, so no browser is started.
            /// </summary>
            public void GoToWebsite(string url) => Strona = url;
            public void Thread(System.Threading.ThreadStart thread) => form.Thread(thread);
        }

        [Fact]
        public void EveryDictionaryAddsChangesAndDeletesARow()
        {
            Open("tests_faktura_dictionaries");
            try
            {
                // Each entry names a dictionary view, the columns filled for a new row and the one
                // column then changed, covering tree views as well as plain lists.
                var slowniki = new[]
                {
                    new Slownik { View = () => new BrowserKontrahenciRodzaje(), Add = new[] { ("IDENTYFIKATOR", (object)"Hurtownie") }, Change = ("IDENTYFIKATOR", "Hurtownie krajowe") },
                    new Slownik { View = () => new TreeKontrahenciRodzaje(), Add = new[] { ("IDENTYFIKATOR", (object)"Sklepy") }, Change = ("IDENTYFIKATOR", "Sklepy sieciowe") },
                    new Slownik { View = () => new BrowserKraje(), Add = new[] { ("NAZWA", (object)"Norwegia"), ("SKROT", "NO"), ("KRAJ_UE", false) }, Change = ("NAZWA", "Norwegia EOG") },
                    new Slownik { View = () => new BrowserPolaDodatkoweKontrahenci(), Add = new[] { ("IDENTYFIER", (object)"Numer klienta"), ("DATA_TYPE", AttributeType.Text) }, Change = ("REQUIRED", true) },
                    new Slownik { View = () => new TreeTowaryUslugiKategorie(), Add = new[] { ("IDENTYFIKATOR", (object)"Elektronika") }, Change = ("IDENTYFIKATOR", "Elektronika RTV") },
                    new Slownik { View = () => new BrowserJM(), Add = new[] { ("IDENTYFIKATOR", (object)"par"), ("NAZWA", "para") }, Change = ("NAZWA", "para butów") },
                    new Slownik { View = () => new BrowserVAT(), Add = new[] { ("IDENTYFIKATOR", (object)"7%"), ("STAWKA", 7m), ("PTU", "F") }, Change = ("PTU", "G") },
                    new Slownik { View = () => new BrowserPolaDodatkoweKartoteki(), Add = new[] { ("IDENTYFIER", (object)"Kolor"), ("DATA_TYPE", AttributeType.Text) }, Change = ("IDENTYFIER", "Kolor wyrobu") },
                    new Slownik { View = () => new BrowserGrupyNumeracji(), Add = new[] { ("IDENTYFIKATOR", (object)"Oddział") }, Change = ("IDENTYFIKATOR", "Oddział Płock") },
                    new Slownik { View = () => new BrowserFormyPlatnosci(), Add = new[] { ("IDENTYFIKATOR", (object)"BLIK"), ("ZAPLACONO", true) }, Change = ("IDENTYFIKATOR", "BLIK mobilny") },
                    // "Waluty..." (its list asks NBP for the rates when it opens; no answer here).
                    new Slownik { View = () => new BrowserWaluty(), Add = new[] { ("NAZWA", (object)"Dolar kanadyjski"), ("IDENTYFIKATOR", "CAD"), ("SYMBOL", "CA$") }, Change = ("SYMBOL", "C$") },
                    new Slownik { View = () => new BrowserUwagi(), Add = new[] { ("TRESC", (object)"Towar odebrano osobiście") }, Change = ("TRESC", "Towar odebrano w siedzibie") },
                    new Slownik { View = () => new BrowserPowodKorekty(), Add = new[] { ("UWAGI", (object)"Błąd w nazwie towaru") }, Change = ("UWAGI", "Błąd w opisie towaru") },
                };
                // The same cycle runs for each dictionary: insert through the view's own editor
                // type, read the row back, update it, read it again, then delete it through the
                // view and count what is left.
                foreach (Slownik slownik in slowniki)
                {
                    Galnevex.Library.View view = slownik.View();
                    view.Open();
                    string table = view.TableName;
                    // The key column is looked up from the table name, so one loop serves all the
                    // tables.
                    string identity = DataFunctions.Identity(table);

                    // view.Editor gives the editor type the view uses, and an instance is made of
                    // it so the row goes in as the program itself would add it.
                    var editor = (Editor)Activator.CreateInstance(view.Editor);
                    editor.OwnerView = view;
                    editor.Insert();
                    foreach (var field in slownik.Add)
                        editor[field.Column].Value = field.Value;
                    editor.Commit();
                    long id = editor.Id;
                    // The view is opened again after the commit so its DataTable holds the new
                    // row; Single fails if the row is missing or appears twice.
                    view.Open();
                    DataRow row = view.DataTable.Rows.Cast<DataRow>().Single(r => Convert.ToInt64(r[identity]) == id);
                    // Both sides are turned into strings so a typed value such as a boxed number
                    // is compared by its text.
                    Assert.Equal(Convert.ToString(slownik.Add[0].Value), Convert.ToString(row[slownik.Add[0].Column]));

                    editor = (Editor)Activator.CreateInstance(view.Editor);
                    editor.OwnerView = view;
                    // Update loads the saved row by id so only the one change column is written on
                    // commit.
                    editor.Update(id);
                    editor[slownik.Change.Column].Value = slownik.Change.Value;
                    editor.Commit();
                    // Read straight from the table, so the editor's own copy cannot hide a failed
                    // save; the final true makes the comparison ignore case.
                    Assert.Equal(Convert.ToString(slownik.Change.Value), Convert.ToString(DataBase.SimpleSelect(slownik.Change.Column, table, identity + " = " + id)), true);

                    // The view is reloaded and the new row selected, so Delete works on the row
                    // just added.
                    view.Open();
                    view.Id = id;
                    // Every dialog is answered OK, and no message may come out of the delete.
                    Assert.Empty(Dialogs.Answer(DialogResult.OK, () => view.Delete()));
                    // A count of zero for the key shows the row is gone from the table itself.
                    Assert.Equal(0L, DataFunctions.Count(table, identity + " = " + id));
                }

                // "Domyślne treści e-maili" and "Ustawienia dokumentów" are only changed.
                var maile = new BrowserDefaultMails();
                maile.Open();
                // This list does not allow adding, so an existing mail is changed instead; the one
                // with subject "Dokument" is expected to be in the opened database.
                Assert.False(maile.IsInsert);
                long mail = Convert.ToInt64(DataBase.SimpleSelect("ID_EMAIL", "EMAIL", "SUBJECT = 'Dokument'"));
                var tresc = new EditorDefaultMails { OwnerView = maile };
                tresc.Update(mail);
                // Appends text to the current content, so the check below only needs the ending
                // and not the whole template.
                tresc["CONTENT"].Value = tresc["CONTENT"].AsString + " Pozdrawiamy.";
                tresc.Commit();
                Assert.EndsWith(" Pozdrawiamy.", Convert.ToString(DataBase.SimpleSelect("CONTENT", "EMAIL", "ID_EMAIL = " + mail)));

                var ustawienia = new BrowserUstawieniaDokumentow();
                ustawienia.Open();
                // The settings list allows neither adding nor deleting; the invoice kind must
                // already be one of its rows before it can be updated.
                Assert.False(ustawienia.IsInsert);
                Assert.False(ustawienia.IsDelete);
                Assert.Contains(Dokument.DokumentSprzedazFaktura, ustawienia.DataTable.Rows.Cast<DataRow>().Select(r => Convert.ToInt64(r["ID_DOKUMENT"])));
                var dokument = new EditorUstawieniaDokumentow { OwnerView = ustawienia };
                dokument.Update(Dokument.DokumentSprzedazFaktura);
                dokument["NAZWA_WYDRUK"].Value = "Faktura sprzedaży";
                dokument.Commit();
                Assert.Equal("Faktura sprzedaży", DataBase.SimpleSelect("NAZWA_WYDRUK", "DOKUMENT", "ID_DOKUMENT = " + Dokument.DokumentSprzedazFaktura));
            }
            finally { Close(); }
        }

        [Fact]
        public void CompanyDataAndConfigurationAreSavedThroughTheirForms()
        {
            Open("tests_faktura_configuration");
            try
            {
                // The company data, as asked at the first start: a wrong NIP gets the program's message.
                var daneFirmy = new EditorDaneFirmy();
                // The first entry holds a NIP the editor rejects, giving the one message; the
                // second entry corrects only the NIP, and after that the other fields are saved to
                // Settings with it.
                var messages = Formularz(() => Controller.Update(daneFirmy, 0),
                    () => Wpisz(daneFirmy, ("DaneFirmy.NIP", "1234567890"), ("DaneFirmy.NazwaFirmy", "Nowa Firma"), ("DaneFirmy.Adres", "Polna 2"),
                        ("DaneFirmy.Kod", "09-411"), ("DaneFirmy.Miejscowosc", "Płock")),
                    () => Wpisz(daneFirmy, ("DaneFirmy.NIP", "7740001454")));
                Assert.Equal(new[] { "Nieprawidłowy numer NIP w polu \"NIP\"." }, messages);
                Assert.Equal("7740001454", Settings.ReadString("DaneFirmy", "NIP", ""));
                Assert.Equal("Nowa Firma", Settings.ReadString("DaneFirmy", "NazwaFirmy", ""));

                // "Konfiguracja": equal labels are refused; the labels, the price precision and the fiscal printer are saved.
                var konfiguracja = new ConfigurationFaktura();
                // Setting the buyer label to "Sprzedawca" makes it equal to another label and
                // draws the refusal; the second entry fixes the label and sets the other values,
                // and all of them are then found in Settings.
                messages = Formularz(() => Controller.Update(konfiguracja, 0),
                    () => Wpisz(konfiguracja, ("Wydruk.OznaczenieNabywca", "Sprzedawca")),
                    () => Wpisz(konfiguracja, ("Wydruk.OznaczenieNabywca", "Klient"), ("Wydruk.OznaczenieAdresat", "Odbiorca towaru"), ("Ogolne.PrecyzjaCen", 3),
                        ("DrukarkaFiskalna.Obsluga", true), ("DrukarkaFiskalna.Protokol", TalroVia.Rachunek.DrukarkaFiskalnaProtokol.Posnet), ("DaneFirmy.Konto1", "61 1090 1014 0000 0712 1981 2874")));
                Assert.Equal(new[] { "Oznaczenia dla sprzedawcy, nabywcy oraz odbiorcy nie mogą być takie same." }, messages);
                Assert.Equal("Klient", Settings.ReadString("Wydruk", "OznaczenieNabywca", ""));
                Assert.Equal("Odbiorca towaru", Settings.ReadString("Wydruk", "OznaczenieAdresat", ""));
                Assert.Equal(3, Settings.ReadInt("Ogolne", "PrecyzjaCen", 0));
                Assert.True(Settings.ReadBool("DrukarkaFiskalna", "Obsluga", false));
                Assert.Equal(TalroVia.Rachunek.DrukarkaFiskalnaProtokol.Posnet, Settings.ReadInt("DrukarkaFiskalna", "Protokol", 0));
                Assert.Equal("61 1090 1014 0000 0712 1981 2874", Settings.ReadString("DaneFirmy", "Konto1", ""));
            }
            finally { Close(); }
        }

        [Fact]
        public void ReceiptOfASavedInvoiceGoesThroughTheStandInAndMarksTheInvoice()
        {
            Open("tests_faktura_fiscal");
            // The printer is switched on before the invoice and the list are made, so the list
            // offers "Fiskalizuj".
            string paragon = Drukarka();
            long id = Faktura();
            var form = Dokumenty(id);
            try
            {
                // The question is answered Yes, and the messages shown during the click are
                // collected.
                var messages = Dialogs.Answer(DialogResult.Yes, () => Opcja(form.Browser.Options, "Fiskalizuj").OnClick(null, EventArgs.Empty));

                Assert.Equal(new[] { "Czy na pewno fiskalizować dokument?" }, messages);
                // After the receipt the invoice is marked as printed in NAGLOWEK.
                Assert.True(Utils.ToBool(DataBase.SimpleSelect("DRUKOWANY", "NAGLOWEK", "ID_NAGLOWEK = " + id)));
                // Each line is quantity × gross price: 2.00 × 123.00 = 246.00 and 3.00 × 21.60 =
                // 64.80, giving 310.80 in total. The full amount is paid in cash, so the change is
                // 0.00.
                Assert.Equal(new[]
                {
                    "PARAGON FISKALNY (Posnet)",
                    "Numer: 7 / " + DateTime.Now.Year,
                    "NIP nabywcy: 7740001454",
                    "Linie: 2",
                    "1. Kabel HDMI | 2.00 szt. x 123.00 = 246.00 | PTU A | rabat 0.00",
                    "2. Książka | 3.00 szt. x 21.60 = 64.80 | PTU B | rabat 0.00",
                    "Płatność: Gotówka 310.80",
                    "SUMA: 310.80",
                    "Wpłata: 310.80",
                    "Reszta: 0.00",
                    "----",
                }, File.ReadAllLines(paragon));
            }
            finally
            {
                Close(form);
                File.Delete(paragon);
            }
        }

        [Fact]
        public void InvoiceIsSavedAsFA3XmlAndSendingStopsAtTheLoginToKSeF()
        {
            Open("tests_faktura_ksef");
            // The bank account is written before the invoice is saved.
            Settings.WriteString("DaneFirmy", "Konto1", "61 1090 1014 0000 0712 1981 2874");
            string plik = Path.Combine(Path.GetTempPath(), "tests_faktura_ksef_" + Guid.NewGuid().ToString("N") + ".xml");
            long id = Faktura();
            var form = Dokumenty(id);
            try
            {
                // The replacement controller answers the save box with plik, so the export writes
                // there without a dialog.
                Controller.IController = new Kontroler { Path = plik };
                var messages = Dialogs.Answer(DialogResult.OK, () => Opcja(form.Browser.Options, "Zapisz dokument do XML...").OnClick(null, EventArgs.Empty));

                Assert.Equal(new[] { "Dokument został zapisany do pliku." }, messages);
                var xml = new System.Xml.XmlDocument();
                xml.Load(plik);
                var ns = new System.Xml.XmlNamespaceManager(xml.NameTable);
                ns.AddNamespace("f", "http://crd.gov.pl/wzor/2025/06/25/13775/");
                // Returns null when the path matches no node, so a missing element fails its
                // assertion instead of throwing.
                string Tekst(string path) => xml.SelectSingleNode(path, ns)?.InnerText;
                Assert.Equal("3", Tekst("/f:Faktura/f:Naglowek/f:WariantFormularza"));
                // This test does not write the seller's NIP or name, so these values come from the
                // opened database.
                Assert.Equal("5260250274", Tekst("/f:Faktura/f:Podmiot1/f:DaneIdentyfikacyjne/f:NIP"));
                Assert.Equal("Firma Testowa", Tekst("/f:Faktura/f:Podmiot1/f:DaneIdentyfikacyjne/f:Nazwa"));
                Assert.Equal("7740001454", Tekst("/f:Faktura/f:Podmiot2/f:DaneIdentyfikacyjne/f:NIP"));
                Assert.Equal("Nabywca Sp. z o.o.", Tekst("/f:Faktura/f:Podmiot2/f:DaneIdentyfikacyjne/f:Nazwa"));
                Assert.Equal("VAT", Tekst("/f:Faktura/f:Fa/f:RodzajFaktury"));
                Assert.Equal("7 / " + DateTime.Now.Year, Tekst("/f:Faktura/f:Fa/f:P_2"));
                Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), Tekst("/f:Faktura/f:Fa/f:P_1"));
                // Net and VAT of each rate, and the gross total.
                Assert.Equal(new[] { "200.00", "46.00", "60.00", "4.80", "310.80" },
                    new[] { "P_13_1", "P_14_1", "P_13_2", "P_14_2", "P_15" }.Select(p => Tekst("/f:Faktura/f:Fa/f:" + p)));
                // Each FaWiersz is reduced to name, unit, quantity, gross price, gross value and
                // rate, so both item rows are checked in one comparison.
                var wiersze = xml.SelectNodes("/f:Faktura/f:Fa/f:FaWiersz", ns).Cast<System.Xml.XmlNode>()
                    .Select(w => w["P_7"].InnerText + " " + w["P_8B"].InnerText + " " + w["P_8A"].InnerText + " x " + w["P_9B"].InnerText + " = " + w["P_11A"].InnerText + " " + w["P_12"].InnerText).ToArray();
                Assert.Equal(new[] { "Kabel HDMI 2.00 szt. x 123.00 = 246.00 23", "Książka 3.00 szt. x 21.60 = 64.80 8" }, wiersze);
                // The XPath matches elements with no content at all; the list of their names must
                // be empty.
                Assert.Empty(xml.SelectNodes("//*[not(node())]").Cast<System.Xml.XmlNode>().Select(n => n.Name));

                // Sending asks, and stops where KSeF would be called: no way of logging in is configured yet.
                messages = Dialogs.Answer(DialogResult.Yes, () =>
                {
                    Opcja(form.Browser.Options, "Wyślij dokument do KSeF...").OnClick(null, EventArgs.Empty);
                    // The sending runs on a worker thread, so messages are pumped for about 1.5 s
                    // (30 × 50 ms) to let its message box appear inside Answer.
                    for (int i = 0; i < 30; i++) { System.Threading.Thread.Sleep(50); Application.DoEvents(); }
                });
                Assert.Equal(new[]
                {
                    "Czy jesteś pewien, że chcesz wysłać zaznaczony dokument do KSeF?",
                    "Nie zdefiniowano metody autoryzacji do Krajowego Systemu e-Faktur. Sposób autoryzacji można zdefiniować w Konfiguracji w zakładce \"KSeF\".",
                }, messages);
                // STATUS_KSEF is still null, so nothing was recorded as sent.
                Assert.True(DataBase.TopSelect("STATUS_KSEF", "NAGLOWEK", "ID_NAGLOWEK = " + id)[0] is DBNull);

                // The KSeF window of the menu opens on the invoices listed in KSeF.
                var ksef = (FormBrowser)FormController.CreateViewForm(typeof(TalroVia.KSeF.BrowserDokumentyKSeF));
                // Showing the window answers any dialog with OK and collects its messages; there
                // must be none.
                var errors = Dialogs.Answer(DialogResult.OK, () => { ksef.Show(); Application.DoEvents(); });
                try
                {
                    Assert.Empty(errors);
                    Assert.Equal("_KSEF_DOCUMENT", ksef.Browser.TableName);
                    // Separators are left out, so only the captions and their order are compared.
                    Assert.Equal(new[] { "Pobierz", "Wizualizuj", "Zapisz do XML", "Przenieś", "Rozlicz", "Usuń" },
                        Lista(ksef.Browser.Options).Where(o => !o.IsSeparator).Select(o => o.Caption));
                }
                finally { ksef.Close(); ksef.Dispose(); }
            }
            finally
            {
                Close(form);
                File.Delete(plik);
            }
        }

        [Fact]
        public void ConfiguredValuesAreReadWhereTheDocumentsUseThem()
        {
            Open("tests_faktura_configuration_use");
            try
            {
                // The configuration is changed through its editor with no form; Commit saves the
                // labels, the printer switch and the precision before any document is made.
                var konfiguracja = new ConfigurationFaktura();
                konfiguracja.Update(0);
                Wpisz(konfiguracja, ("Wydruk.OznaczenieNabywca", "Klient"), ("DrukarkaFiskalna.Obsluga", true), ("Ogolne.PrecyzjaCen", 3));
                konfiguracja.Commit();

                // The buyer's section of a new invoice is captioned with the label; prices take three decimals.
                var dokument = new EditorDokument();
                dokument.CreateChoice();
                dokument.Choice.Id = Dokument.DokumentSprzedazFaktura;
                dokument.Insert();
                // The buyer's section caption follows the label, and the old caption must not
                // appear.
                Assert.Contains("Klient", dokument.Sections.Cast<EditorSection>().Select(s => s.Caption));
                Assert.DoesNotContain("Nabywca", dokument.Sections.Cast<EditorSection>().Select(s => s.Caption));
                // Rollback drops the new document, so nothing is saved by this check.
                dokument.Rollback();
                var kartoteka = new EditorKartoteka();
                kartoteka.Insert();
                // A price precision of 3 makes the price field of a new item card a Float3 field.
                Assert.Equal(EditorFieldType.Float3, kartoteka["CENA1"].EditorFieldType);
                kartoteka.Rollback();

                // The sales list offers the fiscal receipt once the printer is switched on.
                var form = Dokumenty(0);
                try { Assert.Contains("Fiskalizuj", Lista(form.Browser.Options).Select(o => o.Caption)); }
                finally { form.Close(); form.Dispose(); }
            }
            finally { Close(); }
        }

        [Fact]
        public void AnAdvanceInvoicePrintsOneLinePerVatRateAndALineWithoutPtuIsRefused()
        {
            Open("tests_faktura_fiscal_rules");
            string paragon = Drukarka();
            // An advance of half an order of three items: one line for each rate of its VAT summary.
            long zaliczka = Faktura("8%", Dokument.DokumentSprzedazFakturaZaliczka, 167.70m, ("Kabel USB", 1m, 24.60m, "23%"));
            // A rate without the printer's letter.
            DataBase.Insert("VAT", r => { r["IDENTYFIKATOR"] = "7%"; r["STAWKA"] = 7m; r["KRAJ"] = "Polska"; r["PODSTAWOWA"] = false; });
            long bezPtu = Faktura("7%");
            var form = Dokumenty(zaliczka);
            try
            {
                // The expected amounts split the advance by each rate's share: half of (246.00 +
                // 24.60) = 135.30 at 23% and half of 64.80 = 32.40 at 8%, which makes 167.70.
                var messages = Dialogs.Answer(DialogResult.Yes, () => Opcja(form.Browser.Options, "Fiskalizuj").OnClick(null, EventArgs.Empty));
                Assert.Equal(new[] { "Czy na pewno fiskalizować dokument?" }, messages);
                // Only the numbered lines and the payment line are compared, which leaves out the
                // header and total lines.
                Assert.Equal(new[]
                {
                    "1. Zaliczka w stawce VAT 23% | 1  x 135.30 = 135.30 | PTU A | rabat 0.00",
                    "2. Zaliczka w stawce VAT 8% | 1  x 32.40 = 32.40 | PTU B | rabat 0.00",
                    "Płatność: Gotówka 167.70",
                }, File.ReadAllLines(paragon).Where(l => char.IsDigit(l[0]) || l.StartsWith("Płatność")));
                Assert.True(Utils.ToBool(DataBase.SimpleSelect("DRUKOWANY", "NAGLOWEK", "ID_NAGLOWEK = " + zaliczka)));

                // The receipt file is removed, so later its absence shows that the refused receipt
                // printed nothing.
                File.Delete(paragon);
                // The list is reloaded so it holds the second invoice, which is then selected.
                form.Browser.Open();
                form.Browser.Id = bezPtu;
                messages = Dialogs.Answer(DialogResult.Yes, () => Opcja(form.Browser.Options, "Fiskalizuj").OnClick(null, EventArgs.Empty));
                Assert.Equal(new[]
                {
                    "Czy na pewno fiskalizować dokument?",
                    "Nie dla wszystkich użytych w dokumencie stawek VAT zdefiniowano oznaczenia PTU stawek VAT dla drukarki fiskalnej. Aby fiskalizować dokument uzupełnij niezbędne oznaczenia PTU w: Słowniki - Stawki VAT.",
                }, messages);
                // The refusal comes before anything is written: no receipt file exists, and the
                // invoice is not marked as printed.
                Assert.False(File.Exists(paragon));
                Assert.False(Utils.ToBool(DataBase.SimpleSelect("DRUKOWANY", "NAGLOWEK", "ID_NAGLOWEK = " + bezPtu)));
            }
            finally
            {
                // The form is closed and the database reset before the receipt file is deleted;
                // Delete does not throw when the file is already gone.
                Close(form);
                File.Delete(paragon);
            }
        }
    }
}
