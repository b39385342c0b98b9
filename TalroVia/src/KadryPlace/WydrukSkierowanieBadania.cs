/*
 * Builds a printable referral of an employee for occupational medical examinations, for the
 * contract given by the print module's Id. CreateParameters queries the contract and its position
 * to prefill editable parameters: the examination kind, the work description, the position name
 * and five empty hazard-factor fields. They are all stored under the section "SkierowanieBadania".
 * CreatePrint reads them back by the same section and names, queries the contract again joined
 * with employee data, and lays the form out as five tables plus spacers and a title. The printed
 * order is set by the PrintManager.Add calls between BeginDocument and EndDocument, not by the
 * order in which the tables are filled.
 */
using Galnevex.Library;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;

namespace TalroVia.KadryPlace
{

  /// <summary>
  /// Print module whose output is fixed Polish form text mixed with company settings, employee
  /// columns and the user-edited parameters. It declares no fields of its own.
  /// </summary>
  public  class WydrukSkierowanieBadania : PrintModule
    {

         /// <summary>
         /// Passes the print manager and the selected rows straight to PrintModule, and all setup
         /// happens in the overrides.
         /// </summary>
         public WydrukSkierowanieBadania(PrintManager printManager, Collection<DataRow> dataRows) : base(printManager, dataRows)
        {
           
        }

       /// <summary>
       /// Declares the editor fields. Each key (section SkierowanieBadania plus RodzajBadan,
       /// RODZAJ, STANOWISKO, CZYNNIKI_FIZYCZNE, PYLY, CZYNNIKI_CHEMICZNE, CZYNNIKI_BIOLOGICZNE,
       /// INNE_CZYNNIKI) is read back by GetParameter in CreatePrint, so renaming one side without
       /// the other breaks that lookup.
       /// </summary>
       protected override void CreateParameters()
        {
    
            base.SaveParameters = true;

            // The LEFT OUTER JOIN keeps the contract row even when it has no matching position,
            // and NAZWA is then a database null. Only RODZAJ and NAZWA are used, and only as
            // defaults for the parameters below.
            System.Data.DataRow drU = DataBase.TopSelect("U.RODZAJ, S.NAZWA", "UMOWA U LEFT OUTER JOIN STANOWISKO S ON U.ID_STANOWISKO = S.ID_STANOWISKO", "U.ID_UMOWA = " + base.Id.ToString());

            // The examination kind is edited through a RodzajBadan editor object and has no
            // default (null). Its text later becomes part of the document title.
            base.AddParameter("Rodzaj badań", "SkierowanieBadania", "RodzajBadan", new RodzajBadan(), null);
            // The work description and position name are prefilled from the query but stay
            // editable. CreatePrint prints the edited parameter values, not these database
            // columns.
            base.AddParameter("Praca na stanowisku", "SkierowanieBadania", "RODZAJ", EditorFieldType.Text, drU["RODZAJ"]);
            base.AddParameter("Określenie stanowisk/a pracy", "SkierowanieBadania", "STANOWISKO", EditorFieldType.Text, drU["NAZWA"]);

            // The five hazard sections start as empty text, and only these five are given the
            // extra trailing false argument.
            base.AddParameter("I. Czynniki fizyczne", "SkierowanieBadania", "CZYNNIKI_FIZYCZNE", EditorFieldType.Text, "", false);
            base.AddParameter("II. Pyły", "SkierowanieBadania", "PYLY", EditorFieldType.Text, "", false);
            base.AddParameter("III. Czynniki chemiczne", "SkierowanieBadania", "CZYNNIKI_CHEMICZNE", EditorFieldType.Text, "", false);
            base.AddParameter("IV. Czynniki biologiczne", "SkierowanieBadania", "CZYNNIKI_BIOLOGICZNE", EditorFieldType.Text, "", false);
            base.AddParameter("V. Inne czynniki, w tym niebezpieczne", "SkierowanieBadania", "INNE_CZYNNIKI", EditorFieldType.Text, "", false);
        }

        /// <summary>
        /// Renders the form and relies on the parameter keys declared in CreateParameters. It
        /// builds pt (company header), pt1 (employee and position), pt2 (work conditions), pt3
        /// (signature) and pt4 (footnotes), and then emits them in sequence.
        /// </summary>
        public override void CreatePrint()
        {

            base.BeginDocument();


            // A second query, this time joining PRACOWNIK. The employee columns get a PRACOWNIK_
            // prefix so they cannot clash with the U.* contract columns in the same row.
            DataRow drUmowa = DataBase.TopSelect("U.*, P.IMIE AS PRACOWNIK_IMIE, P.NAZWISKO AS PRACOWNIK_NAZWISKO, P.PESEL AS PRACOWNIK_PESEL" +
                          ", P.ADRES AS PRACOWNIK_ADRES, P.KOD_POCZTOWY AS PRACOWNIK_KOD_POCZTOWY, P.MIEJSCOWOSC AS PRACOWNIK_MIEJSCOWOSC",
                          "UMOWA U LEFT OUTER JOIN PRACOWNIK P ON P.ID_PRACOWNIK = U.ID_PRACOWNIK",
                          $"U.ID_UMOWA = {base.Id}");


            // In the multi-database case the title also carries the company name from settings.
            // For example, kind K, surname S, first name F and company C give "Skierowanie na
            // badania lekarskie - K - S F - C". Both variants put the surname before the first
            // name.
            if (License.IsMultiDataBase)
                base.Title = string.Format("Skierowanie na badania lekarskie - {0} - {1} {2} - {3}",
                                                                                                GetParameter("SkierowanieBadania", "RodzajBadan").AsString,
                                                                                                                                                drUmowa["PRACOWNIK_NAZWISKO"], drUmowa["PRACOWNIK_IMIE"],
                                                                                                                                                Settings.ReadString("DaneFirmy", "NazwaFirmy", ""));
            else
                base.Title = string.Format("Skierowanie na badania lekarskie - {0} - {1} {2}",
                                                                                GetParameter("SkierowanieBadania", "RodzajBadan").AsString,
                                                                                                                                drUmowa["PRACOWNIK_NAZWISKO"], drUmowa["PRACOWNIK_IMIE"]);



            // Header table with two cells of width 50 per row: company data on the left, and in
            // the first row only, the place and the date on the right.
            PrintTable pt = base.PrintFunctions.Cross();

            pt.NewRow();
            // Settings.ReadString falls back to an empty string, so missing company data prints as
            // blank cells. Only the company name is trimmed.
            pt.Add(base.PrintFunctions.Text(Settings.ReadString("DaneFirmy", "NazwaFirmy", "").Trim(), 50, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            // The date is DateTime.Now at print time, formatted by Utils.ToDateTimeString, not a
            // date taken from the contract.
            pt.Add(base.PrintFunctions.Text(Settings.ReadString("DaneFirmy", "Miejscowosc", "") + " dnia " + Utils.ToDateTimeString(DateTime.Now), 50, 0, StringAlignment.Far, true, FontStyle.Regular, 8));
            pt.NewRow();
            pt.Add(base.PrintFunctions.Text(Settings.ReadString("DaneFirmy", "Adres", ""), 50, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            // The empty right-hand cells keep each row at two 50-wide columns, matching the first
            // row.
            pt.Add(base.PrintFunctions.Text("", 50, 0, StringAlignment.Far, true, FontStyle.Regular, 8));
            pt.NewRow();
            pt.Add(base.PrintFunctions.Text(Settings.ReadString("DaneFirmy", "Kod", "") + " " + Settings.ReadString("DaneFirmy", "Miejscowosc", ""), 50, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            pt.Add(base.PrintFunctions.Text("", 50, 0, StringAlignment.Far, true, FontStyle.Regular, 8));
            pt.NewRow();
            // DoubleText pairs the caption NIP with its value inside a single 50-wide cell.
            pt.Add(base.PrintFunctions.DoubleText("NIP", Settings.ReadString("DaneFirmy", "NIP", ""), 50, StringAlignment.Near, 8));
            pt.Add(base.PrintFunctions.Text("", 50, 0, StringAlignment.Far, true, FontStyle.Regular, 8));
            pt.Close();

            // Employee section with one full-width cell per row and Space rows between entries.
            // The **) and ***) markers refer to footnotes printed in pt4.
            PrintTable pt1 = base.PrintFunctions.Cross();

            pt1.NewRow();
            pt1.Add(base.PrintFunctions.Text("Działając na podstawie art. 229 § 4a ustawy z dnia 26 czerwca 1974 r. – Kodeks pracy (Dz.U. z 2020 r. poz. 1320 z późn. zm.), kieruję na badania lekarskie:", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            pt1.NewRow();
            pt1.Add(base.PrintFunctions.Space());
            pt1.NewRow();
            // Column values pass through ToString, so a database null prints as an empty string.
            // This covers an employee with no PESEL, or no employee matched through the left join.
            pt1.Add(base.PrintFunctions.DoubleText("Pana/ią", drUmowa["PRACOWNIK_IMIE"].ToString() + " " + drUmowa["PRACOWNIK_NAZWISKO"].ToString(), 100, StringAlignment.Near, 8));
            pt1.NewRow();
            pt1.Add(base.PrintFunctions.Space());
            pt1.NewRow();
            pt1.Add(base.PrintFunctions.DoubleText("PESEL **)", drUmowa["PRACOWNIK_PESEL"].ToString(), 100, StringAlignment.Near, 8));
            pt1.NewRow();
            pt1.Add(base.PrintFunctions.Space());
            pt1.NewRow();
            // The address is joined as ADRES, KOD_POCZTOWY MIEJSCOWOSC, so address A, code K and
            // place M print as "A, K M". The comma and space stay even when the parts are empty.
            pt1.Add(base.PrintFunctions.DoubleText("zamieszkałego/ą", drUmowa["PRACOWNIK_ADRES"].ToString() +
                                                                        ", " + drUmowa["PRACOWNIK_KOD_POCZTOWY"].ToString() +
                                                                        " " + drUmowa["PRACOWNIK_MIEJSCOWOSC"].ToString() ,
                                                                             100, StringAlignment.Near, 8));
            pt1.NewRow();
            pt1.Add(base.PrintFunctions.Space());
            pt1.NewRow();
            pt1.Add(base.PrintFunctions.Text("zatrudnionego/ą lub podejmującego/ą pracę na stanowisku", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            pt1.NewRow();
            pt1.Add(base.PrintFunctions.Space());
            pt1.NewRow();
            // Prints the edited RODZAJ parameter in bold, as opposed to the raw contract column.
            pt1.Add(base.PrintFunctions.Text(GetParameter("SkierowanieBadania", "RODZAJ").AsString, 100, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            pt1.NewRow();
            pt1.Add(base.PrintFunctions.Space());
            pt1.NewRow();
            pt1.Add(base.PrintFunctions.Text("określenie stanowisk/a pracy ***)", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            pt1.NewRow();
            pt1.Add(base.PrintFunctions.Space());
            pt1.NewRow();
            // Prints the edited STANOWISKO parameter, which was prefilled from the position's
            // NAZWA.
            pt1.Add(base.PrintFunctions.Text(GetParameter("SkierowanieBadania", "STANOWISKO").AsString, 100, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            pt1.NewRow();
            pt1.Add(base.PrintFunctions.Space());
            pt1.Close();


            // Work-conditions table. Each of the five numbered sections prints its caption, then
            // the user's text in bold, then a spacer. The captions mirror the parameter labels in
            // CreateParameters, and the ****) marker points to the matching footnote in pt4.
            PrintTable pt2 = base.PrintFunctions.Cross();
            pt2.NewRow();
            pt2.Add(base.PrintFunctions.Text("Opis warunków pracy uwzględniający informacje o występowaniu na stanowisku lub stanowiskach pracy " +
                                             "czynników niebezpiecznych, szkodliwych dla zdrowia lub czynników uciążliwych i innych wynikających ze sposobu wykonywania " +
                                             "pracy, z podaniem wielkości narażenia oraz aktualnych wyników badań i pomiarów czynników szkodliwych dla zdrowia, " +
                                             "wykonanych na tym stanowisku/stanowiskach – należy wpisać nazwę czynnika/czynników i wielkość/wielkości narażenia ****):", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            pt2.NewRow();
            pt2.Add(base.PrintFunctions.Space());
            pt2.NewRow();
            pt2.Add(base.PrintFunctions.Text("I. Czynniki fizyczne:", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            pt2.NewRow();
            pt2.Add(base.PrintFunctions.Text(GetParameter("SkierowanieBadania", "CZYNNIKI_FIZYCZNE").AsString, 100, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            pt2.NewRow();
            pt2.Add(base.PrintFunctions.Space());
            pt2.NewRow();
            pt2.Add(base.PrintFunctions.Text("II. Pyły:", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            pt2.NewRow();
            pt2.Add(base.PrintFunctions.Text(GetParameter("SkierowanieBadania", "PYLY").AsString, 100, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            pt2.NewRow();
            pt2.Add(base.PrintFunctions.Space());
            pt2.NewRow();
            pt2.Add(base.PrintFunctions.Text("III. Czynniki chemiczne:", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            pt2.NewRow();
            pt2.Add(base.PrintFunctions.Text(GetParameter("SkierowanieBadania", "CZYNNIKI_CHEMICZNE").AsString, 100, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            pt2.NewRow();
            pt2.Add(base.PrintFunctions.Space());
            pt2.NewRow();
            pt2.Add(base.PrintFunctions.Text("IV. Czynniki biologiczne:", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            pt2.NewRow();
            pt2.Add(base.PrintFunctions.Text(GetParameter("SkierowanieBadania", "CZYNNIKI_BIOLOGICZNE").AsString, 100, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            pt2.NewRow();
            pt2.Add(base.PrintFunctions.Space());
            pt2.NewRow();
            pt2.Add(base.PrintFunctions.Text("V. Inne czynniki, w tym niebezpieczne:", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            pt2.NewRow();
            pt2.Add(base.PrintFunctions.Text(GetParameter("SkierowanieBadania", "INNE_CZYNNIKI").AsString, 100, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            pt2.NewRow();
            pt2.Add(base.PrintFunctions.Space());
            pt2.NewRow();
            // The closing count line is printed as caption text only, with no value added after
            // it.
            pt2.Add(base.PrintFunctions.Text("Łączna liczba czynników niebezpiecznych, szkodliwych dla zdrowia lub czynników uciążliwych " +
                                             "i innych wynikających ze sposobu wykonywania pracy wskazanych w skierowaniu:",
                                              100, 0, StringAlignment.Near, true, FontStyle.Regular, 8));

            pt2.Close();



            // Signature block. A blank 50-wide left cell pushes the dotted line and its caption
            // into the right half, and the caption is set at font size 6.
            PrintTable pt3 = base.PrintFunctions.Cross();
            pt3.NewRow();
            pt3.Add(base.PrintFunctions.Text(" ", 50, 0, StringAlignment.Center, false, FontStyle.Regular, 8));
            pt3.Add(base.PrintFunctions.Text("......................................................................................", 50, 0, StringAlignment.Center, false, FontStyle.Regular, 8));
            pt3.NewRow();
            pt3.Add(base.PrintFunctions.Text(" ", 50, 0, StringAlignment.Center, false, FontStyle.Regular, 8));
            pt3.Add(base.PrintFunctions.Text("podpis pracodawcy", 50, 0, StringAlignment.Center, false, FontStyle.Regular, 6));
            pt3.Close();

            // Footnotes at font size 6, matching the asterisk markers used in pt1 and pt2.
            PrintTable pt4 = base.PrintFunctions.Cross();
            pt4.NewRow();
            pt4.Add(base.PrintFunctions.Text("*) Niepotrzebne skreślić.", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 6));
            
            pt4.NewRow();
            pt4.Add(base.PrintFunctions.Text("**) W przypadku osoby, której nie nadano numeru PESEL – seria, numer i nazwa dokumentu stwierdzającego tożsamość, " +
                                            "a w przypadku osoby przyjmowanej do pracy – data urodzenia.", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 6));
            pt4.NewRow();
            pt4.Add(base.PrintFunctions.Text("***) Opisać: rodzaj pracy, podstawowe czynności, sposób i czas ich wykonywania.", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 6));
            pt4.NewRow();
            pt4.Add(base.PrintFunctions.Text("****) Opis warunków pracy uwzględniający w szczególności przepisy:", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 6));
            pt4.NewRow();
            pt4.Add(base.PrintFunctions.Text("1) wydane na podstawie:", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 6));
            pt4.NewRow();
            pt4.Add(base.PrintFunctions.Text("a) art. 222 § 3 ustawy z dnia 26 czerwca 1974 r. – Kodeks pracy dotyczące wykazu substancji chemicznych, ich mieszanin, " +
                                            "czynników lub procesów technologicznych o działaniu rakotwórczym lub mutagennym,", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 6));
            pt4.NewRow();
            pt4.Add(base.PrintFunctions.Text("b) art. 2221 § 3 ustawy z dnia 26 czerwca 1974 r. – Kodeks pracy dotyczące wykazu szkodliwych czynników biologicznych,", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 6));
            pt4.NewRow();
            pt4.Add(base.PrintFunctions.Text("c) art. 227 § 2 ustawy z dnia 26 czerwca 1974 r. – Kodeks pracy dotyczące badań i pomiarów czynników szkodliwych dla zdrowia,", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 6));
            pt4.NewRow();
            pt4.Add(base.PrintFunctions.Text("d) art. 228 § 3 ustawy z dnia 26 czerwca 1974 r. – Kodeks pracy dotyczące wykazu najwyższych dopuszczalnych stężeń i natężeń " +
                                             "czynników szkodliwych dla zdrowia w środowisku pracy,", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 6));
            pt4.NewRow();
            pt4.Add(base.PrintFunctions.Text("e) art. 25 pkt 1 ustawy z dnia 29 listopada 2000 r. – Prawo atomowe " +
                                             "(Dz. U. z 2014 r. poz. 1512) dotyczące dawek granicznych promieniowania jonizującego;", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 6));
            pt4.NewRow();
            pt4.Add(base.PrintFunctions.Text("2) załącznika nr 1 do rozporządzenia Ministra Zdrowia i Opieki Społecznej z dnia 30 maja 1996 r. w sprawie przeprowadzania badań " +
                                             "lekarskich pracowników, zakresu profilaktycznej opieki zdrowotnej nad pracownikami oraz orzeczeń lekarskich wydawanych do celów " +
                                             "przewidzianych w Kodeksie pracy (Dz. U. nr 69, poz. 332, z późn. zm.).", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 6));
            pt4.NewRow();
            // The leading CR LF puts a blank line before the note about the two copies.
            pt4.Add(base.PrintFunctions.Text("\r\nSkierowanie na badania lekarskie jest wydawane w dwóch egzemplarzach, z których jeden otrzymuje osoba kierowana na badania.", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 6));
            pt4.Close();

            // Emission order: header, two spacers, title, two spacers, pt1, pt2 with no gap,
            // spacers, signature, spacers, footnotes. Reordering these Add calls reorders the
            // printed page.
            base.PrintManager.Add(pt);
            base.PrintManager.Add(base.PrintFunctions.Space());
            base.PrintManager.Add(base.PrintFunctions.Space());
            
            // Uses the Title assigned by the branch above, upper-cased, in bold at size 12. That
            // assignment must therefore stay before this line.
            base.PrintManager.Add(base.PrintFunctions.Text(Title.ToUpper(), 100, 0, StringAlignment.Center, true, FontStyle.Bold, 12));
            base.PrintManager.Add(base.PrintFunctions.Space());
            base.PrintManager.Add(base.PrintFunctions.Space());

            base.PrintManager.Add(pt1);
            base.PrintManager.Add(pt2);
            base.PrintManager.Add(base.PrintFunctions.Space());
            base.PrintManager.Add(base.PrintFunctions.Space());

            base.PrintManager.Add(pt3);
            
            base.PrintManager.Add(base.PrintFunctions.Space());
            base.PrintManager.Add(base.PrintFunctions.Space());
            base.PrintManager.Add(pt4);

    
            // Closes the document opened by BeginDocument. Every PrintManager.Add above falls
            // between these two calls.
            base.EndDocument();
        }
    } 
}
