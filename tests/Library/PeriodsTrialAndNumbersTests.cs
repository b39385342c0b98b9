using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Galnevex.Library;
using Xunit;

namespace Tests
{
    /// <summary>The report periods, the trial's clock check and numbers read from MariaDB, through the library's own classes.</summary>
    public class PeriodsTrialAndNumbersTests
    {
        static void Open(string sql)
        {
            // A database of this class alone.
            MariaDb.Ensure("mend_library", "mend_library", "mend_library");
            MariaDb.Command("mend_library", "mend_library", "mend_library", sql);
            MariaDb.CloseProgramDataBase();
            DataBase.DataBaseDriver = new DataBaseProviderMySQL();
            DataBase.Open("Server=127.0.0.1;Port=3306;Database=mend_library;Uid=mend_library;Pwd=mend_library");
        }

        [Fact]
        public void TheCurrentWeekHoldsTodayFromMondayToSundayAndThePreviousWeekIsTheOneBefore()
        {
            // The periods count from today, so the Sunday case is met on the Sundays the suite runs.
            Open("DROP TABLE IF EXISTS _SETTING; CREATE TABLE _SETTING (ID__SETTING BIGINT PRIMARY KEY, PATH VARCHAR(96), VAL MEDIUMTEXT, ID__USER BIGINT)");
            try
            {
                // Period 5 is the current week and period 9 the previous week.
                var reports = new Reports { Period = 5 };
                Assert.Equal(DayOfWeek.Monday, reports.BeginDate.DayOfWeek);
                Assert.InRange(DateTime.Today, reports.BeginDate, reports.EndDate);
                // The week ends at the last millisecond of Sunday.
                Assert.Equal(reports.BeginDate.AddDays(7).AddMilliseconds(-1), reports.EndDate);
                DateTime monday = reports.BeginDate;
                reports.Period = 9;
                Assert.Equal(monday.AddDays(-7), reports.BeginDate);
                Assert.Equal(monday.AddMilliseconds(-1), reports.EndDate);
            }
            finally
            {
                MariaDb.CloseProgramDataBase();
            }
        }

        [Fact]
        public void NumbersComeOverWithoutTheTrailingZerosOfTheColumnsScale()
        {
            // As Access hands them over: a grid shows a Numeric or Real column as the value prints.
            Open("DROP TABLE IF EXISTS STAN; CREATE TABLE STAN (ID_STAN BIGINT PRIMARY KEY, WARTOSC DECIMAL(19,4), ILOSC DECIMAL(19,6), CENA DECIMAL(19,6));" +
                "INSERT INTO STAN VALUES (1, 540, 10, 45.5), (2, 0.75, 0.5, 1.25)");
            try
            {
                // The DECIMAL scale would add trailing zeros (540.0000). The product worked: 10 ×
                // 45.5 = 455 and 0.5 × 1.25 = 0.625.
                DataTable stan = DataBase.Select("WARTOSC, ILOSC * CENA AS RAZEM", "STAN", "", "ID_STAN");
                Assert.Equal(new[] { "540", "455", "0.75", "0.625" }, new[] { stan.Rows[0][0], stan.Rows[0][1], stan.Rows[1][0], stan.Rows[1][1] }
                    .Select(v => ((decimal)v).ToString(CultureInfo.InvariantCulture)));
            }
            finally
            {
                MariaDb.CloseProgramDataBase();
            }
        }

        [Fact]
        public void ATrialWhoseStoredLastRunIsAheadOfTheClockIsLocked()
        {
            // The statics changed below are kept so that the finally block can restore them.
            string subtitle = Main.Subtitle;
            int trialDays = License.TrialDays;
            // Its licence file (the subtitle's first letters, shifted) is this test's own.
            Main.Subtitle = "Próba zegara";
            string file = Utils.TempPath + "qrvx64.bin";
            // Deleting the file first makes Initialize start a fresh trial.
            File.Delete(file);
            try
            {
                License.TrialDays = 30;
                License.Initialize();
                Assert.False(License.IsLocked);
                // A last run 10 days ahead is saved through the private SaveLicense. The next
                // Initialize finds the clock behind it and locks.
                License.LastRun = DateTime.Now.AddDays(10);
                typeof(License).GetMethod("SaveLicense", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
                License.Initialize();
                Assert.True(License.IsLocked);
            }
            finally
            {
                File.Delete(file);
                Main.Subtitle = subtitle;
                License.TrialDays = trialDays;
            }
        }
    }
}
