/*
 * Prints an employee's certificate of earnings: the employer's details, personal and contract
 * data, an average net and gross pay over a chosen period, and a garnishment statement.
 * CreatePrint opens the document, calls PobierzDane to fill the shared fields (dane, srednie,
 * netto, brutto, dataZatrudnienia) from the database, builds the title, then calls Wydruk, which
 * reads those fields into three print tables, and finally closes the document. PobierzDane must
 * run before the title and Wydruk, because both read the fields it sets. A saved print parameter
 * chooses the averaging period, and both methods branch on it in the same way.
 */
using Galnevex.Library;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;

namespace TalroVia.KadryPlace {
    /// <summary>
    /// One printout per call to CreatePrint; the fields below are filled by PobierzDane and are
    /// only meaningful after it has run.
    /// </summary>
    public class WydrukZaswiadczenieDochody : PrintModule {
        /// <summary>
        /// The single-row result of the averaging query, with the columns _BRUTTO and NETTO named
        /// by their aliases in that query.
        /// </summary>
        DataRow srednie;
        /// <summary>
        /// Employee and contract columns for the certificate, loaded from UMOWA joined to
        /// PRACOWNIK; every personal value printed by Wydruk comes from this row.
        /// </summary>
        DataRow dane;
        /// <summary>
        /// Average net pay copied out of srednie, printed as a figure and in words.
        /// </summary>
        decimal netto;
        decimal brutto;
        /// <summary>
        /// Employment start date, read from the employee's contracts rather than from the printed
        /// contract.
        /// </summary>
        DateTime dataZatrudnienia;

        public WydrukZaswiadczenieDochody(PrintManager printManager, Collection<DataRow> dataRows) : base(printManager, dataRows) { }

        /// <summary>
        /// Declares the option that picks the period. Its group and name, "Zaswiadczenie" and
        /// "Rodzaj", are read back by GetParameter in PobierzDane and Wydruk, so all three places
        /// must change together. SaveParameters keeps the chosen value between prints.
        /// </summary>
        protected override void CreateParameters() {
            SaveParameters = true;
            AddParameter("Rodzaj zaświadczenia", "Zaswiadczenie", "Rodzaj", new RodzajZaswiadczeniaDochody(this is WydrukZaswiadczenieDochodyListaPlac), 3, true);
        }

        /// <summary>
        /// Loads the employee row, then runs one averaging query chosen by the Rodzaj parameter and
        /// stores the net and gross results in the fields.
        /// </summary>
        void PobierzDane() {

            // Month and year pairs for the twelve calendar months before today. Each offset calls
            // DateTime.Now separately, and AddMonths moves the year back where needed. For
            // example, run in month 2 of year Y, offset -1 gives month 1 of Y and offset -2 gives
            // month 12 of Y-1. All pairs are computed even when the chosen case uses none of them.
            var poprzedni1 = DateTime.Now.AddMonths(-1).Month;
            var poprzedni2 = DateTime.Now.AddMonths(-2).Month;
            var poprzedni3 = DateTime.Now.AddMonths(-3).Month;
            var poprzedni4 = DateTime.Now.AddMonths(-4).Month;
            var poprzedni5 = DateTime.Now.AddMonths(-5).Month;
            var poprzedni6 = DateTime.Now.AddMonths(-6).Month;
            var poprzedni7 = DateTime.Now.AddMonths(-7).Month;
            var poprzedni8 = DateTime.Now.AddMonths(-8).Month;
            var poprzedni9 = DateTime.Now.AddMonths(-9).Month;
            var poprzedni10 = DateTime.Now.AddMonths(-10).Month;
            var poprzedni11 = DateTime.Now.AddMonths(-11).Month;
            var poprzedni12 = DateTime.Now.AddMonths(-12).Month;
            var rok1 = DateTime.Now.AddMonths(-1).Year;
            var rok2 = DateTime.Now.AddMonths(-2).Year;
            var rok3 = DateTime.Now.AddMonths(-3).Year;
            var rok4 = DateTime.Now.AddMonths(-4).Year;
            var rok5 = DateTime.Now.AddMonths(-5).Year;
            var rok6 = DateTime.Now.AddMonths(-6).Year;
            var rok7 = DateTime.Now.AddMonths(-7).Year;
            var rok8 = DateTime.Now.AddMonths(-8).Year;
            var rok9 = DateTime.Now.AddMonths(-9).Year;
            var rok10 = DateTime.Now.AddMonths(-10).Year;
            var rok11 = DateTime.Now.AddMonths(-11).Year;
            var rok12 = DateTime.Now.AddMonths(-12).Year;
            // When this object is a WydrukZaswiadczenieDochodyListaPlac, Id is a payout (WYPLATA)
            // id and the contract is reached through W.ID_UMOWA. Otherwise Id is the contract id
            // itself. Both branches select the same column list, so the code after them does not
            // depend on which one ran.
            if (this is WydrukZaswiadczenieDochodyListaPlac)
                dane = DataBase.TopSelect("U.ID_PRACOWNIK, P.IMIE, P.NAZWISKO, P.DATA_URODZENIA, P.IMIE_MATKI, P.IMIE_OJCA, P.NIP, P.PESEL, P.ADRES, P.KOD_POCZTOWY, P.MIEJSCOWOSC, U.RODZAJ, U.ID_ZATRUDNIENIE, U.DATA_WYGASNIECIA, U.ZAJECIE_KOMORNICZE", "(WYPLATA W LEFT OUTER JOIN UMOWA U ON U.ID_UMOWA = W.ID_UMOWA) " +
                    "LEFT OUTER JOIN PRACOWNIK P ON P.ID_PRACOWNIK = U.ID_PRACOWNIK", string.Format("W.ID_WYPLATA = {0}", Id), "", "");
            else dane = DataBase.TopSelect("U.ID_PRACOWNIK, P.IMIE, P.NAZWISKO, P.DATA_URODZENIA, P.IMIE_MATKI, P.IMIE_OJCA, P.NIP, P.PESEL, P.ADRES, P.KOD_POCZTOWY, P.MIEJSCOWOSC, U.RODZAJ, U.ID_ZATRUDNIENIE, U.DATA_WYGASNIECIA, U.ZAJECIE_KOMORNICZE", "UMOWA U LEFT OUTER JOIN PRACOWNIK P ON P.ID_PRACOWNIK = U.ID_PRACOWNIK", string.Format("U.ID_UMOWA = {0}", Id), "", "");
            // Looks up the start date by the employee id from the row just loaded, so dane must be
            // filled first. The value goes through Utils.ToDateTime before it is stored.
            dataZatrudnienia = Utils.ToDateTime(DataBase.SimpleSelect("DATA_ZATRUDNIENIA", "UMOWA", string.Format("ID_PRACOWNIK = {0}", dane["ID_PRACOWNIK"]), "DATA_ZATRUDNIENIA", ""));
            // Values 1 to 5 select the period. 1 is the payroll month and year held in the Wyplaty
            // settings (default 0). 2 is the previous calendar month. 3, 4 and 5 are the last 3, 6
            // and 12 calendar months before the current one.
            switch (GetParameter("Zaswiadczenie", "Rodzaj").AsInt) {
                case 1:
                    // AVG works over matching WYPLATA rows. A month with no payout row adds
                    // nothing to the average, and a month with two rows counts twice.
                    srednie = DataBase.TopSelect("AVG(BRUTTO) AS _BRUTTO, AVG(WYPLATA) AS NETTO", "WYPLATA", string.Format("ID_PRACOWNIK = {0} AND (MIESIAC = {1} AND ROK = {2})", dane["ID_PRACOWNIK"], Settings.ReadInt("Wyplaty", "Miesiac", 0), Settings.ReadInt("Wyplaty", "Rok", 0)), "", "");
                    break;
                case 2:
                    srednie = DataBase.TopSelect("AVG(BRUTTO) AS _BRUTTO, AVG(WYPLATA) AS NETTO", "WYPLATA", string.Format("ID_MIESIAC = ID_MIESIAC AND ID_PRACOWNIK = {0} AND (MIESIAC = {1} AND ROK = {2})", dane["ID_PRACOWNIK"], poprzedni1, rok1), "", "");
                    break;
                case 3:
                    // The month conditions are OR-ed inside one pair of parentheses, so
                    // ID_PRACOWNIK still limits every alternative. For case 3 the text becomes
                    // "ID_PRACOWNIK = n AND (MIESIAC = m1 AND ROK = y1 OR ... MIESIAC = m3 AND ROK
                    // = y3)". AND binds tighter than OR, so each month is matched together with
                    // its own year.
                    srednie = DataBase.TopSelect("AVG(BRUTTO) AS _BRUTTO, AVG(WYPLATA) AS NETTO", "WYPLATA", string.Format("ID_PRACOWNIK = {0} AND (", dane["ID_PRACOWNIK"]) +
                        string.Format("MIESIAC = {0} AND ROK = {1} OR ", poprzedni1, rok1) +
                        string.Format("MIESIAC = {0} AND ROK = {1} OR ", poprzedni2, rok2) +
                        string.Format("MIESIAC = {0} AND ROK = {1})", poprzedni3, rok3), "", "");
                    break;
                case 4:
                    srednie = DataBase.TopSelect("AVG(BRUTTO) AS _BRUTTO, AVG(WYPLATA) AS NETTO", "WYPLATA", string.Format("ID_PRACOWNIK = {0} AND (", dane["ID_PRACOWNIK"]) +
                        string.Format("MIESIAC = {0} AND ROK = {1} OR ", poprzedni1, rok1) +
                        string.Format("MIESIAC = {0} AND ROK = {1} OR ", poprzedni2, rok2) +
                        string.Format("MIESIAC = {0} AND ROK = {1} OR ", poprzedni3, rok3) +
                        string.Format("MIESIAC = {0} AND ROK = {1} OR ", poprzedni4, rok4) +
                        string.Format("MIESIAC = {0} AND ROK = {1} OR ", poprzedni5, rok5) +
                        string.Format("MIESIAC = {0} AND ROK = {1})", poprzedni6, rok6), "", "");
                    break;
                case 5:
                    srednie = DataBase.TopSelect("AVG(BRUTTO) AS _BRUTTO, AVG(WYPLATA) AS NETTO", "WYPLATA", string.Format("ID_PRACOWNIK = {0} AND (", dane["ID_PRACOWNIK"]) +
                        string.Format("MIESIAC = {0} AND ROK = {1} OR ", poprzedni1, rok1) +
                        string.Format("MIESIAC = {0} AND ROK = {1} OR ", poprzedni2, rok2) +
                        string.Format("MIESIAC = {0} AND ROK = {1} OR ", poprzedni3, rok3) +
                        string.Format("MIESIAC = {0} AND ROK = {1} OR ", poprzedni4, rok4) +
                        string.Format("MIESIAC = {0} AND ROK = {1} OR ", poprzedni5, rok5) +
                        string.Format("MIESIAC = {0} AND ROK = {1} OR ", poprzedni6, rok6) +
                        string.Format("MIESIAC = {0} AND ROK = {1} OR ", poprzedni7, rok7) +
                        string.Format("MIESIAC = {0} AND ROK = {1} OR ", poprzedni8, rok8) +
                        string.Format("MIESIAC = {0} AND ROK = {1} OR ", poprzedni9, rok9) +
                        string.Format("MIESIAC = {0} AND ROK = {1} OR ", poprzedni10, rok10) +
                        string.Format("MIESIAC = {0} AND ROK = {1} OR ", poprzedni11, rok11) +
                        string.Format("MIESIAC = {0} AND ROK = {1})", poprzedni12, rok12), "", "");
                    break;
            }
            // The aliases NETTO and _BRUTTO must match the ones in the select lists above.
            netto = Utils.ToDecimal(srednie["NETTO"]);
            brutto = Utils.ToDecimal(srednie["_BRUTTO"]);
        }

        /// <summary>
        /// Builds three tables: the employer header, the certificate body and the signature. It
        /// adds them to the PrintManager only at the end, after each has been closed, with spacers
        /// and the heading between them.
        /// </summary>
        void Wydruk() {
            // Header table. Each row holds two 50-wide cells, with the employer data on the left.
            // The right cell carries the town and today's date in the first row and is an empty
            // placeholder in the other rows.
            var table = PrintFunctions.Cross();
            table.NewRow();
            table.Add(PrintFunctions.Text(Settings.ReadString("DaneFirmy", "NazwaFirmy", "").Trim(), 50, 0, StringAlignment.Near, true, FontStyle.Bold));
            table.Add(PrintFunctions.Text(Settings.ReadString("DaneFirmy", "Miejscowosc", "") + " dnia " + Utils.ToDateString(DateTime.Now), 50, 0, StringAlignment.Far, true));
            table.NewRow();
            table.Add(PrintFunctions.Text(Settings.ReadString("DaneFirmy", "Adres", ""), 50, 0, StringAlignment.Near, true, FontStyle.Bold));
            table.Add(PrintFunctions.Text("", 50, 0, StringAlignment.Far, true));
            table.NewRow();
            table.Add(PrintFunctions.Text(Settings.ReadString("DaneFirmy", "Kod", "") + " " + Settings.ReadString("DaneFirmy", "Miejscowosc", ""), 50, 0, StringAlignment.Near, true, FontStyle.Bold));
            table.Add(PrintFunctions.Text("", 50, 0, StringAlignment.Far, true));
            table.NewRow();
            table.Add(PrintFunctions.DoubleText("NIP: ", Settings.ReadString("DaneFirmy", "NIP", ""), 50, StringAlignment.Near));
            table.Add(PrintFunctions.Text("", 50, 0, StringAlignment.Far, true));
            table.Close();

            // Body table, one 100-wide column. Each label/value pair made with DoubleText is
            // followed by a row holding a single space as a blank line.
            var table1 = PrintFunctions.Cross();
            table1.NewRow();
            table1.Add(PrintFunctions.DoubleText("Zaświadcza się, że Pan(i): ", dane["IMIE"] + " " + dane["NAZWISKO"], 100, StringAlignment.Near));
            table1.NewRow();
            table1.Add(PrintFunctions.Text(" ", 100, 0, StringAlignment.Near));
            table1.NewRow();
            table1.Add(PrintFunctions.DoubleText("urodzony: ", Utils.ToDateString(dane["DATA_URODZENIA"]), 100, StringAlignment.Near));
            table1.NewRow();
            table1.Add(PrintFunctions.Text(" ", 100, 0, StringAlignment.Near));
            table1.NewRow();
            table1.Add(PrintFunctions.DoubleText("imiona rodziców: ", dane["IMIE_MATKI"] + ", " + dane["IMIE_OJCA"], 100, StringAlignment.Near));
            table1.NewRow();
            table1.Add(PrintFunctions.Text(" ", 100, 0, StringAlignment.Near));
            table1.NewRow();
            table1.Add(PrintFunctions.DoubleText("zamieszkały: ", dane["ADRES"] + ", " + dane["KOD_POCZTOWY"] + " " + dane["MIEJSCOWOSC"], 100, StringAlignment.Near));
            table1.NewRow();
            table1.Add(PrintFunctions.Text(" ", 100, 0, StringAlignment.Near));
            table1.NewRow();
            table1.Add(PrintFunctions.DoubleText("numer PESEL: ", Utils.ToString(dane["PESEL"]), 100, StringAlignment.Near));
            table1.NewRow();
            table1.Add(PrintFunctions.Text(" ", 100, 0, StringAlignment.Near));
            table1.NewRow();
            table1.Add(PrintFunctions.DoubleText("numer NIP: ", Utils.ToString(dane["NIP"]), 100, StringAlignment.Near));
            table1.NewRow();
            table1.Add(PrintFunctions.Text(" ", 100, 0, StringAlignment.Near));
            table1.NewRow();
            // The employer's name and address are repeated here from the same DaneFirmy settings
            // used in the header.
            table1.Add(PrintFunctions.DoubleText("jest zatrudniony w: ", Settings.ReadString("DaneFirmy", "NazwaFirmy", "") + ", " + Settings.ReadString("DaneFirmy", "Adres", "") + ", " + Settings.ReadString("DaneFirmy", "Kod", "") + " " + Settings.ReadString("DaneFirmy", "Miejscowosc", ""), 100, StringAlignment.Near));
            table1.NewRow();
            table1.Add(PrintFunctions.Text(" ", 100, 0, StringAlignment.Near));
            table1.NewRow();
            table1.Add(PrintFunctions.DoubleText("od dnia: ", Utils.ToDateString(dataZatrudnienia), 100, StringAlignment.Near));
            table1.NewRow();
            table1.Add(PrintFunctions.Text(" ", 100, 0, StringAlignment.Near));
            table1.NewRow();
            // Only a contract that Umowa.CzasOkreslony reports as fixed-term gets its expiry date
            // appended. Otherwise the suffix is empty and only the contract type name is printed.
            string dataWygasniecia = Umowa.CzasOkreslony(dane["ID_ZATRUDNIENIE"]) ? " (do dnia " + Utils.ToDateString(dane["DATA_WYGASNIECIA"]) + ")" : "";
            // The contract type name is read from ZATRUDNIENIE by the contract's ID_ZATRUDNIENIE.
            table1.Add(PrintFunctions.DoubleText("według umowy na: ", DataBase.SimpleSelect("NAZWA", "ZATRUDNIENIE", "ID_ZATRUDNIENIE = " + dane["ID_ZATRUDNIENIE"], "", "") + dataWygasniecia, 100, StringAlignment.Near));
            table1.NewRow();
            table1.Add(PrintFunctions.Text(" ", 100, 0, StringAlignment.Near));
            table1.NewRow();
            table1.Add(PrintFunctions.DoubleText("na stanowisku: ", Utils.ToString(dane["RODZAJ"]), 100, StringAlignment.Near));
            table1.NewRow();
            table1.Add(PrintFunctions.Text(" ", 100, 0, StringAlignment.Near));
            table1.NewRow();
            table1.Add(PrintFunctions.Text("Wyżej wymieniony nie znajduje się w okresie wypowiedzenia umowy o pracę.\r\n", 100, 0, StringAlignment.Near));
            table1.NewRow();
            table1.Add(PrintFunctions.Text("Zakład pracy nie znajduje się w stanie likwidacji, ani upadłości.\r\n", 100, 0, StringAlignment.Near));
            table1.NewRow();
            // The wording must match the period that PobierzDane averaged for the same parameter
            // value. Case 1 names the month and year from the same Wyplaty settings used by its
            // query.
            switch (GetParameter("Zaswiadczenie", "Rodzaj").AsInt) {
                case 1:
                    table1.Add(PrintFunctions.Text(string.Format("Wynagrodzenie wyżej wymienionego za {0} {1} wynosiło:\r\n", Utils.ToMonthString(Settings.ReadInt("Wyplaty", "Miesiac", 0)), Settings.ReadInt("Wyplaty", "Rok", 0)), 100));
                    break;
                case 2:
                    table1.Add(PrintFunctions.Text("Wynagrodzenie wyżej wymienionego z ostatniego miesięca wynosiło:\r\n", 100));
                    break;
                case 3:
                    table1.Add(PrintFunctions.Text("Średnie miesięczne wynagrodzenie wyżej wymienionego z ostatnich trzech miesięcy wynosi:\r\n", 100));
                    break;
                case 4:
                    table1.Add(PrintFunctions.Text("Średnie miesięczne wynagrodzenie wyżej wymienionego z ostatnich sześciu miesięcy wynosi:\r\n", 100));
                    break;
                case 5:
                    table1.Add(PrintFunctions.Text("Średnie miesięczne wynagrodzenie wyżej wymienionego z ostatnich dwunastu miesięcy wynosi:\r\n", 100));
                    break;
            }
            table1.NewRow();
            // ToAmountInWords spells the amount out in PLN next to the numeric form with two
            // decimal places.
            table1.Add(PrintFunctions.DoubleText("NETTO: ", Utils.ToCurrencyString(netto, 2) + " (" + Utils.ToAmountInWords(netto, "PLN", true) + ")", 100, StringAlignment.Near));
            table1.NewRow();
            table1.Add(PrintFunctions.Text(" ", 100, 0, StringAlignment.Near));
            table1.NewRow();
            table1.Add(PrintFunctions.DoubleText("BRUTTO: ", Utils.ToCurrencyString(brutto, 2) + " (" + Utils.ToAmountInWords(brutto, "PLN", true) + ")", 100, StringAlignment.Near));
            table1.NewRow();
            table1.Add(PrintFunctions.Text(" ", 100, 0, StringAlignment.Near));
            // Any ZAJECIE_KOMORNICZE value above zero prints the monthly garnishment amount, as
            // digits and in words. Zero, and any value that Utils.ToDecimal turns into zero,
            // prints the statement that there are no enforcement titles.
            if (Utils.ToDecimal(dane["ZAJECIE_KOMORNICZE"]) > 0) {
                table1.NewRow();
                table1.Add(PrintFunctions.Text("I jest obciążone tytułami egzekucyjnymi w miesięcznej kwocie: \r\n", 100));
                table1.NewRow();
                table1.Add(PrintFunctions.Text(Utils.ToCurrencyString(dane["ZAJECIE_KOMORNICZE"], 2) + "(" + Utils.ToAmountInWords(Utils.ToDecimal(dane["ZAJECIE_KOMORNICZE"]),
                    "PLN", true) + ")", 100, 0, StringAlignment.Near, false, FontStyle.Bold));
                table1.NewRow();
                table1.Add(PrintFunctions.Text(" ", 100, 0, StringAlignment.Near));
            }
            else {
                table1.NewRow();
                table1.Add(PrintFunctions.Text("I nie jest obciążone sądowymi lub administracyjnymi tytułami egzekucyjnymi.\r\n", 100));
            }
            table1.NewRow();
            table1.Add(PrintFunctions.Text("Niniejsze zaświadczenie zachowuje ważność przez okres jednego miesiąca od daty wystawienia.", 100));
            table1.Close();

            // Signature block: an empty left half and a dotted line with a small caption in the
            // right half.
            var table2 = PrintFunctions.Cross();
            table2.NewRow();
            table2.Add(PrintFunctions.Text(" ", 50, 0, StringAlignment.Center));
            table2.Add(PrintFunctions.Text("......................................................................................", 50, 0, StringAlignment.Center));
            table2.NewRow();
            table2.Add(PrintFunctions.Text(" ", 50, 0, StringAlignment.Center));
            table2.Add(PrintFunctions.Text("podpis pracodawcy", 50, 0, StringAlignment.Center, false, FontStyle.Regular, 6));
            table2.Close();

            // Output order: header, four spacers, bold heading, four spacers, body, four spacers,
            // signature.
            PrintManager.Add(table);
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Text("ZAŚWIADCZENIE O ZAROBKACH", 100, 0, StringAlignment.Center, false, FontStyle.Bold, 12));
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(table1);
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(table2);
        }

        /// <summary>
        /// BeginDocument comes first and EndDocument last. PobierzDane runs before the title is
        /// built, because the title reads the employee name from dane.
        /// </summary>
        public override void CreatePrint() {
            BeginDocument();
            PobierzDane();
            // The title always names the payroll year and month from the Wyplaty settings,
            // whichever period was averaged. With License.IsMultiDataBase set, the company name is
            // added as a fifth part.
            if (License.IsMultiDataBase)
                Title = string.Format("Zaświadczenie o zarobkach - {0} {1} - {2} - {3} - {4}", dane["NAZWISKO"], dane["IMIE"],
                    Settings.ReadInt("Wyplaty", "Rok", 0), Utils.ToMonthString(Settings.ReadInt("Wyplaty", "Miesiac", 0)), Settings.ReadString("DaneFirmy", "NazwaFirmy", ""));
            else Title = string.Format("Zaświadczenie o zarobkach - {0} {1} - {2} - {3}", dane["NAZWISKO"], dane["IMIE"], Settings.ReadInt("Wyplaty", "Rok", 0), Utils.ToMonthString(Settings.ReadInt("Wyplaty", "Miesiac", 0)));
            // Wydruk reads the fields filled by PobierzDane above and adds the finished tables to
            // the PrintManager before EndDocument.
            Wydruk();
            EndDocument();
        }
    }
}
