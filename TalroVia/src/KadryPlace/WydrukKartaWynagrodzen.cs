/*
 * Builds a multi-year salary card printout for the employee of the selected payout record, using
 * the PrintModule parameter and print-table framework. CreateParameters offers a presentation mode
 * and a from/to year and month range, with the year lists spanning the payout history of the
 * selected employees. CreatePrint loads the payout-plus-employee row into the shared dane field,
 * then adds a company header and an employee block. For each year in the range it adds a first
 * table of gross pay, ZUS base, costs and social contributions, then on a new page a second table
 * of tax base, health contributions, advance tax and payout amounts. Both year tables select
 * WYPLATA rows month by month, filter months through JestZakres, and print per-month values beside
 * running totals and a closing Razem row.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using Galnevex.Library;

namespace TalroVia.KadryPlace
{
    /// <summary>
    /// Wydruk karty wynagrodzeń
    /// </summary>
    public class WydrukKartaWynagrodzen : PrintModule
    {
        /// <summary>
        /// Combined row of the WYPLATA.ID_UMOWA column and all PRACOWNIK columns for the payout Id,
        /// assigned at the start of CreatePrint; Pracownik, TabelaStrona1 and TabelaStrona2 read
        /// it, so they may only run after that assignment.
        /// </summary>
        private DataRow dane;

        /// <summary>
        /// Konstruktor modułu wydruku karty wynagrodzeń
        /// </summary>
        /// <param name="printManager">Menadżer wydruków</param>
        /// <param name="dataRows">Lista rekordów, na bazie których tworzony jest wydruk</param>
        public WydrukKartaWynagrodzen(PrintManager printManager, Collection<DataRow> dataRows)
            : base(printManager, dataRows)
        {
        }

        /// <summary>
        /// Metoda tworzy parametry wydruku
        /// </summary>
        protected override void CreateParameters()
        {
            SaveParameters = true;
            // Lowest and highest year of any WYPLATA row belonging to the employees referenced by
            // the selected DataRows; the inner subquery turns the selected payout ids into
            // employee ids, so the year list covers those employees' whole payout history, not
            // only the selected payouts.
            int rokOd = Utils.ToInt(DataBase.SimpleSelect("MIN(W1.ROK)", "WYPLATA W1",
                "W1.ID_PRACOWNIK IN (SELECT DISTINCT W2.ID_PRACOWNIK FROM WYPLATA W2 WHERE " +
                DataFunctions.In("W2.ID_WYPLATA", DataRows) + ")", "", ""));
            int rokDo = Utils.ToInt(DataBase.SimpleSelect("MAX(W1.ROK)", "WYPLATA W1",
                "W1.ID_PRACOWNIK IN (SELECT DISTINCT W2.ID_PRACOWNIK FROM WYPLATA W2 WHERE " +
                DataFunctions.In("W2.ID_WYPLATA", DataRows) + ")", "", ""));
            // Raises the upper end to the current year so that year, used below as the default, is
            // offered even when the latest payout is from an earlier year.
            if (rokDo < DateTime.Now.Year) rokDo = DateTime.Now.Year;
            Collection<DataFieldListItem> lataOd = new Collection<DataFieldListItem>();
            Collection<DataFieldListItem> lataDo = new Collection<DataFieldListItem>();
            Collection<DataFieldListItem> miesiaceOd = new Collection<DataFieldListItem>();
            Collection<DataFieldListItem> miesiaceDo = new Collection<DataFieldListItem>();
            // Both year lists are filled with the same values from rokOd to rokDo inclusive; with
            // payouts only in the current year each list holds a single entry.
            for (int i = rokOd; i <= rokDo; i++)
            {
                lataOd.Add(new DataFieldListItem(i));
                lataDo.Add(new DataFieldListItem(i));
            }
            // Month items carry the numbers 1 to 12 as values and the Utils.ToMonthString text for
            // display; JestZakres compares the numeric values.
            for (int i = 1; i <= 12; i++)
            {
                miesiaceOd.Add(new DataFieldListItem(i, Utils.ToMonthString(i)));
                miesiaceDo.Add(new DataFieldListItem(i, Utils.ToMonthString(i)));
            }
            // Default 2 selects payouts by the calendar month of their DATA column; value 1
            // selects by the stored ROK and MIESIAC columns, as done in TabelaStrona1 and
            // TabelaStrona2.
            AddParameter("Sposób prezentacji danych", "KartaWynagrodzen", "SposobPrezentacji",
                new SposobPrezentacjiKartaWynagrodzen(), 2, true);
            // Defaults cover January through December of the current year; these group and key
            // pairs are the ones GetParameter reads back in JestZakres and CreatePrint.
            AddParameter("Od roku", "KartaWynagrodzen", "RokOd", lataOd, DateTime.Now.Year, true);
            AddParameter("Od miesiąca", "KartaWynagrodzen", "MiesiacOd", miesiaceOd, 1, true);
            AddParameter("Do roku", "KartaWynagrodzen", "RokDo", lataDo, DateTime.Now.Year, true);
            AddParameter("Do miesiąca", "KartaWynagrodzen", "MiesiacDo", miesiaceDo, 12, true);
        }

        /// <summary>
        /// Metoda tworzy nagłówek wydruk
        /// </summary>
        /// <returns>Tablica wydruku</returns>
        private PrintTable Naglowek()
        {
            PrintTable table = PrintFunctions.Cross();
            table.NewRow();
            // Both header lines span width 100; the title is bold 12 point and the company line
            // below is bold 8 point.
            table.Add(PrintFunctions.Text("KARTA WYNAGRODZEŃ PRACOWNIKA", 100, 0, StringAlignment.Center, false, FontStyle.Bold, 12));
            table.NewRow();
            // Company name, address, postal code, town and NIP come from the DaneFirmy settings
            // section with empty defaults, so a missing value still leaves its comma or NIP label
            // in the line; only the name is trimmed.
            table.Add(PrintFunctions.Text(Settings.ReadString("DaneFirmy", "NazwaFirmy", "").Trim() + ", " + Settings.ReadString("DaneFirmy", "Adres", "") + ", " +
                Settings.ReadString("DaneFirmy", "Kod", "") + " " + Settings.ReadString("DaneFirmy", "Miejscowosc", "") +
                ", NIP: " + Settings.ReadString("DaneFirmy", "NIP", ""), 100, 0, StringAlignment.Center, false, FontStyle.Bold, 8));
            table.NewRow();
            table.Add(PrintFunctions.Space());
            table.Close();
            return table;
        }

        /// <summary>
        /// Metoda tworzy element zawierający informacje o pracowniku
        /// </summary>
        /// <returns>Tablica wydruku</returns>
        private PrintTable Pracownik()
        {
            PrintTable table = PrintFunctions.Cross();
            table.NewRow();
            // Each employee fact is a label and value pair spanning width 100 in its own row,
            // taken from the dane row.
            table.Add(PrintFunctions.DoubleText("Nazwisko i imię", dane["NAZWISKO"].ToString(), 100, StringAlignment.Near, 8));
            table.NewRow();
            string imiona = dane["IMIE"].ToString();
            // A second first name, when IMIE2 is non-empty, is appended to the first after a
            // comma.
            if (dane["IMIE2"].ToString() != "") imiona = imiona + ", " + dane["IMIE2"];
            // Loads the contract referenced by the payout, then follows ID_UMOWA_ANEKSOWANA links
            // while they are positive, so the employment date shown below comes from the contract
            // at the end of that chain rather than from an annex.
            DataRow umowa = DataBase.TopSelect("*", "UMOWA", "ID_UMOWA = " + dane["ID_UMOWA"]?.ToString(), "", "");
            while (Utils.ToLong(umowa["ID_UMOWA_ANEKSOWANA"]) > 0)
            {
                long idUmowa = Utils.ToLong(umowa["ID_UMOWA_ANEKSOWANA"]);
                umowa = DataBase.TopSelect("*", "UMOWA", string.Format("ID_UMOWA = {0}", idUmowa), "", "");
            }
            table.Add(PrintFunctions.DoubleText("Imiona", imiona, 100, StringAlignment.Near, 8));
            table.NewRow();
            table.Add(PrintFunctions.DoubleText("Ulica, nr budynku, nr lokalu", dane["ADRES"].ToString(), 100, StringAlignment.Near, 8));
            table.NewRow();
            // Postal code and town are joined with one space; a null field becomes empty text in
            // the concatenation.
            table.Add(PrintFunctions.DoubleText("Kod pocztowy i miejscowość", dane["KOD_POCZTOWY"]?.ToString() + " " + dane["MIEJSCOWOSC"]?.ToString(), 100, StringAlignment.Near, 8));
            table.NewRow();
            table.Add(PrintFunctions.DoubleText("Data urodzenia", Utils.ToDateString(dane["DATA_URODZENIA"]), 100, StringAlignment.Near, 8));
            table.NewRow();
            table.Add(PrintFunctions.DoubleText("Imię matki", dane["IMIE_MATKI"].ToString(), 100, StringAlignment.Near, 8));
            table.NewRow();
            table.Add(PrintFunctions.DoubleText("Imię ojca", dane["IMIE_OJCA"].ToString(), 100, StringAlignment.Near, 8));
            table.NewRow();
            table.Add(PrintFunctions.DoubleText("PESEL", dane["PESEL"].ToString(), 100, StringAlignment.Near, 8));
            table.NewRow();
            table.Add(PrintFunctions.DoubleText("NIP", dane["NIP"].ToString(), 100, StringAlignment.Near, 8));
            table.NewRow();
            // Uses the contract reached by the annex loop above, not necessarily the payout's own
            // contract.
            table.Add(PrintFunctions.DoubleText("Data zatrudnienia", Utils.ToDateString(umowa["DATA_ZATRUDNIENIA"]), 100, StringAlignment.Near, 8));
            table.Close();
            return table;
        }

        /// <summary>
        /// Metoda informuje, czy podany okres miesiąc - rok mieści się w wybranym przez użytkownika zakresie dat
        /// </summary>
        /// <param name="rok">Rok do sprawdzenia</param>
        /// <param name="miesiac">Miesiąc do sprawdzenia</param>
        /// <returns>True - okres jest w wybranym zakresie, False - okres nie jest w wybranym zakresie</returns>
        private bool JestZakres(int rok, int miesiac)
        {
            // The range is read from the stored KartaWynagrodzen parameters on every call, so each
            // month check uses the values chosen by the user.
            int rokOd = GetParameter("KartaWynagrodzen", "RokOd").AsInt;
            int rokDo = GetParameter("KartaWynagrodzen", "RokDo").AsInt;
            int miesiacOd = GetParameter("KartaWynagrodzen", "MiesiacOd").AsInt;
            int miesiacDo = GetParameter("KartaWynagrodzen", "MiesiacDo").AsInt;
            // Year and month are folded into one month count so the range test is a plain integer
            // comparison. Example: from 11/2023 to 2/2024 gives 24287 to 24290; month 1 of 2024
            // gives 24289 and passes, month 10 of 2023 gives 24286 and fails.
            int dataOd = rokOd * 12 + miesiacOd;
            int dataDo = rokDo * 12 + miesiacDo;
            int wartosc = rok * 12 + miesiac;
            // Both bounds are inclusive; if the chosen start lies after the end, no month passes
            // and each year table holds only its Razem row.
            return wartosc < dataOd || wartosc > dataDo ? false : true;
        }

        /// <summary>
        /// Metoda tworzy tablicę wydruku dla strony pierwszej kart wynagrodzeń
        /// </summary>
        /// <param name="rok">Rok, którego ma dotyczyć tablica wydruku</param>
        /// <returns>Tablica wydruku</returns>
        private PrintTable TabelaStrona1(int rok)
        {
            // Subheader pairing a current-month column of width 9.5 with a cumulative column of
            // width 13.5; together they match the width 23 of each heading in table2.
            PrintTable table1 = PrintFunctions.Table();
            table1.NewRow();
            table1.Add(PrintFunctions.Text("Za bieżący\r\nmiesiąc [zł]", 9.5f, .5f, StringAlignment.Center, false, FontStyle.Bold, 8), PrintFunctions.Fill);
            table1.Add(PrintFunctions.Text("Narastająco od początku roku [zł]", 13.5f, .5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            table1.Close();
            PrintTable table2 = PrintFunctions.Table();
            table2.NewRow();
            table2.Add(PrintFunctions.Text("Płaca brutto", 23, .5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            table2.Add(PrintFunctions.Text("Podstawa ZUS", 23, .5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            table2.Add(PrintFunctions.Text("Koszty uzyskania przychodów", 23, .5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            table2.Add(PrintFunctions.Text("Kwota składek na ubezpieczenia społeczne potrąconych przez płatnika", 23, .5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            table2.NewRow();
            // The same subheader is placed under each of the four headings, giving eight value
            // columns that the data rows fill in the same order.
            table2.Add(table1);
            table2.Add(table1);
            table2.Add(table1);
            table2.Add(table1);
            table2.Close();
            PrintTable table3 = PrintFunctions.Table();
            table3.NewRow();
            // Left header cell of width 8, like the month labels in the data rows, stacks the word
            // Rok, the year and the word Miesiąc; with four headings of 23 the header totals width
            // 100.
            table3.Add(PrintFunctions.Text("\r\nRok\r\n" + rok.ToString() + "\r\nMiesiąc", 8, .5f, StringAlignment.Center, false, FontStyle.Bold, 8), PrintFunctions.Fill);
            table3.Add(table2);
            table3.Close();
            // Dane
            PrintTable table = PrintFunctions.Table();
            // Running totals start at zero on each call, so cumulative columns restart every year
            // and add up only months that pass JestZakres and have payouts.
            decimal razemBrutto = 0, razemPodstawa = 0, razemKosztyUzyskania = 0, razemSumaUbezpieczen = 0;
            for (int i = 1; i <= 12; i++)
            {
                if (JestZakres(rok, i))
                {
                    decimal miesiac = i;
                    decimal brutto = 0, podstawa = 0, kosztyUzyskania = 0, sumaUbezpieczen = 0;
                    DataTable wyplaty;
                    // Mode 1 matches payouts on their ROK and MIESIAC columns; any other value,
                    // including the default 2, matches on the year and month of DATA, so one
                    // payout can fall into different months depending on the mode.
                    if (GetParameter("KartaWynagrodzen", "SposobPrezentacji").AsInt == 1)
                        wyplaty = DataBase.Select("*", "WYPLATA", string.Format("ID_PRACOWNIK = {0} AND ROK = {1} AND MIESIAC = {2}", dane["ID_PRACOWNIK"], rok, miesiac), "", "", 0, 0);
                    else
                        wyplaty = DataBase.Select("*", "WYPLATA", string.Format("ID_PRACOWNIK = {0} AND YEAR(DATA) = {1} AND MONTH(DATA) = {2}", dane["ID_PRACOWNIK"], rok, miesiac), "", "", 0, 0);
                    // A month without matching payouts gets no row and leaves the totals
                    // unchanged.
                    if (wyplaty.Rows.Count > 0)
                    {
                        foreach (DataRow wyplata in wyplaty.Rows)
                        {
                            // Several payouts in one month are summed; gross pay here adds
                            // SWIADCZENIE_PODLEGAJACE_PDOF on top of BRUTTO.
                            brutto = brutto + Utils.ToDecimal(wyplata["BRUTTO"]) + Utils.ToDecimal(wyplata["SWIADCZENIE_PODLEGAJACE_PDOF"]);
                            podstawa = podstawa + Utils.ToDecimal(wyplata["PODSTAWA_NALICZANIA_SPOLECZNEGO"]);
                            kosztyUzyskania = kosztyUzyskania + Utils.ToDecimal(wyplata["KOSZT_UZYSKANIA"]);
                            sumaUbezpieczen = sumaUbezpieczen + Utils.ToDecimal(wyplata["SUMA_UBEZPIECZEN_SPOLECZNYCH"]);
                        }
                        // Month sums go into the year totals before the row is printed, so each
                        // cumulative column already includes the current month.
                        razemBrutto = razemBrutto + brutto;
                        razemPodstawa = razemPodstawa + podstawa;
                        razemKosztyUzyskania = razemKosztyUzyskania + kosztyUzyskania;
                        razemSumaUbezpieczen = razemSumaUbezpieczen + sumaUbezpieczen;
                        table.NewRow();
                        // The month label is printed as a Roman numeral in a width-8 cell, lining
                        // up with the Rok/Miesiąc header cell.
                        switch (i)
                        {
                            case 1: table.Add(PrintFunctions.Text("I", 8, .5f, StringAlignment.Center, true, FontStyle.Regular, 8)); break;
                            case 2: table.Add(PrintFunctions.Text("II", 8, .5f, StringAlignment.Center, true, FontStyle.Regular, 8)); break;
                            case 3: table.Add(PrintFunctions.Text("III", 8, .5f, StringAlignment.Center, true, FontStyle.Regular, 8)); break;
                            case 4: table.Add(PrintFunctions.Text("IV", 8, .5f, StringAlignment.Center, true, FontStyle.Regular, 8)); break;
                            case 5: table.Add(PrintFunctions.Text("V", 8, .5f, StringAlignment.Center, true, FontStyle.Regular, 8)); break;
                            case 6: table.Add(PrintFunctions.Text("VI", 8, .5f, StringAlignment.Center, true, FontStyle.Regular, 8)); break;
                            case 7: table.Add(PrintFunctions.Text("VII", 8, .5f, StringAlignment.Center, true, FontStyle.Regular, 8)); break;
                            case 8: table.Add(PrintFunctions.Text("VIII", 8, .5f, StringAlignment.Center, true, FontStyle.Regular, 8)); break;
                            case 9: table.Add(PrintFunctions.Text("IX", 8, .5f, StringAlignment.Center, true, FontStyle.Regular, 8)); break;
                            case 10: table.Add(PrintFunctions.Text("X", 8, .5f, StringAlignment.Center, true, FontStyle.Regular, 8)); break;
                            case 11: table.Add(PrintFunctions.Text("XI", 8, .5f, StringAlignment.Center, true, FontStyle.Regular, 8)); break;
                            case 12: table.Add(PrintFunctions.Text("XII", 8, .5f, StringAlignment.Center, true, FontStyle.Regular, 8)); break;
                        }
                        // Values alternate current month and cumulative for each of the four
                        // headings, in the heading order of table2.
                        table.Add(PrintFunctions.Text(Utils.ToCurrencyString(brutto), 9.5f, .5f, StringAlignment.Far, true, FontStyle.Regular, 8));
                        table.Add(PrintFunctions.Text(Utils.ToCurrencyString(razemBrutto), 13.5f, .5f, StringAlignment.Far, true, FontStyle.Regular, 8));
                        table.Add(PrintFunctions.Text(Utils.ToCurrencyString(podstawa), 9.5f, .5f, StringAlignment.Far, true, FontStyle.Regular, 8));
                        table.Add(PrintFunctions.Text(Utils.ToCurrencyString(razemPodstawa), 13.5f, .5f, StringAlignment.Far, true, FontStyle.Regular, 8));
                        table.Add(PrintFunctions.Text(Utils.ToCurrencyString(kosztyUzyskania), 9.5f, .5f, StringAlignment.Far, true, FontStyle.Regular, 8));
                        table.Add(PrintFunctions.Text(Utils.ToCurrencyString(razemKosztyUzyskania), 13.5f, .5f, StringAlignment.Far, true, FontStyle.Regular, 8));
                        table.Add(PrintFunctions.Text(Utils.ToCurrencyString(sumaUbezpieczen), 9.5f, .5f, StringAlignment.Far, true, FontStyle.Regular, 8));
                        table.Add(PrintFunctions.Text(Utils.ToCurrencyString(razemSumaUbezpieczen), 13.5f, .5f, StringAlignment.Far, true, FontStyle.Regular, 8));
                    }
                }
            }
            table.NewRow();
            // The Razem row prints each year total twice, under the current-month and the
            // cumulative column, since both equal the sum of the printed months.
            table.Add(PrintFunctions.Text("Razem:", 8, .5f, StringAlignment.Center, true, FontStyle.Regular, 8));
            table.Add(PrintFunctions.Text(Utils.ToCurrencyString(razemBrutto), 9.5f, .5f, StringAlignment.Far, true, FontStyle.Regular, 8));
            table.Add(PrintFunctions.Text(Utils.ToCurrencyString(razemBrutto), 13.5f, .5f, StringAlignment.Far, true, FontStyle.Regular, 8));
            table.Add(PrintFunctions.Text(Utils.ToCurrencyString(razemPodstawa), 9.5f, .5f, StringAlignment.Far, true, FontStyle.Regular, 8));
            table.Add(PrintFunctions.Text(Utils.ToCurrencyString(razemPodstawa), 13.5f, .5f, StringAlignment.Far, true, FontStyle.Regular, 8));
            table.Add(PrintFunctions.Text(Utils.ToCurrencyString(razemKosztyUzyskania), 9.5f, .5f, StringAlignment.Far, true, FontStyle.Regular, 8));
            table.Add(PrintFunctions.Text(Utils.ToCurrencyString(razemKosztyUzyskania), 13.5f, .5f, StringAlignment.Far, true, FontStyle.Regular, 8));
            table.Add(PrintFunctions.Text(Utils.ToCurrencyString(razemSumaUbezpieczen), 9.5f, .5f, StringAlignment.Far, true, FontStyle.Regular, 8));
            table.Add(PrintFunctions.Text(Utils.ToCurrencyString(razemSumaUbezpieczen), 13.5f, .5f, StringAlignment.Far, true, FontStyle.Regular, 8));
            table.Close();

            // Header block on top and data rows below, returned as one element per year.
            PrintTable result = PrintFunctions.Cross();
            result.NewRow();
            result.Add(table3);
            result.NewRow();
            result.Add(table);
            result.Close();
            return result;
        }

        /// <summary>
        /// Metoda tworzy tablicę wydruku dla strony drugiej kart wynagrodzeń
        /// </summary>
        /// <param name="rok">Rok, którego ma dotyczyć tablica wydruku</param>
        /// <returns>Tablica wydruku</returns>
        private PrintTable TabelaStrona2(int rok)
        {
            // Page-two subheader uses two columns of 8.5, matching the heading width 17.
            PrintTable table1 = PrintFunctions.Table();
            table1.NewRow();
            table1.Add(PrintFunctions.Text("Za bieżący\r\nmiesiąc [zł]", 8.5f, .5f, StringAlignment.Center, false, FontStyle.Bold, 8), PrintFunctions.Fill);
            table1.Add(PrintFunctions.Text("Narastająco od początku roku [zł]", 8.5f, .5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            table1.Close();
            PrintTable table2 = PrintFunctions.Table();
            table2.NewRow();
            table2.Add(PrintFunctions.Text("Dochód stanowiący podstawę obliczenia zaliczki na podatek", 17, .5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            table2.Add(PrintFunctions.Text("Kwota składek na ubezpieczenie zdrowotne", 17, .5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            table2.Add(PrintFunctions.Text("Kwota odliczenia składek zdrowotnych od podatku", 17, .5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            table2.Add(PrintFunctions.Text("Należna zaliczka na podatek dochodowy", 17, .5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            table2.NewRow();
            table2.Add(table1);
            table2.Add(table1);
            table2.Add(table1);
            table2.Add(table1);
            table2.Close();
            PrintTable table3 = PrintFunctions.Table();
            table3.NewRow();
            // Widths add up to 100: this 6.5 Rok/Miesiąc cell, four headings of 17 and three
            // single columns of 8.5 for transfer date, net pay and paid-out amount.
            table3.Add(PrintFunctions.Text("\r\nRok\r\n" + rok.ToString() + "\r\nMiesiąc", 6.5f, 0, StringAlignment.Center, false, FontStyle.Bold, 8), PrintFunctions.Fill);
            table3.Add(table2);
            table3.Add(PrintFunctions.Text("Data przekazania zaliczki do US", 8.5f, .5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            table3.Add(PrintFunctions.Text("Wynagro-\r\ndzenie\r\nnetto [zł]", 8.5f, .5f, StringAlignment.Center, false, FontStyle.Bold, 8), PrintFunctions.Fill);
            table3.Add(PrintFunctions.Text("Wypłacone\r\nwynagro-\r\ndzenie [zł]", 8.5f, .5f, StringAlignment.Center, false, FontStyle.Bold, 8), PrintFunctions.Fill);
            table3.Close();
            // Dane
            PrintTable table = PrintFunctions.Table();
            // As on page one, totals restart at zero per year and cover only in-range months with
            // payouts.
            decimal razemPodstawa = 0, razemSkladkaZdrowotnego = 0, razemOdliczenieSkladkiZdrowotnej = 0, razemZaliczka = 0, razemKwotaWyplat = 0, razemWyplaty = 0;
            for (int i = 1; i <= 12; i++)
            {
                if (JestZakres(rok, i))
                {
                    decimal podstawa = 0, skladkaZdrowotnych = 0, odliczenieSkladkiZdrowotnej = 0, zaliczka = 0, kwotaWyplat = 0, wyplata = 0;
                    // Kept as int because it is also passed to the DateTime constructor for the
                    // transfer date.
                    int miesiac = i;
                    DataTable wyplaty;
                    if (GetParameter("KartaWynagrodzen", "SposobPrezentacji").AsInt == 1)
                        wyplaty = DataBase.Select("*", "WYPLATA", string.Format("ID_PRACOWNIK = {0} AND ROK = {1} AND MIESIAC = {2}", dane["ID_PRACOWNIK"], rok, miesiac), "", "", 0, 0);
                    else
                        wyplaty = DataBase.Select("*", "WYPLATA", string.Format("ID_PRACOWNIK = {0} AND YEAR(DATA) = {1} AND MONTH(DATA) = {2}", dane["ID_PRACOWNIK"], rok, miesiac), "", "", 0, 0);
                    if (wyplaty.Rows.Count > 0)
                    {
                        foreach (DataRow w in wyplaty.Rows)
                        {
                            podstawa = podstawa + Utils.ToDecimal(w["PODSTAWA_OPODATKOWANIA"]);
                            skladkaZdrowotnych = skladkaZdrowotnych + Utils.ToDecimal(w["SKLADKA_UBEZPIECZENIA_ZDROWOTNEGO"]);
                            odliczenieSkladkiZdrowotnej = odliczenieSkladkiZdrowotnej + Utils.ToDecimal(w["ODLICZENIE_SKLADKI_ZDROWOTNEJ"]);
                            zaliczka = zaliczka + Utils.ToDecimal(w["POBRANA_ZALICZKA"]);
                            // The amount printed under net pay adds WYPLATA, UBEZPIECZENIE,
                            // ZAJECIE_KOMORNICZE and INNE, while the paid-out column takes WYPLATA
                            // alone; with WYPLATA 3000 and ZAJECIE_KOMORNICZE 500 the row shows
                            // 3500 and 3000.
                            kwotaWyplat = kwotaWyplat + Utils.ToDecimal(w["WYPLATA"]);
                            kwotaWyplat = kwotaWyplat + Utils.ToDecimal(w["UBEZPIECZENIE"]);
                            kwotaWyplat = kwotaWyplat + Utils.ToDecimal(w["ZAJECIE_KOMORNICZE"]);
                            kwotaWyplat = kwotaWyplat + Utils.ToDecimal(w["INNE"]);
                            wyplata = wyplata + Utils.ToDecimal(w["WYPLATA"]);
                        }
                        razemPodstawa = razemPodstawa + podstawa;
                        razemSkladkaZdrowotnego = razemSkladkaZdrowotnego + skladkaZdrowotnych;
                        razemOdliczenieSkladkiZdrowotnej = razemOdliczenieSkladkiZdrowotnej + odliczenieSkladkiZdrowotnej;
                        razemZaliczka = razemZaliczka + zaliczka;
                        razemKwotaWyplat = razemKwotaWyplat + kwotaWyplat;
                        razemWyplaty = razemWyplaty + wyplata;
                        table.NewRow();
                        switch (i)
                        {
                            case 1: table.Add(PrintFunctions.Text("I", 6.5f, .5f, StringAlignment.Center, true, FontStyle.Regular, 8)); break;
                            case 2: table.Add(PrintFunctions.Text("II", 6.5f, .5f, StringAlignment.Center, true, FontStyle.Regular, 8)); break;
                            case 3: table.Add(PrintFunctions.Text("III", 6.5f, .5f, StringAlignment.Center, true, FontStyle.Regular, 8)); break;
                            case 4: table.Add(PrintFunctions.Text("IV", 6.5f, .5f, StringAlignment.Center, true, FontStyle.Regular, 8)); break;
                            case 5: table.Add(PrintFunctions.Text("V", 6.5f, .5f, StringAlignment.Center, true, FontStyle.Regular, 8)); break;
                            case 6: table.Add(PrintFunctions.Text("VI", 6.5f, .5f, StringAlignment.Center, true, FontStyle.Regular, 8)); break;
                            case 7: table.Add(PrintFunctions.Text("VII", 6.5f, .5f, StringAlignment.Center, true, FontStyle.Regular, 8)); break;
                            case 8: table.Add(PrintFunctions.Text("VIII", 6.5f, .5f, StringAlignment.Center, true, FontStyle.Regular, 8)); break;
                            case 9: table.Add(PrintFunctions.Text("IX", 6.5f, .5f, StringAlignment.Center, true, FontStyle.Regular, 8)); break;
                            case 10: table.Add(PrintFunctions.Text("X", 6.5f, .5f, StringAlignment.Center, true, FontStyle.Regular, 8)); break;
                            case 11: table.Add(PrintFunctions.Text("XI", 6.5f, .5f, StringAlignment.Center, true, FontStyle.Regular, 8)); break;
                            case 12: table.Add(PrintFunctions.Text("XII", 6.5f, .5f, StringAlignment.Center, true, FontStyle.Regular, 8)); break;
                        }
                        table.Add(PrintFunctions.Text(Utils.ToCurrencyString(podstawa), 8.5f, .5f, StringAlignment.Far, true, FontStyle.Regular, 8));
                        table.Add(PrintFunctions.Text(Utils.ToCurrencyString(razemPodstawa), 8.5f, .5f, StringAlignment.Far, true, FontStyle.Regular, 8));
                        table.Add(PrintFunctions.Text(Utils.ToCurrencyString(skladkaZdrowotnych), 8.5f, .5f, StringAlignment.Far, true, FontStyle.Regular, 8));
                        table.Add(PrintFunctions.Text(Utils.ToCurrencyString(razemSkladkaZdrowotnego), 8.5f, .5f, StringAlignment.Far, true, FontStyle.Regular, 8));
                        table.Add(PrintFunctions.Text(Utils.ToCurrencyString(odliczenieSkladkiZdrowotnej), 8.5f, .5f, StringAlignment.Far, true, FontStyle.Regular, 8));
                        table.Add(PrintFunctions.Text(Utils.ToCurrencyString(razemOdliczenieSkladkiZdrowotnej), 8.5f, .5f, StringAlignment.Far, true, FontStyle.Regular, 8));
                        table.Add(PrintFunctions.Text(Utils.ToCurrencyString(zaliczka), 8.5f, .5f, StringAlignment.Far, true, FontStyle.Regular, 8));
                        table.Add(PrintFunctions.Text(Utils.ToCurrencyString(razemZaliczka), 8.5f, .5f, StringAlignment.Far, true, FontStyle.Regular, 8));
                        // The transfer date is derived, not read: the 20th of the month after the
                        // payout month when the WyplataMiesiacPracy preference is on, which is its
                        // default, otherwise the 20th two months later; for month 12, AddMonths
                        // rolls it into January or February of the next year.
                        if (Settings.ReadBool("Preferencje", "WyplataMiesiacPracy", true))
                            table.Add(PrintFunctions.Text(Utils.ToDateString(new DateTime(rok, miesiac, 20).AddMonths(1)), 8.5f, .5f, StringAlignment.Near, true, FontStyle.Regular, 8));
                        else
                            table.Add(PrintFunctions.Text(Utils.ToDateString(new DateTime(rok, miesiac, 20).AddMonths(2)), 8.5f, .5f, StringAlignment.Near, true, FontStyle.Regular, 8));
                        table.Add(PrintFunctions.Text(Utils.ToCurrencyString(kwotaWyplat), 8.5f, .5f, StringAlignment.Far, true, FontStyle.Regular, 8));
                        table.Add(PrintFunctions.Text(Utils.ToCurrencyString(wyplata), 8.5f, .5f, StringAlignment.Far, true, FontStyle.Regular, 8));
                    }
                }
            }
            table.NewRow();
            // The label cell uses width 6.5 to match the month labels above.
            table.Add(PrintFunctions.Text("Razem:", 6.5f, 0, StringAlignment.Center, true, FontStyle.Regular, 8));
            table.Add(PrintFunctions.Text(Utils.ToCurrencyString(razemPodstawa), 8.5f, .5f, StringAlignment.Far, true, FontStyle.Regular, 8));
            table.Add(PrintFunctions.Text(Utils.ToCurrencyString(razemPodstawa), 8.5f, .5f, StringAlignment.Far, true, FontStyle.Regular, 8));
            table.Add(PrintFunctions.Text(Utils.ToCurrencyString(razemSkladkaZdrowotnego), 8.5f, .5f, StringAlignment.Far, true, FontStyle.Regular, 8));
            table.Add(PrintFunctions.Text(Utils.ToCurrencyString(razemSkladkaZdrowotnego), 8.5f, .5f, StringAlignment.Far, true, FontStyle.Regular, 8));
            table.Add(PrintFunctions.Text(Utils.ToCurrencyString(razemOdliczenieSkladkiZdrowotnej), 8.5f, .5f, StringAlignment.Far, true, FontStyle.Regular, 8));
            table.Add(PrintFunctions.Text(Utils.ToCurrencyString(razemOdliczenieSkladkiZdrowotnej), 8.5f, .5f, StringAlignment.Far, true, FontStyle.Regular, 8));
            table.Add(PrintFunctions.Text(Utils.ToCurrencyString(razemZaliczka), 8.5f, .5f, StringAlignment.Far, true, FontStyle.Regular, 8));
            table.Add(PrintFunctions.Text(Utils.ToCurrencyString(razemZaliczka), 8.5f, .5f, StringAlignment.Far, true, FontStyle.Regular, 8));
            // The transfer-date column has no total, so a dash fills it; the two payout columns
            // show only year totals.
            table.Add(PrintFunctions.Text("-", 8.5f, .5f, StringAlignment.Center, true, FontStyle.Regular, 8));
            table.Add(PrintFunctions.Text(Utils.ToCurrencyString(razemKwotaWyplat), 8.5f, .5f, StringAlignment.Far, true, FontStyle.Regular, 8));
            table.Add(PrintFunctions.Text(Utils.ToCurrencyString(razemWyplaty), 8.5f, .5f, StringAlignment.Far, true, FontStyle.Regular, 8));
            table.Close();

            // Header block stacked above this year's data rows.
            PrintTable result = PrintFunctions.Table();
            result.NewRow();
            result.Add(table3);
            result.NewRow();
            result.Add(table);
            result.NewRow();
            return result;
        }

        /// <summary>
        /// Metoda tworzy wydruk
        /// </summary>
        public override void CreatePrint()
        {
            BeginDocument();
            // Loads the selected payout joined with its employee, ID_UMOWA from WYPLATA plus every
            // PRACOWNIK column; it must run before the header blocks and year tables are built
            // because they all read dane.
            dane = DataBase.TopSelect("W.ID_UMOWA, P.*", "WYPLATA W LEFT OUTER JOIN PRACOWNIK P ON P.ID_PRACOWNIK = W.ID_PRACOWNIK",
                string.Format("W.ID_WYPLATA = {0}", Id), "", "");
            int rokOd = GetParameter("KartaWynagrodzen", "RokOd").AsInt;
            int rokDo = GetParameter("KartaWynagrodzen", "RokDo").AsInt;
            // Under a multi-database license the title also carries the company name from settings
            // after the employee and year range.
            if (License.IsMultiDataBase) Title = string.Format("Karta wynagrodzeń - {0} {1} - {2} - {3} - {4}", dane["NAZWISKO"], dane["IMIE"], rokOd, rokDo, Settings.ReadString("DaneFirmy", "NazwaFirmy", ""));
            else Title = string.Format("Karta wynagrodzeń - {0} {1} - {2} - {3}", dane["NAZWISKO"], dane["IMIE"], rokOd, rokDo);
            // Company header, employee block and spacers are registered as headers before any body
            // content is added.
            PrintManager.AddHeader(Naglowek());
            PrintManager.AddHeader(PrintFunctions.Space());
            PrintManager.AddHeader(Pracownik());
            PrintManager.AddHeader(PrintFunctions.Space());
            // One page-one table per year from RokOd to RokDo, each followed by a blank 8-point
            // text line as spacing; a year with no in-range months still gets a table with a zero
            // Razem row.
            for (int i = rokOd; i <= rokDo; i++)
            {
                if (TabelaStrona1(i) != null)
                {
                    PrintManager.Add(TabelaStrona1(i));
                    PrintManager.Add(PrintFunctions.Text(" ", 0, .5f, StringAlignment.Near, true, FontStyle.Regular, 8));
                }
            }
            // Page-two tables start on a new page after all page-one tables, again one per year
            // over the same range.
            PrintManager.NextPage();
            for (int i = rokOd; i <= rokDo; i++)
            {
                PrintTable tabelaStrona2 = TabelaStrona2(i);
                if (tabelaStrona2 != null)
                {
                    PrintManager.Add(tabelaStrona2);
                    PrintManager.Add(PrintFunctions.Space());
                }
            }
            // Closes the document opened by BeginDocument at the start of this method.
            EndDocument();
        }
    }
}
