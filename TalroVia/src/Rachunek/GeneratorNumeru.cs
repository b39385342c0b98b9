using System;
using System.Data;
using System.Text.RegularExpressions;

using Galnevex.Library;

using TalroVia.Faktura;

namespace TalroVia.Rachunek
{
    /// <summary>
    /// Builds the next document number for an issue date; read Numer and the Dzien, Miesiac and Rok
    /// counters after Generuj, which overwrites all of them on each call.
    /// </summary>
    internal class GeneratorNumeru
    {
        private int numerDzien;
        private int numerMiesiac;
        private int numerRok;
        private string numer;

        public void Generuj(long idNaglowek, long idDokument, DateTime dataWystawienia)
        {
            // 1 counts monthly, 2 yearly, 3 fills the user mask; any other value only zeroes the
            // counters and leaves Numer as it was.
            int numeracja = Settings.ReadInt("Dokumenty", "Numeracja.1", 0);

            // The header being numbered is excluded, so renumbering an existing document does not
            // count its own number.
            string warunek = "ID_NAGLOWEK <> " + idNaglowek.ToString() + " AND ID_DOKUMENT IN (" + Dokument.InneDokumenty(idDokument) + ")";

            int rok = dataWystawienia.Year;
            int miesiac = dataWystawienia.Month;
            int dzien = dataWystawienia.Day;

            if (numeracja == RodzajNumeracji.Miesieczna || numeracja == RodzajNumeracji.Roczna)
            {
                int kolejny = 0;
                // With no headers at all, the start value stored as Kolejny.1 is used instead of
                // scanning.
                if (DataFunctions.Count("NAGLOWEK", "") > 0)
                {
                    warunek = warunek + " AND YEAR(DATA_WYSTAWIENIA) = " + rok.ToString();
                    if (numeracja == RodzajNumeracji.Miesieczna)
                    {
                        warunek = warunek + " AND MONTH(DATA_WYSTAWIENIA) = " + miesiac.ToString();
                    }

                    foreach (DataRow odczyt in DataBase.Select("NUMER", "NAGLOWEK", warunek, "", "", 0, 0).Rows)
                    {
                        string aktualny = odczyt["NUMER"].ToString();
                        // Correction numbers share the sequence with ordinary ones, so the prefix
                        // is dropped before parsing.
                        aktualny = aktualny.Replace("KOR / ", "");

                        int numer;
                        if (aktualny.Length > 0)
                        {
                            // The counter is the text before the first space, or before the first
                            // slash when there is no space; "12 / 3 / 2024" gives 12, "7/2024"
                            // gives 7, and text with neither counts as 0.
                            int pos = aktualny.IndexOf(' ');
                            if (pos < 0)
                            {
                                pos = aktualny.IndexOf('/');
                            }
                            if (pos >= 0)
                            {
                                numer = Utils.ToInt(aktualny.Substring(0, pos));
                            }
                            else
                            {
                                numer = 0;
                            }
                        }
                        else
                        {
                            numer = 0;
                        }

                        if (numer > kolejny)
                        {
                            kolejny = numer;
                        }
                    }

                    // Next after the highest found; a month with no matching rows starts at 1.
                    kolejny = kolejny + 1;
                }
                else
                {
                    kolejny = Settings.ReadInt("Dokumenty", "Kolejny.1", 0);
                }

                if (numeracja == RodzajNumeracji.Roczna)
                {
                    numer = kolejny.ToString() + " / " + rok.ToString();
                    numerMiesiac = 0;
                    numerRok = kolejny;
                }
                else
                {
                    numer = kolejny.ToString() + " / " + miesiac.ToString() + " / " + rok.ToString();
                    numerMiesiac = kolejny;
                    numerRok = 0;
                }

                if (Dokument.Korekta(idDokument))
                {
                    numer = "KOR / " + numer;
                }

                numerDzien = 0;
            }
            else if (numeracja == RodzajNumeracji.Wlasna)
            {
                // Each counter restarts in its own period, day, month or year, but all three share
                // the rest of the condition.
                int odczytDzien = Utils.ToInt(DataBase.SimpleSelect("MAX(NUMER_DZIEN)", "NAGLOWEK", warunek + " AND YEAR(DATA_WYSTAWIENIA) = " + rok.ToString() + " AND MONTH(DATA_WYSTAWIENIA) = " + miesiac.ToString() + " AND DAY(DATA_WYSTAWIENIA) = " + dzien.ToString(), "", ""));
                int odczytMiesiac = Utils.ToInt(DataBase.SimpleSelect("MAX(NUMER_MIESIAC)", "NAGLOWEK", warunek + " AND YEAR(DATA_WYSTAWIENIA) = " + rok.ToString() + " AND MONTH(DATA_WYSTAWIENIA) = " + miesiac.ToString(), "", ""));
                int odczytRok = Utils.ToInt(DataBase.SimpleSelect("MAX(NUMER_ROK)", "NAGLOWEK", warunek + " AND YEAR(DATA_WYSTAWIENIA) = " + rok.ToString(), "", ""));

                // Only when all three are zero do they start at 1; otherwise each is raised by
                // one, so a zero day counter with a nonzero month counter also becomes 1.
                if (odczytDzien == 0 && odczytMiesiac == 0 && odczytRok == 0)
                {
                    odczytDzien = 1;
                    odczytMiesiac = 1;
                    odczytRok = 1;
                }
                else
                {
                    odczytDzien = odczytDzien + 1;
                    odczytMiesiac = odczytMiesiac + 1;
                    odczytRok = odczytRok + 1;
                }

                numer = Settings.ReadString("Dokumenty", "Maska.1", "");
                // Width forms run first so "%3d" is not taken by the plain "%d" below; "%3d" with
                // counter 7 gives "007".
                for (int odczyt = 1; odczyt <= 9; odczyt++)
                {
                    numer = numer.Replace("%" + odczyt.ToString() + "d", Utils.IntToStringLeadingZeros(odczytDzien, odczyt));
                    numer = numer.Replace("%" + odczyt.ToString() + "m", Utils.IntToStringLeadingZeros(odczytMiesiac, odczyt));
                    numer = numer.Replace("%" + odczyt.ToString() + "r", Utils.IntToStringLeadingZeros(odczytRok, odczyt));
                    // "%nr" has already been replaced inside "%nrr" by the line above, so this
                    // replacement finds nothing left to match; the same holds for "%rr" below.
                    // Uppercase puts "RR" before "R" and so avoids it.
                    numer = numer.Replace("%" + odczyt.ToString() + "rr", Utils.IntToStringLeadingZeros(odczytRok - 2000, odczyt));
                    numer = numer.Replace("%" + odczyt.ToString() + "D", Utils.IntToStringLeadingZeros(dzien, odczyt));
                    numer = numer.Replace("%" + odczyt.ToString() + "M", Utils.IntToStringLeadingZeros(miesiac, odczyt));
                    numer = numer.Replace("%" + odczyt.ToString() + "RR", Utils.IntToStringLeadingZeros(rok - 2000, odczyt));
                    numer = numer.Replace("%" + odczyt.ToString() + "R", Utils.IntToStringLeadingZeros(rok, odczyt));
                }
                numer = numer.Replace("%d", odczytDzien.ToString());
                numer = numer.Replace("%m", odczytMiesiac.ToString());
                numer = numer.Replace("%r", odczytRok.ToString());
                numer = numer.Replace("%rr", (odczytRok - 2000).ToString());
                numer = numer.Replace("%D", dzien.ToString());
                numer = numer.Replace("%M", miesiac.ToString());
                numer = numer.Replace("%RR", (rok - 2000).ToString());
                numer = numer.Replace("%R", rok.ToString());

                if (Dokument.Korekta(idDokument))
                {
                    // "%K(text)" keeps the text only for corrections; bare "%K" becomes "KOR" or
                    // nothing.
                    numer = Regex.Replace(numer, @"%K\((.*?)\)", "$1");
                    numer = numer.Replace("%K", "KOR");
                }
                else
                {
                    numer = Regex.Replace(numer, @"%K\(.*?\)", "");
                    numer = numer.Replace("%K", "");
                }

                numerDzien = odczytDzien;
                numerMiesiac = odczytMiesiac;
                numerRok = odczytRok;
            }
            else
            {
                numerDzien = 0;
                numerMiesiac = 0;
                numerRok = 0;
            }
        }

        public int Dzien
        {
            get { return numerDzien; }
        }

        public int Miesiac
        {
            get { return numerMiesiac; }
        }

        public int Rok
        {
            get { return numerRok; }
        }

        public string Numer
        {
            get { return numer; }
        }
    }
}
