/*
 * Rebuilds one monthly attendance record (OBECNOSC) from its daily rows (OBECNOSC_DZIEN). It sums
 * actual and per-category minutes and the normative minutes and days. It zeroes and recounts the
 * per-absence-type columns, then posts the row. For employment-type contracts it subtracts the
 * norm of Saturday holidays not offset by a day off taken on a scheduled workday. The private
 * helpers convert between minutes and _G/_M (hours/minutes) column pairs and skip columns the
 * table lacks.
 */
using System;
using System.Data;
using System.Linq;
using Galnevex.Library;

namespace TalroVia.KadryPlace
{
    public static class ObecnoscHelper
    {
        public static void RecalkulujObecnosc(long idObecnosc)
        {
            // If the attendance row or its contract is missing, the method returns without writing
            // anything.
            DataRow obecnoscDataRow = DataBase.TopSelect("*", "OBECNOSC", $"ID_OBECNOSC = {idObecnosc}", "", "");
            
            if (obecnoscDataRow == null)
                return;

            DataRow umowa = DataBase.TopSelect("*", "UMOWA", $"ID_UMOWA = {obecnoscDataRow["ID_UMOWA"]}", "", "");

            if (umowa == null)
                return;

            // Days are ordered by DATA and left-joined to the absence type, so days without an
            // absence keep null IDENTYFIKATOR and WSPOLNY.
            DataTable obecnoscDataTable = DataBase.Select("OD.*, N.IDENTYFIKATOR, N.WSPOLNY", "OBECNOSC_DZIEN OD LEFT OUTER JOIN NIEOBECNOSC N ON N.ID_NIEOBECNOSC = OD.ID_NIEOBECNOSC", $"OD.ID_OBECNOSC = {idObecnosc}", "OD.DATA", "", 0, 0);

            int ilosc = SumaMinut(obecnoscDataTable, "ILOSC_FAKTYCZNA");
            int normatywnaIlosc = SumaMinutNormatywnych(obecnoscDataTable);
            int normatywnaIloscDni = 0;
            int liczbaSwiat = 0;

            if (Umowa.Praca(umowa["ID_ZATRUDNIENIE"]))
            {
                // The month comes from the first day's date; with no days it falls back to the
                // header's ROK and MIESIAC.
                DateTime dataObecnosci = obecnoscDataTable.Rows.Count > 0 ? Utils.ToDate(obecnoscDataTable.Rows[0]["DATA"]) : new DateTime(Utils.ToInt(obecnoscDataRow["ROK"]), Utils.ToInt(obecnoscDataRow["MIESIAC"]), 1);
                int liczbaSwiatWSobote = KalendarzPracy.LiczbaSwiatWSobote(dataObecnosci.Year, dataObecnosci.Month);

                // With 2 Saturday holidays and 1 day off for a Saturday taken on a scheduled
                // workday, liczbaSwiat is 1; Math.Max keeps it from going below 0.
                liczbaSwiat = Math.Max(0, liczbaSwiatWSobote - LiczbaRoboczychDniWolnychZaSobote(obecnoscDataTable, umowa));
            }

            obecnoscDataRow.BeginEdit();
            obecnoscDataRow["ILOSC_FAKTYCZNA_G"] = ilosc / 60;
            obecnoscDataRow["ILOSC_FAKTYCZNA_M"] = ilosc % 60;
            obecnoscDataRow["ILOSC_CALKOWITA_G"] = ilosc / 60;
            obecnoscDataRow["ILOSC_CALKOWITA_M"] = ilosc % 60;
            // UstawMinuty writes a total only into _G/_M columns that exist in the attendance
            // table.
            UstawMinuty(obecnoscDataRow, "NADGODZINY50", SumaMinut(obecnoscDataTable, "NADGODZINY50"));
            UstawMinuty(obecnoscDataRow, "NADGODZINY100", SumaMinut(obecnoscDataTable, "NADGODZINY100"));
            UstawMinuty(obecnoscDataRow, "SWIETA", SumaMinut(obecnoscDataTable, "SWIETA"));
            UstawMinuty(obecnoscDataRow, "DNI_WOLNE", SumaMinut(obecnoscDataTable, "DNI_WOLNE"));
            UstawMinuty(obecnoscDataRow, "NOCKI", SumaMinut(obecnoscDataTable, "NOCKI"));
            UstawMinuty(obecnoscDataRow, "DUZYR", SumaMinut(obecnoscDataTable, "DUZYR"));
            UstawMinuty(obecnoscDataRow, "MLODOCIANY", SumaMinut(obecnoscDataTable, "MLODOCIANY"));
            UstawMinuty(obecnoscDataRow, "INNE", SumaMinut(obecnoscDataTable, "INNE"));
            UstawMinuty(obecnoscDataRow, "PRZERWA", SumaMinut(obecnoscDataTable, "PRZERWA"));
            UstawMinuty(obecnoscDataRow, "PLATNA_OPIEKA_DZIECKO", SumaMinut(obecnoscDataTable, "PLATNA_OPIEKA_DZIECKO"));
            UstawMinuty(obecnoscDataRow, "SILA_WYZSZA", SumaMinut(obecnoscDataTable, "SILA_WYZSZA"));

            // Every column named by any absence type is reset before counting, so repeated
            // recalculations do not add to old counts.
            foreach (DataRow nieobecnoscDataRow in DataBase.Select("IDENTYFIKATOR, WSPOLNY", "NIEOBECNOSC", "", "", "", 0, 0).Rows)
            {
                ZerujKolumne(obecnoscDataRow, nieobecnoscDataRow["IDENTYFIKATOR"].ToString());
                ZerujKolumne(obecnoscDataRow, nieobecnoscDataRow["WSPOLNY"].ToString());
            }

            ZerujKolumne(obecnoscDataRow, "NIEZDOLNOSC_ROBOCZE");

            foreach (DataRow obecnoscDzienDataRow in obecnoscDataTable.Rows)
            {
                DateTime data = Utils.ToDate(obecnoscDzienDataRow["DATA"]);

                // A day counts toward the normative days when its absence is not a day off and the
                // schedule plans time for it.
                if (!RodzajNieobecnosci.DzienWolnyOdPracy(obecnoscDzienDataRow["ID_NIEOBECNOSC"]) && KalendarzPracy.DzienRoboczyWedlugHarmonogramu(umowa, data, out DateTime poczatek, out DateTime koniec, out int godziny, out int minuty) && (godziny > 0 || minuty > 0))
                    normatywnaIloscDni++;

                // Each day adds one to the columns named by its absence type; a null join value
                // becomes an empty string and is skipped.
                ZwiekszKolumne(obecnoscDataRow, obecnoscDzienDataRow["IDENTYFIKATOR"].ToString());
                ZwiekszKolumne(obecnoscDataRow, obecnoscDzienDataRow["WSPOLNY"].ToString());

                // Sick days that fall on scheduled workdays are also counted in
                // NIEZDOLNOSC_ROBOCZE.
                if (obecnoscDzienDataRow["WSPOLNY"].ToString() == "CHOROBOWE")
                {
                    if (KalendarzPracy.DzienRoboczyWedlugHarmonogramu(umowa, data))
                        ZwiekszKolumne(obecnoscDataRow, "NIEZDOLNOSC_ROBOCZE");
                }
            }

            if (liczbaSwiat > 0)
            {
                // With a daily norm of 8 hours and liczbaSwiat 1, 480 minutes and 1 day are
                // removed, and both results are floored at 0.
                int normatywnaIloscSwiat = (int) Math.Round(KalendarzPracy.NormatywnaLiczbaGodzinCzasuPracy(umowa) * 60 * liczbaSwiat, MidpointRounding.AwayFromZero);

                normatywnaIlosc = Math.Max(0, normatywnaIlosc - normatywnaIloscSwiat);
                normatywnaIloscDni = Math.Max(0, normatywnaIloscDni - liczbaSwiat);
            }

            obecnoscDataRow["ILOSC_NORMATYWNA_G"] = normatywnaIlosc / 60;
            obecnoscDataRow["ILOSC_NORMATYWNA_M"] = normatywnaIlosc % 60;
            obecnoscDataRow["NORMATYWNA_ILOSC_DNI"] = normatywnaIloscDni;

            DataBase.Post(obecnoscDataRow);
        }
        
        /// <summary>
        /// Adds pole_G*60 + pole_M over all days; 1 h 30 plus 0 h 45 gives 135 minutes.
        /// </summary>
        private static int SumaMinut(DataTable dni, string pole)
        {
            int minuty = 0;

            foreach (DataRow dzien in dni.Rows)
                minuty = minuty + Utils.ToInt(dzien[$"{pole}_G"]) * 60 + Utils.ToInt(dzien[$"{pole}_M"]);

            return minuty;
        }

        /// <summary>
        /// Days whose absence type is a day off add nothing to the normative total.
        /// </summary>
        private static int SumaMinutNormatywnych(DataTable dni)
        {
            int minuty = 0;

            foreach (DataRow dzien in dni.Rows)
            {
                if (!RodzajNieobecnosci.DzienWolnyOdPracy(dzien["ID_NIEOBECNOSC"]))
                    minuty = minuty + Utils.ToInt(dzien["ILOSC_NORMATYWNA_G"]) * 60 + Utils.ToInt(dzien["ILOSC_NORMATYWNA_M"]);
            }

            return  minuty;
        }

        /// <summary>
        /// Counts days marked with the day-off-for-Saturday absence only when the contract schedule
        /// plans work on that date.
        /// </summary>
        private static int LiczbaRoboczychDniWolnychZaSobote(DataTable dni, DataRow umowa)
        {
            int liczba = 0;

            foreach (DataRow dzien in dni.Rows)
            {
                DateTime data = Utils.ToDate(dzien["DATA"]);

                if (Utils.ToInt(dzien["ID_NIEOBECNOSC"]) == RodzajNieobecnosci.DzienWolnyZaSobote && KalendarzPracy.DzienRoboczyWedlugHarmonogramu(umowa, data))
                    liczba++;
            }

            return liczba;
        }

        /// <summary>
        /// Splits minutes into hours and remainder, so 135 becomes 2 and 15.
        /// </summary>
        private static void UstawMinuty(DataRow dataRow, string pole, int minuty)
        {
            if (dataRow.Table.Columns.Contains($"{pole}_G"))
                dataRow[$"{pole}_G"] = minuty / 60;

            if (dataRow.Table.Columns.Contains($"{pole}_M"))
                dataRow[$"{pole}_M"] = minuty % 60;
        }

        private static void ZerujKolumne(DataRow dataRow, string kolumna)
        {
            if (!string.IsNullOrEmpty(kolumna))
            {
                if (dataRow.Table.Columns.Contains(kolumna))
                    dataRow[kolumna] = 0;
            }
        }

        /// <summary>
        /// Adds one to the column's current value; empty names and columns the table lacks are
        /// ignored.
        /// </summary>
        private static void ZwiekszKolumne(DataRow dataRow, string kolumna)
        {
            if (!string.IsNullOrEmpty(kolumna))
            {
                if (dataRow.Table.Columns.Contains(kolumna))
                    dataRow[kolumna] = Utils.ToInt(dataRow[kolumna]) + 1;
            }
        }
    }
}
