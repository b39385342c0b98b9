/*
 * Static calendar helpers for Polish working time. They compute Easter Sunday for a year and
 * derive fixed and movable public holidays from it. On top of these they build weekend,
 * working-day and day-off tests. From a contract DataRow they read the daily norm of hours and the
 * planned start, end and duration for each weekday. Holidays come first in every check: a holiday
 * is never a working day, whatever the weekly schedule says.
 */
using System;
using System.Data;
using Galnevex.Library;

namespace TalroVia.KadryPlace
{
    public class KalendarzPracy
    {
        #region gettery i settery

        /// <summary>
        /// Gregorian Easter by the anonymous Gregorian algorithm, where dd holds the month and dm
        /// the day, in the constructor's order; for 2000: a=5, h=29, L=3, m=0, giving dd=146/31=4
        /// and dm=146%31+1=23, that is April 23.
        /// </summary>
        private static DateTime Wielkanoc(int rok)
        {
            int a = rok % 19;
            int b = rok / 100;
            int c = rok % 100;
            int d = b / 4;
            int e = b % 4;
            int f = (b + 8) / 25;
            int g = (b - f + 1) / 3;
            int h = (19 * a + b - d - g + 15) % 30;
            int i = c / 4;
            int k = c % 4;
            int L = (32 + 2 * e + 2 * i - h - k) % 7;
            int m = (a + 11 * h + 22 * L) / 451;
            int dd = (h + L - 7 * m + 114) / 31;
            int dm = (h + L - 7 * m + 114) % 31 + 1;

            return new DateTime(rok, dd, dm);
        }

        public static bool Swieto(DateTime data)
        {
            // Easter is recomputed on every call for the year of the given date.
            DateTime wielkanoc = Wielkanoc(data.Year);

            // Because && binds tighter than ||, each line is its own alternative, so the year
            // condition applies only to December 24; the last four lines are offsets from Easter
            // Sunday.
            return (data.Month == 1 && data.Day == 1 ||                                     // Nowy Rok                             1 stycznia
                    data.Month == 1 && data.Day == 6 ||                                     // Święto Trzech Króli                  6 stycznia
                    data.Month == 5 && data.Day == 1 ||                                     // Święto Pracy                         1 maja
                    data.Month == 5 && data.Day == 3 ||                                     // Święto Narodowe Trzeciego Maja       3 maja
                    data.Month == 8 && data.Day == 15 ||                                    // Uroczystość Wniebowzięcia NMP        15 sierpnia
                    data.Month == 11 && data.Day == 1 ||                                    // Wszystkich Świętych                  1 listopada
                    data.Month == 11 && data.Day == 11 ||                                   // Święto Odzyskania Niepodległości     11 listopada
                    data.Month == 12 && data.Day == 24 && data.Year >=2025 ||               // Wigilia od 2025                      24 grudnia
                    data.Month == 12 && data.Day == 25 ||                                   // Boże Narodzenie                      25 grudnia
                    data.Month == 12 && data.Day == 26 ||                                   // Boże Narodzenie                      26 grudnia
                    data.Date == wielkanoc.Date ||                                          // Wielkanoc Niedziela                  dzień wolny od pracy na podstawie odrębnych przepisów
                    data.Date == wielkanoc.AddDays(1).Date ||                               // Poniedziałek Wielkanocny             wg dat w danym roku.
                    data.Date == wielkanoc.AddDays(49).Date ||                              // Zielone Świątki                      49 dni po Wielkiej Niedzieli
                    data.Date == wielkanoc.AddDays(60).Date);                               // Boże Ciało                           60 dni po Wielkiej Niedzieli
        }

        /// <summary>
        /// Uses the weekday alone, independent of holidays.
        /// </summary>
        public static bool Weekend(DateTime data)
        {
            return (data.DayOfWeek == DayOfWeek.Saturday || data.DayOfWeek == DayOfWeek.Sunday);
        }

        /// <summary>
        /// Uses only holidays and Saturday/Sunday and ignores any contract schedule; DzienWolny
        /// below is its exact negation.
        /// </summary>
        public static bool DzienRoboczy(DateTime data)
        {
            return (!Swieto(data) && !Weekend(data));
        }

        public static bool DzienWolny(DateTime data)
        {
            return !(DzienRoboczy(data));
        }

        /// <summary>
        /// Daily norm in hours is ETAT * (PELEN_ETAT + PELEN_ETAT_MIN/60) / ETAT_PRZEZ; with
        /// ETAT=1, ETAT_PRZEZ=2, PELEN_ETAT=8 and PELEN_ETAT_MIN=0 it gives 1*8/2 = 4. When
        /// ETAT_PRZEZ is 0 it returns 0 rather than dividing.
        /// </summary>
        public static decimal NormatywnaLiczbaGodzinCzasuPracy(DataRow umowa)
        {
            if (Utils.ToDecimal(umowa["ETAT_PRZEZ"]) != 0)
                return Utils.ToDecimal(umowa["ETAT"]) * ((Utils.ToDecimal(umowa["PELEN_ETAT"]) * 60 + Utils.ToDecimal(umowa["PELEN_ETAT_MIN"])) / 60) / Utils.ToDecimal(umowa["ETAT_PRZEZ"]);
            else
                return 0;
        }

        /// <summary>
        /// Checks every day of the month and counts those that are both Saturday and a holiday.
        /// </summary>
        public static int LiczbaSwiatWSobote(int rok, int miesiac)
        {
            int ilosc = 0;

            for (int dzien = 1; dzien <= DateTime.DaysInMonth(rok, miesiac); dzien++)
            {
                DateTime data = new DateTime(rok, miesiac, dzien);

                if (data.DayOfWeek == DayOfWeek.Saturday && KalendarzPracy.Swieto(data))
                    ilosc++;
            }

            return ilosc;
        }

        /// <summary>
        /// Reads the planned start, end and duration for the weekday of data from the contract's
        /// per-day columns. It returns true only when the planned hours or minutes are above zero;
        /// weekends count as workdays if the schedule gives them time. Hour and minute columns must
        /// be in DateTime range (0-23, 0-59), or the constructor throws.
        /// </summary>
        public static bool DzienRoboczyWedlugHarmonogramu(DataRow umowa, DateTime data, out DateTime poczatek, out DateTime koniec, out int godziny, out int minuty)
        {
            // Midnight and zeros are the outputs whenever data is a holiday.
            poczatek = new DateTime(data.Year, data.Month, data.Day, 0, 0, 0);
            koniec = new DateTime(data.Year, data.Month, data.Day, 0, 0, 0);
            godziny = 0;
            minuty = 0;

            if (!KalendarzPracy.Swieto(data))
            {
                switch (data.DayOfWeek)
                {
                    case DayOfWeek.Monday:

                        poczatek = new DateTime(data.Year, data.Month, data.Day, Utils.ToInt(umowa["GODZINY_PONIEDZIALEK_START_G"]), Utils.ToInt(umowa["GODZINY_PONIEDZIALEK_START_M"]), 0);
                        koniec = new DateTime(data.Year, data.Month, data.Day, Utils.ToInt(umowa["GODZINY_PONIEDZIALEK_KONIEC_G"]), Utils.ToInt(umowa["GODZINY_PONIEDZIALEK_KONIEC_M"]), 0);
                        godziny = Utils.ToInt(umowa["HARMONOGRAM_PONIEDZIALEK_G"]);
                        minuty = Utils.ToInt(umowa["HARMONOGRAM_PONIEDZIALEK_M"]);

                        break;

                    case DayOfWeek.Tuesday:

                        poczatek = new DateTime(data.Year, data.Month, data.Day, Utils.ToInt(umowa["GODZINY_WTOREK_START_G"]), Utils.ToInt(umowa["GODZINY_WTOREK_START_M"]), 0);
                        koniec = new DateTime(data.Year, data.Month, data.Day, Utils.ToInt(umowa["GODZINY_WTOREK_KONIEC_G"]), Utils.ToInt(umowa["GODZINY_WTOREK_KONIEC_M"]), 0);
                        godziny = Utils.ToInt(umowa["HARMONOGRAM_WTOREK_G"]);
                        minuty = Utils.ToInt(umowa["HARMONOGRAM_WTOREK_M"]);

                        break;

                    case DayOfWeek.Wednesday:

                        poczatek = new DateTime(data.Year, data.Month, data.Day, Utils.ToInt(umowa["GODZINY_SRODA_START_G"]), Utils.ToInt(umowa["GODZINY_SRODA_START_M"]), 0);
                        koniec = new DateTime(data.Year, data.Month, data.Day, Utils.ToInt(umowa["GODZINY_SRODA_KONIEC_G"]), Utils.ToInt(umowa["GODZINY_SRODA_KONIEC_M"]), 0);
                        godziny = Utils.ToInt(umowa["HARMONOGRAM_SRODA_G"]);
                        minuty = Utils.ToInt(umowa["HARMONOGRAM_SRODA_M"]);

                        break;
                    case DayOfWeek.Thursday:

                        poczatek = new DateTime(data.Year, data.Month, data.Day, Utils.ToInt(umowa["GODZINY_CZWARTEK_START_G"]), Utils.ToInt(umowa["GODZINY_CZWARTEK_START_M"]), 0);
                        koniec = new DateTime(data.Year, data.Month, data.Day, Utils.ToInt(umowa["GODZINY_CZWARTEK_KONIEC_G"]), Utils.ToInt(umowa["GODZINY_CZWARTEK_KONIEC_M"]), 0);
                        godziny = Utils.ToInt(umowa["HARMONOGRAM_CZWARTEK_G"]);
                        minuty = Utils.ToInt(umowa["HARMONOGRAM_CZWARTEK_M"]);

                        break;
                    case DayOfWeek.Friday:

                        poczatek = new DateTime(data.Year, data.Month, data.Day, Utils.ToInt(umowa["GODZINY_PIATEK_START_G"]), Utils.ToInt(umowa["GODZINY_PIATEK_START_M"]), 0);
                        koniec = new DateTime(data.Year, data.Month, data.Day, Utils.ToInt(umowa["GODZINY_PIATEK_KONIEC_G"]), Utils.ToInt(umowa["GODZINY_PIATEK_KONIEC_M"]), 0);
                        godziny = Utils.ToInt(umowa["HARMONOGRAM_PIATEK_G"]);
                        minuty = Utils.ToInt(umowa["HARMONOGRAM_PIATEK_M"]);

                        break;
                    case DayOfWeek.Saturday:

                        poczatek = new DateTime(data.Year, data.Month, data.Day, Utils.ToInt(umowa["GODZINY_SOBOTA_START_G"]), Utils.ToInt(umowa["GODZINY_SOBOTA_START_M"]), 0);
                        koniec = new DateTime(data.Year, data.Month, data.Day, Utils.ToInt(umowa["GODZINY_SOBOTA_KONIEC_G"]), Utils.ToInt(umowa["GODZINY_SOBOTA_KONIEC_M"]), 0);
                        godziny = Utils.ToInt(umowa["HARMONOGRAM_SOBOTA_G"]);
                        minuty = Utils.ToInt(umowa["HARMONOGRAM_SOBOTA_M"]);

                        break;
                    case DayOfWeek.Sunday:

                        poczatek = new DateTime(data.Year, data.Month, data.Day, Utils.ToInt(umowa["GODZINY_NIEDZIELA_START_G"]), Utils.ToInt(umowa["GODZINY_NIEDZIELA_START_M"]), 0);
                        koniec = new DateTime(data.Year, data.Month, data.Day, Utils.ToInt(umowa["GODZINY_NIEDZIELA_KONIEC_G"]), Utils.ToInt(umowa["GODZINY_NIEDZIELA_KONIEC_M"]), 0);
                        godziny = Utils.ToInt(umowa["HARMONOGRAM_NIEDZIELA_G"]);
                        minuty = Utils.ToInt(umowa["HARMONOGRAM_NIEDZIELA_M"]);

                        break;
                }

                // The result rests on the planned duration alone, so 0 hours and 30 minutes counts
                // as a working day, even when start equals end.
                return ((godziny > 0) || (minuty > 0));
            }

            return false;
        }

        /// <summary>
        /// Convenience overload for callers that need only the yes/no answer; the schedule outputs
        /// are discarded.
        /// </summary>
        public static bool DzienRoboczyWedlugHarmonogramu(DataRow umowa, DateTime data)
        {
            DateTime poczatek;
            DateTime koniec;
            int godziny;
            int minuty;

            return DzienRoboczyWedlugHarmonogramu(umowa, data, out poczatek, out koniec, out godziny, out minuty);
        }

        #endregion gettery i settery
    }
}
