/*
 * Prints a leave card for one attendance record. CreateParameters scans that record's daily
 * entries, sorted by date, and proposes the first and last day marked as annual leave, together
 * with an editable leave-type text. CreatePrint loads the employee through a join on the same Id
 * and builds the employer header, one sentence stating the leave, and two signature slots. The
 * sentence and the title take their dates from the parameters, so a range edited by the user
 * replaces the proposed one.
 */
using System;
using System.Data;
using Galnevex.Library;

namespace TalroVia.KadryPlace
{
    /// <summary>
    /// Wydruk karty urlopowej.
    /// </summary>
    public class WydrukKartaUrlopowa : PrintModule
    {
        #region Constructors

        /// <summary>
        /// Tworzy nowa instancje klasy WydrukKartaUrlopowa.
        /// </summary>
        public WydrukKartaUrlopowa(PrintManager printManager, System.Collections.ObjectModel.Collection<System.Data.DataRow> dataRows) : base(printManager, dataRows)
        {
        }

        #endregion

        #region Protected methods

        protected override void CreateParameters()
        {
            // Ensures that only the first matching day sets dataOd, while dataDo keeps moving
            // forward to each later match.
            bool dataOdZnaleziona = false;
            // Ordering by DATA is what makes the first leave day found the earliest one and the
            // last one found the latest.
            DataTable tabela = DataBase.Select("*", "OBECNOSC_DZIEN", "ID_OBECNOSC = " + Id.ToString(), "DATA");

            // If no day is marked as annual leave, both proposed dates stay at the current date.
            DateTime dataOd = DateTime.Now;
            DateTime dataDo = DateTime.Now;

            // Example: entries 1 July (work), 2 July (leave), 3 July (leave) and 5 July (leave)
            // give dataOd 2 July and dataDo 5 July. Days between those two are not checked, so a
            // gap inside the span is still covered by the range.
            foreach (DataRow dane in tabela.Rows)
            {
                if ((Utils.ToInt(dane["ID_NIEOBECNOSC"]) == RodzajNieobecnosci.UrlopWypoczynkowy) && (!dataOdZnaleziona))
                {
                    dataOd = Utils.ToDate(dane["DATA"]);
                    dataOdZnaleziona = true;
                }
                if (Utils.ToInt(dane["ID_NIEOBECNOSC"]) == RodzajNieobecnosci.UrlopWypoczynkowy)
                {
                    dataDo = Utils.ToDate(dane["DATA"]);
                }
            }
            // The default text is inserted after "korzysta z urlopu" in the printed sentence, so a
            // replacement entered by the user must read correctly in that position.
            AddParameter("Rodzaj urlopu", "KartaUrlopowa", "RODZAJ", EditorFieldType.Text, "wypoczynkowego", true);
            AddParameter("Od dnia", "KartaUrlopowa", "DATA_OD", EditorFieldType.Date, dataOd, true);
            AddParameter("Do dnia", "KartaUrlopowa", "DATA_DO", EditorFieldType.Date, dataDo, true);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Rozpoczyna tworzenie wydruku.
        /// </summary>
        public override void CreatePrint()
        {
            BeginDocument();

            // Selects only the employee columns (P.*) for the attendance record's employee, found
            // through OBECNOSC.ID_PRACOWNIK.
            DataRow dane = DataBase.TopSelect("P.*", "OBECNOSC O LEFT OUTER JOIN PRACOWNIK P ON P.ID_PRACOWNIK = O.ID_PRACOWNIK", "O.ID_OBECNOSC = " + Id.ToString());

            if (License.IsMultiDataBase)
            {
                Title = string.Format("Karta urlopowa - {0} {1} - {2} - {3} - {4}", dane["NAZWISKO"], dane["IMIE"], Utils.ToDateString(GetParameter("KartaUrlopowa", "DATA_OD").AsDateTime), Utils.ToDateString(GetParameter("KartaUrlopowa", "DATA_DO").AsDateTime), Settings.ReadString("DaneFirmy", "NazwaFirmy", ""));
            }
            else
            {
                Title = string.Format("Karta urlopowa - {0} {1} - {2} - {3}", dane["NAZWISKO"], dane["IMIE"], Utils.ToDateString(GetParameter("KartaUrlopowa", "DATA_OD").AsDateTime), Utils.ToDateString(GetParameter("KartaUrlopowa", "DATA_DO").AsDateTime));
            }

            // Employer header in two 50% columns: company data on the left, town and today's date
            // on the right of the first row, and empty cells elsewhere so each row keeps two
            // cells.
            PrintTable tabela1 = PrintFunctions.Cross();
            tabela1.NewRow();
            tabela1.Add(PrintFunctions.Text(Settings.ReadString("DaneFirmy", "NazwaFirmy", "").Trim(), 50, 0, System.Drawing.StringAlignment.Near, true, System.Drawing.FontStyle.Bold, 8));
            tabela1.Add(PrintFunctions.Text(Settings.ReadString("DaneFirmy", "Miejscowosc", "") + " dnia " + Utils.ToDateString(System.DateTime.Now), 50, 0, System.Drawing.StringAlignment.Far, true, System.Drawing.FontStyle.Regular, 8));
            tabela1.NewRow();
            tabela1.Add(PrintFunctions.Text(Settings.ReadString("DaneFirmy", "Adres", ""), 50, 0, System.Drawing.StringAlignment.Near, true, System.Drawing.FontStyle.Bold, 8));
            tabela1.Add(PrintFunctions.Text("", 50, 0, System.Drawing.StringAlignment.Far, true, System.Drawing.FontStyle.Regular, 8));
            tabela1.NewRow();
            tabela1.Add(PrintFunctions.Text(Settings.ReadString("DaneFirmy", "Kod", "") + " " + Settings.ReadString("DaneFirmy", "Miejscowosc", ""), 50, 0, System.Drawing.StringAlignment.Near, true, System.Drawing.FontStyle.Bold, 8));
            tabela1.Add(PrintFunctions.Text("", 50, 0, System.Drawing.StringAlignment.Far, true, System.Drawing.FontStyle.Regular, 8));
            tabela1.NewRow();
            tabela1.Add(PrintFunctions.DoubleText("NIP: ", Settings.ReadString("DaneFirmy", "NIP", ""), 50, System.Drawing.StringAlignment.Near, 8, false));
            tabela1.Add(PrintFunctions.Text("", 50, 0, System.Drawing.StringAlignment.Far, true, System.Drawing.FontStyle.Regular, 8));
            tabela1.Close();

            PrintTable tabela2 = PrintFunctions.Cross();
            tabela2.NewRow();
            // The whole statement is one cell built from the RODZAJ, DATA_OD and DATA_DO
            // parameters, so it reflects the values the user confirmed rather than the attendance
            // data.
            tabela2.Add(PrintFunctions.Text("Pan(i) " + dane["NAZWISKO"]?.ToString() + " " + dane["IMIE"]?.ToString() + " korzysta z urlopu " + GetParameter("KartaUrlopowa", "RODZAJ").AsString + " od dnia " + Utils.ToDateString(GetParameter("KartaUrlopowa", "DATA_OD").AsDateTime) + " do dnia " + Utils.ToDateString(GetParameter("KartaUrlopowa", "DATA_DO").AsDateTime) + " włącznie.", 0, 0.5f, System.Drawing.StringAlignment.Near, true, System.Drawing.FontStyle.Regular, 8));
            tabela2.Close();

            // Two side-by-side signature slots, with place and date on the left and stamp and
            // signature on the right.
            PrintTable tabela3 = PrintFunctions.Cross();
            tabela3.NewRow();
            tabela3.Add(PrintFunctions.Text("......................................................................................", 50, 0, System.Drawing.StringAlignment.Center, true, System.Drawing.FontStyle.Regular, 8));
            tabela3.Add(PrintFunctions.Text("......................................................................................", 50, 0, System.Drawing.StringAlignment.Center, true, System.Drawing.FontStyle.Regular, 8));
            tabela3.NewRow();
            tabela3.Add(PrintFunctions.Text("(miejscowość i data)", 50, 0, System.Drawing.StringAlignment.Center, true, System.Drawing.FontStyle.Regular, 8));
            tabela3.Add(PrintFunctions.Text("(pieczęć i podpis)", 50, 0, System.Drawing.StringAlignment.Center, true, System.Drawing.FontStyle.Regular, 8));
            tabela3.Close();

            PrintManager.Add(tabela1);
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            // The page heading is the fixed text KARTA URLOPOWA. The Title set above, which
            // includes the name and dates, is not printed here.
            PrintManager.Add(PrintFunctions.Text("KARTA URLOPOWA", 100, 0, System.Drawing.StringAlignment.Center, false, System.Drawing.FontStyle.Bold, 12));
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(tabela2);
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(tabela3);

            // Closes the document opened by BeginDocument at the start of CreatePrint.
            EndDocument();
        }

        #endregion
    }
}
