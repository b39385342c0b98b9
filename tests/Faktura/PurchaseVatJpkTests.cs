/*
 * Drives the Faktura program's editors, lists and posting code against a fresh MariaDB database in
 * each test, then checks what they store: purchase documents and their VAT summaries, the monthly
 * and quarterly VAT registers, the JPK files and the entries posted into an accounting program's
 * database. Every test goes through Run, which opens the database through Open and closes Settings
 * and DataBase afterwards. Documents are built through EditorDokument and EditorPozycja and saved
 * with Save, which runs the same three checks a window runs. Register writes its period settings
 * before opening a register, Jpk picks the form before Insert, and the saved files are read back
 * from the XML column of _JPK_REGISTER with Stored, All and One. Posting tests make the accounting
 * database before Run, connect Ksiegowanie to it through the static Accounting field once the
 * documents exist, and undo that connection in a finally inside the steps.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Galnevex.Library;
using TalroVia;
using TalroVia.Faktura;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Purchase documents, VAT registers, JPK files and posting to the accounting program's database
    /// of the Faktura program.
    /// </summary>
    public class PurchaseVatJpkTests
    {
        /// <summary>
        /// Name of the accounting program's database; every posting test passes it to
        /// KsiegowoscDb.Make through MakeAccounting before Run.
        /// </summary>
        const string Ksiega = "tests_fposting_ksiega";
        /// <summary>
        /// The only message the menu test accepts while each JPK file is saved; it compares each
        /// file's messages with exactly this one, so any other dialog text fails it.
        /// </summary>
        const string Unchecked = "Dokument został utworzony, ale nie udało się sprawdzić zgodności pliku ze schematem.";

        /// <summary>
        /// A fresh database of the edition for a VAT payer; kinds the user numbers are given a
        /// yearly numbering, as asked before their first document.
        /// </summary>
        static void Open(string db, Aplikacja edition, params long[] numbered)
        {
            // Loads the schema into an empty database named db and logs in as the main window
            // does, so each test starts without documents of its own.
            FakturaDb.Open(db, edition);
            // The company is made a VAT payer for every test;
            // PurchaseCostsAreNetForAVatPayerAndClosedVatPeriodsRefuse writes false here later to
            // see a purchase booked gross.
            Settings.WriteBool("DaneFirmy", "VAT", true);
            foreach (long kind in numbered)
            {
                // For each kind given, the numbering editor is opened on that kind, its NUMERACJA
                // set and committed, so the kind's first document in Document is saved without the
                // question about numbering; kinds not listed, such as the purchase invoice in most
                // tests, get their numbers by hand.
                EditorWyborNumeracji numeracja = new EditorWyborNumeracji();
                numeracja.Update(kind);
                numeracja["NUMERACJA"].Value = 3;
                numeracja.Commit();
            }
        }

        /// <summary>
        /// Runs a test's steps on a fresh database (<see cref="Open"/>) and closes it; when a step
        /// fails, its error is the one reported, not what closing a half-done database throws.
        /// </summary>
        static void Run(string db, Aplikacja edition, long[] numbered, Action steps)
        {
            // The database is opened outside the try: if opening fails there is nothing to close,
            // and that error surfaces directly.
            Open(db, edition, numbered);
            // Holds the steps' exception so the close below always runs and the first failure is
            // the one reported.
            Exception failure = null;
            try
            {
                steps();
            }
            catch (Exception e)
            {
                failure = e;
            }
            // Closing runs whether or not the steps failed; because of the filter, an error from
            // closing is swallowed only when a step already failed, and otherwise fails the test
            // by itself.
            try
            {
                Settings.Close();
                DataBase.Close();
            }
            catch (Exception) when (failure != null)
            {
            }
            // ExceptionDispatchInfo rethrows the step's exception with its original stack trace,
            // so the report points at the failing assertion and not at this line.
            if (failure != null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(failure).Throw();
        }

        /// <summary>A document of the kind saved through the program's document and line editors.</summary>
        static long Document(long kind, DateTime issued, string number, string party, string nip, params (string name, decimal quantity, decimal price, string vat)[] lines)
        {
            // The choice's Id is set to the kind before Insert, so the new header is of that kind.
            EditorDokument document = new EditorDokument();
            document.CreateChoice();
            document.Choice.Id = kind;
            document.Insert();
            document["DATA_WYSTAWIENIA"].Value = issued;
            // With null, NUMER keeps what Insert gave it, which is the program's own numbering for
            // a kind numbered in Open; sales here pass null, and purchases pass the supplier's
            // number such as "FZ/1/03".
            if (number != null)
                document["NUMER"].Value = number;
            document["PLATNIK_NAZWA"].Value = party;
            // The NIP look-up (the register of companies, an outside party, then the contractors
            // and earlier documents) runs on a thread of its own; the party is typed in full here.
            document.LockNotify();
            document["PLATNIK_NIP"].Value = nip;
            document.UnlockNotify();
            document["PLATNIK_ADRES"].Value = "Polna 2";
            document["PLATNIK_KOD"].Value = "05-100";
            document["PLATNIK_MIEJSCOWOSC"].Value = "Wieś";
            document["PLATNOSC_IDENTYFIKATOR"].Value = "Gotówka";
            // The lines' grid is the first section whose grid is a BrowserPozycje; First throws if
            // the kind's editor has none, which fails the test at once.
            Grid items = document.Sections.Cast<EditorSection>().First(s => s.Grid is BrowserPozycje).Grid;
            foreach (var line in lines)
            {
                // OwnerView ties each line's editor to the document's grid, as opening it from
                // that grid would.
                EditorPozycja item = new EditorPozycja { OwnerView = items };
                item.Insert();
                item["NAZWA"].Value = line.name;
                // The code is the name's first three letters in capitals, e.g. "Pszenica" gives
                // "PSZ"; a name shorter than three characters would make Substring throw.
                item["KOD"].Value = line.name.Substring(0, 3).ToUpper();
                item["JM_IDENTYFIKATOR"].Value = "szt.";
                item["ILOSC"].Value = line.quantity;
                // Rates are passed by identifier, such as "23%", "8%" or "5%", the same texts that
                // the VAT summary rows and the register's sum captions carry.
                item["VAT_IDENTYFIKATOR"].Value = line.vat;
                item["CENA"].Value = line.price;
                Save(item);
                // The grid is reopened after each saved line, so it holds the rows committed so
                // far before the next line or the document's save.
                items.Open();
            }
            // The place of issue is set only when the program left it empty, so a value it filled
            // in itself is kept.
            if (document["MIEJSCE_WYSTAWIENIA"].IsNull)
                document["MIEJSCE_WYSTAWIENIA"].Value = "Warszawa";
            // The document is saved after all its lines, with the same three checks; its Id is the
            // ID_NAGLOWEK that Header, the registers and the JPK grids use.
            Save(document);
            return document.Id;
        }

        /// <summary>Saves an editor as its window's "Zapisz" does: the field checks, the business rules, then the commit.</summary>
        static void Save(Editor editor)
        {
            // The three checks run in this order and each must pass before Commit; the program's
            // message becomes the assertion's message, so a refused save reports the program's own
            // reason.
            Assert.True(editor.Validate(out string message, out _), message);
            Assert.True(editor.AbsoluteValidation(out message), message);
            Assert.True(editor.ConditionalValidation(out message), message);
            editor.Commit();
        }

        static DataRow Header(long id)
        {
            // TopSelect gives the first NAGLOWEK row with the id, with all its columns.
            return DataBase.TopSelect("*", "NAGLOWEK", "ID_NAGLOWEK = " + id);
        }

        static decimal Amount(XElement element)
        {
            // JPK amounts use a point as decimal separator; parsing with the invariant culture
            // reads "18.40" as 18.4 whatever the machine's culture is.
            return decimal.Parse(element.Value, CultureInfo.InvariantCulture);
        }

        [Theory]
        [InlineData(Aplikacja.FakturaVAT, Dokument.DokumentZakupFakturaRR)]
        [InlineData(Aplikacja.SprzedazMagazyn, Dokument.DokumentZakupFaktura)]
        public void APurchaseDocumentIsRecordedWithItsVatSummaryInTheEditionsList(Aplikacja edition, long kind)
        {
            // The kind passed is numbered in Open even though Document below gives the document
            // its own number, "FZ 7/2026".
            Run("tests_purchase", edition, new[] { kind }, () =>
            {
                // Worked: 100 × 2 = 200 and 10 × 3 = 30 give 230 net; 8% of it is 18.4, so 248.4
                // gross, the sums checked on the header and on the 8% summary row. An empty NIP
                // passes the save checks for this party.
                long id = Document(kind, new DateTime(2026, 3, 10), "FZ 7/2026", "Jan Rolnik", "", ("Pszenica", 100, 2, "8%"), ("Żyto", 10, 3, "8%"));

                DataRow header = Header(id);
                Assert.Equal(kind, Utils.ToLong(header["ID_DOKUMENT"]));
                Assert.Equal((230m, 18.4m, 248.4m), (Utils.ToDecimal(header["SUMA_NETTO_PLN"]), Utils.ToDecimal(header["SUMA_VAT_PLN"]), Utils.ToDecimal(header["SUMA_BRUTTO_PLN"])));
                // The register date is checked to equal the issue date when it is left unset; the
                // registers place documents in periods by it.
                Assert.Equal(new DateTime(2026, 3, 10), Utils.ToDateTime(header["DATA_REJESTR"]).Date);
                // Only a summary row with RODZAJ = 1 is read, and TopSelect returns the first one
                // for the document.
                DataRow vat = DataBase.TopSelect("*", "ZESTAWIENIE_VAT", "RODZAJ = 1 AND ID_NAGLOWEK = " + id);
                Assert.Equal(("8%", 230m, 18.4m), (vat["VAT_IDENTYFIKATOR"].ToString(), Utils.ToDecimal(vat["WARTOSC_NETTO_PLN"]), Utils.ToDecimal(vat["WARTOSC_VAT_PLN"])));

                // Faktura VAT lists every document in its register of invoices; Sprzedaż i magazyn
                // has its list of purchase documents.
                BrowserDokumenty list = edition == Aplikacja.FakturaVAT ? new BrowserDokumenty() : new BrowserDokumentyZakupu();
                // Single fails if the list shows any other document, so this checks both that the
                // purchase is listed and that nothing else is.
                list.Open();
                Assert.Equal(id, Utils.ToLong(list.DataTable.Rows.Cast<DataRow>().Single()["ID_NAGLOWEK"]));
            });
        }

        /// <summary>The register of the kind opened on a period (a month, or the quarter of the month).</summary>
        static BrowserRejestrVAT Register(bool sales, int year, int month, bool quarterly)
        {
            // Each register keeps its period in its own settings section; Rok, Miesiac, Rodzaj and
            // Dokument are written before Open so that the list opened below shows that period,
            // overwriting the previous call's values.
            string section = sales ? "RejestrVATSprzedaz" : "RejestrVATZakupy";
            Settings.WriteInt(section, "Rok", year);
            Settings.WriteInt(section, "Miesiac", month);
            // A quarterly register takes the quarter of the month given: the sums test passes
            // month 2 to get January to March.
            Settings.WriteInt(section, "Rodzaj", quarterly ? RejestrVATOkres.Kwartalny : RejestrVATOkres.Miesieczny);
            Settings.WriteLong(section, "Dokument", 0);
            // The cast to the base type lets the conditional choose between the two register
            // classes.
            BrowserRejestrVAT register = sales ? new BrowserRejestrVATSprzedaz() : (BrowserRejestrVAT)new BrowserRejestrVATZakupy();
            register.Open();
            return register;
        }

        static decimal Sum(BrowserRejestrVAT register, string caption)
        {
            // Sums are found by caption; a caption the register does not show throws
            // KeyNotFoundException naming it, so a missing sum fails with its name and not with a
            // zero.
            foreach (GridSum sum in register.GridSums)
                if (sum.Caption == caption)
                    return sum.Value;
            throw new KeyNotFoundException(caption);
        }

        /// <summary>
        /// A sale in January, sales (23% and 8%) and a purchase in March, a sale at 5% in April:
        /// the documents of each register and period, with their sums.
        /// </summary>
        static (long march1, long march2, long purchase, long april) Period()
        {
            // Worked numbers for the registers: the January sale is 10 net at 23% (2.3 VAT);
            // march1 is 100 at 23% (23) and 2 × 25 = 50 at 8% (4); march2 is 2 × 100 = 200 at 23%
            // (46). Only the quarterly sums count the January sale, so its id is not returned.
            Document(Dokument.DokumentSprzedazFaktura, new DateTime(2026, 1, 15), null, "Odbiorca Zero", "", ("Usługa", 1, 10, "23%"));
            long march1 = Document(Dokument.DokumentSprzedazFaktura, new DateTime(2026, 3, 5), null, "Odbiorca Jeden", "5260250274", ("Usługa", 1, 100, "23%"), ("Książka", 2, 25, "8%"));
            long march2 = Document(Dokument.DokumentSprzedazFaktura, new DateTime(2026, 3, 20), null, "Odbiorca Dwa", "", ("Usługa", 2, 100, "23%"));
            // The purchase is 4 × 20 = 80 net at 23% (18.4 VAT) and carries its own number, since
            // no test calling Period numbers the purchase kind; the April sale is 4 × 10 = 40 at
            // 5% (2 VAT).
            long purchase = Document(Dokument.DokumentZakupFaktura, new DateTime(2026, 3, 12), "FZ/1/03", "Dostawca", "5260250274", ("Papier", 4, 20, "23%"));
            long april = Document(Dokument.DokumentSprzedazFaktura, new DateTime(2026, 4, 2), null, "Odbiorca Trzy", "", ("Chleb", 4, 10, "5%"));
            return (march1, march2, purchase, april);
        }

        [Fact]
        public void TheVatRegistersListThePeriodsDocumentsOfTheirKind()
        {
            // Only the sales invoice is numbered; Period's purchase brings its own number.
            Run("tests_registers", Aplikacja.SprzedazMagazyn, new long[] { Dokument.DokumentSprzedazFaktura }, () =>
            {
                var d = Period();

                BrowserRejestrVAT sales = Register(true, 2026, 3, false);
                // The March sales register holds march1 and march2 in LP order; the January and
                // April sales and the purchase are left out.
                Assert.Equal(new[] { d.march1, d.march2 }, sales.DataTable.Rows.Cast<DataRow>().OrderBy(r => Utils.ToInt(r["LP"])).Select(r => Utils.ToLong(r["ID_NAGLOWEK"])));
                // The register's LP is also written back to the document headers, 1 and 2 in the
                // order of issue.
                Assert.Equal(new[] { 1, 2 }, new[] { d.march1, d.march2 }.Select(id => Utils.ToInt(DataBase.SimpleSelect("LP", "NAGLOWEK", "ID_NAGLOWEK = " + id))));
                // For March's two sales the register shows columns N1 and N2 and hides N3.
                Assert.True(sales["N1"].Visible && sales["N2"].Visible && !sales["N3"].Visible);

                BrowserRejestrVAT purchases = Register(false, 2026, 3, false);
                DataRow purchase = purchases.DataTable.Rows.Cast<DataRow>().Single();
                Assert.Equal(d.purchase, Utils.ToLong(purchase["ID_NAGLOWEK"]));
                // The purchase's 80 net and 18.4 VAT are in N1 and V1, and being the only row, the
                // register's sums are the same amounts.
                Assert.Equal((80m, 18.4m), (Utils.ToDecimal(purchase["N1"]), Utils.ToDecimal(purchase["V1"])));
                Assert.Equal((80m, 18.4m), (Sum(purchases, "Suma netto"), Sum(purchases, "Podatek naliczony")));

                // The register date of a document, set in its own editor, moves it to another period.
                EditorRejestrVAT date = new EditorRejestrVAT();
                // The register's own editor changes only the register date and is committed
                // without Save's checks; moved to 1 April, march2 comes before the April sale of 2
                // April in the April register's LP order.
                date.Update(d.march2);
                date["DATA_REJESTR"].Value = new DateTime(2026, 4, 1);
                date.Commit();
                Assert.Equal(new[] { d.march2, d.april }, Register(true, 2026, 4, false).DataTable.Rows.Cast<DataRow>().OrderBy(r => Utils.ToInt(r["LP"])).Select(r => Utils.ToLong(r["ID_NAGLOWEK"])));
            });
        }

        /// <summary>
        /// A register's sums by rate for a period are the VAT summaries of its documents whose
        /// register date falls in the month, or in the month's quarter.
        /// </summary>
        [Fact]
        public void ARegistersSumsByRateAreThoseOfItsPeriodsDocuments()
        {
            // Fresh database: the date moved in the registers test does not carry over, so march2
            // is still in March here.
            Run("tests_register_sums", Aplikacja.SprzedazMagazyn, new long[] { Dokument.DokumentSprzedazFaktura }, () =>
            {
                Period();

                BrowserRejestrVAT march = Register(true, 2026, 3, false);
                // Worked: 23% sums March's 100 + 200 = 300 net and 23 + 46 = 69 VAT; 8% is
                // march1's 50 and 4; 5% shows 0, since the April sale is outside the month, yet
                // its caption exists.
                Assert.Equal((300m, 69m), (Sum(march, "Suma netto wg stawki 23%"), Sum(march, "Suma VAT wg stawki 23%")));
                Assert.Equal((50m, 4m), (Sum(march, "Suma netto wg stawki 8%"), Sum(march, "Suma VAT wg stawki 8%")));
                Assert.Equal((0m, 0m), (Sum(march, "Suma netto wg stawki 5%"), Sum(march, "Suma VAT wg stawki 5%")));
                // Net 300 + 50 = 350; output tax 69 + 4 = 73; gross 350 + 73 = 423.
                Assert.Equal((350m, 423m, 73m), (Sum(march, "Suma netto"), Sum(march, "Suma brutto"), Sum(march, "Podatek należny")));
                // The rows' N1 and N2 add up to the same 350, so the per-row columns and the
                // register sums agree.
                Assert.Equal(350m, march.DataTable.Rows.Cast<DataRow>().Sum(r => Utils.ToDecimal(r["N1"]) + Utils.ToDecimal(r["N2"])));

                // Month 2, quarterly, covers January to March: the January sale, march1 and
                // march2, three rows; 23% becomes 10 + 300 = 310 net and 2.3 + 69 = 71.3 VAT, and
                // the totals 310 + 50 = 360 net and 71.3 + 4 = 75.3 tax.
                BrowserRejestrVAT quarter = Register(true, 2026, 2, true);
                Assert.Equal(3, quarter.DataTable.Rows.Count);
                Assert.Equal((310m, 71.3m), (Sum(quarter, "Suma netto wg stawki 23%"), Sum(quarter, "Suma VAT wg stawki 23%")));
                Assert.Equal((360m, 75.3m), (Sum(quarter, "Suma netto"), Sum(quarter, "Podatek należny")));

                // April holds only the April sale: 40 net at 5% and 2 VAT.
                BrowserRejestrVAT april = Register(true, 2026, 4, false);
                Assert.Equal((40m, 2m), (Sum(april, "Suma netto wg stawki 5%"), Sum(april, "Suma VAT wg stawki 5%")));
            });
        }

        /// <summary>A JPK file made in the program's JPK editor (the choice of BrowserJPK), and saved in its register.</summary>
        static EditorJPK Jpk(int form, Action<EditorJPK> fill, out List<string> messages)
        {
            EditorJPK jpk = new EditorJPK();
            // The form code goes on the editor's choice before Insert, so the new file is of that
            // form.
            jpk.Choice.Id = form;
            // Dialogs.Answer answers OK to any dialog shown while inserting and saving and returns
            // their texts, which the caller receives as messages.
            messages = Dialogs.Answer(DialogResult.OK, () =>
            {
                jpk.Insert();
                // The caller's fill sets the office code and the period, or adds documents,
                // between Insert and Save.
                fill(jpk);
                Save(jpk);
            });
            return jpk;
        }

        /// <summary>The tax office and the company data that the JPK files carry.</summary>
        static void JpkCompany()
        {
            // The office with code 1471 is posted so that each file's #KodUrzedu of "1471" names
            // an existing office.
            DataBase.Post(DataBase.Insert("URZAD_SKARBOWY", r => { r["KOD"] = "1471"; r["NAZWA"] = "Urząd Skarbowy Warszawa-Śródmieście"; }));
            // The company settings are written once per test, before any file is made.
            Settings.WriteBool("DaneFirmy", "OsobowoscPrawna", true);
            Settings.WriteString("DaneFirmy", "Email", "biuro@example.com");
            Settings.WriteString("DaneFirmy", "Wojewodztwo", "mazowieckie");
            Settings.WriteString("DaneFirmy", "Powiat", "Warszawa");
            Settings.WriteString("DaneFirmy", "Gmina", "Warszawa");
        }

        static T Grid<T>(EditorJPK jpk) where T : Grid
        {
            // The first section whose grid is a T, cast back to T so the caller can call that
            // grid's DodajDokument.
            return (T)jpk.Sections.Cast<EditorSection>().First(s => s.Grid is T).Grid;
        }

        static XElement Stored(long id)
        {
            // Parses the XML column of the file's register row and returns the root for the
            // element helpers below to search.
            return XDocument.Parse(DataBase.SimpleSelect("XML", "_JPK_REGISTER", "ID__JPK_REGISTER = " + id, "", "").ToString()).Root;
        }

        static IEnumerable<XElement> All(XElement root, string name)
        {
            // Matching by local name ignores the XML namespaces the files use, so callers pass
            // plain names such as "P_19".
            return root.Descendants().Where(e => e.Name.LocalName == name);
        }

        static XElement One(XElement root, string name)
        {
            // Single throws when the element is missing or repeated, so One also checks that the
            // file has exactly one such element.
            return All(root, name).Single();
        }

        [Fact]
        public void EachJpkOfTheMenuIsMadeFromTheDocumentsAndKeptInTheJpkList()
        {
            // Every document kind read by the files here is numbered except the purchase invoice,
            // which brings its own number.
            Run("tests_jpk_files", Aplikacja.SprzedazMagazyn, new long[] { Dokument.DokumentSprzedazFaktura, Dokument.DokumentZakupFakturaRR, Dokument.DokumentMagazynPZ, Dokument.DokumentMagazynWZ }, () =>
            {
                JpkCompany();
                var d = Period();
                // One RR purchase for JPK_FA_RR and a PZ and a WZ for JPK_MAG, all dated in March
                // like Period's documents.
                long rr = Document(Dokument.DokumentZakupFakturaRR, new DateTime(2026, 3, 14), null, "Jan Rolnik", "", ("Pszenica", 100, 2, "8%"));
                long pz = Document(Dokument.DokumentMagazynPZ, new DateTime(2026, 3, 2), null, "Dostawca", "5260250274", ("Towar", 10, 5, "23%"));
                long wz = Document(Dokument.DokumentMagazynWZ, new DateTime(2026, 3, 6), null, "Odbiorca Jeden", "5260250274", ("Towar", 4, 8, "23%"));
                // KodFormularza(false) must list exactly these five form codes in this order; four
                // of them are then made.
                Assert.Equal(new[] { KodFormularza.JPK_FA_4, KodFormularza.JPK_FA_RR_1, KodFormularza.JPK_MAG_1, KodFormularza.JPK_V7M_3, KodFormularza.JPK_V7K_3 },
                    new KodFormularza(false).Select(k => (int)k.Id));

                EditorJPK fa = Jpk(KodFormularza.JPK_FA_4, j =>
                {
                    j["#KodUrzedu"].Value = "1471";
                    // DodajDokument takes the documents' ids joined with commas, here march1 and
                    // march2 in that order, the order their numbers take in P_2A below.
                    Grid<BrowserJPKFA4Faktury>(j).DodajDokument(d.march1 + "," + d.march2);
                }, out var faMessages);
                EditorJPK farr = Jpk(KodFormularza.JPK_FA_RR_1, j =>
                {
                    j["#KodUrzedu"].Value = "1471";
                    Grid<BrowserJPKFARR1Faktury>(j).DodajDokument(rr.ToString());
                }, out var farrMessages);
                EditorJPK mag = Jpk(KodFormularza.JPK_MAG_1, j =>
                {
                    j["#KodUrzedu"].Value = "1471";
                    Grid<BrowserJPKFAMAG1PZZestawienie>(j).DodajDokument(pz.ToString());
                    Grid<BrowserJPKFAMAG1WZZestawienie>(j).DodajDokument(wz.ToString());
                }, out var magMessages);
                // JPK_V7M is given only the office and the period; no documents are added to it by
                // hand.
                EditorJPK v7 = Jpk(KodFormularza.JPK_V7M_3, j =>
                {
                    j["#KodUrzedu"].Value = "1471";
                    j["#Rok"].Value = 2026;
                    j["#Miesiac"].Value = 3;
                }, out var v7Messages);

                // The official schemas are not reachable here: each file is kept with the
                // program's warning that it was not checked against its schema.
                foreach (var messages in new[] { faMessages, farrMessages, magMessages, v7Messages })
                    Assert.Equal(new[] { Unchecked }, messages);
                // The list shows the four saved files; sorting by FORM_CODE lines them up with the
                // expected tuples, which relies on the form constants rising in the order FA,
                // FA_RR, MAG, V7M.
                BrowserJPK list = new BrowserJPK();
                list.Open();
                Assert.Equal(new[] { (fa.Id, KodFormularza.JPK_FA_4), (farr.Id, KodFormularza.JPK_FA_RR_1), (mag.Id, KodFormularza.JPK_MAG_1), (v7.Id, KodFormularza.JPK_V7M_3) },
                    list.DataTable.Rows.Cast<DataRow>().Select(r => (Utils.ToLong(r["ID__JPK_REGISTER"]), Utils.ToInt(r["FORM_CODE"]))).OrderBy(r => r.Item2));
                // The monthly file's period is stored as the year and the zero-padded month.
                Assert.Equal("2026 / 03", DataBase.SimpleSelect("PERIOD", "_JPK_REGISTER", "ID__JPK_REGISTER = " + v7.Id, "", "").ToString());

                // Each file names its form and version in kodSystemowy and carries the documents'
                // numbers: P_2A for each invoice, P_4C1 for the RR document, NumerPZ and NumerWZ
                // for the warehouse documents, and Rok and Miesiac for JPK_V7M.
                Assert.Equal(("JPK_FA (4)", Header(d.march1)["NUMER"] + "|" + Header(d.march2)["NUMER"]),
                    ((string)One(Stored(fa.Id), "KodFormularza").Attribute("kodSystemowy"), string.Join("|", All(Stored(fa.Id), "P_2A").Select(e => e.Value))));
                Assert.Equal(("JPK_FA_RR (1)", Header(rr)["NUMER"].ToString()), ((string)One(Stored(farr.Id), "KodFormularza").Attribute("kodSystemowy"), One(Stored(farr.Id), "P_4C1").Value));
                Assert.Equal(("JPK_MAG (1)", Header(pz)["NUMER"].ToString(), Header(wz)["NUMER"].ToString()),
                    ((string)One(Stored(mag.Id), "KodFormularza").Attribute("kodSystemowy"), One(Stored(mag.Id), "NumerPZ").Value, One(Stored(mag.Id), "NumerWZ").Value));
                Assert.Equal(("JPK_V7M (3)", "2026", "3"), ((string)One(Stored(v7.Id), "KodFormularza").Attribute("kodSystemowy"), One(Stored(v7.Id), "Rok").Value, One(Stored(v7.Id), "Miesiac").Value));
            });
        }
        /// <summary>
        /// The control sums of JPK_FA, JPK_FA_RR and JPK_MAG are those of the documents read in:
        /// their count, their totals (to pay, gross, net) and their lines' values; an invoice's
        /// amounts by rate are its VAT summary's.
        /// </summary>
        [Fact]
        public void JpkControlSumsEqualTheDocuments()
        {
            Run("tests_jpk_sums_f", Aplikacja.SprzedazMagazyn, new long[] { Dokument.DokumentSprzedazFaktura, Dokument.DokumentZakupFakturaRR, Dokument.DokumentMagazynPZ }, () =>
            {
                JpkCompany();
                // Line values have three decimals before rounding, e.g. 1.5 × 33.33 = 49.995 and
                // 120.5 × 1.37 = 165.085; the expected sums are read back from the saved headers
                // and lines, not worked out here.
                long[] invoices =
                {
                    Document(Dokument.DokumentSprzedazFaktura, new DateTime(2026, 5, 4), null, "Odbiorca", "5260250274", ("Usługa", 1.5m, 33.33m, "23%"), ("Książka", 7, 0.99m, "5%")),
                    Document(Dokument.DokumentSprzedazFaktura, new DateTime(2026, 5, 6), null, "Odbiorca", "5260250274", ("Usługa", 3, 1234.56m, "23%"), ("Chleb", 2, 4.15m, "8%")),
                };
                long[] farmer =
                {
                    Document(Dokument.DokumentZakupFakturaRR, new DateTime(2026, 5, 7), null, "Jan Rolnik", "", ("Pszenica", 120.5m, 1.37m, "8%")),
                    Document(Dokument.DokumentZakupFakturaRR, new DateTime(2026, 5, 8), null, "Anna Rolnik", "", ("Jabłka", 300, 0.85m, "8%"), ("Gruszki", 40, 1.1m, "8%")),
                };
                long receipt = Document(Dokument.DokumentMagazynPZ, new DateTime(2026, 5, 9), null, "Dostawca", "5260250274", ("Towar", 10, 5.55m, "23%"), ("Drugi", 3, 7.01m, "8%"));

                // Each file is made from all its documents at once; its save messages are ignored
                // and only its stored XML is kept.
                XElement fa = Stored(Jpk(KodFormularza.JPK_FA_4, j => { j["#KodUrzedu"].Value = "1471"; Grid<BrowserJPKFA4Faktury>(j).DodajDokument(string.Join(",", invoices)); }, out _).Id);
                XElement farr = Stored(Jpk(KodFormularza.JPK_FA_RR_1, j => { j["#KodUrzedu"].Value = "1471"; Grid<BrowserJPKFARR1Faktury>(j).DodajDokument(string.Join(",", farmer)); }, out _).Id);
                XElement mag = Stored(Jpk(KodFormularza.JPK_MAG_1, j => { j["#KodUrzedu"].Value = "1471"; Grid<BrowserJPKFAMAG1PZZestawienie>(j).DodajDokument(receipt.ToString()); }, out _).Id);

                DataRow[] headers = invoices.Select(Header).ToArray();
                DataRow[] lines = DataBase.Select("*", "POZYCJA", "ID_NAGLOWEK IN (" + string.Join(",", invoices) + ")", "", "").Rows.Cast<DataRow>().ToArray();
                // JPK_FA: LiczbaFaktur is 2, WartoscFaktur is the sum of both invoices'
                // DO_ZAPLATY, and the P_15 elements together equal the sum of their gross totals.
                Assert.Equal((2, headers.Sum(h => Utils.ToDecimal(h["DO_ZAPLATY"]))), (int.Parse(One(fa, "LiczbaFaktur").Value), Amount(One(fa, "WartoscFaktur"))));
                Assert.Equal(headers.Sum(h => Utils.ToDecimal(h["SUMA_BRUTTO_PLN"])), All(fa, "P_15").Sum(Amount));
                // Each invoice has two lines, so LiczbaWierszyFaktur is 4; WartoscWierszyFaktur is
                // the sum of the lines' WARTOSC_NETTO in POZYCJA.
                Assert.Equal((4, lines.Sum(l => Utils.ToDecimal(l["WARTOSC_NETTO"]))), (int.Parse(One(fa, "LiczbaWierszyFaktur").Value), Amount(One(fa, "WartoscWierszyFaktur"))));
                // Zip pairs the ids with the Faktura elements by position, so this assumes the
                // file keeps the order in which the ids were added; Zip stops at the shorter
                // sequence.
                foreach (var (invoice, element) in invoices.Zip(All(fa, "Faktura"), (i, e) => (i, e)))
                {
                    // Each invoice's 23% summary row, with WARTOSC_NETTO and WARTOSC_VAT rounded
                    // by Utils.Round2, must match that invoice's P_13_1 and P_14_1.
                    DataRow rate23 = DataBase.TopSelect("*", "ZESTAWIENIE_VAT", "RODZAJ = 1 AND VAT_IDENTYFIKATOR = '23%' AND ID_NAGLOWEK = " + invoice);
                    Assert.Equal((Utils.Round2(Utils.ToDecimal(rate23["WARTOSC_NETTO"])), Utils.Round2(Utils.ToDecimal(rate23["WARTOSC_VAT"]))), (Amount(One(element, "P_13_1")), Amount(One(element, "P_14_1"))));
                }

                // JPK_FA_RR: two documents counted against their gross sum, then three lines (one
                // plus two) counted against the headers' net sum.
                DataRow[] rr = farmer.Select(Header).ToArray();
                Assert.Equal((2, rr.Sum(h => Utils.ToDecimal(h["SUMA_BRUTTO_PLN"]))), (int.Parse(One(farr, "LiczbaFakturRR").Value), Amount(One(farr, "WartoscFakturRR"))));
                Assert.Equal((3, rr.Sum(h => Utils.ToDecimal(h["SUMA_NETTO_PLN"]))), (int.Parse(One(farr, "LiczbaWierszyFakturRR").Value), Amount(One(farr, "WartoscWierszyFakturRR"))));

                // JPK_MAG: a single PZ; SumaPZ and the sum of all its WartoscPozycjiPZ both equal
                // its header's net total.
                Assert.Equal((1, Utils.ToDecimal(Header(receipt)["SUMA_NETTO_PLN"])), (int.Parse(One(mag, "LiczbaPZ").Value), Amount(One(mag, "SumaPZ"))));
                Assert.Equal(Utils.ToDecimal(Header(receipt)["SUMA_NETTO_PLN"]), All(mag, "WartoscPozycjiPZ").Sum(Amount));
            });
        }

        /// <summary>
        /// JPK_V7M's records and declaration come from the month's VAT registers: its rows are the
        /// registers' documents, its output and input tax the registers' sums, and the
        /// declaration's bases and taxes by rate the sales register's sums rounded to whole złoty.
        /// </summary>
        [Fact]
        public void JpkV7FieldsComeFromTheVatRegisters()
        {
            // Period's documents plus a March RR purchase of 100 × 2.05 = 205 net at 8%.
            Run("tests_jpk_v7", Aplikacja.SprzedazMagazyn, new long[] { Dokument.DokumentSprzedazFaktura, Dokument.DokumentZakupFakturaRR }, () =>
            {
                JpkCompany();
                Period();
                Document(Dokument.DokumentZakupFakturaRR, new DateTime(2026, 3, 14), null, "Jan Rolnik", "", ("Pszenica", 100, 2.05m, "8%"));

                XElement v7 = Stored(Jpk(KodFormularza.JPK_V7M_3, j =>
                {
                    j["#KodUrzedu"].Value = "1471";
                    j["#Rok"].Value = 2026;
                    j["#Miesiac"].Value = 3;
                }, out _).Id);
                // The registers are opened after the file is saved, on the same month the file was
                // made for.
                BrowserRejestrVAT sales = Register(true, 2026, 3, false);
                BrowserRejestrVAT purchases = Register(false, 2026, 3, false);

                // The record counts and the output and input tax totals must equal the registers'
                // row counts and tax sums.
                Assert.Equal((sales.DataTable.Rows.Count, Sum(sales, "Podatek należny")), (int.Parse(One(v7, "LiczbaWierszySprzedazy").Value), Amount(One(v7, "PodatekNalezny"))));
                Assert.Equal((purchases.DataTable.Rows.Count, Sum(purchases, "Podatek naliczony")), (int.Parse(One(v7, "LiczbaWierszyZakupow").Value), Amount(One(v7, "PodatekNaliczony"))));
                // DowodSprzedazy follow the sales register's LP order of document numbers.
                Assert.Equal(sales.DataTable.Rows.Cast<DataRow>().OrderBy(r => Utils.ToInt(r["LP"])).Select(r => r["NUMER"].ToString()), All(v7, "DowodSprzedazy").Select(e => e.Value));
                // Rounds to whole złoty with halves away from zero: March's 23% sums of 300 and 69
                // and 8% sums of 50 and 4 stay as they are, while 72.5 would become 73.
                Func<decimal, decimal> whole = x => Math.Round(x, MidpointRounding.AwayFromZero);
                Assert.Equal((whole(Sum(sales, "Suma netto wg stawki 23%")), whole(Sum(sales, "Suma VAT wg stawki 23%"))), (Amount(One(v7, "P_19")), Amount(One(v7, "P_20"))));
                Assert.Equal((whole(Sum(sales, "Suma netto wg stawki 8%")), whole(Sum(sales, "Suma VAT wg stawki 8%"))), (Amount(One(v7, "P_17")), Amount(One(v7, "P_18"))));
                // The purchases register's net and input tax, rounded whole, are P_42 and P_43.
                Assert.Equal((whole(Sum(purchases, "Suma netto")), whole(Sum(purchases, "Podatek naliczony"))), (Amount(One(v7, "P_42")), Amount(One(v7, "P_43"))));
                // P_51 must equal P_38 minus P_48, both taken from the file itself.
                Assert.Equal(Amount(One(v7, "P_38")) - Amount(One(v7, "P_48")), Amount(One(v7, "P_51")));
            });
        }

        /// <summary>
        /// With more input tax than output tax, the cash-register amount typed into P_52 adds to the
        /// excess (P_53) and to what is carried forward (P_62).
        /// </summary>
        [Fact]
        public void JpkV7CashRegisterAmountAddsToTheExcess()
        {
            // Only an RR purchase is made, so the month has input tax and no output tax.
            Run("tests_jpk_v7_p52", Aplikacja.SprzedazMagazyn, new long[] { Dokument.DokumentZakupFakturaRR }, () =>
            {
                JpkCompany();
                Document(Dokument.DokumentZakupFakturaRR, new DateTime(2026, 3, 14), null, "Jan Rolnik", "", ("Pszenica", 100, 2.05m, "8%"));

                XElement v7 = Stored(Jpk(KodFormularza.JPK_V7M_3, j =>
                {
                    j["#KodUrzedu"].Value = "1471";
                    j["#Rok"].Value = 2026;
                    j["#Miesiac"].Value = 3;
                    // P_52 is typed in the editor before the save, as a user fills it in.
                    j["#P_52"].Value = 100;
                }, out _).Id);

                // Expected: P_48 minus P_38 plus the 100 typed, the same in both P_53 and P_62.
                decimal excess = Amount(One(v7, "P_48")) - Amount(One(v7, "P_38")) + 100;
                Assert.Equal((excess, excess), (Amount(One(v7, "P_53")), Amount(One(v7, "P_62"))));
            });
        }

        /// <summary>
        /// The Ksiegowosc program's database (made before the documents' database is opened) with
        /// the periods given (year, month, kind) closed.
        /// </summary>
        static string MakeAccounting(params (int year, int month, int kind)[] closed) =>
            KsiegowoscDb.Make(Ksiega, new[] { ("Integracja.KolumnaPrzychod", "7"), ("Integracja.KolumnaRozchod", "10"), ("Integracja.StawkaRyczaltu", "8,5%") },
                closed.Select(c => (c.kind, c.year, c.month)).ToArray());

        /// <summary>The posting's connection to the accounting database (KsiegowoscDb.Posting).</summary>
        static DataBaseDriver Accounting;

        static Option Find(Options options, string caption)
        {
            // Searches depth first: an option with the caption is returned at once, otherwise its
            // sub-options are searched; null when nothing matches.
            foreach (Option option in options)
                if (option.Caption == caption)
                    return option;
                else if (option.IsOptions && Find(option.Options, caption) is Option inner)
                    return inner;
            return null;
        }

        /// <summary>"Zaksięguj" (or "Wyksięguj") of the list of documents on the document; returns the program's messages.</summary>
        static List<string> Post(long id)
        {
            // A new list is opened for each call, so it reads the current ZAKSIEGOWANY flag and
            // rows.
            BrowserDokumenty list = new BrowserDokumenty();
            list.Open();
            // The grid selects the document's row, as a click on it does.
            list.SelectedRows.Add(list.DataTable.Rows.Cast<DataRow>().Single(r => Utils.ToLong(r["ID_NAGLOWEK"]) == id));
            // The list's Id is set to the document as well; Single above fails if the list does
            // not show the document.
            list.Id = id;
            // The caption follows the header's ZAKSIEGOWANY: 1 picks "Wyksięguj", any other value
            // "Zaksięguj", so calling Post twice posts and then unposts.
            Option option = Find(list.Options, Utils.ToInt(Header(id)["ZAKSIEGOWANY"]) == 1 ? "Wyksięguj" : "Zaksięguj");
            // The option's click runs with OK answered to its dialogs; the texts shown, such as
            // "Dokument został zaksięgowany.", are returned.
            return Dialogs.Answer(DialogResult.OK, () => option.OnClick(option, EventArgs.Empty));
        }

        [Fact]
        public void PostingADocumentWritesItsVatRegisterAndBookEntriesAndUnpostingRemovesThem()
        {
            // The accounting database is made before Run opens the documents' database, here with
            // no period closed.
            string accounting = MakeAccounting();
            Run("tests_fposting", Aplikacja.SprzedazMagazyn, new long[] { Dokument.DokumentSprzedazFaktura }, () =>
            {
                try
                {
                    long sale = Document(Dokument.DokumentSprzedazFaktura, new DateTime(2026, 4, 10), null, "Odbiorca", "5260250274", ("Usługa", 1, 100, "23%"), ("Książka", 2, 25, "8%"));
                    long purchase = Document(Dokument.DokumentZakupFaktura, new DateTime(2026, 4, 12), "FZ/9/04", "Dostawca", "5260250274", ("Papier", 4, 20, "23%"));
                    // Ksiegowanie is pointed at the accounting database only once both documents
                    // are saved; Accounting keeps that connection for the queries below.
                    Accounting = KsiegowoscDb.Posting(typeof(Ksiegowanie), ProgramyKsiegowe.Ksiega, accounting);

                    Assert.Equal(new[] { "Dokument został zaksięgowany." }, Post(sale));
                    Assert.Equal(new[] { "Dokument został zaksięgowany." }, Post(purchase));

                    DataRow vat = Accounting.TopSelect("*", "VATSPRZEDAZ", "ID_NAGLOWEK = " + sale);
                    Assert.Equal((Header(sale)["NUMER"], "Odbiorca", new DateTime(2026, 4, 10)), (vat["NUMER"], vat["FIRMA"], Utils.ToDateTime(vat["DATA_UJECIA"]).Date));
                    // Worked: 100 at 23% gives 23 VAT and 2 × 25 = 50 at 8% gives 4; tax 23 + 4 =
                    // 27, gross 150 + 27 = 177.
                    Assert.Equal((100m, 23m, 50m, 4m, 27m, 177m), (Utils.ToDecimal(vat["NETTO23"]), Utils.ToDecimal(vat["VAT23"]), Utils.ToDecimal(vat["NETTO8"]), Utils.ToDecimal(vat["VAT8"]), Utils.ToDecimal(vat["PODATEK_NALEZNY"]), Utils.ToDecimal(vat["SPRZEDAZ_BRUTTO"])));
                    DataRow input = Accounting.TopSelect("*", "VATZAKUPY", "ID_NAGLOWEK = " + purchase);
                    // The purchase keeps its own number: 4 × 20 = 80 net, 18.4 VAT, all 18.4
                    // deducted.
                    Assert.Equal(("FZ/9/04", 80m, 18.4m, 18.4m), (input["NUMER"].ToString(), Utils.ToDecimal(input["NETTO23"]), Utils.ToDecimal(input["VAT23"]), Utils.ToDecimal(input["ODLICZENIE"])));

                    DataRow income = Accounting.TopSelect("*", "KSIEGA", "ID_NAGLOWEK = " + sale);
                    // The sale's book row holds its net 150 as both sales and total income, has
                    // RODZAJ 1 and points at its VAT row; the purchase's row holds 80 as a
                    // purchase, has RODZAJ 2 and points at its input VAT row.
                    Assert.Equal((150m, 150m, 1, Utils.ToLong(vat["ID_VATSPRZEDAZ"])), (Utils.ToDecimal(income["SPRZEDAZ"]), Utils.ToDecimal(income["RAZEM_PRZYCHOD"]), Utils.ToInt(income["RODZAJ"]), Utils.ToLong(income["ID_REJESTRVAT"])));
                    DataRow cost = Accounting.TopSelect("*", "KSIEGA", "ID_NAGLOWEK = " + purchase);
                    Assert.Equal((80m, 2, Utils.ToLong(input["ID_VATZAKUPY"])), (Utils.ToDecimal(cost["ZAKUP"]), Utils.ToInt(cost["RODZAJ"]), Utils.ToLong(cost["ID_REJESTRVAT"])));
                    // LP in the book follows the order of posting: the sale first, the purchase
                    // second.
                    Assert.Equal((1, 2), (Utils.ToInt(income["LP"]), Utils.ToInt(cost["LP"])));
                    Assert.Equal(1, Utils.ToInt(Header(sale)["ZAKSIEGOWANY"]));

                    // The second Post on the sale unposts it: the sale's VAT and book rows are
                    // removed, the purchase's stay, and the flag becomes 2, not 0, so a further
                    // Post would pick "Zaksięguj" again.
                    Assert.Equal(new[] { "Dokument został wyksięgowany." }, Post(sale));
                    Assert.Null(Accounting.TopSelect("*", "VATSPRZEDAZ", "ID_NAGLOWEK = " + sale));
                    Assert.Null(Accounting.TopSelect("*", "KSIEGA", "ID_NAGLOWEK = " + sale));
                    Assert.NotNull(Accounting.TopSelect("*", "KSIEGA", "ID_NAGLOWEK = " + purchase));
                    Assert.Equal(2, Utils.ToInt(Header(sale)["ZAKSIEGOWANY"]));
                }
                finally
                {
                    // The posting connection is undone inside the steps, so this runs even when an
                    // assertion fails and before Run closes the database.
                    KsiegowoscDb.NoPosting(typeof(Ksiegowanie));
                }
            });
        }

        /// <summary>
        /// A purchase is booked as a cost net of VAT for a VAT payer and gross for a company that
        /// is not one; a document whose VAT period is closed is not posted.
        /// </summary>
        [Fact]
        public void PurchaseCostsAreNetForAVatPayerAndClosedVatPeriodsRefuse()
        {
            // Only March 2026 is closed, with kind 2; April stays open.
            string accounting = MakeAccounting((2026, 3, 2));
            // No kind is numbered: both purchases bring their own numbers.
            Run("tests_fposting_rules", Aplikacja.SprzedazMagazyn, new long[0], () =>
            {
                try
                {
                    long march = Document(Dokument.DokumentZakupFaktura, new DateTime(2026, 3, 12), "FZ/1/03", "Dostawca", "5260250274", ("Papier", 4, 20, "23%"));
                    long april = Document(Dokument.DokumentZakupFaktura, new DateTime(2026, 4, 12), "FZ/2/04", "Dostawca", "5260250274", ("Papier", 4, 20, "23%"));
                    Accounting = KsiegowoscDb.Posting(typeof(Ksiegowanie), ProgramyKsiegowe.Ksiega, accounting);

                    // Zaksieguj is called directly, without the list, and returns a status in
                    // place of a message; the closed March leaves no VAT entry.
                    Assert.Equal(KsiegowanieStatusOperacji.OkresZamkniety, Ksiegowanie.Zaksieguj(march));
                    Assert.Null(Accounting.TopSelect("*", "VATZAKUPY", "ID_NAGLOWEK = " + march));

                    Assert.Equal(KsiegowanieStatusOperacji.Zaksiegowano, Ksiegowanie.Zaksieguj(april));
                    // As a VAT payer, the April purchase is booked at its net 80.
                    Assert.Equal(80m, Utils.ToDecimal(Accounting.TopSelect("ZAKUP", "KSIEGA", "ID_NAGLOWEK = " + april)["ZAKUP"]));
                    // With the company no longer a VAT payer, posting April again books it gross:
                    // 80 + 18.4 = 98.4.
                    Settings.WriteBool("DaneFirmy", "VAT", false);
                    Assert.Equal(KsiegowanieStatusOperacji.Zaksiegowano, Ksiegowanie.Zaksieguj(april));
                    Assert.Equal(98.4m, Utils.ToDecimal(Accounting.TopSelect("ZAKUP", "KSIEGA", "ID_NAGLOWEK = " + april)["ZAKUP"]));
                    // The book holds a single row: the second posting of April left one entry, and
                    // March has none.
                    Assert.Equal(1, Accounting.Select("*", "KSIEGA", "", "", "").Rows.Count);
                }
                finally
                {
                    KsiegowoscDb.NoPosting(typeof(Ksiegowanie));
                }
            });
        }

        /// <summary>A document whose book period is closed is not posted, not even to the open VAT register.</summary>
        [Fact]
        public void ClosedBookPeriodPostsNoVatEntry()
        {
            // Here March is closed with kind 1; the purchase is refused with the same status, and
            // no VAT entry is written either.
            string accounting = MakeAccounting((2026, 3, 1));
            Run("tests_fposting_closed_book", Aplikacja.SprzedazMagazyn, new long[0], () =>
            {
                try
                {
                    long march = Document(Dokument.DokumentZakupFaktura, new DateTime(2026, 3, 12), "FZ/1/03", "Dostawca", "5260250274", ("Papier", 4, 20, "23%"));
                    Accounting = KsiegowoscDb.Posting(typeof(Ksiegowanie), ProgramyKsiegowe.Ksiega, accounting);

                    Assert.Equal(KsiegowanieStatusOperacji.OkresZamkniety, Ksiegowanie.Zaksieguj(march));
                    Assert.Null(Accounting.TopSelect("*", "VATZAKUPY", "ID_NAGLOWEK = " + march));
                }
                finally
                {
                    KsiegowoscDb.NoPosting(typeof(Ksiegowanie));
                }
            });
        }
    }
}
