/*
 * Defines fixed pick lists for invoice fields. Each list is a Collection of DataFieldListItem
 * filled in its constructor, and public constants name the item keys so callers can compare stored
 * values without bare numbers. GTU and Procedura build either long descriptive labels or bare
 * symbols depending on their opis flag. Both offer paired static Symbol overloads that translate
 * between the integer key and the symbol text. Waluta adds static lookups from a currency key or
 * code to a printed symbol or code. RodzajeCen and Waluta.Symbol read the settings store, so their
 * output follows the current configuration, while the other lists are built only from values
 * written in the code.
 */
using System.Collections.ObjectModel;
using Galnevex.Library;

namespace TalroVia.Faktura
{
  /// <summary>
  /// Lista grup towarów i usług
  /// </summary>
  public class GTU : Collection<DataFieldListItem>
  {
    /// <summary>
    /// Zero marks the absence of a group: it is the key of the empty first list entry and the value
    /// Symbol(string) returns for any text it does not recognise.
    /// </summary>
    public const int Brak = 0;
    /// <summary>
    /// Keys GTU_01 through GTU_13 equal their group number, so key 5 pairs with the text GTU_05 in
    /// both Symbol overloads.
    /// </summary>
    public const int GTU_01 = 1;
    public const int GTU_02 = 2;
    public const int GTU_03 = 3;
    public const int GTU_04 = 4;
    public const int GTU_05 = 5;
    public const int GTU_06 = 6;
    public const int GTU_07 = 7;
    public const int GTU_08 = 8;
    public const int GTU_09 = 9;
    public const int GTU_10 = 10;
    public const int GTU_11 = 11;
    public const int GTU_12 = 12;
    public const int GTU_13 = 13;

    /// <summary>
    /// Fills the list with fourteen entries in ascending key order: an empty entry with key 0
    /// first, so a selector can show no group, then groups 1 to 13. With opis true each text is the
    /// symbol followed by its full description; with opis false it is the bare symbol, the same
    /// string Symbol(int) returns for that key.
    /// </summary>
    public GTU(bool opis)
      : base()
    {
      // The blank entry comes first in both forms, so list index and key coincide here (index 3
      // holds key 3); this holds only while entries stay in this order.
      Add(new DataFieldListItem(0L, ""));
      if (opis)
      {
        Add(new DataFieldListItem(1L, "GTU_01 - Dostawa napojów alkoholowych -alkoholu etylowego, piwa, wina, napojów fermentowanych i wyrobów pośrednich, w rozumieniu przepisów o podatku akcyzowym"));
        Add(new DataFieldListItem(2L, "GTU_02 - Dostawa towarów, o których mowa w art. 103 ust. 5aa ustawy"));
        Add(new DataFieldListItem(3L, "GTU_03 - Dostawa oleju opałowego w rozumieniu przepisów o podatku akcyzowym oraz olejów smarowych, pozostałych olejów o kodach CN od 2710 19 71 do 2710 19 99, z wyłączeniem wyrobów o kodzie CN 2710 19 85(oleje białe, parafina ciekła) oraz smarów plastycznych zaliczanych do kodu CN 2710 19 99, olejów smarowych o kodzie CN 2710 20 90, preparatów smarowych objętych pozycją CN 3403, z wyłączeniem smarów plastycznych objętych tą pozycją"));
        Add(new DataFieldListItem(4L, "GTU_04 - Dostawa wyrobów tytoniowych, suszu tytoniowego, płynu do papierosów elektronicznych i wyrobów nowatorskich, w rozumieniu przepisów o podatku akcyzowym"));
        Add(new DataFieldListItem(5L, "GTU_05 - Dostawa odpadów - wyłącznie określonych w poz. 79 - 91 załącznika nr 15 do ustawy"));
        Add(new DataFieldListItem(6L, "GTU_06 - Dostawa urządzeń elektronicznych oraz części i materiałów do nich, wyłącznie określonych w poz. 7 - 9, 59 - 63, 65, 66, 69 i 94 - 96 załącznika nr 15 do ustawy"));
        Add(new DataFieldListItem(7L, "GTU_07 - Dostawa pojazdów oraz części samochodowych o kodach wyłącznie CN 8701 - 8708 oraz CN 8708 10"));
        Add(new DataFieldListItem(8L, "GTU_08 - Dostawa metali szlachetnych oraz nieszlachetnych -wyłącznie określonych w poz. 1 - 3 załącznika nr 12 do ustawy oraz w poz. 12 - 25, 33 - 40, 45, 46, 56 i 78 załącznika nr 15 do ustawy"));
        Add(new DataFieldListItem(9L, "GTU_09 - Dostawa leków oraz wyrobów medycznych -produktów leczniczych, środków spożywczych specjalnego przeznaczenia żywieniowego oraz wyrobów medycznych, objętych obowiązkiem zgłoszenia, o którym mowa w art. 37av ust. 1 ustawy z dnia 6 września 2001 r. - Prawo farmaceutyczne(Dz.U.z 2019 r.poz. 499, z późn.zm.)"));
        Add(new DataFieldListItem(10L, "GTU_10 - Dostawa budynków, budowli i gruntów"));
        Add(new DataFieldListItem(11L, "GTU_11 - Świadczenie usług w zakresie przenoszenia uprawnień do emisji gazów cieplarnianych, o których mowa w ustawie z dnia 12 czerwca 2015 r.o systemie handlu uprawnieniami do emisji gazów cieplarnianych(Dz.U.z 2018 r.poz. 1201 i 2538 oraz z 2019 r.poz. 730, 1501 i 1532)"));
        Add(new DataFieldListItem(12L, "GTU_12 - Świadczenie usług o charakterze niematerialnym -wyłącznie: doradczych, księgowych, prawnych, zarządczych, szkoleniowych, marketingowych, firm centralnych(head offices), reklamowych, badania rynku i opinii publicznej, w zakresie badań naukowych i prac rozwojowych"));
        Add(new DataFieldListItem(13L, "GTU_13 - Świadczenie usług transportowych i gospodarki magazynowej - Sekcja H PKWiU 2015 symbol ex 49.4, ex 52.1"));
      }
      else
      {
        Add(new DataFieldListItem(1L, "GTU_01"));
        Add(new DataFieldListItem(2L, "GTU_02"));
        Add(new DataFieldListItem(3L, "GTU_03"));
        Add(new DataFieldListItem(4L, "GTU_04"));
        Add(new DataFieldListItem(5L, "GTU_05"));
        Add(new DataFieldListItem(6L, "GTU_06"));
        Add(new DataFieldListItem(7L, "GTU_07"));
        Add(new DataFieldListItem(8L, "GTU_08"));
        Add(new DataFieldListItem(9L, "GTU_09"));
        Add(new DataFieldListItem(10L, "GTU_10"));
        Add(new DataFieldListItem(11L, "GTU_11"));
        Add(new DataFieldListItem(12L, "GTU_12"));
        Add(new DataFieldListItem(13L, "GTU_13"));
      }
    }

    /// <summary>
    /// Maps a group key to its bare symbol; Brak and any value outside 1 to 13 give empty text, so
    /// 7 gives GTU_07 while 0 or 14 give an empty string.
    /// </summary>
    public static string Symbol(int gtu)
    {
      switch (gtu)
      {
        case GTU_01: return "GTU_01";
        case GTU_02: return "GTU_02";
        case GTU_03: return "GTU_03";
        case GTU_04: return "GTU_04";
        case GTU_05: return "GTU_05";
        case GTU_06: return "GTU_06";
        case GTU_07: return "GTU_07";
        case GTU_08: return "GTU_08";
        case GTU_09: return "GTU_09";
        case GTU_10: return "GTU_10";
        case GTU_11: return "GTU_11";
        case GTU_12: return "GTU_12";
        case GTU_13: return "GTU_13";
        default: return "";
      }
    }

    /// <summary>
    /// Reverse of Symbol(int), matching the exact symbol text case-sensitively as a C# string
    /// switch does; lower-case input, null and the long labels built when opis is true all fall to
    /// Brak.
    /// </summary>
    public static int Symbol(string gtu)
    {
      switch (gtu)
      {
        case "GTU_01": return GTU_01;
        case "GTU_02": return GTU_02;
        case "GTU_03": return GTU_03;
        case "GTU_04": return GTU_04;
        case "GTU_05": return GTU_05;
        case "GTU_06": return GTU_06;
        case "GTU_07": return GTU_07;
        case "GTU_08": return GTU_08;
        case "GTU_09": return GTU_09;
        case "GTU_10": return GTU_10;
        case "GTU_11": return GTU_11;
        case "GTU_12": return GTU_12;
        case "GTU_13": return GTU_13;
        default: return Brak;
      }
    }
  }

  /// <summary>
  /// Lista wyliczania cen
  /// </summary>
  public class WyliczanieCen : Collection<DataFieldListItem>
  {
    /// <summary>
    /// Keys start at 1, so this list has no zero entry and a stored 0 matches neither constant.
    /// </summary>
    public const int OdNetto = 1;
    public const int OdBrutto = 2;

    public WyliczanieCen()
      : base()
    {
      Add(new DataFieldListItem(OdNetto, "Od netto"));
      Add(new DataFieldListItem(OdBrutto, "Od brutto"));
    }
  }

  /// <summary>
  /// Two-entry list of price change kinds, decrease keyed 1 and increase keyed 2, added in that
  /// order.
  /// </summary>
  public class RodzajPrzeceny : Collection<DataFieldListItem>
  {
    public const int Obnizka = 1;
    public const int Podwyzka = 2;

    public RodzajPrzeceny()
      : base()
    {
      Add(new DataFieldListItem(Obnizka, "Obniżka"));
      Add(new DataFieldListItem(Podwyzka, "Podwyżka"));
    }
  }

  /// <summary>
  /// Price-level list whose four display names come from configuration instead of from the code.
  /// </summary>
  public class RodzajeCen : Collection<DataFieldListItem>
  {
    public const int Cena1 = 1;
    public const int Cena2 = 2;
    public const int Cena3 = 3;
    public const int Cena4 = 4;

    public RodzajeCen()
      : base()
    {
      // Each label is read from the Ogolne section under the key named like its constant; an unset
      // key yields an empty label, but keys 1 to 4 are still added, so the list always has four
      // rows.
      Add(new DataFieldListItem(Cena1, Settings.ReadString("Ogolne", "Cena1", "")));
      Add(new DataFieldListItem(Cena2, Settings.ReadString("Ogolne", "Cena2", "")));
      Add(new DataFieldListItem(Cena3, Settings.ReadString("Ogolne", "Cena3", "")));
      Add(new DataFieldListItem(Cena4, Settings.ReadString("Ogolne", "Cena4", "")));
    }
  }

  /// <summary>
  /// Lista wyliczania rabatów
  /// </summary>
  public class WyliczanieRabatow : Collection<DataFieldListItem>
  {
    /// <summary>
    /// Keys are 0 and -1 rather than small positive numbers as in WyliczanieCen, so stored choices
    /// must be compared against these constants and never against 1 or 2.
    /// </summary>
    public const int OdCeny = 0;
    public const int OdWartosci = -1;

    public WyliczanieRabatow()
      : base()
    {
      Add(new DataFieldListItem(OdCeny, "Od ceny jednostkowej"));
      Add(new DataFieldListItem(OdWartosci, "Od wartości"));
    }
  }

  /// <summary>
  /// Lista wyliczania zestawienia VAT
  /// </summary>
  public class WyliczanieZestawieniaVAT : Collection<DataFieldListItem>
  {
    /// <summary>
    /// Same 0 and -1 key pattern as WyliczanieRabatow: 0 selects the summary built from the net or
    /// gross sum, -1 the one summing each position's net, VAT and gross.
    /// </summary>
    public const int OdSumyNettoBrutto = 0;
    public const int SumaPozycji = -1;

    public WyliczanieZestawieniaVAT()
      : base()
    {
      Add(new DataFieldListItem(OdSumyNettoBrutto, "Od sumy netto lub brutto"));
      Add(new DataFieldListItem(SumaPozycji, "Suma netto, VAT, brutto pozycji"));
    }
  }

  /// <summary>
  /// Lista procedur uproszczonych
  /// </summary>
  public class Procedura : Collection<DataFieldListItem>
  {
    /// <summary>
    /// Brak is 0 as in GTU; the other keys run from 3 to 15, skip 13 and are added out of numeric
    /// order, so list index must never be taken as the key.
    /// </summary>
    public const int Brak = 0;
    public const int WSTO_EE = 14;
    public const int IED = 15;
    public const int TP = 3;
    public const int TT_WNT = 4;
    public const int TT_D = 5;
    public const int MR_T = 6;
    public const int MR_UZ = 7;
    public const int I_42 = 8;
    public const int I_63 = 9;
    public const int B_SPV = 10;
    public const int B_SPV_DOSTAWA = 11;
    public const int B_MPV_PROWIZJA = 12;

    /// <summary>
    /// Builds thirteen entries: the empty key-0 entry, then WSTO_EE (14) and IED (15), then keys 3
    /// to 12 ascending. As in GTU, opis chooses between full descriptions and bare symbols.
    /// </summary>
    public Procedura(bool opis) : base()
    {
      Add(new DataFieldListItem(0L, ""));
      if (opis)
      {
        Add(new DataFieldListItem(14L, "WSTO_EE - Wewnątrzwspólnotowa sprzedaży na odległość towarów, które w momencie rozpoczęcia ich wysyłki lub transportu znajdują się na terytorium kraju, oraz świadczenie usług telekomunikacyjnych, nadawczych i elektronicznych, o których mowa w art. 28k ustawy, na rzecz podmiotów niebędących podatnikami, posiadających siedzibę, stałe miejsce zamieszkania lub miejsce pobytu na terytorium państwa członkowskiego innym niż terytorium kraju"));
        Add(new DataFieldListItem(15L, "IED - Dostawa towarów, o której mowa w art. 7a ust. 1 i 2 ustawy, dokonana przez podatnika ułatwiającego tę dostawę, który nie korzysta z procedury szczególnej, o której mowa w dziale XII w rozdziale 6a lub 9 ustawy lub w odpowiadających im regulacjach, dla której miejscem dostawy jest terytorium kraju"));
        Add(new DataFieldListItem(3L, "TP - Istniejące powiązania między nabywcą a dokonującym dostawy towarów lub usługodawcą, o których mowa w art. 32 ust. 2 pkt 1 ustawy"));
        Add(new DataFieldListItem(4L, "WNT_NabycieWewnatrzwspolnotowe - Wewnątrzwspólnotowe nabycie towarów dokonane przez drugiego w kolejności podatnika VAT w ramach transakcji trójstronnej w procedurze uproszczonej, o której mowa w dziale XII rozdziale 8 ustawy"));
        Add(new DataFieldListItem(5L, "TT_D - Dostawa towarów poza terytorium kraju dokonana przez drugiego w kolejności podatnika VAT w ramach transakcji trójstronnej w procedurze uproszczonej, o której mowa w dziale XII rozdziale 8 ustawy"));
        Add(new DataFieldListItem(6L, "MR_T - Świadczenie usług turystyki opodatkowane na zasadach marży zgodnie z art. 119 ustawy"));
        Add(new DataFieldListItem(7L, "MR_UZ - Dostawa towarów używanych, dzieł sztuki, przedmiotów kolekcjonerskich i antyków, opodatkowana na zasadach marży zgodnie z art. 120 ustawy"));
        Add(new DataFieldListItem(8L, "I_42 - Wewnątrzwspólnotowa dostawa towarów następująca po imporcie tych towarów w ramach procedury celnej 42(import)"));
        Add(new DataFieldListItem(9L, "I_63 - Wewnątrzwspólnotowa dostawa towarów następująca po imporcie tych towarów w ramach procedury celnej 63(import)"));
        Add(new DataFieldListItem(10L, "B_SPV - Transfer bonu jednego przeznaczenia dokonany przez podatnika działającego we własnym imieniu, opodatkowany zgodnie z art. 8a ust. 1 ustawy"));
        Add(new DataFieldListItem(11L, "B_SPV_DOSTAWA - Dostawa towarów oraz świadczenie usług, których dotyczy bon jednego przeznaczenia na rzecz podatnika, który wyemitował bon zgodnie z art. 8a ust. 4 ustawy"));
        Add(new DataFieldListItem(12L, "B_MPV_PROWIZJA - Świadczenie usług pośrednictwa oraz innych usług dotyczących transferu bonu różnego przeznaczenia, opodatkowane zgodnie z art. 8b ust. 2 ustawy"));
      }
      else
      {
        // These bare symbols are the strings Symbol(int) returns, so a selected text can be passed
        // back through Symbol(string) to recover its key.
        Add(new DataFieldListItem(14L, "WSTO_EE"));
        Add(new DataFieldListItem(15L, "IED"));
        Add(new DataFieldListItem(3L, "TP"));
        Add(new DataFieldListItem(4L, "TT_WNT"));
        Add(new DataFieldListItem(5L, "TT_D"));
        Add(new DataFieldListItem(6L, "MR_T"));
        Add(new DataFieldListItem(7L, "MR_UZ"));
        Add(new DataFieldListItem(8L, "I_42"));
        Add(new DataFieldListItem(9L, "I_63"));
        Add(new DataFieldListItem(10L, "B_SPV"));
        Add(new DataFieldListItem(11L, "B_SPV_DOSTAWA"));
        Add(new DataFieldListItem(12L, "B_MPV_PROWIZJA"));
      }
    }

    /// <summary>
    /// Returns the symbol for a listed key and empty text for Brak and for any unlisted value such
    /// as 1, 2 or 13.
    /// </summary>
    public static string Symbol(int procedura)
    {
      switch (procedura)
      {
        case WSTO_EE: return "WSTO_EE";
        case IED: return "IED";
        case TP: return "TP";
        case TT_WNT: return "TT_WNT";
        case TT_D: return "TT_D";
        case MR_T: return "MR_T";
        case MR_UZ: return "MR_UZ";
        case I_42: return "I_42";
        case I_63: return "I_63";
        case B_SPV: return "B_SPV";
        case B_SPV_DOSTAWA: return "B_SPV_DOSTAWA";
        case B_MPV_PROWIZJA: return "B_MPV_PROWIZJA";
        default: return "";
      }
    }

    /// <summary>
    /// Exact-text reverse lookup; unknown text, null and the descriptive labels all return Brak.
    /// </summary>
    public static int Symbol(string procedura)
    {
      switch (procedura)
      {
        case "WSTO_EE": return WSTO_EE;
        case "IED": return IED;
        case "TP": return TP;
        case "TT_WNT": return TT_WNT;
        case "TT_D": return TT_D;
        case "MR_T": return MR_T;
        case "MR_UZ": return MR_UZ;
        case "I_42": return I_42;
        case "I_63": return I_63;
        case "B_SPV": return B_SPV;
        case "B_SPV_DOSTAWA": return B_SPV_DOSTAWA;
        case "B_MPV_PROWIZJA": return B_MPV_PROWIZJA;
        default: return Brak;
      }
    }
  }

  /// <summary>
  /// Lista rodzajów numeracji
  /// </summary>
  public class RodzajNumeracji : Collection<DataFieldListItem>
  {
    /// <summary>
    /// Numbering modes keyed 1 to 4; Wlasna is the only one the constructor can leave out.
    /// </summary>
    public const int Reczna = 1;
    public const int Miesieczna = 2;
    public const int Roczna = 3;
    public const int Wlasna = 4;

    /// <summary>
    /// With wlasna false the list ends after the three built-in modes, so Wlasna cannot be picked
    /// from it although its constant remains; the default true keeps all four.
    /// </summary>
    public RodzajNumeracji(bool wlasna = true)
      : base()
    {
      Add(new DataFieldListItem(Reczna, "Numeracja ręczna"));
      Add(new DataFieldListItem(Miesieczna, "Numeracja miesięczna"));
      Add(new DataFieldListItem(Roczna, "Numeracja roczna"));
      if (wlasna)
        Add(new DataFieldListItem(Wlasna, "Numeracja własna według schematu"));
    }
  }

  /// <summary>
  /// Lista sposobów rozliczenia faktury
  /// </summary>
  public class SposobRozliczenia : Collection<DataFieldListItem>
  {
    /// <summary>
    /// Keys here are booleans, so the choice is held as true for settlement in złoty and false for
    /// settlement in the invoice currency.
    /// </summary>
    public const bool Zlotowki = true;
    public const bool Waluta = false;

    public SposobRozliczenia()
      : base()
    {
      Add(new DataFieldListItem(Zlotowki, "W złotówkach"));
      Add(new DataFieldListItem(Waluta, "W walucie"));
    }
  }

  /// <summary>
  /// Lista walut
  /// </summary>
  public class Waluta : Collection<DataFieldListItem>
  {
    /// <summary>
    /// Currency keys 0 to 19; PLN is 0 and is also the fallback key used by Symbol().
    /// </summary>
    public const int PLN = 0;
    public const int USD = 1;
    public const int EUR = 2;
    public const int HUF = 3;
    public const int CHF = 4;
    public const int GBP = 5;
    public const int UAH = 6;
    public const int JPY = 7;
    public const int CZK = 8;
    public const int DKK = 9;
    public const int EEK = 10;
    public const int ISK = 11;
    public const int NOK = 12;
    public const int SEK = 13;
    public const int HRK = 14;
    public const int RON = 15;
    public const int BGN = 16;
    public const int LTL = 17;
    public const int LVL = 18;
    public const int RUB = 19;

    /// <summary>
    /// Adds seventeen entries in the order written; EEK, LTL and LVL have constants but no row, so
    /// those keys never appear as choices and the int lookups below return empty text for them.
    /// </summary>
    public Waluta()
      : base()
    {
      Add(new DataFieldListItem(PLN, "Polski złoty (PLN)"));
      Add(new DataFieldListItem(USD, "Dolar amerykański (USD)"));
      Add(new DataFieldListItem(EUR, "Euro (EUR)"));
      Add(new DataFieldListItem(HUF, "Forint węgierski (HUF)"));
      Add(new DataFieldListItem(CHF, "Frank szwajcarski (CHF)"));
      Add(new DataFieldListItem(GBP, "Funt brytyjski (GBP)"));
      Add(new DataFieldListItem(UAH, "Hrywna ukraińska (UAH)"));
      Add(new DataFieldListItem(JPY, "Jen japoński (JPY)"));
      Add(new DataFieldListItem(CZK, "Korona czeska (CZK)"));
      Add(new DataFieldListItem(DKK, "Korona duńska (DKK)"));
      Add(new DataFieldListItem(ISK, "Korona islandzka (ISK)"));
      Add(new DataFieldListItem(NOK, "Korona norweska (NOK)"));
      Add(new DataFieldListItem(SEK, "Korona szwedzka (SEK)"));
      Add(new DataFieldListItem(HRK, "Kuna chorwacka (HRK)"));
      Add(new DataFieldListItem(RON, "Lej rumuński (RON)"));
      Add(new DataFieldListItem(BGN, "Lew bułgarski (BGN)"));
      Add(new DataFieldListItem(RUB, "Rubel rosyjski (RUB)"));
    }

    /// <summary>
    /// Zwraca symbol waluty na podstawie kodu waluty
    /// </summary>
    public static string SymbolWaluty(int waluta)
    {
      // Keys with a common sign map to it (0 to zł, 1 to $, 2 to €, 5 to £, 7 to ¥), the other
      // listed keys return their three-letter code, and any other key gives empty text.
      switch (waluta)
      {
        case PLN: return "zł";
        case USD: return "$";
        case EUR: return "€";
        case HUF: return "HUF";
        case CHF: return "CHF";
        case GBP: return "£";
        case UAH: return "UAH";
        case JPY: return "¥";
        case CZK: return "CZK";
        case DKK: return "DKK";
        case ISK: return "ISK";
        case NOK: return "NOK";
        case SEK: return "SEK";
        case HRK: return "HRK";
        case RON: return "RON";
        case BGN: return "BGN";
        case RUB: return "RUB";
        default: return "";
      }
    }

    /// <summary>
    /// Zwraca symbol waluty na podstawie identyfikatora waluty
    /// </summary>
    public static string SymbolWaluty(string waluta)
    {
      // The set of replaced codes depends on the active database engine: under PostgreSql only PLN
      // and USD become signs, while other engines also replace EUR, GBP and JPY.
      if (DataBase.DataBaseEngine == DataBaseEngine.PostgreSql)
      {
        switch (waluta)
        {
          case "PLN": return "zł";
          case "USD": return "$";
        }
      }
      else
      {
        switch (waluta)
        {
          case "PLN": return "zł";
          case "USD": return "$";
          case "EUR": return "€";
          case "GBP": return "£";
          case "JPY": return "¥";
        }
      }
      // Any code not replaced above is returned unchanged, so EUR under PostgreSql comes back as
      // EUR and null comes back as null.
      return waluta;
    }

    /// <summary>
    /// Zwraca identyfikator waluty na podstawie jej kodu
    /// </summary>
    public static string IdentyfikatorWaluty(int waluta)
    {
      // Gives the three-letter code for the seventeen keys the list shows; any other key,
      // including EEK, LTL and LVL, gives empty text.
      switch (waluta)
      {
        case PLN: return "PLN";
        case USD: return "USD";
        case EUR: return "EUR";
        case HUF: return "HUF";
        case CHF: return "CHF";
        case GBP: return "GBP";
        case UAH: return "UAH";
        case JPY: return "JPY";
        case CZK: return "CZK";
        case DKK: return "DKK";
        case ISK: return "ISK";
        case NOK: return "NOK";
        case SEK: return "SEK";
        case HRK: return "HRK";
        case RON: return "RON";
        case BGN: return "BGN";
        case RUB: return "RUB";
        default: return "";
      }
    }

    /// <summary>
    /// Zwraca domyślny symbol waluty
    /// </summary>
    public static string Symbol()
    {
      // Reads the configured default currency key from the Ogolne section, with PLN as the
      // fallback (giving zł), and formats it through SymbolWaluty(int), so an unlisted stored key
      // yields empty text.
      return SymbolWaluty(Settings.ReadInt("Ogolne", "Waluta", PLN));
    }
  }

  /// <summary>
  /// Lista województw
  /// </summary>
  public class Wojewodztwa : Collection<DataFieldListItem>
  {
    /// <summary>
    /// Sixteen items built from the name alone with the single-argument DataFieldListItem
    /// constructor, so unlike the other lists there are no key constants to compare against.
    /// </summary>
    public Wojewodztwa()
      : base()
    {
      Add(new DataFieldListItem("dolnośląskie"));
      Add(new DataFieldListItem("kujawsko-pomorskie"));
      Add(new DataFieldListItem("lubelskie"));
      Add(new DataFieldListItem("lubuskie"));
      Add(new DataFieldListItem("łódzkie"));
      Add(new DataFieldListItem("małopolskie"));
      Add(new DataFieldListItem("mazowieckie"));
      Add(new DataFieldListItem("opolskie"));
      Add(new DataFieldListItem("podkarpackie"));
      Add(new DataFieldListItem("podlaskie"));
      Add(new DataFieldListItem("pomorskie"));
      Add(new DataFieldListItem("śląskie"));
      Add(new DataFieldListItem("świętokrzyskie"));
      Add(new DataFieldListItem("wielkopolskie"));
      Add(new DataFieldListItem("warmińsko-mazurskie"));
      Add(new DataFieldListItem("zachodniopomorskie"));
    }
  }
}
