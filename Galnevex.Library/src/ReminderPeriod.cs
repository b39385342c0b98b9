/*
 * Choice list of reminder postponement periods for a data field, where each item pairs an integer
 * constant with a Polish label. A static helper turns a chosen constant into the next reminder
 * date, counted from the current local time. The constants serve as the item values, so
 * GetNextDate must be given those same numbers.
 */
using System;
using System.Collections.ObjectModel;

namespace Galnevex.Library
{
    // Kolekcja zawiera listę okresów do przypomnienia

    public class ReminderPeriod : Collection<DataFieldListItem>
    {
        /// <summary>
        /// Values run from 1 to 13 in list order; Never, NextTime and Other get no offset in
        /// GetNextDate.
        /// </summary>
        public const int Never             = 1;
        public const int NextTime          = 2;
        public const int Tommorow          = 3;
        public const int DayAfterTommorow  = 4;
        public const int NextWeek          = 5;
        public const int InTwoWeeks        = 6;
        public const int InMonth           = 7;
        public const int InTwoMonths       = 8;
        public const int ForTheQuarter     = 9;
        public const int ForHalfYear       = 10;
        public const int NextYear          = 11;
        public const int InTwoYears        = 12;
        public const int Other             = 13;

        public ReminderPeriod()
        {
            Add(new DataFieldListItem(Never,             "Nigdy"));
            Add(new DataFieldListItem(NextTime,          "Następnym razem"));
            Add(new DataFieldListItem(Tommorow,          "Jutro"));
            Add(new DataFieldListItem(DayAfterTommorow,  "Pojutrze"));
            Add(new DataFieldListItem(NextWeek,          "Za tydzień"));
            Add(new DataFieldListItem(InTwoWeeks,        "Za dwa tygodnie"));
            Add(new DataFieldListItem(InMonth,           "Za miesiąc"));
            Add(new DataFieldListItem(InTwoMonths,       "Za dwa miesiące"));
            Add(new DataFieldListItem(ForTheQuarter,     "Za kwartał"));
            Add(new DataFieldListItem(ForHalfYear,       "Za pół roku"));
            Add(new DataFieldListItem(NextYear,          "Za rok"));
            Add(new DataFieldListItem(InTwoYears,        "Za dwa lata"));
            Add(new DataFieldListItem(Other,             "W innym terminie"));
        }

        // Funkcja zwraca datę kolejnego przypomnienia

        static public DateTime GetNextDate(int period)
        {
            // Day offsets are fixed. Month and year offsets use AddMonths and AddYears, which
            // clamp to the last valid day: 31 January plus InMonth gives 28 or 29 February. The
            // time of day is kept.
            switch (period)
            {
                case Tommorow:
                    return DateTime.Now.AddDays(1);
                case DayAfterTommorow:
                    return DateTime.Now.AddDays(2);
                case NextWeek:
                    return DateTime.Now.AddDays(7);
                case InTwoWeeks:
                    return DateTime.Now.AddDays(14);
                case InMonth:
                    return DateTime.Now.AddMonths(1);
                case InTwoMonths:
                    return DateTime.Now.AddMonths(2);
                case ForTheQuarter:
                    return DateTime.Now.AddMonths(3);
                case ForHalfYear:
                    return DateTime.Now.AddMonths(6);
                case NextYear:
                    return DateTime.Now.AddYears(1);
                case InTwoYears:
                    return DateTime.Now.AddYears(2);
            }
            // Never, NextTime, Other and any unknown number fall through to the current moment
            // with no offset.
            return DateTime.Now;
        }
    }
}
