using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Galnevex.Library;
using Galnevex.WinForms;
using TalroVia.Ksiegowosc;
using Xunit;
using static Tests.BookTests;
using static Tests.Forms;

namespace Tests
{
    /// <summary>The Ksiegowosc program: the lump-sum register (Ryczałt), its entries and opening values.</summary>
    public class BookLumpSumTests
    {
        [Fact]
        public void LumpSumEntriesByRateWithTheOpeningValuesAreNumberedAndSummed()
        {
            Open("ks1_lump", Aplikacja.Ryczalt);
            try
            {
                var ryczalt = new BrowserRyczalt();
                ryczalt.Open();
                var data = new DateTime(2025, 3, 5);
                // The VAT register's question after each save is answered "No" (the company keeps no VAT register here).
                var messages = Prowadz(DialogResult.No, () => Dodaj(ryczalt), Krok<FormEditor>(f =>
                {
                    // A revenue date years before the register: the program says which years it takes.
                    Wpisz(f.Editor, ("DATA_WPISU", data), ("DATA_PRZYCHODU", new DateTime(2005, 3, 5)), ("NUMER", "R 1/2025"), ("STAWKA85", 2000m), ("STAWKA30", 500m));
                    Kliknij(f, "&Zapisz");
                    Wpisz(f.Editor, ("DATA_PRZYCHODU", data));
                    Kliknij(f, "&Zapisz");
                }));
                Assert.Equal(2, messages.Count);
                Assert.StartsWith("Data przychodu musi mieścić się w zakresie od 2010 do ", messages[0]);
                Assert.Equal("Czy chcesz dodać dokument \"R 1/2025\" do rejestru VAT sprzedaży?", messages[1]);
                Assert.Single(Prowadz(DialogResult.No, () => Dodaj(ryczalt), Zapisz(("DATA_WPISU", data), ("DATA_PRZYCHODU", new DateTime(2025, 3, 2)), ("NUMER", "R 2/2025"), ("STAWKA170", 1000m))));
                // Numbered by revenue date; the total of the rates; no VAT register entry.
                Assert.Equal(new[] { "1 R 2/2025 1000 Niezaksięgowano", "2 R 1/2025 2500 Niezaksięgowano" }, ryczalt.DataTable.Rows.Cast<DataRow>()
                    .Select(r => r["LP"] + " " + r["NUMER"] + " " + Utils.ToDecimal(r["RAZEM"]).ToString("0.##") + " " + ryczalt.RowValueAsString(r, "ID_REJESTRVAT")));

                Assert.Empty(Formularz(() => Opcja(ryczalt, "Wartości").OnClick(null, EventArgs.Empty), () => Wpisz(Application.OpenForms.OfType<FormEditor>().First(f => f.Visible).Editor,
                    ("Stawka85", 3000m), ("Stawka170", 250m))));
                Assert.Equal(3000m, Settings.ReadDecimal("Ryczalt", "Stawka85", 0));
                Assert.Equal(Utils.ToCurrencyString(6750m, 2) + " zł", Informacja(ryczalt, "Przychód narastająco"));
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }
    }
}
