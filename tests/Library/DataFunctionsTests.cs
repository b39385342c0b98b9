using System;
using System.Data;
using System.Globalization;
using System.Threading;
using Galnevex.Library;
using Xunit;

namespace Tests
{
    public class DataFunctionsTests
    {
        [Fact]
        public void WinFormsAliasIsTheOneTheProgramsQueriesName()
        {
            // The flag is static and shared, so it is restored afterwards.
            bool winForms = Utils.IsWinForms;
            // The aliases are asserted with IsWinForms set.
            Utils.IsWinForms = true;
            try
            {
                // BrowserNaleznosci and BrowserDokumentyKSeF write these aliases out.
                Assert.Equal("T730393937", DataFunctions.Alias("NAGLOWEK"));
                Assert.Equal("T1321367715", DataFunctions.Alias("KONTRAHENT"));
                Assert.Equal("T746367966", DataFunctions.Alias("_KSEF_DOCUMENT_TYPE"));
            }
            finally
            {
                Utils.IsWinForms = winForms;
            }
        }

        [Fact]
        public void SearchFindsADecimalAndADateUnderPolishNumbers()
        {
            DataTable table = new DataTable();
            table.Columns.Add("KWOTA", typeof(decimal));
            table.Columns.Add("DATA", typeof(DateTime));
            table.Rows.Add(10m, new DateTime(2026, 1, 2));
            table.Rows.Add(12.5m, new DateTime(2026, 3, 4));
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // Under pl-PL, 12.5 prints as 12,5 and dates print in the Polish format; Search must
            // still find both values.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("pl-PL");
            try
            {
                Assert.Same(table.Rows[1], DataFunctions.Search(table, "KWOTA", 12.5m));
                Assert.Same(table.Rows[1], DataFunctions.Search(table, "DATA", new DateTime(2026, 3, 4)));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
