/*
 * Prints a yearly working-time summary for employees. The year comes from the Wyplaty/Rok setting,
 * and employees are laid out as columns, six per page. CreatePrint first loads two tables into the
 * obecnosci and umowy fields, then builds the pages, so Strona, Godziny and Nieobecnosci rely on
 * that loading having happened. Each page stacks a name row, an hours section and an absence
 * section. Godziny fills the hours rows by summing hour and minute fields over months 1 to 12, and
 * Nieobecnosci fills the absence rows by summing day counts. Zero totals print as a blank cell.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using Galnevex.Library;
using System.Drawing;

namespace TalroVia.KadryPlace
{
    public class WydrukRocznaZbiorczaEwidencjaCzasuPracy : PrintModule
    {
        /// <summary>
        /// Attendance rows for the chosen year, possibly several per employee and month. They are
        /// looked up per cell by the ID_PRACOWNIK_UMOWY alias and MIESIAC.
        /// </summary>
        DataTable obecnosci;
        /// <summary>
        /// Employees, sorted by surname then first name. A row's position (index n - 1) decides the
        /// page and column where that employee appears.
        /// </summary>
        DataTable umowy;

        public WydrukRocznaZbiorczaEwidencjaCzasuPracy(PrintManager printManager, Collection<DataRow> dataRows) : base(printManager, dataRows)
        {
            this.Separate = false;
        }

        protected override void CreateParameters()
        {
            SaveParameters = true;
        }

        /// <summary>
        /// Builds the report header, which is added once through AddHeader. If the year setting is
        /// missing the title shows 0. Only the company name is trimmed, so empty address settings
        /// still leave their ", " separators in the line.
        /// </summary>
        PrintTable Naglowek()
        {
            PrintTable r = (PrintTable) this.PrintFunctions.Cross();
            r.NewRow();
            r.Add(this.PrintFunctions.Text("ROCZNA EWIDENCJA CZASU PRACY za rok " + Settings.ReadInt("Wyplaty", "Rok", 0).ToString(), 100, 0, StringAlignment.Center, true, FontStyle.Bold, 12));
            r.NewRow();
            r.Add(this.PrintFunctions.Text(Settings.ReadString("DaneFirmy", "NazwaFirmy", "").Trim() + ", " + Settings.ReadString("DaneFirmy", "Adres", "") + ", " + Settings.ReadString("DaneFirmy", "Kod", "") + " " + Settings.ReadString("DaneFirmy", "Miejscowosc", "") + ", NIP: " + Settings.ReadString("DaneFirmy", "NIP", ""), 100, 0, StringAlignment.Center, true, FontStyle.Bold, 8));
            r.NewRow();
            r.Add(this.PrintFunctions.Space());
            r.Close();

            return r;
        }

        /// <summary>
        /// Appends one hours cell per employee for the 1-based umowy positions od..doo, and appends
        /// nothing when doo &lt; od. For each employee it adds up the pole + "_G" and pole + "_M"
        /// columns of every month, so pole "NOCKI" reads NOCKI_G and NOCKI_M. The two sums go to
        /// Utils.ToHours together.
        /// </summary>
        void Godziny(PrintTable wiersz, int od, int doo, string pole)
        {
            if ((doo - od >= 0) || ((doo == 1) && (od == 1)))
            {
                for (int n = od; n <= doo; n++)
                {
                    DataRow r = umowy.Rows[n - 1];
                    int g = 0;
                    int m = 0;

                    for (int i = 1; i <= 12; i++)
                    {
                        // The lookup is by employee ID, not by contract, so rows from several
                        // contracts in the same month are summed together.
                        DataRow[] rs = obecnosci.Select(string.Format("ID_PRACOWNIK_UMOWY = {0} AND MIESIAC = {1}", r["ID_PRACOWNIK"], i));
                        if (rs.Length != 0)
                        {
                            // Every attendance row found for a month is counted here, as in
                            // Nieobecnosci.
                            foreach (DataRow w in rs)
                            {
                                g += Utils.ToInt(w[pole + "_G"]);
                                m += Utils.ToInt(w[pole + "_M"]);
                            }
                        }
                    }

                    // A total is printed only when either part is positive. Otherwise a single
                    // space keeps the cell width of 13 without showing 0.
                    if(g > 0 || m > 0)
                    {
                        wiersz.Add(this.PrintFunctions.Text(Utils.ToHours(g, m), 13, 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8));
                    }else
                    {
                        wiersz.Add(this.PrintFunctions.Text(" ", 13, 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8));
                    }
                }
            }
        }

        /// <summary>
        /// Works like Godziny, but reads the single column pole and prints the plain integer sum,
        /// such as a count of days, instead of formatted hours.
        /// </summary>
        void Nieobecnosci(PrintTable wiersz, int od, int doo, string pole)
        {
            if ((doo - od >= 0) || ((doo == 1) && (od == 1)))
            {
                for (int n = od; n <= doo; n++)
                {
                    DataRow r = umowy.Rows[n - 1];
                    int g = 0;

                    for (int i = 1; i <= 12; i++)
                    {
                        DataRow[] rs = obecnosci.Select(string.Format("ID_PRACOWNIK_UMOWY = {0} AND MIESIAC = {1}", r["ID_PRACOWNIK"], i));
                        if (rs.Length != 0)
                        {
                            foreach (DataRow w in rs)
                            {
                                g += Utils.ToInt(w[pole]);
                            }
                        }
                    }

                    if (g > 0)
                    {
                        wiersz.Add(this.PrintFunctions.Text(g.ToString(), 13, 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8));
                    }
                    else
                    {
                        wiersz.Add(this.PrintFunctions.Text(" ", 13, 0.25f, StringAlignment.Center, true, FontStyle.Regular, 8));
                    }
                }
            }
        }

        /// <summary>
        /// Maps a 1-based page number to six umowy positions, clipped to the row count. For
        /// example, page 2 with 9 employees gives od = 7 and doo = 9.
        /// </summary>
        PrintTable Strona(int strona)
        {
            int od = (strona - 1) * 6 + 1;
            int doo = od + 5;
            if (doo > umowy.Rows.Count)
                doo = umowy.Rows.Count;

            PrintTable wyplaty = this.PrintFunctions.Table();
            wyplaty.NewRow();

            // The label column is 22 wide and each employee column is 13. The section captions
            // below use (doo - od + 1) * 13 + 22 so they span the whole table, e.g. 61 for three
            // employees.
            wyplaty.Add(this.PrintFunctions.Text("Miesiąc", 22, 0.25f, StringAlignment.Center, true, FontStyle.Bold, 8), this.PrintFunctions.Fill);

            for (int i = od; i <= doo; i++)
            {
                DataRow r = umowy.Rows[i - 1];

                wyplaty.Add(this.PrintFunctions.Text(r["NAZWISKO"] + "\r\n" + r["IMIE"], 13, 0.25f, StringAlignment.Center, true, FontStyle.Bold, 8), this.PrintFunctions.Fill);
            }

            wyplaty.Close();





            PrintTable ew1 = this.PrintFunctions.Table();
            ew1.NewRow();
            // With a single employee the caption is only 35 wide, so the compact text is used.
            // Wider pages get the letter-spaced version.
            if ((doo - od) < 1)
            {
                ew1.Add(this.PrintFunctions.Text("FAKTYCZNA LICZBA GODZIN CZASU PRACY:", (doo - od + 1) * 13 + 22, 0.25f, StringAlignment.Center, true, FontStyle.Bold, 8), this.PrintFunctions.Fill);
            }else
            {
                ew1.Add(this.PrintFunctions.Text("F A K T Y C Z N A   L I C Z B A   G O D Z I N   C Z A S U   P R A C Y", (doo - od + 1) * 13 + 22, 0.25f, StringAlignment.Center, true, FontStyle.Bold, 8), this.PrintFunctions.Fill);
            }
            ew1.Close();

            PrintTable ew2 = this.PrintFunctions.Table();
            ew2.NewRow();
            ew2.Add(this.PrintFunctions.Text("Podstawowego wg normy dziennej", 22, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            // Each row needs NewRow, then its label, then the per-employee cells from Godziny, in
            // that order, so the values line up under the name columns.
            Godziny(ew2, od, doo, "ILOSC_FAKTYCZNA");
            
            ew2.NewRow();
            ew2.Add(this.PrintFunctions.Text("Nadgodziny z dopłatą 50%", 22, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            Godziny(ew2, od, doo, "NADGODZINY50");

            ew2.NewRow();
            ew2.Add(this.PrintFunctions.Text("Nadgodziny z dopłatą 100%", 22, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            Godziny(ew2, od, doo, "NADGODZINY100");

            ew2.NewRow();
            ew2.Add(this.PrintFunctions.Text("W niedziele i święta", 22, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            Godziny(ew2, od, doo, "SWIETA");

            ew2.NewRow();
            ew2.Add(this.PrintFunctions.Text("W dni dodatkowo wolne od pracy", 22, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            Godziny(ew2, od, doo, "DNI_WOLNE");

            ew2.NewRow();
            ew2.Add(this.PrintFunctions.Text("W porze nocnej", 22, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            Godziny(ew2, od, doo, "NOCKI");

            ew2.NewRow();
            ew2.Add(this.PrintFunctions.Text("W porze dyżuru", 22, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            Godziny(ew2, od, doo, "DUZYR");

            ew2.NewRow();
            ew2.Add(this.PrintFunctions.Text("Młodocianego przy pr. wzbr.", 22, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            Godziny(ew2, od, doo, "MLODOCIANY");

            ew2.NewRow();
            ew2.Add(this.PrintFunctions.Text("Płatna opieka nad dzieckiem", 22, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            Godziny(ew2, od, doo, "PLATNA_OPIEKA_DZIECKO");

            ew2.NewRow();
            ew2.Add(this.PrintFunctions.Text("Zwolnienie z poodu siły wyższej", 22, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            Godziny(ew2, od, doo, "SILA_WYZSZA");

            ew2.NewRow();
            ew2.Add(this.PrintFunctions.Text("Inne", 22, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            Godziny(ew2, od, doo, "INNE");

            ew2.NewRow();
            ew2.Add(this.PrintFunctions.Text("Bezpłatna przerwa", 22, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            Godziny(ew2, od, doo, "PRZERWA");

            ew2.Close();

            PrintTable ew3 = this.PrintFunctions.Table();
            ew3.NewRow();
            if ((doo - od) < 1)
            {
                ew3.Add(this.PrintFunctions.Text("LICZBA DNI NIEOBECNOŚCI W PRACY Z POWODU:", (doo - od + 1) * 13 + 22, 0.25f, StringAlignment.Center, true, FontStyle.Bold, 8), this.PrintFunctions.Fill);
            }else
            {
                ew3.Add(this.PrintFunctions.Text("L I C Z B A   D N I   N I E O B E C N O Ś C I   W   P R A C Y   Z   P O W O D U :", (doo - od + 1) * 13 + 22, 0.25f, StringAlignment.Center, true, FontStyle.Bold, 8), this.PrintFunctions.Fill);
            }
            ew3.Close();

            PrintTable ew4 = this.PrintFunctions.Table();

            ew4.NewRow();
            ew4.Add(this.PrintFunctions.Text("Urlopu wypoczynkowego", 22, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            Nieobecnosci(ew4, od, doo, "URLOP_WYPOCZYNKOWY");

            ew4.NewRow();
            ew4.Add(this.PrintFunctions.Text("Urlopu macierzyńskiego", 22, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            Nieobecnosci(ew4, od, doo, "URLOP_MACIERZYNSKI");

            ew4.NewRow();
            ew4.Add(this.PrintFunctions.Text("Urlopu wychowawczego", 22, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            Nieobecnosci(ew4, od, doo, "URLOP_WYCHOWAWCZY");

            ew4.NewRow();
            ew4.Add(this.PrintFunctions.Text("Urlopu rodzicielskiego", 22, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            Nieobecnosci(ew4, od, doo, "URLOP_RODZICIELSKI");

            ew4.NewRow();
            ew4.Add(this.PrintFunctions.Text("Urlopu bezpłatnego", 22, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            Nieobecnosci(ew4, od, doo, "URLOP_BEZPLATNY");

            ew4.NewRow();
            ew4.Add(this.PrintFunctions.Text("Urlopu okolicznościowego", 22, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            Nieobecnosci(ew4, od, doo, "URLOP_OKOLICZNOSCIOWY");

            ew4.NewRow();
            ew4.Add(this.PrintFunctions.Text("Niepłatnego zwolnienia od pracy", 22, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            Nieobecnosci(ew4, od, doo, "ZWOLNIENIE");

            ew4.NewRow();
            ew4.Add(this.PrintFunctions.Text("Choroby pracownika", 22, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            Nieobecnosci(ew4, od, doo, "CHOROBOWE");

            ew4.NewRow();
            ew4.Add(this.PrintFunctions.Text("Opieka nad dzieckiem lub innym członkiem rodziny", 22, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            Nieobecnosci(ew4, od, doo, "OPIEKA");

            ew4.NewRow();
            ew4.Add(this.PrintFunctions.Text("Usprawiedliwionych płatnych", 22, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            Nieobecnosci(ew4, od, doo, "USPRAWIEDLIWIONE");

            ew4.NewRow();
            ew4.Add(this.PrintFunctions.Text("Usprawiedliwionych bezpłatnych", 22, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            Nieobecnosci(ew4, od, doo, "NIEOBECNOSC_USPRAWIEDLIWIONA_BEZPLATNA");

            ew4.NewRow();
            ew4.Add(this.PrintFunctions.Text("Innych spraw nieusprawiedliwionych", 22, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            Nieobecnosci(ew4, od, doo, "NIEUSPRAWIEDLIWIONE");

            ew4.NewRow();
            ew4.Add(this.PrintFunctions.Text("Delegacji krajowej", 22, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            Nieobecnosci(ew4, od, doo, "DELEGACJA");

            ew4.NewRow();
            ew4.Add(this.PrintFunctions.Text("Delegacji zagranicznej", 22, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            Nieobecnosci(ew4, od, doo, "PAKIET_MOBILNOSCI");

            ew4.NewRow();
            ew4.Add(this.PrintFunctions.Text("Honorowe krwiodawstwo", 22, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            Nieobecnosci(ew4, od, doo, "HONOROWE_KRWIODASTWO");

            ew4.NewRow();
            ew4.Add(this.PrintFunctions.Text("Inne", 22, 0.25f, StringAlignment.Near, true, FontStyle.Regular, 8));
            // INNENIEOB is the alias the query gives O.INNE. This row therefore reads the
            // attendance INNE column under its own name, separately from the INNE_G/INNE_M hours
            // read above.
            Nieobecnosci(ew4, od, doo, "INNENIEOB");

            ew4.Close();


            // Stacks the five tables vertically: names, hours caption, hours rows, absence
            // caption, absence rows.
            PrintTable tabCross = this.PrintFunctions.Cross();
            tabCross.NewRow();
            tabCross.Add(wyplaty);
            tabCross.NewRow();
            tabCross.Add(ew1);
            tabCross.NewRow();
            tabCross.Add(ew2);
            tabCross.NewRow();
            tabCross.Add(ew3);
            tabCross.NewRow();
            tabCross.Add(ew4);
            tabCross.Close();


            return tabCross;
        }

        public override void CreatePrint()
        {
            BeginDocument();
            this.PrintFunctions.SetFontScale(FontScale.Document);

            // More than one selected row restricts the report to those rows; with one or none it
            // falls back to VisibleRows.
            Collection<DataRow> rows = (this.DataRows.Count > 1 ? this.DataRows : this.VisibleRows);

            // Every query is limited to the configured year. A missing setting filters on year 0.
            string warunek = string.Format("O.ROK = {0}", Settings.ReadInt("Wyplaty", "Rok", 0));

            if(rows != null && rows.Count > 0)
            {
                // Keeps employees owning any of the chosen attendance rows. All of that employee's
                // attendance for the year is then counted, not only the chosen rows.
                string podwarunek = "SELECT U2.ID_PRACOWNIK FROM OBECNOSC O2 LEFT OUTER JOIN UMOWA U2 ON U2.ID_UMOWA = O2.ID_UMOWA WHERE " + DataFunctions.In("O2.ID_OBECNOSC", rows);
                warunek += " AND U.ID_PRACOWNIK IN (" + podwarunek + ")";
            }



            // The employee ID is aliased to ID_PRACOWNIK_UMOWY so Godziny and Nieobecnosci can
            // filter on it after U.* and O.* are merged.
            obecnosci = DataBase.Select("U.ID_PRACOWNIK AS ID_PRACOWNIK_UMOWY, U.*, O.*, O.INNE AS INNENIEOB", "OBECNOSC O LEFT OUTER JOIN UMOWA U ON U.ID_UMOWA = O.ID_UMOWA", warunek, "U.ID_PRACOWNIK, O.MIESIAC", "");
            // Uses the same year and employee filter as the attendance query, so every employee
            // column has data to look up. It is ordered by surname and first name, and that order
            // sets the left-to-right column order across pages.
            umowy = DataBase.Select("P.ID_PRACOWNIK, P.NAZWISKO, P.IMIE", "(OBECNOSC O LEFT OUTER JOIN UMOWA U ON U.ID_UMOWA = O.ID_UMOWA) LEFT OUTER JOIN PRACOWNIK P ON U.ID_PRACOWNIK = P.ID_PRACOWNIK", warunek, "P.NAZWISKO, P.IMIE", "P.ID_PRACOWNIK, P.NAZWISKO, P.IMIE");

            if (License.IsMultiDataBase)
            {
                // With a multi-database license the company name is added to the title.
                Title = string.Format("Roczna zbiorcza ewidencja czasu pracy - {0} - {1}", Settings.ReadInt("Wyplaty", "Rok", 0), Settings.ReadString("DaneFirmy", "NazwaFirmy", ""));
            }
            else
            {
                Title = string.Format("Roczna zbiorcza ewidencja czasu pracy - {0}", Settings.ReadInt("Wyplaty", "Rok", 0));
            }


            PrintManager.AddHeader(Naglowek());

            // Page 1 is always printed. With no employees Strona gets od = 1 and doo = 0, so only
            // the label column and captions 22 wide appear.
            PrintManager.Add(Strona(1));
            if (umowy.Rows.Count > 6)
            {
                // (count + 5) / 6 is the page count rounded up. Whenever count > 6, count / 6 is
                // positive, so x is raised by one to make the loop's upper bound exclusive. For
                // example, 13 employees give x = 3, then 4, printing pages 2 and 3. 12 employees
                // give x = 2, then 3, printing page 2 only.
                int x = (umowy.Rows.Count + 5) / 6;

                if (umowy.Rows.Count / 6 > 0)
                {
                    x = x + 1;
                    for (int x2 = 2; x2 < x; x2++)
                    {
                        // Every page after the first starts on a new sheet before its table is
                        // added.
                        PrintManager.NextPage();
                        PrintManager.Add(Strona(x2));
                    }
                }
            }

            EndDocument();
        }
    }
}
