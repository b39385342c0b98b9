/*
 * Builds a two-page printed pay statement for one payout. It reads a single joined row of payout,
 * contract and employee data, then derives a document title and a company header line from stored
 * settings. From that row it assembles several label/value tables and hands them to the print
 * manager in a fixed order. The constructor only forwards its arguments to the base class,
 * CreateParameters switches on parameter saving, and CreatePrint does all the work. Every amount
 * shown, including the totals, is read from a column of that one row; nothing is added up here.
 * Each inner table is closed before being nested into a titled wrapper table.
 */
using Galnevex.Library;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;

namespace TalroVia.KadryPlace
{
    /// <summary>
    /// A print module whose content depends entirely on the payout chosen by the inherited Id and
    /// on company and preference settings; the constructor's data rows are not read anywhere in
    /// this class.
    /// </summary>
    public class WydrukZestawienieSkladnikowPlacowych : PrintModule
    {
        #region Public - konstruktor
        // Public - konstruktor
        /// <summary>
        /// Konstruktor umożliwiający utworzenie wydruku za pomocą kolekcji.
        /// </summary>
        /// <param name="printManager">Manager do tworzenia wydruku</param>
        /// <param name="dataRows">Wiersze danych używanych do wydruku</param>
        public WydrukZestawienieSkladnikowPlacowych(PrintManager printManager, Collection<DataRow> dataRows)
            : base(printManager, dataRows)
        { }
        #endregion

        #region Protected - metody
        /// <summary>
        /// Ustawia parametry wydruku.
        /// </summary>
        protected override void CreateParameters()
        {
            // This is the only parameter this override sets; no other print parameters are
            // configured here.
            SaveParameters = true;
        }
        #endregion

        #region Public - metody
        /// <summary>
        /// Tworzy zawartość wydruku.
        /// </summary>
        public override void CreatePrint()
        {
            #region Pobranie niezbędnych informacji z bazy
            // Fetches the single row that feeds every cell below, keyed by the payout id in Id and
            // with columns chosen by Umowa.Pola(false, false, true). Because both joins are left
            // outer joins, a payout with no matching contract or employee still returns a row, but
            // the columns from those tables come back null. Any column named in the dr[...]
            // lookups below must be in that column list, or the lookup fails when the table is
            // built.
            DataRow dr = DataBase.TopSelect(Umowa.Pola(false, false, true),
                "(WYPLATA W LEFT OUTER JOIN UMOWA U ON U.ID_UMOWA = W.ID_UMOWA) " +
                "LEFT OUTER JOIN PRACOWNIK P ON P.ID_PRACOWNIK = U.ID_PRACOWNIK",
                $"W.ID_WYPLATA = {Id}", "", "");
            #endregion

            #region Ustawienie metadanych
            // Opens the document before the title is assigned and before any content is added;
            // EndDocument at the end of this method closes it, so every Add call must stay between
            // the two.
            BeginDocument();

            // With a multi-database licence, the company name from the "DaneFirmy" settings is
            // added as the last " - " segment of the title. Without that licence the title stops
            // at the month. The title puts the surname before the first name, while the table
            // below shows the first name first.
            if (License.IsMultiDataBase)
                Title = $"Zestawienie składników płacowych - {dr["NAZWISKO"]} {dr["IMIE"]} - " +
                    $"{dr["ROK"]} - {Utils.ToMonthString(dr["MIESIAC"])} - {Settings.ReadString("DaneFirmy", "NazwaFirmy", "")}";
            else
                Title = $"Zestawienie składników płacowych - {dr["NAZWISKO"]} {dr["IMIE"]} - " +
                    $"{dr["ROK"]} - {Utils.ToMonthString(dr["MIESIAC"])}";
            // The company header is built from five "DaneFirmy" settings: name, address, postal
            // code plus town, and NIP.
            string naglowek = "";
            // Only the company name is trimmed; the other parts are used as read.
            naglowek = Settings.ReadString("DaneFirmy", "NazwaFirmy", "").Trim();
            // Separators are added whether or not a setting has a value, so a missing address
            // still leaves its ", " in the line.
            naglowek += ", " + Settings.ReadString("DaneFirmy", "Adres", "");
            naglowek += ", " + Settings.ReadString("DaneFirmy", "Kod", "") + " " + Settings.ReadString("DaneFirmy", "Miejscowosc", "");
            // The finished line is printed with HeaderSmall just under the main header, near the
            // end of this method.
            naglowek += ", NIP: " + Settings.ReadString("DaneFirmy", "NIP", "");
            #endregion

            #region Lewa tabela
            // Employee and month block, two rows of label plus bold value. The 70/30 width pair
            // used in every row of every table here adds up to the 100 used by the full-width
            // section titles. This table is added to the page on its own, without a titled
            // wrapper.
            PrintTable prt_left_top = PrintFunctions.Table();
            prt_left_top.NewRow();
            prt_left_top.Add(PrintFunctions.Text("Imię i nazwisko pracownika", 70));
            // The value cell arguments (width 30, 0.5f, alignment, true, bold) are the same in
            // every value cell below, except that amounts use StringAlignment.Far instead of Near.
            prt_left_top.Add(PrintFunctions.Text(dr["IMIE"] + " " + dr["NAZWISKO"], 30, 0.5f, StringAlignment.Near, true, FontStyle.Bold));
            prt_left_top.NewRow();
            prt_left_top.Add(PrintFunctions.Text("Miesiąc", 70));
            // The month name comes from Utils.ToMonthString and is followed by the year, for
            // example "<month name> 2024" for ROK 2024.
            prt_left_top.Add(PrintFunctions.Text(Utils.ToMonthString(dr["MIESIAC"]) + " " + dr["ROK"], 30, 0.5f, StringAlignment.Near, true, FontStyle.Bold));
            prt_left_top.Close();
            #endregion

            #region Prawa, góra tabeli
            // Pay components table, with a fixed set of 15 rows. Each amount is formatted with
            // Utils.ToCurrencyString and followed by " zł", with the value cell right-aligned.
            PrintTable prt_right_top = PrintFunctions.Table();
            prt_right_top.NewRow();
            prt_right_top.Add(PrintFunctions.Text("Płaca podstawowa", 70));
            prt_right_top.Add(PrintFunctions.Text(Utils.ToCurrencyString(dr["PLACA_PODSTAWOWA"]) + " zł", 30, 0.5f,
                StringAlignment.Far, true, FontStyle.Bold));
            prt_right_top.NewRow();
            // The labels for DODATEK1 to DODATEK3 come from the "Preferencje" settings keys
            // Dodatek1 to Dodatek3, with the literal text as the default when a key is not set.
            // Renaming a bonus in settings changes only its label, not which column is printed.
            prt_right_top.Add(PrintFunctions.Text(Settings.ReadString("Preferencje", "Dodatek1", "Dodatek funkcyjny"), 70));
            prt_right_top.Add(PrintFunctions.Text(Utils.ToCurrencyString(dr["DODATEK1"]) + " zł", 30, 0.5f,
                StringAlignment.Far, true, FontStyle.Bold));
            prt_right_top.NewRow();
            prt_right_top.Add(PrintFunctions.Text(Settings.ReadString("Preferencje", "Dodatek2", "Dodatek stażowy"), 70));
            prt_right_top.Add(PrintFunctions.Text(Utils.ToCurrencyString(dr["DODATEK2"]) + " zł", 30, 0.5f,
                StringAlignment.Far, true, FontStyle.Bold));
            prt_right_top.NewRow();
            prt_right_top.Add(PrintFunctions.Text(Settings.ReadString("Preferencje", "Dodatek3", "Premia uznaniowa"), 70));
            prt_right_top.Add(PrintFunctions.Text(Utils.ToCurrencyString(dr["DODATEK3"]) + " zł", 30, 0.5f,
                StringAlignment.Far, true, FontStyle.Bold));
            prt_right_top.NewRow();
            prt_right_top.Add(PrintFunctions.Text("Wynagrodzenie za pracę w nadgodzinach", 70));
            prt_right_top.Add(PrintFunctions.Text(Utils.ToCurrencyString(dr["NADGODZINY"]) + " zł", 30, 0.5f,
                StringAlignment.Far, true, FontStyle.Bold));
            prt_right_top.NewRow();
            prt_right_top.Add(PrintFunctions.Text("Wynagrodzenie za okres niezdolności do pracy", 70));
            prt_right_top.Add(PrintFunctions.Text(Utils.ToCurrencyString(dr["WYNAGRODZENIE_ZA_CZAS_NIEZDOLNOSCI"]) + " zł", 30, 0.5f,
                StringAlignment.Far, true, FontStyle.Bold));
            prt_right_top.NewRow();
            prt_right_top.Add(PrintFunctions.Text("Zasiłek", 70));
            prt_right_top.Add(PrintFunctions.Text(Utils.ToCurrencyString(dr["ZASILEK"]) + " zł", 30, 0.5f,
                StringAlignment.Far, true, FontStyle.Bold));
            prt_right_top.NewRow();
            prt_right_top.Add(PrintFunctions.Text("Inne świadczenia podlegające ZUS, ale nie podlegające PDOF", 70));
            prt_right_top.Add(PrintFunctions.Text(Utils.ToCurrencyString(dr["SWIADCZENIE_PODLEGAJACE_ZUS"]) + " zł", 30, 0.5f,
                StringAlignment.Far, true, FontStyle.Bold));
            prt_right_top.NewRow();
            prt_right_top.Add(PrintFunctions.Text("Inne świadczenia podlegające PDOF, niepodlegające ZUS", 70));
            prt_right_top.Add(PrintFunctions.Text(Utils.ToCurrencyString(dr["SWIADCZENIE_PODLEGAJACE_PDOF"]) + " zł", 30, 0.5f,
                StringAlignment.Far, true, FontStyle.Bold));
            prt_right_top.NewRow();
            prt_right_top.Add(PrintFunctions.Text("Ekwiwalent urlopowy", 70));
            prt_right_top.Add(PrintFunctions.Text(Utils.ToCurrencyString(dr["EKWIWALENT_URLOPOWY"]) + " zł", 30, 0.5f,
                StringAlignment.Far, true, FontStyle.Bold));
            prt_right_top.NewRow();
            prt_right_top.Add(PrintFunctions.Text("Dodatki", 70));
            prt_right_top.Add(PrintFunctions.Text(Utils.ToCurrencyString(dr["DODATEK"]) + " zł", 30, 0.5f,
                StringAlignment.Far, true, FontStyle.Bold));
            prt_right_top.NewRow();
            prt_right_top.Add(PrintFunctions.Text("Inne świadczenia", 70));
            prt_right_top.Add(PrintFunctions.Text(Utils.ToCurrencyString(dr["INNE_SWIADCZENIA"]) + " zł", 30, 0.5f,
                StringAlignment.Far, true, FontStyle.Bold));
            prt_right_top.NewRow();
            prt_right_top.Add(PrintFunctions.Text("Zajęcie komornicze", 70));
            prt_right_top.Add(PrintFunctions.Text(Utils.ToCurrencyString(dr["ZAJECIE_KOMORNICZE"]) + " zł", 30, 0.5f,
                StringAlignment.Far, true, FontStyle.Bold));
            prt_right_top.NewRow();
            // The label key Inne1 pairs with the UBEZPIECZENIE column and Inne2 with INNE; the key
            // names do not match the column names, so keep each label and value pair together when
            // editing.
            prt_right_top.Add(PrintFunctions.Text(Settings.ReadString("Preferencje", "Inne1", "Składka grupowego ubezpieczenia na życie"), 70));
            prt_right_top.Add(PrintFunctions.Text(Utils.ToCurrencyString(dr["UBEZPIECZENIE"]) + " zł", 30, 0.5f,
                StringAlignment.Far, true, FontStyle.Bold));
            prt_right_top.NewRow();
            prt_right_top.Add(PrintFunctions.Text(Settings.ReadString("Preferencje", "Inne2", "Inne"), 70));
            prt_right_top.Add(PrintFunctions.Text(Utils.ToCurrencyString(dr["INNE"]) + " zł", 30, 0.5f,
                StringAlignment.Far, true, FontStyle.Bold));
            // Closed before being nested at the "Łączenie tabel" step, as done for every inner
            // table in this method.
            prt_right_top.Close();
            #endregion

            #region Łączenie tabel
            // Wrapper table: the first row is the spaced-out section title spanning the full width
            // with PrintFunctions.Fill, and the second row holds the closed components table. The
            // deductions, employer-cost and summary sections below use the same two-row pattern.
            PrintTable prt_top = PrintFunctions.Table();
            prt_top.NewRow();
            prt_top.Add(PrintFunctions.Text("S K Ł A D N I K I    W Y N A G R O D Z E N I A", 100,
                0.5f, StringAlignment.Center, true, FontStyle.Bold), PrintFunctions.Fill);
            prt_top.NewRow();
            prt_top.Add(prt_right_top);
            prt_top.Close();
            #endregion

            #region Prawa, dół tabeli
            // Deductions table. It has 12 rows when there is no PPK and 13 when JEST_PPK is true.
            // The PPK row goes between the social insurance total and the health insurance base.
            PrintTable prt_right_bottom = PrintFunctions.Table();
            prt_right_bottom.NewRow();
            prt_right_bottom.Add(PrintFunctions.Text("Podstawa wymiaru składek na ubezpieczenia społeczne", 70));
            prt_right_bottom.Add(PrintFunctions.Text(Utils.ToCurrencyString(dr["PODSTAWA_NALICZANIA_SPOLECZNEGO"]) + " zł", 30, 0.5f,
                StringAlignment.Far, true, FontStyle.Bold));
            prt_right_bottom.NewRow();
            prt_right_bottom.Add(PrintFunctions.Text("Składka ubezpieczenia emerytalnego", 70));
            prt_right_bottom.Add(PrintFunctions.Text(Utils.ToCurrencyString(dr["SKLADKA_UBEZPIECZENIA_EMERYTALNEGO"]) + " zł", 30, 0.5f,
                StringAlignment.Far, true, FontStyle.Bold));
            prt_right_bottom.NewRow();
            prt_right_bottom.Add(PrintFunctions.Text("Składka ubezpieczenia rentowego", 70));
            prt_right_bottom.Add(PrintFunctions.Text(Utils.ToCurrencyString(dr["SKLADKA_UBEZPIECZENIA_RENTOWEGO"]) + " zł", 30, 0.5f,
                StringAlignment.Far, true, FontStyle.Bold));
            prt_right_bottom.NewRow();
            prt_right_bottom.Add(PrintFunctions.Text("Składka ubezpieczenia chorobowego", 70));
            prt_right_bottom.Add(PrintFunctions.Text(Utils.ToCurrencyString(dr["SKLADKA_UBEZPIECZENIA_CHOROBOWEGO"]) + " zł", 30, 0.5f,
                StringAlignment.Far, true, FontStyle.Bold));
            prt_right_bottom.NewRow();
            // This total is printed from SUMA_UBEZPIECZEN_SPOLECZNYCH as stored, not summed from
            // the three contribution rows above it.
            prt_right_bottom.Add(PrintFunctions.Text("Razem składki na ubezpieczenia społeczne", 70));
            prt_right_bottom.Add(PrintFunctions.Text(Utils.ToCurrencyString(dr["SUMA_UBEZPIECZEN_SPOLECZNYCH"]) + " zł", 30, 0.5f,
                StringAlignment.Far, true, FontStyle.Bold));
            // The PPK row is shown only when Utils.ToBool reads JEST_PPK as true; otherwise
            // PPK_PRACOWNIK is never read.
            if (Utils.ToBool(dr["JEST_PPK"]))
            {
                prt_right_bottom.NewRow();
                prt_right_bottom.Add(PrintFunctions.Text("Składka na pracownicze plany kapitałowe", 70));
                prt_right_bottom.Add(PrintFunctions.Text(Utils.ToCurrencyString(dr["PPK_PRACOWNIK"]) + " zł", 30, 0.5f,
                    StringAlignment.Far, true, FontStyle.Bold));
            }
            prt_right_bottom.NewRow();
            prt_right_bottom.Add(PrintFunctions.Text("Podstawa wymiaru składki na ubezpieczenie zdrowotne", 70));
            prt_right_bottom.Add(PrintFunctions.Text(Utils.ToCurrencyString(dr["PODSTAWA_NALICZANIA_ZDROWOTNEGO"]) + " zł", 30, 0.5f,
                StringAlignment.Far, true, FontStyle.Bold));
            prt_right_bottom.NewRow();
            prt_right_bottom.Add(PrintFunctions.Text("Składka ubezpieczenia zdrowotnego", 70));
            prt_right_bottom.Add(PrintFunctions.Text(Utils.ToCurrencyString(dr["SKLADKA_UBEZPIECZENIA_ZDROWOTNEGO"]) + " zł", 30, 0.5f,
                StringAlignment.Far, true, FontStyle.Bold));
            prt_right_bottom.NewRow();
            // The deductible health contribution is its own column (ODLICZENIE_SKLADKI_ZDROWOTNEJ)
            // and is shown next to the full health contribution, not derived from it here.
            prt_right_bottom.Add(PrintFunctions.Text("Składka ubezpieczenia zdrowotnego do odliczenia od podatku", 70));
            prt_right_bottom.Add(PrintFunctions.Text(Utils.ToCurrencyString(dr["ODLICZENIE_SKLADKI_ZDROWOTNEJ"]) + " zł", 30, 0.5f,
                StringAlignment.Far, true, FontStyle.Bold));
            prt_right_bottom.NewRow();
            prt_right_bottom.Add(PrintFunctions.Text("Koszt uzyskania przychodów", 70));
            prt_right_bottom.Add(PrintFunctions.Text(Utils.ToCurrencyString(dr["KOSZT_UZYSKANIA"]) + " zł", 30, 0.5f,
                StringAlignment.Far, true, FontStyle.Bold));
            prt_right_bottom.NewRow();
            prt_right_bottom.Add(PrintFunctions.Text("Podstawa naliczenia zaliczki na podatek dochodowy", 70));
            prt_right_bottom.Add(PrintFunctions.Text(Utils.ToCurrencyString(dr["PODSTAWA_OPODATKOWANIA"]) + " zł", 30, 0.5f,
                StringAlignment.Far, true, FontStyle.Bold));
            prt_right_bottom.NewRow();
            prt_right_bottom.Add(PrintFunctions.Text("Zaliczka na podatek dochodowy", 70));
            prt_right_bottom.Add(PrintFunctions.Text(Utils.ToCurrencyString(dr["ZALICZKA_PODATEK"]) + " zł", 30, 0.5f,
                StringAlignment.Far, true, FontStyle.Bold));
            prt_right_bottom.NewRow();
            prt_right_bottom.Add(PrintFunctions.Text("Pobrana zaliczka na podatek dochodowy", 70));
            prt_right_bottom.Add(PrintFunctions.Text(Utils.ToCurrencyString(dr["POBRANA_ZALICZKA"]) + " zł", 30, 0.5f,
                StringAlignment.Far, true, FontStyle.Bold));
            prt_right_bottom.Close();
            #endregion

            #region Łączenie tabel
            // Wraps the deductions table under the "O D L I C Z E N I A" title, following the same
            // pattern as the components wrapper.
            PrintTable prt_bottom = PrintFunctions.Table();
            prt_bottom.NewRow();
            prt_bottom.Add(PrintFunctions.Text("O D L I C Z E N I A", 100,
                0.5f, StringAlignment.Center, true, FontStyle.Bold), PrintFunctions.Fill);
            prt_bottom.NewRow();
            prt_bottom.Add(prt_right_bottom);
            prt_bottom.Close();
            #endregion

            #region Koszty bocznie
            // Employer-cost table. It repeats the social insurance base from the deductions table,
            // but every contribution comes from the PRACODAWCA_* columns rather than the employee
            // columns. That gives eight fixed rows before the optional PPK row and the final sum.
            PrintTable prt_boczne = PrintFunctions.Table();
            prt_boczne.NewRow();
            prt_boczne.Add(PrintFunctions.Text("Podstawa wymiaru składek na ubezpieczenia społeczne", 70));
            prt_boczne.Add(PrintFunctions.Text(Utils.ToCurrencyString(dr["PODSTAWA_NALICZANIA_SPOLECZNEGO"]) + " zł", 30, 0.5f,
                StringAlignment.Far, true, FontStyle.Bold));
            prt_boczne.NewRow();
            prt_boczne.Add(PrintFunctions.Text("Składka ubezpieczenia emerytalnego", 70));
            prt_boczne.Add(PrintFunctions.Text(Utils.ToCurrencyString(dr["PRACODAWCA_SKLADKA_EMERYTALNA"]) + " zł", 30, 0.5f,
                StringAlignment.Far, true, FontStyle.Bold));
            prt_boczne.NewRow();
            prt_boczne.Add(PrintFunctions.Text("Składka ubezpieczenia rentowego", 70));
            prt_boczne.Add(PrintFunctions.Text(Utils.ToCurrencyString(dr["PRACODAWCA_SKLADKA_RENTOWA"]) + " zł", 30, 0.5f,
                StringAlignment.Far, true, FontStyle.Bold));
            prt_boczne.NewRow();
            prt_boczne.Add(PrintFunctions.Text("Składka ubezpieczenia chorobowego", 70));
            prt_boczne.Add(PrintFunctions.Text(Utils.ToCurrencyString(dr["PRACODAWCA_SKLADKA_CHOROBOWA"]) + " zł", 30, 0.5f,
                StringAlignment.Far, true, FontStyle.Bold));
            prt_boczne.NewRow();
            prt_boczne.Add(PrintFunctions.Text("Składka ubezpieczenia wypadkowego", 70));
            prt_boczne.Add(PrintFunctions.Text(Utils.ToCurrencyString(dr["PRACODAWCA_SKLADKA_WYPADKOWA"]) + " zł", 30, 0.5f,
                StringAlignment.Far, true, FontStyle.Bold));
            prt_boczne.NewRow();
            prt_boczne.Add(PrintFunctions.Text("Składka na fundusz pracy", 70));
            prt_boczne.Add(PrintFunctions.Text(Utils.ToCurrencyString(dr["PRACODAWCA_FP"]) + " zł", 30, 0.5f,
                StringAlignment.Far, true, FontStyle.Bold));
            prt_boczne.NewRow();
            prt_boczne.Add(PrintFunctions.Text("Składka na fundusz gwarantowanych świadczeń pracowniczych", 70));
            prt_boczne.Add(PrintFunctions.Text(Utils.ToCurrencyString(dr["PRACODAWCA_FGSP"]) + " zł", 30, 0.5f,
                StringAlignment.Far, true, FontStyle.Bold));
            prt_boczne.NewRow();
            prt_boczne.Add(PrintFunctions.Text("Składka na fundusz emerytur pomostowych", 70));
            prt_boczne.Add(PrintFunctions.Text(Utils.ToCurrencyString(dr["PRACODAWCA_FEP"]) + " zł", 30, 0.5f,
                StringAlignment.Far, true, FontStyle.Bold));
            prt_boczne.NewRow();
            // Same JEST_PPK test as in the deductions table. Here the employer's share comes from
            // PPK_PRACODAWCA.
            if (Utils.ToBool(dr["JEST_PPK"]))
            {
                prt_boczne.NewRow();
                prt_boczne.Add(PrintFunctions.Text("Składka na pracownicze plany kapitałowe", 70));
                prt_boczne.Add(PrintFunctions.Text(Utils.ToCurrencyString(dr["PPK_PRACODAWCA"]) + " zł", 30, 0.5f,
                    StringAlignment.Far, true, FontStyle.Bold));
            }
            prt_boczne.NewRow();
            // The employer total is read from SUMA_SKLADEK_PRACODAWCY, so it shows the stored
            // value even if it differs from the sum of the rows listed above.
            prt_boczne.Add(PrintFunctions.Text("Suma składek pracodawcy", 70));
            prt_boczne.Add(PrintFunctions.Text(Utils.ToCurrencyString(dr["SUMA_SKLADEK_PRACODAWCY"]) + " zł", 30, 0.5f,
                StringAlignment.Far, true, FontStyle.Bold));
            prt_boczne.Close();
            #endregion

            #region Łączenie koszty bocznie
            // Wraps the employer-cost table under its title in the same two-row form.
            PrintTable prt_boczneGora = PrintFunctions.Table();
            prt_boczneGora.NewRow();
            prt_boczneGora.Add(PrintFunctions.Text("K O S Z T Y    P O Z A P Ł A C O W E", 100,
                0.5f, StringAlignment.Center, true, FontStyle.Bold), PrintFunctions.Fill);
            prt_boczneGora.NewRow();
            prt_boczneGora.Add(prt_boczne);
            prt_boczneGora.Close();
            #endregion

            #region Calkowity Koszt pracodawcy
            // Summary table with four rows: total employer cost, gross pay, total deductions and
            // amount to pay out. All four are stored columns, so this code does not check whether
            // gross minus deductions matches the amount to pay out.
            PrintTable prt_calkowity = PrintFunctions.Table();
            prt_calkowity.NewRow();
            prt_calkowity.Add(PrintFunctions.Text("Całkowity koszt pracodawcy", 70));
            prt_calkowity.Add(PrintFunctions.Text(Utils.ToCurrencyString(dr["CALKOWITY_KOSZT"]) + " zł", 30, 0.5f,
                StringAlignment.Far, true, FontStyle.Bold));
            prt_calkowity.NewRow();
            prt_calkowity.Add(PrintFunctions.Text("Wynagrodzenie brutto", 70));
            prt_calkowity.Add(PrintFunctions.Text(Utils.ToCurrencyString(dr["BRUTTO"]) + " zł", 30, 0.5f,
                StringAlignment.Far, true, FontStyle.Bold));
            prt_calkowity.NewRow();
            prt_calkowity.Add(PrintFunctions.Text("Suma potrąceń", 70));
            prt_calkowity.Add(PrintFunctions.Text(Utils.ToCurrencyString(dr["POTRACENIA"]) + " zł", 30, 0.5f,
                StringAlignment.Far, true, FontStyle.Bold));
            prt_calkowity.NewRow();
            prt_calkowity.Add(PrintFunctions.Text("Kwota do wypłaty", 70));
            prt_calkowity.Add(PrintFunctions.Text(Utils.ToCurrencyString(dr["WYPLATA"]) + " zł", 30, 0.5f,
                StringAlignment.Far, true, FontStyle.Bold));
            prt_calkowity.Close();
            #endregion

            #region Dół
            // Wraps the summary under the "P O D S U M O W A N I E" title.
            PrintTable prt_dol = PrintFunctions.Table();
            prt_dol.NewRow();
            prt_dol.Add(PrintFunctions.Text("P O D S U M O W A N I E", 100,
                0.5f, StringAlignment.Center, true, FontStyle.Bold), PrintFunctions.Fill);
            prt_dol.NewRow();
            prt_dol.Add(prt_calkowity);
            prt_dol.Close();
            #endregion

            // From here on, the order of the Add calls is the printed order: main header, company
            // line, spacing, the employee and month block, pay components, deductions, a page
            // break, employer costs and the summary.
            PrintManager.Add(PrintFunctions.HeaderLarge("Zestawienie składników płacowych, odliczeń i kosztów pozapłacowych"));
            PrintManager.Add(PrintFunctions.HeaderSmall(naglowek));

            // Two consecutive spaces put a larger gap between the headers and the first table than
            // the single spaces used between sections.
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());

            PrintManager.Add(prt_left_top);

            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(prt_top);
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(prt_bottom);

            // Forces the employer costs and summary onto a second page, whatever space is left on
            // the first.
            PrintManager.NextPage();

            PrintManager.Add(prt_boczneGora);
            PrintManager.Add(PrintFunctions.Space());

            PrintManager.Add(prt_dol);


            // Closes the document opened by BeginDocument. Any content added after this call would
            // fall outside the document.
            EndDocument();
        }
        #endregion
    }
}
