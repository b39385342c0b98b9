/*
 * Builds a document number and its day, month and year counters from a DOKUMENT row and the
 * existing NAGLOWEK headers, and parses a number back into those counters. Generuj chooses the
 * rule from NUMERACJA. Monthly and yearly numbering take the highest leading integer of the
 * matching numbers plus one. Wlasna fills the placeholders of MASKA from the stored counters. Any
 * other kind produces an empty number. KorygujNumery works the other way: it reads the counters
 * out of the current Numer by walking it alongside a mask. The results are shared through the
 * fields that the four properties expose.
 */
using Galnevex.Library;
using System;
using System.Data;

namespace TalroVia.Faktura
{
    class GeneratorNumeru
    {
        private int numerDzien;
        private int numerMiesiac;
        private int numerRok;
        private string numer;

        public void Generuj(long idNaglowek, long idDokument, DateTime dataWystawienia, string waluta)
        {
            int rok = dataWystawienia.Year;
            int miesiac = dataWystawienia.Month;
            int dzien = dataWystawienia.Day;

            //
            // Pobranie informacji o typie dokumentu
            //

            DataRow dokument = DataBase.TopSelect("*", "DOKUMENT", "ID_DOKUMENT = " + idDokument);

            // Leaving out the header being numbered stops it from counting its own number when it
            // is numbered again.
            string warunek = "ID_NAGLOWEK <> " + idNaglowek + " AND ID_GRUPA = " + dokument["ID_GRUPA"];

            // Unless the shared numbering setting is on, only headers of the same document type
            // are counted.
            if (Settings.ReadBool("Dokumenty", "WspolnaNumeracja", false) == false)
            {
                warunek += " AND ID_DOKUMENT = " + dokument["ID_DOKUMENT"];
            }

            int numeracja = Utils.ToInt(dokument["NUMERACJA"]);

            if (numeracja == RodzajNumeracji.Miesieczna || numeracja == RodzajNumeracji.Roczna)
            {
                int liczba = 0;

                // This check runs before the year and month filter is added. If matching headers
                // exist only in earlier years, the scan finds no rows and liczba becomes 0 + 1 =
                // 1.
                long dokumenty = Utils.ToLong(DataBase.SimpleSelect("ID_DOKUMENT", "NAGLOWEK", warunek));

                if (dokumenty > 0)
                {
                    warunek += " AND YEAR(DATA_WYSTAWIENIA) = " + rok;

                    if (numeracja == RodzajNumeracji.Miesieczna)
                    {
                        warunek += " AND MONTH(DATA_WYSTAWIENIA) = " + miesiac;
                    }

                    DataTable naglowek = DataBase.Select("NUMER", "NAGLOWEK", warunek);

                    foreach (DataRow row in naglowek.Rows)
                    {
                        string numerTmp = row["NUMER"].ToString();

                        int number;

                        // Takes the text before the first space, or before the first '/' if there
                        // is no space, after stripping "KOR / ". For example, "KOR / 7 / 2024"
                        // gives 7, "15/2024" gives 15, and a number with neither separator counts
                        // as 0.
                        if (numerTmp.Length > 0)
                        {
                            numerTmp = numerTmp.Replace("KOR / ", "");

                            int pos = numerTmp.IndexOf(' ');

                            if (pos < 0)
                            {
                                pos = numerTmp.IndexOf('/');
                            }

                            if (pos >= 0)
                            {
                                number = Utils.ToInt(numerTmp.Substring(0, pos));
                            }
                            else
                            {
                                number = 0;
                            }
                        }
                        else
                        {
                            number = 0;
                        }

                        if (number > liczba)
                        {
                            liczba = number;
                        }
                    }

                    liczba++;
                }
                else
                {
                    // The setting's value is used as it is, without adding one.
                    liczba = Settings.ReadInt("Dokument", "Numer", 0L);
                }

                // Yearly gives "5 / 2024" and keeps 5 in numerRok. Monthly gives "5 / 3 / 2024"
                // and keeps 5 in numerMiesiac.
                if (numeracja == RodzajNumeracji.Roczna)
                {
                    numer = liczba + " / " + rok;

                    numerMiesiac = 0;
                    numerRok = liczba;
                }
                else
                {
                    numer = liczba + " / " + miesiac + " / " + rok;

                    numerMiesiac = liczba;
                    numerRok = 0;
                }

                if (Dokument.Korekta(idDokument))
                {
                    // The prefix added here is the one the scan above strips, so correction
                    // numbers share the same sequence.
                    numer = "KOR / " + numer;
                }

                numerDzien = 0;
            }
            else if (numeracja == RodzajNumeracji.Wlasna)
            {
                // Maxima of the stored counters among matching headers with the same day, the same
                // month and the same year.
                int dzienTmp = Utils.ToInt(DataBase.SimpleSelect("MAX(NUMER_DZIEN)", "NAGLOWEK", warunek + " AND YEAR(DATA_WYSTAWIENIA) = " + rok + " AND MONTH(DATA_WYSTAWIENIA) = " + miesiac + " AND DAY(DATA_WYSTAWIENIA) = " + dzien));
                int miesiacTmp = Utils.ToInt(DataBase.SimpleSelect("MAX(NUMER_MIESIAC)", "NAGLOWEK", warunek + " AND YEAR(DATA_WYSTAWIENIA) = " + rok + " AND MONTH(DATA_WYSTAWIENIA) = " + miesiac));
                int rokTmp = Utils.ToInt(DataBase.SimpleSelect("MAX(NUMER_ROK)", "NAGLOWEK", warunek + " AND YEAR(DATA_WYSTAWIENIA) = " + rok));

                // All three start at 1 only when every maximum is 0. Otherwise each is raised by
                // one. For example, day 0, month 4 and year 17 (the first document of a new day)
                // give 1, 5 and 18.
                if (dzienTmp == 0 && miesiacTmp == 0 && rokTmp == 0)
                {
                    dzienTmp = 1;
                    miesiacTmp = 1;
                    rokTmp = 1;
                }
                else
                {
                    dzienTmp++;
                    miesiacTmp++;
                    rokTmp++;
                }

                numer = dokument["MASKA"].ToString();

                // Width forms such as %3d are replaced first and padded by IntToStringLeadingZeros
                // to width i. Each %iRR is replaced before %iR, so the two-digit year form (2024
                // gives 24) is not consumed by %R.
                for (int i = 1; i <= 9; i++)
                {
                    numer = numer.Replace("%" + i + "d", Utils.IntToStringLeadingZeros(dzienTmp, i));
                    numer = numer.Replace("%" + i + "m", Utils.IntToStringLeadingZeros(miesiacTmp, i));
                    numer = numer.Replace("%" + i + "r", Utils.IntToStringLeadingZeros(rokTmp, i));
                    numer = numer.Replace("%" + i + "D", Utils.IntToStringLeadingZeros(dzien, i));
                    numer = numer.Replace("%" + i + "M", Utils.IntToStringLeadingZeros(miesiac, i));
                    numer = numer.Replace("%" + i + "RR", Utils.IntToStringLeadingZeros(rok - 2000, i));
                    numer = numer.Replace("%" + i + "R", Utils.IntToStringLeadingZeros(rok, i));
                }

                // After the width forms, the plain forms insert numbers without padding. %RR again
                // precedes %R.
                numer = numer.Replace("%d", dzienTmp.ToString());
                numer = numer.Replace("%m", miesiacTmp.ToString());
                numer = numer.Replace("%r", rokTmp.ToString());
                numer = numer.Replace("%D", dzien.ToString());
                numer = numer.Replace("%M", miesiac.ToString());
                numer = numer.Replace("%RR", (rok - 2000).ToString());
                numer = numer.Replace("%R", rok.ToString());

                numer = numer.Replace("%W", waluta);
                numer = numer.Replace("%w", waluta);

                // Kept so that later numbering can find these maxima.
                numerDzien = dzienTmp;
                numerMiesiac = miesiacTmp;
                numerRok = rokTmp;
            }
            else
            {
                numer = "";

                numerDzien = 0;
                numerMiesiac = 0;
                numerRok = 0;
            }
        }

        /// <summary>
        /// Each Replace pass halves a run of spaces, so runs of up to four become one. For example,
        /// four spaces become two and then one.
        /// </summary>
        private string Wyczysc(string numer)
        {
            return numer.Trim().Replace("  ", " ").Replace("  ", " ");
        }

        // To jest metoda odwrotna do metody "Generuj(...)".

        // Na podstawie maski numeru i wygenerowanego 

        // numeru "Numer" wyznaczamy wartości poszczególnych

        // elementów faktury.

        public void KorygujNumery(string maska)
        {
            // Maska w postaci "%d / %m / %r KOR" oraz

            // "KOR / %d / %m / %r"

            maska = Wyczysc(maska);

            // W postaci "101 / 10 / 2022"

            numer = Wyczysc(numer);

            // -1 marks a counter whose placeholder does not occur in the mask.
            numerRok = -1;
            numerMiesiac = -1;
            numerDzien = -1;

            int pM = 0;
            int pN = 0;

            bool koniec = false;

            // pM walks the mask and pN walks the number. Equal characters advance both indexes. A
            // mismatch advances only pN, which skips digits of the number that belong to a value.
            while (pM < maska.Length && pN < numer.Length && !koniec)
            {
                // Szukamy charakterów maski, w których

                // występuje stała wartość.

                if (maska[pM] == numer[pN])
                {
                    pM += 1;
                    pN += 1;
                }
                else
                {
                    pN += 1;
                }

                string numerTmp = "";

                // pN is stepped back one place and, unless it is 0, forward again. This way a
                // placeholder at the very start of the mask collects from numer[0]. With mask "%d
                // / %m / %r" and number "101 / 10 / 2022", %d stops at the first space and gives
                // 101.
                if (pM < maska.Length && maska[pM] == '%')
                {
                    // Maska odpowiadająca zawsze zmiennej wartości,

                    pN -= 1;

                    char znak = maska[pM += 1];

                    // Na przykład "%1d"

                    if (znak >= '1' && znak <= '9')
                    {
                        // A width digit is skipped, so "%3d" is read like "%d".
                        znak = maska[pM += 1];
                    }

                    if (pM == maska.Length - 1)
                    {
                        // Ostatni element maski obejmuje resztę numeru.

                        numerTmp = numer.Substring(pN);

                        koniec = true;
                    }
                    else
                    {
                        // The mask character after the placeholder is the delimiter. If it never
                        // occurs, the rest of the number is collected.
                        char znakDalej = maska[pM += 1];

                        if (pN > 0)
                        {
                            pN += 1;
                        }

                        for (; (pN < numer.Length && numer[pN] != znakDalej); pN++)
                        {
                            // Przykłady ostatnich wartości:

                            // numerTmp = "101" przy 0 w masce "%d",

                            // numerTmp = "10" przy 1 w masce "%m".

                            numerTmp += numer[pN];
                        }
                    }

                    // Letters other than m, d and r, such as D, M, R or W, are read but not
                    // stored.
                    switch (znak)
                    {
                        case 'm':
                            numerMiesiac = Utils.ToInt(numerTmp);
                            break;
                        case 'd':
                            numerDzien = Utils.ToInt(numerTmp);
                            break;
                        case 'r':
                            numerRok = Utils.ToInt(numerTmp);
                            break;
                    }
                }
            }
        }

        public int Dzien
        {
            get { return numerDzien; }
            set { numerDzien = value; }
        }

        public int Miesiac
        {
            get { return numerMiesiac; }
            set { numerMiesiac = value; }
        }

        public int Rok
        {
            get { return numerRok; }
            set { numerRok = value; }
        }

        public string Numer
        {
            get { return numer; }
            set { numer = value; }
        }
    }
}
