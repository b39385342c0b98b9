/*
 * These tests drive the Rachunek program's own editors, browsers and writers against a fresh
 * MariaDB database for each test. They check three areas: settling bills in the receivables, the
 * JPK_FA file written from chosen bills, and posting bills into a separately made accounting
 * database. Each test calls Open first, builds bills with Bill and reads the stored NAGLOWEK row
 * back with Header, so assertions see what was committed rather than the editor's values. Every
 * finally block calls Close, and the posting tests also call KsiegowoscDb.NoPosting, so the next
 * test starts with no open connection and no posting target.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Galnevex.Library;
using TalroVia;
using TalroVia.Rachunek;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Settling a bill in the receivables, JPK_FA from chosen bills and posting a bill into the
    /// accounting program's database, in the Rachunek program.
    /// </summary>
    public class SettlementJpkPostingTests
    {
        /// <summary>
        /// Name of the accounting database that MakeAccounting creates; both posting tests that
        /// call MakeAccounting share it.
        /// </summary>
        const string Ksiega = "tests_posting_ksiega";
        /// <summary>
        /// Every element lookup in the JPK tests is qualified with this namespace, so an element
        /// written in any other namespace would not be found and Element would return null.
        /// </summary>
        static readonly XNamespace Tns = "http://jpk.mf.gov.pl/wzor/2022/02/17/02171/";

        /// <summary>Opens a fresh database with a yearly numbering, as chosen before the first bill.</summary>
        static void Open(string db)
        {
            RachunekDb.Open(db);
            License.Initialize();
            // The numbering choice is committed before any bill exists, so every bill Bill saves
            // afterwards is numbered under it; tests that need NUMER read it back from NAGLOWEK
            // rather than predicting it.
            EditorWyborNumeracji numeracja = new EditorWyborNumeracji();
            numeracja.Update(0);
            numeracja["Dokumenty.Numeracja"].Value = 2;
            numeracja.Commit();
        }

        /// <summary>
        /// Closes Settings before the connection, in the same order EditorTests.Close uses.
        /// </summary>
        static void Close()
        {
            Settings.Close();
            DataBase.Close();
        }

        /// <summary>A bill saved through the program's document and line editors.</summary>
        static long Bill(DateTime issued, DateTime due, string payment, params (string name, decimal quantity, decimal price)[] lines)
        {
            // CreateChoice and setting Choice.Id pick the document kind before Insert starts the
            // new record.
            EditorDokument bill = new EditorDokument();
            bill.CreateChoice();
            bill.Choice.Id = Dokument.Rachunek;
            bill.Insert();
            // The issue date is also used as the sale date, and the payment form decides
            // settlement: the rules test shows "gotówka" settles the bill at once while "przelew"
            // leaves it open.
            bill["DATA_WYSTAWIENIA"].Value = issued;
            bill["DATA_SPRZEDAZY"].Value = issued;
            bill["PLATNIK_NAZWA"].Value = "Jan Kowalski";
            bill["PLATNIK_ADRES"].Value = "Długa 5";
            bill["PLATNIK_KOD"].Value = "00-002";
            bill["PLATNIK_MIEJSCOWOSC"].Value = "Kraków";
            bill["PLATNOSC_IDENTYFIKATOR"].Value = payment;
            bill["DATA_TERMIN"].Value = due;
            // The lines go into the grid of the first section that has one; each EditorPozycja is
            // bound to it through OwnerView and committed before the bill itself is committed.
            Grid items = bill.Sections.Cast<EditorSection>().First(s => s.Grid != null).Grid;
            foreach (var line in lines)
            {
                EditorPozycja item = new EditorPozycja { OwnerView = items };
                item.Insert();
                item["NAZWA"].Value = line.name;
                // All lines use the same unit and take their value from quantity times price; for
                // example, lines (2, 150) and (1, 40) give the 340 that the posting test expects.
                item["JM_IDENTYFIKATOR"].Value = "usł.";
                item["ILOSC"].Value = line.quantity;
                item["CENA"].Value = line.price;
                item.Commit();
            }
            bill.Commit();
            // After Commit, Id is the NAGLOWEK key that Header, the receivables, JPK selection and
            // posting all use.
            return bill.Id;
        }

        static DataRow Header(long id)
        {
            return DataBase.TopSelect("*", "NAGLOWEK", "ID_NAGLOWEK = " + id);
        }

        static DataTable Receivables(bool settledToo)
        {
            // The first browser only supplies the Name under which the Rozliczone setting is
            // written. The second one is built after the write and is the only one opened, so
            // settledToo decides whether settled bills are listed.
            BrowserNaleznosci browser = new BrowserNaleznosci();
            Settings.WriteBool(browser.Name, "Rozliczone", settledToo);
            browser = new BrowserNaleznosci();
            browser.Open();
            return browser.DataTable;
        }

        [Fact]
        public void SettlingABillInTheReceivablesClosesIt()
        {
            Open("tests_settlement");
            try
            {
                // The bill was due six days ago and uses a deferred payment form, so it must stay
                // open and overdue. Single throws if the open list holds anything but this one
                // row.
                long id = Bill(DateTime.Today.AddDays(-20), DateTime.Today.AddDays(-6), "kredyt kupiecki", ("Usługa doradcza", 2, 150));
                DataRow open = Receivables(false).Rows.Cast<DataRow>().Single();
                Assert.Equal(id, Utils.ToLong(open["ID_NAGLOWEK"]));
                Assert.True(Utils.ToBool(open["PO_TERMINIE"]));

                EditorNaleznosc settle = new EditorNaleznosc();
                // Loading the bill's settlement starts its payment field at the bill's own payment
                // form, which the next line checks before it is changed.
                settle.Update(id);
                Assert.Equal("kredyt kupiecki", settle["ROZLICZENIE_PLATNOSC_IDENTYFIKATOR"].AsString);
                settle["ROZLICZONY"].Value = true;
                settle["ROZLICZENIE_DATA"].Value = DateTime.Today;
                settle["ROZLICZENIE_PLATNOSC_IDENTYFIKATOR"].Value = "przelew";
                settle["ROZLICZENIE_NUMER"].Value = "WB 12/1";
                settle.Commit();

                DataRow settled = Header(id);
                Assert.True(Utils.ToBool(settled["ROZLICZONY"]));
                Assert.Equal(DateTime.Today, Utils.ToDateTime(settled["ROZLICZENIE_DATA"]).Date);
                Assert.Equal("przelew", settled["ROZLICZENIE_PLATNOSC_IDENTYFIKATOR"]);
                Assert.Equal("WB 12/1", settled["ROZLICZENIE_NUMER"]);
                // Once settled, the open-only list is empty. With settled bills included, the row
                // no longer counts as overdue, even though its due date has passed.
                Assert.Empty(Receivables(false).Rows);
                Assert.False(Utils.ToBool(Receivables(true).Rows[0]["PO_TERMINIE"]));
            }
            finally
            {
                Close();
            }
        }

        /// <summary>
        /// A bill is settled as a whole: its payment form paid at once settles it on its issue
        /// date; a deferred one leaves it open (not settled, counted in days after the due date)
        /// until the settlement is entered. The program records no part payments.
        /// </summary>
        [Fact]
        public void ABillIsSettledWhenPaidAtOnceAndOpenOtherwise()
        {
            Open("tests_settlement_rules");
            try
            {
                long cash = Bill(DateTime.Today.AddDays(-3), DateTime.Today.AddDays(-3), "gotówka", ("Usługa", 1, 100));
                long deferred = Bill(DateTime.Today.AddDays(-10), DateTime.Today.AddDays(-4), "przelew", ("Usługa", 1, 250));

                // The cash bill was saved without any settlement editor, yet it comes back paid
                // and settled, dated on its issue date and carrying its own payment form.
                DataRow paid = Header(cash);
                Assert.True(Utils.ToBool(paid["ZAPLACONO"]));
                Assert.True(Utils.ToBool(paid["ROZLICZONY"]));
                Assert.Equal(Utils.ToDateTime(paid["DATA_WYSTAWIENIA"]), Utils.ToDateTime(paid["ROZLICZENIE_DATA"]));
                Assert.Equal("gotówka", paid["ROZLICZENIE_PLATNOSC_IDENTYFIKATOR"]);

                Assert.False(Utils.ToBool(Header(deferred)["ROZLICZONY"]));
                // The browser built with true lists just the deferred bill here, as Single shows.
                BrowserNaleznosci onlyOpen = new BrowserNaleznosci(true);
                onlyOpen.Open();
                DataRow open = onlyOpen.DataTable.Rows.Cast<DataRow>().Single();
                Assert.Equal(deferred, Utils.ToLong(open["ID_NAGLOWEK"]));
                // The overdue day count is the whole days from the due date to today: a due date
                // of Today minus 4 gives 4.
                Assert.Equal((DateTime.Today - Utils.ToDateTime(open["DATA_TERMIN"]).Date).Days, Utils.ToInt(open["ILOSC_DNI_PO_TERMINIE"]));
                Assert.True(Utils.ToBool(open["PO_TERMINIE"]));
            }
            finally
            {
                Close();
            }
        }

        [Fact]
        public void JpkFaOfChosenBillsIsWrittenWithItsControlSums()
        {
            Open("tests_jpk");
            try
            {
                Settings.WriteString("Wydruk", "TrescStopki", "Zwolnienie podmiotowe, art. 113 ust. 1 ustawy o VAT");
                // A tax office with KOD "0000" is inserted and named as the company's office, so
                // the header's KodUrzedu is expected to be "0000".
                DataBase.Post(DataBase.Insert("URZAD_SKARBOWY", r => { r["KOD"] = "0000"; r["NAZWA"] = "Urząd Skarbowy Testowy"; }));
                Settings.WriteString("DaneFirmy", "UrzadSkarbowy", "Urząd Skarbowy Testowy");
                // Only the first two bills are chosen. Their totals are 2 × 150 + 40.5 = 340.50
                // and 3 × 99.99 = 299.97, which sum to 640.47; the third bill must not appear
                // anywhere in the file.
                long first = Bill(new DateTime(2026, 3, 5), new DateTime(2026, 3, 19), "przelew", ("Usługa doradcza", 2, 150), ("Dojazd", 1, 40.5m));
                long second = Bill(new DateTime(2026, 3, 20), new DateTime(2026, 3, 20), "gotówka", ("Szkolenie", 3, 99.99m));
                Bill(new DateTime(2026, 3, 25), new DateTime(2026, 3, 25), "gotówka", ("Nie wybrany", 1, 10));
                string file = Path.Combine(Path.GetTempPath(), "tests_jpk.xml");

                // The chosen rows are ordered by issue date, which is the order the Faktura
                // elements are expected in.
                new JPKFA4().Create(DataBase.Select("*", "NAGLOWEK", DataFunctions.In("ID_NAGLOWEK", new System.Collections.ObjectModel.Collection<long> { first, second }), "DATA_WYSTAWIENIA", "", 0, 0).Rows.Cast<DataRow>().ToCollection(), file);

                XElement jpk = XDocument.Load(file).Root;
                Assert.Equal(Tns + "JPK", jpk.Name);
                XElement kod = jpk.Element(Tns + "Naglowek").Element(Tns + "KodFormularza");
                Assert.Equal(("JPK_FA", "JPK_FA (4)", "1-0"), (kod.Value, (string)kod.Attribute("kodSystemowy"), (string)kod.Attribute("wersjaSchemy")));
                // The expected root layout is the header, the subject, each invoice, the invoice
                // control, each line, then the line control.
                Assert.Equal(new[] { "Naglowek", "Podmiot1", "Faktura", "Faktura", "FakturaCtrl", "FakturaWiersz", "FakturaWiersz", "FakturaWiersz", "FakturaWierszCtrl" },
                    jpk.Elements().Select(e => e.Name.LocalName));
                Assert.Equal("0000", jpk.Element(Tns + "Naglowek").Element(Tns + "KodUrzedu").Value);
                // DataOd and DataDo are expected to be the first and last issue dates of the
                // chosen bills, so the unchosen bill of the 25th does not widen the period.
                Assert.Equal("2026-03-05", jpk.Element(Tns + "Naglowek").Element(Tns + "DataOd").Value);
                Assert.Equal("2026-03-20", jpk.Element(Tns + "Naglowek").Element(Tns + "DataDo").Value);
                Assert.Equal(new[] { "340.50", "299.97" }, jpk.Elements(Tns + "Faktura").Select(f => f.Element(Tns + "P_15").Value));
                Assert.Equal(new[] { Header(first)["NUMER"], Header(second)["NUMER"] }, jpk.Elements(Tns + "Faktura").Select(f => (object)f.Element(Tns + "P_2A").Value));
                // Two invoices and three lines are counted, and both control sums are 640.47,
                // written with a dot and two decimals.
                Assert.Equal(("2", "640.47"), (jpk.Element(Tns + "FakturaCtrl").Element(Tns + "LiczbaFaktur").Value, jpk.Element(Tns + "FakturaCtrl").Element(Tns + "WartoscFaktur").Value));
                Assert.Equal(("3", "640.47"), (jpk.Element(Tns + "FakturaWierszCtrl").Element(Tns + "LiczbaWierszyFaktur").Value, jpk.Element(Tns + "FakturaWierszCtrl").Element(Tns + "WartoscWierszyFaktur").Value));
            }
            finally
            {
                Close();
            }
        }

        /// <summary>The control sums are the bills' totals and their lines' values, in the bills' currency.</summary>
        [Fact]
        public void JpkFaControlSumsEqualTheBillsTotals()
        {
            Open("tests_jpk_sums");
            try
            {
                long[] ids =
                {
                    Bill(new DateTime(2026, 5, 4), new DateTime(2026, 5, 4), "gotówka", ("A", 1.5m, 33.33m), ("B", 7, 0.99m)),
                    Bill(new DateTime(2026, 5, 6), new DateTime(2026, 5, 6), "gotówka", ("C", 1, 1234.56m)),
                };
                DataRow[] bills = ids.Select(Header).ToArray();
                string file = Path.Combine(Path.GetTempPath(), "tests_jpk_sums.xml");

                new JPKFA4().Create(bills.ToCollection(), file);

                XElement jpk = XDocument.Load(file).Root;
                decimal totals = bills.Sum(b => Utils.ToDecimal(b["WARTOSC_WALUTA"]));
                decimal lines = DataBase.Select("*", "POZYCJA", DataFunctions.In("ID_NAGLOWEK", new System.Collections.ObjectModel.Collection<long>(ids)), "", "", 0, 0).Rows.Cast<DataRow>().Sum(p => Utils.ToDecimal(p["WARTOSC_WALUTA"]));
                // The bills' header totals must equal the sum of their POZYCJA line values before
                // either is compared with the file.
                Assert.Equal(totals, lines);
                // P_15 is written with a dot, so it is parsed with the invariant culture.
                Assert.Equal(totals, jpk.Elements(Tns + "Faktura").Sum(f => decimal.Parse(f.Element(Tns + "P_15").Value, System.Globalization.CultureInfo.InvariantCulture)));
                Assert.Equal(Utils.ToDoubleStringDot(totals, 2), jpk.Element(Tns + "FakturaCtrl").Element(Tns + "WartoscFaktur").Value);
                Assert.Equal(Utils.ToDoubleStringDot(lines, 2), jpk.Element(Tns + "FakturaWierszCtrl").Element(Tns + "WartoscWierszyFaktur").Value);
                Assert.Empty(jpk.Descendants(Tns + "P_106E_3A"));
            }
            finally
            {
                Close();
            }
        }

        /// <summary>
        /// The Ksiegowosc program's database, made before the bills' database is opened; the
        /// posting finds it by the books' folder laid out beside the program (KsiegowoscDb.Posting).
        /// </summary>
        static string MakeAccounting(bool closedMonth = false) =>
            KsiegowoscDb.Make(Ksiega, new[] { ("Integracja.KolumnaPrzychod", "7"), ("Integracja.StawkaRyczaltu", "8,5%") },
                closedMonth ? new[] { (TalroVia.Ksiegowosc.Okresy.PodatekDochodowy, 2026, 4) } : new (int, int, int)[0]);

        [Fact]
        public void PostingABillWritesItIntoTheBookAndUnpostingRemovesIt()
        {
            string accounting = MakeAccounting();
            Open("tests_posting");
            try
            {
                long id = Bill(new DateTime(2026, 4, 10), new DateTime(2026, 4, 24), "przelew", ("Usługa doradcza", 2, 150), ("Dojazd", 1, 40));
                // Points Ksiegowanie at the book kind and the accounting database made above;
                // Zaksieguj and Wyksieguj then work against it.
                KsiegowoscDb.Posting(typeof(Ksiegowanie), ProgramyKsiegowe.Ksiega, accounting);

                Assert.Equal(KsiegowanieStatusOperacji.Zaksiegowano, Ksiegowanie.Zaksieguj(id));

                DataRow entry = Ksiegowanie.ksiegowosc.TopSelect("*", "KSIEGA", "ID_NAGLOWEK = " + id);
                // This is the first entry, so LP is 1. The accounting database is made with
                // Integracja.KolumnaPrzychod set to 7, and the whole 340 (2 × 150 + 40) lands in
                // SPRZEDAZ. ZAPLACONO is false because the transfer bill is still open.
                Assert.Equal(1, Utils.ToInt(entry["LP"]));
                Assert.Equal(Header(id)["NUMER"], entry["NUMER"]);
                Assert.Equal("Jan Kowalski", entry["FIRMA"]);
                Assert.Equal(new DateTime(2026, 4, 10), Utils.ToDateTime(entry["DATA_UJECIA"]).Date);
                Assert.Equal((340m, 0m, 340m), (Utils.ToDecimal(entry["SPRZEDAZ"]), Utils.ToDecimal(entry["SPRZEDAZ_INNE"]), Utils.ToDecimal(entry["RAZEM_PRZYCHOD"])));
                Assert.False(Utils.ToBool(entry["ZAPLACONO"]));
                Assert.Equal(1, Utils.ToInt(Header(id)["ZAKSIEGOWANY"]));

                // Unposting removes the book entry but sets ZAKSIEGOWANY to 2, not back to 0; a
                // bill never posted stays 0, as the other-company test shows.
                Assert.Equal(KsiegowanieStatusOperacji.Wyksiegowano, Ksiegowanie.Wyksieguj(id));
                Assert.Null(Ksiegowanie.ksiegowosc.TopSelect("*", "KSIEGA", "ID_NAGLOWEK = " + id));
                Assert.Equal(2, Utils.ToInt(Header(id)["ZAKSIEGOWANY"]));
            }
            finally
            {
                // Runs even when an assertion fails, so Ksiegowanie is not left pointing at this
                // test's accounting database.
                KsiegowoscDb.NoPosting(typeof(Ksiegowanie));
                Close();
            }
        }

        /// <summary>
        /// The flat-rate register takes each line at its rate (the configured one when the line has
        /// none); a bill of a closed period is not posted.
        /// </summary>
        [Fact]
        public void FlatRatePostingSumsPerRateAndClosedPeriodsRefuse()
        {
            // The accounting database has the income tax period of April 2026 closed, and the
            // April bill falls in it.
            string accounting = MakeAccounting(closedMonth: true);
            Open("tests_posting_rules");
            try
            {
                long april = Bill(new DateTime(2026, 4, 10), new DateTime(2026, 4, 10), "gotówka", ("Usługa", 1, 100));
                long may = Bill(new DateTime(2026, 5, 10), new DateTime(2026, 5, 10), "gotówka", ("Usługa", 2, 100), ("Najem", 1, 50));
                // The rate column is set with SQL after the bills are saved, and only on the Najem
                // line. The other lines keep no rate and take the configured "8,5%".
                DataBase.Command("UPDATE POZYCJA SET RYCZALT_KOLUMNA = " + TalroVia.Ksiegowosc.StawkaRyczaltu.Stawka30 + " WHERE NAZWA = 'Najem'");
                KsiegowoscDb.Posting(typeof(Ksiegowanie), ProgramyKsiegowe.Ryczalt, accounting);

                // A bill in a closed period is refused with OkresZamkniety, and nothing is written
                // to RYCZALT.
                Assert.Equal(KsiegowanieStatusOperacji.OkresZamkniety, Ksiegowanie.Zaksieguj(april));
                Assert.Null(Ksiegowanie.ksiegowosc.TopSelect("*", "RYCZALT", "ID_NAGLOWEK = " + april));

                Assert.Equal(KsiegowanieStatusOperacji.Zaksiegowano, Ksiegowanie.Zaksieguj(may));
                DataRow entry = Ksiegowanie.ksiegowosc.TopSelect("*", "RYCZALT", "ID_NAGLOWEK = " + may);
                // The May bill gives 2 × 100 = 200 at 8.5%, 50 at 3%, and 250 in all. It is a cash
                // bill and was settled at once, so ZAPLACONO is true.
                Assert.Equal((200m, 50m, 250m), (Utils.ToDecimal(entry["STAWKA85"]), Utils.ToDecimal(entry["STAWKA30"]), Utils.ToDecimal(entry["RAZEM"])));
                Assert.True(Utils.ToBool(entry["ZAPLACONO"]));
            }
            finally
            {
                KsiegowoscDb.NoPosting(typeof(Ksiegowanie));
                Close();
            }
        }

        /// <summary>Books of another company (NIP) are not taken: "Zaksięguj" says so and posts nothing.</summary>
        [Fact]
        public void BooksOfAnotherCompanyAreNotFoundAndNothingIsPosted()
        {
            // The accounting database is made with a DaneFirmy.NIP setting of its own, and Posting
            // returns null for it.
            string accounting = KsiegowoscDb.Make("tests_posting_other", new[] { ("DaneFirmy.NIP", "7740001454") });
            Open("tests_posting_other_bills");
            try
            {
                long id = Bill(new DateTime(2026, 4, 10), new DateTime(2026, 4, 24), "przelew", ("Usługa doradcza", 1, 100));
                Assert.Null(KsiegowoscDb.Posting(typeof(Ksiegowanie), ProgramyKsiegowe.Ksiega, accounting));
                // The documents list is opened on the bill, and its "Zaksięguj" option is run.
                // Dialogs.Answer answers each message with OK and returns their texts.
                var form = Forms.Lista(typeof(BrowserDokumenty));
                form.Browser.Id = id;

                Assert.Equal(new[] { "Brak połączenia z programem księgowym. Sprawdź ustawienia Konfiguracji." },
                    Dialogs.Answer(System.Windows.Forms.DialogResult.OK, () => Forms.Opcja(form, "Zaksięguj")));
                Assert.Equal(0, Utils.ToInt(Header(id)["ZAKSIEGOWANY"]));
                // The count is read straight from the accounting database to show that nothing
                // reached KSIEGA.
                Assert.Equal(0L, MariaDb.Scalar(accounting, accounting, accounting, "SELECT COUNT(*) FROM KSIEGA"));
                form.Close();
            }
            finally
            {
                KsiegowoscDb.NoPosting(typeof(Ksiegowanie));
                Close();
            }
        }
    }

    static class CollectionExtensions
    {
        public static System.Collections.ObjectModel.Collection<DataRow> ToCollection(this System.Collections.Generic.IEnumerable<DataRow> rows)
        {
            // The rows are copied into a list, so the sequence is enumerated once, when the
            // Collection is built.
            return new System.Collections.ObjectModel.Collection<DataRow>(rows.ToList());
        }
    }
}
