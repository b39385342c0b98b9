/*
 * Prints a leave request for the attendance record whose key is Id. CreateParameters reads that
 * record's employee and year, scans its days to propose a date range and day count, and registers
 * editable parameters in the "WniosekUrlopowy" group. CreatePrint reads those parameters back by
 * the same group and keys and lays out the page from them, so every key added in one method must
 * match the key read in the other. The dane field is loaded in both methods, and CreatePrint
 * reloads it with employee columns only.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using Galnevex.Library;

namespace TalroVia.KadryPlace
{
    public class WydrukWniosekUrlopowy : PrintModule
    {
        /// <summary>
        /// Single row joining the attendance record to its employee; it is replaced in each method,
        /// so its columns depend on which query ran last.
        /// </summary>
        private DataRow dane;

        public WydrukWniosekUrlopowy(PrintManager printManager, Collection<DataRow> dataRows) : base(printManager, dataRows)
        {
        }

        protected override void CreateParameters()
        {
            // Becomes true once the first matching day has set the start date.
            bool nieobecnosci = false;
            
            // The left outer join keeps the attendance row even without a matching employee, and
            // O.ROK is taken here because CreatePrint's query does not select it.
            dane = DataBase.TopSelect(
                "P.*, O.ROK",
                "OBECNOSC O LEFT OUTER JOIN PRACOWNIK P ON P.ID_PRACOWNIK = O.ID_PRACOWNIK",
                $"O.ID_OBECNOSC = {Id}");

            // Ordering by DATA is what makes the first matching day the earliest and the last
            // matching day the latest in the loop below.
            DataTable dataTable = DataBase.Select(
                "*",
                "OBECNOSC_DZIEN",
                $"ID_OBECNOSC = {Id}",
                "DATA");

            // Both dates stay at the current moment when no day matches, so the form then proposes
            // today to today.
            DateTime dataPoczatkowa = DateTime.Now;
            DateTime dataKoncowa = DateTime.Now;
            int count = 0;

            foreach (DataRow dataRow in dataTable.Rows)
            {
                // Days of other absence types are skipped but do not split the range: vacation
                // days on the 1st, 2nd and 4th with another type on the 3rd give a start on the
                // 1st, an end on the 4th and a count of 3.
                if (Utils.ToInt(dataRow["ID_NIEOBECNOSC"]) == RodzajNieobecnosci.UrlopWypoczynkowy)
                {
                    // The first matching day also sets the start; every matching day is counted.
                    if (!nieobecnosci)
                    {
                        dataPoczatkowa = Utils.ToDate(dataRow["DATA"]);
                        nieobecnosci = true;
                    }
                    dataKoncowa = Utils.ToDate(dataRow["DATA"]);
                    count++;
                }
            }

            // Zero is raised to one so the form never proposes zero days when no day matches.
            if (count == 0)
            {
                count = 1;
            }

            // The leave type always defaults to 0, Wypoczynkowy, whatever kind of days were found.
            AddParameter("Rodzaj urlopu", "WniosekUrlopowy", "RODZAJ", new RodzajUrlopu(), 0);
            // The year comes from the attendance record read above. It is registered as a long
            // value, yet CreatePrint reads it with AsInt.
            AddParameter("Rok", "WniosekUrlopowy", "ROK", EditorFieldType.Long, dane["ROK"]);
            // The proposed count only counts matching days, so it can differ from the calendar
            // span between the two dates.
            AddParameter("Liczba dni", "WniosekUrlopowy", "ILOSC_DNI", EditorFieldType.Int, count);
            AddParameter("Od dnia", "WniosekUrlopowy", "DATA_OD", EditorFieldType.Date, dataPoczatkowa);
            AddParameter("Do dnia", "WniosekUrlopowy", "DATA_DO", EditorFieldType.Date, dataKoncowa);
            // The request date defaults to today and is printed next to the employee's town in the
            // header.
            AddParameter("Data wniosku", "WniosekUrlopowy", "DATA_WNIOSKU", EditorFieldType.Date, DateTime.Now);
        }

        public override void CreatePrint()
        {
            BeginDocument();

            // Only P.* is selected here, so ROK no longer exists in dane after this line, and the
            // year is printed from the parameter instead.
            dane = DataBase.TopSelect("P.*", "OBECNOSC O LEFT OUTER JOIN PRACOWNIK P ON P.ID_PRACOWNIK = O.ID_PRACOWNIK", "O.ID_OBECNOSC = " + Id.ToString());

            // With several databases the company name from settings is added to the title, so
            // prints from different companies can be told apart.
            if (License.IsMultiDataBase)
            {
                Title = string.Format(
                    "Wniosek urlopowy - {0} {1} - {2} - {3} - {4}",
                    dane["NAZWISKO"],
                    dane["IMIE"],
                    Utils.ToDateString(GetParameter("WniosekUrlopowy", "DATA_OD").AsDateTime),
                    Utils.ToDateString(GetParameter("WniosekUrlopowy", "DATA_DO").AsDateTime),
                    Settings.ReadString("DaneFirmy", "NazwaFirmy", ""));
            }
            else
            {
                Title = string.Format(
                    "Wniosek urlopowy - {0} {1} - {2} - {3}",
                    dane["NAZWISKO"],
                    dane["IMIE"],
                    Utils.ToDateString(GetParameter("WniosekUrlopowy", "DATA_OD").AsDateTime),
                    Utils.ToDateString(GetParameter("WniosekUrlopowy", "DATA_DO").AsDateTime));
            }

            // The header table is two columns of 50: the employee's details on the left in bold,
            // and the town and request date on the right.
            PrintTable printTableHeader = PrintFunctions.Cross();
            printTableHeader.NewRow();
            printTableHeader.Add(PrintFunctions.Text($"{dane["NAZWISKO"]} {dane["IMIE"]}", 50, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            printTableHeader.Add(PrintFunctions.Text($"{dane["MIEJSCOWOSC"]} dnia {Utils.ToDateString(GetParameter("WniosekUrlopowy", "DATA_WNIOSKU").AsDateTime)}", 50, 0, StringAlignment.Far, true, FontStyle.Regular, 8));

            printTableHeader.NewRow();
            printTableHeader.Add(PrintFunctions.Text($"{dane["ADRES"]}", 50, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            // The empty right-hand cells keep each row at two columns, so the address lines stay
            // aligned under the name.
            printTableHeader.Add(PrintFunctions.Text("", 50, 0, StringAlignment.Far, true, FontStyle.Regular, 8));

            printTableHeader.NewRow();
            printTableHeader.Add(PrintFunctions.Text($"{dane["KOD_POCZTOWY"]} {dane["MIEJSCOWOSC"]}", 50, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            printTableHeader.Add(PrintFunctions.Text("", 50, 0, StringAlignment.Far, true, FontStyle.Regular, 8));

            printTableHeader.Close();

            string rodzajText = "";

            PrintTable printTableInfo = PrintFunctions.Cross();

            printTableInfo.NewRow();

            // Maps the chosen type to the inflected phrase used in the request sentence; a value
            // outside 0 to 8 leaves rodzajText empty.
            int rodzaj = GetParameter("WniosekUrlopowy", "RODZAJ").AsInt;
            switch (rodzaj)
            {
                case RodzajUrlopu.Wypoczynkowy:
                    rodzajText = "wypoczynkowego";
                    break;
                
                case RodzajUrlopu.NaZadanie:
                    rodzajText = "na żądanie";
                    break;
                
                case RodzajUrlopu.Okolicznosciowy:
                    rodzajText = "okolicznościowego";
                    break;
                
                case RodzajUrlopu.Szkoleniowy:
                    rodzajText = "szkoleniowego";
                    break;
                
                case RodzajUrlopu.Macierzynski:
                    rodzajText = "macierzyńskiego";
                    break;
                
                case RodzajUrlopu.Ojcowski:
                    rodzajText = "ojcowskiego";
                    break;
                
                case RodzajUrlopu.Rodzicielski:
                    rodzajText = "rodzicielskiego";
                    break;
                
                case RodzajUrlopu.Wychowawczy:
                    rodzajText = "wychowawczego";
                    break;
                
                case RodzajUrlopu.Bezplatny:
                    rodzajText = "bezpłatnego";
                    break;
            }

            // Every value in the sentence comes from the parameters as the user left them, so
            // dates and day count edited on the form are printed as edited, not recomputed from
            // the days.
            printTableInfo.Add(PrintFunctions.Text($"Proszę o udzielenie urlopu {rodzajText} za rok {GetParameter("WniosekUrlopowy", "ROK").AsInt.ToString()} w liczbie {GetParameter("WniosekUrlopowy", "ILOSC_DNI").AsInt.ToString()} dni od dnia {Utils.ToDateString(GetParameter("WniosekUrlopowy", "DATA_OD").AsDateTime)} do dnia {Utils.ToDateString(GetParameter("WniosekUrlopowy", "DATA_DO").AsDateTime)}.", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 8));

            printTableInfo.Close();
                        
            // An empty first cell pushes the employee's signature line into the right half of the
            // page.
            PrintTable printTableFooter1 = PrintFunctions.Cross();
            printTableFooter1.NewRow();
            printTableFooter1.Add(PrintFunctions.Space());
            printTableFooter1.Add(PrintFunctions.Text("................................................................................................", 50, 0, StringAlignment.Center, true, FontStyle.Regular, 8));
            printTableFooter1.NewRow();
            printTableFooter1.Add(PrintFunctions.Space());
            printTableFooter1.Add(PrintFunctions.Text("podpis pracownika", 50, 0, StringAlignment.Center, true, FontStyle.Regular, 6));
            printTableFooter1.Close();

            // The employer's consent text sits on the left, with the employer's signature line on
            // the right.
            PrintTable printTableFooter2 = PrintFunctions.Cross();
            printTableFooter2.NewRow();
            printTableFooter2.Add(PrintFunctions.Text("Wyrażam zgodę na urlop we wskazanym terminie", 50, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            printTableFooter2.Add(PrintFunctions.Text("................................................................................................", 50, 0, StringAlignment.Center, true, FontStyle.Regular, 8));
            printTableFooter2.NewRow();
            printTableFooter2.Add(PrintFunctions.Space());
            printTableFooter2.Add(PrintFunctions.Text("podpis pracodawcy", 50, 0, StringAlignment.Center, true, FontStyle.Regular, 6));
            printTableFooter2.Close();

            // The order of these calls sets the order on the page, and each Space adds one
            // vertical gap between the blocks.
            PrintManager.Add(printTableHeader);
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Text("WNIOSEK URLOPOWY", 100, 0, StringAlignment.Center, true, FontStyle.Bold, 12));
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(printTableInfo);
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(printTableFooter1);
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(printTableFooter2);

            // Closes the document opened by BeginDocument after all blocks have been added.
            EndDocument();
        }
    }
}
