/*
 * Produces default text for named fields of a per-employee document, drawing on one contract row,
 * the earliest contract in its annex chain, yearly attendance totals and day-level absence
 * records. DlaUmowy is the only way to get an instance. It loads the chosen contract with the
 * employee, department, position and termination names joined in. It then follows
 * ID_UMOWA_ANEKSOWANA links back to the first contract. WartoscDomyslna dispatches on a field
 * name, returning fixed placeholders, settings values or values computed on demand. The yearly
 * attendance sums are queried once, on first use, for the year the contract ends (or the current
 * year), and reused by later fields.
 */
using Galnevex.Library;
using System;
using System.Data;
using System.Text;

namespace TalroVia.KadryPlace
{
    /// <summary>
    /// Instances come only from DlaUmowy, because the constructor is private.
    /// </summary>
    internal class DaneSwiadectwaPracy
    {
        /// <summary>
        /// The contract chosen by the caller; termination, leave entitlement, share of post and
        /// most per-contract fields are read from it.
        /// </summary>
        private readonly DataRow umowa;
        /// <summary>
        /// Earliest contract reached through the annex links, or the same row as umowa when there
        /// are none; its start date begins the reported employment period and filters out earlier
        /// records.
        /// </summary>
        private readonly DataRow pierwotna;
        private readonly long idPracownik;
        /// <summary>
        /// Cache for SumyRoku; null until that property is first read, hence not readonly.
        /// </summary>
        private DataRow sumyRoku;

        /// <summary>
        /// Substitutes umowa when no earlier row is given, so pierwotna is never null afterwards;
        /// ID_PRACOWNIK is read without the MaWartosc guard, so the row must carry that column.
        /// </summary>
        private DaneSwiadectwaPracy(DataRow umowa, DataRow pierwotna)
        {
            this.umowa = umowa;
            this.pierwotna = pierwotna ?? umowa;
            idPracownik = Utils.ToLong(umowa["ID_PRACOWNIK"]);
        }

        public static DaneSwiadectwaPracy DlaUmowy(long idUmowa)
        {
            DataRow umowa = PobierzUmowe(idUmowa);
            // A missing contract gives null rather than an instance, so callers must check the
            // result.
            if (umowa == null) return null;

            // Walks the chain back: for example, contract 30 annexing 20, which annexes 10 with no
            // link, ends with pierwotna as row 10. A link to a row that cannot be loaded stops the
            // walk at the last row found.
            DataRow pierwotna = umowa;
            long aneksOd = WartoscLong(pierwotna, "ID_UMOWA_ANEKSOWANA");
            while (aneksOd > 0)
            {
                DataRow poprzednia = PobierzUmowe(aneksOd);
                if (poprzednia == null) break;
                pierwotna = poprzednia;
                aneksOd = WartoscLong(pierwotna, "ID_UMOWA_ANEKSOWANA");
            }

            return new DaneSwiadectwaPracy(umowa, pierwotna);
        }

        private static DataRow PobierzUmowe(long idUmowa)
        {
            // Left joins keep the contract row even when a referenced lookup row is absent,
            // leaving that name column as DBNull; the caller treats a null result as not found.
            return DataBase.TopSelect(
                "U.*, P.NAZWISKO, P.IMIE, P.IMIE2, P.DATA_URODZENIA, D.NAZWA AS DZIAL, S.NAZWA AS STANOWISKO, Z.NAZWA AS ZWOLNIENIE, T.NAZWA AS ZATRUDNIENIE",
                "(((((UMOWA U LEFT OUTER JOIN PRACOWNIK P ON P.ID_PRACOWNIK = U.ID_PRACOWNIK) LEFT OUTER JOIN DZIAL D ON D.ID_DZIAL = U.ID_DZIAL) LEFT OUTER JOIN STANOWISKO S ON S.ID_STANOWISKO = U.ID_STANOWISKO) LEFT OUTER JOIN ZWOLNIENIE Z ON Z.ID_ZWOLNIENIE = U.ID_ZWOLNIENIE) LEFT OUTER JOIN ZATRUDNIENIE T ON T.ID_ZATRUDNIENIE = U.ID_ZATRUDNIENIE)",
                string.Format("U.ID_UMOWA = {0}", idUmowa),
                "",
                "");
        }

        private static bool MaWartosc(DataRow row, string kolumna)
        {
            // True only when the column exists and holds text that is not blank; the typed readers
            // below rely on it, so absent, DBNull or whitespace values become empty string, 0,
            // false or null.
            return !string.IsNullOrEmpty(kolumna) && row != null && row.Table.Columns.Contains(kolumna)
                && row[kolumna] != null && row[kolumna] != DBNull.Value && !string.IsNullOrWhiteSpace(row[kolumna].ToString());
        }

        private static string Wartosc(DataRow row, string kolumna)
        {
            return MaWartosc(row, kolumna) ? Utils.ToString(row[kolumna]) : "";
        }

        private static long WartoscLong(DataRow row, string kolumna)
        {
            return MaWartosc(row, kolumna) ? Utils.ToLong(row[kolumna]) : 0;
        }

        private static int WartoscInt(DataRow row, string kolumna)
        {
            return MaWartosc(row, kolumna) ? Utils.ToInt(row[kolumna]) : 0;
        }

        private static decimal WartoscDecimal(DataRow row, string kolumna)
        {
            return MaWartosc(row, kolumna) ? Utils.ToDecimal(row[kolumna]) : 0;
        }

        private static bool WartoscBool(DataRow row, string kolumna)
        {
            return MaWartosc(row, kolumna) && Utils.ToBool(row[kolumna]);
        }

        private static DateTime? WartoscData(DataRow row, string kolumna)
        {
            DateTime data;
            // Parses the value's string form and keeps only the date part, so stored timestamps
            // compare by day; text that does not parse gives null.
            if (!MaWartosc(row, kolumna) || !DateTime.TryParse(row[kolumna].ToString(), out data))
                return null;
            return data.Date;
        }

        private static string DataTekst(DateTime? data)
        {
            return data.HasValue ? Utils.ToDateString(data.Value) : "";
        }

        private static string WartoscZJednostka(object wartosc, string jednostka)
        {
            string wartoscTekst = Utils.ToString(wartosc);
            // Blank input becomes the five-dash placeholder used across the form; otherwise the
            // unit is appended, and Trim removes the space when the unit is empty.
            if (string.IsNullOrWhiteSpace(wartoscTekst)) return "-----";
            return (wartoscTekst + " " + jednostka).Trim();
        }

        /// <summary>
        /// An int always has text, so this overload never yields dashes; for example, 0 with unit
        /// dni gives "0 dni".
        /// </summary>
        private static string WartoscZJednostka(int wartosc, string jednostka)
        {
            return WartoscZJednostka(wartosc.ToString(), jednostka);
        }

        /// <summary>
        /// Both zero gives an empty string, which WartoscZJednostka turns into dashes; (7, 0) gives
        /// "7", and nonzero minutes are appended after a colon, with hours shown as 0 when there
        /// are none.
        /// </summary>
        private static string IloscGodzin(int godziny, int minuty)
        {
            if (godziny == 0 && minuty == 0) return "";
            if (minuty == 0) return godziny.ToString();
            if (godziny == 0) return "0:" + Utils.IntToStringLeadingZeros(minuty, 2);
            return godziny.ToString() + ":" + Utils.IntToStringLeadingZeros(minuty, 2);
        }

        private static bool Zawiera(int[] wartosci, int wartosc)
        {
            foreach (int element in wartosci)
                if (element == wartosc) return true;
            return false;
        }

        /// <summary>
        /// Equal numerator and denominator mean a whole post: 1/1 gives "1 etat", 1/2 gives "1 / 2
        /// etatu", and a missing or non-positive part gives dashes.
        /// </summary>
        private static string OpisEtatu(DataRow row)
        {
            int etat = WartoscInt(row, "ETAT");
            int przez = WartoscInt(row, "ETAT_PRZEZ");
            if (etat <= 0 || przez <= 0) return "-----";
            if (etat == przez) return "1 etat";
            return etat.ToString() + " / " + przez.ToString() + " etatu";
        }

        /// <summary>
        /// Totals attendance columns over every month of one year for the employee, filtered by
        /// employee id only. When there are no attendance rows the sums are NULL, which the typed
        /// readers return as 0.
        /// </summary>
        private DataRow SumyRoku
        {
            get
            {
                if (sumyRoku == null)
                {
                    // The year is fixed at first read from DataZakonczenia, falling back to
                    // today's year; later reads reuse the cached row.
                    int rok = DataZakonczenia?.Year ?? DateTime.Today.Year;
                    sumyRoku = DataBase.TopSelect(
                        "SUM(O.URLOP_WYPOCZYNKOWY) AS URLOP_WYPOCZYNKOWY, SUM(O.URLOP_BEZPLATNY) AS URLOP_BEZPLATNY, " +
                        "SUM(O.URLOP_WYCHOWAWCZY) AS URLOP_WYCHOWAWCZY, SUM(O.URLOP_RODZICIELSKI) AS URLOP_RODZICIELSKI, " +
                        "SUM(O.URLOP_RODZICIELSKI_815) AS URLOP_RODZICIELSKI_815, SUM(O.URLOP_OJCOWSKI) AS URLOP_OJCOWSKI, " +
                        "SUM(O.URLOP_OPIEKUNCZY) AS URLOP_OPIEKUNCZY, SUM(O.URLOP_NA_ZADANIE) AS URLOP_NA_ZADANIE, " +
                        "SUM(O.PLATNA_OPIEKA_DZIECKO_G) AS PLATNA_OPIEKA_DZIECKO_G, SUM(O.PLATNA_OPIEKA_DZIECKO_M) AS PLATNA_OPIEKA_DZIECKO_M, " +
                        "SUM(O.SILA_WYZSZA_G) AS SILA_WYZSZA_G, SUM(O.SILA_WYZSZA_M) AS SILA_WYZSZA_M",
                        "OBECNOSC O LEFT OUTER JOIN MIESIAC M ON M.ID_MIESIAC = O.ID_MIESIAC",
                        string.Format("O.ID_PRACOWNIK = {0} AND M.ROK = {1}", idPracownik, rok),
                        "",
                        "");
                }
                return sumyRoku;
            }
        }

        /// <summary>
        /// Describes the share of post either as one value or as a list of contracts with dates and
        /// shares.
        /// </summary>
        private string WymiarEtatu()
        {
            DataTable wymiary = DataBase.Select(
                "ETAT, ETAT_PRZEZ",
                "UMOWA",
                string.Format("ID_PRACOWNIK = {0} GROUP BY ETAT, ETAT_PRZEZ", idPracownik),
                "",
                "",
                0,
                0);

            // GROUP BY gives one row per distinct share pair, so a single row means all the
            // employee's contracts agree and no per-contract list is needed.
            if (wymiary.Rows.Count == 1) return OpisEtatu(wymiary.Rows[0]);

            StringBuilder wynik = new StringBuilder();
            DateTime? poczatekPierwotnej = WartoscData(pierwotna, "DATA_ZATRUDNIENIA");
            foreach (DataRow umowa in DataBase.Select("ID_UMOWA, DATA_ZATRUDNIENIA, DATA_WYGASNIECIA, DATA_ZWOLNIENIA, ZWOLNIONY, ETAT, ETAT_PRZEZ", "UMOWA", string.Format("ID_PRACOWNIK = {0}", idPracownik), "DATA_ZATRUDNIENIA", "", 0, 0).Rows)
            {
                DateTime? zatrudnienie = WartoscData(umowa, "DATA_ZATRUDNIENIA");
                // Skips contracts that began before the chain's first contract, unless the row is
                // that first contract itself.
                if (poczatekPierwotnej.HasValue && zatrudnienie.HasValue && zatrudnienie.Value < poczatekPierwotnej.Value && WartoscLong(umowa, "ID_UMOWA") != WartoscLong(pierwotna, "ID_UMOWA"))
                    continue;

                if (wynik.Length > 0) wynik.Append(", ");
                // The end date uses the same rule as DataZakonczenia: the dismissal date when
                // ZWOLNIONY is set, otherwise the expiry date.
                DateTime? koniec = WartoscBool(umowa, "ZWOLNIONY") ? WartoscData(umowa, "DATA_ZWOLNIENIA") : WartoscData(umowa, "DATA_WYGASNIECIA");
                wynik.Append("Od ");
                wynik.Append(DataTekst(zatrudnienie));
                wynik.Append(" do ");
                wynik.Append(DataTekst(koniec));
                wynik.Append(" w wymiarze ");
                wynik.Append(OpisEtatu(umowa));
            }

            // Outside the loop, umowa is the field again, so when nothing was listed the chosen
            // contract's share is shown.
            return wynik.Length > 0 ? wynik.ToString() : OpisEtatu(umowa);
        }

        /// <summary>
        /// Joins the distinct, non-blank RODZAJ values of all the employee's contracts with commas;
        /// if there are none, falls back to the position name and then to dashes.
        /// </summary>
        private string RodzajPracy()
        {
            StringBuilder wynik = new StringBuilder();
            foreach (DataRow row in DataBase.Select("RODZAJ", "UMOWA", string.Format("ID_PRACOWNIK = {0} GROUP BY RODZAJ", idPracownik), "", "", 0, 0).Rows)
            {
                string rodzaj = Wartosc(row, "RODZAJ");
                if (string.IsNullOrWhiteSpace(rodzaj)) continue;
                if (wynik.Length > 0) wynik.Append(", ");
                wynik.Append(rodzaj);
            }

            if (wynik.Length > 0) return wynik.ToString();
            if (!string.IsNullOrWhiteSpace(Wartosc(umowa, "STANOWISKO"))) return Wartosc(umowa, "STANOWISKO");
            return "-----";
        }

        /// <summary>
        /// Without an end date, returns the year's recorded leave total. With one, prorates the
        /// ILOSC_DNI_URLOPU entitlement and returns the larger of that and the recorded total.
        /// </summary>
        private int UrlopWypoczynkowy()
        {
            DateTime? koniec = DataZakonczenia;
            DateTime? poczatek = WartoscData(pierwotna, "DATA_ZATRUDNIENIA");
            if (!koniec.HasValue)
                return WartoscInt(SumyRoku, "URLOP_WYPOCZYNKOWY");

            decimal wynikowy;
            decimal wymiar = WartoscDecimal(umowa, "ILOSC_DNI_URLOPU");
            decimal etat = WartoscDecimal(umowa, "ETAT");
            decimal przez = WartoscDecimal(umowa, "ETAT_PRZEZ");
            // A zero denominator counts as a factor of 1, which avoids dividing by zero.
            decimal przelicznik = przez == 0 ? 1 : etat / przez;

            // Same-year example: start in March, end in August, entitlement 26 and share 1/2 give
            // 6 * (26 / 12 * 0.5) = 6.5. Otherwise only the end month counts, without the share:
            // August gives 8 * 26 / 12 ≈ 17.33.
            if (poczatek.HasValue && koniec.Value.Year == poczatek.Value.Year)
                wynikowy = ((decimal)(koniec.Value.Month - poczatek.Value.Month + 1)) * (wymiar / 12 * przelicznik);
            else
                wynikowy = ((decimal)koniec.Value.Month) * (wymiar / 12);

            // Ceiling rounds any fraction up (6.5 becomes 7, 17.33 becomes 18); the Max with 0
            // covers an end month earlier than the start month.
            int wyliczony = Math.Max(0, (int)Math.Ceiling(wynikowy));
            int wybrany = WartoscInt(SumyRoku, "URLOP_WYPOCZYNKOWY");
            return Math.Max(wyliczony, wybrany);
        }

        /// <summary>
        /// Counts day records of the given absence ids for the employee in the end year, or the
        /// current year, excluding days flagged NIEDOTYCZY. The ids form a SQL IN list, so the
        /// array must not be empty.
        /// </summary>
        private int PoliczDni(int[] rodzaje)
        {
            int rok = DataZakonczenia?.Year ?? DateTime.Today.Year;
            string warunek = string.Join(", ", rodzaje);
            return Utils.ToInt(DataBase.SimpleSelect(
                "COUNT(*)",
                "(OBECNOSC_DZIEN OD LEFT OUTER JOIN OBECNOSC O ON O.ID_OBECNOSC = OD.ID_OBECNOSC) LEFT OUTER JOIN MIESIAC M ON M.ID_MIESIAC = O.ID_MIESIAC",
                string.Format("OD.ID_NIEOBECNOSC IN ({0}) AND O.ID_PRACOWNIK = {1} AND M.ROK = {2} AND (OD.NIEDOTYCZY = FALSE OR OD.NIEDOTYCZY IS NULL)", warunek, idPracownik, rok),
                "",
                ""));
        }

        /// <summary>
        /// Scans all the employee's day records in date order from the first contract's start and
        /// merges consecutive matching records into periods. A run ends at the first non-matching
        /// record, not at a gap in dates: records of days 1–3 matching, day 4 not, and day 5
        /// matching give two periods, 1–3 and 5–5.
        /// </summary>
        private string ListaOkresow(int[] rodzaje)
        {
            StringBuilder wynik = new StringBuilder();
            bool trwa = false;
            DateTime poczatek = DateTime.Today;
            DateTime koniec = DateTime.Today;
            string kod = "";
            DateTime? poczatekPierwotnej = WartoscData(pierwotna, "DATA_ZATRUDNIENIA");

            foreach (DataRow row in DataBase.Select("OD.DATA, OD.ID_NIEOBECNOSC, N.KOD", "(OBECNOSC_DZIEN OD LEFT OUTER JOIN OBECNOSC O ON O.ID_OBECNOSC = OD.ID_OBECNOSC) LEFT OUTER JOIN NIEOBECNOSC N ON N.ID_NIEOBECNOSC = OD.ID_NIEOBECNOSC", string.Format("(OD.NIEDOTYCZY = FALSE OR OD.NIEDOTYCZY IS NULL) AND O.ID_PRACOWNIK = {0}", idPracownik), "OD.DATA", "", 0, 0).Rows)
            {
                DateTime? data = WartoscData(row, "DATA");
                if (!data.HasValue) continue;
                if (poczatekPierwotnej.HasValue && data.Value < poczatekPierwotnej.Value) continue;

                bool spelnia = Zawiera(rodzaje, WartoscInt(row, "ID_NIEOBECNOSC"));
                if (!trwa && spelnia)
                {
                    trwa = true;
                    poczatek = data.Value;
                    koniec = data.Value;
                    // Each period keeps the code of its first day, even if later days in the run
                    // carry other matching ids.
                    kod = Wartosc(row, "KOD");
                }
                else if (trwa && spelnia)
                {
                    koniec = data.Value;
                }
                else if (trwa)
                {
                    trwa = false;
                    DodajOkres(wynik, poczatek, koniec, kod);
                }
            }

            // Closes a run that is still open when the records end.
            if (trwa) DodajOkres(wynik, poczatek, koniec, kod);
            return wynik.ToString();
        }

        private static void DodajOkres(StringBuilder lista, DateTime poczatek, DateTime koniec, string kod)
        {
            if (lista.Length > 0) lista.Append(", ");
            // Inserts a line break once the text passes 100 characters and the last break lies
            // more than 100 characters back; LastIndexOf returns -1 when there is none, which also
            // satisfies the test.
            if (lista.Length > 100 && lista.ToString().LastIndexOf("\r\n", StringComparison.Ordinal) < lista.Length - 100)
                lista.AppendLine();
            lista.Append(Utils.ToDateString(poczatek));
            lista.Append(" do ");
            lista.Append(Utils.ToDateString(koniec));
            if (!string.IsNullOrWhiteSpace(kod))
            {
                lista.Append(": ");
                lista.Append(kod);
            }
        }

        public DateTime? DataZakonczenia
        {
            // Null when the selected date column is blank, for example a contract with no expiry
            // and no dismissal.
            get { return WartoscBool(umowa, "ZWOLNIONY") ? WartoscData(umowa, "DATA_ZWOLNIENIA") : WartoscData(umowa, "DATA_WYGASNIECIA"); }
        }

        public bool UmowaTrwa
        {
            get
            {
                DateTime? koniec = DataZakonczenia;
                // A contract ending today counts as finished; only a missing or future end date
                // keeps it running.
                return !koniec.HasValue || koniec.Value > DateTime.Today;
            }
        }

        public string NazwaPracownika
        {
            // Trim removes the trailing space when the second name is empty.
            get { return (Wartosc(umowa, "NAZWISKO") + " " + Wartosc(umowa, "IMIE") + " " + Wartosc(umowa, "IMIE2")).Trim(); }
        }

        public string Xml
        {
            get { return Wartosc(umowa, "SWIADECTWO_PRACY"); }
        }

        /// <summary>
        /// Maps a field name to its default text. Fixed placeholders return dashes or an empty
        /// string, and unlisted names fall through to the contract column of that name. Fields
        /// reading SumyRoku trigger its single query on first use.
        /// </summary>
        public string WartoscDomyslna(string pole)
        {
            switch (pole)
            {
                case "DATA":
                    // Uses the current time, not any contract date.
                    return Utils.ToDateString(DateTime.Now);
                case "MIEJSCOWOSC":
                    return Settings.ReadString("DaneFirmy", "Miejscowosc", "");
                case "NAZWISKO":
                    return NazwaPracownika;
                case "DATA_URODZENIA":
                    return DataTekst(WartoscData(umowa, "DATA_URODZENIA"));
                case "FIRMA":
                    // Three lines built from settings; Trim removes line breaks left at the ends
                    // when the outer settings are empty.
                    return (Settings.ReadString("DaneFirmy", "NazwaFirmy", "") + "\r\n" +
                            Settings.ReadString("DaneFirmy", "Kod", "") + " " + Settings.ReadString("DaneFirmy", "Miejscowosc", "") + "\r\n" +
                            Settings.ReadString("DaneFirmy", "Adres", "")).Trim();
                case "OKRES":
                    // Runs from the first contract's start to the chosen contract's end, so
                    // annexes form one span; with no end date, nothing follows the dash.
                    return DataTekst(WartoscData(pierwotna, "DATA_ZATRUDNIENIA")) + " - " + DataTekst(DataZakonczenia);
                case "ETAT":
                    return WymiarEtatu();
                case "UZYTKOWNIK1":
                case "UZYTKOWNIK2":
                case "UZYTKOWNIK1_OKRES_OD":
                case "UZYTKOWNIK1_OKRES_DO":
                case "UZYTKOWNIK2_OKRES_OD":
                case "UZYTKOWNIK2_OKRES_DO":
                    return "-----";
                case "RODZAJ":
                    return RodzajPracy();
                case "ZWOLNIENIE_ROZWIAZANIE":
                    // When ID_ZWOLNIENIE is 2, this field shows dashes and the basis text goes to
                    // ZWOLNIENIE_WYGASNIECIE instead; the two cases are exclusive.
                    if (WartoscInt(umowa, "ID_ZWOLNIENIE") == 2) return "-----";
                    if (!string.IsNullOrWhiteSpace(Wartosc(umowa, "PODSTAWA_ZWOLNIENIA")))
                        return (Wartosc(umowa, "ZWOLNIENIE") + " (" + Wartosc(umowa, "PODSTAWA_ZWOLNIENIA") + ")").Trim();
                    // Gives dashes when there is no termination name.
                    return WartoscZJednostka(Wartosc(umowa, "ZWOLNIENIE"), "");
                case "ZWOLNIENIE_WYGASNIECIE":
                    if (WartoscInt(umowa, "ID_ZWOLNIENIE") == 2) return WartoscZJednostka(Wartosc(umowa, "PODSTAWA_ZWOLNIENIA"), "");
                    return "-----";
                case "SKROCONY_OKRES":
                    return "";
                case "ZWOLNIENIE148":
                    // Zero hours and minutes give dashes, through IloscGodzin's empty string.
                    return WartoscZJednostka(IloscGodzin(WartoscInt(SumyRoku, "SILA_WYZSZA_G"), WartoscInt(SumyRoku, "SILA_WYZSZA_M")), "godzin");
                case "URLOP_WYPOCZYNKOWY":
                    return WartoscZJednostka(UrlopWypoczynkowy(), "dni");
                case "URLOP_WYPOCZYNKOWY_167":
                    return WartoscZJednostka(WartoscInt(SumyRoku, "URLOP_NA_ZADANIE"), "dni");
                case "URLOP_OPIEKUNCZY":
                    return WartoscZJednostka(WartoscInt(SumyRoku, "URLOP_OPIEKUNCZY"), "dni");
                case "URLOP_BEZPLATNY":
                    return WartoscZJednostka(WartoscInt(SumyRoku, "URLOP_BEZPLATNY"), "dni");
                case "URLOP_BEZPLATNY_LISTA":
                    return ListaOkresow(new int[] { 6 });
                case "URLOP_OJCOWSKI_WYMIAR":
                    return WartoscZJednostka(WartoscInt(SumyRoku, "URLOP_OJCOWSKI"), "dni");
                case "URLOP_OJCOWSKI_CZESCI":
                    return "-----";
                case "URLOP_RODZICIELSKI_WYMIAR":
                    // Adds both parental leave columns before formatting.
                    return WartoscZJednostka(WartoscInt(SumyRoku, "URLOP_RODZICIELSKI") + WartoscInt(SumyRoku, "URLOP_RODZICIELSKI_815"), "dni");
                case "URLOP_RODZICIELSKI_CZESCI":
                    return "-----";
                case "URLOP_WYCHOWAWCZY_PODSTAWA":
                    return "";
                case "URLOP_WYCHOWAWCZY_WYMIAR":
                    return WartoscZJednostka(WartoscInt(SumyRoku, "URLOP_WYCHOWAWCZY"), "dni");
                case "URLOP_WYCHOWAWCZY_OKRESY":
                case "URLOP_WYCHOWAWCZY_CZESCI":
                case "KORZYSTAL_Z_OCHRONY":
                    return "-----";
                case "ZWOLNIENIE_188":
                    return WartoscZJednostka(IloscGodzin(WartoscInt(SumyRoku, "PLATNA_OPIEKA_DZIECKO_G"), WartoscInt(SumyRoku, "PLATNA_OPIEKA_DZIECKO_M")), "godzin");
                case "PRACA_ZADALNA":
                    // PoliczDni returns an int, so a count of zero shows as "0 dni" rather than
                    // dashes.
                    return WartoscZJednostka(PoliczDni(new int[] { 31 }), "dni");
                case "CHOROBOWE":
                    return WartoscZJednostka(PoliczDni(new int[] { 24, 9, 15 }), "dni");
                case "SZCZEGOLNE_WARUNKI":
                case "BRAK_PRAWA_2003":
                case "SLUZBA_WOJSKOWA":
                case "DODATKOWY_URLOP":
                    return "-----";
                case "OKRESY_NIESKLADKOWE":
                    // Lists periods over the whole employment since the first contract, unlike the
                    // CHOROBOWE count, which covers one year.
                    return ListaOkresow(new int[] { 24, 9, 15, 25, 16, 17, 26, 28, 34, 30, 10 });
                case "KOMORNIK_NUMER_SPRAWY":
                    return "-----";
                case "KOMORNIK_KWOTY":
                    // Shown with two decimals and a currency suffix only when the amount is
                    // positive.
                    return WartoscDecimal(umowa, "ZAJECIE_KOMORNICZE") > 0 ? Utils.ToCurrencyString(WartoscDecimal(umowa, "ZAJECIE_KOMORNICZE"), 2) + " zł" : "-----";
                case "INFORMACJE_UZUPELNIAJACE":
                case "SAD_PRACY":
                    return "";
                default:
                    // Unknown names read the contract column of the same name, giving an empty
                    // string when it is absent or blank.
                    return MaWartosc(umowa, pole) ? Wartosc(umowa, pole) : "";
            }
        }
    }
}
