/*
 * Splits a free-text address line into a street, a building number and a unit number. The
 * constructor runs RozbijAdres once, and the three read-only properties return its results.
 * RozbijAdres rewrites the text with the Koryguj helpers and marker replacements so that every
 * unit separator becomes a standalone slash word. It then splits on spaces and matches the last
 * words against fixed patterns, with JestNumer deciding which words count as numbers. Input that
 * fits no pattern leaves all three parts empty.
 */
using System;

namespace TalroVia.Classes.FormularzeElektroniczne
{
    public class ParserAdres
    {
        private String ulica;
        private String budynek;
        private String lokal;

        public ParserAdres(string adres)
        {
            RozbijAdres(adres, out this.ulica, out this.budynek, out this.lokal);
        }

        /// <summary>
        /// Joins the first ilosc words with single spaces; an ilosc of 0 gives an empty string.
        /// </summary>
        private String Implode(String[] lista, int ilosc)
        {
            String wynik = "";
            for (int i = 0; i < ilosc; i++)
            {
                if (wynik != "")
                    wynik += " ";
                wynik += lista[i];
            }
            return wynik;
        }

        /// <summary>
        /// A word counts as a number when it is non-empty, has at most three digits or hyphens and
        /// has at most two ASCII letters; other characters are not counted. For example, "12a"
        /// passes, while "1234" and "Polna" fail.
        /// </summary>
        private bool JestNumer(String dane)
        {
            if (String.IsNullOrEmpty(dane))
                return false;
            int literki = 0, cyfry = 0;
            for (int i = 0; i < dane.Length; i++)
            {
                if (dane[i] >= '0' && dane[i] <= '9' || dane[i] == '-')
                    cyfry++;
                if (dane[i] >= 'a' && dane[i] <= 'z' || dane[i] >= 'A' && dane[i] <= 'Z')
                    literki++;
            }
            if (dane == "II" || dane == "IV")
                return false; // grr... jeszcze tylko II klatka schodowa..
            if (cyfry > 3)
                return false;
            if (literki > 2)
                return false;
            return true;
        }

        /// <summary>
        /// Joins a digit, a space and a single letter into one word when the letter is followed by
        /// a space or the end, so "Polna 12 a" becomes "Polna 12a". Index 0 is never tested because
        /// i is incremented first.
        /// </summary>
        private String KorygujLitere(String dane)
        {
            if (String.IsNullOrEmpty(dane))
                return "";
            int i = 0;
            do
            {
                i++;
                if (i + 2 < dane.Length && dane[i] >= '0' && dane[i] <= '9' && dane[i + 1] == ' ')
                {
                    if (dane.ToUpper()[i + 2] >= 'A' && dane.ToUpper()[i + 2] <= 'Z')
                    {
                        if ((i + 3) >= dane.Length || dane.ToUpper()[i + 3] == ' ')
                        {
                            dane = dane.Substring(0, i + 1) + dane.Substring(i + 2);
                        }
                    }
                }
            } while (i < (dane.Length - 2));
            return dane;
        }

        /// <summary>
        /// Inserts a space between a letter and a following digit, so "Polna12" becomes "Polna 12";
        /// after each insert the scan restarts from index 1.
        /// </summary>
        private String KorygujNumerBezSpacji(String dane)
        {
            if (String.IsNullOrEmpty(dane))
                return "";
            int i = 0;
            do
            {
                i++;
                if (i < (dane.Length - 1))
                    if (dane[i] >= 'A' && dane[i] <= 'Z' || dane[i] >= 'a' && dane[i] <= 'z')
                        if (i < (dane.Length - 1) && dane[i + 1] >= '0' && dane[i + 1] <= '9')
                        {
                            dane = dane.Insert(i + 1, " ");
                            i = 0;
                        }

            } while (i < dane.Length);
            return dane;
        }

        /// <summary>
        /// Puts spaces around an m that sits between two digits, so "12m5" becomes "12 m 5", which
        /// the following " m " replacement turns into a slash.
        /// </summary>
        private String KorygujNumerM(String dane)
        {
            if (String.IsNullOrEmpty(dane))
                return "";
            int i = 0;
            do
            {
                i++;
                if (i < (dane.Length - 2))
                    if (dane[i] >= '0' && dane[i] <= '9' && dane[i + 1] == 'm' && dane[i + 2] >= '0' && dane[i + 2] <= '9')
                    {
                        dane = dane.Insert(i + 1, " ");
                        dane = dane.Insert(i + 3, " ");
                        i = 0;
                    }
            } while (i < dane.Length);
            return dane;
        }

        private void RozbijAdres(String adres, out String ulica, out String budynek, out String lokal)
        {
            ulica = "";
            budynek = "";
            lokal = "";

            // adres must not be null, since Trim is called on it directly. Collapsing double
            // spaces keeps Split from producing empty words.
            adres = adres.Trim();
            while (adres.IndexOf("  ") >= 0)
                adres = adres.Replace("  ", " ");
            if (adres.IndexOf(" m ") > 0)
                adres = adres.Replace(" m ", "/");
            // The " m " replacement is repeated because KorygujNumerM can create new " m "
            // sequences.
            adres = KorygujNumerM(adres);
            if (adres.IndexOf(" m ") > 0)
                adres = adres.Replace(" m ", "/");
            adres = KorygujLitere(adres);
            adres = KorygujNumerBezSpacji(adres);
            // lok. is replaced before lok so that the dot is not left behind.
            if (adres.IndexOf("lok.") > 0)
                adres = adres.Replace("lok.", "/");
            if (adres.IndexOf("lok") > 0)
                adres = adres.Replace("lok", "/");
            // Replace changes every m. once the first one lies past index 5.
            if (adres.IndexOf("m.") > 5)
                adres = adres.Replace("m.", "/");
            // Every slash form becomes " / " so the slash is its own word; for example, "Polna
            // 3/7" splits into Polna, 3, / and 7.
            adres = adres.Replace("\\", "/");
            adres = adres.Replace(" / ", "/");
            adres = adres.Replace("/ ", "/");
            adres = adres.Replace(" /", "/");
            adres = adres.Replace("/", " / ");
            String[] slowa = adres.Split(' ');

            // Matches street, building, slash and unit: "Polna 3 / 7" gives Polna, 3 and 7, and
            // with only three words the street is empty.
            if (slowa.Length >= 3 && slowa[slowa.Length - 2] == "/" && JestNumer(slowa[slowa.Length - 3]) && JestNumer(slowa[slowa.Length - 1]))
            {
                ulica = Implode(slowa, slowa.Length - 3);
                budynek = slowa[slowa.Length - 3];
                lokal = slowa[slowa.Length - 1];
                return;
            }
            // Matches a last word that is a number after one that is not: "Polna 3" gives Polna
            // and 3. Two number-like words at the end, as in "Polna 3 4", match no branch and
            // leave every part empty.
            if (slowa.Length >= 2 && JestNumer(slowa[slowa.Length - 1]) && !JestNumer(slowa[slowa.Length - 2]))
            {
                ulica = Implode(slowa, slowa.Length - 1);
                budynek = slowa[slowa.Length - 1];
                lokal = "";
                return;
            }
            // A single word becomes the building if it is number-like and the street otherwise, so
            // empty input ends as an empty street.
            if (slowa.Length == 1 && JestNumer(slowa[0]))
            {
                ulica = "";
                budynek = slowa[0];
                lokal = "";
                return;
            }
            if (slowa.Length == 1 && !JestNumer(slowa[0]))
            {
                ulica = slowa[0];
                budynek = "";
                lokal = "";
                return;
            }
        }

        public String Ulica
        {
            get
            {
                return this.ulica;
            }
        }

        public String Budynek
        {
            get
            {
                return this.budynek;
            }
        }

        public String Lokal
        {
            get
            {
                return this.lokal;
            }
        }
    }
}
