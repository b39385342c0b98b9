/*
 * Builds a printed interest note for one unpaid or late-paid document. The constructor refuses
 * documents already flagged as paid and prepares the e-mail recipient, title and message.
 * CreateParameters declares the user options, and ParameterChanged enables the custom rate field
 * only for interest type 3. Create moves the due date to a working day and picks the amount
 * (currency or base), and the end date (settlement date or today). It then passes them to
 * ObliczOdsetkiNaDzien, which splits the overdue period across dated rate ranges, and writes the
 * note text with @ placeholders filled from the results.
 */
using System;
using System.Data;
using System.Collections.ObjectModel;
using Galnevex.Library;

namespace TalroVia.Rachunek
{
    /// <summary>
    /// Print class for the interest note; data comes from the NAGLOWEK table row chosen in the
    /// constructor, read through Data.
    /// </summary>
    public class WydrukNotaOdsetkowa : WydrukPismo
    {
        /// <summary>
        /// One rate period: interest for days falling between DataOd and DataDo, both inclusive, is
        /// charged at Procent.
        /// </summary>
        private struct Zakres
        {
            /// <summary>
            /// First day of the period, counted inclusively.
            /// </summary>
            public DateTime DataOd;
            /// <summary>
            /// Last day of the period, counted inclusively.
            /// </summary>
            public DateTime DataDo;
            /// <summary>
            /// Annual rate as a fraction, so 0.12 means 12%; the loop divides it by 365 to get a
            /// daily rate.
            /// </summary>
            public decimal Procent;
        }

        /// <summary>
        /// Runs before Create, so the abort check and the e-mail fields depend only on the row
        /// data, not on the user's parameter choices.
        /// </summary>
        public WydrukNotaOdsetkowa(PrintManager printManager, Collection<DataRow> dataRows) : base(printManager, dataRows)
        {
            TableName = "NAGLOWEK";

            // A document flagged ZAPLACONO stops the print here with the given message, so no note
            // is produced for it.
            if (Utils.ToBool(Data["ZAPLACONO"]))
                Abort("Wezwanie do zapłaty można wydrukować tylko dla dokumentów z odroczonym terminem płatności.");

            // Create assigns Recipient again from the same column, so both paths send to the same
            // address.
            Recipient = Data["ADRESAT_EMAIL"].ToString();

            Title = "Nota odsetkowa dla " + Settings.ReadString("Wydruk", "Nazwa", "") + " nr " + Data["NUMER"].ToString();
            // Template 500 is filled from the row data; the document name is then placed into its
            // %DOKUMENT_NAZWA% marker.
            Message = DefaultMails.GetContent(500, Data);
            Message = Message.Replace("%DOKUMENT_NAZWA%", Settings.ReadString("Wydruk", "Nazwa", ""));
            // %NAZWA_DLUZNIKA% is the marker that Replace swaps for the payer name.
            FileNamePattern = "Nota odsetkowa dla %NAZWA_DLUZNIKA%";
        }

        /// <summary>
        /// Reads OdbiorcaNazwa, which Create sets from PLATNIK_NAZWA, so the file name carries the
        /// payer only after Create has run.
        /// </summary>
        protected override void Replace(out string fileName)
        {
            fileName = PrintManager.FileNamePattern.Replace("%NAZWA_DLUZNIKA%", OdbiorcaNazwa);
        }

        /// <summary>
        /// The group and key pairs here ("NotaOdsetkowa" plus a key) are the same ones GetParameter
        /// reads in ParameterChanged, ObliczOdsetkiNaDzien and Create.
        /// </summary>
        protected override void CreateParameters()
        {
            SaveParameters = true;

            // Values 1 and 2 select the built-in rate tables in ObliczOdsetkiNaDzien; any other
            // value, such as 3, uses the custom rate below.
            AddParameter("Rodzaj odsetek", "NotaOdsetkowa", "RodzajOdsetek", new WydrukNotaOdsetkowaRodzajOdsetek(), 2, true);
            // Entered as a percentage; ObliczOdsetkiNaDzien divides it by 100, so the default 10.1
            // becomes 0.101.
            AddParameter("Stopa procentowa [%]", "NotaOdsetkowa", "StopaProcentowa", EditorFieldType.Decimal, 10.1f, true);
            // Filled into @ILOSC_DNI as the number of days the debtor has to pay.
            AddParameter("Ilość dni terminu", "NotaOdsetkowa", "IloscDni", EditorFieldType.Numeric, 7, true);
            // Printed as OsobaWystawiajaca at the end of Create.
            AddParameter("Osoba wystawiająca", "NotaOdsetkowa", "PodpisWierzyciela", EditorFieldType.Text, "", false);
        }
        /// <summary>
        /// Called when a parameter changes; the rate field is editable only when type 3 is chosen,
        /// because types 1 and 2 take their rates from fixed tables.
        /// </summary>
        public override void ParameterChanged(EditorField editorField)
        {
            GetParameter("NotaOdsetkowa", "StopaProcentowa").Enabled = (GetParameter("NotaOdsetkowa", "RodzajOdsetek").AsInt == 3);
        }

        // Wyliczanie poszczególnych odsetek przez uprawnione organizacje oparte jest na zmiennej stopie procentowej zależnej od rodzaju odsetek, dat terminu płatności i wystawienia noty odsetkowej.
        private void ObliczOdsetkiNaDzien(decimal kwota, DateTime dataTermin, DateTime dataZaplaty, int iloscDniStart, decimal odsetkiStart, out int iloscDni, out decimal odsetki)
        {
            // Sized for the longest table (type 1, 26 entries). iloscZakresow tells the loop how
            // many entries to read; its default of 24 holds only for the custom-rate branch, since
            // branches 1 and 2 overwrite it.
            Zakres[] zakres = new Zakres[26];
            int iloscZakresow = 24;

            // Type 1 table: consecutive ranges with no gaps, so the ranges crossed by the overdue
            // period add up exactly to its length. The last range ends far ahead so that current
            // dates still fall inside a range.
            if (GetParameter("NotaOdsetkowa", "RodzajOdsetek").AsInt == 1) // art. 481 ustawy z dnia 23. kwietnia 1964 r. Kodeks cywilny (Dz. U. z 1964 r. nr 16, poz. 93 ze zm.),
            {
                // All 26 array slots are filled and read in this branch.
                iloscZakresow = 26;

                zakres[0].DataOd = new DateTime(1899, 1, 1);
                zakres[0].DataDo = new DateTime(2014, 12, 22);
                zakres[0].Procent = 0.13M;

                zakres[1].DataOd = new DateTime(2014, 12, 23);
                zakres[1].DataDo = new DateTime(2015, 12, 31);
                zakres[1].Procent = 0.08M;

                zakres[2].DataOd = new DateTime(2016, 1, 1);
                zakres[2].DataDo = new DateTime(2020, 3, 17);
                zakres[2].Procent = 0.07M;

                zakres[3].DataOd = new DateTime(2020, 3, 18);
                zakres[3].DataDo = new DateTime(2020, 4, 8);
                zakres[3].Procent = 0.0650M;

                zakres[4].DataOd = new DateTime(2020, 4, 9);
                zakres[4].DataDo = new DateTime(2020, 5, 28);
                zakres[4].Procent = 0.06M;

                zakres[5].DataOd = new DateTime(2020, 5, 29);
                zakres[5].DataDo = new DateTime(2021, 10, 6);
                zakres[5].Procent = 0.056M;

                zakres[6].DataOd = new DateTime(2021, 10, 7);
                zakres[6].DataDo = new DateTime(2021, 11, 03);
                zakres[6].Procent = 0.06M;

                zakres[7].DataOd = new DateTime(2021, 11, 04);
                zakres[7].DataDo = new DateTime(2021, 12, 8);
                zakres[7].Procent = 0.0675M;

                zakres[8].DataOd = new DateTime(2021, 12, 9);
                zakres[8].DataDo = new DateTime(2022, 1, 4);
                zakres[8].Procent = 0.0725M;

                zakres[9].DataOd = new DateTime(2022, 1, 5);
                zakres[9].DataDo = new DateTime(2022, 2, 8);
                zakres[9].Procent = 0.0775M;

                zakres[10].DataOd = new DateTime(2022, 2, 9);
                zakres[10].DataDo = new DateTime(2022, 3, 8);
                zakres[10].Procent = 0.0825M;

                zakres[11].DataOd = new DateTime(2022, 3, 9);
                zakres[11].DataDo = new DateTime(2022, 4, 6);
                zakres[11].Procent = 0.09M;

                zakres[12].DataOd = new DateTime(2022, 4, 7);
                zakres[12].DataDo = new DateTime(2022, 5, 5);
                zakres[12].Procent = 0.1M;

                zakres[13].DataOd = new DateTime(2022, 5, 6);
                zakres[13].DataDo = new DateTime(2022, 6, 8);
                zakres[13].Procent = 0.1075M;

                zakres[14].DataOd = new DateTime(2022, 6, 9);
                zakres[14].DataDo = new DateTime(2022, 7, 7);
                zakres[14].Procent = 0.115M;

                zakres[15].DataOd = new DateTime(2022, 7, 8);
                zakres[15].DataDo = new DateTime(2022, 9, 7);
                zakres[15].Procent = 0.12M;

                zakres[16].DataOd = new DateTime(2022, 9, 8); //art. 9 Dz.U. z 2022 r. poz. 1326 DZIAŁ 1 UCHWAŁA Rady Ministrów z dnia 15 lipca 2022 r. w sprawie weryfikacji wysokości granicznych odsetek ustawowych
                zakres[16].DataDo = new DateTime(2023, 9, 6);
                zakres[16].Procent = 0.1225M;

                zakres[17].DataOd = new DateTime(2023, 9, 7); //Uchwała Rady Ministrów w sprawie weryfikacji wysokości granicznych odsetek ustawowych https://prawo.legal/odsetki/
                zakres[17].DataDo = new DateTime(2023, 10, 4);
                zakres[17].Procent = 0.1150M;
                
                zakres[18].DataOd = new DateTime(2023, 10, 5);
                zakres[18].DataDo = new DateTime(2025, 5, 7);
                zakres[18].Procent = 0.1125M;

                zakres[19].DataOd = new DateTime(2025, 5, 8);
                zakres[19].DataDo = new DateTime(2025, 7, 2);
                zakres[19].Procent = 0.1075M;

                zakres[20].DataOd = new DateTime(2025, 7, 3);
                zakres[20].DataDo = new DateTime(2025, 9, 3);
                zakres[20].Procent = 0.1050M;

                zakres[21].DataOd = new DateTime(2025, 9, 4);
                zakres[21].DataDo = new DateTime(2025, 10, 8);
                zakres[21].Procent = 0.1025M;

                zakres[22].DataOd = new DateTime(2025, 10, 9);
                zakres[22].DataDo = new DateTime(2025, 11, 5);
                zakres[22].Procent = 0.1000M;

                zakres[23].DataOd = new DateTime(2025, 11, 6);
                zakres[23].DataDo = new DateTime(2025, 12, 3);
                zakres[23].Procent = 0.0975M;

                zakres[24].DataOd = new DateTime(2025, 12, 4);
                zakres[24].DataDo = new DateTime(2026, 3, 4);
                zakres[24].Procent = 0.0950M;

                zakres[25].DataOd = new DateTime(2026, 3, 5);
                zakres[25].DataDo = new DateTime(2099, 12, 31);
                zakres[25].Procent = 0.0925M;

            }
            else if (GetParameter("NotaOdsetkowa", "RodzajOdsetek").AsInt == 2) // z Ustawa z dnia 8 marca 2013 r. o terminach zapłaty w transakcjach handlowych (Dz. U. z 2023 r., poz. 1790 z późn. zm.),
            {
                // The loop reads only entries 0 to 17 of this table.
                iloscZakresow = 18;

                zakres[0].DataOd = new DateTime(1899, 1, 1);
                zakres[0].DataDo = new DateTime(2014, 12, 22);
                zakres[0].Procent = 0.13M;

                zakres[1].DataOd = new DateTime(2014, 12, 23);
                zakres[1].DataDo = new DateTime(2015, 12, 31);
                zakres[1].Procent = 0.08M;

                zakres[2].DataOd = new DateTime(2016, 1, 1);
                zakres[2].DataDo = new DateTime(2019, 12, 31);
                zakres[2].Procent = 0.095M;

                zakres[3].DataOd = new DateTime(2020, 1, 1);
                zakres[3].DataDo = new DateTime(2020, 6, 30);
                zakres[3].Procent = 0.115M;

                zakres[4].DataOd = new DateTime(2020, 7, 1);
                zakres[4].DataDo = new DateTime(2020, 12, 31);
                zakres[4].Procent = 0.101M;

                zakres[6].DataOd = new DateTime(2021, 1, 1);
                zakres[6].DataDo = new DateTime(2021, 6, 30);
                zakres[6].Procent = 0.101M;

                zakres[7].DataOd = new DateTime(2021, 7, 1);
                zakres[7].DataDo = new DateTime(2021, 12, 31);
                zakres[7].Procent = 0.101M;

                zakres[8].DataOd = new DateTime(2022, 1, 1);
                zakres[8].DataDo = new DateTime(2022, 6, 30);
                zakres[8].Procent = 0.1175M;

                zakres[9].DataOd = new DateTime(2022, 7, 1);
                zakres[9].DataDo = new DateTime(2022, 12, 31);
                zakres[9].Procent = 0.1600M;

                zakres[10].DataOd = new DateTime(2023, 1, 1);
                zakres[10].DataDo = new DateTime(2023, 6, 30);
                zakres[10].Procent = 0.1675M;

                zakres[11].DataOd = new DateTime(2023, 7, 1);
                zakres[11].DataDo = new DateTime(2023, 12, 31);
                zakres[11].Procent = 0.1675M;

                zakres[12].DataOd = new DateTime(2024, 1, 1);
                zakres[12].DataDo = new DateTime(2024, 6, 30);
                zakres[12].Procent = 0.1575M;

                zakres[13].DataOd = new DateTime(2024, 7, 1);
                zakres[13].DataDo = new DateTime(2024, 12, 31);
                zakres[13].Procent = 0.1575M;

                zakres[14].DataOd = new DateTime(2025, 1, 1);
                zakres[14].DataDo = new DateTime(2025, 6, 30);
                zakres[14].Procent = 0.1575M;

                zakres[15].DataOd = new DateTime(2025, 7, 1);
                zakres[15].DataDo = new DateTime(2025, 12, 31);
                zakres[15].Procent = 0.1525M;

                zakres[16].DataOd = new DateTime(2026, 1, 1);
                zakres[16].DataDo = new DateTime(2026, 6, 30);
                zakres[16].Procent = 0.1400M;

                zakres[17].DataOd = new DateTime(2026, 7, 1);
                zakres[17].DataDo = new DateTime(2099, 12, 31);
                zakres[17].Procent = 0.1375M;


                zakres[18].DataOd = new DateTime(2099, 1, 25);
                zakres[18].DataDo = new DateTime(2099, 1, 26);
                zakres[18].Procent = 0.16M;
                zakres[19].DataOd = new DateTime(2099, 1, 27);
                zakres[19].DataDo = new DateTime(2099, 1, 28);
                zakres[19].Procent = 0.16M;
                zakres[20].DataOd = new DateTime(2099, 1, 29);
                zakres[20].DataDo = new DateTime(2099, 1, 30);
                zakres[20].Procent = 0.16M;
                zakres[21].DataOd = new DateTime(2099, 1, 29);
                zakres[21].DataDo = new DateTime(2099, 1, 30);
                zakres[21].Procent = 0.16M;
                zakres[22].DataOd = new DateTime(2099, 1, 29);
                zakres[22].DataDo = new DateTime(2099, 1, 30);
                zakres[22].Procent = 0.16M;
                zakres[23].DataOd = new DateTime(2099, 1, 29);
                zakres[23].DataDo = new DateTime(2099, 1, 30);
                zakres[23].Procent = 0.16M;
            }
            else // stała stopa procentowa
            {
                // Converts the percentage parameter to a fraction, e.g. 8 becomes 0.08, to match
                // the Procent scale of the built-in tables.
                decimal stSP = GetParameter("NotaOdsetkowa", "StopaProcentowa").AsDecimal / 100M;

                // Every entry in this branch carries the same rate stSP, so the date bounds only
                // decide how many days are counted in each entry.
                zakres[0].DataOd = new DateTime(1899, 1, 1);
                zakres[0].DataDo = new DateTime(2014, 12, 22);
                zakres[0].Procent = stSP;

                zakres[1].DataOd = new DateTime(2014, 12, 23);
                zakres[1].DataDo = new DateTime(2015, 12, 31);
                zakres[1].Procent = stSP;

                zakres[2].DataOd = new DateTime(2016, 1, 1);
                zakres[2].DataDo = new DateTime(2019, 12, 31);
                zakres[2].Procent = stSP;

                zakres[3].DataOd = new DateTime(2020, 1, 1);
                zakres[3].DataDo = new DateTime(2097, 12, 31);
                zakres[3].Procent = stSP;

                zakres[4].DataOd = new DateTime(2088, 1, 1);
                zakres[4].DataDo = new DateTime(2088, 12, 31);
                zakres[4].Procent = stSP;

                zakres[5].DataOd = new DateTime(2099, 1, 1);
                zakres[5].DataDo = new DateTime(2099, 12, 31);
                zakres[5].Procent = stSP;

                zakres[6].DataOd = new DateTime(2099, 1, 1);
                zakres[6].DataDo = new DateTime(2099, 12, 31);
                zakres[6].Procent = stSP;

                zakres[7].DataOd = new DateTime(2099, 1, 1);
                zakres[7].DataDo = new DateTime(2099, 12, 31);
                zakres[7].Procent = stSP;

                zakres[8].DataOd = new DateTime(2099, 1, 1);
                zakres[8].DataDo = new DateTime(2099, 12, 31);
                zakres[8].Procent = stSP;

                zakres[9].DataOd = new DateTime(2099, 1, 1);
                zakres[9].DataDo = new DateTime(2099, 12, 31);
                zakres[9].Procent = stSP;

                zakres[10].DataOd = new DateTime(2099, 1, 1);
                zakres[10].DataDo = new DateTime(2099, 12, 31);
                zakres[10].Procent = stSP;
                
                zakres[11].DataOd = new DateTime(2099, 1, 1);
                zakres[11].DataDo = new DateTime(2099, 12, 31);
                zakres[11].Procent = stSP;

                zakres[12].DataOd = new DateTime(2099, 1, 1);
                zakres[12].DataDo = new DateTime(2099, 12, 31);
                zakres[12].Procent = stSP;

                zakres[13].DataOd = new DateTime(2099, 1, 1);
                zakres[13].DataDo = new DateTime(2099, 12, 31);
                zakres[13].Procent = stSP;

                zakres[14].DataOd = new DateTime(2099, 1, 1);
                zakres[14].DataDo = new DateTime(2099, 12, 31);
                zakres[14].Procent = stSP;

                zakres[15].DataOd = new DateTime(2099, 1, 1);
                zakres[15].DataDo = new DateTime(2099, 12, 31);
                zakres[15].Procent = stSP;

                zakres[16].DataOd = new DateTime(2099, 1, 1);
                zakres[16].DataDo = new DateTime(2099, 12, 31);
                zakres[16].Procent = stSP;

                zakres[17].DataOd = new DateTime(2099, 1, 1);
                zakres[17].DataDo = new DateTime(2099, 12, 31);
                zakres[17].Procent = stSP;

                zakres[18].DataOd = new DateTime(2099, 1, 1);
                zakres[18].DataDo = new DateTime(2099, 12, 31);
                zakres[18].Procent = stSP;

                zakres[19].DataOd = new DateTime(2099, 1, 27);
                zakres[19].DataDo = new DateTime(2099, 1, 28);
                zakres[19].Procent = stSP;
                zakres[20].DataOd = new DateTime(2099, 1, 29);
                zakres[20].DataDo = new DateTime(2099, 1, 30);
                zakres[20].Procent = stSP;
                zakres[21].DataOd = new DateTime(2099, 1, 29);
                zakres[21].DataDo = new DateTime(2099, 1, 30);
                zakres[21].Procent = stSP;
                zakres[22].DataOd = new DateTime(2099, 1, 29);
                zakres[22].DataDo = new DateTime(2099, 1, 30);
                zakres[22].Procent = stSP;
                zakres[23].DataOd = new DateTime(2099, 1, 29);
                zakres[23].DataDo = new DateTime(2099, 1, 30);
                zakres[23].Procent = stSP;
            }

            // Starts from the values passed in, so the results are added to whatever the caller
            // has already accumulated; Create passes 0 and 0.
            iloscDni = iloscDniStart;
            odsetki = odsetkiStart;

            // For each range, counts the overdue days that fall inside it, then adds interest for
            // those days at that range's rate.
            for (int k = 0; k < iloscZakresow; k++)
            {
                int iloscRozliczonychDni;
                // Due date inside this range: the count excludes the due day itself. It runs to
                // the payment date if that is also inside the range, or otherwise to the range's
                // last day.
                if (dataTermin >= zakres[k].DataOd && dataTermin <= zakres[k].DataDo)
                {
                    if (dataZaplaty <= zakres[k].DataDo)
                    {
                        // Due and payment in the same range: e.g. payment 30 days after the due
                        // date gives 30 days. Equal dates give 0.
                        iloscRozliczonychDni = (dataZaplaty - dataTermin).Days;

                    }
                    else
                    {
                        // Counts the days after the due date up to and including DataDo, e.g. due
                        // date 10 days before DataDo gives 10.
                        iloscRozliczonychDni = (zakres[k].DataDo - dataTermin).Days;
                    }
                }
                else if (dataTermin < zakres[k].DataOd && dataZaplaty > zakres[k].DataDo)
                {
                    // The range lies wholly between the due date and the payment date, so all of
                    // its days count, both ends included.
                    iloscRozliczonychDni = (zakres[k].DataDo - zakres[k].DataOd).Days + 1;
                }
                else if (dataZaplaty >= zakres[k].DataOd && dataTermin <= zakres[k].DataDo)
                {
                    // Reached only when the due date is before DataOd and payment falls inside
                    // this range. It counts DataOd through the payment day, e.g. payment 5 days
                    // after DataOd gives 6. With the previous example, the total is 10 + 6 = 16,
                    // which equals the full gap between due and payment.
                    iloscRozliczonychDni = (dataZaplaty - zakres[k].DataOd).Days + 1;
                }
                else
                {
                    // The range lies wholly before the due date or wholly after the payment date.
                    iloscRozliczonychDni = 0;
                }
                // Simple interest on a 365-day year with no rounding here, e.g. 1000 × 30 days ×
                // 0.12 / 365 ≈ 9.8630. Rounding to 2 places happens only when Create formats the
                // value.
                odsetki = odsetki + kwota * iloscRozliczonychDni * zakres[k].Procent / 365; // Z Ustawa z dnia 8 marca 2013 r. o terminach zapłaty w transakcjach handlowych (Dz. U. z 2022 r., poz. 893 z późn. zm.) (Dz.U.2022.893 t.j.)
                // The sum over all ranges becomes the days-late figure shown as @ZWLOKA.
                iloscDni += iloscRozliczonychDni;
            }
        }

        protected override void Create()
        {
            // Zero accumulators passed into ObliczOdsetkiNaDzien and received back through its out
            // parameters.
            int iloscDni = 0;
            decimal odsetki = 0;

            // This date is shifted below; the raw column value is still used later for
            // @PLATNOSC_TERMIN.
            DateTime dataTermin = Utils.ToDate(Data["DATA_TERMIN"]);

            // A due date on a free day moves to the next day that Utils.IsFreeDay does not flag.
            // Days after the shifted date are counted, so the free days earn no interest.
            while (Utils.IsFreeDay(dataTermin))
            {
                dataTermin = dataTermin.AddDays(1);
            }

            // A settled document accrues interest up to its ROZLICZENIE_DATA; an unsettled one
            // accrues up to today's date.
            if (Utils.ToBool(Data["ROZLICZONY"]))
            {
                // For currency documents, interest is computed on the currency value
                // WARTOSC_WALUTA, so the amount matches the currency shown in the note.
                if (Dokument.Walutowy(Data["ID_DOKUMENT"]))
                    ObliczOdsetkiNaDzien(Utils.ToDecimal(Data["WARTOSC_WALUTA"]), dataTermin, Utils.ToDate(Data["ROZLICZENIE_DATA"]), iloscDni, odsetki, out iloscDni, out odsetki);
                else
                    ObliczOdsetkiNaDzien(Utils.ToDecimal(Data["WARTOSC"]), dataTermin, Utils.ToDate(Data["ROZLICZENIE_DATA"]), iloscDni, odsetki, out iloscDni, out odsetki);
            }
            else
            {
                // DateTime.Now.Date drops the time of day, so the day counts in
                // ObliczOdsetkiNaDzien are whole days.
                if (Dokument.Walutowy(Data["ID_DOKUMENT"]))
                    ObliczOdsetkiNaDzien(Utils.ToDecimal(Data["WARTOSC_WALUTA"]), dataTermin, DateTime.Now.Date, iloscDni, odsetki, out iloscDni, out odsetki);
                else
                    ObliczOdsetkiNaDzien(Utils.ToDecimal(Data["WARTOSC"]), dataTermin, DateTime.Now.Date, iloscDni, odsetki, out iloscDni, out odsetki);
            }

            // These payer fields are set here, so the file name built in Replace relies on Create
            // having run first.
            OdbiorcaNazwa = Data["PLATNIK_NAZWA"].ToString();
            OdbiorcaAdres = Data["PLATNIK_ADRES"].ToString();
            OdbiorcaKodPocztowy = Data["PLATNIK_KOD"].ToString();
            OdbiorcaMiejscowosc = Data["PLATNIK_MIEJSCOWOSC"].ToString();
            OdbiorcaNIP = Data["PLATNIK_NIP"].ToString();
            Recipient = Data["ADRESAT_EMAIL"].ToString();

            Title = "Nota odsetkowa dla " + Settings.ReadString("Wydruk", "Nazwa", "") + " nr " + Data["NUMER"].ToString();
            // The opening paragraph differs by interest type. Type 2 gets its own legal basis,
            // while types 1 and 3 both get the other wording.
            if (GetParameter("NotaOdsetkowa", "RodzajOdsetek").AsInt == 2) // Z Ustawa z dnia 8 marca 2013 r. o terminach zapłaty w transakcjach handlowych (Dz. U. z 2022 r., poz. 893 z późn. zm.) (Dz.U.2022.893 t.j.)
                WriteLine("Na podstawie art. 7 ust. 1 ustawy z dnia 8 marca 2013 r. o terminach zapłaty w transakcjach handlowych (Dz. U. z 2016 r., poz. 684), wzywamy Państwa do uregulowania, tytułem odsetek za opóźnienia w zapłacie, kwoty: @ODSETKI @WALUTA_SYMBOL (słownie: @SLOWNIE) zgodnie z podanym niżej obliczeniem:");
            else
                WriteLine("Na podstawie art. 481 ustawy z dnia 23. kwietnia 1964 r. Kodeks cywilny (Dz. U. z 1964 r. nr 16, poz. 93 ze zm.), wzywamy Państwa do uregulowania, tytułem odsetek za opóźnienia w zapłacie, kwoty: @ODSETKI @WALUTA_SYMBOL (słownie: @SLOWNIE) zgodnie z podanym niżej obliczeniem:");
            WriteLine("");
            WriteLine("Numer dokumentu: @Wydruk.Nazwa nr @NUMER");
            WriteLine("Data dokumentu: @DATA_WYSTAWIENIA");
            WriteLine("Kwota dokumentu: @WARTOSC @WALUTA_SYMBOL");
            WriteLine("Termin zapłaty: @DATA_TERMIN");
            WriteLine("Data zapłaty: @DATA_PLATNOSC");
            WriteLine("Ilość dni zwłoki: @ZWLOKA dni");
            WriteLine("Kwota odsetek: @ODSETKI @WALUTA_SYMBOL");
            WriteLine("");
            WriteLine("Wymienioną sumę prosimy przekazać na nasz rachunek bankowy @KONTO w ciągu @ILOSC_DNI dni od daty otrzymania niniejszego noty.");

            // Uses the same currency test as the calculation, so the printed amount is the one
            // interest was computed on.
            if (Dokument.Walutowy(Data["ID_DOKUMENT"]))
                InsertValue("@WARTOSC", Utils.ToCurrencyString(Data["WARTOSC_WALUTA"], 2));
            else
                InsertValue("@WARTOSC", Utils.ToCurrencyString(Data["WARTOSC"], 2));

            // The total of overdue days over all ranges, after the due date was moved past free
            // days.
            InsertValue("@ZWLOKA", iloscDni.ToString());
            // Rounded to 2 decimal places for display only; odsetki itself stays unrounded.
            InsertValue("@ODSETKI", Utils.ToCurrencyString(odsetki, 2));
            // Filled from the stored due date, not from the working-day-adjusted dataTermin used
            // in the calculation.
            InsertValue("@PLATNOSC_TERMIN", Utils.ToDateString(Data["DATA_TERMIN"]));
            InsertValue("@KONTO", Data["KONTO"].ToString());
            // Reads the user's payment-term parameter as text, default 7.
            InsertValue("@ILOSC_DNI", GetParameter("NotaOdsetkowa", "IloscDni").AsString);
            // Converts the interest amount to words in the document's currency, given by
            // WALUTA_IDENTYFIKATOR.
            InsertValue("@SLOWNIE", Utils.ToAmountInWords(odsetki, Data["WALUTA_IDENTYFIKATOR"].ToString(), true));

            // Mirrors the choice of end date above: it shows the settlement date when settled, and
            // "brak" when interest ran up to today.
            if (Utils.ToBool(Data["ROZLICZONY"]))
                InsertValue("@DATA_PLATNOSC", Utils.ToDateString(Data["ROZLICZENIE_DATA"]));
            else
                InsertValue("@DATA_PLATNOSC", "brak");

            // Label and name printed in the signature area; the name comes from the optional
            // PodpisWierzyciela parameter and may be empty.
            OpisWystawcy = "Podpis wierzyciela";
            OsobaWystawiajaca = GetParameter("NotaOdsetkowa", "PodpisWierzyciela").AsString;
        }
    }
}
