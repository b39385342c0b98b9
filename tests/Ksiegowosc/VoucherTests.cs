/*
 * Covers internal vouchers, accounting notes and correction notes on one database showing March
 * 2025. Open sets the document numbering kind in the settings before each test. Entry saves one
 * document through its editor, setting the issue date first and then the other fields. Pdf saves
 * the print of a single list row and returns its text. The tests check the number each document
 * gets under monthly, yearly or no numbering, the value worked out from quantity and price, the
 * list's sums by kind, and the printed words.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Galnevex.Library;
using Galnevex.WinForms;
using TalroVia.Ksiegowosc;
using Xunit;
using static Tests.Forms;

namespace Tests
{
    /// <summary>
    /// The Ksiegowosc program: internal vouchers, accounting notes and correction notes
    /// with their prints.
    /// </summary>
    public class VoucherTests
    {
        const string Db = "ks5_voucher";

        /// <summary>The company's database with the books showing March 2025 and the numbering chosen in Konfiguracja.</summary>
        static void Open(int numeracja)
        {
            KsiegowoscDb.Open(Db);
            KsiegowoscDb.Month(2025, 3);
            // The numbering kind is read from this setting, so it must be written before any
            // document is inserted.
            Settings.WriteInt("Preferencje", "RodzajNumeracjiDokumentow", numeracja);
        }

        /// <summary>An entry of the kind saved through the editor, the date set as typed (which numbers it), then the fields.</summary>
        static Editor Entry(Editor editor, int kind, DateTime date, params (string Column, object Value)[] values)
        {
            // Kind 0 skips the choice, as the correction notes do, which are saved without one.
            if (kind > 0)
            {
                editor.CreateChoice();
                editor.Choice.Id = kind;
            }
            editor.Insert();
            // The issue date is set on its own before the other values, because the date
            // determines the number.
            editor["DATA_WYSTAWIENIA"].Value = date;
            Wpisz(editor, values);
            // Validation failures stop the test with the editor's own message.
            Assert.True(editor.Validate(out string message, out _), message);
            editor.Commit();
            return editor;
        }

        /// <summary>
        /// The print of the list with the given title, for its row of the id, saved as "Zapisz do
        /// PDF" saves it; its text with the spaces of the layout made single.
        /// </summary>
        internal static string Pdf(Browser browser, string title, long id)
        {
            browser.Open();
            PrintItem item = browser.PrintItems.Cast<PrintItem>().First(i => i.Title == title);
            // The print is limited to the rows whose first column equals the id, so it shows only
            // that document.
            item.Rows = new System.Collections.ObjectModel.Collection<DataRow>(browser.DataTable.Rows.Cast<DataRow>().Where(r => Convert.ToInt64(r[0]) == id).ToList());
            string file = Path.Combine(Path.GetTempPath(), "ks5-" + Guid.NewGuid().ToString("N") + ".pdf");
            // SaveAs provides the file path in place of the save dialog.
            Controller.IController = new SaveAs { Path = file };
            FormController.SaveToPDF(item, null);
            Assert.True(File.Exists(file), "no PDF written");
            // Words returns the text with the layout's spaces made single, so phrases can be
            // matched.
            return PdfFile.Words(file, true);
        }

        [Fact]
        public void InternalVouchersNumberedMonthlyAreSummedByKindAndPrinted()
        {
            Open(RodzajNumeracjiDokumentow.Miesieczna);
            try
            {
                // 120 kg at 0,85 gives 102,00 of income.
                var income = Entry(new EditorDowodWewnetrzny(), RodzajDowoduWewnetrznego.Przychodowy, new DateTime(2025, 3, 10),
                    ("POZYCJA", "Sprzedaż złomu"), ("ILOSC", 120m), ("JM", "kg"), ("CENA", 0.85m), ("PODPIS", "Jan Kowalski"));
                // 4 pieces at 4,40 give 17,60 of cost.
                var cost = Entry(new EditorDowodWewnetrzny(), RodzajDowoduWewnetrznego.Kosztowy, new DateTime(2025, 3, 12),
                    ("POZYCJA", "Bilety komunikacji miejskiej"), ("ILOSC", 4m), ("JM", "szt."), ("CENA", 4.40m), ("PODPIS", "Jan Kowalski"));
                // Monthly numbering gives DW / number / month / year. Income and cost vouchers
                // share one sequence, so the cost voucher saved second gets 2.
                Assert.Equal("DW / 1 / 3 / 2025", income["NUMER"].AsString);
                Assert.Equal("DW / 2 / 3 / 2025", cost["NUMER"].AsString);

                var browser = new BrowserDowodyWewnetrzne();
                browser.Open();
                // Sums are calculated before they are read.
                browser.GridSums.Calculate();
                // The list gives exactly two sums, expenses 17,60 first and income 102,00 second.
                Assert.Equal(new[] { "Suma wydatków 17,60", "Suma przychodów 102,00" }, Enumerable.Range(0, browser.GridSums.Count).Select(i => browser.GridSums[i]).Select(s => s.Caption + " " + Utils.ToCurrencyString(s.Value, 2)));

                string pdf = Pdf(browser, "Dowód wewnętrzny", cost.Id);
                foreach (string expected in new[] { "Dowód wewnętrzny nr DW / 2 / 3 / 2025", "Miejsce wystawienia: Warszawa", "Data wystawienia: 2025-03-12", "Firma Testowa",
                    "NIP: 5260250274", "tytuł i cel wydatku", "1. Bilety komunikacji miejskiej 4,00 szt. 4,40 17,60", "Razem: 17,60", "siedemnaście złotych 60/100" })
                    Assert.Contains(expected, pdf);
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }

        [Fact]
        public void WithoutNumberingTheVoucherNumberIsTypedAndRequiredAndYearlyNumberingCountsTheYear()
        {
            Open(RodzajNumeracjiDokumentow.Brak);
            try
            {
                var voucher = new EditorDowodWewnetrzny();
                voucher.CreateChoice();
                voucher.Choice.Id = RodzajDowoduWewnetrznego.Kosztowy;
                voucher.Insert();
                voucher["DATA_WYSTAWIENIA"].Value = new DateTime(2025, 3, 12);
                Wpisz(voucher, ("POZYCJA", "Znaczki pocztowe"), ("JM", "szt."), ("CENA", 3.10m), ("PODPIS", "Jan Kowalski"));
                // Without numbering the number stays empty after the other fields are filled.
                Assert.Equal("", voucher["NUMER"].AsString);
                Assert.False(voucher.Validate(out string message, out string column));
                // Validation names both the message and the NUMER column that caused it.
                Assert.Equal(("Pole \"Numer dowodu\" jest wymagane.", "NUMER"), (message, column));
                Wpisz(voucher, ("NUMER", "DW 7/2025"));
                Assert.True(voucher.Validate(out message, out _), message);
                voucher.Commit();
                // The typed number is stored as given.
                Assert.Equal("DW 7/2025", DataBase.SimpleSelect("NUMER", "DOWODWEWNETRZNY", "ID_DOWODWEWNETRZNY = " + voucher.Id));

                Settings.WriteInt("Preferencje", "RodzajNumeracjiDokumentow", RodzajNumeracjiDokumentow.Roczna);
                var next = Entry(new EditorDowodWewnetrzny(), RodzajDowoduWewnetrznego.Kosztowy, new DateTime(2025, 11, 3),
                    ("POZYCJA", "Parking"), ("JM", "h"), ("CENA", 5m), ("PODPIS", "Jan Kowalski"));
                // Yearly numbering gives DW / number / year. The voucher saved before is in 2025
                // too, so this one is 2.
                Assert.Equal("DW / 2 / 2025", next["NUMER"].AsString);
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }

        [Fact]
        public void AccountingNotesAreNumberedMonthlyValuedAndPrinted()
        {
            Open(RodzajNumeracjiDokumentow.Miesieczna);
            try
            {
                // A debit note of 2 × 125,50 saved first, so the next note is number 2.
                Entry(new EditorNotaKsiegowa(), RodzajNotyKsiegowej.Obciazenie, new DateTime(2025, 3, 14),
                    ("POZYCJA", "Koszty transportu palet"), ("ILOSC", 2m), ("JM", "usł."), ("CENA", 125.50m), ("PODPIS", "Anna Nowak"));
                var note = Entry(new EditorNotaKsiegowa(), RodzajNotyKsiegowej.Uznanie, new DateTime(2025, 3, 20),
                    ("POZYCJA", "Rabat posprzedażowy"), ("ILOSC", 3m), ("JM", "usł."), ("CENA", 26.666m), ("PODPIS", "Anna Nowak"));
                // Notes number without a prefix; monthly numbering gives 2 / 3 / 2025 to the
                // second note of March, of either kind.
                Assert.Equal("2 / 3 / 2025", note["NUMER"].AsString);
                // 3 × 26,666 = 79,998, stored as the value 80.
                Assert.Equal(80m, Utils.ToDecimal(DataBase.SimpleSelect("WARTOSC", "NOTAKSIEGOWA", "ID_NOTAKSIEGOWA = " + note.Id)));

                string pdf = Pdf(new BrowserNotyKsiegowe(), "Nota księgowa", note.Id);
                foreach (string expected in new[] { "Nota księgowa nr 2 / 3 / 2025", "Miejsce wystawienia: Warszawa", "Data wystawienia: 2025-03-20", "Wystawca noty:",
                    "Firma Testowa", "NIP: 5260250274", "1. Rabat posprzedażowy 3,00 usł. 26,67 80,00", "Razem: 80,00", "osiemdziesiąt złotych 00/100" })
                    Assert.Contains(expected, pdf);
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }

        [Fact]
        public void TheNotesListSumsCreditNotesAsIncomeAndDebitNotesAsExpenses()
        {
            Open(RodzajNumeracjiDokumentow.Miesieczna);
            try
            {
                Entry(new EditorNotaKsiegowa(), RodzajNotyKsiegowej.Uznanie, new DateTime(2025, 3, 5),
                    ("POZYCJA", "Rabat posprzedażowy"), ("ILOSC", 1m), ("JM", "usł."), ("CENA", 100m), ("PODPIS", "Anna Nowak"));
                Entry(new EditorNotaKsiegowa(), RodzajNotyKsiegowej.Obciazenie, new DateTime(2025, 3, 6),
                    ("POZYCJA", "Koszty transportu palet"), ("ILOSC", 1m), ("JM", "usł."), ("CENA", 30m), ("PODPIS", "Anna Nowak"));
                var browser = new BrowserNotyKsiegowe();
                browser.Open();
                browser.GridSums.Calculate();
                // Returns -1 when no sum has the caption, a value no assertion here expects.
                decimal Suma(string caption)
                {
                    foreach (GridSum sum in browser.GridSums)
                        if (sum.Caption == caption)
                            return sum.Value;
                    return -1;
                }
                // The credit note counts as income and the debit note as expenses.
                Assert.Equal((100m, 30m), (Suma("Suma przychodów"), Suma("Suma wydatków")));
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }

        [Fact]
        public void CorrectionNotesAreNumberedByYearAndPrintedWithBothParties()
        {
            Open(RodzajNumeracjiDokumentow.Brak);
            try
            {
                (string, object)[] Note(string document, string seller, string nip) => new (string, object)[] { ("DOTYCZY_NUMER", document),
                    ("DOTYCZY_DATA_WYSTAWIENIA", new DateTime(2025, 2, 27)), ("DOTYCZY_DATA_SPRZEDAZY", new DateTime(2025, 2, 26)), ("NAZWA", seller), ("NIP", nip),
                    ("ADRES", "Długa 5"), ("KOD_POCZTOWY", "30-001"), ("MIEJSCOWOSC", "Kraków"), ("TRESC_KORYGOWANA", "Nabywca: Firma Testowa, Prosta 2"),
                    ("TRESC_PRAWIDLOWA", "Nabywca: Firma Testowa, Prosta 1"), ("PODPIS_WYSTAWCY", "Anna Nowak") };
                Entry(new EditorNotaKorygujaca(), 0, new DateTime(2025, 1, 8), Note("FV 1/2025", "Hurtownia Alfa", "1234563218"));
                var note = Entry(new EditorNotaKorygujaca(), 0, new DateTime(2025, 3, 5), Note("FV 17/2025", "Hurtownia Beta Sp. z o.o.", "6770065406"));
                // Correction notes get a yearly number even with numbering set to none: the
                // January note is 1 and this one is 2 / 2025.
                Assert.Equal("2 / 2025", note["NUMER"].AsString);
                // After the notes are saved, the company's Operator setting reads as the notes'
                // signer.
                Assert.Equal("Anna Nowak", Settings.ReadString("DaneFirmy", "Operator", ""));

                string pdf = Pdf(new BrowserNotyKorygujace(), "Nota korygująca", note.Id);
                foreach (string expected in new[] { "Nota korygująca nr 2 / 2025", "Miejsce wystawienia: Warszawa", "Data wystawienia: 2025-03-05",
                    "Wystawca dokumentu (sprzedawca):", "Hurtownia Beta Sp. z o.o.", "NIP: 6770065406", "Dotyczy dokumentu: FV 17/2025", "Wystawionego w dniu: 2025-02-27",
                    "Z datą sprzedaży: 2025-02-26", "Wystawca noty (nabywca):", "Firma Testowa", "NIP: 5260250274",
                    "Nabywca: Firma Testowa, Prosta 2 Nabywca: Firma Testowa, Prosta 1", "Anna Nowak" })
                    Assert.Contains(expected, pdf);
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }
    }
}
