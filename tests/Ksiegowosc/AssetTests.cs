using System;
using System.Data;
using System.Linq;
using Galnevex.Library;
using TalroVia.Ksiegowosc;
using Xunit;
using static Tests.Forms;

namespace Tests
{
    /// <summary>
    /// The Ksiegowosc program: fixed assets with their improvements, depreciated when
    /// their register opens for the month the books show, and the equipment.
    /// </summary>
    public class AssetTests
    {
        const string Db = "ks5_asset";

        /// <summary>A fixed asset saved through its editor: method (MetodaAmortyzacji), rate, raising factor, initial value, date of acceptance.</summary>
        static long Asset(string name, int method, decimal rate, decimal factor, decimal value, DateTime accepted)
        {
            var editor = new EditorSrodkiTrwale();
            editor.Insert();
            Wpisz(editor, ("NAZWA", name), ("KST", "491"), ("METODA", method), ("STAWKA", rate), ("WSPOLCZYNNIK_PODWYZSZAJACY", factor),
                ("DATA_NABYCIA", accepted), ("DATA_PRZYJECIA", accepted), ("DOKUMENT", "FV " + name), ("WARTOSC_POCZATKOWA", value));
            Assert.True(editor.Validate(out string message, out _), message);
            editor.Commit();
            return editor.Id;
        }

        /// <summary>
        /// The register opened as the books show the month; the asset's depreciation it wrote: to
        /// date, for the year, for the month ("-" when none).
        /// </summary>
        static string Depreciation(long id, int year, int month)
        {
            KsiegowoscDb.Month(year, month);
            new BrowserSrodkiTrwale().Open();
            DataRow row = DataBase.TopSelect("*", "SRODKI_TRWALE", "ID_SRODKI_TRWALE = " + id);
            return string.Join(" ", new[] { "WARTOSC_UMORZENIA_DO_DNIA", "ZA_ROK", "ZA_MIESIAC" }.Select(c => row.IsNull(c) ? "-" : Utils.ToDecimal(row[c]).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)));
        }

        [Fact]
        public void AnImprovementRaisesTheDepreciationFromTheMonthAfterIt()
        {
            KsiegowoscDb.Open(Db);
            try
            {
                long laptop = Asset("Laptop", MetodaAmortyzacji.Liniowa, 30m, 0m, 7200m, new DateTime(2026, 3, 15));
                // The improvement is added in the "Ulepszenia" section of the asset's editor.
                var asset = new EditorSrodkiTrwale();
                asset.Update(laptop);
                var improvement = new EditorSrodkiTrwaleUlepszenia { OwnerView = (View)asset.Sections.Single(s => s.Grid is BrowserSrodkiTrwaleUlepszenia).Grid };
                improvement.Insert();
                Wpisz(improvement, ("DATA_ULEPSZENIA", new DateTime(2026, 6, 20)), ("OPIS", "Rozbudowa pamięci"), ("DOKUMENT", "FV 55/2026"), ("WARTOSC", 1200m));
                improvement.Commit();
                asset.Commit();

                // April to June 7200 × 30% / 12 = 180 a month, July to December 8400 × 30% / 12 = 210;
                // the year's amount is the last yearly rate for the nine months since April.
                Assert.Equal("1800.00 1890.00 210.00", Depreciation(laptop, 2026, 12));
                Assert.Equal(8400m, Utils.ToDecimal(DataBase.SimpleSelect("NOWA_WARTOSC_POCZATKOWA", "SRODKI_TRWALE", "ID_SRODKI_TRWALE = " + laptop)));
                // The register's print is the print of its current view.
                string pdf = VoucherTests.Pdf(new BrowserSrodkiTrwale(), "Aktualny widok tabeli", laptop);
                foreach (string expected in new[] { "Ewidencja środków trwałych", "1 Laptop", "8400,00 1800,00 30,00 1890,00 210,00" })
                    Assert.Contains(expected, pdf);

                // The register's own prints: the assets of the list's month with their sums, and the year's summary.
                Asset("Drukarka", MetodaAmortyzacji.Liniowa, 20m, 0m, 3000m, new DateTime(2026, 5, 10));
                pdf = VoucherTests.Pdf(new BrowserSrodkiTrwale(), "Ewidencja środków trwałych", laptop);
                foreach (string expected in new[] { "Ewidencja środków trwałych za grudzień 2026", "1. Laptop 2026-03-15 30,00 8,400.00 1,800.00 1,890.00 210.00",
                    "2. Drukarka 2026-05-10 20,00 3,000.00 350.00 350.00 50.00", "Razem: 11,400.00 2,150.00 2,240.00 260.00" })
                    Assert.Contains(expected, pdf);
                pdf = VoucherTests.Pdf(new BrowserSrodkiTrwale(), "Zbiorcze podsumowanie ewidencji środków trwałych", laptop);
                foreach (string expected in new[] { "Zbiorcza ewidencja środków trwałych za 2026 rok", "1. Laptop 2026-03-15 8,400.00 1,890.00 1,800.00",
                    "2. Drukarka 2026-05-10 3,000.00 350.00 350.00 Razem: 11,400.00 2,240.00 2,150.00" })
                    Assert.Contains(expected, pdf);
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }

        [Fact]
        public void DepreciationFollowsTheMethodAndStopsAtTheInitialValue()
        {
            KsiegowoscDb.Open(Db);
            try
            {
                long laptop = Asset("Laptop", MetodaAmortyzacji.Liniowa, 30m, 0m, 7200m, new DateTime(2026, 3, 15));
                long van = Asset("Samochód", MetodaAmortyzacji.Degresywna, 20m, 2m, 60000m, new DateTime(2025, 11, 20));
                long printer = Asset("Drukarka", MetodaAmortyzacji.Jednorazowa, 100m, 0m, 3000m, new DateTime(2026, 5, 10));

                // Straight-line: 2160 a year, from April 2026; by December 2029 45 months would give
                // 8100, so it stops at 7200 with 7200 - 33 × 180 = 1260 left for 2029.
                Assert.Equal("1620.00 1620.00 180.00", Depreciation(laptop, 2026, 12));
                Assert.Equal("7200.00 1260.00 -", Depreciation(laptop, 2029, 12));
                // Declining balance from December 2025: 60000 × 40% = 24000 a year (2000 in 2025), then
                // 58000 × 40% = 23200, 34800 × 40% = 13920, and in 2028 20880 × 40% = 8352 falls below the
                // straight-line 12000; 2029 reaches the initial value with 60000 - 51120 = 8880.
                Assert.Equal("25200.00 23200.00 1933.33", Depreciation(van, 2026, 12));
                Assert.Equal("51120.00 12000.00 1000.00", Depreciation(van, 2028, 12));
                Assert.Equal("60000.00 8880.00 -", Depreciation(van, 2029, 12));
                // One-off: the whole value in the month of acceptance.
                Assert.Equal("3000.00 3000.00 3000.00", Depreciation(printer, 2026, 5));
                Assert.Equal("3000.00 3000.00 -", Depreciation(printer, 2026, 12));

                // The register numbers the assets by their date of acceptance.
                Assert.Equal(new[] { "Samochód 1", "Laptop 2", "Drukarka 3" },
                    DataBase.Select("*", "SRODKI_TRWALE", "", "LP", "").Rows.Cast<DataRow>().Select(r => r["NAZWA"] + " " + r["LP"]));
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }

        [Fact]
        public void EquipmentIsNumberedAndKeepsTheDisposalOnlyOfWhatWasDisposed()
        {
            KsiegowoscDb.Open(Db);
            try
            {
                long Item(string name, decimal value, bool disposed)
                {
                    var editor = new EditorWyposazenie();
                    editor.Insert();
                    Wpisz(editor, ("DATA_NABYCIA", new DateTime(2026, 2, 3)), ("DOKUMENT", "FV 88/2026"), ("NAZWA", name), ("WARTOSC", value), ("MIEJSCE", "Biuro"),
                        ("PRZYCZYNA", "Uszkodzone"));
                    editor["ZLIKWIDOWANY"].Value = disposed;
                    Assert.Equal(disposed, editor["PRZYCZYNA"].Enabled);
                    editor.Commit();
                    return editor.Id;
                }
                long chair = Item("Krzesło biurowe", 450m, false);
                long desk = Item("Biurko", 899.99m, true);

                DataRow Row(long id) => DataBase.TopSelect("*", "WYPOSAZENIE", "ID_WYPOSAZENIE = " + id);
                Assert.Equal((1, true, ""), (Utils.ToInt(Row(chair)["LP"]), Row(chair).IsNull("DATA_LIKWIDACJI"), Row(chair)["PRZYCZYNA"].ToString()));
                Assert.Equal((2, false, "Uszkodzone"), (Utils.ToInt(Row(desk)["LP"]), Row(desk).IsNull("DATA_LIKWIDACJI"), Row(desk)["PRZYCZYNA"].ToString()));

                var browser = new BrowserWyposazenie();
                browser.Open();
                browser.GridSums.Calculate();
                Assert.Equal(1349.99m, browser.GridSums["WARTOSC"].Value);
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }
    }
}
