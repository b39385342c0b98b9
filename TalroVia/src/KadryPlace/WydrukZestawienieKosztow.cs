/*
 * Builds a printed per-employee summary of employer payroll contributions, one table pair per year
 * of a chosen month range. CreateParameters offers year and month choices based on the stored
 * payouts, and CreatePrint loads one employee row into the shared field dane before any table
 * builder runs. Each yearly table walks months 1 to 12, keeps those JestZakres accepts, and sums
 * that month's WYPLATA rows through PobierzWyplaty and Koszty. TabelaStrona1 prints the first
 * group of contribution columns for every year, then a page break, then TabelaStrona2 prints the
 * second group for every year.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using Galnevex.Library;

namespace TalroVia.KadryPlace
{
    public class WydrukZestawienieKosztow : PrintModule
    {
        /// <summary>
        /// Totals for one month, filled by Koszty. Each decimal is the sum of the matching column
        /// over all payouts returned for that month.
        /// </summary>
        private class KosztyMiesiaca
        {
            /// <summary>
            /// Set only when at least one payout row exists. This separates a month with no
            /// payouts, which the tables skip, from a month whose sums happen to be zero, which
            /// still gets a row.
            /// </summary>
            public bool MaDane;
            public decimal PodstawaZUS;
            public decimal Emerytalne;
            public decimal Rentowe;
            public decimal Chorobowe;
            public decimal Wypadkowe;
            public decimal FP;
            public decimal FGSP;
            public decimal FEP;
            public decimal PPK;
            /// <summary>
            /// Read from its own SUMA_SKLADEK_PRACODAWCY column and not added up from the fields
            /// above. The printed sum therefore does not change when optional columns such as PPK
            /// are hidden.
            /// </summary>
            public decimal Suma;
        }

        /// <summary>
        /// Every layout is drawn in 90 base units. For example, page one without the extra column
        /// uses 6 + 4 × (10.5 + 10.5) = 90, and with it uses 5 + 5 × (7.5 + 9.5) = 90.
        /// SzerokoscDoPelnejTabeli then stretches those widths to 100.
        /// </summary>
        private const float BazowaSzerokoscTabeli = 90f;
        private const float PelnaSzerokoscTabeli = 100f;
        /// <summary>
        /// Employee, contract and payout row loaded in CreatePrint. Pracownik, PobierzWyplaty and
        /// TabelaStrona1 read it, so they work only after CreatePrint has set it.
        /// </summary>
        private DataRow dane;

        public WydrukZestawienieKosztow(PrintManager printManager, Collection<DataRow> dataRows) : base(printManager, dataRows)
        {
        }

        /// <summary>
        /// Builds the list of year choices from the payout history of the employees behind the
        /// selected payouts, plus months 1 to 12. It then registers the presentation mode and the
        /// range parameters under the "ZestawienieKosztow" group.
        /// </summary>
        protected override void CreateParameters()
        {
            SaveParameters = true;
            // The subquery first collects the distinct employees owning the selected payout ids.
            // MIN and MAX then run over all of those employees' payouts, so the year list covers
            // their whole history and not just the selected rows.
            int rokOd = Utils.ToInt(DataBase.SimpleSelect("MIN(W1.ROK)", "WYPLATA W1",
                "W1.ID_PRACOWNIK IN (SELECT DISTINCT W2.ID_PRACOWNIK FROM WYPLATA W2 WHERE " + DataFunctions.In("W2.ID_WYPLATA", DataRows) + ")"));
            int rokDo = Utils.ToInt(DataBase.SimpleSelect("MAX(W1.ROK)", "WYPLATA W1",
                "W1.ID_PRACOWNIK IN (SELECT DISTINCT W2.ID_PRACOWNIK FROM WYPLATA W2 WHERE " + DataFunctions.In("W2.ID_WYPLATA", DataRows) + ")"));
            // The last offered year is never earlier than the current year. The default of
            // DateTime.Now.Year passed to AddParameter below is then always in the list, unless
            // rokOd is later than the current year.
            if (rokDo < DateTime.Now.Year)
            {
                rokDo = DateTime.Now.Year;
            }
            Collection<DataFieldListItem> rokOdLista = new Collection<DataFieldListItem>();
            Collection<DataFieldListItem> rokDoLista = new Collection<DataFieldListItem>();
            Collection<DataFieldListItem> miesiacOdLista = new Collection<DataFieldListItem>();
            Collection<DataFieldListItem> miesiacDoLista = new Collection<DataFieldListItem>();
            // The From and To lists get identical items but are separate collections, one per
            // parameter.
            for (int rok = rokOd; rok <= rokDo; rok++)
            {
                rokOdLista.Add(new DataFieldListItem(rok));
                rokDoLista.Add(new DataFieldListItem(rok));
            }
            for (int miesiac = 1; miesiac <= 12; miesiac++)
            {
                miesiacOdLista.Add(new DataFieldListItem(miesiac, Utils.ToMonthString(miesiac)));
                miesiacDoLista.Add(new DataFieldListItem(miesiac, Utils.ToMonthString(miesiac)));
            }
            // Presentation mode defaults to 2, which makes PobierzWyplaty filter by the DATA
            // column. The range defaults to January through December of the current year.
            AddParameter("Sposób prezentacji danych", "ZestawienieKosztow", "SposobPrezentacji", new SposobPrezentacjiKartaWynagrodzen(), 2, true);
            AddParameter("Od roku", "ZestawienieKosztow", "RokOd", rokOdLista, DateTime.Now.Year, true);
            AddParameter("Od miesiąca", "ZestawienieKosztow", "MiesiacOd", miesiacOdLista, 1, true);
            AddParameter("Do roku", "ZestawienieKosztow", "RokDo", rokDoLista, DateTime.Now.Year, true);
            AddParameter("Do miesiąca", "ZestawienieKosztow", "MiesiacDo", miesiacDoLista, 12, true);
        }

        /// <summary>
        /// Company heading block. The name, address, postal code, town and NIP come from the
        /// "DaneFirmy" settings, with empty strings when a key is missing. A blank row follows the
        /// heading.
        /// </summary>
        private PrintTable Naglowek()
        {
            PrintTable tabela = PrintFunctions.Cross();
            tabela.NewRow();
            tabela.Add(PrintFunctions.Text("ZESTAWIENIE KOSZTÓW PRACODAWCY", PelnaSzerokoscTabeli, 0f, StringAlignment.Center, false, FontStyle.Bold, 12));
            tabela.NewRow();
            tabela.Add(PrintFunctions.Text(Settings.ReadString("DaneFirmy", "NazwaFirmy", "").Trim() + ", " + Settings.ReadString("DaneFirmy", "Adres", "") + ", " + Settings.ReadString("DaneFirmy", "Kod", "") + " " + Settings.ReadString("DaneFirmy", "Miejscowosc", "") + ", NIP: " + Settings.ReadString("DaneFirmy", "NIP", ""), PelnaSzerokoscTabeli, 0f, StringAlignment.Center, false, FontStyle.Bold, 8));
            tabela.NewRow();
            tabela.Add(PrintFunctions.Space());
            tabela.Close();
            return tabela;
        }

        /// <summary>
        /// Two-column label/value block describing the employee, built entirely from the dane row.
        /// </summary>
        private PrintTable Pracownik()
        {
            PrintTable tabela = PrintFunctions.Cross();
            tabela.NewRow();
            tabela.Add(PrintFunctions.DoubleText("Nazwisko i imię", dane["NAZWISKO"].ToString(), PelnaSzerokoscTabeli, StringAlignment.Near, 8, false));
            tabela.NewRow();
            string imie = dane["IMIE"].ToString();
            // A second given name is appended after a comma only when non-empty. For example,
            // "Jan" and "Piotr" print as "Jan, Piotr".
            if (dane["IMIE2"].ToString() != "")
            {
                imie = imie + ", " + dane["IMIE2"]?.ToString();
            }
            tabela.Add(PrintFunctions.DoubleText("Imiona", imie, PelnaSzerokoscTabeli, StringAlignment.Near, 8, false));
            tabela.NewRow();
            tabela.Add(PrintFunctions.DoubleText("Ulica, nr budynku, nr lokalu", dane["ADRES"].ToString(), PelnaSzerokoscTabeli, StringAlignment.Near, 8, false));
            tabela.NewRow();
            tabela.Add(PrintFunctions.DoubleText("Kod pocztowy i miejscowość", dane["KOD_POCZTOWY"]?.ToString() + " " + dane["MIEJSCOWOSC"]?.ToString(), PelnaSzerokoscTabeli, StringAlignment.Near, 8, false));
            tabela.NewRow();
            tabela.Add(PrintFunctions.DoubleText("Data urodzenia", Utils.ToDateString(dane["DATA_URODZENIA"]), PelnaSzerokoscTabeli, StringAlignment.Near, 8, false));
            tabela.NewRow();
            tabela.Add(PrintFunctions.DoubleText("Imię matki", dane["IMIE_MATKI"].ToString(), PelnaSzerokoscTabeli, StringAlignment.Near, 8, false));
            tabela.NewRow();
            tabela.Add(PrintFunctions.DoubleText("Imię ojca", dane["IMIE_OJCA"].ToString(), PelnaSzerokoscTabeli, StringAlignment.Near, 8, false));
            tabela.NewRow();
            tabela.Add(PrintFunctions.DoubleText("PESEL", dane["PESEL"].ToString(), PelnaSzerokoscTabeli, StringAlignment.Near, 8, false));
            tabela.NewRow();
            tabela.Add(PrintFunctions.DoubleText("NIP", dane["NIP"].ToString(), PelnaSzerokoscTabeli, StringAlignment.Near, 8, false));
            tabela.NewRow();
            tabela.Add(PrintFunctions.DoubleText("Data zatrudnienia", Utils.ToDateString(dane["DATA_ZATRUDNIENIA"]), PelnaSzerokoscTabeli, StringAlignment.Near, 8, false));
            tabela.Close();
            return tabela;
        }

        /// <summary>
        /// Turns each year/month into a single month count so ranges can cross year boundaries. For
        /// example, a range from 2023-11 to 2024-03 gives 24287 to 24291, and 2024-02 gives 24290,
        /// which is inside. The parameters are read again on every call.
        /// </summary>
        private bool JestZakres(int rok, int miesiac)
        {
            int rokOd = GetParameter("ZestawienieKosztow", "RokOd").AsInt;
            int rokDo = GetParameter("ZestawienieKosztow", "RokDo").AsInt;
            int miesiacOd = GetParameter("ZestawienieKosztow", "MiesiacOd").AsInt;
            int miesiacDo = GetParameter("ZestawienieKosztow", "MiesiacDo").AsInt;

            int okresOd = rokOd * 12 + miesiacOd;
            int okresDo = rokDo * 12 + miesiacDo;
            int okres = rok * 12 + miesiac;
            // Both ends are inclusive. If the From period is later than the To period, no month
            // qualifies and the tables hold only the "Razem:" row.
            return okres >= okresOd && okres <= okresDo;
        }

        /// <summary>
        /// Returns all payout rows of the dane employee for one month. Which date decides the month
        /// depends on the "SposobPrezentacji" parameter.
        /// </summary>
        private DataTable PobierzWyplaty(int rok, int miesiac)
        {
            long idPracownik = Utils.ToLong(dane["ID_PRACOWNIK"]);
            // Mode 1 matches the payout's ROK/MIESIAC columns. Any other value matches the
            // calendar year and month of its DATA column, so the same payout can fall into
            // different months depending on the mode.
            if (GetParameter("ZestawienieKosztow", "SposobPrezentacji").AsInt == 1)
            {
                return DataBase.Select("*", "WYPLATA",
                    string.Format("ID_PRACOWNIK = {0} AND ROK = {1} AND MIESIAC = {2}", idPracownik, rok, miesiac));
            }
            return DataBase.Select("*", "WYPLATA",
                string.Format("ID_PRACOWNIK = {0} AND YEAR(DATA) = {1} AND MONTH(DATA) = {2}", idPracownik, rok, miesiac));
        }

        /// <summary>
        /// Adds each contribution column over every payout of the month. Several payouts in one
        /// month therefore print as one combined row.
        /// </summary>
        private KosztyMiesiaca Koszty(int rok, int miesiac)
        {
            KosztyMiesiaca koszty = new KosztyMiesiaca();
            DataTable wyplaty = PobierzWyplaty(rok, miesiac);
            // With no rows the loop does not run, so MaDane stays false and all sums stay zero.
            foreach (DataRow wyplata in wyplaty.Rows)
            {
                koszty.MaDane = true;
                koszty.PodstawaZUS += Utils.ToDecimal(wyplata["PODSTAWA_NALICZANIA_SPOLECZNEGO"]);
                koszty.Emerytalne += Utils.ToDecimal(wyplata["PRACODAWCA_SKLADKA_EMERYTALNA"]);
                koszty.Rentowe += Utils.ToDecimal(wyplata["PRACODAWCA_SKLADKA_RENTOWA"]);
                koszty.Chorobowe += Utils.ToDecimal(wyplata["PRACODAWCA_SKLADKA_CHOROBOWA"]);
                koszty.Wypadkowe += Utils.ToDecimal(wyplata["PRACODAWCA_SKLADKA_WYPADKOWA"]);
                koszty.FP += Utils.ToDecimal(wyplata["PRACODAWCA_FP"]);
                koszty.FGSP += Utils.ToDecimal(wyplata["PRACODAWCA_FGSP"]);
                koszty.FEP += Utils.ToDecimal(wyplata["PRACODAWCA_FEP"]);
                koszty.PPK += Utils.ToDecimal(wyplata["PPK_PRACODAWCA"]);
                koszty.Suma += Utils.ToDecimal(wyplata["SUMA_SKLADEK_PRACODAWCY"]);
            }
            return koszty;
        }

        /// <summary>
        /// Roman numeral label for months 1 to 12. Any other value is printed as plain digits.
        /// </summary>
        private string Rzymski(int miesiac)
        {
            switch (miesiac)
            {
                case 1: return "I";
                case 2: return "II";
                case 3: return "III";
                case 4: return "IV";
                case 5: return "V";
                case 6: return "VI";
                case 7: return "VII";
                case 8: return "VIII";
                case 9: return "IX";
                case 10: return "X";
                case 11: return "XI";
                case 12: return "XII";
                default: return miesiac.ToString();
            }
        }

        /// <summary>
        /// Two-cell subheader that splits a column group into a current-month part and a
        /// year-to-date part. The given widths must match the cells DodajPare later adds beneath
        /// it.
        /// </summary>
        private PrintTable Naglowki(float szerokoscBiezaca, float szerokoscNarastajaco)
        {
            PrintTable naglowki = PrintFunctions.Table();
            naglowki.NewRow();
            naglowki.Add(PrintFunctions.Text("Za bieżący\r\nmiesiąc [zł]", szerokoscBiezaca, 0.5f, StringAlignment.Center, false, FontStyle.Bold, 8), PrintFunctions.Fill);
            naglowki.Add(PrintFunctions.Text("Narastająco od początku roku [zł]", szerokoscNarastajaco, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            naglowki.Close();
            return naglowki;
        }

        /// <summary>
        /// Converts base units to the full 100-wide table. For example, 6 becomes 6 × 100 / 90 ≈
        /// 6.67 and 10.5 becomes about 11.67.
        /// </summary>
        private float SzerokoscDoPelnejTabeli(float szerokosc)
        {
            return szerokosc * PelnaSzerokoscTabeli / BazowaSzerokoscTabeli;
        }

        /// <summary>
        /// Adds two right-aligned amounts formatted to 2 decimals. Each call fills one column group
        /// of the current row.
        /// </summary>
        private void DodajPare(PrintTable tabela, decimal biezaco, decimal narastajaco, float szerokoscBiezaca, float szerokoscNarastajaco)
        {
            tabela.Add(PrintFunctions.Text(Utils.ToCurrencyString(biezaco, 2), szerokoscBiezaca, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
            tabela.Add(PrintFunctions.Text(Utils.ToCurrencyString(narastajaco, 2), szerokoscNarastajaco, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
        }

        /// <summary>
        /// First-page table for one year: the ZUS base and insurance contributions, each as current
        /// month plus running total.
        /// </summary>
        private PrintTable TabelaStrona1(int rok)
        {
            // This flag chooses both the layout and whether the Chorobowe column appears. Narrower
            // columns (7.5/9.5 and a 5-wide month column) keep the five-group total at 90 base
            // units.
            bool osobaWspolpracujaca = Umowa.OsobaWspolpracujaca(dane["ID_ZATRUDNIENIE"]);
            float WidthRok = SzerokoscDoPelnejTabeli(osobaWspolpracujaca ? 5 : 6);
            float WidthDouble = SzerokoscDoPelnejTabeli(osobaWspolpracujaca ? 7.5f : 10.5f);
            float WidthDoubleU = SzerokoscDoPelnejTabeli(osobaWspolpracujaca ? 9.5f : 10.5f);

            // The same subheader instance is added once under every group header below.
            PrintTable tabelaUbezpieczenia = Naglowki(WidthDouble, WidthDoubleU);

            PrintTable naglowek = PrintFunctions.Table();
            naglowek.NewRow();
            naglowek.Add(PrintFunctions.Text("Podstawa ZUS", WidthDouble + WidthDoubleU, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            naglowek.Add(PrintFunctions.Text("Składki ubezpieczenia emerytalnego", WidthDouble + WidthDoubleU, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            naglowek.Add(PrintFunctions.Text("Składki ubezpieczenia rentowego", WidthDouble + WidthDoubleU, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            if (osobaWspolpracujaca)
            {
                naglowek.Add(PrintFunctions.Text("Składka ubezpieczenia chorobowego", WidthDouble + WidthDoubleU, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            }
            naglowek.Add(PrintFunctions.Text("Składka ubezpieczenia wypadkowego", WidthDouble + WidthDoubleU, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            naglowek.NewRow();
            // The number of subheaders added must equal the number of group headers in the row
            // above, including the conditional one, or the columns misalign.
            naglowek.Add(tabelaUbezpieczenia);
            naglowek.Add(tabelaUbezpieczenia);
            naglowek.Add(tabelaUbezpieczenia);
            if (osobaWspolpracujaca)
            {
                naglowek.Add(tabelaUbezpieczenia);
            }
            naglowek.Add(tabelaUbezpieczenia);
            naglowek.Close();

            // The year/month label column sits to the left of the whole header block, and its cell
            // is filled down through both header rows.
            PrintTable naglowekRok = PrintFunctions.Table();
            naglowekRok.NewRow();
            naglowekRok.Add(PrintFunctions.Text("Rok\r\n" + rok + "\r\nMiesiąc", WidthRok, 0.5f, StringAlignment.Center, false, FontStyle.Bold, 8), PrintFunctions.Fill);
            naglowekRok.Add(naglowek);
            naglowekRok.Close();

            PrintTable dolna = PrintFunctions.Table();

            // Running totals start at zero for each year, because this method is called once per
            // year. They grow only from months inside the range that have data, so a range
            // starting in March accumulates from March.
            decimal podstawaZUSNarastajaco = 0;
            decimal emerytalneNarastajaco = 0;
            decimal rentoweNarastajaco = 0;
            decimal chorobowaNarastajaco = 0;
            decimal wypadkoweNarastajaco = 0;
            for (int miesiac = 1; miesiac <= 12; miesiac++)
            {
                if (JestZakres(rok, miesiac))
                {
                    KosztyMiesiaca m = Koszty(rok, miesiac);
                    // Months without payouts get no row at all, and the running totals carry over
                    // unchanged.
                    if (m.MaDane)
                    {
                        podstawaZUSNarastajaco += m.PodstawaZUS;
                        emerytalneNarastajaco += m.Emerytalne;
                        rentoweNarastajaco += m.Rentowe;
                        chorobowaNarastajaco += m.Chorobowe;
                        wypadkoweNarastajaco += m.Wypadkowe;

                        dolna.NewRow();
                        dolna.Add(PrintFunctions.Text(Rzymski(miesiac), WidthRok, 0.5f, StringAlignment.Center, true, FontStyle.Regular, 8));
                        DodajPare(dolna, m.PodstawaZUS, podstawaZUSNarastajaco, WidthDouble, WidthDoubleU);
                        DodajPare(dolna, m.Emerytalne, emerytalneNarastajaco, WidthDouble, WidthDoubleU);
                        DodajPare(dolna, m.Rentowe, rentoweNarastajaco, WidthDouble, WidthDoubleU);
                        if (osobaWspolpracujaca)
                        {
                            DodajPare(dolna, m.Chorobowe, chorobowaNarastajaco, WidthDouble, WidthDoubleU);
                        }
                        DodajPare(dolna, m.Wypadkowe, wypadkoweNarastajaco, WidthDouble, WidthDoubleU);
                    }
                }
            }

            // The total row passes the year total as both values, so both columns of each group
            // show the same number.
            dolna.NewRow();
            dolna.Add(PrintFunctions.Text("Razem:", WidthRok, 0.5f, StringAlignment.Center, true, FontStyle.Regular, 8));
            DodajPare(dolna, podstawaZUSNarastajaco, podstawaZUSNarastajaco, WidthDouble, WidthDoubleU);
            DodajPare(dolna, emerytalneNarastajaco, emerytalneNarastajaco, WidthDouble, WidthDoubleU);
            DodajPare(dolna, rentoweNarastajaco, rentoweNarastajaco, WidthDouble, WidthDoubleU);
            if (osobaWspolpracujaca)
            {
                DodajPare(dolna, chorobowaNarastajaco, chorobowaNarastajaco, WidthDouble, WidthDoubleU);
            }
            DodajPare(dolna, wypadkoweNarastajaco, wypadkoweNarastajaco, WidthDouble, WidthDoubleU);
            dolna.Close();

            // Stacks the header block above the data rows into one table, which CreatePrint adds
            // per year.
            PrintTable ogolna = PrintFunctions.Table();
            ogolna.NewRow();
            ogolna.Add(naglowekRok);
            ogolna.NewRow();
            ogolna.Add(dolna);
            ogolna.Close();
            return ogolna;
        }

        /// <summary>
        /// Second-page table for one year: the FP, FGSP and FEP columns, an optional PPK column,
        /// and the employer sum.
        /// </summary>
        private PrintTable TabelaStrona2(int rok)
        {
            bool OdliczajPPK = Settings.ReadBool("Preferencje", "OdliczajPPK", false);
            float WidthRok = SzerokoscDoPelnejTabeli(6);
            // With the "OdliczajPPK" preference there are five groups of 16.8, otherwise four
            // groups of 21. Either way 6 + groups equals 90 base units. Each group is split evenly
            // between the current and year-to-date cells.
            float WidthDoubleU = SzerokoscDoPelnejTabeli(OdliczajPPK ? 16.8f : 21);
            float WidthDoubleU2 = WidthDoubleU / 2;

            PrintTable tabelaUbezpieczenia = Naglowki(WidthDoubleU2, WidthDoubleU2);

            PrintTable naglowek = PrintFunctions.Table();
            naglowek.NewRow();
            naglowek.Add(PrintFunctions.Text("Składka na fundusz pracy", WidthDoubleU, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            naglowek.Add(PrintFunctions.Text("Składka na fundusz gwarantowanych świadczeń pracowniczych", WidthDoubleU, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            naglowek.Add(PrintFunctions.Text("Składka na fundusz emerytur pomostowych", WidthDoubleU, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            // The PPK amount is always added into PPKNarastajaco, but it is shown only when the
            // preference is on. This condition must stay in step with the subheader and data-row
            // conditions below.
            if (OdliczajPPK)
            {
                naglowek.Add(PrintFunctions.Text("Składka na Pracownicze Plany Kapitałowe", WidthDoubleU, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            }
            naglowek.Add(PrintFunctions.Text("Suma składek pracodawcy", WidthDoubleU, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            naglowek.NewRow();
            naglowek.Add(tabelaUbezpieczenia);
            naglowek.Add(tabelaUbezpieczenia);
            naglowek.Add(tabelaUbezpieczenia);
            if (OdliczajPPK)
            {
                naglowek.Add(tabelaUbezpieczenia);
            }
            naglowek.Add(tabelaUbezpieczenia);
            naglowek.Close();

            PrintTable naglowekRok = PrintFunctions.Table();
            naglowekRok.NewRow();
            naglowekRok.Add(PrintFunctions.Text("\r\nRok\r\n" + rok + "\r\nMiesiąc", WidthRok, 0.5f, StringAlignment.Center, false, FontStyle.Bold, 8), PrintFunctions.Fill);
            naglowekRok.Add(naglowek);
            naglowekRok.Close();

            PrintTable dolna = PrintFunctions.Table();

            decimal FPNarastajaco = 0;
            decimal FGSPNarastajaco = 0;
            decimal FEPNarastajaco = 0;
            decimal PPKNarastajaco = 0;
            decimal SumaNarastajaco = 0;
            for (int miesiac = 1; miesiac <= 12; miesiac++)
            {
                if (JestZakres(rok, miesiac))
                {
                    KosztyMiesiaca m = Koszty(rok, miesiac);
                    // As on page one, months without payouts are skipped and only months with data
                    // grow the running totals.
                    if (m.MaDane)
                    {
                        FPNarastajaco += m.FP;
                        FGSPNarastajaco += m.FGSP;
                        FEPNarastajaco += m.FEP;
                        PPKNarastajaco += m.PPK;
                        SumaNarastajaco += m.Suma;

                        dolna.NewRow();
                        dolna.Add(PrintFunctions.Text(Rzymski(miesiac), WidthRok, 0.5f, StringAlignment.Center, true, FontStyle.Regular, 8));
                        DodajPare(dolna, m.FP, FPNarastajaco, WidthDoubleU2, WidthDoubleU2);
                        DodajPare(dolna, m.FGSP, FGSPNarastajaco, WidthDoubleU2, WidthDoubleU2);
                        DodajPare(dolna, m.FEP, FEPNarastajaco, WidthDoubleU2, WidthDoubleU2);
                        if (OdliczajPPK)
                        {
                            DodajPare(dolna, m.PPK, PPKNarastajaco, WidthDoubleU2, WidthDoubleU2);
                        }
                        DodajPare(dolna, m.Suma, SumaNarastajaco, WidthDoubleU2, WidthDoubleU2);
                    }
                }
            }

            dolna.NewRow();
            dolna.Add(PrintFunctions.Text("Razem:", WidthRok, 0.5f, StringAlignment.Center, true, FontStyle.Regular, 8));
            DodajPare(dolna, FPNarastajaco, FPNarastajaco, WidthDoubleU2, WidthDoubleU2);
            DodajPare(dolna, FGSPNarastajaco, FGSPNarastajaco, WidthDoubleU2, WidthDoubleU2);
            DodajPare(dolna, FEPNarastajaco, FEPNarastajaco, WidthDoubleU2, WidthDoubleU2);
            if (OdliczajPPK)
            {
                DodajPare(dolna, PPKNarastajaco, PPKNarastajaco, WidthDoubleU2, WidthDoubleU2);
            }
            // The printed sum is the stored column total, so it is the same whether or not the PPK
            // column is shown.
            DodajPare(dolna, SumaNarastajaco, SumaNarastajaco, WidthDoubleU2, WidthDoubleU2);
            dolna.Close();

            PrintTable ogolna = PrintFunctions.Table();
            ogolna.NewRow();
            ogolna.Add(naglowekRok);
            ogolna.NewRow();
            ogolna.Add(dolna);
            ogolna.Close();
            return ogolna;
        }

        /// <summary>
        /// Entry point for the printout. It loads dane, sets the title, adds the company and
        /// employee headers, then places the page-one tables for every year in the range before the
        /// page-two tables.
        /// </summary>
        public override void CreatePrint()
        {
            BeginDocument();
            // Takes one row for the payout Id. The LEFT OUTER JOINs keep the payout even when no
            // contract or employee matches, in which case those columns are empty. This row fixes
            // the employee for every later query.
            dane = DataBase.TopSelect("W.ID_UMOWA, U.ID_ZATRUDNIENIE, U.DATA_ZATRUDNIENIA, P.*", "(WYPLATA W LEFT OUTER JOIN UMOWA U ON U.ID_UMOWA = W.ID_UMOWA) LEFT OUTER JOIN PRACOWNIK P ON P.ID_PRACOWNIK = W.ID_PRACOWNIK",
                string.Format("W.ID_WYPLATA = {0}", Id));
            int rokOd = GetParameter("ZestawienieKosztow", "RokOd").AsInt;
            int rokDo = GetParameter("ZestawienieKosztow", "RokDo").AsInt;
            // Under a multi-database license the title also carries the company name, so printouts
            // from different databases can be told apart.
            if (License.IsMultiDataBase)
            {
                Title = string.Format("Zestawienie kosztów pracodawcy - {0} {1} - {2} - {3} - {4}", dane["NAZWISKO"], dane["IMIE"], rokOd, rokDo, Settings.ReadString("DaneFirmy", "NazwaFirmy", ""));
            }
            else
            {
                Title = string.Format("Zestawienie kosztów pracodawcy - {0} {1} - {2} - {3}", dane["NAZWISKO"], dane["IMIE"], rokOd, rokDo);
            }
            // Headers are built after dane is set, because Pracownik reads it.
            PrintManager.AddHeader(Naglowek());
            PrintManager.AddHeader(PrintFunctions.Space());
            PrintManager.AddHeader(Pracownik());
            PrintManager.AddHeader(PrintFunctions.Space());
            // If RokOd is later than RokDo, neither loop adds a table.
            for (int rok = rokOd; rok <= rokDo; rok++)
            {
                PrintManager.Add(TabelaStrona1(rok));
                PrintManager.Add(PrintFunctions.Space());
            }
            // All first-group tables come before the break, and all second-group tables come after
            // it, rather than alternating by year.
            PrintManager.NextPage();
            for (int rok = rokOd; rok <= rokDo; rok++)
            {
                PrintManager.Add(TabelaStrona2(rok));
                PrintManager.Add(PrintFunctions.Space());
            }
            EndDocument();
        }
    }
}
