/*
 * Posts one summary entry per payroll month into the ledger's KSIEGA table, or removes it, and
 * records the month's state in MIESIAC.ZAKSIEGOWANY. Zaksieguj checks the ledger connection and
 * ledger form, works out the posting date and refuses closed periods. It then updates this month's
 * entry of kind 50, or inserts one with the next LP, fills it from the month's summed payouts,
 * posts it and sets status 1. Wyksieguj deletes the matching entries and sets status 2. Both turn
 * any exception into Blad.
 */
using System;
using System.Data;
using System.Text;
using Galnevex.Library;
using TalroVia.Rachunek;

namespace TalroVia.KadryPlace
{
    public static class KsiegowanieListPlac
    {
        /// <summary>
        /// The three values stored in MIESIAC.ZAKSIEGOWANY, written by UstawStatus and read by
        /// Status.
        /// </summary>
        public const int Niezaksiegowany = 0;
        public const int Zaksiegowany = 1;
        public const int Wyksiegowany = 2;

        /// <summary>
        /// Entry kind used both to fill RODZAJ and by WarunekWpisu to find the month's payroll
        /// entry, so both must keep the same value.
        /// </summary>
        private const int RodzajListyPlac = 50;

        public static int Status(int rok, int miesiac)
        {
            // Reads the ZAKSIEGOWANY column of the MIESIAC row for this year and month, converted
            // through Utils.ToInt.
            return Utils.ToInt(DataBase.SimpleSelect("ZAKSIEGOWANY", "MIESIAC", String.Format("ROK = {0} AND MIESIAC = {1}", rok, miesiac), "", ""));
        }

        public static void ZaksiegujAutomatycznie(int rok, int miesiac)
        {
            if (!Settings.ReadBool("Ksiegowanie", "Integracja", false)) return;
            if (!AutomatyczneKsiegowanie()) return;

            int status = Status(rok, miesiac);
            // Only months that are unposted (0) or already posted (1) go on. Posting a posted
            // month again updates its entry with current sums. A month that was unposted on
            // purpose (2) is never reposted automatically.
            if (status != Niezaksiegowany && status != Zaksiegowany) return;

            Zaksieguj(rok, miesiac);
        }

        public static KsiegowanieStatusOperacji Zaksieguj(int rok, int miesiac)
        {
            try
            {
                if (!Rachunek.Ksiegowanie.JestPolaczenie) return KsiegowanieStatusOperacji.BrakPolaczenia;
                if (!Rachunek.Ksiegowanie.JestKsiega()) return KsiegowanieStatusOperacji.NiewlasciwaFormaKsiegowa;

                var data = DataKsiegowania(rok, miesiac);
                if (OkresZamkniety(data)) return KsiegowanieStatusOperacji.OkresZamkniety;

                // An existing entry of kind 50 dated in the same month is edited in place, so
                // posting twice does not add a second entry.
                var row = Rachunek.Ksiegowanie.ksiegowosc.TopSelect("*", "KSIEGA", WarunekWpisu(data), "", "");
                if (row == null)
                {
                    row = Rachunek.Ksiegowanie.ksiegowosc.Insert("KSIEGA", null);
                    // Numbering runs per month of DATA_UJECIA across all entry kinds. With a
                    // highest LP of 7, the new entry gets 8.
                    Ustaw(row, "LP", MaxLP(data) + 1);
                }
                else
                    row.BeginEdit();

                // Sums are taken for the posting date's month, not the payroll month. When
                // WyplataMiesiacPracy is off, payouts dated in the following month are summed.
                var suma = Sumy(data);
                decimal brutto = Wartosc(suma, "BRUTTO");
                decimal calkowity = Wartosc(suma, "CALKOWITY_KOSZT");

                Ustaw(row, "NUMER", String.Format("Lista płac za {0} {1}", Utils.ToMonthString(miesiac), rok));
                Ustaw(row, "RODZAJ", RodzajListyPlac);
                Ustaw(row, "RODZAJ_ZDARZENIA", 1);
                Ustaw(row, "NIEUWZGLEDNIAJ_ZDROWOTNE", false);
                Ustaw(row, "INWENTARYZACJA", false);
                Ustaw(row, "DATA", data);
                Ustaw(row, "DATA_UJECIA", data);
                Ustaw(row, "NIP", Settings.ReadString("DaneFirmy", "NIP", ""));
                Ustaw(row, "SPRZEDAZ", 0.00m);
                Ustaw(row, "SPRZEDAZ_INNE", 0.00m);
                Ustaw(row, "RAZEM_PRZYCHOD", 0.00m);
                Ustaw(row, "ZAKUP", 0.00m);
                Ustaw(row, "ZAKUP_KOSZTY", 0.00m);
                Ustaw(row, "WYNAGRODZENIA", brutto);
                // WYDATKI holds the employer cost above gross pay. With CALKOWITY_KOSZT 12000 and
                // BRUTTO 10000, WYNAGRODZENIA is 10000, WYDATKI 2000 and RAZEM_WYDATKI 12000.
                Ustaw(row, "WYDATKI", calkowity - brutto);
                Ustaw(row, "RAZEM_WYDATKI", calkowity);
                Ustaw(row, "WYDATKI_INNE", 0.00m);
                Ustaw(row, "BADANIA_KOSZT", 0.00m);
                Ustaw(row, "FIRMA", Settings.ReadString("DaneFirmy", "NazwaFirmy", ""));
                Ustaw(row, "ADRES", AdresFirmy());
                Ustaw(row, "OPIS", "Wynagrodzenia pracowników");

                Rachunek.Ksiegowanie.ksiegowosc.Post(row);
                // The status is set only after Post returns. If Post throws, the catch returns
                // Blad and MIESIAC keeps its old status.
                UstawStatus(rok, miesiac, Zaksiegowany);
                return KsiegowanieStatusOperacji.Zaksiegowano;
            }
            catch (Exception)
            {
                return KsiegowanieStatusOperacji.Blad;
            }
        }

        public static KsiegowanieStatusOperacji Wyksieguj(int rok, int miesiac)
        {
            try
            {
                if (!Rachunek.Ksiegowanie.JestPolaczenie) return KsiegowanieStatusOperacji.BrakPolaczenia;
                if (!Rachunek.Ksiegowanie.JestKsiega()) return KsiegowanieStatusOperacji.NiewlasciwaFormaKsiegowa;

                var data = DataKsiegowania(rok, miesiac);
                if (OkresZamkniety(data)) return KsiegowanieStatusOperacji.OkresZamkniety;

                // Removes every entry of kind 50 whose DATA_UJECIA falls in the posting month.
                Rachunek.Ksiegowanie.ksiegowosc.Delete("KSIEGA", WarunekWpisu(data));
                UstawStatus(rok, miesiac, Wyksiegowany);
                return KsiegowanieStatusOperacji.Wyksiegowano;
            }
            catch (Exception)
            {
                return KsiegowanieStatusOperacji.Blad;
            }
        }

        /// <summary>
        /// If the correctly spelled key holds any non-empty string, it decides. Otherwise the key
        /// spelled AutomatycznaKsiegowanie is read. Both default to true.
        /// </summary>
        private static bool AutomatyczneKsiegowanie()
        {
            if (Settings.ReadString("Ksiegowanie", "AutomatyczneKsiegowanie", "") != "")
                return Settings.ReadBool("Ksiegowanie", "AutomatyczneKsiegowanie", true);

            return Settings.ReadBool("Ksiegowanie", "AutomatycznaKsiegowanie", true);
        }

        private static DateTime DataKsiegowania(int rok, int miesiac)
        {
            // Takes the last day of the payroll month, or of the next month when wages are not
            // paid in the month worked. For month 12 the setting being off rolls the date into
            // January of the next year.
            DateTime data = new DateTime(rok, miesiac, 1);
            if (!Settings.ReadBool("Preferencje", "WyplataMiesiacPracy", true))
                data = data.AddMonths(1);

            return data.AddMonths(1).AddDays(-1);
        }

        private static bool OkresZamkniety(DateTime data)
        {
            // A configured ledger Rodzaj of 0 checks monthly periods, any other value checks
            // quarterly ones. The period counts as closed when an OKRES row with RODZAJ 1 exists
            // for it.
            if (Utils.ToInt(Rachunek.Ksiegowanie.Konfiguracja("Ksiega", "Rodzaj")) == 0)
                return Utils.ToInt(Rachunek.Ksiegowanie.ksiegowosc.SimpleSelect("RODZAJ", "OKRES", String.Format("RODZAJ = 1 AND ROK = {0} AND MIESIAC = {1}", data.Year, data.Month), "", "")) == 1;
            else
                return Utils.ToInt(Rachunek.Ksiegowanie.ksiegowosc.SimpleSelect("RODZAJ", "OKRES", String.Format("RODZAJ = 1 AND ROK = {0} AND KWARTAL = {1}", data.Year, Utils.MonthToQuarter(data.Month)), "", "")) == 1;
        }

        private static int MaxLP(DateTime data)
        {
            return Utils.ToInt(Rachunek.Ksiegowanie.ksiegowosc.SimpleSelect("MAX(LP)", "KSIEGA", String.Format("YEAR(DATA_UJECIA) = {0} AND MONTH(DATA_UJECIA) = {1}", data.Year, data.Month), "", ""));
        }

        private static DataRow Sumy(DateTime data)
        {
            // The LEFT joins bring in the payroll month (M) and the contract (U) of each payout,
            // which the filter from WarunekListyDataWyplaty compares against.
            string table = "(WYPLATA W LEFT OUTER JOIN MIESIAC M ON M.ID_MIESIAC = W.ID_MIESIAC) LEFT OUTER JOIN UMOWA U ON U.ID_UMOWA = W.ID_UMOWA";
            return DataBase.TopSelect("SUM(W.BRUTTO) AS BRUTTO, SUM(W.CALKOWITY_KOSZT) AS CALKOWITY_KOSZT", table, WarunekListyDataWyplaty(data.Year, data.Month), "", "");
        }

        private static string WarunekWpisu(DateTime data)
        {
            return String.Format("RODZAJ = {0} AND YEAR(DATA_UJECIA) = {1} AND MONTH(DATA_UJECIA) = {2}", RodzajListyPlac, data.Year, data.Month);
        }

        /// <summary>
        /// Since AND binds tighter than OR, the filter accepts a payout when four things hold. The
        /// contract has not expired before month M, or has no expiry. The payout is dated in the
        /// given month. The employee is either dismissed no earlier than month M, or has ZWOLNIONY
        /// false or null. Employment started no later than month M.
        /// </summary>
        private static string WarunekListyDataWyplaty(int rok, int miesiac)
        {
            var warunek = new StringBuilder();
            warunek.AppendLine("((");
            warunek.AppendLine("MONTH(U.DATA_WYGASNIECIA) >= M.MIESIAC");
            warunek.AppendLine("AND");
            warunek.AppendLine("YEAR(U.DATA_WYGASNIECIA) = M.ROK");
            warunek.AppendLine("OR");
            warunek.AppendLine("YEAR(U.DATA_WYGASNIECIA) > M.ROK");
            warunek.AppendLine("OR");
            warunek.AppendLine("U.DATA_WYGASNIECIA IS NULL");
            warunek.AppendLine(")");
            warunek.AppendLine("AND");
            warunek.AppendLine("(");
            warunek.AppendLine(String.Format("MONTH(W.DATA) = {0}", miesiac));
            warunek.AppendLine("AND");
            warunek.AppendLine(String.Format("YEAR(W.DATA) = {0}", rok));
            warunek.AppendLine("AND");
            warunek.AppendLine("U.ZWOLNIONY = TRUE");
            warunek.AppendLine("AND");
            warunek.AppendLine("(");
            warunek.AppendLine("MONTH(U.DATA_ZWOLNIENIA) >= M.MIESIAC");
            warunek.AppendLine("AND");
            warunek.AppendLine("YEAR(U.DATA_ZWOLNIENIA) = M.ROK");
            warunek.AppendLine("OR");
            warunek.AppendLine("YEAR(U.DATA_ZWOLNIENIA) > M.ROK");
            warunek.AppendLine(")");
            warunek.AppendLine("OR");
            warunek.AppendLine(String.Format("MONTH(W.DATA) = {0}", miesiac));
            warunek.AppendLine("AND");
            warunek.AppendLine(String.Format("YEAR(W.DATA) = {0}", rok));
            warunek.AppendLine("AND");
            warunek.AppendLine("(U.ZWOLNIONY = FALSE OR U.ZWOLNIONY IS NULL)");
            warunek.AppendLine(")");
            warunek.AppendLine("AND");
            warunek.AppendLine("(");
            warunek.AppendLine("MONTH(U.DATA_ZATRUDNIENIA) <= M.MIESIAC");
            warunek.AppendLine("AND");
            warunek.AppendLine("YEAR(U.DATA_ZATRUDNIENIA) = M.ROK");
            warunek.AppendLine("OR");
            warunek.AppendLine("YEAR(U.DATA_ZATRUDNIENIA) < M.ROK");
            warunek.AppendLine("))");
            return warunek.ToString();
        }

        private static string AdresFirmy()
        {
            // Builds "Kod Miejscowosc, Adres" from company settings. Blank settings leave only the
            // separators.
            return Settings.ReadString("DaneFirmy", "Kod", "") + " " + Settings.ReadString("DaneFirmy", "Miejscowosc", "") + ", " + Settings.ReadString("DaneFirmy", "Adres", "");
        }

        private static decimal Wartosc(DataRow row, string columnName)
        {
            // A missing summary row or column counts as zero, so the entry still posts with zero
            // amounts.
            if (row == null || !row.Table.Columns.Contains(columnName)) return 0.00m;
            return Utils.ToDecimal(row[columnName]);
        }

        private static void Ustaw(DataRow row, string columnName, object value)
        {
            // Columns the ledger table lacks are skipped silently, and null is stored as DBNull.
            if (row.Table.Columns.Contains(columnName))
                row[columnName] = value ?? DBNull.Value;
        }

        private static void UstawStatus(int rok, int miesiac, int status)
        {
            // Touches only the MIESIAC row for this year and month. If there is no such row,
            // nothing changes and no error is raised.
            DataBase.Command(String.Format("UPDATE MIESIAC SET ZAKSIEGOWANY = {0} WHERE ROK = {1} AND MIESIAC = {2}", status, rok, miesiac));
        }
    }
}
