/*
 * Exercises the Rachunek program's dictionaries, goods, contractors, company data and
 * configuration through their editors, browsers and forms against one test database. Each test
 * opens the database and licence with Open and closes the settings and database with Close in a
 * finally block. Records are saved through an editor, and what was stored is then read from a
 * reopened browser's DataTable or queried from the tables directly; deletions go through a
 * browser, with its confirmation answered OK. The configuration tests then follow the saved
 * settings to the places that read them: a document section's caption, the column types of grids
 * and editors, the price list and a rendered PDF printout.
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
using TalroVia.Rachunek;
using Xunit;
using static Tests.Forms;

namespace Tests
{
    /// <summary>
    /// Contractors and goods, the dictionaries under "Słowniki", company data and "Konfiguracja" of
    /// the Rachunek program, then the rules they rest on.
    /// </summary>
    public class DictionaryAndConfigurationTests
    {
        /// <summary>
        /// Name of this class's test database, separate from the one the bill tests use.
        /// </summary>
        const string Db = "tests_dictionary_config";

        /// <summary>
        /// Unlike the bill tests, this one writes no company account.
        /// </summary>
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

        /// <summary>
        /// Reads one column of a view's loaded rows as strings, in the order the view holds them;
        /// the view must be opened first.
        /// </summary>
        static string[] Kolumna(Galnevex.Library.View view, string column) =>
            view.DataTable.Rows.Cast<DataRow>().Select(r => Convert.ToString(r[column])).ToArray();

        [Fact]
        public void ContractorIsAddedWithItsNipCheckedChangedFoundAndDeleted()
        {
            Open();
            try
            {
                // The contractor kind is created first so that its node exists later in the tree
                // of kinds.
                var rodzaj = new EditorKontrahentRodzaj();
                rodzaj.Insert();
                rodzaj["IDENTYFIKATOR"].Value = "Dostawcy";
                rodzaj.Commit();

                // Dodaj: a wrong NIP is refused with the program's message, the right one is saved.
                var editor = new EditorKontrahent();
                long id = 0;
                // Two rounds of entries on the contractor form: the first, with a NIP that fails
                // the check, gives the single message asserted below; the second enters an
                // accepted NIP and the new kind, and the insert returns an id.
                var messages = Formularz(() => id = Controller.Insert(editor),
                    () => Wpisz(editor, ("NIP", "1234567890"), ("NAZWA", "Kontrahent Alfa"), ("ADRES", "Długa 5"), ("KOD", "00-950"), ("MIEJSCOWOSC", "Warszawa")),
                    () => Wpisz(editor, ("NIP", "7740001454"), ("ID_KONTRAHENT_KATEGORIA", rodzaj.Id)));
                Assert.Equal(new[] { "Nieprawidłowy NIP w polu \"NIP\"." }, messages);
                Assert.True(id > 0);
                DataRow row = DataBase.TopSelect("*", "KONTRAHENT", "ID_KONTRAHENT = " + id);
                Assert.Equal("7740001454", row["NIP"]);
                // No country was entered, yet the saved contractor points at the KRAJ row named
                // Polska.
                Assert.Equal("Polska", DataBase.SimpleSelect("NAZWA", "KRAJ", "ID_KRAJ = " + row["ID_KRAJ"]));

                // Popraw.
                editor = new EditorKontrahent();
                // Update reopens the saved contractor by its id; the changed address is saved with
                // no message.
                messages = Formularz(() => Controller.Update(editor, id), () => Wpisz(editor, ("ADRES", "Długa 7")));
                Assert.Empty(messages);
                Assert.Equal("Długa 7", DataBase.SimpleSelect("ADRES", "KONTRAHENT", "ID_KONTRAHENT = " + id));

                // A second contractor is inserted straight into the table, so the list has two
                // names to filter.
                DataBase.Insert("KONTRAHENT", r => r["NAZWA"] = "Kontrahent Beta");
                var browser = new BrowserKontrahenci();
                browser.Open();
                // The list shows both names, in this order.
                Assert.Equal(new[] { "Kontrahent Alfa", "Kontrahent Beta" }, Kolumna(browser, "NAZWA"));

                // Szukaj: the list's filter box.
                using (var form = new FormBrowser { Browser = browser })
                {
                    form.Show();
                    // DoEvents lets the shown form process its pending messages, once after
                    // showing and once after typing, before the grid is read.
                    Application.DoEvents();
                    ((TextBox)Private.Get(form, "filterTextBox")).Text = "beta";
                    Application.DoEvents();
                    // The grid carrying the browser's name is found among all controls; its
                    // formatted cells are what the user sees, and typing beta in lower case still
                    // leaves the second contractor, so the filter ignores case.
                    DataGridView grid = All(form).OfType<DataGridView>().First(g => g.Name == browser.Name);
                    Assert.Equal(new[] { "Kontrahent Beta" }, grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells["NAZWA"].FormattedValue));
                    form.Close();
                }

                // The tree "Rodzaje kontrahentów".
                browser = new BrowserKontrahenci();
                browser.Open();
                // Selecting the kind and then calling OpenGrid reloads the list with only the
                // contractors of that kind.
                browser.TreeLeftTop.Select(browser.TreeLeftTop.TreeElements.First(t => t.Text == "Dostawcy"));
                browser.OpenGrid();
                Assert.Equal(new[] { "Kontrahent Alfa" }, Kolumna(browser, "NAZWA"));

                // Usuń.
                browser.Id = id;
                // The confirmation is answered OK, and no further message is expected.
                Assert.Empty(Dialogs.Answer(DialogResult.OK, () => browser.Delete()));
                Assert.Equal(0L, DataFunctions.Count("KONTRAHENT", "ID_KONTRAHENT = " + id));
            }
            finally { Close(); }
        }

        [Fact]
        public void GoodsAreAddedChangedFoundByCategoryRepricedAndDeleted()
        {
            Open();
            try
            {
                // The category Towary must already be in the database; its id is put on the goods
                // in a second edit.
                object towary = DataBase.SimpleSelect("ID_KARTOTEKA_KATEGORIA", "KARTOTEKA_KATEGORIA", "IDENTYFIKATOR = 'Towary'");
                var editor = new EditorKartoteka();
                editor.Insert();
                editor["IDENTYFIKATOR"].Value = "Kabel HDMI";
                // The unit is looked up by its identifier.
                editor["ID_JM"].Value = DataBase.SimpleSelect("ID_JM", "JM", "IDENTYFIKATOR = 'szt.'");
                editor["CENA1"].Value = 100m;
                editor["CENA2"].Value = 80m;
                editor.Commit();
                long id = editor.Id;
                // No name was entered, yet NAZWA holds the identifier.
                Assert.Equal("Kabel HDMI", DataBase.SimpleSelect("NAZWA", "KARTOTEKA", "ID_KARTOTEKA = " + id));

                editor = new EditorKartoteka();
                editor.Update(id);
                editor["ID_KARTOTEKA_KATEGORIA"].Value = towary;
                editor.Commit();

                // A second item with no category, so the tree filter below must leave it out.
                var usluga = new EditorKartoteka();
                usluga.Insert();
                usluga["IDENTYFIKATOR"].Value = "Montaż";
                usluga.Commit();

                var browser = new BrowserKartoteki();
                browser.Open();
                // Before filtering, both items are listed.
                Assert.Equal(new[] { "Kabel HDMI", "Montaż" }, Kolumna(browser, "IDENTYFIKATOR"));
                browser.TreeLeftTop.Select(browser.TreeLeftTop.TreeElements.First(t => t.Text == "Towary"));
                browser.OpenGrid();
                Assert.Equal(new[] { "Kabel HDMI" }, Kolumna(browser, "IDENTYFIKATOR"));

                // Przecena of the selected goods: all prices up by 10%.
                browser.SelectedRows.Add(browser.DataTable.Rows[0]);
                var przecena = new EditorKartotekaPrzecena { OwnerView = browser };
                przecena.Update(id);
                przecena["RODZAJ"].Value = TalroVia.Faktura.RodzajPrzeceny.Podwyzka;
                przecena["CENA"].Value = 5;
                przecena["PROCENT"].Value = 10m;
                przecena.Commit();
                DataRow row = DataBase.TopSelect("*", "KARTOTEKA", "ID_KARTOTEKA = " + id);
                // Up 10%: 100 becomes 110 and 80 becomes 88.
                Assert.Equal(110m, Convert.ToDecimal(row["CENA1"]));
                Assert.Equal(88m, Convert.ToDecimal(row["CENA2"]));

                browser.SelectedRows.Clear();
                browser.Id = id;
                Assert.Empty(Dialogs.Answer(DialogResult.OK, () => browser.Delete()));
                Assert.Equal(0L, DataFunctions.Count("KARTOTEKA", "ID_KARTOTEKA = " + id));
            }
            finally { Close(); }
        }

        /// <summary>A dictionary of the "Słowniki" menu: its view, a row to add and a change.</summary>
        class Slownik
        {
            /// <summary>
            /// Builds a fresh view each time it is called.
            /// </summary>
            public Func<Galnevex.Library.View> View;
            /// <summary>
            /// Fields set on insert; only the first is checked in the reopened list.
            /// </summary>
            public (string Column, object Value)[] Add;
            /// <summary>
            /// One field changed on the saved row, then checked in the table ignoring case.
            /// </summary>
            public (string Column, object Value) Change;
        }

        [Fact]
        public void EveryDictionaryAddsChangesAndDeletesARow()
        {
            Open();
            try
            {
                // One entry per dictionary, each put through the same insert, change and delete
                // below.
                var slowniki = new[]
                {
                    new Slownik { View = () => new BrowserKontrahenciRodzaje(), Add = new[] { ("IDENTYFIKATOR", (object)"Hurtownie") }, Change = ("IDENTYFIKATOR", "Hurtownie krajowe") },
                    new Slownik { View = () => new BrowserKraje(), Add = new[] { ("NAZWA", (object)"Norwegia"), ("SKROT", "NO"), ("KRAJ_UE", false) }, Change = ("NAZWA", "Norwegia EOG") },
                    new Slownik { View = () => new BrowserPolaDodatkoweKontrahenci(), Add = new[] { ("IDENTYFIER", (object)"Numer klienta"), ("DATA_TYPE", AttributeType.Text) }, Change = ("REQUIRED", true) },
                    new Slownik { View = () => new TreeTowaryUslugiKategorie(), Add = new[] { ("IDENTYFIKATOR", (object)"Elektronika") }, Change = ("IDENTYFIKATOR", "Elektronika RTV") },
                    new Slownik { View = () => new BrowserJM(), Add = new[] { ("IDENTYFIKATOR", (object)"par"), ("NAZWA", "para") }, Change = ("NAZWA", "para butów") },
                    new Slownik { View = () => new BrowserPolaDodatkoweKartoteki(), Add = new[] { ("IDENTYFIER", (object)"Kolor"), ("DATA_TYPE", AttributeType.Text) }, Change = ("IDENTYFIER", "Kolor wyrobu") },
                    new Slownik { View = () => new BrowserFormyPlatnosci(), Add = new[] { ("IDENTYFIKATOR", (object)"BLIK"), ("ZAPLACONO", true) }, Change = ("IDENTYFIKATOR", "BLIK mobilny") },
                    // "Waluty..." (its list asks NBP for the rates when it opens; no answer here).
                    new Slownik { View = () => (Galnevex.Library.View)Activator.CreateInstance(typeof(BrowserJM).Assembly.GetType("TalroVia.Rachunek.BrowserWaluty"), true),
                        Add = new[] { ("NAZWA", (object)"Dolar kanadyjski"), ("IDENTYFIKATOR", "CAD") }, Change = ("SYMBOL", "C$") },
                    new Slownik { View = () => new BrowserUwagi(), Add = new[] { ("TRESC", (object)"Towar odebrano osobiście") }, Change = ("TRESC", "Towar odebrano w siedzibie") },
                    new Slownik { View = () => new BrowserPowodKorekty(), Add = new[] { ("UWAGI", (object)"Błąd w nazwie towaru") }, Change = ("UWAGI", "Błąd w opisie towaru") },
                };
                foreach (Slownik slownik in slowniki)
                {
                    // The view supplies the table, its identity column and its editor type, so one
                    // loop serves every dictionary.
                    Galnevex.Library.View view = slownik.View();
                    view.Open();
                    string table = view.TableName;
                    // Name of the identity column, used to find and delete the row by id.
                    string identity = DataFunctions.Identity(table);

                    // The editor type is taken from the view and created through its parameterless
                    // constructor.
                    var editor = (Editor)Activator.CreateInstance(view.Editor);
                    editor.OwnerView = view;
                    editor.Insert();
                    foreach (var field in slownik.Add)
                        editor[field.Column].Value = field.Value;
                    editor.Commit();
                    long id = editor.Id;
                    // Reopening reloads the view's rows so the new row can be found; Single throws
                    // if it is missing or appears twice.
                    view.Open();
                    DataRow row = view.DataTable.Rows.Cast<DataRow>().Single(r => Convert.ToInt64(r[identity]) == id);
                    // Only the first added field is compared, as text.
                    Assert.Equal(Convert.ToString(slownik.Add[0].Value), Convert.ToString(row[slownik.Add[0].Column]));

                    editor = (Editor)Activator.CreateInstance(view.Editor);
                    editor.OwnerView = view;
                    editor.Update(id);
                    editor[slownik.Change.Column].Value = slownik.Change.Value;
                    editor.Commit();
                    // Both sides are turned into text and compared ignoring case, so a bool
                    // compares by its text form.
                    Assert.Equal(Convert.ToString(slownik.Change.Value), Convert.ToString(DataBase.SimpleSelect(slownik.Change.Column, table, identity + " = " + id)), true);

                    // The view is reopened so it holds the changed row before the row is deleted
                    // by id.
                    view.Open();
                    view.Id = id;
                    Assert.Empty(Dialogs.Answer(DialogResult.OK, () => view.Delete()));
                    Assert.Equal(0L, DataFunctions.Count(table, identity + " = " + id));
                }

                // "Domyślne treści e-maili" are only changed.
                var maile = new BrowserDefaultMails();
                maile.Open();
                // The mail list allows no inserts, so an existing mail, found by its subject, is
                // only changed.
                Assert.False(maile.IsInsert);
                long mail = Convert.ToInt64(DataBase.SimpleSelect("ID_EMAIL", "EMAIL", "SUBJECT = 'Dokument'"));
                var tresc = new EditorDefaultMails { OwnerView = maile };
                tresc.Update(mail);
                // The current content is kept and a sentence is appended, which is then checked at
                // the end of the stored text.
                tresc["CONTENT"].Value = tresc["CONTENT"].AsString + " Pozdrawiamy.";
                tresc.Commit();
                Assert.EndsWith(" Pozdrawiamy.", Convert.ToString(DataBase.SimpleSelect("CONTENT", "EMAIL", "ID_EMAIL = " + mail)));
            }
            finally { Close(); }
        }

        [Fact]
        public void CompanyDataAndConfigurationAreSavedThroughTheirForms()
        {
            Open();
            try
            {
                // The company data, as asked at the first start: a wrong NIP gets the program's message.
                var daneFirmy = new TalroVia.Rachunek.EditorDaneFirmy();
                // Update is called with id 0; the values end up in the settings, where they are
                // read back below.
                var messages = Formularz(() => Controller.Update(daneFirmy, 0),
                    () => Wpisz(daneFirmy, ("DaneFirmy.NIP", "1234567890"), ("DaneFirmy.NazwaFirmy", "Nowa Firma"), ("DaneFirmy.Adres", "Polna 2"),
                        ("DaneFirmy.Kod", "09-411"), ("DaneFirmy.Miejscowosc", "Płock")),
                    () => Wpisz(daneFirmy, ("DaneFirmy.NIP", "7740001454")));
                // The wording here differs from the NIP message of the contractor form.
                Assert.Equal(new[] { "Nieprawidłowy numer NIP w polu \"NIP\"." }, messages);
                Assert.Equal("7740001454", Settings.ReadString("DaneFirmy", "NIP", ""));
                Assert.Equal("Nowa Firma", Settings.ReadString("DaneFirmy", "NazwaFirmy", ""));

                // "Konfiguracja": the buyer's label and the price precision.
                var konfiguracja = new ConfigurationRachunek();
                // One round of entries, saved with no message; both values end up in the settings.
                messages = Formularz(() => Controller.Update(konfiguracja, 0),
                    () => Wpisz(konfiguracja, ("Wydruk.NazwaOdbiorcy", "Klient"), ("Ogolne.PrecyzjaCen", 4)));
                Assert.Empty(messages);
                Assert.Equal("Klient", Settings.ReadString("Wydruk", "NazwaOdbiorcy", ""));
                Assert.Equal(4, Settings.ReadInt("Ogolne", "PrecyzjaCen", 0));
            }
            finally { Close(); }
        }

        [Fact]
        public void RepricingMultipliesByThePercentageAndPricesShowRoundedToThePrecision()
        {
            Open();
            try
            {
                // The item goes straight into KARTOTEKA with four prices, one of which is zero.
                long id = Convert.ToInt64(DataBase.Insert("KARTOTEKA", r =>
                {
                    r["IDENTYFIKATOR"] = "Usługa A";
                    r["CENA1"] = 100m;
                    r["CENA2"] = 33.33m;
                    r["CENA3"] = 0m;
                    r["CENA4"] = 12.5m;
                })["ID_KARTOTEKA"]);
                // Runs one repricing the way the goods list does: the first row of a freshly
                // opened list is selected, then the kind, price and percentage are set and
                // committed for this item's id.
                void Przecen(int rodzaj, int cena, decimal procent)
                {
                    var browser = new BrowserKartoteki();
                    browser.Open();
                    browser.SelectedRows.Add(browser.DataTable.Rows[0]);
                    var przecena = new EditorKartotekaPrzecena { OwnerView = browser };
                    przecena.Update(id);
                    przecena["RODZAJ"].Value = rodzaj;
                    przecena["CENA"].Value = cena;
                    przecena["PROCENT"].Value = procent;
                    przecena.Commit();
                }
                // Reads one of the item's four price columns by its number.
                decimal Cena(int n) => Convert.ToDecimal(DataBase.SimpleSelect("CENA" + n, "KARTOTEKA", "ID_KARTOTEKA = " + id));

                // Obniżka of every price by 10%: price × 0.9, kept as computed.
                Przecen(TalroVia.Faktura.RodzajPrzeceny.Obnizka, 5, 10m);
                // 100 × 0.9 = 90, 33.33 × 0.9 = 29.997 with its three places kept, 0 stays 0, and
                // 12.5 × 0.9 = 11.25.
                Assert.Equal(new[] { 90m, 29.997m, 0m, 11.25m }, new[] { Cena(1), Cena(2), Cena(3), Cena(4) });
                // Podwyżka of "Cena 1" alone by 15%: price × 1.15; the others stay.
                Przecen(TalroVia.Faktura.RodzajPrzeceny.Podwyzka, TalroVia.Faktura.RodzajeCen.Cena1, 15m);
                // 90 × 1.15 = 103.5, while CENA2 keeps 29.997.
                Assert.Equal(new[] { 103.5m, 29.997m }, new[] { Cena(1), Cena(2) });
                // The last kind and price chosen are offered next time.
                Assert.Equal(TalroVia.Faktura.RodzajPrzeceny.Podwyzka, Settings.ReadInt("Przecena", "Rodzaj", 0));
                Assert.Equal(TalroVia.Faktura.RodzajeCen.Cena1, Settings.ReadInt("Przecena", "Cena", 0));

                // The list shows prices rounded to the configured number of decimals.
                foreach (var (precyzja, pokazana) in new[] { (2, "30,00"), (4, "29,9970") })
                {
                    // The stored 29.997 shows as 30,00 at precision 2, and as 29,9970 at precision
                    // 4, padded with a zero.
                    Settings.WriteInt("Ogolne", "PrecyzjaCen", precyzja);
                    var browser = new BrowserKartoteki();
                    browser.Open();
                    Assert.Equal(pokazana, browser.RowValueAsString(browser.DataTable.Rows[0], "CENA2"));
                }
            }
            finally { Close(); }
        }

        [Fact]
        public void ConfiguredLabelsAndPrecisionAreReadWhereTheDocumentsUseThem()
        {
            Open();
            try
            {
                // The three labels must differ (the configuration's own check).
                var konfiguracja = new ConfigurationRachunek();
                // Update(0) loads the configuration from the settings.
                konfiguracja.Update(0);
                // The buyer's label is set to the seller's, which the validation refuses.
                konfiguracja["Wydruk.NazwaOdbiorcy"].Value = konfiguracja["Wydruk.NazwaWystawcy"].AsString;
                Assert.False(konfiguracja.AbsoluteValidation(out string message));
                Assert.Equal("Oznaczenia dla sprzedawcy, nabywcy oraz odbiorcy nie mogą być takie same.", message);
                konfiguracja["Wydruk.NazwaOdbiorcy"].Value = "Klient";
                // Three decimals for prices, checked below in three places.
                konfiguracja["Ogolne.PrecyzjaCen"].Value = 3;
                Assert.True(konfiguracja.AbsoluteValidation(out message));
                // Commit stores the label and the precision, so editors and browsers built
                // afterwards read them.
                konfiguracja.Commit();

                // The buyer's section of a new bill is captioned with the label.
                var dokument = new EditorDokument();
                dokument.CreateChoice();
                dokument.Choice.Id = TalroVia.Rachunek.Dokument.Rachunek;
                dokument.Insert();
                // The caption of the buyer's section follows Wydruk.NazwaOdbiorcy.
                Assert.Contains("Klient", dokument.Sections.Cast<EditorSection>().Select(s => s.Caption));
                Assert.DoesNotContain("Nabywca", dokument.Sections.Cast<EditorSection>().Select(s => s.Caption));
                // Prices of the items and of the goods take three decimals.
                Grid pozycje = dokument.Sections.Cast<EditorSection>().Select(s => s.Grid).First(g => g != null);
                // The price columns of the items grid, the goods list and the goods editor all
                // take Float3 from a precision of 3.
                Assert.Equal(GridColumnType.Float3, pozycje.GridColumns["CENA"].GridColumnType);
                // Rollback ends the unsaved bill, and the goods editor below is ended the same
                // way.
                dokument.Rollback();
                var kartoteki = new BrowserKartoteki();
                Assert.Equal(GridColumnType.Float3, kartoteki.GridColumns["CENA1"].GridColumnType);
                var kartoteka = new EditorKartoteka();
                kartoteka.Insert();
                Assert.Equal(EditorFieldType.Float3, kartoteka["CENA1"].EditorFieldType);
                kartoteka.Rollback();

                // The printout of a bill names the buyer's section with the label.
                long id = Convert.ToInt64(DataBase.Insert("NAGLOWEK", r =>
                {
                    r["ID_DOKUMENT"] = TalroVia.Rachunek.Dokument.Rachunek;
                    r["NUMER"] = "1/2026";
                    r["DATA_WYSTAWIENIA"] = new DateTime(2026, 11, 20);
                    r["DATA_SPRZEDAZY"] = new DateTime(2026, 11, 20);
                    r["MIEJSCE_WYSTAWIENIA"] = "Warszawa";
                    r["PLATNIK_NAZWA"] = "Jan Kowalski";
                    r["PLATNOSC_IDENTYFIKATOR"] = "gotówka";
                    r["ZAPLACONO"] = true;
                    r["DATA_TERMIN"] = new DateTime(2026, 11, 20);
                    r["WALUTA_IDENTYFIKATOR"] = "PLN";
                    r["WALUTA_SYMBOL"] = "zł";
                    r["WALUTA_KURS"] = 1;
                    r["MNOZNIK"] = -1;
                    r["WARTOSC"] = 12.5m;
                    r["WARTOSC_WALUTA"] = 12.5m;
                })["ID_NAGLOWEK"]);
                DataBase.Insert("POZYCJA", r =>
                {
                    r["ID_NAGLOWEK"] = id;
                    r["LP"] = 1;
                    r["MNOZNIK"] = -1;
                    r["NAZWA"] = "Konsultacja";
                    r["ILOSC"] = 1m;
                    r["CENA"] = 12.5m;
                    r["CENA_WALUTA"] = 12.5m;
                    r["WARTOSC"] = 12.5m;
                    r["WARTOSC_WALUTA"] = 12.5m;
                    r["ROZNICOWA"] = false;
                });
                var dokumenty = new BrowserDokumenty();
                dokumenty.Open();
                // The document list supplies the print item titled Rachunek, and all of its rows
                // become the rows to print.
                PrintItem wydruk = dokumenty.PrintItems.Cast<PrintItem>().First(i => i.Title == "Rachunek");
                wydruk.Rows = new System.Collections.ObjectModel.Collection<DataRow>(dokumenty.DataTable.Rows.Cast<DataRow>().ToList());
                // The print manager renders through a PDF printer; the print is created and
                // prepared, then saved to a temporary file with a unique name.
                var printManager = new PrintManager { Printer = new PrinterPDF() };
                wydruk.CreatePrint(printManager);
                printManager.Prepare();
                string pdf = Path.Combine(Path.GetTempPath(), "dc-" + Guid.NewGuid().ToString("N") + ".pdf");
                printManager.SaveToFile(pdf);
                // The external pdftotext command writes the PDF's text to standard output as
                // UTF-8; the output is read to the end before WaitForExit, so a full pipe cannot
                // stall the child process.
                var pdftotext = Process.Start(new ProcessStartInfo("pdftotext", "-enc UTF-8 \"" + pdf + "\" -")
                { UseShellExecute = false, RedirectStandardOutput = true, StandardOutputEncoding = Encoding.UTF8 });
                string text = pdftotext.StandardOutput.ReadToEnd();
                pdftotext.WaitForExit();
                // The temporary file is removed once its text has been read.
                File.Delete(pdf);
                // The buyer's section carries the configured label and not the default one.
                Assert.Contains("Klient:", text);
                Assert.Contains("Jan Kowalski", text);
                Assert.DoesNotContain("Nabywca:", text);
                // 12.5 is printed with three decimals, following the precision set above, with a
                // comma as separator.
                Assert.Contains("12,500", text);
            }
            finally { Close(); }
        }
    }
}
