/*
 * Opens the KadryPlace reports over the March 2026 payroll, and the pay calculator, each on a
 * prepared database that the finally block closes. Wiersze is the shared step: it sets the date
 * range, picks a report by its title, opens it and returns each row as its label and amount. The
 * first test also reaches the per-employee reports through the payroll list's option. The second
 * drives the calculator's form through Prowadz and reads the results after the form closes.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Galnevex.Library;
using Galnevex.WinForms;
using TalroVia.KadryPlace;
using Xunit;
using static Tests.Forms;

namespace Tests
{
    /// <summary>The KadryPlace program: the reports ("Zestawienia") and the pay calculator.</summary>
    public class PayrollReportTests
    {
        /// <summary>
        /// The report is found by comparing each entry's ToString with the title, and a title not
        /// in the list gives index -1. Only the first two columns are kept, the amount with two
        /// decimals, e.g. "2026-03 6 000,00".
        /// </summary>
        static string[] Wiersze(Reports zestawienia, string tytul, DateTime od, DateTime doo)
        {
            zestawienia.BeginDate = od;
            zestawienia.EndDate = doo;
            zestawienia.CurrentReportIndex = zestawienia.ReportsList.Select(r => r.ToString()).ToList().IndexOf(tytul);
            zestawienia.Open();
            return zestawienia.Report.DataTable.Rows.Cast<DataRow>().Select(r => r[0] + " " + Utils.ToCurrencyString(r[1], 2)).ToArray();
        }

        [Fact]
        public void ReportsSumTheMonthsPayBothContractsCountedAndAnEmployeesOwn()
        {
            KadryPlaceDb.Open(Place.Db);
            try
            {
                Place.Pracownicy();
                BrowserPlace lista = Place.Miesiac(2026, 3);
                DateTime od = new DateTime(2026, 1, 1), doo = new DateTime(2026, 12, 31);

                var zestawienia = new ReportsKadryPlace();
                Assert.Equal(16, zestawienia.ReportsList.Length);
                // Each report must give exactly one row; 6 456,03 is the two transfers of 4 289,43
                // and 2 166,60 added together.
                foreach (var (tytul, wiersz) in new[] {
                    ("Wartość wypłaconych wynagrodzeń wg miesięcy", "2026-03 6 456,03"), ("Wartość wynagrodzeń brutto wg lat", "2026 9 000,00"),
                    ("Wynagrodzenia brutto z umów o pracę wg miesięcy", "2026-03 6 000,00"), ("Wynagrodzenia brutto z umów zlecenia wg miesięcy", "2026-03 3 000,00"),
                    ("Całkowity koszt zatrudnienia wg miesięcy", "2026-03 10 933,20"), ("Liczba zatrudnionych pracowników wg miesięcy", "2026-03 2,00") })
                    Assert.Equal(new[] { wiersz }, Wiersze(zestawienia, tytul, od, doo));
                // With no contract of this kind paid, this report has no rows at all.
                Assert.Empty(Wiersze(zestawienia, "Wynagrodzenia brutto z umów o dzieło wg lat", od, doo));

                // "Zestawienia" of the payroll list are those of the employee of the chosen pay.
                DataRow nowak = Place.Wyplata(lista, "Nowak");
                // Both the selection and Id are set, so the option acts on Nowak's pay.
                lista.SelectedRows.Add(nowak);
                lista.Id = Utils.ToLong(nowak["ID_WYPLATA"]);
                Reports pracownika = null;
                // The step takes the form's private reports object and closes the form, so the
                // reports can be read after Prowadz returns.
                Prowadz(() => Place.Opcja(lista, "Zestawienia"), Krok<FormReports>(f => { pracownika = (Reports)Private.Get(f, "reports"); f.Close(); }));
                Assert.Equal("Zestawienia dla pracownika Nowak Anna", pracownika.Title);
                // Only Nowak's 3000 zł appears, not the month's 9000.
                Assert.Equal(new[] { "2026-03 3 000,00" }, Wiersze(pracownika, "Wynagrodzenie brutto wg miesięcy", od, doo));
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }

        /// <summary>
        /// "Kalkulator płac" opens wide enough for its captions beside its fields, and reckons the
        /// pay of an employment contract with PPK as the payroll does (6000 zł in March 2026:
        /// 4289.43 zł paid out); the employer's cost leaves out the guaranteed benefits fund, which
        /// the calculator starts without (7318.80 zł less 6.00 zł).
        /// </summary>
        [Fact]
        public void PayCalculatorShowsItsCaptionsAndReckonsAsThePayroll()
        {
            KadryPlaceDb.Open(Place.Db);
            try
            {
                var kalkulator = new EditorKalkulatorPlac();
                Prowadz(() => Controller.Open(kalkulator), Krok<FormEditor>(f =>
                {
                    Label podpis = All(f).OfType<Label>().Single(l => l.Text == "Składka na fundusz gwarantowanych świadczeń pracowniczych [zł]");
                    // The field is the text box on the caption's row.
                    Control pole = All(f).OfType<TextBox>().First(t => t.Top == podpis.Top);
                    // PreferredWidth is the width the whole caption needs, so a shorter gap means
                    // the text is cut.
                    Assert.True(podpis.Left >= 0 && podpis.Left + podpis.PreferredWidth <= pole.Left, "the caption is cut or off the window");
                    // The inputs are set while the form is open; the results are read after it
                    // closes.
                    kalkulator["ROK"].Value = 2026;
                    kalkulator["MIESIAC"].Value = 3;
                    kalkulator["DATA"].Value = new DateTime(2026, 4, 10);
                    kalkulator["BRUTTO"].Value = 6000m;
                    f.Close();
                }));
                // Worked: 6000 × 13.71% = 822.60; 9% of 5177.40 = 465.97; 6000 − 822.60 − 465.97 −
                // 302 − 120 = 4289.43 paid out.
                Assert.Equal(new[] { 822.60m, 465.97m, 302m, 120m, 4289.43m, 7312.80m }, new[] { "SUMA_UBEZPIECZEN_SPOLECZNYCH", "SKLADKA_UBEZPIECZENIA_ZDROWOTNEGO",
                    "POBRANA_ZALICZKA", "PPK_PRACOWNIK", "WYPLATA", "CALKOWITY_KOSZT" }.Select(k => kalkulator[k].AsDecimal));
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }
    }
}
