/*
 * Builds a printed demand for late-payment interest on unpaid sales documents, one note per
 * distinct payer found among the selected headers. The constructor checks the selection, loads the
 * payer rows into naglowki and prepares the mail text. Each call to Create prints the payer at
 * naglowki[index], and IsNextDocument moves to the next one. For every document of that payer,
 * Create walks the recorded payments in date order and calls ObliczOdsetkiNaDzien once per window,
 * carrying the running day count and interest from call to call. The chosen interest type decides
 * which rate table is used, which legal wording is printed and what the @STOPA tag shows.
 */
using System;
using Galnevex.Library;
using System.Data;

namespace TalroVia.Faktura
{
    /// <summary>
    /// Each page comes from one row of naglowki. A payer with several qualifying documents gets a
    /// table, and a payer with one document gets a text with @ tags that InsertValue fills in.
    /// </summary>
    public class WydrukNotaOdsetkowa : WydrukPismo
    {
        /// <summary>
        /// Holds one row per distinct combination of payer columns and ADRESAT_EMAIL among the
        /// selected unpaid sales headers. Create reads it by index, so its row count is the number
        /// of notes printed.
        /// </summary>
        private DataTable naglowki;
        /// <summary>
        /// Cursor into naglowki. It starts at 0 in the constructor and only IsNextDocument moves it
        /// forward.
        /// </summary>
        private int index;

        public WydrukNotaOdsetkowa(PrintManager printManager, System.Collections.ObjectModel.Collection<DataRow> dataRows)
            : base(printManager, dataRows)
        {
            Separate = false;
            TableName = "NAGLOWEK";
            Title = "Nota odsetkowa";
            // DISTINCT folds documents with identical payer columns into one row. For example,
            // three invoices for one payer and one for another give two rows. Headers marked
            // ZAPLACONO and documents whose type is not returned by DokumentySprzedazy are
            // filtered out here, so they never get a note.
            naglowki = DataBase.Select("DISTINCT PLATNIK_NAZWA, PLATNIK_ADRES, PLATNIK_KOD, PLATNIK_MIEJSCOWOSC, PLATNIK_NIP, PLATNIK_PESEL, ADRESAT_EMAIL", TableName, DataFunctions.In("ID_NAGLOWEK", dataRows) + " AND ZAPLACONO <> TRUE AND ID_DOKUMENT IN (" + Dokument.DokumentySprzedazy() + ")");
            // Mail is allowed only when the selection reduces to exactly one payer, because only
            // one Recipient and Message can be set.
            IsMailPossible = naglowki.Rows.Count == 1;
            index = 0;
            // With several selected rows the checks are done by the query above. With a single row
            // the document is checked directly below, so each failure gets its own message.
            if (dataRows.Count > 1)
            {
                if (naglowki.Rows.Count == 0)
                {
                    // Reached when every selected header was paid or was not a sales document,
                    // which leaves naglowki empty.
                    Abort("Żaden z zaznaczonych dokumentów niekwalifikuje się do wystawienia dla niego wezwania do zapłaty.");
                }
                else
                    if (naglowki.Rows.Count == 1)
                    {
                        // There is only one payer, so the address and mail body come from Data,
                        // the base class's current row. The %DOKUMENT_NAZWA% placeholder in the
                        // default mail body is replaced with the NAZWA of that row's document
                        // type.
                        Recipient = Data["ADRESAT_EMAIL"].ToString();
                        Message = DefaultMails.GetContent(500L, Data);
                        Message = Message.Replace("%DOKUMENT_NAZWA%", DataBase.SimpleSelect("NAZWA", "DOKUMENT", "ID_DOKUMENT = " + Data["ID_DOKUMENT"].ToString(), "", "").ToString());
                    }
            }
            else
            {
                // The three checks run in order and only the first one that fails calls Abort: not
                // a sales document, then proforma, then already paid.
                if (!Dokument.Sprzedaz(Data["ID_DOKUMENT"]))
                {
                    Abort("Notę odsetkową można wydrukować tylko dla dokumentów sprzedaży.");
                }
                else
                    if (Dokument.Proforma(Data["ID_DOKUMENT"]))
                    {
                        Abort("Nie można noty odsetkowej dla dokumentu proforma.");
                    }
                    else
                        if (Utils.ToBool(Data["ZAPLACONO"]))
                        {
                            Abort("Notę odsetkową można wydrukować tylko dla dokumentów z odroczonym terminem płatności.");
                        }
                // These lines run after the checks whatever their result. They fill the recipient
                // and the mail body from the single selected row, in the same way as the one-payer
                // case above.
                Recipient = Data["ADRESAT_EMAIL"].ToString();
                Message = DefaultMails.GetContent(500L, Data);
                Message = Message.Replace("%DOKUMENT_NAZWA%", DataBase.SimpleSelect("NAZWA", "DOKUMENT", "ID_DOKUMENT = " + Data["ID_DOKUMENT"].ToString(), "", "").ToString());
            }
            // The %NAZWA_DLUZNIKA% placeholder is replaced in Replace with the payer name that
            // Create stores in OdbiorcaNazwa.
            FileNamePattern = "Nota odsetkowa dla %NAZWA_DLUZNIKA%";
        }

        /// <summary>
        /// Builds the output file name by putting the current payer's name into
        /// PrintManager.FileNamePattern. The name depends on OdbiorcaNazwa, which Create sets, so
        /// it reflects the payer of the last Create call.
        /// </summary>
        protected override void Replace(out string fileName)
        {
            fileName = PrintManager.FileNamePattern.Replace("%NAZWA_DLUZNIKA%", OdbiorcaNazwa);
        }

        /// <summary>
        /// Moves the cursor forward and reports whether another payer row is left. With three rows
        /// in naglowki it returns true at 1 and 2 and false at 3, so Create reads rows 0, 1 and 2.
        /// </summary>
        protected override bool IsNextDocument()
        {
            index++;
            return (index < naglowki.Rows.Count);
        }

        /// <summary>
        /// Declares the four saved settings and their defaults: commercial interest, a rate of
        /// 10.1, a payment period of 7 days and an empty signature name. SaveParameters keeps the
        /// values between runs.
        /// </summary>
        protected override void CreateParameters()
        {
            SaveParameters = true;
            AddParameter("Rodzaj odsetek", Constants.Configs.Extensions.NotaOdsetkowa, Constants.Configs.NotaOdsetkowa.RodzajOdsetek, new WydrukNotaOdsetkowaRodzajOdsetek(), (int)WydrukNotaOdsetkowaRodzajOdsetek.Handlowe, true);
            AddParameter("Stopa procentowa [%]", Constants.Configs.Extensions.NotaOdsetkowa, Constants.Configs.NotaOdsetkowa.StopaProcentowa, EditorFieldType.Decimal, 10.1f, true);
            AddParameter("Ilość dni terminu", Constants.Configs.Extensions.NotaOdsetkowa, Constants.Configs.NotaOdsetkowa.IloscDni, EditorFieldType.Integer, 7, true);
            AddParameter("Osoba wystawiająca", Constants.Configs.Extensions.NotaOdsetkowa, Constants.Configs.NotaOdsetkowa.PodpisWierzyciela, EditorFieldType.String, "", false);
        }

        public override void ParameterChanged(EditorField editorField)
        {
            // The percentage field only matters for the Inne type, because only that branch of
            // ObliczOdsetkiNaDzien and the @STOPA text read it. The field is disabled for the
            // other types.
            GetParameter(Constants.Configs.Extensions.NotaOdsetkowa, Constants.Configs.NotaOdsetkowa.StopaProcentowa).Enabled = (GetParameter(Constants.Configs.Extensions.NotaOdsetkowa, Constants.Configs.NotaOdsetkowa.RodzajOdsetek).AsInt == (int)WydrukNotaOdsetkowaRodzajOdsetek.Inne);
        }

        /// <summary>
        /// One rate period. DataOd and DataDo are both inclusive calendar days, and Procent is an
        /// annual rate written as a fraction, so 0.08 means 8% a year.
        /// </summary>
        private struct Zakres
        {
            public DateTime DataOd;
            public DateTime DataDo;
            public decimal Procent;
        }

        /// <summary>
        /// Adds the interest on kwota for the days after dataTermin up to dataZaplaty to the
        /// running totals passed in, and returns the new totals through the out parameters. Within
        /// each rate period the interest is kwota * days * Procent / 365. The period is split into
        /// parts wherever it crosses the end of a rate period, so each day is charged at the rate
        /// in force on that day.
        /// </summary>
        private void ObliczOdsetkiNaDzien(decimal kwota, DateTime dataTermin, DateTime dataZaplaty, int iloscDniStart, decimal odsetkiStart, out int iloscDni, out decimal odsetki)
        {
            // The array is sized for the largest table. zakresy says how many leading entries the
            // loop reads, and its default of 24 is the count used by the Inne branch.
            Zakres[] zakres = new Zakres[26];
            int zakresy = 24;
            // The current RodzajOdsetek parameter picks one of three tables: Ustawowe with 26
            // entries, Handlowe with 18, or any other value, which uses the user's own rate in
            // every period.
            if (GetParameter(Constants.Configs.Extensions.NotaOdsetkowa, Constants.Configs.NotaOdsetkowa.RodzajOdsetek).AsInt == (int)WydrukNotaOdsetkowaRodzajOdsetek.Ustawowe)
            {
                zakresy = 26;
                zakres[0].DataOd = new DateTime(1899, 01, 01);
                zakres[0].DataDo = new DateTime(2014, 12, 22);
                zakres[0].Procent = 0.13M;
                zakres[1].DataOd = new DateTime(2014, 12, 23);
                zakres[1].DataDo = new DateTime(2015, 12, 31);
                zakres[1].Procent = 0.08M;
                zakres[2].DataOd = new DateTime(2016, 01, 01);
                zakres[2].DataDo = new DateTime(2020, 03, 17);
                zakres[2].Procent = 0.07M;
                zakres[3].DataOd = new DateTime(2020, 03, 18);
                zakres[3].DataDo = new DateTime(2020, 04, 08);
                zakres[3].Procent = 0.065M;
                zakres[4].DataOd = new DateTime(2020, 04, 09);
                zakres[4].DataDo = new DateTime(2020, 05, 28);
                zakres[4].Procent = 0.06M;
                zakres[5].DataOd = new DateTime(2020, 05, 29);
                zakres[5].DataDo = new DateTime(2021, 10, 06);
                zakres[5].Procent = 0.056M;
                zakres[6].DataOd = new DateTime(2021, 10, 07);
                zakres[6].DataDo = new DateTime(2021, 11, 03);
                zakres[6].Procent = 0.06M;
                zakres[7].DataOd = new DateTime(2021, 11, 04);
                zakres[7].DataDo = new DateTime(2021, 12, 08);
                zakres[7].Procent = 0.0675M;
                zakres[8].DataOd = new DateTime(2021, 12, 09);
                zakres[8].DataDo = new DateTime(2022, 01, 04);
                zakres[8].Procent = 0.0725M;
                zakres[9].DataOd = new DateTime(2022, 01, 05);
                zakres[9].DataDo = new DateTime(2022, 02, 08);
                zakres[9].Procent = 0.0775M;
                zakres[10].DataOd = new DateTime(2022, 02, 09);
                zakres[10].DataDo = new DateTime(2022, 03, 08);
                zakres[10].Procent = 0.0825M;
                zakres[11].DataOd = new DateTime(2022, 03, 09);
                zakres[11].DataDo = new DateTime(2022, 04, 06);
                zakres[11].Procent = 0.09M;
                zakres[12].DataOd = new DateTime(2022, 04, 07);
                zakres[12].DataDo = new DateTime(2022, 05, 05);
                zakres[12].Procent = 0.1M;
                zakres[13].DataOd = new DateTime(2022, 05, 06);
                zakres[13].DataDo = new DateTime(2022, 06, 08);
                zakres[13].Procent = 0.1075M;
                zakres[14].DataOd = new DateTime(2022, 06, 09);
                zakres[14].DataDo = new DateTime(2022, 07, 07);
                zakres[14].Procent = 0.115M;
                zakres[15].DataOd = new DateTime(2022, 07, 08);
                zakres[15].DataDo = new DateTime(2022, 09, 07);
                zakres[15].Procent = 0.12M;
                zakres[16].DataOd = new DateTime(2022, 09, 08);
                zakres[16].DataDo = new DateTime(2023, 09, 06);
                zakres[16].Procent = 0.1225M;
                zakres[17].DataOd = new DateTime(2023, 09, 07);
                zakres[17].DataDo = new DateTime(2023, 10, 04);
                zakres[17].Procent = 0.115M;
                zakres[18].DataOd = new DateTime(2023, 10, 05);
                zakres[18].DataDo = new DateTime(2025, 05, 07);
                zakres[18].Procent = 0.1125M;
                zakres[19].DataOd = new DateTime(2025, 05, 08);
                zakres[19].DataDo = new DateTime(2025, 07, 02);
                zakres[19].Procent = 0.1075M;
                zakres[20].DataOd = new DateTime(2025, 07, 03);
                zakres[20].DataDo = new DateTime(2025, 09, 03);
                zakres[20].Procent = 0.105M;
                zakres[21].DataOd = new DateTime(2025, 09, 04);
                zakres[21].DataDo = new DateTime(2025, 10, 08);
                zakres[21].Procent = 0.1025M;
                zakres[22].DataOd = new DateTime(2025, 10, 09);
                zakres[22].DataDo = new DateTime(2025, 11, 05);
                zakres[22].Procent = 0.1M;
                zakres[23].DataOd = new DateTime(2025, 11, 06);
                zakres[23].DataDo = new DateTime(2025, 12, 03);
                zakres[23].Procent = 0.0975M;
                zakres[24].DataOd = new DateTime(2025, 12, 04);
                zakres[24].DataDo = new DateTime(2026, 03, 04);
                zakres[24].Procent = 0.095M;
                zakres[25].DataOd = new DateTime(2026, 03, 05);
                zakres[25].DataDo = new DateTime(2099, 12, 31);
                zakres[25].Procent = 0.0925M;
            }
            else
                if (GetParameter(Constants.Configs.Extensions.NotaOdsetkowa, Constants.Configs.NotaOdsetkowa.RodzajOdsetek).AsInt == (int)WydrukNotaOdsetkowaRodzajOdsetek.Handlowe)
                {
                    // Only the first 18 entries of this table are read by the loop below.
                    zakresy = 18;
                    zakres[0].DataOd = new DateTime(1899, 01, 01);
                    zakres[0].DataDo = new DateTime(2014, 12, 22);
                    zakres[0].Procent = 0.13M;
                    zakres[1].DataOd = new DateTime(2014, 12, 23);
                    zakres[1].DataDo = new DateTime(2015, 12, 31);
                    zakres[1].Procent = 0.08M;
                    zakres[2].DataOd = new DateTime(2016, 01, 01);
                    zakres[2].DataDo = new DateTime(2019, 12, 31);
                    zakres[2].Procent = 0.095M;
                    zakres[3].DataOd = new DateTime(2020, 01, 01);
                    zakres[3].DataDo = new DateTime(2020, 06, 30);
                    zakres[3].Procent = 0.115M;
                    zakres[4].DataOd = new DateTime(2020, 07, 01);
                    zakres[4].DataDo = new DateTime(2020, 12, 31);
                    zakres[4].Procent = 0.101M;
                    zakres[6].DataOd = new DateTime(2021, 01, 01);
                    zakres[6].DataDo = new DateTime(2021, 06, 30);
                    zakres[6].Procent = 0.101M;
                    zakres[7].DataOd = new DateTime(2021, 07, 01);
                    zakres[7].DataDo = new DateTime(2021, 12, 31);
                    zakres[7].Procent = 0.101M;
                    zakres[8].DataOd = new DateTime(2022, 01, 01);
                    zakres[8].DataDo = new DateTime(2022, 06, 30);
                    zakres[8].Procent = 0.1175M;
                    zakres[9].DataOd = new DateTime(2022, 07, 01);
                    zakres[9].DataDo = new DateTime(2022, 12, 31);
                    zakres[9].Procent = 0.16M;
                    zakres[10].DataOd = new DateTime(2023, 01, 01);
                    zakres[10].DataDo = new DateTime(2023, 06, 30);
                    zakres[10].Procent = 0.1675M;
                    zakres[11].DataOd = new DateTime(2023, 07, 01);
                    zakres[11].DataDo = new DateTime(2023, 12, 31);
                    zakres[11].Procent = 0.1675M;
                    zakres[12].DataOd = new DateTime(2024, 01, 01);
                    zakres[12].DataDo = new DateTime(2024, 06, 30);
                    zakres[12].Procent = 0.1575M;
                    zakres[13].DataOd = new DateTime(2024, 07, 01);
                    zakres[13].DataDo = new DateTime(2024, 12, 31);
                    zakres[13].Procent = 0.1575M;
                    zakres[14].DataOd = new DateTime(2025, 01, 01);
                    zakres[14].DataDo = new DateTime(2025, 06, 30);
                    zakres[14].Procent = 0.1575M;
                    zakres[15].DataOd = new DateTime(2025, 07, 01);
                    zakres[15].DataDo = new DateTime(2025, 12, 31);
                    zakres[15].Procent = 0.1525M;
                    zakres[16].DataOd = new DateTime(2026, 01, 01);
                    zakres[16].DataDo = new DateTime(2026, 06, 30);
                    zakres[16].Procent = 0.14M;
                    zakres[17].DataOd = new DateTime(2026, 07, 01);
                    zakres[17].DataDo = new DateTime(2099, 12, 31);
                    zakres[17].Procent = 0.1375M;
                    zakres[18].DataOd = new DateTime(2099, 01, 25);
                    zakres[18].DataDo = new DateTime(2099, 01, 26);
                    zakres[18].Procent = 0.16M;
                    zakres[19].DataOd = new DateTime(2099, 01, 27);
                    zakres[19].DataDo = new DateTime(2099, 01, 28);
                    zakres[19].Procent = 0.16M;
                    zakres[20].DataOd = new DateTime(2099, 01, 29);
                    zakres[20].DataDo = new DateTime(2099, 01, 30);
                    zakres[20].Procent = 0.16M;
                    zakres[21].DataOd = new DateTime(2099, 01, 29);
                    zakres[21].DataDo = new DateTime(2099, 01, 30);
                    zakres[21].Procent = 0.16M;
                    zakres[22].DataOd = new DateTime(2099, 01, 29);
                    zakres[22].DataDo = new DateTime(2099, 01, 30);
                    zakres[22].Procent = 0.16M;
                    zakres[23].DataOd = new DateTime(2099, 01, 29);
                    zakres[23].DataDo = new DateTime(2099, 01, 30);
                    zakres[23].Procent = 0.16M;
                }
                else
                {
                    // The parameter is entered as a percentage, so it is divided by 100 to match
                    // the other tables. For example, 10.1 becomes 0.101.
                    decimal stopaProcentowa = GetParameter(Constants.Configs.Extensions.NotaOdsetkowa, Constants.Configs.NotaOdsetkowa.StopaProcentowa).AsDecimal / 100;
                    zakres[0].DataOd = new DateTime(1899, 01, 01);
                    zakres[0].DataDo = new DateTime(2014, 12, 22);
                    zakres[0].Procent = stopaProcentowa;
                    zakres[1].DataOd = new DateTime(2014, 12, 23);
                    zakres[1].DataDo = new DateTime(2015, 12, 31);
                    zakres[1].Procent = stopaProcentowa;
                    zakres[2].DataOd = new DateTime(2016, 01, 01);
                    zakres[2].DataDo = new DateTime(2019, 12, 31);
                    zakres[2].Procent = stopaProcentowa;
                    zakres[3].DataOd = new DateTime(2020, 01, 01);
                    zakres[3].DataDo = new DateTime(2097, 12, 31);
                    zakres[3].Procent = stopaProcentowa;
                    zakres[4].DataOd = new DateTime(2088, 01, 01);
                    zakres[4].DataDo = new DateTime(2088, 12, 31);
                    zakres[4].Procent = stopaProcentowa;
                    zakres[5].DataOd = new DateTime(2099, 01, 01);
                    zakres[5].DataDo = new DateTime(2099, 12, 31);
                    zakres[5].Procent = stopaProcentowa;
                    zakres[6].DataOd = new DateTime(2099, 01, 01);
                    zakres[6].DataDo = new DateTime(2099, 12, 31);
                    zakres[6].Procent = stopaProcentowa;
                    zakres[7].DataOd = new DateTime(2099, 01, 01);
                    zakres[7].DataDo = new DateTime(2099, 12, 31);
                    zakres[7].Procent = stopaProcentowa;
                    zakres[8].DataOd = new DateTime(2099, 01, 01);
                    zakres[8].DataDo = new DateTime(2099, 12, 31);
                    zakres[8].Procent = stopaProcentowa;
                    zakres[9].DataOd = new DateTime(2099, 01, 01);
                    zakres[9].DataDo = new DateTime(2099, 12, 31);
                    zakres[9].Procent = stopaProcentowa;
                    zakres[10].DataOd = new DateTime(2099, 01, 01);
                    zakres[10].DataDo = new DateTime(2099, 12, 31);
                    zakres[10].Procent = stopaProcentowa;
                    zakres[11].DataOd = new DateTime(2099, 01, 01);
                    zakres[11].DataDo = new DateTime(2099, 12, 31);
                    zakres[11].Procent = stopaProcentowa;
                    zakres[12].DataOd = new DateTime(2099, 01, 01);
                    zakres[12].DataDo = new DateTime(2099, 12, 31);
                    zakres[12].Procent = stopaProcentowa;
                    zakres[13].DataOd = new DateTime(2099, 01, 01);
                    zakres[13].DataDo = new DateTime(2099, 12, 31);
                    zakres[13].Procent = stopaProcentowa;
                    zakres[14].DataOd = new DateTime(2099, 01, 01);
                    zakres[14].DataDo = new DateTime(2099, 12, 31);
                    zakres[14].Procent = stopaProcentowa;
                    zakres[15].DataOd = new DateTime(2099, 01, 01);
                    zakres[15].DataDo = new DateTime(2099, 12, 31);
                    zakres[15].Procent = stopaProcentowa;
                    zakres[16].DataOd = new DateTime(2099, 01, 01);
                    zakres[16].DataDo = new DateTime(2099, 12, 31);
                    zakres[16].Procent = stopaProcentowa;
                    zakres[17].DataOd = new DateTime(2099, 01, 01);
                    zakres[17].DataDo = new DateTime(2099, 12, 31);
                    zakres[17].Procent = stopaProcentowa;
                    zakres[18].DataOd = new DateTime(2099, 01, 01);
                    zakres[18].DataDo = new DateTime(2099, 12, 31);
                    zakres[18].Procent = stopaProcentowa;
                    zakres[19].DataOd = new DateTime(2099, 01, 27);
                    zakres[19].DataDo = new DateTime(2099, 01, 28);
                    zakres[19].Procent = stopaProcentowa;
                    zakres[20].DataOd = new DateTime(2099, 01, 29);
                    zakres[20].DataDo = new DateTime(2099, 01, 30);
                    zakres[20].Procent = stopaProcentowa;
                    zakres[21].DataOd = new DateTime(2099, 01, 29);
                    zakres[21].DataDo = new DateTime(2099, 01, 30);
                    zakres[21].Procent = stopaProcentowa;
                    zakres[22].DataOd = new DateTime(2099, 01, 29);
                    zakres[22].DataDo = new DateTime(2099, 01, 30);
                    zakres[22].Procent = stopaProcentowa;
                    zakres[23].DataOd = new DateTime(2099, 01, 29);
                    zakres[23].DataDo = new DateTime(2099, 01, 30);
                    zakres[23].Procent = stopaProcentowa;
                }
            // The totals start from the values of earlier calls, so the interest from several
            // payment windows adds up into one figure.
            iloscDni = iloscDniStart;
            odsetki = odsetkiStart;
            // Each period is tested on its own, so a window that spans several periods collects
            // days from each of them.
            for (int i = 0; i < zakresy; i++)
            {
                int dni = 0;
                // If the window starts inside this period, the days are counted from dataTermin,
                // not including that day. The count ends at the payment date if it falls in the
                // same period, or else at the period's last day.
                if (dataTermin >= zakres[i].DataOd && dataTermin <= zakres[i].DataDo)
                {
                    if (dataZaplaty <= zakres[i].DataDo)
                    {
                        dni = (dataZaplaty - dataTermin).Days;
                    }
                    else
                    {
                        dni = (zakres[i].DataDo - dataTermin).Days;
                    }
                }
                else
                    if (dataTermin < zakres[i].DataOd && dataZaplaty > zakres[i].DataDo)
                    {
                        // The period lies wholly inside the window, so every one of its days
                        // counts, including both ends.
                        dni = (zakres[i].DataDo - zakres[i].DataOd).Days + 1;
                    }
                    else
                        if (dataZaplaty >= zakres[i].DataOd && dataTermin <= zakres[i].DataDo)
                        {
                            // The window started in an earlier period and ends in this one, so
                            // days are counted from the period's first day up to the payment date,
                            // both included. For example, with the due date on day 10 of a period
                            // that ends on day 20 and payment on day 25: the first period gives 20
                            // − 10 = 10 days, and the next period, starting on day 21, gives 25 −
                            // 21 + 1 = 5 days. The total is 15, which equals 25 − 10.
                            dni = (dataZaplaty - zakres[i].DataOd).Days + 1;
                        }
                // A payment on or before the due date gives zero or negative days, so nothing is
                // added for it.
                if (dni > 0)
                {
                    // Simple daily interest on a 365-day year. For example, 1000 at 0.08 for 30
                    // days adds 1000 * 30 * 0.08 / 365 ≈ 6.58.
                    odsetki += (kwota * dni) * zakres[i].Procent / 365;
                    iloscDni += dni;
                }
            }
            // A negative amount due, for example after an overpayment, would give negative
            // interest. The total is raised to zero, and the day count is treated the same way
            // below.
            if (odsetki < 0)
            {
                odsetki = 0;
            }
            if (iloscDni < 0)
            {
                iloscDni = 0;
            }
        }

        protected override void Create()
        {
            // Copies the addressee fields from the current payer row before the row is changed for
            // use in the query.
            DataRow nag = naglowki.Rows[index];
            OdbiorcaNazwa = nag["PLATNIK_NAZWA"].ToString();
            OdbiorcaAdres = nag["PLATNIK_ADRES"].ToString();
            OdbiorcaKodPocztowy = nag["PLATNIK_KOD"].ToString();
            OdbiorcaMiejscowosc = nag["PLATNIK_MIEJSCOWOSC"].ToString();
            OdbiorcaNIP = nag["PLATNIK_NIP"].ToString();
            // The cleaned copy is used only in the LIKE filters below. The printed addressee
            // fields were already taken from the raw values above.
            nag = DataFunctions.ReplaceSpecialCharacters(nag);
            string where = "";
            // The NIP filter is added only when the payer has a NIP. Otherwise the documents are
            // matched by payer name alone.
            if (nag["PLATNIK_NIP"].ToString().Length > 0)
            {
                where = string.Format("N.PLATNIK_NIP LIKE '{0}' AND ", nag["PLATNIK_NIP"]);
            }
            // Picks, from the selected headers, the unpaid sales documents of this payer together
            // with the printable name of each document type. The count decides between the table
            // layout and the single-document text.
            DataTable dane = DataBase.Select("N.*, D.NAZWA_WYDRUK AS DOKUMENT_NAZWA", "NAGLOWEK N LEFT OUTER JOIN DOKUMENT D ON D.ID_DOKUMENT = N.ID_DOKUMENT", string.Format("N.PLATNIK_NAZWA LIKE '{0}' AND ", nag["PLATNIK_NAZWA"]) + where + "N.ZAPLACONO <> TRUE AND N.ID_DOKUMENT IN (" + Dokument.DokumentySprzedazy() + ") AND " + DataFunctions.In("ID_NAGLOWEK", DataRows));
            if (dane.Rows.Count > 1)
            {
                PrintTable pt = PrintFunctions.Table();
                pt.NewRow();
                pt.Add(PrintFunctions.Text("Lp", 3, 0.5f, System.Drawing.StringAlignment.Center, true, System.Drawing.FontStyle.Bold, 8), PrintCellBorders.Box, PrintFunctions.Fill);
                pt.Add(PrintFunctions.Text("Dokument", 12, 0.5f, System.Drawing.StringAlignment.Center, true, System.Drawing.FontStyle.Bold, 8), PrintCellBorders.Box, PrintFunctions.Fill);
                pt.Add(PrintFunctions.Text("Data wystawienia", 11, 0.5f, System.Drawing.StringAlignment.Center, true, System.Drawing.FontStyle.Bold, 8), PrintCellBorders.Box, PrintFunctions.Fill);
                pt.Add(PrintFunctions.Text("Termin płatności", 11, 0.5f, System.Drawing.StringAlignment.Center, true, System.Drawing.FontStyle.Bold, 8), PrintCellBorders.Box, PrintFunctions.Fill);
                pt.Add(PrintFunctions.Text("Data rozliczenia", 10, 0.5f, System.Drawing.StringAlignment.Center, true, System.Drawing.FontStyle.Bold, 8), PrintCellBorders.Box, PrintFunctions.Fill);
                pt.Add(PrintFunctions.Text("Liczba dni zwłoki", 9, 0.5f, System.Drawing.StringAlignment.Center, true, System.Drawing.FontStyle.Bold, 8), PrintCellBorders.Box, PrintFunctions.Fill);
                pt.Add(PrintFunctions.Text("Kwota dokumentu", 11, 0.5f, System.Drawing.StringAlignment.Center, true, System.Drawing.FontStyle.Bold, 8), PrintCellBorders.Box, PrintFunctions.Fill);
                pt.Add(PrintFunctions.Text("Kwota odsetek", 10, 0.5f, System.Drawing.StringAlignment.Center, true, System.Drawing.FontStyle.Bold, 8), PrintCellBorders.Box, PrintFunctions.Fill);
                pt.Add(PrintFunctions.Text("Numer konta", 23, 0.5f, System.Drawing.StringAlignment.Center, true, System.Drawing.FontStyle.Bold, 8), PrintCellBorders.Box, PrintFunctions.Fill);
                // i is the row number printed in the Lp column, starting at 1.
                int i = 0;
                foreach (DataRow row in dane.Rows)
                {
                    i++;
                    int iloscdni = 0;
                    decimal odsetki = 0;
                    string Expression = "";
                    // For a currency document with PLN_NA_WALUTOWYCH set, the suffix _PLN switches
                    // the amount columns to DO_ZAPLATY_PLN and KWOTA_PLN, so the interest is
                    // worked out in złoty.
                    if (Dokument.Walutowy(row["ID_DOKUMENT"]))
                    {
                        if (Utils.ToBool(row["PLN_NA_WALUTOWYCH"]))
                        {
                            Expression = "_PLN";
                        }
                    }
                    DateTime DataRozliczenia;
                    // Interest runs until the settlement date. That is the stored
                    // DATA_ROZLICZENIA, or, if it is empty, the latest payment date in SPLATA. An
                    // unsettled document runs until today.
                    if (Utils.ToBool(row["ROZLICZONY"]))
                    {
                        if ((row["DATA_ROZLICZENIA"] == DBNull.Value) || (row["DATA_ROZLICZENIA"] == null))
                        {
                            DataRozliczenia = Utils.ToDate(DataBase.SimpleSelect("MAX(DATA)", "SPLATA", string.Format("ID_NAGLOWEK = {0}", row["ID_NAGLOWEK"])));
                        }
                        else
                        {
                            DataRozliczenia = Utils.ToDate(row["DATA_ROZLICZENIA"]);
                        }
                    }
                    else
                    {
                        DataRozliczenia = DateTime.Now.Date;
                    }
                    // The opening balance. Each payment below lowers it, so later windows charge
                    // interest only on what is still owed.
                    decimal dozaplaty = Utils.ToDecimal(row["DO_ZAPLATY" + Expression]);
                    DateTime TerminPlatnosci = Utils.ToDate(row["DATA_TERMIN"]);
                    // A due date that falls on a free day, as decided by Utils.IsFreeDay, moves
                    // forward one day at a time until it reaches a working day. Interest starts
                    // only after that day.
                    while (Utils.IsFreeDay(TerminPlatnosci))
                    {
                        TerminPlatnosci = TerminPlatnosci.AddDays(1);
                    }
                    // Keeps the shifted due date so that an early payment cannot move the start of
                    // a later window back before it.
                    DateTime termin = TerminPlatnosci;
                    // Payments are read in DATA order, which the chaining below depends on. Each
                    // payment closes one window that began at the previous payment or at the due
                    // date.
                    foreach (DataRow wplata in DataBase.Select("*", "SPLATA", string.Format("ID_NAGLOWEK = {0}", row["ID_NAGLOWEK"]), "DATA").Rows)
                    {
                        // Charges interest on the balance before this payment, from the current
                        // window start up to the payment date. The totals returned become the
                        // start values of the next call.
                        ObliczOdsetkiNaDzien(dozaplaty, TerminPlatnosci, Utils.ToDate(wplata["DATA"]), iloscdni, odsetki, out iloscdni, out odsetki);
                        dozaplaty -= Utils.ToDecimal(wplata["KWOTA" + Expression]);
                        // The next window starts at this payment's date. For example, 1000 due
                        // with 400 paid on day 20 gives interest on 1000 up to day 20, then on 600
                        // from day 20 onward.
                        TerminPlatnosci = Utils.ToDate(wplata["DATA"]);
                        // A payment made before the due date would otherwise open the next window
                        // too early and add days before the due date.
                        if (TerminPlatnosci < termin)
                        {
                            TerminPlatnosci = termin;
                        }
                    }
                    // The last window charges whatever balance is left, from the last payment (or
                    // the due date) up to the settlement date or today.
                    ObliczOdsetkiNaDzien(dozaplaty, TerminPlatnosci, DataRozliczenia, iloscdni, odsetki, out iloscdni, out odsetki);

                    pt.NewRow();
                    // The data cells follow the nine header columns in the same order and width.
                    pt.Add(PrintFunctions.Text(i.ToString(), 3, 0.5f, System.Drawing.StringAlignment.Far, true, System.Drawing.FontStyle.Regular, 8));
                    pt.Add(PrintFunctions.Text(row["DOKUMENT_NAZWA"]?.ToString() + "\n" + row["NUMER"]?.ToString(), 12, 0.5f, System.Drawing.StringAlignment.Near, true, System.Drawing.FontStyle.Regular, 8));
                    pt.Add(PrintFunctions.Text(Utils.ToDateString(row["DATA_WYSTAWIENIA"]), 11, 0.5f, System.Drawing.StringAlignment.Near, true, System.Drawing.FontStyle.Regular, 8));
                    pt.Add(PrintFunctions.Text(Utils.ToDateString(row["DATA_TERMIN"]), 11, 0.5f, System.Drawing.StringAlignment.Near, true, System.Drawing.FontStyle.Regular, 8));
                    // Unsettled documents show "brak" instead of today's date, although today's
                    // date was used in the calculation.
                    if (Utils.ToBool(row["ROZLICZONY"]))
                    {
                        pt.Add(PrintFunctions.Text(Utils.ToDateString(DataRozliczenia), 10, 0.5f, System.Drawing.StringAlignment.Near, true, System.Drawing.FontStyle.Regular, 8));
                    }
                    else
                    {
                        pt.Add(PrintFunctions.Text("brak", 10, 0.5f, System.Drawing.StringAlignment.Near, true, System.Drawing.FontStyle.Regular, 8));
                    }
                    pt.Add(PrintFunctions.Text(iloscdni.ToString(), 9, 0.5f, System.Drawing.StringAlignment.Far, true, System.Drawing.FontStyle.Regular, 8));
                    // Shows the document's full amount in the chosen currency column, not the
                    // balance left after payments.
                    pt.Add(PrintFunctions.Text(Utils.ToCurrencyString(row["DO_ZAPLATY" + Expression], 2) + " " + row["WALUTA_SYMBOL"].ToString(), 11, 0.5f, System.Drawing.StringAlignment.Far, true, System.Drawing.FontStyle.Regular, 8));
                    pt.Add(PrintFunctions.Text(Utils.ToCurrencyString(odsetki, 2) + " " + row["WALUTA_SYMBOL"].ToString(), 10, 0.5f, System.Drawing.StringAlignment.Far, true, System.Drawing.FontStyle.Regular, 8));
                    pt.Add(PrintFunctions.Text(row["KONTO"].ToString(), 23, 0.5f, System.Drawing.StringAlignment.Near, true, System.Drawing.FontStyle.Regular, 8));
                }
                // The finished table is registered under slot 0, and WriteTable(0) puts it in the
                // text after the introduction.
                pt.Close();
                InsertTable(0, pt);
                // The legal wording depends on the interest type: commercial interest gets the
                // commercial-transactions act, and every other type gets the Civil Code article.
                if (GetParameter(Constants.Configs.Extensions.NotaOdsetkowa, Constants.Configs.NotaOdsetkowa.RodzajOdsetek).AsInt == (int)WydrukNotaOdsetkowaRodzajOdsetek.Handlowe)
                {
                    WriteLine("Na podstawie art. 7 ust. 1 ustawy z dnia 8 marca 2013 r. o terminach zapłaty w transakcjach handlowych (Dz. U. z 2016 r., poz. 684), wzywamy Państwa do uregulowania, tytułem odsetek za opóźnienia w zapłacie następujących kwot, zgodnie z podanymi niżej obliczeniami:");
                }
                else
                {
                    WriteLine("Na podstawie art. 481 ustawy z dnia 23. kwietnia 1964 r. Kodeks cywilny (Dz. U. z 1964 r. nr 16, poz. 93 ze zm.), wzywamy Państwa do uregulowania, tytułem odsetek za opóźnienia w zapłacie kwot, zgodnie z podanymi niżej obliczeniami:");
                }
                WriteLine("");
                WriteTable(0);
                WriteLine("");
                // @ILOSC_DNI is filled in at the end of Create, after both branches.
                WriteLine("Wymienione sumy prosimy przekazać na wskazane powyżej nasze rachunki bankowe w ciągu @ILOSC_DNI dni od daty otrzymania niniejszej noty.");
                InsertTable(0, pt);
            }
            else
            {
                // The payer's own document becomes Data, so the @ column tags show it too. The
                // current row stays when none was found.
                if (dane.Rows.Count == 1)
                    Data = dane.Rows[0];
                // From here on the calculation matches the table loop, but it works on Data
                // instead of a table row, and its results go into @ tags instead of cells.
                int iloscdni = 0;
                decimal odsetki = 0;
                string Expression = "";

                // Same currency choice as in the table loop: the _PLN columns are used only for a
                // currency document with PLN_NA_WALUTOWYCH set.
                if (Dokument.Walutowy(Data["ID_DOKUMENT"]))
                {
                    if (Utils.ToBool(Data["PLN_NA_WALUTOWYCH"]))
                    {
                        Expression = "_PLN";
                    }
                }
                DateTime DataRozliczenia;
                // The settlement date is chosen as in the table loop: the stored date, or the
                // latest payment, or today for an unsettled document.
                if (Utils.ToBool(Data["ROZLICZONY"]))
                {
                    if ((Data["DATA_ROZLICZENIA"] == DBNull.Value) || (Data["DATA_ROZLICZENIA"] == null))
                    {
                        DataRozliczenia = Utils.ToDate(DataBase.SimpleSelect("MAX(DATA)", "SPLATA", string.Format("ID_NAGLOWEK = {0}", Data["ID_NAGLOWEK"])));
                    }
                    else
                    {
                        DataRozliczenia = Utils.ToDate(Data["DATA_ROZLICZENIA"]);
                    }
                }
                else
                {
                    DataRozliczenia = DateTime.Now.Date;
                }
                decimal dozaplaty = Utils.ToDecimal(Data["DO_ZAPLATY" + Expression]);
                // This does the same shift, payment chaining and final window as in the
                // multi-document table, but for the single document Data.
                DateTime TerminPlatnosci = Utils.ToDate(Data["DATA_TERMIN"]);
                while (Utils.IsFreeDay(TerminPlatnosci))
                {
                    TerminPlatnosci = TerminPlatnosci.AddDays(1);
                }
                DateTime termin = TerminPlatnosci;
                foreach (DataRow row in DataBase.Select("*", "SPLATA", string.Format("ID_NAGLOWEK = {0}", Data["ID_NAGLOWEK"]), "DATA").Rows)
                {
                    ObliczOdsetkiNaDzien(dozaplaty, TerminPlatnosci, Utils.ToDate(row["DATA"]), iloscdni, odsetki, out iloscdni, out odsetki);
                    dozaplaty -= Utils.ToDecimal(row["KWOTA" + Expression]);
                    TerminPlatnosci = Utils.ToDate(row["DATA"]);
                    if (TerminPlatnosci < termin)
                    {
                        TerminPlatnosci = termin;
                    }
                }
                ObliczOdsetkiNaDzien(dozaplaty, TerminPlatnosci, DataRozliczenia, iloscdni, odsetki, out iloscdni, out odsetki);
                // This is set again here, so the recipient follows this document.
                Recipient = Data["ADRESAT_EMAIL"].ToString();
                // The wording depends on the interest type as in the table branch. This text also
                // names the total interest and the amount in words.
                if (GetParameter(Constants.Configs.Extensions.NotaOdsetkowa, Constants.Configs.NotaOdsetkowa.RodzajOdsetek).AsInt == (int)WydrukNotaOdsetkowaRodzajOdsetek.Handlowe)
                {
                    WriteLine("Na podstawie art. 7 ust. 1 ustawy z dnia 8 marca 2013 r. o terminach zapłaty w transakcjach handlowych (Dz. U. z 2016 r., poz. 684), wzywamy Państwa do uregulowania, tytułem odsetek za opóźnienia w zapłacie, kwoty: @ODSETKI @WALUTA_SYMBOL (słownie: @SLOWNIE) zgodnie z podanym niżej obliczeniem:");
                }
                else
                {
                    WriteLine("Na podstawie art. 481 ustawy z dnia 23. kwietnia 1964 r. Kodeks cywilny (Dz. U. z 1964 r. nr 16, poz. 93 ze zm.), wzywamy Państwa do uregulowania, tytułem odsetek za opóźnienia w zapłacie, kwoty: @ODSETKI @WALUTA_SYMBOL (słownie: @SLOWNIE) zgodnie z podanym niżej obliczeniem:");
                }
                WriteLine("");
                // The lines below hold @ tags that the InsertValue calls after them fill in. Tags
                // with no call of their own, such as @NUMER, take their values from the columns of
                // Data.
                WriteLine("Numer dokumentu: @DOKUMENT nr @NUMER");
                WriteLine("Data dokumentu: @DATA_WYSTAWIENIA");
                WriteLine("Kwota dokumentu: @WARTOSC @WALUTA_SYMBOL");
                WriteLine("Termin płatności: @DATA_TERMIN");
                WriteLine("Data zapłaty: @DATA_PLATNOSC");
                WriteLine("Ilość dni zwłoki: @ZWLOKA");
                WriteLine("Stopa procentowa: @STOPA");
                WriteLine("Kwota odsetek: @ODSETKI @WALUTA_SYMBOL");
                WriteLine("");
                WriteLine("Wymienioną sumę prosimy przekazać na nasz rachunek bankowy @KONTO w ciągu @ILOSC_DNI dni od daty otrzymania niniejszej noty.");
                InsertValue("@DOKUMENT", DataBase.SimpleSelect("NAZWA", "DOKUMENT", "ID_DOKUMENT = " + Data["ID_DOKUMENT"].ToString()));
                // Like the table, this shows the full document amount in the chosen currency
                // column, not the balance left.
                InsertValue("@WARTOSC", Utils.ToCurrencyString(Data["DO_ZAPLATY" + Expression], 2));
                // The day count is the sum of the positive day counts from every window, after the
                // free-day shift of the due date.
                InsertValue("@ZWLOKA", iloscdni.ToString());
                InsertValue("@ODSETKI", Utils.ToCurrencyString(odsetki, 2));
                InsertValue("@PLATNOSC_TERMIN", Utils.ToDateString(Data["DATA_TERMIN"]));
                InsertValue("@KONTO", Data["KONTO"].ToString());
                // With złoty amounts on a currency document, the symbol and the amount in words
                // are given in złoty. Otherwise the document's own currency symbol and identifier
                // are used.
                if (Dokument.Walutowy(Data["ID_DOKUMENT"]))
                {
                    if (Utils.ToBool(Data["PLN_NA_WALUTOWYCH"]))
                    {
                        InsertValue("@WALUTA_SYMBOL", "zł");
                        InsertValue("@SLOWNIE", Utils.ToAmountInWords(odsetki, "PLN", true));
                    }
                    else
                    {
                        InsertValue("@WALUTA_SYMBOL", Data["WALUTA_SYMBOL"].ToString());
                        InsertValue("@SLOWNIE", Utils.ToAmountInWords(odsetki, Data["WALUTA_IDENTYFIKATOR"].ToString(), true));
                    }
                }
                else
                {
                    InsertValue("@WALUTA_SYMBOL", Data["WALUTA_SYMBOL"].ToString());
                    InsertValue("@SLOWNIE", Utils.ToAmountInWords(odsetki, Data["WALUTA_IDENTYFIKATOR"].ToString(), true));
                }
                // Unsettled documents print "brak" as the payment date, as in the table branch.
                if (Utils.ToBool(Data["ROZLICZONY"]))
                {
                    InsertValue("@DATA_PLATNOSC", Utils.ToDateString(DataRozliczenia));
                }
                else
                {
                    InsertValue("@DATA_PLATNOSC", "brak");
                }
            }
            // Fills the payment period from the saved parameter for both layouts.
            InsertValue("@ILOSC_DNI", GetParameter(Constants.Configs.Extensions.NotaOdsetkowa, Constants.Configs.NotaOdsetkowa.IloscDni).AsString);
            // The rate description follows the interest type. For Inne it prints the entered
            // percentage with one decimal place, for example 10.1 as a figure followed by "%".
            if (GetParameter(Constants.Configs.Extensions.NotaOdsetkowa, Constants.Configs.NotaOdsetkowa.RodzajOdsetek).AsInt == (int)WydrukNotaOdsetkowaRodzajOdsetek.Inne)
            {
                InsertValue("@STOPA", "odsetki umowne " + Utils.ToFloatString(GetParameter(Constants.Configs.Extensions.NotaOdsetkowa, Constants.Configs.NotaOdsetkowa.StopaProcentowa).AsDecimal, 1) + "%");
            }
            else
                if (GetParameter(Constants.Configs.Extensions.NotaOdsetkowa, Constants.Configs.NotaOdsetkowa.RodzajOdsetek).AsInt == (int)WydrukNotaOdsetkowaRodzajOdsetek.Ustawowe)
                {
                    InsertValue("@STOPA", "odsetki ustawowe");
                }
                else
                    if (GetParameter(Constants.Configs.Extensions.NotaOdsetkowa, Constants.Configs.NotaOdsetkowa.RodzajOdsetek).AsInt == (int)WydrukNotaOdsetkowaRodzajOdsetek.Handlowe)
                    {
                        InsertValue("@STOPA", "odsetki w transakcjach handlowych");
                    }
            // The signature caption is fixed, and the signing person comes from the saved
            // PodpisWierzyciela parameter, which may be empty.
            OpisWystawcy = "Podpis wierzyciela";
            OsobaWystawiajaca = GetParameter(Constants.Configs.Extensions.NotaOdsetkowa, Constants.Configs.NotaOdsetkowa.PodpisWierzyciela).AsString;
        }
    }
}
