/*
 * Builds KEDU XML documents from payroll tables and from the Wlasciciel, DaneFirmy and Preferencje
 * settings, and returns the text or writes it to a file. Each public entry point opens a root with
 * OtworzDokument, appends one or more ZUS* documents, closes the root and calls ToString. The
 * monthly declaration must call Create first: it fixes rok and miesiac, resets the shared
 * nrDokumentu counter and loads the owner's amounts into fields that ZUSDRA and ZUSRCA later read.
 * Every document builder pre-increments nrDokumentu for its id_dokumentu, so ids follow call order
 * within one instance.
 */
namespace TalroVia.KadryPlace
{
    using System;
    using System.Data;
    using System.IO;
    using System.Linq;
    using Galnevex.Library;

    /// <summary>
    /// Keeps all per-declaration data in instance fields. The monthly methods overwrite that state
    /// through Create, while the single-contract methods only read settings and advance
    /// nrDokumentu. Two declarations built on one instance at the same time would therefore share
    /// rok, miesiac and the counter.
    /// </summary>
    public class KEDU
    {
        /// <summary>
        /// Period fields, set only by Create. They are read by WarunekWyplatOkresuRozliczeniowego
        /// and by the period element of each monthly document. The single-contract entry points
        /// never set them.
        /// </summary>
        private int rok;
        private int miesiac;
        /// <summary>
        /// Result of DataFunctions.Count over the period's joined WYPLATA rows whose
        /// ID_ZATRUDNIENIE is not 6, plus one when an owner passes the checks in Create. ZUSDRA
        /// writes it as section III p1.
        /// </summary>
        private long liczbaUbezpieczonych;
        /// <summary>
        /// Owner base and contribution amounts. They are read from the Wlasciciel settings when an
        /// owner is present and zeroed otherwise. ZUSDRA adds them to the employee sums, and ZUSRCA
        /// writes them into the owner's own block.
        /// </summary>
        private decimal podstawa;
        private decimal emerytalne;
        private decimal rentowe;
        private decimal chorobowe;
        private decimal wypadkowe;
        private decimal funduszPracy;
        /// <summary>
        /// Raw owner base from settings. Create derives zdrowotnePodstawa2 from it, and ZUSRCA
        /// clamps the field itself to zero when it is negative.
        /// </summary>
        private decimal zdrowotnePodstawa;
        /// <summary>
        /// Derived by Create from zdrowotnePodstawa, rok, miesiac and the Podatek setting. It is
        /// assigned only on the owner path, so the branch without an owner leaves whatever value it
        /// held before.
        /// </summary>
        private decimal zdrowotnePodstawa2;
        private decimal zdrowotne;
        /// <summary>
        /// When Podatek is 2, this chooses whether the owner's E section writes the raw base in
        /// p13, or writes p14 plus the base in p15.
        /// </summary>
        private bool zeszlyRok;
        /// <summary>
        /// Yearly settlement values. Create loads them from settings only when miesiac is 4 and
        /// sets them to zero in every other month. They feed section F of ZUSRCA, and Doplata also
        /// feeds the IX total of ZUSDRA.
        /// </summary>
        private decimal rozliczenieZdrowotnejDochod;
        private decimal rozliczenieZdrowotnejPodstawa;
        private decimal rozliczenieZdrowotnejSkladka;
        private decimal rozliczenieZdrowotnejZaplacone;
        private decimal rozliczenieZdrowotnejDoplata;
        private decimal rozliczenieZdrowotnejZwrot;
        /// <summary>
        /// Counter behind each id_dokumentu. Create resets it to 0 and each builder pre-increments
        /// it, so the first document written after Create gets id 1.
        /// </summary>
        private int nrDokumentu;

        /// <summary>
        /// Returns the SQL filter that restricts WYPLATA rows, aliased W, to the period. For
        /// example, miesiac 4 yields MONTH(W.DATA) = 4. The callers append a condition on
        /// U.ID_ZATRUDNIENIE, so each FROM clause that uses it must alias WYPLATA as W and UMOWA as
        /// U.
        /// </summary>
        private string WarunekWyplatOkresuRozliczeniowego()
        {
            return string.Format("YEAR(W.DATA) = {0} AND MONTH(W.DATA) = {1}", this.rok, this.miesiac);
        }

        /// <summary>
        /// Loads the period and the owner state that ZUSDRA, ZUSRCA and ZUSRSA read. When a
        /// required setting is missing, it shows Controller.Warning and returns early without
        /// signalling the caller. Fields it has not reached yet keep their earlier values, or
        /// defaults on a fresh instance, and the callers go on building documents from them.
        /// </summary>
        public void Create(int rok, int miesiac)
        {
            // Reset first, so the ids of this declaration start at 1 even when the instance has
            // built documents before.
            this.nrDokumentu = 0;
            this.rok = rok;
            this.miesiac = miesiac;
            // Counts the period's payment rows before any check. The owner is added further down
            // only after every owner check passes.
            this.liczbaUbezpieczonych = Galnevex.Library.DataFunctions.Count("WYPLATA W LEFT OUTER JOIN UMOWA U ON U.ID_UMOWA = W.ID_UMOWA", WarunekWyplatOkresuRozliczeniowego() + " AND U.ID_ZATRUDNIENIE <> 6");
            // Checked before the owner test because the short name goes into section II of every
            // document, whether the payer is an owner or a company.
            if (Galnevex.Library.Settings.ReadString("DaneFirmy", "NazwaSkrocona", "").Trim() == "")
            {
                Galnevex.Library.Controller.Warning("Uzupełnij skróconą nazwę firmy w Konfiguracji w zakładce \"Dane firmy\".");
                return;
            }
            // An owner counts as present when both Nazwisko() and Imie() are non-empty, which
            // needs at least two words in NazwiskoImie. The same test chooses the owner layout in
            // every document builder.
            if (this.Nazwisko() != "" && this.Imie() != "")
            {
                // The fallback "051000" is non-empty, so this warning fires only when a stored
                // value is blank or whitespace.
                if (Galnevex.Library.Settings.ReadString("Wlasciciel", "KodUbezpieczenia", "051000").Trim() == "")
                {
                    Galnevex.Library.Controller.Warning("Uzupełnij kod tytułu ubezpieczenia w Konfiguracji w zakładce \"Właściciel\".");
                    return;
                }
                // -1 is the fallback, so this catches an unset Podatek. Past this point Podatek
                // holds a stored value, and the code below branches on 0, 1 and 2 only.
                if (Galnevex.Library.Settings.ReadInt("Wlasciciel", "Podatek", -1L) == -1L)
                {
                    Galnevex.Library.Controller.Warning("Uzupełnij formę opodatkowania właściciela w Konfiguracji w zakładce \"Właściciel\".");
                    return;
                }
                // The owner counts as one more insured person in ZUSDRA section III.
                this.liczbaUbezpieczonych += 1L;
                // Each read passes the constant shown as its fallback. ZdrowotnePodstawa falls
                // back to 0, which the bands below then raise or replace.
                this.podstawa = Galnevex.Library.Settings.ReadDecimal("Wlasciciel", "Podstawa", 4694.40m);
                this.emerytalne = Galnevex.Library.Settings.ReadDecimal("Wlasciciel", "Emerytalne", (decimal)916.35);
                this.rentowe = Galnevex.Library.Settings.ReadDecimal("Wlasciciel", "Rentowe", (decimal)375.55);
                this.chorobowe = Galnevex.Library.Settings.ReadDecimal("Wlasciciel", "Chorobowe", (decimal)115.01);
                this.wypadkowe = Galnevex.Library.Settings.ReadDecimal("Wlasciciel", "Wypadkowe", 78.40m);
                this.funduszPracy = Galnevex.Library.Settings.ReadDecimal("Wlasciciel", "FunduszPracy", (decimal)115.01);
                this.zdrowotnePodstawa = Galnevex.Library.Settings.ReadDecimal("Wlasciciel", "ZdrowotnePodstawa", 0m);
                this.zdrowotne = Galnevex.Library.Settings.ReadDecimal("Wlasciciel", "Zdrowotne", (decimal)524.33);
                this.zeszlyRok = Galnevex.Library.Settings.ReadBool("Wlasciciel", "ZeszlyRok", false);
                // Only in month 4 are the settlement values read. ZUSRCA writes section F only in
                // month 4 as well, so the two checks must stay in step.
                if (this.miesiac == 4)
                {
                    this.rozliczenieZdrowotnejDochod = Galnevex.Library.Settings.ReadDecimal("Wlasciciel", "ZdrowotneRoczneDochod", 0m);
                    this.rozliczenieZdrowotnejPodstawa = Galnevex.Library.Settings.ReadDecimal("Wlasciciel", "ZdrowotneRocznePodstawa", 0m);
                    this.rozliczenieZdrowotnejSkladka = Galnevex.Library.Settings.ReadDecimal("Wlasciciel", "ZdrowotneRoczneSkladka", 0m);
                    this.rozliczenieZdrowotnejZaplacone = Galnevex.Library.Settings.ReadDecimal("Wlasciciel", "ZdrowotneRoczneZaplacone", 0m);
                    this.rozliczenieZdrowotnejDoplata = Galnevex.Library.Settings.ReadDecimal("Wlasciciel", "ZdrowotneRoczneDoplata", 0m);
                    this.rozliczenieZdrowotnejZwrot = Galnevex.Library.Settings.ReadDecimal("Wlasciciel", "ZdrowotneRoczneZwrot", 0m);
                }
                else
                {
                    this.rozliczenieZdrowotnejDochod = 0m;
                    this.rozliczenieZdrowotnejPodstawa = 0m;
                    this.rozliczenieZdrowotnejSkladka = 0m;
                    this.rozliczenieZdrowotnejZaplacone = 0m;
                    this.rozliczenieZdrowotnejDoplata = 0m;
                    this.rozliczenieZdrowotnejZwrot = 0m;
                }
                // Podatek 2: the base is not taken from settings but chosen from three constants
                // per rok, by the band zdrowotnePodstawa falls into. Below 60000 gives the first
                // constant, 60000 to 300000 inclusive the second, and above 300000 the third. For
                // example, a stored base of 80000 gets the middle constant of its rok.
                if (Galnevex.Library.Settings.ReadInt("Wlasciciel", "Podatek", -1L) == 2L)
                {
                    if (rok == 2022)
                    {
                        if (this.zdrowotnePodstawa < 60000)
                        {
                            this.zdrowotnePodstawa2 = (decimal)3732.62;
                        }
                        else if (this.zdrowotnePodstawa >= 60000 && this.zdrowotnePodstawa <= 300000)
                        {
                            this.zdrowotnePodstawa2 = (decimal)6221.04;
                        }
                        else
                        {
                            this.zdrowotnePodstawa2 = (decimal)11197.87;
                        }
                    }
                    else if (rok == 2023)
                    {
                        if (this.zdrowotnePodstawa < 60000)
                        {
                            this.zdrowotnePodstawa2 = (decimal)4179.56;
                        }
                        else if (this.zdrowotnePodstawa >= 60000 && this.zdrowotnePodstawa <= 300000)
                        {
                            this.zdrowotnePodstawa2 = (decimal)6965.94;
                        }
                        else
                        {
                            this.zdrowotnePodstawa2 = (decimal)12538.69;
                        }
                    }
                    else if (rok == 2024)
                    {
                        if (this.zdrowotnePodstawa < 60000)
                        {
                            this.zdrowotnePodstawa2 = (decimal)4660.71;
                        }
                        else if (this.zdrowotnePodstawa >= 60000 && this.zdrowotnePodstawa <= 300000)
                        {
                            this.zdrowotnePodstawa2 = (decimal)7767.85;
                        }
                        else
                        {
                            this.zdrowotnePodstawa2 = (decimal)13982.13;
                        }
                    }
                    else
                    {
                        if (this.zdrowotnePodstawa < 60000)
                        {
                            this.zdrowotnePodstawa2 = (decimal)5129.51;
                        }
                        else if (this.zdrowotnePodstawa >= 60000 && this.zdrowotnePodstawa <= 300000)
                        {
                            this.zdrowotnePodstawa2 = (decimal)8549.18;
                        }
                        else
                        {
                            this.zdrowotnePodstawa2 = (decimal)15388.52;
                        }
                    }
                }
                else
                {
                    // Every other Podatek value starts from the stored base and may raise or
                    // replace it below.
                    this.zdrowotnePodstawa2 = this.zdrowotnePodstawa;
                    // Podatek 0 applies a plain floor. Each band covers its own rok plus January
                    // of the next one, because the conditions pair the following rok with miesiac
                    // 1, so January belongs to the previous band. Example in the final band: a
                    // base of 2000 becomes 3499.50, while 5000 stays 5000.
                    if (Galnevex.Library.Settings.ReadInt("Wlasciciel", "Podatek", -1L) == 0L)
                    {
                        if (rok == 2022 || (rok == 2023 && this.miesiac == 1))
                        {
                            if (this.zdrowotnePodstawa2 < (decimal)3010)
                            {
                                this.zdrowotnePodstawa2 = (decimal)3010;
                            }
                        }
                        else if (rok == 2023 || (rok == 2024 && this.miesiac == 1))
                        {
                            if (this.zdrowotnePodstawa2 < (decimal)3490)
                            {
                                this.zdrowotnePodstawa2 = (decimal)3490;
                            }
                        }
                        else if (rok == 2024 || (rok == 2025 && this.miesiac == 1))
                        {
                            if (this.zdrowotnePodstawa2 < (decimal)4242)
                            {
                                this.zdrowotnePodstawa2 = (decimal)4242;
                            }
                        }
                        else if (this.zdrowotnePodstawa2 < 3499.50m)
                        {
                            this.zdrowotnePodstawa2 = 3499.50m;
                        }
                    }
                    else
                    {
                        if (rok == 2022 || (rok == 2023 && this.miesiac == 1))
                        {
                            if (this.zdrowotnePodstawa2 < (decimal)5510)
                            {
                                this.zdrowotnePodstawa2 = (decimal)3010;
                            }
                        }
                        else if (rok == 2023 || (rok == 2024 && this.miesiac == 1))
                        {
                            if (this.zdrowotnePodstawa2 * (decimal)0.049 < (decimal)314.10)
                            {
                                this.zdrowotnePodstawa2 = (decimal)3490;
                            }
                        }
                        else if (rok == 2024 || (rok == 2025 && this.miesiac == 1))
                        {
                            if (this.zdrowotnePodstawa2 * (decimal)0.049 < (decimal)381.78)
                            {
                                this.zdrowotnePodstawa2 = (decimal)4242;
                            }
                        }
                        else if (this.zdrowotnePodstawa2 * (decimal)0.049 < 314.9550m)
                        {
                            this.zdrowotnePodstawa2 = 3499.50m;
                        }
                    }
                }
            }
            else
            {
                // Without an owner, every owner amount is zeroed so that the ZUSDRA totals contain
                // only employee data. zdrowotnePodstawa, zdrowotnePodstawa2 and zeszlyRok are left
                // unchanged.
                this.podstawa = 0m;
                this.emerytalne = 0m;
                this.rentowe = 0m;
                this.chorobowe = 0m;
                this.wypadkowe = 0m;
                this.funduszPracy = 0m;
                this.zdrowotne = 0m;
                this.rozliczenieZdrowotnejDochod = 0m;
                this.rozliczenieZdrowotnejPodstawa = 0m;
                this.rozliczenieZdrowotnejSkladka = 0m;
                this.rozliczenieZdrowotnejZaplacone = 0m;
                this.rozliczenieZdrowotnejDoplata = 0m;
                this.rozliczenieZdrowotnejZwrot = 0m;
            }
        }

        /// <summary>
        /// Returns NazwiskoImie with every occurrence of Imie() removed, then trimmed. For "AA BB
        /// CC", Imie() is "BB CC", which leaves "AA". Replace removes all occurrences, so "AA AA"
        /// gives Imie "AA" and an empty result, and the owner then counts as absent.
        /// </summary>
        private string Nazwisko()
        {
            string imie = this.Imie();
            string nazwisko = Settings.ReadString("Wlasciciel", "NazwiskoImie", "");
            if (!string.IsNullOrEmpty(imie))
            {
                return (nazwisko.Replace(imie, "")).Trim();
            }
            return nazwisko.Trim();
        }

        /// <summary>
        /// Returns everything after the first space of the trimmed NazwiskoImie, trimmed again.
        /// After Trim a space cannot sit at index 0, so a single word or an empty setting yields
        /// "". Example: "AA BB CC" gives "BB CC".
        /// </summary>
        private string Imie()
        {
            string wynik = Settings.ReadString("Wlasciciel", "NazwiskoImie", "").Trim();
            if (wynik.IndexOf(" ") > 0)
            {
                wynik = wynik.Substring(wynik.IndexOf(" ")).Trim();
                return wynik;
            }
            return "";
        }

        /// <summary>
        /// Keeps only the letters and digits of the stored DowodOsobisty. An empty result makes
        /// every owner payer section leave out p4 and p5.
        /// </summary>
        private string DowodOsobisty()
        {
            return Galnevex.Library.Utils.OnlyNumbersAndLetters(Galnevex.Library.Settings.ReadString("Wlasciciel", "DowodOsobisty", ""));
        }

        /// <summary>
        /// Writes the ZUSDRA document from one aggregated row of the period's payments plus the
        /// owner fields loaded by Create, so it must run after Create. Each amount below combines
        /// column sums with owner fields, and WakacjeSkladkowe decides which positions carry the
        /// owner's social amounts.
        /// </summary>
        private void ZUSDRA(Galnevex.Library.XMLBuilder xml)
        {
            // Only aggregates are selected, so the result is a single row of sums over the
            // period's payments, excluding ID_ZATRUDNIENIE 6.
            DataRow sumy = Galnevex.Library.DataBase.TopSelect("SUM(SKLADKA_UBEZPIECZENIA_EMERYTALNEGO) AS SUMA_SKLADKA_UBEZPIECZENIA_EMERYTALNEGO,SUM(SKLADKA_UBEZPIECZENIA_RENTOWEGO) AS SUMA_SKLADKA_UBEZPIECZENIA_RENTOWEGO,SUM(SKLADKA_UBEZPIECZENIA_CHOROBOWEGO) AS SUMA_SKLADKA_UBEZPIECZENIA_CHOROBOWEGO,SUM(SKLADKA_UBEZPIECZENIA_ZDROWOTNEGO) AS SUMA_SKLADKA_UBEZPIECZENIA_ZDROWOTNEGO,SUM(PRACODAWCA_SKLADKA_EMERYTALNA) AS SUMA_PRACODAWCA_SKLADKA_EMERYTALNA,SUM(PRACODAWCA_SKLADKA_RENTOWA) AS SUMA_PRACODAWCA_SKLADKA_RENTOWA,SUM(PRACODAWCA_SKLADKA_CHOROBOWA) AS SUMA_PRACODAWCA_SKLADKA_CHOROBOWA,SUM(PRACODAWCA_SKLADKA_WYPADKOWA) AS SUMA_PRACODAWCA_SKLADKA_WYPADKOWA,SUM(PRACODAWCA_FP) AS SUMA_PRACODAWCA_FP,SUM(PRACODAWCA_FGSP) AS SUMA_PRACODAWCA_FGSP", "WYPLATA W LEFT OUTER JOIN UMOWA U ON U.ID_UMOWA = W.ID_UMOWA", WarunekWyplatOkresuRozliczeniowego() + " AND U.ID_ZATRUDNIENIE <> 6", "", "");
            // Pre-increment: directly after Create this document gets id 1.
            nrDokumentu++;
            xml.Open("ZUSDRA", "id_dokumentu", nrDokumentu.ToString());
            xml.Open("I");
            // I.p1 is "6" with an owner and "3" without. The same owner test picks the layout of
            // section II below.
            if (this.Nazwisko() != "" && this.Imie() != "")
            {
                xml.Add("p1", "6");
            }
            else
            {
                xml.Add("p1", "3");
            }
            xml.Open("p2");
            xml.Add("p1", "01");
            // Zero-pads the month by hand: miesiac 4 gives "-04" and 11 gives "-11". ZUSRCA builds
            // the same text through IntToStringLeadingZeros.
            if (this.miesiac < 10)
            {
                xml.Add("p2", this.rok.ToString() + "-0" + this.miesiac.ToString());
            }
            else
            {
                xml.Add("p2", this.rok.ToString() + "-" + this.miesiac.ToString());
            }
            xml.Close("p2");
            xml.Close("I");
            xml.Open("II");
            // With an owner, the payer is identified by the owner's NIP, PESEL, optional identity
            // document, name and birth date. Without one, only the company NIP, REGON and short
            // name go out.
            if (this.Nazwisko() != "" && this.Imie() != "")
            {
                xml.Add("p1", Galnevex.Library.Utils.OnlyNumbers(Settings.ReadString("Wlasciciel", "NIP", "")));
                xml.Add("p2", Settings.ReadString("DaneFirmy", "REGON", ""));
                xml.Add("p3", Settings.ReadString("Wlasciciel", "PESEL", ""));
                if (DowodOsobisty() != "")
                {
                    xml.Add("p4", "1");
                    xml.Add("p5", DowodOsobisty());
                }
                xml.Add("p6", Utils.Substring(Settings.ReadString("DaneFirmy", "NazwaSkrocona", ""), 31));
                xml.Add("p7", Nazwisko());
                xml.Add("p8", Imie());
                xml.Add("p9", Utils.ToDateString(Settings.ReadDate("Wlasciciel", "DataUrodzenia", new DateTime(1980, 1, 1))));
            }
            else
            {
                xml.Add("p1", Galnevex.Library.Utils.OnlyNumbers(Galnevex.Library.Settings.ReadString("DaneFirmy", "NIP", "")));
                xml.Add("p2", Galnevex.Library.Settings.ReadString("DaneFirmy", "REGON", ""));
                xml.Add("p6", Galnevex.Library.Utils.Substring(Settings.ReadString("DaneFirmy", "NazwaSkrocona", ""), 31));
            }
            xml.Close("II");
            xml.Open("III");
            xml.Add("p1", this.liczbaUbezpieczonych);
            // With the standard preference on, a fixed 1.6700 is written. Otherwise the Wypadkowe
            // preference is stored as a fraction and scaled by 100, so 0.0167 becomes 1.67.
            if (Galnevex.Library.Settings.ReadBool("Preferencje", "StandardowyProcentUbWypadkowe", true))
            {
                xml.AddDecimal("p3", 1.6700m);
            }
            else
            {
                xml.AddDecimal("p3", Galnevex.Library.Settings.ReadDecimal("Preferencje", "Wypadkowe", 0.0167m) * 100);
            }
            xml.Close("III");
            // Under WakacjeSkladkowe, p1–p3 and p19–p21 still include the owner amounts. The
            // owner's pension and disability parts move from p4–p6 to p10–p12, and the owner's
            // sickness and accident parts move into p28–p30. p37 here adds only the seven column
            // sums.
            if (Galnevex.Library.Settings.ReadBool("Wlasciciel", "WakacjeSkladkowe", false))
            {
                xml.Open("IV");
                xml.AddDecimal("p1", Galnevex.Library.Utils.ToDecimal(sumy["SUMA_SKLADKA_UBEZPIECZENIA_EMERYTALNEGO"]) + Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_SKLADKA_EMERYTALNA"]) + this.emerytalne);
                xml.AddDecimal("p2", Galnevex.Library.Utils.ToDecimal(sumy["SUMA_SKLADKA_UBEZPIECZENIA_RENTOWEGO"]) + Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_SKLADKA_RENTOWA"]) + this.rentowe);
                xml.AddDecimal("p3", Galnevex.Library.Utils.ToDecimal(sumy["SUMA_SKLADKA_UBEZPIECZENIA_EMERYTALNEGO"]) + Galnevex.Library.Utils.ToDecimal(sumy["SUMA_SKLADKA_UBEZPIECZENIA_RENTOWEGO"]) + Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_SKLADKA_EMERYTALNA"]) + Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_SKLADKA_RENTOWA"]) + (this.emerytalne + this.rentowe));
                xml.AddDecimal("p4", Galnevex.Library.Utils.ToDecimal(sumy["SUMA_SKLADKA_UBEZPIECZENIA_EMERYTALNEGO"]));
                xml.AddDecimal("p5", Galnevex.Library.Utils.ToDecimal(sumy["SUMA_SKLADKA_UBEZPIECZENIA_RENTOWEGO"]));
                xml.AddDecimal("p6", Galnevex.Library.Utils.ToDecimal(sumy["SUMA_SKLADKA_UBEZPIECZENIA_EMERYTALNEGO"]) + Galnevex.Library.Utils.ToDecimal(sumy["SUMA_SKLADKA_UBEZPIECZENIA_RENTOWEGO"]));
                xml.AddDecimal("p7", Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_SKLADKA_EMERYTALNA"]));
                xml.AddDecimal("p8", Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_SKLADKA_RENTOWA"]));
                xml.AddDecimal("p9", Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_SKLADKA_EMERYTALNA"]) + Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_SKLADKA_RENTOWA"]));
                xml.AddDecimal("p10", this.emerytalne);
                xml.AddDecimal("p11", this.rentowe);
                xml.AddDecimal("p12", (this.emerytalne + this.rentowe));
                xml.AddDecimal("p13", 0.00m);
                xml.AddDecimal("p14", 0.00m);
                xml.AddDecimal("p15", 0.00m);
                xml.AddDecimal("p16", 0.00m);
                xml.AddDecimal("p17", 0.00m);
                xml.AddDecimal("p18", 0.00m);
                xml.AddDecimal("p19", Galnevex.Library.Utils.ToDecimal(sumy["SUMA_SKLADKA_UBEZPIECZENIA_CHOROBOWEGO"]) + Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_SKLADKA_CHOROBOWA"]) + this.chorobowe);
                xml.AddDecimal("p20", Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_SKLADKA_WYPADKOWA"]) + this.wypadkowe);
                xml.AddDecimal("p21", Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_SKLADKA_WYPADKOWA"]) + Galnevex.Library.Utils.ToDecimal(sumy["SUMA_SKLADKA_UBEZPIECZENIA_CHOROBOWEGO"]) + Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_SKLADKA_CHOROBOWA"]) + (this.chorobowe + this.wypadkowe));
                xml.AddDecimal("p22", Galnevex.Library.Utils.ToDecimal(sumy["SUMA_SKLADKA_UBEZPIECZENIA_CHOROBOWEGO"]));
                xml.AddDecimal("p23", 0.00m);
                xml.AddDecimal("p24", Galnevex.Library.Utils.ToDecimal(sumy["SUMA_SKLADKA_UBEZPIECZENIA_CHOROBOWEGO"]));
                xml.AddDecimal("p25", 0.00m);
                xml.AddDecimal("p26", Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_SKLADKA_WYPADKOWA"]));
                xml.AddDecimal("p27", Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_SKLADKA_WYPADKOWA"]));
                xml.AddDecimal("p28", Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_SKLADKA_CHOROBOWA"]) + Galnevex.Library.Utils.ToDecimal(this.chorobowe));
                xml.AddDecimal("p29", Galnevex.Library.Utils.ToDecimal(this.wypadkowe));
                xml.AddDecimal("p30", Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_SKLADKA_CHOROBOWA"]) + Galnevex.Library.Utils.ToDecimal(this.chorobowe + this.wypadkowe));
                xml.AddDecimal("p31", 0.00m);
                xml.AddDecimal("p32", 0.00m);
                xml.AddDecimal("p33", 0.00m);
                xml.AddDecimal("p34", 0.00m);
                xml.AddDecimal("p35", 0.00m);
                xml.AddDecimal("p36", 0.00m);
                xml.AddDecimal("p37", Galnevex.Library.Utils.ToDecimal(sumy["SUMA_SKLADKA_UBEZPIECZENIA_EMERYTALNEGO"]) + Galnevex.Library.Utils.ToDecimal(sumy["SUMA_SKLADKA_UBEZPIECZENIA_RENTOWEGO"]) + Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_SKLADKA_EMERYTALNA"]) + Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_SKLADKA_RENTOWA"]) + Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_SKLADKA_WYPADKOWA"]) + Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_SKLADKA_CHOROBOWA"]) + Galnevex.Library.Utils.ToDecimal(sumy["SUMA_SKLADKA_UBEZPIECZENIA_CHOROBOWEGO"]));
                xml.Close("IV");
            }
            else
            {
                // Without WakacjeSkladkowe, the owner amounts are folded into the per-risk totals
                // p4–p6 and p22–p24, and p10–p12 and p28–p30 stay zero. p37 adds all four owner
                // social amounts to the seven column sums.
                xml.Open("IV");
                xml.AddDecimal("p1", Galnevex.Library.Utils.ToDecimal(sumy["SUMA_SKLADKA_UBEZPIECZENIA_EMERYTALNEGO"]) + Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_SKLADKA_EMERYTALNA"]) + this.emerytalne);
                xml.AddDecimal("p2", Galnevex.Library.Utils.ToDecimal(sumy["SUMA_SKLADKA_UBEZPIECZENIA_RENTOWEGO"]) + Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_SKLADKA_RENTOWA"]) + this.rentowe);
                xml.AddDecimal("p3", Galnevex.Library.Utils.ToDecimal(sumy["SUMA_SKLADKA_UBEZPIECZENIA_EMERYTALNEGO"]) + Galnevex.Library.Utils.ToDecimal(sumy["SUMA_SKLADKA_UBEZPIECZENIA_RENTOWEGO"]) + Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_SKLADKA_EMERYTALNA"]) + Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_SKLADKA_RENTOWA"]) + (this.emerytalne + this.rentowe));
                xml.AddDecimal("p4", Galnevex.Library.Utils.ToDecimal(sumy["SUMA_SKLADKA_UBEZPIECZENIA_EMERYTALNEGO"]) + this.emerytalne);
                xml.AddDecimal("p5", Galnevex.Library.Utils.ToDecimal(sumy["SUMA_SKLADKA_UBEZPIECZENIA_RENTOWEGO"]) + this.rentowe);
                xml.AddDecimal("p6", Galnevex.Library.Utils.ToDecimal(sumy["SUMA_SKLADKA_UBEZPIECZENIA_EMERYTALNEGO"]) + Galnevex.Library.Utils.ToDecimal(sumy["SUMA_SKLADKA_UBEZPIECZENIA_RENTOWEGO"]) + (this.emerytalne + this.rentowe));
                xml.AddDecimal("p7", Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_SKLADKA_EMERYTALNA"]));
                xml.AddDecimal("p8", Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_SKLADKA_RENTOWA"]));
                xml.AddDecimal("p9", Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_SKLADKA_EMERYTALNA"]) + Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_SKLADKA_RENTOWA"]));
                xml.AddDecimal("p10", 0.00m);
                xml.AddDecimal("p11", 0.00m);
                xml.AddDecimal("p12", 0.00m);
                xml.AddDecimal("p13", 0.00m);
                xml.AddDecimal("p14", 0.00m);
                xml.AddDecimal("p15", 0.00m);
                xml.AddDecimal("p16", 0.00m);
                xml.AddDecimal("p17", 0.00m);
                xml.AddDecimal("p18", 0.00m);
                xml.AddDecimal("p19", Galnevex.Library.Utils.ToDecimal(sumy["SUMA_SKLADKA_UBEZPIECZENIA_CHOROBOWEGO"]) + Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_SKLADKA_CHOROBOWA"]) + this.chorobowe);
                xml.AddDecimal("p20", Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_SKLADKA_WYPADKOWA"]) + this.wypadkowe);
                xml.AddDecimal("p21", Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_SKLADKA_WYPADKOWA"]) + Galnevex.Library.Utils.ToDecimal(sumy["SUMA_SKLADKA_UBEZPIECZENIA_CHOROBOWEGO"]) + Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_SKLADKA_CHOROBOWA"]) + (this.chorobowe + this.wypadkowe));
                xml.AddDecimal("p22", Galnevex.Library.Utils.ToDecimal(sumy["SUMA_SKLADKA_UBEZPIECZENIA_CHOROBOWEGO"]) + this.chorobowe);
                xml.AddDecimal("p23", this.wypadkowe);
                xml.AddDecimal("p24", Galnevex.Library.Utils.ToDecimal(sumy["SUMA_SKLADKA_UBEZPIECZENIA_CHOROBOWEGO"]) + Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_SKLADKA_CHOROBOWA"]) + this.chorobowe + this.wypadkowe);
                xml.AddDecimal("p25", 0.00m);
                xml.AddDecimal("p26", Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_SKLADKA_WYPADKOWA"]));
                xml.AddDecimal("p27", Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_SKLADKA_WYPADKOWA"]));
                xml.AddDecimal("p28", 0.00m);
                xml.AddDecimal("p29", 0.00m);
                xml.AddDecimal("p30", 0.00m);
                xml.AddDecimal("p31", 0.00m);
                xml.AddDecimal("p32", 0.00m);
                xml.AddDecimal("p33", 0.00m);
                xml.AddDecimal("p34", 0.00m);
                xml.AddDecimal("p35", 0.00m);
                xml.AddDecimal("p36", 0.00m);
                xml.AddDecimal("p37", Galnevex.Library.Utils.ToDecimal(sumy["SUMA_SKLADKA_UBEZPIECZENIA_EMERYTALNEGO"]) + Galnevex.Library.Utils.ToDecimal(sumy["SUMA_SKLADKA_UBEZPIECZENIA_RENTOWEGO"]) + Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_SKLADKA_EMERYTALNA"]) + Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_SKLADKA_RENTOWA"]) + Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_SKLADKA_WYPADKOWA"]) + Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_SKLADKA_CHOROBOWA"]) + Galnevex.Library.Utils.ToDecimal(sumy["SUMA_SKLADKA_UBEZPIECZENIA_CHOROBOWEGO"]) + this.emerytalne + this.rentowe + this.chorobowe + this.wypadkowe);
                xml.Close("IV");
            }
            xml.Open("V");
            xml.AddDecimal("p1", 0.00m);
            xml.AddDecimal("p2", 0.00m);
            xml.AddDecimal("p3", 0.00m);
            xml.AddDecimal("p4", 0.00m);
            xml.AddDecimal("p5", 0.00m);
            xml.Close("V");
            // p2, p5 and p7 each carry the employee health sum plus the owner's zdrowotne. The
            // owner part is added whether or not WakacjeSkladkowe is on.
            xml.Open("VI");
            xml.AddDecimal("p1", 0.00m);
            xml.AddDecimal("p2", Galnevex.Library.Utils.ToDecimal(sumy["SUMA_SKLADKA_UBEZPIECZENIA_ZDROWOTNEGO"]) + this.zdrowotne);
            xml.AddDecimal("p3", 0.00m);
            xml.AddDecimal("p4", 0.00m);
            xml.AddDecimal("p5", Galnevex.Library.Utils.ToDecimal(sumy["SUMA_SKLADKA_UBEZPIECZENIA_ZDROWOTNEGO"]) + this.zdrowotne);
            xml.AddDecimal("p6", 0.00m);
            xml.AddDecimal("p7", Galnevex.Library.Utils.ToDecimal(sumy["SUMA_SKLADKA_UBEZPIECZENIA_ZDROWOTNEGO"]) + this.zdrowotne);
            xml.Close("VI");
            xml.Open("VII");
            // Under WakacjeSkladkowe the owner's funduszPracy is left out of VII. Otherwise it is
            // added to the FP sum in p1 and to the total in p3.
            if (Galnevex.Library.Settings.ReadBool("Wlasciciel", "WakacjeSkladkowe", false))
            {
                xml.AddDecimal("p1", Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_FP"]));
                xml.AddDecimal("p2", Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_FGSP"]));
                xml.AddDecimal("p3", Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_FP"]) + Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_FGSP"]));
            }
            else
            {
                xml.AddDecimal("p1", Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_FP"]) + this.funduszPracy);
                xml.AddDecimal("p2", Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_FGSP"]));
                xml.AddDecimal("p3", Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_FP"]) + this.funduszPracy + Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_FGSP"]));
            }
            xml.Close("VII");
            xml.Open("IX");
            // IX p2 is the overall total. Under WakacjeSkladkowe it includes the owner's zdrowotne
            // and rozliczenieZdrowotnejDoplata but none of the owner's social amounts or
            // funduszPracy. Otherwise it adds every owner amount. Doplata is non-zero only in
            // month 4.
            if (Galnevex.Library.Settings.ReadBool("Wlasciciel", "WakacjeSkladkowe", false))
            {
                xml.AddDecimal("p2", Galnevex.Library.Utils.ToDecimal(sumy["SUMA_SKLADKA_UBEZPIECZENIA_EMERYTALNEGO"]) + Galnevex.Library.Utils.ToDecimal(sumy["SUMA_SKLADKA_UBEZPIECZENIA_RENTOWEGO"]) + Galnevex.Library.Utils.ToDecimal(sumy["SUMA_SKLADKA_UBEZPIECZENIA_ZDROWOTNEGO"]) + Galnevex.Library.Utils.ToDecimal(sumy["SUMA_SKLADKA_UBEZPIECZENIA_CHOROBOWEGO"]) + Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_SKLADKA_EMERYTALNA"]) + Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_SKLADKA_RENTOWA"]) + Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_SKLADKA_WYPADKOWA"]) + Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_FP"]) + Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_FGSP"]) + Galnevex.Library.Utils.ToDecimal(this.zdrowotne) + Galnevex.Library.Utils.ToDecimal(this.rozliczenieZdrowotnejDoplata));
            }
            else
            {
                xml.AddDecimal("p2", Galnevex.Library.Utils.ToDecimal(sumy["SUMA_SKLADKA_UBEZPIECZENIA_EMERYTALNEGO"]) + Galnevex.Library.Utils.ToDecimal(sumy["SUMA_SKLADKA_UBEZPIECZENIA_RENTOWEGO"]) + Galnevex.Library.Utils.ToDecimal(sumy["SUMA_SKLADKA_UBEZPIECZENIA_ZDROWOTNEGO"]) + Galnevex.Library.Utils.ToDecimal(sumy["SUMA_SKLADKA_UBEZPIECZENIA_CHOROBOWEGO"]) + Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_SKLADKA_EMERYTALNA"]) + Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_SKLADKA_RENTOWA"]) + Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_SKLADKA_WYPADKOWA"]) + Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_SKLADKA_CHOROBOWA"]) + Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_FP"]) + Galnevex.Library.Utils.ToDecimal(sumy["SUMA_PRACODAWCA_FGSP"]) + this.emerytalne + this.rentowe + this.chorobowe + this.wypadkowe + this.zdrowotne + this.funduszPracy + this.rozliczenieZdrowotnejDoplata);
            }
            xml.Close("IX");
            xml.Open("XIII");
            // The stamp is DateTime.Now, so two runs on unchanged data still produce different
            // text.
            xml.Add("p1", System.DateTime.Now);
            xml.Close("XIII");
            xml.Close("ZUSDRA");
        }

        /// <summary>
        /// True when the health base or health contribution is non-zero and every social, employer
        /// and PPK column is exactly zero. Each column is made absolute before summing so that
        /// opposite values cannot cancel out: -50 and 50 give 100, not 0.
        /// </summary>
        private bool TylkoZdrowotne(DataRow dane)
        {
            var w_zdrowotne = Math.Abs(Galnevex.Library.Utils.ToDecimal(dane["SUMA_PODSTAWA_NALICZANIA_ZDROWOTNEGO"])) + Math.Abs(Galnevex.Library.Utils.ToDecimal(dane["SUMA_SKLADKA_UBEZPIECZENIA_ZDROWOTNEGO"]));
            var bez_zdrowotne = Math.Abs(Galnevex.Library.Utils.ToDecimal(dane["SUMA_PODSTAWA_NALICZANIA_SPOLECZNEGO"])) + Math.Abs(Galnevex.Library.Utils.ToDecimal(dane["SUMA_SKLADKA_UBEZPIECZENIA_CHOROBOWEGO"])) + Math.Abs(Galnevex.Library.Utils.ToDecimal(dane["SUMA_SKLADKA_UBEZPIECZENIA_EMERYTALNEGO"])) + Math.Abs(Galnevex.Library.Utils.ToDecimal(dane["SUMA_SKLADKA_UBEZPIECZENIA_RENTOWEGO"])) + Math.Abs(Galnevex.Library.Utils.ToDecimal(dane["SUMA_SUMA_UBEZPIECZEN_SPOLECZNYCH"])) + Math.Abs(Galnevex.Library.Utils.ToDecimal(dane["SUMA_PRACODAWCA_SKLADKA_EMERYTALNA"])) + Math.Abs(Galnevex.Library.Utils.ToDecimal(dane["SUMA_PRACODAWCA_SKLADKA_RENTOWA"])) + Math.Abs(Galnevex.Library.Utils.ToDecimal(dane["SUMA_PRACODAWCA_SKLADKA_CHOROBOWA"])) + Math.Abs(Galnevex.Library.Utils.ToDecimal(dane["SUMA_PRACODAWCA_SKLADKA_WYPADKOWA"])) + Math.Abs(Galnevex.Library.Utils.ToDecimal(dane["SUMA_PPK_PRACODAWCA"]));
            return w_zdrowotne > 0 && bez_zdrowotne == 0;
        }

        /// <summary>
        /// Builds ZUSRCA in a separate builder and appends it only when blok is set, that is, when
        /// the first owner block or the employee loop wrote a III block. Blocks are numbered by id
        /// starting at 1. It reads Create's owner fields and clamps zdrowotnePodstawa in place.
        /// nrDokumentu advances before it is known whether the document is kept.
        /// </summary>
        private void ZUSRCA(Galnevex.Library.XMLBuilder xml)
        {
            bool blok = false;
            nrDokumentu++;
            // A separate builder lets the whole document be dropped when no qualifying block was
            // written.
            Galnevex.Library.XMLBuilder ZUSRCA = new Galnevex.Library.XMLBuilder();
            ZUSRCA.Open("ZUSRCA", "id_dokumentu", nrDokumentu.ToString());
            ZUSRCA.Open("I");
            ZUSRCA.Open("p1");
            ZUSRCA.Add("p1", "01");
            ZUSRCA.Add("p2", this.rok.ToString() + "-" + Galnevex.Library.Utils.IntToStringLeadingZeros(this.miesiac, 2));
            ZUSRCA.Close("p1");
            ZUSRCA.Close("I");
            ZUSRCA.Open("II");
            if (Nazwisko() != "" && Imie() != "")
            {
                ZUSRCA.Add("p1", Utils.OnlyNumbers(Settings.ReadString("Wlasciciel", "NIP", "")));
                ZUSRCA.Add("p2", Settings.ReadString("DaneFirmy", "REGON", ""));
                ZUSRCA.Add("p3", Settings.ReadString("Wlasciciel", "PESEL", ""));
                if (DowodOsobisty() != "")
                {
                    ZUSRCA.Add("p4", "1");
                    ZUSRCA.Add("p5", DowodOsobisty());
                }
                ZUSRCA.Add("p6", Utils.Substring(Settings.ReadString("DaneFirmy", "NazwaSkrocona", ""), 31));
                ZUSRCA.Add("p7", Nazwisko());
                ZUSRCA.Add("p8", Imie());
                ZUSRCA.Add("p9", Utils.ToDateString(Settings.ReadDate("Wlasciciel", "DataUrodzenia", new DateTime(1980, 1, 1))));
            }
            else
            {
                ZUSRCA.Add("p1", Utils.OnlyNumbers(Settings.ReadString("DaneFirmy", "NIP", "")));
                ZUSRCA.Add("p2", Settings.ReadString("DaneFirmy", "REGON", ""));
                ZUSRCA.Add("p6", Utils.Substring(Settings.ReadString("DaneFirmy", "NazwaSkrocona", ""), 31));
            }
            ZUSRCA.Close("II");
            int id = 0;
            // The first III block is the owner's, identified by PESEL with type "P". It uses the
            // same owner test as the payer section.
            if (Nazwisko() != "" && Imie() != "")
            {
                blok = true;
                id++;
                ZUSRCA.Open("III", "id_bloku", id.ToString());
                ZUSRCA.Open("A");
                ZUSRCA.Add("p1", Nazwisko());
                ZUSRCA.Add("p2", Imie());
                ZUSRCA.Add("p3", "P");
                ZUSRCA.Add("p4", Settings.ReadString("Wlasciciel", "PESEL", ""));
                ZUSRCA.Close("A");
                ZUSRCA.Open("B");
                ZUSRCA.Open("p1");
                var w_kod_ubezpieczenia = Utils.OnlyNumbers(Settings.ReadString("Wlasciciel", "KodUbezpieczenia", "051000"));
                // Under WakacjeSkladkowe the owner's code is remapped: "059000" and "059200"
                // become "059400", "057000" becomes "057400", and any other code, the fallback
                // included, becomes "051400". The second owner block below writes the code
                // unmapped.
                if (Settings.ReadBool("Wlasciciel", "WakacjeSkladkowe", false))
                {
                    if (w_kod_ubezpieczenia == "059000" || w_kod_ubezpieczenia == "059200")
                    { w_kod_ubezpieczenia = "059400"; }
                    else
                    if (w_kod_ubezpieczenia == "057000")
                    { w_kod_ubezpieczenia = "057400"; }
                    else
                    { w_kod_ubezpieczenia = "051400"; }
                }
                // The six-digit code is split 4+1+1 into p1, p2 and p3. For example, "051000"
                // gives "0510", "0" and "0".
                ZUSRCA.Add("p1", Utils.Substring(w_kod_ubezpieczenia, 0, 4));
                ZUSRCA.Add("p2", Utils.Substring(w_kod_ubezpieczenia, 4, 1));
                ZUSRCA.Add("p3", Utils.Substring(w_kod_ubezpieczenia, 5, 1));
                ZUSRCA.Close("p1");
                ZUSRCA.AddDecimal("p4", this.podstawa);
                // The sickness base p5 is the owner base only when chorobowe is positive. A zero
                // chorobowe leaves 0.00 in p5.
                if (this.chorobowe > 0)
                {
                    ZUSRCA.AddDecimal("p5", this.podstawa);
                }
                else
                {
                    ZUSRCA.AddDecimal("p5", 0.00m);
                }
                ZUSRCA.AddDecimal("p6", this.podstawa);
                // The four owner amounts go to p7–p10 normally and to p15–p18 under
                // WakacjeSkladkowe. p29 totals them in both cases.
                if (!Settings.ReadBool("Wlasciciel", "WakacjeSkladkowe", false))
                {
                    ZUSRCA.AddDecimal("p7", this.emerytalne);
                    ZUSRCA.AddDecimal("p8", this.rentowe);
                    ZUSRCA.AddDecimal("p9", this.chorobowe);
                    ZUSRCA.AddDecimal("p10", this.wypadkowe);
                }
                else
                {
                    ZUSRCA.AddDecimal("p7", 0.00m);
                    ZUSRCA.AddDecimal("p8", 0.00m);
                    ZUSRCA.AddDecimal("p9", 0.00m);
                    ZUSRCA.AddDecimal("p10", 0.00m);
                }
                ZUSRCA.AddDecimal("p11", 0.00m);
                ZUSRCA.AddDecimal("p12", 0.00m);
                ZUSRCA.AddDecimal("p13", 0.00m);
                ZUSRCA.AddDecimal("p14", 0.00m);
                if (Settings.ReadBool("Wlasciciel", "WakacjeSkladkowe", false))
                {
                    ZUSRCA.AddDecimal("p15", this.emerytalne);
                    ZUSRCA.AddDecimal("p16", this.rentowe);
                    ZUSRCA.AddDecimal("p17", this.chorobowe);
                    ZUSRCA.AddDecimal("p18", this.wypadkowe);
                }
                else
                {
                    ZUSRCA.AddDecimal("p15", 0.00m);
                    ZUSRCA.AddDecimal("p16", 0.00m);
                    ZUSRCA.AddDecimal("p17", 0.00m);
                    ZUSRCA.AddDecimal("p18", 0.00m);
                }
                ZUSRCA.AddDecimal("p19", 0.00m);
                ZUSRCA.AddDecimal("p20", 0.00m);
                ZUSRCA.AddDecimal("p21", 0.00m);
                ZUSRCA.AddDecimal("p22", 0.00m);
                ZUSRCA.AddDecimal("p23", 0.00m);
                ZUSRCA.AddDecimal("p24", 0.00m);
                ZUSRCA.AddDecimal("p25", 0.00m);
                ZUSRCA.AddDecimal("p26", 0.00m);
                ZUSRCA.AddDecimal("p27", 0.00m);
                ZUSRCA.AddDecimal("p28", 0.00m);
                ZUSRCA.AddDecimal("p29", this.emerytalne + this.rentowe + this.chorobowe + this.wypadkowe);
                ZUSRCA.Close("B");
                ZUSRCA.Open("C");
                // Under WakacjeSkladkowe this C carries no health data. The health base and amount
                // appear in the second owner block instead.
                if (Settings.ReadBool("Wlasciciel", "WakacjeSkladkowe", false))
                {
                    ZUSRCA.AddDecimal("p1", 0.00m);
                    ZUSRCA.AddDecimal("p2", 0.00m);
                    ZUSRCA.AddDecimal("p3", 0.00m);
                    ZUSRCA.AddDecimal("p4", 0.00m);
                    ZUSRCA.AddDecimal("p5", 0.00m);
                }
                else
                {
                    // p1 is the derived zdrowotnePodstawa2, not the raw stored base.
                    ZUSRCA.AddDecimal("p1", this.zdrowotnePodstawa2);
                    ZUSRCA.AddDecimal("p2", 0.00m);
                    ZUSRCA.AddDecimal("p3", 0.00m);
                    ZUSRCA.AddDecimal("p4", this.zdrowotne);
                    ZUSRCA.AddDecimal("p5", 0.00m);
                }
                ZUSRCA.Close("C");
                // Written here only without WakacjeSkladkowe. With it on, the second owner block
                // writes E, so a configured owner gets exactly one E either way.
                if (!Settings.ReadBool("Wlasciciel", "WakacjeSkladkowe", false))
                {
                    ZUSRCA.Open("E");
                    // Clamps the field itself rather than a copy, so the second owner block also
                    // sees 0, and the value stays 0 until Create reads it again.
                    if (this.zdrowotnePodstawa < 0)
                    {
                        this.zdrowotnePodstawa = 0;
                    }
                    // Podatek selects which group of E fields is filled: 0 uses p1–p4, 1 uses
                    // p5–p8, and 2 uses p12–p17. p3, p7 and p16 carry the derived base, and p2, p6
                    // and p13 or p15 carry the raw one.
                    if (Settings.ReadInt("Wlasciciel", "Podatek", -1L) == 0L)
                    {
                        ZUSRCA.Add("p1", "true");
                        ZUSRCA.AddDecimal("p2", this.zdrowotnePodstawa);
                        ZUSRCA.AddDecimal("p3", this.zdrowotnePodstawa2);
                        ZUSRCA.AddDecimal("p4", this.zdrowotne);
                    }
                    else
                    {
                        if (Settings.ReadInt("Wlasciciel", "Podatek", -1L) == 1L)
                        {
                            ZUSRCA.Add("p5", "true");
                            ZUSRCA.AddDecimal("p6", this.zdrowotnePodstawa);
                            ZUSRCA.AddDecimal("p7", this.zdrowotnePodstawa2);
                            ZUSRCA.AddDecimal("p8", this.zdrowotne);
                        }
                        else
                        {
                            if (Settings.ReadInt("Wlasciciel", "Podatek", -1L) == 2L)
                            {
                                ZUSRCA.Add("p12", "true");
                                // When zeszlyRok is set, the raw base moves from p13 to p15, with
                                // p14 marking the choice.
                                if (this.zeszlyRok)
                                {
                                    ZUSRCA.Add("p14", "true");
                                    ZUSRCA.AddDecimal("p15", this.zdrowotnePodstawa);
                                }
                                else
                                {
                                    ZUSRCA.AddDecimal("p13", this.zdrowotnePodstawa);
                                }
                                ZUSRCA.AddDecimal("p16", this.zdrowotnePodstawa2);
                                ZUSRCA.AddDecimal("p17", this.zdrowotne);
                            }
                        }
                    }
                    ZUSRCA.Close("E");
                }
                // Section F appears only in month 4, the month in which Create loads the
                // settlement fields. p1 is rok minus 1, the year being settled.
                if (this.miesiac == 4)
                {
                    ZUSRCA.Open("F");
                    ZUSRCA.Add("p1", this.rok - 1);
                    // Podatek 0 fills p4–p11, any other value below 2 fills p12–p18, and 2 or more
                    // fills p19–p25. Doplata and Zwrot are written only when positive, so a
                    // negative stored value becomes 0. p26 and p27 repeat them after the group.
                    if (Settings.ReadInt("Wlasciciel", "Podatek", -1L) < 2L)
                    {
                        if (Settings.ReadInt("Wlasciciel", "Podatek", -1L) == 0L)
                        {
                            ZUSRCA.Add("p4", true);
                            ZUSRCA.AddDecimal("p5", this.rozliczenieZdrowotnejDochod);
                            ZUSRCA.AddDecimal("p7", this.rozliczenieZdrowotnejPodstawa);
                            ZUSRCA.AddDecimal("p8", this.rozliczenieZdrowotnejSkladka);
                            ZUSRCA.AddDecimal("p9", this.rozliczenieZdrowotnejZaplacone);
                            if (this.rozliczenieZdrowotnejDoplata > 0)
                            {
                                ZUSRCA.AddDecimal("p10", this.rozliczenieZdrowotnejDoplata);
                            }
                            else
                            {
                                ZUSRCA.AddDecimal("p10", 0m);
                            }
                            if (this.rozliczenieZdrowotnejZwrot > 0)
                            {
                                ZUSRCA.AddDecimal("p11", this.rozliczenieZdrowotnejZwrot);
                            }
                            else
                            {
                                ZUSRCA.AddDecimal("p11", 0m);
                            }
                        }
                        else
                        {
                            ZUSRCA.Add("p12", true);
                            ZUSRCA.AddDecimal("p13", this.rozliczenieZdrowotnejDochod);
                            ZUSRCA.AddDecimal("p14", this.rozliczenieZdrowotnejPodstawa);
                            ZUSRCA.AddDecimal("p15", this.rozliczenieZdrowotnejSkladka);
                            ZUSRCA.AddDecimal("p16", this.rozliczenieZdrowotnejZaplacone);
                            if (this.rozliczenieZdrowotnejDoplata > 0)
                            {
                                ZUSRCA.AddDecimal("p17", this.rozliczenieZdrowotnejDoplata);
                            }
                            else
                            {
                                ZUSRCA.AddDecimal("p17", 0m);
                            }
                            if (this.rozliczenieZdrowotnejZwrot > 0)
                            {
                                ZUSRCA.AddDecimal("p18", this.rozliczenieZdrowotnejZwrot);
                            }
                            else
                            {
                                ZUSRCA.AddDecimal("p18", 0m);
                            }
                        }
                    }
                    else
                    {
                        ZUSRCA.Add("p19", true);
                        ZUSRCA.AddDecimal("p20", this.rozliczenieZdrowotnejDochod);
                        ZUSRCA.AddDecimal("p21", this.rozliczenieZdrowotnejPodstawa);
                        ZUSRCA.AddDecimal("p22", this.rozliczenieZdrowotnejSkladka);
                        ZUSRCA.AddDecimal("p23", this.rozliczenieZdrowotnejZaplacone);
                        if (this.rozliczenieZdrowotnejDoplata > 0)
                        {
                            ZUSRCA.AddDecimal("p24", this.rozliczenieZdrowotnejDoplata);
                        }
                        else
                        {
                            ZUSRCA.AddDecimal("p24", 0m);
                        }
                        if (this.rozliczenieZdrowotnejZwrot > 0)
                        {
                            ZUSRCA.AddDecimal("p25", this.rozliczenieZdrowotnejZwrot);
                        }
                        else
                        {
                            ZUSRCA.AddDecimal("p25", 0m);
                        }
                    }
                    if (this.rozliczenieZdrowotnejDoplata > 0)
                    {
                        ZUSRCA.AddDecimal("p26", this.rozliczenieZdrowotnejDoplata);
                    }
                    else
                    {
                        ZUSRCA.AddDecimal("p26", 0m);
                    }
                    if (this.rozliczenieZdrowotnejZwrot > 0)
                    {
                        ZUSRCA.AddDecimal("p27", this.rozliczenieZdrowotnejZwrot);
                    }
                    else
                    {
                        ZUSRCA.AddDecimal("p27", 0m);
                    }
                    ZUSRCA.Close("F");
                }
                ZUSRCA.Close("III");
            }
            // A second owner III block is written whenever WakacjeSkladkowe is on. Its condition
            // omits the owner test, so its name fields may be empty. It carries the unmapped code
            // with no amounts in B, health data in C and E, and F in month 4. It does not set
            // blok.
            if (Settings.ReadBool("Wlasciciel", "WakacjeSkladkowe", false))
            {
                // id continues from the first owner block, so with both present their ids are 1
                // and 2.
                id++;
                ZUSRCA.Open("III", "id_bloku", id.ToString());
                ZUSRCA.Open("A");
                ZUSRCA.Add("p1", Nazwisko());
                ZUSRCA.Add("p2", Imie());
                ZUSRCA.Add("p3", "P");
                ZUSRCA.Add("p4", Settings.ReadString("Wlasciciel", "PESEL", ""));
                ZUSRCA.Close("A");
                ZUSRCA.Open("B");
                ZUSRCA.Open("p1");
                var w_kod_ubezpieczenia = Utils.OnlyNumbers(Settings.ReadString("Wlasciciel", "KodUbezpieczenia", "051000"));
                ZUSRCA.Add("p1", Utils.Substring(w_kod_ubezpieczenia, 0, 4));
                ZUSRCA.Add("p2", Utils.Substring(w_kod_ubezpieczenia, 4, 1));
                ZUSRCA.Add("p3", Utils.Substring(w_kod_ubezpieczenia, 5, 1));
                ZUSRCA.Close("p1");
                ZUSRCA.Close("B");
                ZUSRCA.Open("C");
                ZUSRCA.AddDecimal("p1", this.zdrowotnePodstawa2);
                ZUSRCA.AddDecimal("p2", 0.00m);
                ZUSRCA.AddDecimal("p3", 0.00m);
                ZUSRCA.AddDecimal("p4", this.zdrowotne);
                ZUSRCA.AddDecimal("p5", 0.00m);
                ZUSRCA.Close("C");
                ZUSRCA.Open("E");
                // Same clamp as in the first block. It is needed here because the first block
                // skips its E, and with it that clamp, under WakacjeSkladkowe.
                if (this.zdrowotnePodstawa < 0)
                {
                    this.zdrowotnePodstawa = 0;
                }
                if (Settings.ReadInt("Wlasciciel", "Podatek", -1L) == 0L)
                {
                    ZUSRCA.Add("p1", "true");
                    ZUSRCA.AddDecimal("p2", this.zdrowotnePodstawa);
                    ZUSRCA.AddDecimal("p3", this.zdrowotnePodstawa2);
                    ZUSRCA.AddDecimal("p4", this.zdrowotne);
                }
                else
                {
                    if (Settings.ReadInt("Wlasciciel", "Podatek", -1L) == 1L)
                    {
                        ZUSRCA.Add("p5", "true");
                        ZUSRCA.AddDecimal("p6", this.zdrowotnePodstawa);
                        ZUSRCA.AddDecimal("p7", this.zdrowotnePodstawa2);
                        ZUSRCA.AddDecimal("p8", this.zdrowotne);
                    }
                    else
                    {
                        if (Settings.ReadInt("Wlasciciel", "Podatek", -1L) == 2L)
                        {
                            ZUSRCA.Add("p12", "true");
                            if (this.zeszlyRok)
                            {
                                ZUSRCA.Add("p14", "true");
                                ZUSRCA.AddDecimal("p15", this.zdrowotnePodstawa);
                            }
                            else
                            {
                                ZUSRCA.AddDecimal("p13", this.zdrowotnePodstawa);
                            }
                            ZUSRCA.AddDecimal("p16", this.zdrowotnePodstawa2);
                            ZUSRCA.AddDecimal("p17", this.zdrowotne);
                        }
                    }
                }
                ZUSRCA.Close("E");
                if (this.miesiac == 4)
                {
                    ZUSRCA.Open("F");
                    ZUSRCA.Add("p1", this.rok - 1);
                    if (Settings.ReadInt("Wlasciciel", "Podatek", -1L) < 2L)
                    {
                        if (Settings.ReadInt("Wlasciciel", "Podatek", -1L) == 0L)
                        {
                            ZUSRCA.Add("p4", true);
                            ZUSRCA.AddDecimal("p5", this.rozliczenieZdrowotnejDochod);
                            ZUSRCA.AddDecimal("p7", this.rozliczenieZdrowotnejPodstawa);
                            ZUSRCA.AddDecimal("p8", this.rozliczenieZdrowotnejSkladka);
                            ZUSRCA.AddDecimal("p9", this.rozliczenieZdrowotnejZaplacone);
                            if (this.rozliczenieZdrowotnejDoplata > 0)
                            {
                                ZUSRCA.AddDecimal("p10", this.rozliczenieZdrowotnejDoplata);
                            }
                            else
                            {
                                ZUSRCA.AddDecimal("p10", 0m);
                            }
                            if (this.rozliczenieZdrowotnejZwrot > 0)
                            {
                                ZUSRCA.AddDecimal("p11", this.rozliczenieZdrowotnejZwrot);
                            }
                            else
                            {
                                ZUSRCA.AddDecimal("p11", 0m);
                            }
                        }
                        else
                        {
                            ZUSRCA.Add("p12", true);
                            ZUSRCA.AddDecimal("p13", this.rozliczenieZdrowotnejDochod);
                            ZUSRCA.AddDecimal("p14", this.rozliczenieZdrowotnejPodstawa);
                            ZUSRCA.AddDecimal("p15", this.rozliczenieZdrowotnejSkladka);
                            ZUSRCA.AddDecimal("p16", this.rozliczenieZdrowotnejZaplacone);
                            if (this.rozliczenieZdrowotnejDoplata > 0)
                            {
                                ZUSRCA.AddDecimal("p17", this.rozliczenieZdrowotnejDoplata);
                            }
                            else
                            {
                                ZUSRCA.AddDecimal("p17", 0m);
                            }
                            if (this.rozliczenieZdrowotnejZwrot > 0)
                            {
                                ZUSRCA.AddDecimal("p18", this.rozliczenieZdrowotnejZwrot);
                            }
                            else
                            {
                                ZUSRCA.AddDecimal("p18", 0m);
                            }
                        }
                    }
                    else
                    {
                        ZUSRCA.Add("p19", true);
                        ZUSRCA.AddDecimal("p20", this.rozliczenieZdrowotnejDochod);
                        ZUSRCA.AddDecimal("p21", this.rozliczenieZdrowotnejPodstawa);
                        ZUSRCA.AddDecimal("p22", this.rozliczenieZdrowotnejSkladka);
                        ZUSRCA.AddDecimal("p23", this.rozliczenieZdrowotnejZaplacone);
                        if (this.rozliczenieZdrowotnejDoplata > 0)
                        {
                            ZUSRCA.AddDecimal("p24", this.rozliczenieZdrowotnejDoplata);
                        }
                        else
                        {
                            ZUSRCA.AddDecimal("p24", 0m);
                        }
                        if (this.rozliczenieZdrowotnejZwrot > 0)
                        {
                            ZUSRCA.AddDecimal("p25", this.rozliczenieZdrowotnejZwrot);
                        }
                        else
                        {
                            ZUSRCA.AddDecimal("p25", 0m);
                        }
                    }
                    if (this.rozliczenieZdrowotnejDoplata > 0)
                    {
                        ZUSRCA.AddDecimal("p26", this.rozliczenieZdrowotnejDoplata);
                    }
                    else
                    {
                        ZUSRCA.AddDecimal("p26", 0m);
                    }
                    if (this.rozliczenieZdrowotnejZwrot > 0)
                    {
                        ZUSRCA.AddDecimal("p27", this.rozliczenieZdrowotnejZwrot);
                    }
                    else
                    {
                        ZUSRCA.AddDecimal("p27", 0m);
                    }
                    ZUSRCA.Close("F");
                }
                ZUSRCA.Close("III");
            }
            // One III block per group of name, document number, PESEL, code, ETAT and ETAT_PRZEZ,
            // with each column summed over the period's payments. A row qualifies when
            // W.UWZGLEDNIJ_ZDROWOTNE is true or the trimmed code is "012000" or "012001". One
            // person with two codes gets two blocks.
            foreach (System.Data.DataRow dane in Galnevex.Library.DataBase.Select("P.NAZWISKO, P.IMIE, P.NUMER_DOKUMENTU, P.PESEL, U.KOD_UBEZPIECZENIA, U.ETAT, U.ETAT_PRZEZ, SUM(W.PODSTAWA_NALICZANIA_SPOLECZNEGO) AS SUMA_PODSTAWA_NALICZANIA_SPOLECZNEGO, SUM(W.SKLADKA_UBEZPIECZENIA_CHOROBOWEGO) AS SUMA_SKLADKA_UBEZPIECZENIA_CHOROBOWEGO, SUM(W.SKLADKA_UBEZPIECZENIA_EMERYTALNEGO) AS SUMA_SKLADKA_UBEZPIECZENIA_EMERYTALNEGO, SUM(W.SKLADKA_UBEZPIECZENIA_RENTOWEGO) AS SUMA_SKLADKA_UBEZPIECZENIA_RENTOWEGO, SUM(W.SUMA_UBEZPIECZEN_SPOLECZNYCH) AS SUMA_SUMA_UBEZPIECZEN_SPOLECZNYCH, SUM(W.PRACODAWCA_SKLADKA_EMERYTALNA) AS SUMA_PRACODAWCA_SKLADKA_EMERYTALNA, SUM(W.PRACODAWCA_SKLADKA_RENTOWA) AS SUMA_PRACODAWCA_SKLADKA_RENTOWA, SUM(W.PRACODAWCA_SKLADKA_CHOROBOWA) AS SUMA_PRACODAWCA_SKLADKA_CHOROBOWA, SUM(W.PRACODAWCA_SKLADKA_WYPADKOWA) AS SUMA_PRACODAWCA_SKLADKA_WYPADKOWA, SUM(W.PPK_PRACODAWCA) AS SUMA_PPK_PRACODAWCA, SUM(W.PODSTAWA_NALICZANIA_ZDROWOTNEGO) AS SUMA_PODSTAWA_NALICZANIA_ZDROWOTNEGO, SUM(W.SKLADKA_UBEZPIECZENIA_ZDROWOTNEGO) AS SUMA_SKLADKA_UBEZPIECZENIA_ZDROWOTNEGO", "((WYPLATA W LEFT OUTER JOIN UMOWA U ON U.ID_UMOWA = W.ID_UMOWA) LEFT OUTER JOIN PRACOWNIK P ON P.ID_PRACOWNIK = U.ID_PRACOWNIK) ", WarunekWyplatOkresuRozliczeniowego() + " AND U.ID_ZATRUDNIENIE <> 6 AND (W.UWZGLEDNIJ_ZDROWOTNE = TRUE OR TRIM(U.KOD_UBEZPIECZENIA) = '012000' OR TRIM(U.KOD_UBEZPIECZENIA) = '012001')", "", "P.NAZWISKO, P.IMIE, P.NUMER_DOKUMENTU, P.PESEL, U.KOD_UBEZPIECZENIA, U.ETAT, U.ETAT_PRZEZ", 0, 0).Rows)
            {
                blok = true;
                id++;
                ZUSRCA.Open("III", "id_bloku", id.ToString());
                ZUSRCA.Open("A");
                ZUSRCA.Add("p1", dane["NAZWISKO"]);
                ZUSRCA.Add("p2", dane["IMIE"]);
                // A non-empty document number is sent with type "2", otherwise PESEL with type
                // "P". The value is not trimmed first, so whitespace counts as a number here.
                if (dane["NUMER_DOKUMENTU"].ToString() != "")
                {
                    ZUSRCA.Add("p3", "2");
                    ZUSRCA.Add("p4", dane["NUMER_DOKUMENTU"]);
                }
                else
                {
                    ZUSRCA.Add("p3", "P");
                    ZUSRCA.Add("p4", dane["PESEL"]);
                }
                ZUSRCA.Close("A");
                ZUSRCA.Open("B");
                ZUSRCA.Open("p1");
                ZUSRCA.Add("p1", Utils.Substring(dane["KOD_UBEZPIECZENIA"], 0, 4));
                ZUSRCA.Add("p2", Utils.Substring(dane["KOD_UBEZPIECZENIA"], 4, 1));
                ZUSRCA.Add("p3", Utils.Substring(dane["KOD_UBEZPIECZENIA"], 5, 1));
                ZUSRCA.Close("p1");
                // For a health-only row, B holds just the code. Otherwise it adds the working-time
                // pair and the social amounts.
                if (!TylkoZdrowotne(dane))
                {
                    ZUSRCA.Open("p3");
                    // "00" is joined to the values as text, so ETAT 1 and ETAT_PRZEZ 2 become
                    // "001" and "002".
                    ZUSRCA.Add("p1", "00" + dane["ETAT"]);
                    ZUSRCA.Add("p2", "00" + dane["ETAT_PRZEZ"]);
                    ZUSRCA.Close("p3");
                    // p4 and p6 carry the social base only when a pension, disability or sickness
                    // sum is positive, and p5 only when sickness is positive. For example, pension
                    // 100 with sickness 0 puts the base in p4 and p6 and 0.00 in p5.
                    if (Galnevex.Library.Utils.ToDecimal(dane["SUMA_SKLADKA_UBEZPIECZENIA_EMERYTALNEGO"]) > 0 || Galnevex.Library.Utils.ToDecimal(dane["SUMA_SKLADKA_UBEZPIECZENIA_RENTOWEGO"]) > 0 || Galnevex.Library.Utils.ToDecimal(dane["SUMA_SKLADKA_UBEZPIECZENIA_CHOROBOWEGO"]) > 0)
                    {
                        ZUSRCA.AddDecimal("p4", Utils.ToDecimal(dane["SUMA_PODSTAWA_NALICZANIA_SPOLECZNEGO"]));
                    }
                    else
                    {
                        ZUSRCA.AddDecimal("p4", 0.00m);
                    }
                    if (Galnevex.Library.Utils.ToDecimal(dane["SUMA_SKLADKA_UBEZPIECZENIA_CHOROBOWEGO"]) > 0)
                    {
                        ZUSRCA.AddDecimal("p5", Utils.ToDecimal(dane["SUMA_PODSTAWA_NALICZANIA_SPOLECZNEGO"]));
                    }
                    else
                    {
                        ZUSRCA.AddDecimal("p5", 0.00m);
                    }
                    if (Galnevex.Library.Utils.ToDecimal(dane["SUMA_SKLADKA_UBEZPIECZENIA_EMERYTALNEGO"]) > 0 || Galnevex.Library.Utils.ToDecimal(dane["SUMA_SKLADKA_UBEZPIECZENIA_RENTOWEGO"]) > 0 || Galnevex.Library.Utils.ToDecimal(dane["SUMA_SKLADKA_UBEZPIECZENIA_CHOROBOWEGO"]) > 0)
                    {
                        ZUSRCA.AddDecimal("p6", Utils.ToDecimal(dane["SUMA_PODSTAWA_NALICZANIA_SPOLECZNEGO"]));
                    }
                    else
                    {
                        ZUSRCA.AddDecimal("p6", 0.00m);
                    }
                    ZUSRCA.AddDecimal("p7", Utils.ToDecimal(dane["SUMA_SKLADKA_UBEZPIECZENIA_EMERYTALNEGO"]));
                    ZUSRCA.AddDecimal("p8", Utils.ToDecimal(dane["SUMA_SKLADKA_UBEZPIECZENIA_RENTOWEGO"]));
                    ZUSRCA.AddDecimal("p9", Utils.ToDecimal(dane["SUMA_SKLADKA_UBEZPIECZENIA_CHOROBOWEGO"]));
                    ZUSRCA.AddDecimal("p10", 0.00m);
                    ZUSRCA.AddDecimal("p11", Utils.ToDecimal(dane["SUMA_SKLADKA_UBEZPIECZENIA_EMERYTALNEGO"]));
                    ZUSRCA.AddDecimal("p12", Utils.ToDecimal(dane["SUMA_PRACODAWCA_SKLADKA_RENTOWA"]));
                    ZUSRCA.AddDecimal("p13", 0.00m);
                    ZUSRCA.AddDecimal("p14", Utils.ToDecimal(dane["SUMA_PRACODAWCA_SKLADKA_WYPADKOWA"]));
                    ZUSRCA.AddDecimal("p15", 0.00m);
                    ZUSRCA.AddDecimal("p16", 0.00m);
                    ZUSRCA.AddDecimal("p17", 0.00m);
                    ZUSRCA.AddDecimal("p18", 0.00m);
                    ZUSRCA.AddDecimal("p19", 0.00m);
                    ZUSRCA.AddDecimal("p20", 0.00m);
                    ZUSRCA.AddDecimal("p21", 0.00m);
                    ZUSRCA.AddDecimal("p22", 0.00m);
                    ZUSRCA.AddDecimal("p23", 0.00m);
                    ZUSRCA.AddDecimal("p24", 0.00m);
                    ZUSRCA.AddDecimal("p25", 0.00m);
                    ZUSRCA.AddDecimal("p26", 0.00m);
                    ZUSRCA.AddDecimal("p27", 0.00m);
                    ZUSRCA.AddDecimal("p28", Utils.ToDecimal(dane["SUMA_PPK_PRACODAWCA"]));
                    // p29 adds the employee social-total column to the employer pension,
                    // disability and accident sums.
                    ZUSRCA.AddDecimal("p29", Utils.ToDecimal(dane["SUMA_SUMA_UBEZPIECZEN_SPOLECZNYCH"]) + Utils.ToDecimal(dane["SUMA_PRACODAWCA_SKLADKA_EMERYTALNA"]) + Utils.ToDecimal(dane["SUMA_PRACODAWCA_SKLADKA_RENTOWA"]) + Utils.ToDecimal(dane["SUMA_PRACODAWCA_SKLADKA_WYPADKOWA"]));
                }
                ZUSRCA.Close("B");
                ZUSRCA.Open("C");
                // C is written for every row, whether health-only or not.
                ZUSRCA.AddDecimal("p1", Utils.ToDecimal(dane["SUMA_PODSTAWA_NALICZANIA_ZDROWOTNEGO"]));
                ZUSRCA.AddDecimal("p2", 0.00m);
                ZUSRCA.AddDecimal("p3", 0.00m);
                ZUSRCA.AddDecimal("p4", Utils.ToDecimal(dane["SUMA_SKLADKA_UBEZPIECZENIA_ZDROWOTNEGO"]));
                ZUSRCA.AddDecimal("p5", 0.00m);
                ZUSRCA.Close("C");
                ZUSRCA.Close("III");
            }
            ZUSRCA.Open("IV");
            ZUSRCA.Add("p1", System.DateTime.Now);
            ZUSRCA.Close("IV");
            ZUSRCA.Close("ZUSRCA");
            // Only a document holding a block from the first owner branch or the employee loop is
            // appended, and xml receives the whole sub-builder.
            if (blok)
            {
                xml.Add(ZUSRCA);
            }
        }

        /// <summary>
        /// Writes one III block per run of qualifying absence days in the period's payments, and
        /// skips the whole document when there are none. A day qualifies when
        /// RodzajNieobecnosci.Niezdolnosc is true for its ID_NIEOBECNOSC, or when it equals
        /// NieobecnoscNieusprawiedliwiona or UrlopBezplatny. The same test appears three times
        /// below and must be changed together.
        /// </summary>
        private void ZUSRSA(Galnevex.Library.XMLBuilder xml)
        {
            bool owczesnie_tez_blok = false;
            // Selects W.* and P.*. Here P is joined through W.ID_PRACOWNIK, whereas ZUSRCA joins
            // it through U. ROK, MIESIAC, ID_UMOWA and the amount columns used below come from
            // this row.
            System.Data.DataTable dane = Galnevex.Library.DataBase.Select("W.*, P.*", "((WYPLATA W LEFT OUTER JOIN UMOWA U ON U.ID_UMOWA = W.ID_UMOWA) LEFT OUTER JOIN PRACOWNIK P ON P.ID_PRACOWNIK = W.ID_PRACOWNIK) ", WarunekWyplatOkresuRozliczeniowego() + " AND U.ID_ZATRUDNIENIE <> 6", "", "", 0, 0);
            foreach (System.Data.DataRow dr in dane.Rows)
            {
                // Pre-scan that stops at the first qualifying day. When no day qualifies, nothing
                // is written and no id is consumed. The day query uses the payment row's ROK and
                // MIESIAC, not this.rok and this.miesiac.
                foreach (System.Data.DataRow dane2 in Galnevex.Library.DataBase.Select("OD.*, N.KOD", "((OBECNOSC_DZIEN OD LEFT OUTER JOIN OBECNOSC O ON O.ID_OBECNOSC = OD.ID_OBECNOSC)LEFT OUTER JOIN NIEOBECNOSC N ON N.ID_NIEOBECNOSC = OD.ID_NIEOBECNOSC)", "O.ROK = " + dr["ROK"] + " AND O.MIESIAC = " + dr["MIESIAC"] + " AND O.ID_UMOWA = " + dr["ID_UMOWA"], "OD.DATA", "", 0, 0).Rows)
                {
                    if (RodzajNieobecnosci.Niezdolnosc(dane2["ID_NIEOBECNOSC"]) || Galnevex.Library.Utils.ToInt(dane2["ID_NIEOBECNOSC"]) == RodzajNieobecnosci.NieobecnoscNieusprawiedliwiona || Galnevex.Library.Utils.ToInt(dane2["ID_NIEOBECNOSC"]) == RodzajNieobecnosci.UrlopBezplatny)
                    {
                        owczesnie_tez_blok = true;
                        break;
                    }
                }
                if (owczesnie_tez_blok)
                {
                    break;
                }
            }
            // Returning before nrDokumentu++ keeps the ids consecutive when this document is
            // absent.
            if (!owczesnie_tez_blok)
            { return; }
            nrDokumentu++;
            xml.Open("ZUSRSA", "id_dokumentu", nrDokumentu.ToString());
            xml.Open("I");
            xml.Open("p1");
            xml.Add("p1", "01");
            if (this.miesiac < 10)
            {
                xml.Add("p2", this.rok.ToString() + "-0" + this.miesiac.ToString());
            }
            else
            {
                xml.Add("p2", this.rok.ToString() + "-" + this.miesiac.ToString());
            }
            xml.Close("p1");
            xml.Close("I");
            xml.Open("II");
            if (Nazwisko() != "" && Imie() != "")
            {
                xml.Add("p1", Utils.OnlyNumbers(Settings.ReadString("Wlasciciel", "NIP", "")));
                xml.Add("p2", Settings.ReadString("DaneFirmy", "REGON", ""));
                xml.Add("p3", Settings.ReadString("Wlasciciel", "PESEL", ""));
                if (DowodOsobisty() != "")
                {
                    xml.Add("p4", "1");
                    xml.Add("p5", DowodOsobisty());
                }
                xml.Add("p6", Utils.Substring(Settings.ReadString("DaneFirmy", "NazwaSkrocona", ""), 31));
                xml.Add("p7", Nazwisko());
                xml.Add("p8", Imie());
                xml.Add("p9", Settings.ReadDate("Wlasciciel", "DataUrodzenia", new DateTime(1980, 1, 1)));
            }
            else
            {
                xml.Add("p1", Utils.OnlyNumbers(Settings.ReadString("DaneFirmy", "NIP", "")));
                xml.Add("p2", Settings.ReadString("DaneFirmy", "REGON", ""));
                xml.Add("p6", Utils.Substring(Settings.ReadString("DaneFirmy", "NazwaSkrocona", ""), 31));
            }
            xml.Close("II");
            int id = 0;
            foreach (System.Data.DataRow dr in dane.Rows)
            {
                // The day query is repeated per payment row, ordered by OD.DATA so that runs of
                // consecutive dates stay together.
                System.Data.DataTable zasilki = Galnevex.Library.DataBase.Select("OD.*, N.KOD", "((OBECNOSC_DZIEN OD LEFT OUTER JOIN OBECNOSC O ON O.ID_OBECNOSC = OD.ID_OBECNOSC) LEFT OUTER JOIN NIEOBECNOSC N ON N.ID_NIEOBECNOSC = OD.ID_NIEOBECNOSC) " , string.Format("O.ROK = {0} AND O.MIESIAC = {1} AND O.ID_UMOWA = {2}", dr["ROK"], dr["MIESIAC"], dr["ID_UMOWA"]), "OD.DATA", "", 0, 0);
                // Counts every qualifying day of this payment's month across all absence kinds. It
                // is the divisor that spreads the payment amount over the runs, and it is at least
                // 1 whenever a run is written, because that run's first day was counted.
                int dlugosc = 0;
                foreach (System.Data.DataRow dane2 in zasilki.Rows)
                {
                    if (RodzajNieobecnosci.Niezdolnosc(dane2["ID_NIEOBECNOSC"]) || Galnevex.Library.Utils.ToInt(dane2["ID_NIEOBECNOSC"]) == RodzajNieobecnosci.NieobecnoscNieusprawiedliwiona || Galnevex.Library.Utils.ToInt(dane2["ID_NIEOBECNOSC"]) == RodzajNieobecnosci.UrlopBezplatny)
                    {
                        dlugosc++;
                    }
                }
                // A manual index lets the inner while consume a whole run of rows.
                for (int i = 0; i < zasilki.Rows.Count; i++)
                {
                    System.Data.DataRow dane2 = zasilki.Rows[i];
                    if (RodzajNieobecnosci.Niezdolnosc(dane2["ID_NIEOBECNOSC"]) || Galnevex.Library.Utils.ToInt(dane2["ID_NIEOBECNOSC"]) == RodzajNieobecnosci.NieobecnoscNieusprawiedliwiona || Galnevex.Library.Utils.ToInt(dane2["ID_NIEOBECNOSC"]) == RodzajNieobecnosci.UrlopBezplatny)
                    {
                        var kod_choroby = dane2["KOD"].ToString();
                        var nieobecnosc = Galnevex.Library.Utils.ToInt(dane2["ID_NIEOBECNOSC"]);
                        var data1 = Galnevex.Library.Utils.ToDate(dane2["DATA"]);
                        var data2 = Galnevex.Library.Utils.ToDate(dane2["DATA"]);
                        // Extends the run over consecutive rows whose KOD equals the first row's,
                        // with data2 taken from the last; those rows are not rechecked against the
                        // qualifying test. Afterwards i points past the run, and i-- lets the
                        // for's i++ land on the next row. Example: KOD A, A, B from index 0 stops
                        // at 2, i becomes 1, and the next pass starts at 2.
                        while (i < zasilki.Rows.Count && kod_choroby == zasilki.Rows[i]["KOD"].ToString())
                        {
                            data2 = Galnevex.Library.Utils.ToDate(zasilki.Rows[i]["DATA"]);
                            i++;
                        }
                        i--;
                        id++;
                        xml.Open("III", "id_bloku", id.ToString());
                        xml.Open("A");
                        xml.Add("p1", dr["NAZWISKO"]);
                        xml.Add("p2", dr["IMIE"]);
                        // The number is trimmed, so whitespace alone falls back to PESEL with type
                        // "P".
                        if (dr["NUMER_DOKUMENTU"].ToString().Trim() != "")
                        {
                            xml.Add("p3", "2");
                            xml.Add("p4", dr["NUMER_DOKUMENTU"]);
                        }
                        else
                        {
                            xml.Add("p3", "P");
                            xml.Add("p4", dr["PESEL"]);
                        }
                        xml.Close("A");
                        xml.Open("B");
                        xml.Open("p1");
                        xml.Add("p1", Utils.Substring(dr["KOD_UBEZPIECZENIA"], 0, 4));
                        xml.Add("p2", Utils.Substring(dr["KOD_UBEZPIECZENIA"], 4, 1));
                        xml.Add("p3", Utils.Substring(dr["KOD_UBEZPIECZENIA"], 5, 1));
                        xml.Close("p1");
                        // p2 is the KOD text of the run, and p3 and p4 are its first and last
                        // dates.
                        xml.Add("p2", kod_choroby);
                        xml.Add("p3", data1);
                        xml.Add("p4", data2);
                        // The amount is the run's share of the whole, days / dlugosc × amount. For
                        // example, a 5-day run out of 10 qualifying days with 1000.00 gives
                        // 500.00. Employer-paid kinds use WYNAGRODZENIE_ZA_CZAS_NIEZDOLNOSCI. A
                        // run matching neither check gets a B with only p1–p4.
                        if (RodzajNieobecnosci.ChorobowePlatnePracodawca(nieobecnosc))
                        {
                            // Adding 1 counts both ends, so the 3rd to the 7th gives 5 days.
                            int ile_dni_swiadczenia = Convert.ToInt32((data2 - data1).TotalDays) + 1;
                            xml.Add("p5", ile_dni_swiadczenia);
                            xml.AddDecimal("p6", Convert.ToDecimal(ile_dni_swiadczenia) / dlugosc * Utils.ToDecimal(dr["WYNAGRODZENIE_ZA_CZAS_NIEZDOLNOSCI"]));
                        }
                        else if (RodzajNieobecnosci.ChorobowePlatneZUS(nieobecnosc))
                        {
                            // ZUS-paid kinds use ZASILEK and get a day count only when it is
                            // positive. Otherwise only p6 = 0.00 is written.
                            if (Utils.ToDecimal(dr["ZASILEK"]) > 0)
                            {
                                int ile_dni_swiadczenia = Convert.ToInt32((data2 - data1).TotalDays) + 1;
                                xml.Add("p5", ile_dni_swiadczenia);
                                xml.AddDecimal("p6", Convert.ToDecimal(ile_dni_swiadczenia) / dlugosc * Utils.ToDecimal(dr["ZASILEK"]));
                            }
                            else
                            {
                                xml.AddDecimal("p6", 0.00m);
                            }
                        }
                        xml.Close("B");
                        xml.Close("III");
                    }
                }
            }
            xml.Open("XI");
            xml.Add("p1", System.DateTime.Now);
            xml.Close("XI");
            xml.Close("ZUSRSA");
        }

        /// <summary>
        /// Writes one ZUSZZA for a single contract and its person, read by ID_UMOWA, with the payer
        /// section from SekcjaDanePlatnikaSkladek. It does not use rok or miesiac, so it works
        /// without Create, and its id continues from the instance's counter.
        /// </summary>
        private void ZUSZZA(Galnevex.Library.XMLBuilder xml, long idUmowa)
        {
            nrDokumentu++;
            DataRow dane = Galnevex.Library.DataBase.TopSelect("U.*, P.PESEL, P.NUMER_DOKUMENTU, P.NAZWISKO, P.IMIE, P.IMIE2, P.DATA_URODZENIA, P.KOD_POCZTOWY, P.MIEJSCOWOSC, P.ADRES", "UMOWA U LEFT OUTER JOIN PRACOWNIK P ON P.ID_PRACOWNIK = U.ID_PRACOWNIK", string.Format("U.ID_UMOWA = {0}", idUmowa), "", "");
            xml.Open("ZUSZZA", "id_dokumentu", nrDokumentu.ToString());
            xml.Open("I");
            xml.Add("p1", "true");
            xml.Close("I");
            xml.Open("II");
            SekcjaDanePlatnikaSkladek(xml);
            xml.Close("II");
            xml.Open("III");
            xml.Add("p1", dane["PESEL"]);
            // Without a document number, p3 and p4 are still written, as empty strings.
            if (dane["NUMER_DOKUMENTU"].ToString().Trim() != "")
            {
                xml.Add("p3", "2");
                xml.Add("p4", dane["NUMER_DOKUMENTU"]);
            }
            else
            {
                xml.Add("p3", "");
                xml.Add("p4", "");
            }
            xml.Add("p5", dane["NAZWISKO"]);
            xml.Add("p6", dane["IMIE"]);
            xml.Add("p7", Utils.ToDateString(dane["DATA_URODZENIA"]));
            xml.Close("III");
            xml.Open("IV");
            xml.Add("p1", dane["IMIE2"]);
            // The sex marker comes from the tenth digit: even gives "K", odd gives "M". Indexing
            // the string yields a char, and since '0' is code 48, a char's code has the same
            // parity as its digit; '7' is 55, odd. A PESEL with fewer than ten digits gets no p4.
            if (Utils.OnlyNumbers(dane["PESEL"]).Length >= 10)
            {
                if (Utils.OnlyNumbers(dane["PESEL"])[9] % 2 == 0)
                {
                    xml.Add("p4", "K");
                }
                else
                {
                    xml.Add("p4", "M");
                }
            }
            xml.Close("IV");
            xml.Open("V");
            xml.Open("p1");
            xml.Add("p1", Utils.Substring(dane["KOD_UBEZPIECZENIA"], 0, 4));
            xml.Add("p2", Utils.Substring(dane["KOD_UBEZPIECZENIA"], 4, 1));
            xml.Add("p3", Utils.Substring(dane["KOD_UBEZPIECZENIA"], 5, 1));
            xml.Close("p1");
            // KOD_ZAWODU comes from the contract row, since U.* is selected.
            xml.Add("p2", dane["KOD_ZAWODU"]);
            xml.Close("V");
            xml.Open("VI");
            xml.Add("p1", Utils.ToDateString(dane["DATA_ZATRUDNIENIA"]));
            xml.Close("VI");
            // The postal code is looked up through REST().PostCode. Community is used only when
            // the result is non-null with a non-empty City; otherwise p3 stays empty.
            var adres = new Galnevex.Library.REST().PostCode(dane["KOD_POCZTOWY"].ToString());
            var wspolnota = "";
            if (adres != null && Utils.ToString(adres.City) != "")
            {
                wspolnota = adres.Community;
            }
            // ParserAdres splits the free-text ADRES into street, building and unit, written as
            // p4–p6.
            var c_adres = new TalroVia.Classes.FormularzeElektroniczne.ParserAdres(dane["ADRES"].ToString());
            xml.Open("VIII");
            xml.Add("p1", dane["KOD_POCZTOWY"]);
            xml.Add("p2", dane["MIEJSCOWOSC"]);
            xml.Add("p3", wspolnota);
            xml.Add("p4", c_adres.Ulica);
            xml.Add("p5", c_adres.Budynek);
            xml.Add("p6", c_adres.Lokal);
            xml.Close("VIII");
            xml.Open("XI");
            xml.Add("p1", System.DateTime.Now);
            xml.Close("XI");
            xml.Close("ZUSZZA");
        }

        /// <summary>
        /// Writes one ZUSZUA with the same person data as ZUSZZA. It adds the four UWZGLEDNIJ flags
        /// in VI and KOD_ZAWODU in X, and writes the address into XI. Dates are passed as raw
        /// values rather than through Utils.ToDateString.
        /// </summary>
        private void ZUSZUA(Galnevex.Library.XMLBuilder xml, long idUmowa)
        {
            nrDokumentu++;
            DataRow dane = Galnevex.Library.DataBase.TopSelect("U.*, P.PESEL, P.NUMER_DOKUMENTU, P.NAZWISKO, P.IMIE, P.IMIE2, P.DATA_URODZENIA, P.KOD_POCZTOWY, P.MIEJSCOWOSC, P.ADRES", "UMOWA U LEFT OUTER JOIN PRACOWNIK P ON P.ID_PRACOWNIK = U.ID_PRACOWNIK", string.Format("U.ID_UMOWA = {0}", idUmowa), "", "");
            xml.Open("ZUSZUA", "id_dokumentu", nrDokumentu.ToString());
            xml.Open("I");
            xml.Add("p1", "true");
            xml.Close("I");
            xml.Open("II");
            SekcjaDanePlatnikaSkladek(xml);
            xml.Close("II");
            xml.Open("III");
            xml.Add("p1", dane["PESEL"]);
            if (dane["NUMER_DOKUMENTU"].ToString().Trim() != "")
            {
                xml.Add("p3", "2");
                xml.Add("p4", dane["NUMER_DOKUMENTU"]);
            }
            else
            {
                xml.Add("p3", "");
                xml.Add("p4", "");
            }
            xml.Add("p5", dane["NAZWISKO"]);
            xml.Add("p6", dane["IMIE"]);
            xml.Add("p7", dane["DATA_URODZENIA"]);
            xml.Close("III");
            xml.Open("IV");
            xml.Add("p1", dane["IMIE2"]);
            // Same parity rule on the tenth PESEL digit: even gives "K", odd gives "M". Here the
            // char goes through Utils.ToInt first.
            if (Utils.OnlyNumbers(dane["PESEL"]).Length >= 10)
            {
                if (Utils.ToInt(Utils.OnlyNumbers(dane["PESEL"])[9]) % 2 == 0)
                {
                    xml.Add("p4", "K");
                }
                else
                {
                    xml.Add("p4", "M");
                }
            }
            xml.Close("IV");
            xml.Open("V");
            xml.Open("p1");
            xml.Add("p1", Utils.Substring(dane["KOD_UBEZPIECZENIA"], 0, 4));
            xml.Add("p2", Utils.Substring(dane["KOD_UBEZPIECZENIA"], 4, 1));
            xml.Add("p3", Utils.Substring(dane["KOD_UBEZPIECZENIA"], 5, 1));
            xml.Close("p1");
            xml.Close("V");
            xml.Open("VI");
            xml.Add("p1", dane["DATA_ZATRUDNIENIA"]);
            // Each flag is written as the literal text "true" or "false", so the element is
            // present in every case.
            if (Galnevex.Library.Utils.ToBool(dane["UWZGLEDNIJ_EMERYTALNE"]))
            {
                xml.Add("p2", "true");
            }
            else
            {
                xml.Add("p2", "false");
            }
            if (Galnevex.Library.Utils.ToBool(dane["UWZGLEDNIJ_RENTOWE"]))
            {
                xml.Add("p3", "true");
            }
            else
            {
                xml.Add("p3", "false");
            }
            if (Galnevex.Library.Utils.ToBool(dane["UWZGLEDNIJ_CHOROBOWE"]))
            {
                xml.Add("p4", "true");
            }
            else
            {
                xml.Add("p4", "false");
            }
            if (Galnevex.Library.Utils.ToBool(dane["UWZGLEDNIJ_WYPADKOWE"]))
            {
                xml.Add("p5", "true");
            }
            else
            {
                xml.Add("p5", "false");
            }
            xml.Close("VI");
            var adres = new Galnevex.Library.REST().PostCode(dane["KOD_POCZTOWY"].ToString());
            var wspolnota = "";
            if (adres != null && Utils.ToString(adres.City) != "")
            {
                wspolnota = adres.Community;
            }
            xml.Open("X");
            xml.Add("p1", dane["KOD_ZAWODU"]);
            xml.Close("X");
            xml.Open("XI");
            var c_adres = new TalroVia.Classes.FormularzeElektroniczne.ParserAdres(dane["ADRES"].ToString());
            xml.Add("p1", dane["KOD_POCZTOWY"]);
            xml.Add("p2", dane["MIEJSCOWOSC"]);
            xml.Add("p3", wspolnota);
            xml.Add("p4", c_adres.Ulica);
            xml.Add("p5", c_adres.Budynek);
            xml.Add("p6", c_adres.Lokal);
            xml.Close("XI");
            xml.Open("XIV");
            xml.Add("p1", System.DateTime.Now);
            xml.Close("XIV");
            xml.Close("ZUSZUA");
        }

        /// <summary>
        /// Returns DATA_ZWOLNIENIA when ZWOLNIONY is true, otherwise DATA_WYGASNIECIA. .Date drops
        /// any time part, so AddDays(1) later lands at midnight of the next day.
        /// </summary>
        private DateTime DataZakonczeniaUbezpieczenia(DataRow umowa)
        {
            if (Galnevex.Library.Utils.ToBool(umowa["ZWOLNIONY"]))
            {
                return Galnevex.Library.Utils.ToDate(umowa["DATA_ZWOLNIENIA"]).Date;
            }
            else
            {
                return Galnevex.Library.Utils.ToDate(umowa["DATA_WYGASNIECIA"]).Date;
            }
        }

        /// <summary>
        /// True when any UMOWA row names this contract in ID_UMOWA_ANEKSOWANA. The id is formatted
        /// into the SQL unquoted, so it has to be numeric.
        /// </summary>
        private bool MaKolejnyAneks(object idUmowa)
        {
            return Galnevex.Library.DataFunctions.Count("UMOWA", string.Format("ID_UMOWA_ANEKSOWANA = {0}", idUmowa)) > 0;
        }

        /// <summary>
        /// Writes a ZUSZWUA for one contract. IV p2 is the day after the end date, so an end on the
        /// 31st gives the 1st of the next month, and p3 is the fixed text "100". Section V, holding
        /// the end date itself, is written only when Umowa.CywilnoPrawna is false for
        /// ID_ZATRUDNIENIE.
        /// </summary>
        private void ZUSZWUA(Galnevex.Library.XMLBuilder xml, long idUmowa)
        {
            nrDokumentu++;
            DataRow dane = Galnevex.Library.DataBase.TopSelect("U.*, P.PESEL, P.NIP, P.NUMER_DOKUMENTU, P.NAZWISKO, P.IMIE, P.DATA_URODZENIA", "UMOWA U LEFT OUTER JOIN PRACOWNIK P ON P.ID_PRACOWNIK = U.ID_PRACOWNIK", string.Format("U.ID_UMOWA = {0}", idUmowa), "", "");
            DateTime koniec = DataZakonczeniaUbezpieczenia(dane);
            xml.Open("ZUSZWUA", "id_dokumentu", nrDokumentu.ToString());
            xml.Open("I");
            xml.Add("p1", "true");
            xml.Close("I");
            xml.Open("II");
            SekcjaDanePlatnikaSkladek(xml);
            xml.Close("II");
            xml.Open("III");
            xml.Add("p1", dane["PESEL"]);
            // NIP is reduced to digits, as for the payer NIP.
            xml.Add("p2", Utils.OnlyNumbers(dane["NIP"]));
            // Without a document number, p3 and p4 are left out entirely, rather than written
            // empty as in ZUSZZA and ZUSZUA.
            if (dane["NUMER_DOKUMENTU"].ToString().Trim() != "")
            {
                xml.Add("p3", "2");
                xml.Add("p4", dane["NUMER_DOKUMENTU"]);
            }
            xml.Add("p5", dane["NAZWISKO"]);
            xml.Add("p6", dane["IMIE"]);
            xml.Add("p7", dane["DATA_URODZENIA"]);
            xml.Close("III");
            xml.Open("IV");
            xml.Open("p1");
            xml.Add("p1", Utils.Substring(dane["KOD_UBEZPIECZENIA"], 0, 4));
            xml.Add("p2", Utils.Substring(dane["KOD_UBEZPIECZENIA"], 4, 1));
            xml.Add("p3", Utils.Substring(dane["KOD_UBEZPIECZENIA"], 5, 1));
            xml.Close("p1");
            xml.Add("p2", koniec.AddDays(1));
            xml.Add("p3", "100");
            xml.Close("IV");
            if (!Umowa.CywilnoPrawna(dane["ID_ZATRUDNIENIE"]))
            {
                xml.Open("V");
                xml.Add("p1", koniec);
                xml.Close("V");
            }
            xml.Open("VI");
            xml.Add("p1", System.DateTime.Now);
            xml.Close("VI");
            xml.Close("ZUSZWUA");
        }

        /// <summary>
        /// Fills the payer fields for ZUSZZA, ZUSZUA and ZUSZWUA with the same owner or company
        /// split as section II of the monthly documents. The caller opens and closes the enclosing
        /// section.
        /// </summary>
        private void SekcjaDanePlatnikaSkladek(Galnevex.Library.XMLBuilder xml)
        {
            if (Nazwisko() != "" && Imie() != "")
            {
                xml.Add("p1", Utils.OnlyNumbers(Settings.ReadString("Wlasciciel", "NIP", "")));
                xml.Add("p2", Settings.ReadString("DaneFirmy", "REGON", ""));
                xml.Add("p3", Settings.ReadString("Wlasciciel", "PESEL", ""));
                if (DowodOsobisty() != "")
                {
                    xml.Add("p4", "1");
                    xml.Add("p5", DowodOsobisty());
                }
                xml.Add("p6", Utils.Substring(Settings.ReadString("DaneFirmy", "NazwaSkrocona", ""), 31));
                xml.Add("p7", Nazwisko());
                xml.Add("p8", Imie());
                xml.Add("p9", Settings.ReadDate("Wlasciciel", "DataUrodzenia", new DateTime(1980, 1, 1)));
            }
            else
            {
                xml.Add("p1", Utils.OnlyNumbers(Settings.ReadString("DaneFirmy", "NIP", "")));
                xml.Add("p2", Settings.ReadString("DaneFirmy", "REGON", ""));
                xml.Add("p6", Utils.Substring(Settings.ReadString("DaneFirmy", "NazwaSkrocona", ""), 31));
            }
        }

        /// <summary>
        /// Returns a builder with the KEDU root and the program header written and the root still
        /// open. Each caller appends documents and must call Close("KEDU") before ToString.
        /// </summary>
        private Galnevex.Library.XMLBuilder OtworzDokument()
        {
            Galnevex.Library.XMLBuilder xml = new Galnevex.Library.XMLBuilder();
            xml.Open("KEDU", "wersja_schematu", "1", "xmlns", "http://www.zus.pl/2022/KEDU_5_5", "xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance", "xsi:schemaLocation", "http://www.zus.pl/2022/KEDU_5_5 KEDU_5_5.xsd");
            xml.Open("naglowek.KEDU");
            xml.Open("program");
            xml.Add("producent", "Galnevex Software");
            xml.Add("symbol", "Pakiet Przedsiębiorcy - Kadry i Płace");
            // The version text comes from Utils.ProductVersion at run time.
            xml.Add("wersja", Galnevex.Library.Utils.ProductVersion);
            xml.Close("program");
            xml.Close("naglowek.KEDU");
            return xml;
        }

        /// <summary>
        /// Builds the monthly set. ZUSDRA always writes, while ZUSRCA and ZUSRSA may write nothing.
        /// ZUSRCA advances nrDokumentu even when dropped, so ZUSRSA gets id 3 in either case.
        /// </summary>
        public string DeklaracjaRozliczeniowa(int rok, int miesiac)
        {
            Galnevex.Library.XMLBuilder xml = OtworzDokument();
            // Create must run before the builders, because they read the period, the owner fields
            // and the reset counter. If Create returns early on a warning, the documents below are
            // still built.
            Create(rok, miesiac);
            ZUSDRA(xml);
            ZUSRCA(xml);
            ZUSRSA(xml);
            xml.Close("KEDU");
            return xml.ToString();
        }

        public void DeklaracjaRozliczeniowa(string nazwa, int rok, int miesiac)
        {
            // File.WriteAllText replaces any existing file at nazwa.
            var dane = DeklaracjaRozliczeniowa(rok, miesiac);
            File.WriteAllText(nazwa, dane);
        }

        /// <summary>
        /// Walks every UMOWA whose DATA_ZATRUDNIENIA falls in the month, with no ID_ZATRUDNIENIE
        /// filter. It does not call Create, so ids continue from this instance's earlier count.
        /// </summary>
        public string ZgloszenieDoUbezpieczen(int rok, int miesiac)
        {
            Galnevex.Library.XMLBuilder xml = OtworzDokument();
            foreach (System.Data.DataRow dane in Galnevex.Library.DataBase.Select("*", "UMOWA", string.Format("YEAR(DATA_ZATRUDNIENIA) = {0} AND MONTH(DATA_ZATRUDNIENIA) = {1}", rok, miesiac), "", "", 0, 0).Rows)
            {
                // A contract whose only set flag among these eight is UWZGLEDNIJ_ZDROWOTNE gets
                // ZUSZZA. Any other combination, all flags false included, gets ZUSZUA.
                if (Galnevex.Library.Utils.ToBool(dane["UWZGLEDNIJ_ZDROWOTNE"])
                    && !Galnevex.Library.Utils.ToBool(dane["UWZGLEDNIJ_EMERYTALNE"])
                    && !Galnevex.Library.Utils.ToBool(dane["UWZGLEDNIJ_RENTOWE"])
                    && !Galnevex.Library.Utils.ToBool(dane["UWZGLEDNIJ_CHOROBOWE"])
                    && !Galnevex.Library.Utils.ToBool(dane["UWZGLEDNIJ_FUNDUSZ_PRACY"])
                    && !Galnevex.Library.Utils.ToBool(dane["UWZGLEDNIJ_WYPADKOWE"])
                    && !Galnevex.Library.Utils.ToBool(dane["UWZGLEDNIJ_FGSP"])
                    && !Galnevex.Library.Utils.ToBool(dane["ODPROWADZAJ_FEP"]))
                {
                    ZUSZZA(xml, Galnevex.Library.Utils.ToLong(dane["ID_UMOWA"]));
                }
                else
                {
                    ZUSZUA(xml, Galnevex.Library.Utils.ToLong(dane["ID_UMOWA"]));
                }
            }
            xml.Close("KEDU");
            return xml.ToString();
        }

        /// <summary>
        /// Writes the ZUSZZA for the given contract when zza is set, otherwise its ZUSZUA.
        /// </summary>
        public string ZgloszenieDoUbezpieczen(long idUmowa, bool zza)
        {
            // Create is not called, so nrDokumentu continues from this instance's earlier
            // documents.
            Galnevex.Library.XMLBuilder xml = OtworzDokument();
            if (zza)
                ZUSZZA(xml, idUmowa);
            else
                ZUSZUA(xml, idUmowa);
            xml.Close("KEDU");
            return xml.ToString();
        }

        public void ZgloszenieDoUbezpieczen(string nazwa, long idUmowa, bool zza)
        {
            // The target file at nazwa is replaced if it exists.
            var dane = ZgloszenieDoUbezpieczen(idUmowa, zza);
            File.WriteAllText(nazwa, dane);
        }

        /// <summary>
        /// Selects contracts, other than ID_ZATRUDNIENIE 6, that end in the month. The end is taken
        /// from DATA_ZWOLNIENIA when ZWOLNIONY is true, else from a non-null DATA_WYGASNIECIA when
        /// ZWOLNIONY is false or null. This mirrors DataZakonczeniaUbezpieczenia, so the dates
        /// written in IV and V fall in this month.
        /// </summary>
        public string WyrejestrowanieUbezpieczen(int rok, int miesiac)
        {
            Galnevex.Library.XMLBuilder xml = OtworzDokument();
            // Create is called for the period and the counter reset. Its owner checks may show
            // warnings but do not stop the loop.
            Create(rok, miesiac);
            foreach (System.Data.DataRow dane in Galnevex.Library.DataBase.Select("*", "UMOWA", "ID_ZATRUDNIENIE <> " + 6 +
                " AND ((ZWOLNIONY = TRUE AND YEAR(DATA_ZWOLNIENIA) = " + rok + " AND MONTH(DATA_ZWOLNIENIA) = " + miesiac +
                ") OR ((ZWOLNIONY = FALSE OR ZWOLNIONY IS NULL) AND NOT DATA_WYGASNIECIA IS NULL AND YEAR(DATA_WYGASNIECIA) = " + rok + " AND MONTH(DATA_WYGASNIECIA) = " + miesiac + "))", "", "", 0, 0).Rows)
            {
                // Contracts named by another row's ID_UMOWA_ANEKSOWANA are skipped, so in a chain
                // only the contract with no successor gets a ZUSZWUA.
                if (!MaKolejnyAneks(dane["ID_UMOWA"]))
                {
                    ZUSZWUA(xml, Galnevex.Library.Utils.ToLong(dane["ID_UMOWA"]));
                }
            }
            xml.Close("KEDU");
            return xml.ToString();
        }

        /// <summary>
        /// Single-contract form, with no date filter and no MaKolejnyAneks check. nrDokumentu is
        /// not reset here.
        /// </summary>
        public string WyrejestrowanieUbezpieczen(long idUmowa)
        {
            Galnevex.Library.XMLBuilder xml = OtworzDokument();
            ZUSZWUA(xml, idUmowa);
            xml.Close("KEDU");
            return xml.ToString();
        }

        public void WyrejestrowanieUbezpieczen(string nazwa, long idUmowa)
        {
            // The target file at nazwa is replaced if it exists.
            var dane = WyrejestrowanieUbezpieczen(idUmowa);
            File.WriteAllText(nazwa, dane);
        }
    }
}
