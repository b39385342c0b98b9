/*
 * Holds payroll constants and nothing else. These are contribution and tax rates, fixed owner
 * amounts, allowance limits, travel rates, and integer codes for contract types, notice units,
 * payment methods and cost variants. Several rates come in versions with a year in the name, such
 * as PODATEK_PROG1 for 2012, 2019 and 2022. The class never chooses between them; each caller
 * picks the version it needs.
 */
using Galnevex.Library;

namespace TalroVia.KadryPlace
{
    public class Wskazniki
    {
        //Typy Ulg
        public const int ULGA_DLA_SREDNIEJ_BRAK = 0;
        public const int ULGA_DLA_SREDNIEJ_PROG1 = 1;
        public const int ULGA_DLA_SREDNIEJ_PROG2 = 2;

        public const decimal PRACODAWCA_SKLADKA_WYPADKOWA_2018 = 0.0167M;

        /// <summary>
        /// The owner amounts follow from this base and the rates below. Pension is 4694.40 ×
        /// (0.0976 + 0.0976) = 916.3469, which rounds to 916.35. Disability is 4694.40 × 0.080 =
        /// 375.55, and sickness and FP are 4694.40 × 0.0245 = 115.01. Accident is 4694.40 × 0.0167
        /// = 78.40.
        /// </summary>
        public const decimal WLASCICIEL_PODSTAWA = 4694.40M;
        public const decimal WLASCICIEL_EMERYTALNE = 916.35M;
        public const decimal WLASCICIEL_RENTOWE = 375.55M;
        public const decimal WLASCICIEL_CHOROBOWE = 115.01M;
        public const decimal WLASCICIEL_WYPADKOWE = 78.40M;
        public const decimal WLASCICIEL_FUNDUSZ_PRACY = 115.01M;
        /// <summary>
        /// Equals WLASCICIEL_ZDROWOTNE_PODSTAWA × 0.09 rounded: 5825.89 × 0.09 = 524.33.
        /// </summary>
        public const decimal WLASCICIEL_ZDROWOTNE = 524.33M;

        /// <summary>
        /// Rates are stored as fractions, so 0.0976 means 9.76 percent and is multiplied by the
        /// base directly.
        /// </summary>
        public const decimal SKLADKA_UBEZPIECZENIA_EMERYTALNEGO_2012 = 0.0976M;
        public const decimal SKLADKA_UBEZPIECZENIA_RENTOWEGO_2012 = 0.015M;
        public const decimal SKLADKA_UBEZPIECZENIA_CHOROBOWEGO_2012 = 0.0245M;
        public const decimal SKLADKA_UBEZPIECZENIA_ZDROWOTNEGO_2012 = 0.09M;
        public const decimal ODLICZENIE_SKLADKI_ZDROWOTNEJ_2012 = 0.0775M;
        public const decimal PODATEK_PROG1_2012 = 0.18M;
        public const decimal PODATEK_PROG2_2012 = 0.32M;
        public const decimal PODATEK_PROG1_2019 = 0.17M;
        public const decimal PODATEK_PROG1_2019_PRZEJSCIOWY = 0.1775M;
        public const decimal PODATEK_PROG1_2022 = 0.12M;
        public const decimal PODATEK_CUDZOZIEMIEC = 0.2M;
        public const decimal KOSZT_UZYSKANIA_2012 = 111.25M;
        public const decimal KOSZT_UZYSKANIA_DOJAZD_2012 = 139.06M;
        public const decimal KOSZT_UZYSKANIA_2019 = 250M;
        public const decimal KOSZT_UZYSKANIA_DOJAZD_2019 = 300M;
        public const decimal PRACODAWCA_SKLADKA_EMERYTALNA_2012 = 0.0976M;
        public const decimal PRACODAWCA_SKLADKA_RENTOWA_2012 = 0.065M;
        public const decimal PRACODAWCA_SKLADKA_WYPADKOWA_2012 = 0.0193M;
        public const decimal PRACODAWCA_SKLADKA_WYPADKOWA_2015 = 0.018M;
        public const decimal SUMA_SKLADKA_RENTOWA = 0.080M;
        public const decimal PRACODAWCA_FP_2012 = 0.0245M;
        public const decimal PRACODAWCA_FGSP_2012 = 0.001M;
        public const decimal PRACODAWCA_FEP_2012 = 0.015M;

        public const decimal UMOWA_ZLECENIA_DZIELO_RYCZALT_MAX = 200;

        public const decimal MINIMALNA_WYSOKOSC_MACIERZYNSKIEGO = 1000;

        public const decimal ULGA_DLA_KLASY_SREDNIEJ_PROG1 = 0.0668M;
        public const decimal ULGA_DLA_KLASY_SREDNIEJ_PROG2 = 0.0735M;
        public const decimal ULGA_DLA_KLASY_SREDNIEJ_KWOTA1 = 380.5M;
        /// <summary>
        /// A repeating decimal written out to the full precision of decimal rather than rounded to
        /// cents, so sums built from it keep their precision.
        /// </summary>
        public const decimal ULGA_DLA_KLASY_SREDNIEJ_KWOTA2 = 819.0833333333333333333333333M;
        public const decimal ULGA_DLA_KLASY_SREDNIEJ_WSPOLCZYNNIK = 0.17M;

        public const decimal WLASCICIEL_ZDROWOTNE_PODSTAWA = 5825.89M;

        /// <summary>
        /// Unlike the fractional rates above, the PPK values and
        /// PROCENT_WYNAGRODZENIA_PODCZAS_PRZESTOJU are percentages, so 1.5 must be divided by 100
        /// before it is applied.
        /// </summary>
        public const decimal PPK_PROCENT_PRACODAWCA = 1.5M;
        public const decimal PPK_PROCENT_PRACOWNIK = 2.0M;

        public const decimal PROCENT_WYNAGRODZENIA_PODCZAS_PRZESTOJU = 50;

        //Delegacje
        public const decimal KOSZT_DELEGACJI_KRAJOWEJ_DOBA = 30M;
        public const decimal KOSZT_DELEGACJI_KRAJOWEJ_DOBA_2022 = 38M;
        /// <summary>
        /// The literal has no M suffix; the int 45 converts implicitly to the decimal 45.
        /// </summary>
        public const decimal KOSZT_DELEGACJI_KRAJOWEJ_DOBA_2023 = 45;

        //TypyUmów
        public const int OKRES_PROBNY = 1;
        public const int CZAS_OKRESLONY = 2;
        public const int CZAS_NIEOKRESLONY = 3;
        public const int ZASTEPSTWO = 4;
        public const int UMOWA_ZLECENIE = 5;
        public const int UMOWA_DZIELO = 6;
        public const int UMOWA_ZLECENIA_CZAS = 7;
        public const int OSOBA_WSPOLPRACUJACA = 8;
        public const int CZLONEK_ZARZADU = 9;

        //OkresyWypowiedzenia
        public const int TYGODNIE = 0;
        public const int MIESIACE = 1;

        //ZasadaWynagrodzenia
        public const int WYNAGRODZENIE_PRZELEW = 1;
        public const int WYNAGRODZENIE_GOTOWKA = 2;

        /// <summary>
        /// These cost codes are not listed in numeric order: KOSZTY_50_PROCENT is 3 and
        /// KOSZTY_KONTRAKT_MENADZERSKI is 7. All seven values are distinct, so compare them by
        /// value and not by their position here.
        /// </summary>
        public const int BRAK_KOSZTÓW = 1;
        public const int KOSZTY_STANDARDOWE = 2;
        public const int KOSZTY_POWIEKSZONE_O_DOJAZDY = 4;
        public const int KOSZTY_KONTRAKT_MENADZERSKI = 7;
        public const int KOSZTY_50_PROCENT = 3;

        public const int KOSZTY_50_PROCENT_PLUS_STANDARD = 5;
        public const int KOSZTY_50_PROCENT_PLUS_DOJAZDY = 6;

        /// <summary>
        /// The numbers in these names differ from the values, which are 0, 1 and 2.
        /// </summary>
        public const int KWOTA_ZMNIEJSZAJACA_12 = 0;
        public const int KWOTA_ZMNIEJSZAJACA_24 = 1;
        public const int KWOTA_ZMNIEJSZAJACA_36 = 2;
    }
}
