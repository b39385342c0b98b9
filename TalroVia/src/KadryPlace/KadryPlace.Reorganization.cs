/*
 * Data-conversion steps that rewrite stored records and preferences in place: they rebuild
 * employees from contracts and relink attendance and payroll to them, fill derived columns of a
 * submission register from its stored XML, clear time on non-working days, recompute normative
 * time for fixed months, turn durations into start and end hours, number annexes and adjust PPK,
 * accident-rate and accounting preferences. The class has no fields, so the steps share state only
 * through the database and settings, which they reach through the static Select, TopSelect,
 * Insert, Post, Command and Read/Write helpers. None of these methods calls another step. Steps
 * that read PRACOWNIK or UMOWA.ID_PRACOWNIK see whatever links the employee-building steps have
 * left.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Galnevex.Library;
using static Galnevex.Library.DataBase;
using static Galnevex.Library.Settings;
using static Galnevex.Library.Utils;

namespace TalroVia.KadryPlace
{
    public partial class KadryPlace : Main
    {
        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. O'Neil
        /// becomes O''Neil. Convert.ToString gives an empty string for null and DBNull, so such
        /// values compare as ''.
        /// </summary>
        private static string TekstDoSql(object wartosc)
        {
            return Convert.ToString(wartosc).Replace("'", "''");
        }

        /// <summary>
        /// Rebuilds PRACOWNIK from scratch: one employee per distinct IMIE, NAZWISKO and PESEL row
        /// returned from UMOWA, filled from that person's latest contract, with every matching
        /// contract, attendance and payroll row pointed at it.
        /// </summary>
        private void UtworzListePracownikow()
        {
            // Looked up once before the loop and reused for every employee without a passport.
            string idKraj = Utils.ToString(SimpleSelect("ID_KRAJ", "KRAJ", "NAZWA = 'Polska'", "", ""));

            // Links are cleared before the DELETE so no UMOWA, OBECNOSC or WYPLATA row keeps an ID
            // of a removed employee.
            Command("UPDATE UMOWA SET ID_PRACOWNIK = NULL");
            // NULLs become '' because the lookups below compare with = '...'. TekstDoSql turns
            // NULL into '', and NULL = '' is never true, so without this those contracts would
            // never be found or linked.
            Command("UPDATE UMOWA SET IMIE = '' WHERE IMIE IS NULL");
            Command("UPDATE UMOWA SET NAZWISKO = '' WHERE NAZWISKO IS NULL");
            Command("UPDATE UMOWA SET PESEL = '' WHERE PESEL IS NULL");
            Command("UPDATE OBECNOSC SET ID_PRACOWNIK = NULL");
            Command("UPDATE WYPLATA SET ID_PRACOWNIK = NULL");
            Command("DELETE FROM PRACOWNIK");

            // Rows come sorted by the three identity columns, and each one drives its own lookup
            // by the same three values.
            foreach (DataRow wiersz in Select("IMIE, NAZWISKO, PESEL", "UMOWA", "", "", "IMIE, NAZWISKO, PESEL").Rows)
            {
                // The newest contract by hiring date supplies the employee's personal and tax
                // data.
                DataRow umowa = TopSelect("*", "UMOWA", $"IMIE = '{TekstDoSql(wiersz["IMIE"])}' AND NAZWISKO = '{TekstDoSql(wiersz["NAZWISKO"])}' AND PESEL = '{TekstDoSql(wiersz["PESEL"])}'", "DATA_ZATRUDNIENIA DESC");

                if (umowa != null)
                {
                    DataRow pracownik = Insert("PRACOWNIK", pracownik2 =>
                    {
                        pracownik2["PESEL"] = umowa["PESEL"];
                        pracownik2["NIP"] = umowa["NIP"];
                        pracownik2["NAZWISKO"] = umowa["NAZWISKO"];
                        pracownik2["IMIE"] = umowa["IMIE"];
                        pracownik2["IMIE2"] = umowa["IMIE2"];
                        pracownik2["IMIE_OJCA"] = umowa["IMIE_OJCA"];
                        pracownik2["IMIE_MATKI"] = umowa["IMIE_MATKI"];
                        pracownik2["KONTO"] = umowa["KONTO"];
                        pracownik2["DATA_URODZENIA"] = umowa["DATA_URODZENIA"];
                        pracownik2["DATA_BADANIA"] = umowa["DATA_BADANIA"];
                        pracownik2["DATA_BHP"] = umowa["DATA_BHP"];

                        // An empty passport means a domestic document: type 1 and the country
                        // found above. Otherwise type 2 carries the passport number and ID_KRAJ is
                        // left unset.
                        if (umowa["PASZPORT"].ToString().Length == 0)
                        {
                            pracownik2["ID_KRAJ"] = idKraj;
                            pracownik2["RODZAJ_DOKUMENTU"] = 1;
                        }
                        else
                        {
                            pracownik2["RODZAJ_DOKUMENTU"] = 2;
                            pracownik2["NUMER_DOKUMENTU"] = umowa["PASZPORT"];
                        }

                        // The tax office is matched by name with LIKE. Without wildcards in the
                        // stored name this behaves like equality, and the result goes through
                        // ToDBValue before being stored.
                        pracownik2["ID_URZAD_SKARBOWY"] = ToDBValue(SimpleSelect("ID_URZAD_SKARBOWY", "URZAD_SKARBOWY", $"NAZWA LIKE '{TekstDoSql(umowa["URZAD_SKARBOWY"])}'", "", ""));
                        pracownik2["TELEFON"] = umowa["TELEFON"];
                        pracownik2["EMAIL"] = umowa["EMAIL"];
                        pracownik2["ADRES"] = umowa["ADRES"];
                        pracownik2["KOD_POCZTOWY"] = umowa["KOD_POCZTOWY"];
                        pracownik2["MIEJSCOWOSC"] = umowa["MIEJSCOWOSC"];
                        pracownik2["KOD_ZAWODU"] = umowa["KOD_ZAWODU"];
                        pracownik2["KOD_UBEZPIECZENIA"] = umowa["KOD_UBEZPIECZENIA"];
                        pracownik2["UWZGLEDNIJ_KWOTE_WOLNA"] = umowa["UWZGLEDNIJ_KWOTE_WOLNA"];
                        pracownik2["ZEROWY_PIT"] = umowa["ZEROWY_PIT"];
                        pracownik2["PIT0_SENIOR"] = umowa["PIT0_SENIOR"];
                        pracownik2["PONIZEJ_PODATEK_ZRYCZALTOWANY"] = umowa["PONIZEJ_PODATEK_ZRYCZALTOWANY"];
                        pracownik2["ID_KOSZT_UZYSKANIA"] = umowa["ID_KOSZT_UZYSKANIA"];
                        pracownik2["PROCENT_TWORCA"] = umowa["PROCENT_TWORCA"];
                        pracownik2["PROG_PODATKOWY"] = umowa["PROG_PODATKOWY"];
                        pracownik2["ULGA_DLA_SREDNIEJ_RODZAJ"] = umowa["ULGA_DLA_SREDNIEJ_RODZAJ"];
                        pracownik2["KWOTA_ZMNIEJSZAJACA_PODATEK"] = umowa["KWOTA_ZMNIEJSZAJACA_PODATEK"];
                        pracownik2["JEST_PPK"] = umowa["JEST_PPK"];
                        pracownik2["PPK_PRACOWNIK_PROCENT"] = umowa["PPK_PRACOWNIK_PROCENT"];
                        pracownik2["ILOSC_DNI_URLOPU"] = umowa["ILOSC_DNI_URLOPU"];
                        pracownik2["UWZGLEDNIJ_EMERYTALNE"] = umowa["UWZGLEDNIJ_EMERYTALNE"];
                        pracownik2["UWZGLEDNIJ_RENTOWE"] = umowa["UWZGLEDNIJ_RENTOWE"];
                        pracownik2["UWZGLEDNIJ_CHOROBOWE"] = umowa["UWZGLEDNIJ_CHOROBOWE"];
                        pracownik2["UWZGLEDNIJ_ZDROWOTNE"] = umowa["UWZGLEDNIJ_ZDROWOTNE"];
                        pracownik2["UWZGLEDNIJ_WYPADKOWE"] = umowa["UWZGLEDNIJ_WYPADKOWE"];
                        pracownik2["UWZGLEDNIJ_FUNDUSZ_PRACY"] = umowa["UWZGLEDNIJ_FUNDUSZ_PRACY"];
                        pracownik2["UWZGLEDNIJ_FGSP"] = umowa["UWZGLEDNIJ_FGSP"];
                        pracownik2["ODPROWADZAJ_FEP"] = umowa["ODPROWADZAJ_FEP"];
                        pracownik2["MINIMALNA_PODSTAWA_CHOROBOWEGO"] = umowa["MINIMALNA_PODSTAWA_CHOROBOWEGO"];
                        pracownik2["ZASILEK_PO14"] = umowa["ZASILEK_PO14"];
                        pracownik2["ID_PLATNOSC"] = umowa["ID_PLATNOSC"];
                    });

                    // Every contract of the same person is relinked, not only the one copied
                    // above. Attendance and payroll rows follow through their ID_UMOWA.
                    foreach (DataRow wiersz2 in Select("*", "UMOWA", $"IMIE = '{TekstDoSql(wiersz["IMIE"])}' AND NAZWISKO = '{TekstDoSql(wiersz["NAZWISKO"])}' AND PESEL = '{TekstDoSql(wiersz["PESEL"])}'").Rows)
                    {
                        Command($"UPDATE UMOWA SET ID_PRACOWNIK = {pracownik["ID_PRACOWNIK"]} WHERE ID_UMOWA = {wiersz2["ID_UMOWA"]}");
                        Command($"UPDATE OBECNOSC SET ID_PRACOWNIK = {pracownik["ID_PRACOWNIK"]} WHERE ID_UMOWA = {wiersz2["ID_UMOWA"]}");
                        Command($"UPDATE WYPLATA SET ID_PRACOWNIK = {pracownik["ID_PRACOWNIK"]} WHERE ID_UMOWA = {wiersz2["ID_UMOWA"]}");
                    }
                }
            }
        }

        /// <summary>
        /// Fills the derived columns of each _JPK_REGISTER row from the XML stored in that row,
        /// then posts the row.
        /// </summary>
        private void UtworzRejestrWysylek()
        {
            foreach (DataRow wiersz in Select("*", "_JPK_REGISTER").Rows)
            {
                string xml = wiersz["XML"].ToString();

                wiersz.BeginEdit();

                // A positive CelZlozenia is kept as read; zero or below falls back to 1.
                if (ToInt(GetXMLTag(xml, "CelZlozenia", true)) > 0)
                {
                    wiersz["PURPOSE_SUBMITTING"] = GetXMLTag(xml, "CelZlozenia", true);
                }
                else
                {
                    wiersz["PURPOSE_SUBMITTING"] = 1;
                }

                string rok = GetXMLTag(xml, "Rok", true);
                string miesiac = GetXMLTag(xml, "Miesiac", true);
                string kwartal = GetXMLTag(xml, "Kwartal", true);
                string okres;

                // PERIOD is built only when Rok exists. Rok 2020 with Miesiac 3 gives "2020 / 03".
                // With no month but Kwartal 2 it gives "2020 / " plus ToQuarterString(2). With Rok
                // alone it gives just "2020".
                if (rok != "")
                {
                    okres = rok;

                    if (miesiac != "")
                    {
                        if (miesiac.Length == 1)
                        {
                            miesiac = "0" + miesiac;
                        }

                        okres = okres + " / " + miesiac;
                    }
                    else if (kwartal != "")
                    {
                        okres = okres + " / " + ToQuarterString(ToInt(kwartal));
                    }

                    wiersz["PERIOD"] = okres;
                }

                string dataOd = GetXMLTag(xml, "DataOd", true);
                string dataDo = GetXMLTag(xml, "DataDo", true);

                // A date range wins over the year-based value when both ends exist, e.g.
                // "2020-01-01 - 2020-03-31".
                if (dataOd != "" && dataDo != "")
                {
                    okres = dataOd + " - " + dataDo;
                    wiersz["PERIOD"] = okres;
                }

                // The form code comes from the kodSystemowy attribute of the KodFormularza
                // element.
                wiersz["FORM_CODE"] = KodFormularza.ZwrocKodFormularza(GetXMLAttribute(xml, "KodFormularza", "kodSystemowy"));

                // Status 200 rows with no delivery date take their last update time as the
                // delivery date.
                if (ToInt(wiersz["STATUS"]) == 200 && wiersz["DATE_DELIVERY"] == DBNull.Value)
                {
                    wiersz["DATE_DELIVERY"] = wiersz["DATE_UPDATE"];
                }

                // Rows without a creation date take the send date instead.
                if (wiersz["DATE_CREATE"] == DBNull.Value)
                {
                    wiersz["DATE_CREATE"] = wiersz["DATE_SEND"];
                }

                Post(wiersz);
            }
        }

        /// <summary>
        /// For every attendance day whose absence type is not 2, 31 or 32, clears all time fields.
        /// It then recalculates each affected attendance once. Rows with NULL ID_NIEOBECNOSC fail
        /// the &lt;&gt; tests in SQL and are not selected.
        /// </summary>
        private void WyczyscCzasDniBezPracy()
        {
            string where = $"ID_NIEOBECNOSC <> {2} AND " +
                $"ID_NIEOBECNOSC <> {31} AND " +
                $"ID_NIEOBECNOSC <> {32}";

            DataTable dni = Select("*", "OBECNOSC_DZIEN", where);
            HashSet<long> obecnosci = new HashSet<long>();

            foreach (DataRow dzien in dni.Rows)
            {
                dzien.BeginEdit();

                // Each listed field is set to DBNull in both its _G and _M columns.
                foreach (string pole in PolaCzasuDniaBezPracy())
                {
                    WyczyscCzasDnia(dzien, pole);
                }

                // Days counted as free from work get an explicit 0:00 norm rather than NULL.
                if (RodzajNieobecnosci.DzienWolnyOdPracy(dzien["ID_NIEOBECNOSC"]))
                {
                    UstawCzasDnia(dzien, "ILOSC_NORMATYWNA", 0, 0);
                }

                Post(dzien);

                // The set makes each parent attendance recalculate once, however many of its days
                // changed, and only after all days are posted.
                obecnosci.Add(ToLong(dzien["ID_OBECNOSC"]));
            }

            foreach (long idObecnosc in obecnosci)
            {
                ObecnoscHelper.RecalkulujObecnosc(idObecnosc);
            }
        }

        /// <summary>
        /// Base names only: UstawCzasDnia appends _G for hours and _M for minutes.
        /// </summary>
        private IEnumerable<string> PolaCzasuDniaBezPracy()
        {
            yield return "GODZINY_START";
            yield return "GODZINY_KONIEC";
            yield return "ILOSC_FAKTYCZNA";
            yield return "NADGODZINY50";
            yield return "NADGODZINY100";
            yield return "SWIETA";
            yield return "DNI_WOLNE";
            yield return "NOCKI";
            yield return "DUZYR";
            yield return "MLODOCIANY";
            yield return "INNE";
            yield return "PRZERWA";
            yield return "PLATNA_OPIEKA_DZIECKO";
            yield return "SILA_WYZSZA";
        }

        private void WyczyscCzasDnia(DataRow dzien, string pole)
        {
            UstawCzasDnia(dzien, pole, DBNull.Value, DBNull.Value);
        }

        /// <summary>
        /// Each half is written only if its column exists, so a field missing from the schema, or
        /// one with only an hours column, is skipped without error.
        /// </summary>
        private void UstawCzasDnia(DataRow dzien, string pole, object godziny, object minuty)
        {
            if (dzien.Table.Columns.Contains(pole + "_G"))
            {
                dzien[pole + "_G"] = godziny;
            }

            if (dzien.Table.Columns.Contains(pole + "_M"))
            {
                dzien[pole + "_M"] = minuty;
            }
        }

        /// <summary>
        /// Runs the employment update once per employee, so it reflects the current UMOWA links.
        /// </summary>
        private void UaktualnijZatrudnieniePracownikow()
        {
            foreach (DataRow pracownik in Select("ID_PRACOWNIK", "PRACOWNIK").Rows)
            {
                PracownikZatrudnienie.Uaktualnij(ToLong(pracownik["ID_PRACOWNIK"]));
            }
        }

        /// <summary>
        /// Copies only when both tables have the column; otherwise the target keeps its value.
        /// </summary>
        private void KopiujPole(DataRow zrodlo, DataRow cel, string nazwaPola)
        {
            if (zrodlo.Table.Columns.Contains(nazwaPola) && cel.Table.Columns.Contains(nazwaPola))
            {
                cel[nazwaPola] = zrodlo[nazwaPola];
            }
        }

        /// <summary>
        /// Unlike UtworzListePracownikow, this makes one new employee for every contract, with no
        /// grouping by person and no deletion of existing employees. It then links that contract's
        /// attendance and payroll to the new employee.
        /// </summary>
        private void UtworzUmowy()
        {
            foreach (DataRow umowa in Select("*", "UMOWA").Rows)
            {
                DataRow pracownik = Insert("PRACOWNIK", nowyPracownik =>
                {
                    KopiujPole(umowa, nowyPracownik, "NAZWISKO");
                    KopiujPole(umowa, nowyPracownik, "IMIE");
                    KopiujPole(umowa, nowyPracownik, "IMIE2");
                    KopiujPole(umowa, nowyPracownik, "ADRES");
                    KopiujPole(umowa, nowyPracownik, "KOD_POCZTOWY");
                    KopiujPole(umowa, nowyPracownik, "MIEJSCOWOSC");
                    KopiujPole(umowa, nowyPracownik, "IMIE_OJCA");
                    KopiujPole(umowa, nowyPracownik, "IMIE_MATKI");
                    KopiujPole(umowa, nowyPracownik, "PESEL");
                    KopiujPole(umowa, nowyPracownik, "NIP");
                    KopiujPole(umowa, nowyPracownik, "KONTO");
                });

                Command($"UPDATE UMOWA SET ID_PRACOWNIK = {pracownik["ID_PRACOWNIK"]} WHERE ID_UMOWA = {umowa["ID_UMOWA"]}");
                Command($"UPDATE OBECNOSC SET ID_PRACOWNIK = {pracownik["ID_PRACOWNIK"]} WHERE ID_UMOWA = {umowa["ID_UMOWA"]}");
                Command($"UPDATE WYPLATA SET ID_PRACOWNIK = {pracownik["ID_PRACOWNIK"]} WHERE ID_UMOWA = {umowa["ID_UMOWA"]}");
            }
        }

        /// <summary>
        /// Only a rate still equal to the old default 0.0193 is replaced. A missing setting also
        /// reads as 0.0193 and so is written as 0.018. The equality test works because both sides
        /// are the same float literal.
        /// </summary>
        private void AktualizacjaWypadkowe2015()
        {
            // zmiana składki wypadkowej z 1.93% na 1.8%

            if (ReadFloat("Preferencje", "Wypadkowe", 0.0193f) == 0.0193f)
            {
                WriteFloat("Preferencje", "Wypadkowe", 0.0180f);
            }
        }

        /// <summary>
        /// A rate still at 0.018 is marked standard and lowered to 0.0167. Any other rate is kept
        /// but marked non-standard.
        /// </summary>
        private void AktualizacjaWypadkowe2018()
        {
            // zmiana składki wypadkowej z 1.80% na 1.67%

            if (ReadFloat("Preferencje", "Wypadkowe", 0.0180f) == 0.0180f)
            {
                WriteBool("Preferencje", "StandardowyProcentUbWypadkowe", true);
                WriteFloat("Preferencje", "Wypadkowe", 0.0167f);
            }
            else
            {
                WriteBool("Preferencje", "StandardowyProcentUbWypadkowe", false);
            }
        }

        /// <summary>
        /// Sets the monthly norm of every attendance in the given month to the contract's daily
        /// time multiplied by dni. Daily time is full-time hours and minutes scaled by ETAT /
        /// ETAT_PRZEZ.
        /// </summary>
        private void PrzeliczNormatywnyCzasPracy(int rok, int miesiac, int dni)
        {
            foreach (DataRow obecnosc in Select("O.ID_OBECNOSC, U.PELEN_ETAT, U.PELEN_ETAT_MIN, U.ETAT, U.ETAT_PRZEZ", "(OBECNOSC O INNER JOIN UMOWA U ON O.ID_UMOWA = U.ID_UMOWA) INNER JOIN MIESIAC M ON O.ID_MIESIAC = M.ID_MIESIAC", $"M.MIESIAC = {miesiac} AND M.ROK = {rok}").Rows)
            {
                decimal etatPrzez = ToDecimal(obecnosc["ETAT_PRZEZ"]);

                // A zero divisor is skipped because decimal division by zero throws.
                if (etatPrzez == 0)
                {
                    continue;
                }

                // Example: 8h 0m at ETAT 1, ETAT_PRZEZ 2 gives 480 * 1 / 2 = 240, i.e. 4h 0m. 7h
                // 35m at 1/3 gives 151.67, which the cast truncates to 151.
                int minutyEtat = (int)((ToInt(obecnosc["PELEN_ETAT"]) * 60 + ToInt(obecnosc["PELEN_ETAT_MIN"])) * ToDecimal(obecnosc["ETAT"]) / etatPrzez);
                int etatGodz = minutyEtat / 60;
                int etatMin = minutyEtat % 60;

                // The joined row carries only the selected columns, so the full OBECNOSC row is
                // fetched to edit and post.
                DataRow obecnoscRow = TopSelect("*", "OBECNOSC", $"ID_OBECNOSC = {obecnosc["ID_OBECNOSC"]}", "", "");

                if (obecnoscRow != null)
                {
                    obecnoscRow.BeginEdit();
                    // Hours and minutes are multiplied separately, with no carry. 7h 35m over 20
                    // days stores 140 hours and 700 minutes.
                    obecnoscRow["ILOSC_NORMATYWNA_G"] = etatGodz * dni;
                    obecnoscRow["ILOSC_NORMATYWNA_M"] = etatMin * dni;
                    obecnoscRow["NORMATYWNA_ILOSC_DNI"] = dni;
                    Post(obecnoscRow);
                }
            }
        }

        /// <summary>
        /// Each of these wrappers reruns the calculation with a fixed year, month and working-day
        /// count.
        /// </summary>
        private void PrzeliczNormatywnyCzasPracy2014()
        {
            PrzeliczNormatywnyCzasPracy(2014, 4, 21);
        }

        private void PrzeliczNormatywnyCzasPracy2016()
        {
            PrzeliczNormatywnyCzasPracy(2016, 3, 22);
        }

        private void PrzeliczNormatywnyCzasPracy2018()
        {
            PrzeliczNormatywnyCzasPracy(2018, 4, 20);
        }

        private void PrzeliczNormatywnyCzasPracy2018_2()
        {
            PrzeliczNormatywnyCzasPracy(2018, 11, 20);
        }

        private void PrzeliczNormatywnyCzasPracy2019()
        {
            PrzeliczNormatywnyCzasPracy(2019, 4, 21);
            PrzeliczNormatywnyCzasPracy(2019, 6, 19);
        }

        private void PrzeliczNormatywnyCzasPracy2020()
        {
            PrzeliczNormatywnyCzasPracy(2020, 4, 21);
            PrzeliczNormatywnyCzasPracy(2020, 6, 21);
        }

        private void PrzeliczNormatywnyCzasPracy2023()
        {
            PrzeliczNormatywnyCzasPracy(2023, 4, 19);
            PrzeliczNormatywnyCzasPracy(2023, 6, 21);
        }

        /// <summary>
        /// Column-name stems in Monday-to-Sunday order, used to build the HARMONOGRAM_ and GODZINY_
        /// column names.
        /// </summary>
        private IEnumerable<string> DniTygodnia()
        {
            yield return "PONIEDZIALEK";
            yield return "WTOREK";
            yield return "SRODA";
            yield return "CZWARTEK";
            yield return "PIATEK";
            yield return "SOBOTA";
            yield return "NIEDZIELA";
        }

        /// <summary>
        /// Wraps any minute count into 0..1439. C# % keeps the dividend's sign, hence the
        /// correction: 1500 gives 60, and -30 gives -30 and then 1410.
        /// </summary>
        private int MinutyDoby(int minuty)
        {
            minuty = minuty % (24 * 60);

            if (minuty < 0)
            {
                minuty += 24 * 60;
            }

            return minuty;
        }

        /// <summary>
        /// Only the start-hours column is checked; when it exists, all four columns are written. An
        /// end past midnight wraps: 480 + 1000 = 1480 becomes 0:40.
        /// </summary>
        private void UstawZakresGodzin(DataRow wiersz, string startG, string startM, string koniecG, string koniecM, int poczatekMinuty, int koniecMinuty)
        {
            if (!wiersz.Table.Columns.Contains(startG))
            {
                return;
            }

            poczatekMinuty = MinutyDoby(poczatekMinuty);
            koniecMinuty = MinutyDoby(koniecMinuty);

            wiersz[startG] = poczatekMinuty / 60;
            wiersz[startM] = poczatekMinuty % 60;
            wiersz[koniecG] = koniecMinuty / 60;
            wiersz[koniecM] = koniecMinuty % 60;
        }

        private void UstawGodzinyUmowy()
        {
            foreach (DataRow umowa in Select("*", "UMOWA").Rows)
            {
                umowa.BeginEdit();

                foreach (string dzienTygodnia in DniTygodnia())
                {
                    // The weekly schedule stores a duration, which becomes a range starting at
                    // 8:00. For example, 7h 30m gives 8:00-15:30, while 0 gives 0:00-0:00.
                    int minuty = ToInt(umowa["HARMONOGRAM_" + dzienTygodnia + "_G"]) * 60 + ToInt(umowa["HARMONOGRAM_" + dzienTygodnia + "_M"]);
                    int poczatek = minuty > 0 ? 8 * 60 : 0;
                    int koniec = minuty > 0 ? (8 * 60) + minuty : 0;

                    UstawZakresGodzin(umowa,
                        "GODZINY_" + dzienTygodnia + "_START_G",
                        "GODZINY_" + dzienTygodnia + "_START_M",
                        "GODZINY_" + dzienTygodnia + "_KONIEC_G",
                        "GODZINY_" + dzienTygodnia + "_KONIEC_M",
                        poczatek,
                        koniec);
                }

                Post(umowa);
            }
        }

        private void UstawGodzinyListaObecnosci()
        {
            foreach (DataRow dzien in Select("*", "OBECNOSC_DZIEN").Rows)
            {
                // Same rule from the actual worked time: 17h gives 480 + 1020 = 1500, stored as an
                // end of 1:00.
                int minuty = ToInt(dzien["ILOSC_FAKTYCZNA_G"]) * 60 + ToInt(dzien["ILOSC_FAKTYCZNA_M"]);
                int poczatek = minuty > 0 ? 8 * 60 : 0;
                int koniec = minuty > 0 ? (8 * 60) + minuty : 0;

                dzien.BeginEdit();

                UstawZakresGodzin(dzien,
                    "GODZINY_START_G",
                    "GODZINY_START_M",
                    "GODZINY_KONIEC_G",
                    "GODZINY_KONIEC_M",
                    poczatek,
                    koniec);

                Post(dzien);
            }
        }

        /// <summary>
        /// Numbers each employee's annexes 1, 2, 3… in DATA_UMOWY order. Contracts that are not
        /// annexes, or that have no ID_PRACOWNIK, are left untouched.
        /// </summary>
        private void NumerujAneksy()
        {
            foreach (DataRow pracownik in Select("ID_PRACOWNIK", "PRACOWNIK").Rows)
            {
                int nr = 1;

                foreach (DataRow umowa in Select("*", "UMOWA", $"ANEKS = TRUE AND ID_PRACOWNIK = {pracownik["ID_PRACOWNIK"]}", "DATA_UMOWY").Rows)
                {
                    umowa.BeginEdit();
                    umowa["KOLEJNOSC_ANEKSU"] = nr++;
                    Post(umowa);
                }
            }
        }

        /// <summary>
        /// Sets the employer PPK preference to 1.5. It switches PPK off on every contract while
        /// storing default rates of 2 and 1.5, and zeroes PPK on every payroll.
        /// </summary>
        private void UstawPPK()
        {
            WriteFloat("Preferencje", "PracodawcaPPK", 1.5f);

            Command("UPDATE UMOWA SET JEST_PPK = FALSE");
            Command("UPDATE UMOWA SET PPK_PRACOWNIK_PROCENT = 2");
            Command("UPDATE UMOWA SET PPK_PRACODAWCA_PROCENT = 1.5");

            Command("UPDATE WYPLATA SET JEST_PPK = FALSE");
            Command("UPDATE WYPLATA SET PPK_PRACOWNIK_PROCENT = 0");
            Command("UPDATE WYPLATA SET PPK_PRACODAWCA_PROCENT = 0");
        }

        private void WylaczPPK()
        {
            WriteBool("Preferencje", "OdliczajPPK", false);
        }

        private void ZmienProgramKsiegowy()
        {
            // Only the value 2 is rewritten to 3; any other stored value is kept.
            if (ReadInt("Ksiegowanie", "ProgramKsiegowy", 0) == 2)
            {
                WriteInt("Ksiegowanie", "ProgramKsiegowy", 3);
            }
        }
    }
}
