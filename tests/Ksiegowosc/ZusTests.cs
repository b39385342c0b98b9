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
    /// The Ksiegowosc program: the ZUS contributions of each month and the
    /// annual settlement of the health contribution.
    /// </summary>
    public class ZusTests
    {
        /// <summary>
        /// The database of this class alone, apart from the voucher tests'.
        /// </summary>
        const string Db = "ks5_zus";

        [Fact]
        public void ZusMonthsAreSavedWithTheirTotalAndListedNewestFirst()
        {
            KsiegowoscDb.Open(Db);
            try
            {
                // Months are entered out of order, so the newest-first order can only come from
                // the list itself.
                foreach (var (month, health, social, fund, bridging) in new[] { (10, 450m, 1600.32m, 127.49m, 0m), (3, 419.46m, 1485.31m, 0m, 0m), (11, 450m, 1600.32m, 127.49m, 8.10m) })
                {
                    var editor = new EditorSkladkaZUS();
                    editor.Insert();
                    Wpisz(editor, ("ROK", 2025), ("MIESIAC", month), ("ZDROWOTNE", health), ("SPOLECZNE", social), ("FUNDUSZ", fund), ("FUNDUSZPOMOSTOWY", bridging), ("ZAPLACONE", true));
                    editor.Commit();
                }

                var browser = new BrowserSkladkiZUS();
                browser.Open();
                // RAZEM_ZUS worked: 450 + 1600.32 + 127.49 + 8.10 = 2185.91, 450 + 1600.32 +
                // 127.49 = 2177.81, 419.46 + 1485.31 = 1904.77. The month is shown without a
                // leading zero.
                Assert.Equal(new[] { "2025-11 2185.91", "2025-10 2177.81", "2025-3 1904.77" },
                    browser.DataTable.Rows.Cast<DataRow>().Select(r => r["ROK"] + "-" + r["MIESIAC"] + " " + Utils.ToDecimal(r["RAZEM_ZUS"]).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)));
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }

        [Fact]
        public void TheAnnualHealthContributionGivesTheSurchargeOrTheRefundAndNeedsTheOwner()
        {
            KsiegowoscDb.Open(Db);
            try
            {
                // The settlements refuse to save without an owner, so the owner is created first.
                var owner = new EditorWspolnik();
                owner.Insert();
                Wpisz(owner, ("NAZWISKOIMIE", "Nowak Anna"), ("DATA_URODZENIA", new DateTime(1980, 5, 1)), ("ADRES", "Prosta 1"), ("KOD", "00-001"), ("MIEJSCOWOSC", "Warszawa"), ("UDZIALY", 100m));
                owner.Commit();

                long Settlement(int year, decimal due, decimal paid)
                {
                    var editor = new EditorZdrowotneRoczne();
                    editor.Insert();
                    Wpisz(editor, ("ROK", year), ("DOCHOD", 96000m), ("PODSTAWA", 96000m));
                    editor["SKLADKA"].Value = due;
                    editor["ZAPLACONE"].Value = paid;
                    // Before the owner is set, validation must fail on that field alone, since
                    // every other field is filled.
                    Assert.False(editor.Validate(out string message, out _));
                    Assert.Equal("Pole \"Właściciel\" jest wymagane.", message);
                    Wpisz(editor, ("ID_WLASCICIEL", owner.Id));
                    Assert.True(editor.Validate(out message, out _), message);
                    editor.Commit();
                    return editor.Id;
                }
                long surcharge = Settlement(2025, 8640m, 5400m);
                long refund = Settlement(2024, 5400m, 5832.75m);

                string Row(long id) => string.Join(" ", new[] { "ROZNICA", "DOPLATA", "ZWROT" }.Select(c =>
                    Utils.ToDecimal(DataBase.SimpleSelect(c, "ZDROWOTNE_ROCZNE", "ID_ZDROWOTNE_ROCZNE = " + id)).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)));
                // ROZNICA is due minus paid: 8640 − 5400 = 3240 goes to DOPLATA, and 5400 −
                // 5832.75 = −432.75 goes to ZWROT as 432.75.
                Assert.Equal("3240.00 3240.00 0.00", Row(surcharge));
                Assert.Equal("-432.75 0.00 432.75", Row(refund));

                var browser = new BrowserZdrowotneRoczne();
                browser.Open();
                browser.GridSums.Calculate();
                // The list sums surcharges first (3240), then refunds (432.75).
                Assert.Equal(new[] { 3240m, 432.75m }, Enumerable.Range(0, browser.GridSums.Count).Select(i => browser.GridSums[i]).Select(s => s.Value));
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }
    }
}
