/*
 * Covers the VAT sales and purchase registers, plus the entry of documents from the invoicing
 * programs into them. The Entry helper saves one register entry through its window and returns the
 * messages shown; VatPayableTests uses it too. Rows and Pdf read a list back as numbered rows and
 * as the text of its printed view. Lines fills and saves an invoicing document, first its item
 * lines, then its buyer and dates. The last test runs three programs in order: it makes the books,
 * posts a bill from Rachunek and an invoice from Faktura into them, then repoints connection.xml
 * to open the books and checks the lists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Galnevex.Library;
using Galnevex.WinForms;
using TalroVia.Ksiegowosc;
using Xunit;
using static Tests.Forms;

namespace Tests
{
    /// <summary>
    /// The Ksiegowosc program: the VAT sales and purchase registers, their sums and
    /// prints; a bill posted from Rachunek and an invoice posted from Faktura in its lists.
    /// </summary>
    public class VatRegistersTests
    {
        /// <summary>
        /// The database shared by the first two tests.
        /// </summary>
        const string Db = "ks3_vat";

        /// <summary>
        /// An entry of the register's editor saved in its window: dates, number and party set, then
        /// each amount typed (the editor works out the others); the messages shown.
        /// </summary>
        internal static List<string> Entry(EdytorKsiegowy editor, DateTime date, string number, params (string Column, object Value)[] amounts) =>
            Formularz(() => Controller.Insert(editor), () =>
            {
                // Sales take DATA_SPRZEDAZY and purchases DATA_OTRZYMANIA, so one helper serves
                // both editors.
                Wpisz(editor, ("DATA_UJECIA", date), ("DATA_WYSTAWIENIA", date), (editor is EditorVATSprzedaz ? "DATA_SPRZEDAZY" : "DATA_OTRZYMANIA", date),
                    ("NUMER", number), ("FIRMA", "Anna Nowak"), ("ADRES", "Radom"));
                // Amounts are set after the fixed fields, one by one in the order given, so the
                // editor recalculates from each value as it comes.
                foreach (var amount in amounts)
                    editor[amount.Column].Value = amount.Value;
            });

        /// <summary>The list opened; its rows as "LP NUMER amount" of the column.</summary>
        static string[] Rows(Browser list, string column)
        {
            // Opens the list, so the rows reflect the database at this moment.
            list.Open();
            // Rows are ordered by LP as a number, so 10 would follow 9 rather than 1.
            return list.DataTable.Rows.Cast<DataRow>().OrderBy(r => Utils.ToInt(r["LP"])).Select(r => r["LP"] + " " + r["NUMER"] + " " + Utils.ToCurrencyString(r[column], 2)).ToArray();
        }

        /// <summary>The list's print "Aktualny widok tabeli" saved as PDF (FormController.SaveToPDF); its text.</summary>
        internal static string Pdf(Browser list)
        {
            // First throws if the list has no print with this title.
            PrintItem item = list.PrintItems.Cast<PrintItem>().First(i => i.Title == "Aktualny widok tabeli");
            // A fresh GUID name keeps prints from different calls apart in the temp folder.
            string file = Path.Combine(Path.GetTempPath(), "ks3-" + Guid.NewGuid().ToString("N") + ".pdf");
            // SaveAs supplies the file path in place of the save dialog; FormController is put
            // back after the save.
            Controller.IController = new SaveAs { Path = file };
            var messages = Dialogs.Answer(DialogResult.OK, () => FormController.SaveToPDF(item, null));
            Controller.IController = new FormController();
            Assert.Empty(messages);
            // Runs of spaces from the layout collapse to one, so the Contains checks below match
            // single-spaced text.
            return System.Text.RegularExpressions.Regex.Replace(PdfFile.Text(file, true), " +", " ");
        }

        [Fact]
        public void SalesAndPurchasesAreEnteredNumberedSummedAndPrintedForTheMonth()
        {
            KsiegowoscDb.Open(Db);
            try
            {
                KsiegowoscDb.Month(2025, 3);
                var sale = new EditorVATSprzedaz();
                // Saved first without the invoice's number, which the program asks for.
                Assert.Equal(new[] { "Pole \"Numer faktury\" jest wymagane." }, Formularz(() => Controller.Insert(sale),
                    () => { Wpisz(sale, ("DATA_UJECIA", new DateTime(2025, 3, 10)), ("DATA_SPRZEDAZY", new DateTime(2025, 3, 10)), ("FIRMA", "Anna Nowak"), ("ADRES", "Radom")); sale["NETTO23"].Value = 1000m; sale["NETTO8"].Value = 100m; },
                    () => sale["NUMER"].Value = "FV 1/03/2025"));
                // The gross 105 at 5% gives net 100 and VAT 5.
                Assert.Empty(Entry(new EditorVATSprzedaz(), new DateTime(2025, 3, 4), "FV 2/03/2025", ("BRUTTO5", 105m)));
                // A net of 400 at 23% gives VAT 92.
                Assert.Empty(Entry(new EditorVATZakupy(), new DateTime(2025, 3, 12), "FZ 5/03/2025", ("NETTO23_WPISANE", 400m)));
                // A net of 200 at 8% gives VAT 16.
                Assert.Empty(Entry(new EditorVATZakupy(), new DateTime(2025, 3, 2), "FZ 6/03/2025", ("NETTO8_WPISANE", 200m)));

                // Numbered by the date of the tax point, each with its tax and the month's sums.
                var sales = new BrowserVATSprzedaz();
                // The March 4 sale is numbered 1, ahead of the March 10 one. The latter's 238 is
                // 230 on 1000 at 23% plus 8 on 100 at 8%.
                Assert.Equal(new[] { "1 FV 2/03/2025 5,00", "2 FV 1/03/2025 238,00" }, Rows(sales, "PODATEK_NALEZNY"));
                // Gross is 1100 + 238 + 105 = 1443 and VAT is 238 + 5 = 243.
                Assert.Equal(("1 443,00 zł", "243,00 zł"), (BookTests.Informacja(sales, "Sprzedaż brutto"), BookTests.Informacja(sales, "VAT należny")));
                var purchases = new BrowserVATZakupy();
                // The purchase of March 2 comes first with 16, then the one of March 12 with 92.
                Assert.Equal(new[] { "1 FZ 6/03/2025 16,00", "2 FZ 5/03/2025 92,00" }, Rows(purchases, "ODLICZENIE"));
                // Gross is 400 + 92 + 200 + 16 = 708 and VAT is 92 + 16 = 108.
                Assert.Equal(("708,00 zł", "108,00 zł"), (BookTests.Informacja(purchases, "Zakupy brutto"), BookTests.Informacja(purchases, "VAT naliczony")));

                string print = Pdf(sales);
                Assert.Contains("VAT sprzedaż", print);
                // The sale of March 10 prints with gross 1 338,00 and VAT 238,00.
                Assert.Contains("2 FV 1/03/2025 2025-03-10 Anna Nowak 1 338,00 238,00", print);
                Assert.Contains("Podatek należny [zł] 243,00 zł", print);
                // The purchase print shows the March 2 row with gross 216 = 200 + 16 and VAT 16.
                Assert.Contains("1 FZ 2025-03-02 Anna Nowak 216,00 16,00", Pdf(purchases));
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }

        /// <summary>
        /// A month closed for VAT takes no new entry, with the program's message; an entry
        /// deleted from the list leaves the others numbered without a gap.
        /// </summary>
        [Fact]
        public void AClosedVatMonthTakesNoEntryAndADeletedOneLeavesNoGapInTheNumbers()
        {
            KsiegowoscDb.Open(Db);
            try
            {
                KsiegowoscDb.Month(2025, 3);
                // Closes April for VAT; only April entries are refused, March stays open.
                new Okresy().ZmienStanMiesiaca(Okresy.PodatekVat, 2025, 4, true);
                Assert.Equal(new[] { "Miesiąc VAT, do którego chcesz dodać wpis, został zamknięty." }, Entry(new EditorVATZakupy(), new DateTime(2025, 4, 2), "FZ 1/04/2025", ("NETTO23_WPISANE", 100m)));

                // Three sales of net 100 each give VAT 23 each, numbered 1 to 3 by day.
                foreach (int day in new[] { 3, 5, 7 })
                    Assert.Empty(Entry(new EditorVATSprzedaz(), new DateTime(2025, 3, day), "FV " + day + "/03/2025", ("NETTO23", 100m)));
                var sales = new BrowserVATSprzedaz();
                sales.Open();
                // Row LP 1 is the sale of March 3.
                DataRow first = sales.DataTable.Rows.Cast<DataRow>().Single(r => Utils.ToInt(r["LP"]) == 1);
                // Both the selection and Id are set before Delete.
                sales.SelectedRows.Add(first);
                sales.Id = Utils.ToLong(first["ID_VATSPRZEDAZ"]);
                Assert.Empty(Dialogs.Answer(DialogResult.OK, () => sales.Delete()));
                // The remaining sales of March 5 and 7 are renumbered 1 and 2.
                Assert.Equal(new[] { "1 FV 5/03/2025 23,00", "2 FV 7/03/2025 23,00" }, Rows(sales, "PODATEK_NALEZNY"));
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }

        /// <summary>The posting program's own database, with the lines (name, price, VAT rate or null) of its document.</summary>
        static void Lines(Editor document, Func<Editor> line, params (string Name, decimal Price, string Vat)[] lines)
        {
            // The item grid is the first section whose grid type is named "BrowserPozycje".
            Grid items = document.Sections.Cast<EditorSection>().First(s => s.Grid?.GetType().Name == "BrowserPozycje").Grid;
            foreach (var l in lines)
            {
                Editor item = line();
                // Linking the item editor to the grid makes it save a line of this document.
                item.OwnerView = items;
                item.Insert();
                Wpisz(item, ("NAZWA", l.Name), ("KOD", "USL"), ("JM_IDENTYFIKATOR", "szt."), ("ILOSC", 1m));
                // Without a VAT rate the line keeps the rate the item editor gives it.
                if (l.Vat != null)
                    item["VAT_IDENTYFIKATOR"].Value = l.Vat;
                item["CENA"].Value = l.Price;
                // The validation message becomes the assertion's message, so a rejected line shows
                // why.
                Assert.True(item.Validate(out string message, out _), message);
                item.Commit();
                // The grid is reopened after each line so it shows the lines saved so far.
                items.Open();
            }
            Wpisz(document, ("DATA_WYSTAWIENIA", new DateTime(2025, 3, 10)), ("DATA_SPRZEDAZY", new DateTime(2025, 3, 10)), ("PLATNIK_NAZWA", "Jan Kowalski"), ("PLATNIK_NIP", "5260250274"),
                ("PLATNIK_ADRES", "Długa 5"), ("PLATNIK_KOD", "00-002"), ("PLATNIK_MIEJSCOWOSC", "Kraków"), ("MIEJSCE_WYSTAWIENIA", "Warszawa"));
            // Both the field validation and the absolute validation must pass before Commit.
            Assert.True(document.Validate(out string error, out _), error);
            Assert.True(document.AbsoluteValidation(out error), error);
            document.Commit();
        }

        [Fact]
        public void ABillPostedFromRachunekAndAnInvoicePostedFromFakturaAreInTheBookAndTheRegisters()
        {
            // Makes the books database with income posted to column 7 and costs to column 10; the
            // returned string is passed to Posting.
            string books = KsiegowoscDb.Make("ks3_posted", new[] { ("Integracja.KolumnaPrzychod", "7"), ("Integracja.KolumnaRozchod", "10") });
            RachunekDb.Open("ks3_bill");
            try
            {
                var numbering = new TalroVia.Rachunek.EditorWyborNumeracji();
                numbering.Update(0);
                // Numbering mode 2 for the bill's documents.
                numbering["Dokumenty.Numeracja"].Value = 2;
                numbering.Commit();
                var bill = new TalroVia.Rachunek.EditorDokument();
                bill.CreateChoice();
                bill.Choice.Id = TalroVia.Rachunek.Dokument.Rachunek;
                bill.Insert();
                bill["PLATNOSC_IDENTYFIKATOR"].Value = "gotówka";
                // One line of 300 without a VAT rate.
                Lines(bill, () => new TalroVia.Rachunek.EditorPozycja(), ("Usługa doradcza", 300m, null));
                // Posting points Rachunek's posting at the Ksiega program and the books; NoPosting
                // undoes it after the bill is posted.
                KsiegowoscDb.Posting(typeof(TalroVia.Rachunek.Ksiegowanie), TalroVia.Rachunek.ProgramyKsiegowe.Ksiega, books);
                Assert.Equal(TalroVia.Rachunek.KsiegowanieStatusOperacji.Zaksiegowano, TalroVia.Rachunek.Ksiegowanie.Zaksieguj(bill.Id));
                KsiegowoscDb.NoPosting(typeof(TalroVia.Rachunek.Ksiegowanie));
            }
            finally { MariaDb.CloseProgramDataBase(); }

            FakturaDb.Open("ks3_invoice", TalroVia.Faktura.Aplikacja.SprzedazMagazyn);
            try
            {
                // Marks the company as a VAT payer before the invoice is made.
                Settings.WriteBool("DaneFirmy", "VAT", true);
                var numbering = new TalroVia.Faktura.EditorWyborNumeracji();
                numbering.Update(TalroVia.Faktura.Dokument.DokumentSprzedazFaktura);
                numbering["NUMERACJA"].Value = 3;
                numbering.Commit();
                var invoice = new TalroVia.Faktura.EditorDokument();
                invoice.CreateChoice();
                invoice.Choice.Id = TalroVia.Faktura.Dokument.DokumentSprzedazFaktura;
                invoice.Insert();
                invoice["PLATNOSC_IDENTYFIKATOR"].Value = "Gotówka";
                // Two lines, 1000 at 23% and 100 at 8%, so net 1100 and VAT 238.
                Lines(invoice, () => new TalroVia.Faktura.EditorPozycja(), ("Usługa", 1000m, "23%"), ("Książka", 100m, "8%"));
                KsiegowoscDb.Posting(typeof(TalroVia.Faktura.Ksiegowanie), TalroVia.Faktura.ProgramyKsiegowe.Ksiega, books);
                Assert.Equal(TalroVia.Faktura.KsiegowanieStatusOperacji.Zaksiegowano, TalroVia.Faktura.Ksiegowanie.Zaksieguj(invoice.Id));
                KsiegowoscDb.NoPosting(typeof(TalroVia.Faktura.Ksiegowanie));
            }
            finally { MariaDb.CloseProgramDataBase(); }

            // The books opened by the program (its next start), the lists showing March 2025.
            File.WriteAllText(Path.Combine(Utils.CurrentPath, "connection.xml"), File.ReadAllText(Path.Combine(Utils.CurrentPath, "connection.xml")).Replace("ks3_invoice", "ks3_posted"));
            // Connect now opens ks3_posted, the database named in the rewritten connection.xml.
            KsiegowoscDb.Connect();
            try
            {
                KsiegowoscDb.Month(2025, 3);
                var book = new BrowserKsiega();
                book.Open();
                // The bill is book row 1 with 300 and the invoice row 2 with its net 1100.
                Assert.Equal(new[] { "1 Jan Kowalski 300,00", "2 Jan Kowalski 1 100,00" }, book.DataTable.Rows.Cast<DataRow>().OrderBy(r => Utils.ToInt(r["LP"]))
                    .Select(r => r["LP"] + " " + r["FIRMA"] + " " + Utils.ToCurrencyString(r["RAZEM_PRZYCHOD"], 2)));
                var sales = new BrowserVATSprzedaz();
                // Only the invoice appears in the sales register, with VAT 238; its number is read
                // from the book row because Faktura's numbering assigned it.
                Assert.Equal(new[] { "1 " + book.DataTable.Rows.Cast<DataRow>().Single(r => Utils.ToInt(r["LP"]) == 2)["NUMER"] + " 238,00" }, Rows(sales, "PODATEK_NALEZNY"));
                // 1000 + 100 + 238 = 1338.
                Assert.Equal("1 338,00 zł", BookTests.Informacja(sales, "Sprzedaż brutto"));
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }
    }
}
