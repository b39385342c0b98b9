/*
 * Shows how many day rows fall under each absence type for the attendance list given by FilterId,
 * then appends one computed row with the remaining leave days. The constructor sets up grouped SQL
 * over NIEOBECNOSC and OBECNOSC_DZIEN, sorted by PRIORYTET. Open sets the title, lets the base
 * load the table and then adds the extra row. The remaining-leave figure counts used days across
 * the whole chain of contracts linked by annexes, which PowiazaneUmowy finds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Galnevex.Library;

namespace TalroVia.KadryPlace
{
    public class GridPodsumowanieNieobecnosci : Grid
    {
        public GridPodsumowanieNieobecnosci()
        {
            TableName = "OBECNOSC_DZIEN";
            Title = "Podsumowanie nieobecności i urlopów";
            ImageFileName = "obecnosci.png";
            SortLocked = true;
            AddColumn("Rodzaj nieobecności", "NAZWA", GridColumnType.Text);
            AddColumn("Liczba dni", "ILOSC", GridColumnType.Number);

            // Each absence type forms one group, and COUNT(*) gives the number of rows in that
            // group.
            SQL.AppendLine("SELECT");
            SQL.AppendLine(DataFunctions.Alias("NIEOBECNOSC") + ".ID_NIEOBECNOSC, " + DataFunctions.Alias("NIEOBECNOSC") + ".NAZWA, COUNT(*) AS ILOSC");
            SQL.AppendLine("FROM NIEOBECNOSC " + DataFunctions.Alias("NIEOBECNOSC"));
            SQL.AppendLine("LEFT OUTER JOIN OBECNOSC_DZIEN " + DataFunctions.Alias("OBECNOSC_DZIEN") + " ON " + DataFunctions.Alias("OBECNOSC_DZIEN") + ".ID_NIEOBECNOSC = " + DataFunctions.Alias("NIEOBECNOSC") + ".ID_NIEOBECNOSC");
            // The grouping keys must cover the non-aggregate columns in the SELECT and the sort column.
            GroupBy = DataFunctions.Alias("NIEOBECNOSC") + ".ID_NIEOBECNOSC, " + DataFunctions.Alias("NIEOBECNOSC") + ".NAZWA, " + DataFunctions.Alias("NIEOBECNOSC") + ".PRIORYTET";
            SortColumn = DataFunctions.Alias("NIEOBECNOSC") + ".PRIORYTET";
            IsInsert = false;
            IsDelete = false;
            IsUpdate = false;
            IsPaste = false;
            IsPrint = true;
            IsViewSummary = false;
        }

        public override void Open()
        {
            System.Data.DataRow dr = DataBase.TopSelect("P.NAZWISKO, P.IMIE", "(OBECNOSC O LEFT OUTER JOIN UMOWA U ON U.ID_UMOWA = O.ID_UMOWA) LEFT OUTER JOIN PRACOWNIK P ON P.ID_PRACOWNIK = U.ID_PRACOWNIK", "O.ID_OBECNOSC = " + FilterId);

            if (dr != null)
                Title = "Podsumowanie nieobecności i urlopów - " + dr["NAZWISKO"] + " " + dr["IMIE"];

            // DodajPozostalyUrlop has to run after base.Open, because it appends to the DataTable
            // that this call fills.
            base.Open();

            DodajPozostalyUrlop();
        }

        private void DodajPozostalyUrlop()
        {
            // Reads the year, contract, employee and annual leave entitlement for the list. If any
            // of the first three is zero, the method ends without adding a row.
            System.Data.DataRow dr = DataBase.TopSelect("O.ROK, O.ID_UMOWA, U.ID_PRACOWNIK, U.ILOSC_DNI_URLOPU", "OBECNOSC O LEFT OUTER JOIN UMOWA U ON U.ID_UMOWA = O.ID_UMOWA", "O.ID_OBECNOSC = " + FilterId);

            if (dr == null)
                return;

            long idUmowa = Utils.ToLong(dr["ID_UMOWA"]);
            long idPracownik = Utils.ToLong(dr["ID_PRACOWNIK"]);
            int rok = Utils.ToInt(dr["ROK"]);

            if (idUmowa == 0 || idPracownik == 0 || rok == 0)
                return;

            // The set always contains idUmowa, so the joined text is never empty and the IN clause
            // below stays well formed.
            HashSet<long> powiazaneUmowy = PowiazaneUmowy(idPracownik, idUmowa);
            string powiazaneUmowyWPostaciTekstu = String.Join(",", powiazaneUmowy);

            const int idNieobecnosciUrlopWypoczynkowy = 3;
            const int idNieobecnosciUrlopNaZadanie = 18;

            // Counts day rows of the given year whose absence id is one of the two constants,
            // across every linked contract. Leave taken under an earlier annexed contract
            // therefore also reduces the remainder.
            int ilosc = Utils.ToInt(DataBase.SimpleSelect("COUNT(*)", "OBECNOSC_DZIEN OD LEFT OUTER JOIN OBECNOSC O ON O.ID_OBECNOSC = OD.ID_OBECNOSC",
                "O.ID_UMOWA IN (" + powiazaneUmowyWPostaciTekstu + ") AND OD.ROK = " + rok + " AND OD.ID_NIEOBECNOSC IN (" + idNieobecnosciUrlopWypoczynkowy + ", " + idNieobecnosciUrlopNaZadanie + ")"));

            System.Data.DataRow tmpRow = DataTable.NewRow();
            tmpRow["NAZWA"] = "Pozostała liczba dni urlopu do wykorzystania";
            // The remainder is the entitlement minus the counted days, e.g. 26 - 10 = 16. It is
            // negative when more days were counted than were granted.
            tmpRow["ILOSC"] = Utils.ToInt(dr["ILOSC_DNI_URLOPU"]) - ilosc;
            DataTable.Rows.Add(tmpRow);
        }

        /// <summary>
        /// Collects the employee's contracts connected to idUmowa through ID_UMOWA_ANEKSOWANA in
        /// both directions. Each pass adds a contract that is already known or annexes a known one,
        /// and adds the contract that a known one annexes. Passes repeat until one adds nothing, so
        /// row order does not change the result. Example: 5 annexes 4 and 4 annexes 3, starting at
        /// 5, with rows read in order 3, 4, 5. Pass one adds 4, pass two adds 3 and pass three adds
        /// nothing, giving {5, 4, 3}.
        /// </summary>
        private static HashSet<long> PowiazaneUmowy(long idPracownik, long idUmowa)
        {
            DataTable powiazaneUmowy = DataBase.Select("ID_UMOWA, ID_UMOWA_ANEKSOWANA", "UMOWA", "ID_PRACOWNIK = " + idPracownik);

            HashSet<long> rozpatrzoneUmowy = new HashSet<long>() {idUmowa};

            bool szukajDalej;
            do
            {
                szukajDalej = false;

                foreach (DataRow powiazanaUmowa in powiazaneUmowy.Rows)
                {
                    long idPowiazanaUmowa = Utils.ToLong(powiazanaUmowa["ID_UMOWA"]);
                    long idAneksowanaUmowa = Utils.ToLong(powiazanaUmowa["ID_UMOWA_ANEKSOWANA"]);

                    if (rozpatrzoneUmowy.Contains(idPowiazanaUmowa) || rozpatrzoneUmowy.Contains(idAneksowanaUmowa))
                    {
                        if (rozpatrzoneUmowy.Add(idPowiazanaUmowa))
                            szukajDalej = true;
                    }

                    // Zero means there is no annexed contract, so zero is never added here.
                    if (idAneksowanaUmowa != 0 && rozpatrzoneUmowy.Contains(idPowiazanaUmowa))
                    {
                        if (rozpatrzoneUmowy.Add(idAneksowanaUmowa))
                            szukajDalej = true;
                    }
                }
            } while (szukajDalej);

            return rozpatrzoneUmowy;
        }
    }
}
