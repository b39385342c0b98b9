/*
 * Prints a monthly attendance list, either for one attendance record or as a combined sheet
 * covering several employees for the month stored in the payroll settings. CreatePrint loads the
 * rows into obecnosci and stores the first one in dane. It then builds the header with Naglowek
 * and adds one Strona table for each group of five rows, with NextPage between groups. Combined
 * mode comes from Zbiorcza, which is re-evaluated on every read, and UstawTrybWydruku keeps
 * Separate in step with it at construction and after each parameter change. Strona reuses and
 * overwrites dane, so the header has to be built before the pages.
 */
namespace TalroVia.KadryPlace
{
    /// <summary>
    /// Lista obecności
    /// </summary>
    public class WydrukListaObecnosci : Galnevex.Library.PrintModule
    {
        /// <summary>
        /// Rows loaded by CreatePrint from the attendance, contract and employee join, sorted by
        /// surname and first name; Strona reads them in slices of five.
        /// </summary>
        private System.Data.DataTable obecnosci;
        /// <summary>
        /// Row being printed: CreatePrint sets it to the first loaded row for the header and title,
        /// and Strona reassigns it while walking each page's rows.
        /// </summary>
        private System.Data.DataRow dane;
        /// <summary>
        /// Year read from the "Wyplaty" settings in CreatePrint, 0 when the key is missing;
        /// together with miesiac it filters the combined query and builds the combined titles.
        /// </summary>
        private int rok;
        private int miesiac;
        private int rekord;

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="printManager">FinPrinterDocument PrintManager</param>
        /// <param name="dataRows">DataRow[]</param>
        public WydrukListaObecnosci(Galnevex.Library.PrintManager printManager, System.Collections.ObjectModel.Collection<System.Data.DataRow> dataRows) : base(printManager, dataRows)
        {
            // Sets Separate at once so it matches the initial checkbox value and the number of
            // selected rows.
            UstawTrybWydruku();
        }

        /// <summary>
        /// Utworzenie parametrów
        /// </summary>
        protected override void CreateParameters()
        {
            SaveParameters = true;
            // The section and key given here are the ones Zbiorcza and CreatePrint read back
            // through GetParameter("WydrukListaObecnosci", "Zbiorcza").
            AddParameter("Zbiorcza", "WydrukListaObecnosci", "Zbiorcza", Galnevex.Library.EditorFieldType.CheckBox, true, false);
            // Read back as ("Preferencje", "DrukujGodzinyPracy") in Strona to shade non-working
            // days and to fill in the scheduled times.
            AddParameter("Drukuj zakres godzin pracy", "Preferencje", "DrukujGodzinyPracy", Galnevex.Library.EditorFieldType.CheckBox, true, false);
        }

        /// <summary>
        /// Zwraca ustawienie wydruku zbiorczego
        /// </summary>
        private bool Zbiorcza => GetParameter("WydrukListaObecnosci", "Zbiorcza").AsBoolean || DataRows.Count > 1;

        /// <summary>
        /// Ustawia tryb wydruku
        /// </summary>
        private void UstawTrybWydruku()
        {
            // Combined output turns Separate off; for a single selected row with the checkbox
            // cleared, Separate is true.
            Separate = !Zbiorcza;
        }

        /// <summary>
        /// Wykrywa zmiany parametrów
        /// </summary>
        /// <param name="editorField">Pole</param>
        public override void ParameterChanged(Galnevex.Library.EditorField editorField)
        {
            // Any parameter change recomputes the mode, because Zbiorcza reads the current
            // checkbox value each time.
            UstawTrybWydruku();
        }

        /// <summary>
        /// Utworzenie nagłówka
        /// </summary>
        /// <returns>PrintTable</returns>
        private Galnevex.Library.PrintTable Naglowek()
        {
            Galnevex.Library.PrintTable table = PrintFunctions.Cross();

            table.NewRow();

            // In combined mode the title uses the rok and miesiac fields from the settings;
            // otherwise it uses the name, month and year from dane, which CreatePrint must set
            // before calling this.
            if (Zbiorcza == true)
            {
                table.Add(PrintFunctions.Text("LISTA OBECNOŚCI za " + Galnevex.Library.Utils.ToMonthString(Galnevex.Library.Utils.ToInt(miesiac)) + " " + rok.ToString(), 100, 0, System.Drawing.StringAlignment.Center, true, System.Drawing.FontStyle.Bold, 12));
            }
            else
            {
                // Umowa.Zlecenia, given the row's ID_ZATRUDNIENIE, chooses which of the two
                // single-record titles is printed.
                if (Umowa.Zlecenia(dane["ID_ZATRUDNIENIE"]))
                {
                    table.Add(PrintFunctions.Text("REJESTR GODZIN REALIZACJI ZLECENIA" + "\r\n" + "dla " + Galnevex.Library.Utils.ToString(dane["NAZWISKO"] + " " + dane["IMIE"]).ToUpper() + " za " + Galnevex.Library.Utils.ToMonthString(Galnevex.Library.Utils.ToInt(dane["MIESIAC"])) + " " + dane["ROK"], 100, 0, System.Drawing.StringAlignment.Center, true, System.Drawing.FontStyle.Bold, 12));
                }
                else
                {
                    table.Add(PrintFunctions.Text("LISTA OBECNOŚCI pracownika " + Galnevex.Library.Utils.ToString(dane["NAZWISKO"] + " " + dane["IMIE"]).ToUpper() + " za " + Galnevex.Library.Utils.ToMonthString(Galnevex.Library.Utils.ToInt(dane["MIESIAC"])) + " " + dane["ROK"], 100, 0, System.Drawing.StringAlignment.Center, true, System.Drawing.FontStyle.Bold, 12));
                }
            }
            
            table.NewRow();
            // Company line built from the "DaneFirmy" settings; each missing key becomes an empty
            // string, so the commas and the "NIP:" label still print.
            table.Add(PrintFunctions.Text(Galnevex.Library.Settings.ReadString("DaneFirmy", "NazwaFirmy", "").Trim() + ", " + Galnevex.Library.Settings.ReadString("DaneFirmy", "Adres", "") + ", " + Galnevex.Library.Settings.ReadString("DaneFirmy", "Kod", "") + " " + Galnevex.Library.Settings.ReadString("DaneFirmy", "Miejscowosc", "") + ", NIP: " + Galnevex.Library.Settings.ReadString("DaneFirmy", "NIP", ""), 100, 0, System.Drawing.StringAlignment.Center, true, System.Drawing.FontStyle.Bold, 8));

            table.NewRow();
            table.Add(PrintFunctions.Space());
            
            table.Close();

            return table;
        }

        /// <summary>
        /// Przygotowuje zakres godzin
        /// </summary>
        /// <param name="godz">Godziny</param>
        /// <param name="min">Minuty</param>
        /// <returns>String</returns>
        private string PodajZakres(object godz, object min)
        {
            // Both values go through ToInt; when both come out 0, an empty string is returned so
            // the cell stays blank.
            int h = Galnevex.Library.Utils.ToInt(godz);
            int m = Galnevex.Library.Utils.ToInt(min);

            if (h == 0 && m == 0)
            {
                return "";
            }

            // Only the minutes are padded to two digits: 8 and 5 give "8:05", 16 and 30 give
            // "16:30", and the hours are never padded.
            if (m < 10)
            {
                return h.ToString() + ":0" + m.ToString();
            }
            else
            {
                return h.ToString() + ":" + m.ToString();
            }
        }

        /// <summary>
        /// Druk strony
        /// </summary>
        /// <param name="strona">Numer strony</param>
        /// <returns>PrintTable</returns>
        private Galnevex.Library.PrintTable Strona(int strona)
        {
            // Each page covers at most five attendance rows, from od inclusive to of exclusive;
            // with 12 rows, page 3 gives od 10 and of 15, clamped to 12, so only rows 10 and 11
            // are printed.
            int od = (strona - 1) * 5;
            int of = od + 5;

            if (of > obecnosci.Rows.Count)
            {
                of = obecnosci.Rows.Count;
            }

            Galnevex.Library.PrintTable table = PrintFunctions.Table();

            table.NewRow();

            // In the heading row, single mode gives the signature and day columns a width of 20
            // each, while combined mode narrows them to 12 and 8.
            if (Zbiorcza == false)
            {
                if (Umowa.Zlecenia(dane["ID_ZATRUDNIENIE"]))
                {
                    table.Add(PrintFunctions.Text("Podpis\r\nzleceniodawcy", 20, 0.25F, System.Drawing.StringAlignment.Center, false, System.Drawing.FontStyle.Regular, 8));
                }
                else
                {
                    table.Add(PrintFunctions.Text("Podpis\r\nkierownika", 20, 0.25F, System.Drawing.StringAlignment.Center, false, System.Drawing.FontStyle.Regular, 8));
                }

                table.Add(PrintFunctions.Text("Dzień\r\nmiesiąca", 20, 0.25F, System.Drawing.StringAlignment.Center, false, System.Drawing.FontStyle.Regular, 8));
            }
            else
            {
                table.Add(PrintFunctions.Text("Podpis\r\nkierownika", 12, 0.25F, System.Drawing.StringAlignment.Center, false, System.Drawing.FontStyle.Regular, 8));
                table.Add(PrintFunctions.Text("Dzień\r\nmiesiąca", 8, 0.25F, System.Drawing.StringAlignment.Center, false, System.Drawing.FontStyle.Regular, 8));
            }

            int i = rekord;

            // For each row on the page, single mode adds four headings of width 20 (signature,
            // start, end, hours), and combined mode adds one heading holding the employee's
            // surname and first name.
            for (int idr = od; idr < of; idr++)
            {
                dane = obecnosci.Rows[idr];
                if (Zbiorcza == false)
                {
                    if (Umowa.Zlecenia(dane["ID_ZATRUDNIENIE"]))
                    {
                        table.Add(PrintFunctions.Text("Podpis\r\nzleceniobiorcy", 20, 0.25F, System.Drawing.StringAlignment.Center, false, System.Drawing.FontStyle.Regular, 8));
                    }
                    else
                    {
                        table.Add(PrintFunctions.Text("Podpis\r\npracownika", 20, 0.25F, System.Drawing.StringAlignment.Center, false, System.Drawing.FontStyle.Regular, 8));
                    }

                    table.Add(PrintFunctions.Text("Godzina rozpoczęcia\r\npracy", 20, 0.25F, System.Drawing.StringAlignment.Center, false, System.Drawing.FontStyle.Regular, 8));
                    table.Add(PrintFunctions.Text("Godzina zakończenia\r\npracy", 20, 0.25F, System.Drawing.StringAlignment.Center, false, System.Drawing.FontStyle.Regular, 8));
                    table.Add(PrintFunctions.Text("Liczba godzin\r\nczasu pracy", 20, 0.25F, System.Drawing.StringAlignment.Center, false, System.Drawing.FontStyle.Regular, 8));
                }
                else
                {
                    table.Add(PrintFunctions.Text(dane["NAZWISKO"] + "\r\n" + dane["IMIE"], 20, 0.25F, System.Drawing.StringAlignment.Center, false, System.Drawing.FontStyle.Regular, 8));
                }
            }

            rekord = i;

            // The month length comes from the last row of the page, which is left in dane, and not
            // from the rok field, which this local shadows; in combined mode the query filtered
            // every row to the same year and month.
            int rok = Galnevex.Library.Utils.ToInt(dane["ROK"]);
            int mie = Galnevex.Library.Utils.ToInt(dane["MIESIAC"]);

            string zpr = "";

            // One table row per calendar day, so 29 rows for February of a leap year and 31 for
            // January.
            for (int res = 1; res <= System.DateTime.DaysInMonth(rok, mie); res++)
            {
                table.NewRow();
                if (Zbiorcza == false)
                {
                    // A blank two-line signature cell followed by the day number, with the same
                    // widths as the heading row.
                    table.Add(PrintFunctions.Text(" " + "\r\n" + " ", 20, 0.25F, System.Drawing.StringAlignment.Center, true, System.Drawing.FontStyle.Regular, 8));
                    table.Add(PrintFunctions.Text(res.ToString(), 20, 0.25F, System.Drawing.StringAlignment.Center, true, System.Drawing.FontStyle.Regular, 8));
                }
                else
                {
                    table.Add(PrintFunctions.Text(" " + "\r\n" + " ", 12, 0.25F, System.Drawing.StringAlignment.Center, true, System.Drawing.FontStyle.Regular, 8));
                    table.Add(PrintFunctions.Text(res.ToString(), 8, 0.25F, System.Drawing.StringAlignment.Center, true, System.Drawing.FontStyle.Regular, 8));
                }

                // For every row on the page, adds one group of cells for this day, in the same
                // order as the headings.
                for (int idr = od; idr < of; idr++)
                {
                    dane = obecnosci.Rows[idr];

                    System.Drawing.Color color = System.Drawing.Color.Transparent;

                    System.DateTime data = new System.DateTime(rok, mie, res);

                    // Days that are not working days under the row's schedule are shaded with
                    // PrintFunctions.Fill only when DrukujGodzinyPracy is checked; otherwise they
                    // stay transparent.
                    if (KalendarzPracy.DzienRoboczyWedlugHarmonogramu(dane, data) == false)
                    {
                        if (GetParameter("Preferencje", "DrukujGodzinyPracy").AsBoolean)
                        {
                            color = PrintFunctions.Fill;
                        }
                    }

                    // On a scheduled working day with DrukujGodzinyPracy on, the weekday selects
                    // which pair of HARMONOGRAM _G and _M columns PodajZakres formats; in every
                    // other case the text is empty.
                    if (KalendarzPracy.DzienRoboczyWedlugHarmonogramu(dane, data) == true && GetParameter("Preferencje", "DrukujGodzinyPracy").AsBoolean)
                    {
                        switch (data.DayOfWeek)
                        {
                            case System.DayOfWeek.Monday:
                                zpr = PodajZakres(dane["HARMONOGRAM_PONIEDZIALEK_G"], dane["HARMONOGRAM_PONIEDZIALEK_M"]);
                                break;
                            case System.DayOfWeek.Tuesday:
                                zpr = PodajZakres(dane["HARMONOGRAM_WTOREK_G"], dane["HARMONOGRAM_WTOREK_M"]);
                                break;
                            case System.DayOfWeek.Wednesday:
                                zpr = PodajZakres(dane["HARMONOGRAM_SRODA_G"], dane["HARMONOGRAM_SRODA_M"]);
                                break;
                            case System.DayOfWeek.Thursday:
                                zpr = PodajZakres(dane["HARMONOGRAM_CZWARTEK_G"], dane["HARMONOGRAM_CZWARTEK_M"]);
                                break;
                            case System.DayOfWeek.Friday:
                                zpr = PodajZakres(dane["HARMONOGRAM_PIATEK_G"], dane["HARMONOGRAM_PIATEK_M"]);
                                break;
                            case System.DayOfWeek.Saturday:
                                zpr = PodajZakres(dane["HARMONOGRAM_SOBOTA_G"], dane["HARMONOGRAM_SOBOTA_M"]);
                                break;
                            case System.DayOfWeek.Sunday:
                                zpr = PodajZakres(dane["HARMONOGRAM_NIEDZIELA_G"], dane["HARMONOGRAM_NIEDZIELA_M"]);
                                break;
                        }
                    }
                    else
                    {
                        zpr = "";
                    }

                    Galnevex.Library.PrintText pusty;
                    Galnevex.Library.PrintText zakres;

                    // Single mode puts the formatted text only in zakres; combined mode puts it in
                    // both, so the single cell per employee shows it.
                    if (Zbiorcza == false)
                    {
                        pusty = PrintFunctions.Text("", 20, 0.25F, System.Drawing.StringAlignment.Near, true, System.Drawing.FontStyle.Regular, 6);
                        zakres = PrintFunctions.Text(zpr, 20, 0.25F, System.Drawing.StringAlignment.Near, true, System.Drawing.FontStyle.Regular, 6);
                    }
                    else
                    {
                        pusty = PrintFunctions.Text(zpr, 20, 0.25F, System.Drawing.StringAlignment.Near, true, System.Drawing.FontStyle.Regular, 6);
                        zakres = PrintFunctions.Text(zpr, 20, 0.25F, System.Drawing.StringAlignment.Near, true, System.Drawing.FontStyle.Regular, 6);
                    }

                    // First cell of the group: the only cell in combined mode, and the signature
                    // cell in single mode.
                    table.Add(pusty, color);

                    if (Zbiorcza == false)
                    {
                        // Single mode adds three more cells for start, end and hours; the
                        // scheduled text goes into the last one only when DrukujGodzinyPracy is
                        // checked.
                        table.Add(pusty, color);
                        table.Add(pusty, color);
                        if (GetParameter("Preferencje", "DrukujGodzinyPracy").AsBoolean)
                        {
                            table.Add(zakres, color);
                        }
                        else
                        {
                            table.Add(pusty, color);
                        }
                    }
                }
            }

            table.Close();

            return table;
        }

        /// <summary>
        /// Utworzenie wydruku
        /// </summary>
        public override void CreatePrint()
        {
            // Every exit below ends with a matching EndDocument, including the early return for an
            // empty result.
            BeginDocument();

            rok = Galnevex.Library.Settings.ReadInt("Wyplaty", "Rok", 0);
            miesiac = Galnevex.Library.Settings.ReadInt("Wyplaty", "Miesiac", 0);

            // Reads the mode once, and this value chooses both the query and the title.
            bool zbiorczo = Zbiorcza;

            if (zbiorczo == true)
            {
                // When the checkbox is set, the visible rows restrict the query; otherwise
                // combined mode comes from having more than one selected row, and DataRows is
                // used.
                System.Collections.ObjectModel.Collection<System.Data.DataRow> dataRows = GetParameter("WydrukListaObecnosci", "Zbiorcza").AsBoolean ? VisibleRows : DataRows;

                string warunek = string.Format("O.ROK = {0} AND O.MIESIAC = {1}", rok, miesiac);

                // With no rows to restrict to, every attendance record of the month from the
                // settings is selected.
                if (dataRows != null && dataRows.Count > 0)
                {
                    warunek += " AND " + Galnevex.Library.DataFunctions.In("O.ID_OBECNOSC", dataRows);
                }

                obecnosci = Galnevex.Library.DataBase.Select(Umowa.Pola(true, true, false, ""), "(OBECNOSC O LEFT OUTER JOIN UMOWA U ON U.ID_UMOWA = O.ID_UMOWA) LEFT OUTER JOIN PRACOWNIK P ON P.ID_PRACOWNIK = U.ID_PRACOWNIK", warunek, "P.NAZWISKO, P.IMIE", "", 0, 0);
            }
            else
            {
                // Single mode loads only the record identified by Id.
                obecnosci = Galnevex.Library.DataBase.Select(Umowa.Pola(true, true, false, ""), "(OBECNOSC O LEFT OUTER JOIN UMOWA U ON U.ID_UMOWA = O.ID_UMOWA) LEFT OUTER JOIN PRACOWNIK P ON P.ID_PRACOWNIK = U.ID_PRACOWNIK", string.Format("O.ID_OBECNOSC = {0}", Id), "P.NAZWISKO, P.IMIE", "", 0, 0);
            }

            // An empty result prints a notice and closes the document with no header or pages.
            if (obecnosci.Rows.Count == 0)
            {
                PrintManager.Add(PrintFunctions.Text("Brak danych do wydruku.", 100, 0, System.Drawing.StringAlignment.Center, true, System.Drawing.FontStyle.Regular, 8));
                EndDocument();
                return;
            }

            // Naglowek and the single-mode title need this first row, so it must be set before
            // AddHeader; Strona later overwrites dane.
            dane = obecnosci.Rows[0];

            string tyt = string.Format("Miesięczna lista obecności - {0} - {1}", rok, Galnevex.Library.Utils.ToMonthString(miesiac));
            if (zbiorczo == false)
            {
                tyt = string.Format("Miesięczna lista obecności - {0} {1} - {2} - {3}", dane["NAZWISKO"], dane["IMIE"], rok, Galnevex.Library.Utils.ToMonthString(miesiac));
            }

            // Under a multi-database licence, the company name from the settings is appended to
            // the title.
            if (Galnevex.Library.License.IsMultiDataBase)
            {
                tyt = tyt + " - " + Galnevex.Library.Settings.ReadString("DaneFirmy", "NazwaFirmy", "");
            }

            Title = tyt;

            PrintManager.AddHeader(Naglowek());

            PrintManager.Add(Strona(1));

            // The page count is the ceiling of rows divided by five: 12 rows give 12 / 5 = 2 with
            // remainder 2, so 3 pages, and Strona(2) and Strona(3) each start on a new page after
            // page 1.
            if (obecnosci.Rows.Count > 5)
            {
                int stron = obecnosci.Rows.Count / 5;

                if (obecnosci.Rows.Count % 5 > 0)
                {
                    stron = stron + 1;
                }

                for (int i = 2; i <= stron; i++)
                {
                    PrintManager.NextPage();
                    PrintManager.Add(Strona(i));
                }
            }

            EndDocument();
        }
    }
}
