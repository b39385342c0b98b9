using System;
using System.IO;
using System.Reflection;
using Galnevex.Library;
using Xunit;

namespace Tests
{
    /// <summary>The report periods and the trial's clock check, through the library's own classes.</summary>
    public class PeriodsAndTrialTests
    {
        [Fact]
        public void TheCurrentWeekHoldsTodayFromMondayToSundayAndThePreviousWeekIsTheOneBefore()
        {
            // The periods count from today, so the Sunday case is met on the Sundays the suite runs.
            MariaDb.Ensure("mend_periods", "mend_periods", "mend_periods");
            MariaDb.Command("mend_periods", "mend_periods", "mend_periods",
                "DROP TABLE IF EXISTS _SETTING; CREATE TABLE _SETTING (ID__SETTING BIGINT PRIMARY KEY, PATH VARCHAR(96), VAL MEDIUMTEXT, ID__USER BIGINT)");
            MariaDb.CloseProgramDataBase();
            DataBase.DataBaseDriver = new DataBaseProviderMySQL();
            DataBase.Open("Server=127.0.0.1;Port=3306;Database=mend_periods;Uid=mend_periods;Pwd=mend_periods");
            try
            {
                var reports = new Reports { Period = 5 };
                Assert.Equal(DayOfWeek.Monday, reports.BeginDate.DayOfWeek);
                Assert.InRange(DateTime.Today, reports.BeginDate, reports.EndDate);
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
        public void ATrialWhoseStoredLastRunIsAheadOfTheClockIsLocked()
        {
            string subtitle = Main.Subtitle;
            int trialDays = License.TrialDays;
            // Its licence file (the subtitle's first letters, shifted) is this test's own.
            Main.Subtitle = "Próba zegara";
            string file = Utils.TempPath + "qrvx64.bin";
            File.Delete(file);
            try
            {
                License.TrialDays = 30;
                License.Initialize();
                Assert.False(License.IsLocked);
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
