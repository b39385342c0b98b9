/*
 * Drives the Rachunek program's own editors and lists to check two outputs of a saved bill, the
 * fiscal receipt and its KSeF XML, plus the KSeF documents window. Each test opens its own
 * database with Open, builds the bill through the document and item editors in Rachunek, shows the
 * documents list with that bill selected, then finds a tool bar option by caption and clicks it.
 * Dialogs are answered through Dialogs.Answer, which also returns their texts for checking. Close
 * has to run in finally so that the next test starts with a real FormController and with the
 * settings and database closed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Galnevex.Library;
using Galnevex.WinForms;
using TalroVia.Rachunek;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A fiscal receipt through the device stand-in and KSeF (the KSeF window and the FA(3) XML of
    /// a bill) of the Rachunek program, from its documents list.
    /// </summary>
    public class FiscalAndKSeFTests
    {

        static void Open(string db)
        {
            // The database has to be open before the licence is read and before any setting is
            // written.
            RachunekDb.Open(db);
            License.Initialize();
            // The program's forms (FormBrowserDokumenty) are found in its assembly once it is loaded.
            Assert.NotNull(typeof(TalroVia.Rachunek.WinForms.FormEditorDaneFirmy).Assembly);
            // A bank account is written for the seller because the documents built below read the
            // firm's data.
            Settings.WriteString("DaneFirmy", "Konto1", "61 1090 1014 0000 0712 1981 2874");
        }

        static void Close(Form form)
        {
            // The form goes first, while the settings and database it was shown with are still
            // open.
            form.Close();
            form.Dispose();
            // Tests swap in a SaveAs controller, so the real one is put back here and later tests
            // do not inherit a file path.
            Controller.IController = new FormController();
            Settings.Close();
            DataBase.Close();
        }

        /// <summary>A saved bill of two items (280.89 zł), paid in cash, numbered 7 of the year, made in the program's editors.</summary>
        static long Rachunek()
        {
            // Yearly numbering starting at this value gives the bill the number that the receipt
            // and XML tests expect.
            var numeracja = new EditorWyborNumeracji();
            numeracja.Update(0);
            numeracja["Dokumenty.Numeracja"].Value = RodzajNumeracji.Roczna;
            numeracja["Dokumenty.Numer"].Value = "7 / " + DateTime.Now.Year;
            numeracja.Commit();
            // The buyer is inserted straight into the table; only its generated key is kept, and
            // it is used at 62.
            long kontrahent = Convert.ToInt64(DataBase.Insert("KONTRAHENT", r =>
            {
                r["NAZWA"] = "Nabywca Sp. z o.o.";
                r["NIP"] = "7740001454";
                r["ADRES"] = "Długa 5";
                r["KOD"] = "09-411";
                r["MIEJSCOWOSC"] = "Płock";
            })["ID_KONTRAHENT"]);
            var dokument = new EditorDokument();
            // The document kind is picked through the editor's choice before Insert, so the new
            // header is a bill and not some other document kind.
            dokument.CreateChoice();
            dokument.Choice.Id = Dokument.Rachunek;
            dokument.Insert();
            dokument["ID_KONTRAHENT"].Value = kontrahent;
            dokument["PLATNOSC_IDENTYFIKATOR"].Value = "gotówka";
            // The first section that has a grid is taken as the item grid of the bill.
            Grid pozycje = dokument.Sections.Cast<EditorSection>().Select(s => s.Grid).First(g => g != null);
            // Worked values: 2 × 100.50 = 201.00 less 10% gives 180.90, and 3 × 33.33 = 99.99 with
            // no discount, so the bill comes to 280.89.
            foreach (var (nazwa, ilosc, cena, rabat) in new[] { ("Usługa projektowa", 2m, 100.50m, 10m), ("Konsultacja", 3m, 33.33m, 0m) })
            {
                // Setting OwnerView makes each item belong to the bill's grid, so the bill's own
                // Commit at 76 saves it with the bill.
                var pozycja = new EditorPozycja { OwnerView = pozycje };
                pozycja.Insert();
                pozycja["NAZWA"].Value = nazwa;
                pozycja["JM_IDENTYFIKATOR"].Value = "szt.";
                pozycja["ILOSC"].Value = ilosc;
                pozycja["CENA"].Value = cena;
                pozycja["RABAT"].Value = rabat;
                pozycja.Commit();
            }
            // The header is committed only after both items, so the stored total includes them.
            dokument.Commit();
            return dokument.Id;
        }

        /// <summary>The documents list as the main window makes it, shown, with the bill selected.</summary>
        static FormBrowser Dokumenty(long id)
        {
            // The form is built the way the main window builds it, so the list shows the same tool
            // bar options a user sees.
            var form = (FormBrowser)FormController.CreateViewForm(typeof(BrowserDokumenty));
            form.Show();
            // The pending messages are pumped so the list loads its rows before the bill is
            // selected by its id.
            Application.DoEvents();
            form.Browser.Id = id;
            return form;
        }

        /// <summary>
        /// Turns the non-generic Options collection into a sequence so LINQ can search it.
        /// </summary>
        static IEnumerable<Option> Lista(Options options)
        {
            foreach (Option option in options)
                yield return option;
        }

        /// <summary>The option of the caption, on the tool bar or in one of its drop-downs.</summary>
        static Option Opcja(Options options, string caption) =>
            Lista(options).SelectMany(o => o.Options != null ? Lista(o.Options).Prepend(o) : new[] { o }).First(o => o.Caption == caption);

        [Fact]
        public void ReceiptOfASavedBillGoesThroughTheStandInAndMarksTheBill()
        {
            Open("tests_fiscal");
            // A unique temp file stands in for the printer port, so the Posnet output can be read
            // back at 117.
            string paragon = Path.Combine(Path.GetTempPath(), "tests_fiscal_" + Guid.NewGuid().ToString("N") + ".txt");
            Settings.WriteBool("DrukarkaFiskalna", "Obsluga", true);
            Settings.WriteInt("DrukarkaFiskalna", "Protokol", DrukarkaFiskalnaProtokol.Posnet);
            Settings.WriteString("DrukarkaFiskalna", "Port", paragon);
            long id = Rachunek();
            var form = Dokumenty(id);
            try
            {
                // Yes answers the confirmation, and its text is the only message expected at 114.
                var messages = Dialogs.Answer(DialogResult.Yes, () => Opcja(form.Browser.Options, "Paragon").OnClick(null, EventArgs.Empty));

                Assert.Equal(new[] { "Czy na pewno fiskalizować dokument?" }, messages);
                var naglowek = DataBase.TopSelect("*", "NAGLOWEK", "ID_NAGLOWEK = " + id);
                // The header must be marked as fiscalized once the receipt has gone through.
                Assert.True(Utils.ToBool(naglowek["FISKALIZOWANY"]));
                string[] linie = File.ReadAllLines(paragon);
                Assert.Equal(new[]
                {
                    "PARAGON FISKALNY (Posnet)",
                    "Numer: 7 / " + DateTime.Now.Year,
                    "NIP nabywcy: 7740001454",
                    "Linie: 2",
                    "1. Usługa projektowa | 2.00 szt. x 100.50 = 180.90 | PTU E | rabat 10.00",
                    "2. Konsultacja | 3.00 szt. x 33.33 = 99.99 | PTU E | rabat 0.00",
                    "Płatność: gotówka 280.89",
                    "SUMA: 280.89",
                    "Wpłata: 280.89",
                    "Reszta: 0.00",
                    "----",
                }, linie);
            }
            finally
            {
                Close(form);
                File.Delete(paragon);
            }
        }

        [Fact]
        public void KSeFWindowListsTheKSeFDocumentsWithTheirKind()
        {
            Open("tests_ksef_window");
            // The KSeF document is inserted straight into its table with a VAT purchase kind, so
            // the window has exactly one row to show.
            DataBase.Insert("_KSEF_DOCUMENT", r =>
            {
                r["ID__KSEF_DOCUMENT_TYPE"] = TalroVia.KSeF.DokumentKSeFRodzaj.Zakup(TalroVia.KSeF.DokumentKSeFRodzaj.Vat);
                r["DOCUMENT_TYPE"] = TalroVia.KSeF.DokumentKSeFTyp.Zakup;
                r["KSEF_NUMBER"] = "7740001454-20250101-0102030405AB-CD";
                r["INVOICE_NUMBER"] = "FV/7/2025";
                r["IDENTIFIER_VALUE"] = "5260250274";
                r["CONTRACTOR_NAME"] = "Dostawca S.A.";
                r["CURRENCY_IDENTIFIER"] = "PLN";
                r["GROSS_AMOUNT"] = 123m;
                r["ISSUE_DATE"] = new DateTime(2025, 1, 1);
            });
            var form = (FormBrowser)FormController.CreateViewForm(typeof(TalroVia.KSeF.BrowserDokumentyKSeF));
            // Any error shown while the window loads is answered with OK and collected, and the
            // assertion at 160 expects none.
            var errors = Dialogs.Answer(DialogResult.OK, () => { form.Show(); Application.DoEvents(); });
            try
            {
                Assert.Empty(errors);
                Browser browser = form.Browser;
                Assert.Equal("_KSEF_DOCUMENT", browser.TableName);
                // Single also proves that the window does not duplicate the row, for example
                // through a join on its kind.
                DataRow row = browser.DataTable.Rows.Cast<DataRow>().Single();
                Assert.Equal("Vat", row["_KSEF_DOCUMENT_TYPE_IDENTIFIER"]);
                Assert.Equal("FV/7/2025", row["INVOICE_NUMBER"]);
                Assert.Equal("5260250274", row["IDENTIFIER_VALUE"]);
                Assert.Equal("7740001454-20250101-0102030405AB-CD", row["KSEF_NUMBER"]);
                Assert.Equal(123m, Convert.ToDecimal(row["GROSS_AMOUNT"]));
                // Separators are skipped, so only the captions are compared, in the order the tool
                // bar holds them.
                Assert.Equal(new[] { "Pobierz", "Wizualizuj", "Zapisz do XML", "Rozlicz", "Usuń" },
                    Lista(browser.Options).Where(o => !o.IsSeparator).Select(o => o.Caption));
            }
            finally
            {
                Close(form);
            }
        }

        [Fact]
        public void XmlOfASavedBillIsTheFA3InvoiceWithItsNumberNipItemsAndTotal()
        {
            Open("tests_ksef_xml");
            string plik = Path.Combine(Path.GetTempPath(), "tests_ksef_" + Guid.NewGuid().ToString("N") + ".xml");
            long id = Rachunek();
            var form = Dokumenty(id);
            try
            {
                // With a SaveAs controller holding this path, the save goes to the temp file
                // without a file dialog.
                Controller.IController = new SaveAs { Path = plik };
                var messages = Dialogs.Answer(DialogResult.OK, () => Opcja(form.Browser.Options, "Zapisz dokument do XML...").OnClick(null, EventArgs.Empty));

                Assert.Equal(new[] { "Dokument został zapisany do pliku." }, messages);
                var xml = new XmlDocument();
                xml.Load(plik);
                var ns = new XmlNamespaceManager(xml.NameTable);
                // The FA(3) namespace must be bound to a prefix, because XPath without a prefix
                // would match no element of the invoice.
                ns.AddNamespace("f", "http://crd.gov.pl/wzor/2025/06/25/13775/");
                // A missing node gives null, so a wrong path fails as an unequal value rather than
                // throwing.
                string Tekst(string path) => xml.SelectSingleNode(path, ns)?.InnerText;
                Assert.Equal("3", Tekst("/f:Faktura/f:Naglowek/f:WariantFormularza"));
                Assert.Equal("5260250274", Tekst("/f:Faktura/f:Podmiot1/f:DaneIdentyfikacyjne/f:NIP"));
                Assert.Equal("7740001454", Tekst("/f:Faktura/f:Podmiot2/f:DaneIdentyfikacyjne/f:NIP"));
                Assert.Equal("7 / " + DateTime.Now.Year, Tekst("/f:Faktura/f:Fa/f:P_2"));
                Assert.Equal("280.89", Tekst("/f:Faktura/f:Fa/f:P_15"));
                // Each FaWiersz row is folded into one line of name, quantity, price and value, so
                // both items are compared at once, in order.
                var wiersze = xml.SelectNodes("/f:Faktura/f:Fa/f:FaWiersz", ns).Cast<XmlNode>()
                    .Select(w => w["P_7"].InnerText + " " + w["P_8B"].InnerText + " x " + w["P_9A"].InnerText + " = " + w["P_11"].InnerText).ToArray();
                Assert.Equal(new[] { "Usługa projektowa 2.00 x 100.50 = 180.90", "Konsultacja 3.00 x 33.33 = 99.99" }, wiersze);
                // Elements with nothing to say (no contact data, no registers) are left out.
                Assert.Empty(xml.SelectNodes("//*[not(node())]").Cast<XmlNode>().Select(n => n.Name));
            }
            finally
            {
                Close(form);
                File.Delete(plik);
            }
        }
    }
}
