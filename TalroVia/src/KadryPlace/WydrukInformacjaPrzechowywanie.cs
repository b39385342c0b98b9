/*
 * Builds a printed notice for a former employee that states until when their personnel records are
 * kept, that they may collect them, and that they will be destroyed if not collected.
 * CreateParameters and CreatePrint each reload the contract row into the shared umowa field
 * through PobierzUmowe, so neither relies on the other having filled it. CreateParameters stops
 * with Abort for contracts not flagged as terminated, and otherwise offers two editable date
 * parameters. CreatePrint builds four cross tables (employer header, employee address, notice
 * text, employer signature) and adds them to the PrintManager in page order, with the title and
 * spacers between them.
 */
using System;
using System.Data;
using Galnevex.Library;

namespace TalroVia.KadryPlace
{
    /// <summary>
    /// Wydruk informacji w sprawie przechowywania dokumentacji pracowniczej.
    /// </summary>
    public class WydrukInformacjaPrzechowywanie : PrintModule
    {
        #region Constructors

        /// <summary>
        /// Tworzy nowa instancje klasy WydrukInformacjaPrzechowywanie.
        /// </summary>
        public WydrukInformacjaPrzechowywanie(PrintManager printManager, System.Collections.ObjectModel.Collection<System.Data.DataRow> dataRows) : base(printManager, dataRows)
        {
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Gates the printout and proposes its dates. Both defaults are derived from the contract's
        /// DATA_ZWOLNIENIA, so the contract row must be loaded first.
        /// </summary>
        protected override void CreateParameters()
        {
            PobierzUmowe();
            // The notice only makes sense after termination, so a contract whose ZWOLNIONY flag
            // converts to false is rejected before any parameter is added.
            if (!Utils.ToBool(umowa["ZWOLNIONY"]))
            {
                // The return after Abort skips both AddParameter calls, so no date fields are
                // offered for a running contract.
                Abort("Nie można wydrukować informacji w sprawie przechowywania dokumentacji pracowniczej dla trwającej umowy.");
                return;
            }
            // OKRES1 defaults to the termination date itself; the user may edit it.
            AddParameter("Od dnia", "InformacjaPrzechowywanie", "OKRES1", EditorFieldType.Date, Utils.ToDateTime(umowa["DATA_ZWOLNIENIA"]), true);
            // The default end is ten years after the last day of the termination year, not after
            // the termination date itself. For example, a termination on 15 March 2020 gives year
            // 2020, then 31 December 2020, then AddYears(10) gives 31 December 2030.
            AddParameter("Do dnia", "InformacjaPrzechowywanie", "OKRES2", EditorFieldType.Date, new DateTime(Utils.ToDateTime(umowa["DATA_ZWOLNIENIA"]).Year, 12, 31).AddYears(10), true);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Rozpoczyna tworzenie wydruku.
        /// </summary>
        public override void CreatePrint()
        {
            // Reloads the contract for the current Id, so the employee name and address come from
            // the database at print time rather than from the row passed to the constructor.
            PobierzUmowe();

            BeginDocument();
            // With a multi-database licence the company name is appended to the title, which tells
            // apart notices from different company databases.
            if (License.IsMultiDataBase)
            {
                Title = string.Format("Informacja w sprawie przechowywania dokumentacji pracowniczej - {0} {1} - {2}", umowa["PRACOWNIK_NAZWISKO"], umowa["PRACOWNIK_IMIE"], Settings.ReadString("DaneFirmy", "NazwaFirmy", ""));
            }
            else
            {
                Title = string.Format("Informacja w sprawie przechowywania dokumentacji pracowniczej - {0} {1}", umowa["PRACOWNIK_NAZWISKO"], umowa["PRACOWNIK_IMIE"]);
            }
            // Employer header laid out in two 50% columns. The left column holds the company name,
            // address, postal code with town, and NIP. The right column holds the town and today's
            // date on the first row and empty text on the other rows, so every row keeps two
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
            tabela1.Add(PrintFunctions.DoubleText("NIP", Settings.ReadString("DaneFirmy", "NIP", ""), 50, System.Drawing.StringAlignment.Near, 8, false));
            tabela1.Add(PrintFunctions.Text("", 50, 0, System.Drawing.StringAlignment.Far, true, System.Drawing.FontStyle.Regular, 8));
            tabela1.Close();

            // The left cell of each row is empty, which pushes the employee's name and address
            // into the right half of the page, in the usual addressee position.
            PrintTable tabela2 = PrintFunctions.Cross();
            tabela2.NewRow();
            tabela2.Add(PrintFunctions.Text("", 50, 0, System.Drawing.StringAlignment.Far, true, System.Drawing.FontStyle.Regular, 8));
            // A database NULL comes back from the row indexer as DBNull rather than null, and its
            // ToString gives an empty string. A missing first name or surname therefore prints as
            // blank text rather than failing.
            tabela2.Add(PrintFunctions.Text(umowa["PRACOWNIK_NAZWISKO"]?.ToString() + " " + umowa["PRACOWNIK_IMIE"]?.ToString(), 50, 0, System.Drawing.StringAlignment.Near, true, System.Drawing.FontStyle.Bold, 8));
            tabela2.NewRow();
            tabela2.Add(PrintFunctions.Text("", 50, 0, System.Drawing.StringAlignment.Far, true, System.Drawing.FontStyle.Regular, 8));
            tabela2.Add(PrintFunctions.Text(umowa["PRACOWNIK_ADRES"].ToString(), 50, 0, System.Drawing.StringAlignment.Near, true, System.Drawing.FontStyle.Bold, 8));
            tabela2.NewRow();
            tabela2.Add(PrintFunctions.Text("", 50, 0, System.Drawing.StringAlignment.Far, true, System.Drawing.FontStyle.Regular, 8));
            tabela2.Add(PrintFunctions.Text(umowa["PRACOWNIK_KOD_POCZTOWY"]?.ToString() + " " + umowa["PRACOWNIK_MIEJSCOWOSC"]?.ToString(), 50, 0, System.Drawing.StringAlignment.Near, true, System.Drawing.FontStyle.Bold, 8));
            tabela2.Close();

            PrintTable tabela3 = PrintFunctions.Cross();
            tabela3.NewRow();
            tabela3.Add(PrintFunctions.Text("Informuję Panią/Pana, że:", 100, 0, System.Drawing.StringAlignment.Near, true, System.Drawing.FontStyle.Regular, 8));
            tabela3.NewRow();
            tabela3.Add(PrintFunctions.Text(" ", 100, 0, System.Drawing.StringAlignment.Near, true, System.Drawing.FontStyle.Regular, 8));
            tabela3.NewRow();
            // The retention period ends on the OKRES2 parameter, not on a recomputed date, so
            // whatever the user entered is what is printed.
            tabela3.Add(PrintFunctions.Text("- Pani/Pana dokumentacja pracownicza będzie przechowywana do " + Utils.ToDateString(GetParameter("InformacjaPrzechowywanie", "OKRES2").AsDateTime) + ".", 100, 0, System.Drawing.StringAlignment.Near, true, System.Drawing.FontStyle.Regular, 8));
            tabela3.NewRow();
            tabela3.Add(PrintFunctions.Text(" ", 100, 0, System.Drawing.StringAlignment.Near, true, System.Drawing.FontStyle.Regular, 8));
            tabela3.NewRow();
            // Reads the same OKRES2 parameter again, so both sentences always show one and the
            // same date.
            tabela3.Add(PrintFunctions.Text("- w ciągu miesiąca po upływie okresu przechowywania, tj. do " + Utils.ToDateString(GetParameter("InformacjaPrzechowywanie", "OKRES2").AsDateTime) + ", może Pani/Pan odebrać swoją dokumentację pracowniczą.", 100, 0, System.Drawing.StringAlignment.Near, true, System.Drawing.FontStyle.Regular, 8));
            tabela3.NewRow();
            tabela3.Add(PrintFunctions.Text(" ", 100, 0, System.Drawing.StringAlignment.Near, true, System.Drawing.FontStyle.Regular, 8));
            tabela3.NewRow();
            tabela3.Add(PrintFunctions.Text("- w przypadku nieodebrania przez Panią/Pana dokumentacji pracowniczej we wskazanym powyżej okresie, zostanie ona zniszczona.", 100, 0, System.Drawing.StringAlignment.Near, true, System.Drawing.FontStyle.Regular, 8));
            tabela3.Close();

            // Employer signature block. The left half stays blank, and the dotted line sits in the
            // right half with a smaller size-6 caption beneath it.
            PrintTable tabela4 = PrintFunctions.Cross();
            tabela4.NewRow();
            tabela4.Add(PrintFunctions.Text(" ", 50, 0, System.Drawing.StringAlignment.Center, true, System.Drawing.FontStyle.Regular, 8));
            tabela4.Add(PrintFunctions.Text("......................................................................................", 50, 0, System.Drawing.StringAlignment.Center, true, System.Drawing.FontStyle.Regular, 8));
            tabela4.NewRow();
            tabela4.Add(PrintFunctions.Text(" ", 50, 0, System.Drawing.StringAlignment.Center, true, System.Drawing.FontStyle.Regular, 8));
            tabela4.Add(PrintFunctions.Text("podpis pracodawcy", 50, 0, System.Drawing.StringAlignment.Center, true, System.Drawing.FontStyle.Regular, 6));
            tabela4.Close();

            // The order of these Add calls is the top-to-bottom order on the page. Each Space adds
            // a vertical gap, and Title is printed as the centred heading between the address
            // block and the notice text.
            PrintManager.Add(tabela1);
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(tabela2);
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Text(Title, 100, 0, System.Drawing.StringAlignment.Center, true, System.Drawing.FontStyle.Bold, 12));
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(tabela3);
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(tabela4);
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());

            // Closes the document opened by BeginDocument at the start of CreatePrint.
            EndDocument();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Loads the contract identified by Id together with the employee's name and address. The
        /// employee columns are aliased with a PRACOWNIK_ prefix so they do not clash with the
        /// contract's own U.* columns. Because of the LEFT OUTER JOIN, a contract with no matching
        /// employee still returns a row, with those PRACOWNIK_ fields as DBNull.
        /// </summary>
        private void PobierzUmowe()
        {
            umowa = DataBase.TopSelect("U.*, P.NAZWISKO AS PRACOWNIK_NAZWISKO, " +
                                             "P.IMIE AS PRACOWNIK_IMIE, " +
                                             "P.ADRES AS PRACOWNIK_ADRES, " +
                                             "P.KOD_POCZTOWY AS PRACOWNIK_KOD_POCZTOWY, " +
                                             "P.MIEJSCOWOSC AS PRACOWNIK_MIEJSCOWOSC",
                                       "UMOWA U LEFT OUTER JOIN PRACOWNIK P ON P.ID_PRACOWNIK = U.ID_PRACOWNIK",
                                       "U.ID_UMOWA = " + Id.ToString());
        }

        #endregion

        #region Private fields

        /// <summary>
        /// Shared by CreateParameters and CreatePrint, and overwritten on each PobierzUmowe call.
        /// </summary>
        private DataRow umowa;

        #endregion
    }
}
