/*
 * Defines the backup frequency codes, the subset offered as list choices, and the test of whether
 * a named action is due. CheckTimeAction reads the action's stored LastAction date and Frequency
 * code from the Program settings section and compares them. ConfirmAction stores the current time
 * as the new LastAction. A caller therefore checks, performs the action, then confirms, and the
 * next check counts from that moment.
 */
using System;
using System.Collections.ObjectModel;

namespace Galnevex.Library
{
  public class BackupFrequency : Collection<DataFieldListItem>
  {
    public const int Never = -1;
    public const int Always = 0;
    public const int Daily = 1;
    public const int EvenDays = 2;
    public const int OddDays = 3;
    public const int Weekly = 4;
    public const int Monthly = 5;
    public const int Quarterly = 6;
    public const int SixMonths = 7;
    public const int Yearly = 8;
    public const int TwoYears = 9;


    /// <summary>
    /// Only five codes are offered as choices here; the other codes are still handled by
    /// CheckTimeAction if stored.
    /// </summary>
    public BackupFrequency()
    {
      Add(new DataFieldListItem(Never, "Nigdy"));
      Add(new DataFieldListItem(Always, "Za każdym razem"));
      Add(new DataFieldListItem(Daily, "Raz dziennie"));
      Add(new DataFieldListItem(Weekly, "Raz w tygodniu"));
      Add(new DataFieldListItem(Monthly, "Raz miesiącu"));
    }



    public static bool CheckTimeAction(string name)
    {
      // With no stored date, last defaults to now, so lastDays is 0 and every timed code reports
      // not due.
      DateTime last = Settings.ReadDate("Program", name + ".LastAction", DateTime.Now);
      // Days counts whole days and truncates, so 23 hours since the last action gives 0.
      long lastDays = (DateTime.Now - last).Days;

      // A missing frequency defaults to Always. An unknown code skips every case and reaches the
      // final true.
      switch (Settings.ReadInt("Program", name + ".Frequency", Always))
      {
        case Never: return false;
        case Always: return true;
        case Daily: return lastDays > 0;
        // EvenDays and OddDays use the same one-day test as Daily.
        case EvenDays: return lastDays > 0;
        case OddDays: return lastDays > 0;
        case Weekly: return lastDays >= 7;
        // The month and year cases use calendar arithmetic, so from 31 January AddMonths(1) lands
        // on the last day of February.
        case Monthly: return last.AddMonths(1) <= DateTime.Now;
        case Quarterly: return last.AddMonths(3) <= DateTime.Now;
        case SixMonths: return last.AddMonths(6) <= DateTime.Now;
        case Yearly: return last.AddYears(1) <= DateTime.Now;
        case TwoYears: return last.AddYears(2) <= DateTime.Now;
      }

      return true;
    }


    public static void ConfirmAction(string name)
    {
      Settings.WriteDate("Program", name + ".LastAction", DateTime.Now);
    }


  }
}
