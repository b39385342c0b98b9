using System;
using System.Data;
using System.Linq;
using Galnevex.Library;
using TalroVia.Ksiegowosc;
using Xunit;
using static Tests.Forms;
using static Tests.VatRegistersTests;

namespace Tests
{
    /// <summary>
    /// The Ksiegowosc program: the VAT payable for a month, from the output VAT
    /// of the sales register and the input VAT of the purchase register, entered under "Podatek VAT".
    /// </summary>
    public class VatPayableTests
    {
        const string Db = "ks3_vatpay";

        /// <summary>The output and the input VAT of the registers' period, as their lists show them.</summary>
        static (decimal Due, decimal Input) Registers()
        {
            var sales = new BrowserVATSprzedaz();
            var purchases = new BrowserVATZakupy();
            sales.Open();
            purchases.Open();
            return (Utils.ToDecimal(BookTests.Informacja(sales, "VAT należny").Replace(" zł", "").Replace(" ", "")), Utils.ToDecimal(BookTests.Informacja(purchases, "VAT naliczony").Replace(" zł", "").Replace(" ", "")));
        }

        [Fact]
        public void TheMonthsVatPayableIsEnteredFromBothRegistersWithItsDeadline()
        {
            KsiegowoscDb.Open(Db);
            try
            {
                KsiegowoscDb.Month(2025, 3);
                Assert.Empty(Entry(new EditorVATSprzedaz(), new DateTime(2025, 3, 10), "FV 1/03/2025", ("NETTO23", 1000m)));
                Assert.Empty(Entry(new EditorVATSprzedaz(), new DateTime(2025, 4, 2), "FV 1/04/2025", ("NETTO23", 500m)));
                Assert.Empty(Entry(new EditorVATZakupy(), new DateTime(2025, 3, 12), "FZ 5/03/2025", ("NETTO23_WPISANE", 400m)));
                var (due, input) = Registers();
                Assert.Equal((230m, 92m), (due, input));

                var tax = new EditorPodatekVAT();
                Assert.Empty(Formularz(() => Controller.Insert(tax), () =>
                {
                    tax["OKRES_OD"].Value = new DateTime(2025, 3, 1);
                    tax["OKRES_DO"].Value = new DateTime(2025, 3, 31);
                    tax["KWOTA"].Value = due - input;
                }));
                var list = new BrowserPodatekVAT();
                list.Open();
                DataRow row = list.DataTable.Rows.Cast<DataRow>().Single();
                Assert.Equal((new DateTime(2025, 3, 1), new DateTime(2025, 4, 25), 138m), (Utils.ToDateTime(row["OKRES_OD"]).Date, Utils.ToDateTime(row["TERMIN"]).Date, Utils.ToDecimal(row["KWOTA"])));
                Assert.Equal(138m, list.GridSums["KWOTA"].Value);

                // The sums keep a filter's decimal number whole: 138 is not above 138.5.
                list.SetWhere(20, "KWOTA > 138.5");
                list.Open();
                Assert.Equal(0m, list.GridSums["KWOTA"].Value);
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }

        /// <summary>
        /// The registers' VAT of a month or, for quarterly VAT, of the quarter: a sale marked FP
        /// (an invoice to a receipt) is left out of the output VAT; a purchase with the 50%
        /// deduction counts half its VAT, one for taxed and exempt sales the configured share.
        /// </summary>
        [Fact]
        public void TheVatPayableIsTheOutputLessTheInputVatOfThePeriodsRegisters()
        {
            KsiegowoscDb.Open(Db);
            try
            {
                KsiegowoscDb.Month(2025, 3);
                Settings.WriteString("VAT", "WspolczynnikSprzedazMieszana", "75");
                Assert.Empty(Entry(new EditorVATSprzedaz(), new DateTime(2025, 1, 20), "FV 1/01/2025", ("NETTO8", 500m)));
                Assert.Empty(Entry(new EditorVATSprzedaz(), new DateTime(2025, 3, 10), "FV 1/03/2025", ("NETTO23", 1000m)));
                Assert.Empty(Entry(new EditorVATSprzedaz(), new DateTime(2025, 3, 11), "FV 2/03/2025", ("OZNACZENIE_SPRZEDAZY", "FP"), ("NETTO23", 100m)));
                Assert.Empty(Entry(new EditorVATZakupy(), new DateTime(2025, 3, 12), "FZ 5/03/2025", ("ZAKUP50", true), ("NETTO23_WPISANE", 400m)));
                Assert.Empty(Entry(new EditorVATZakupy(), new DateTime(2025, 3, 14), "FZ 6/03/2025", ("NETTOZW23_WPISANE", 200m)));
                var march = Registers();
                Assert.Equal((230m, 80.5m, 149.5m), (march.Due, march.Input, march.Due - march.Input));

                Settings.WriteInt("VAT", "Rodzaj", 1);
                Settings.WriteInt("VAT", "RokKwartalny", 2025);
                Settings.WriteInt("VAT", "OkresKwartalny", 1);
                var quarter = Registers();
                Assert.Equal((270m, 80.5m, 189.5m), (quarter.Due, quarter.Input, quarter.Due - quarter.Input));
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }
    }
}
