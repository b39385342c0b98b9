/*
 * Imports one structured e-invoice from XML into the invoice tables: it picks a document type,
 * upserts a NAGLOWEK header keyed by the KSeF number, rebuilds its POZYCJA lines, VAT summary rows
 * and extra descriptions, then recalculates stock. Import is the entry point and hands the XML to
 * ImportFA3, which drives the rest through one XMLParser. Most helpers start by calling Reset on
 * that parser, and so does ImportFA3 between steps, because GetNextPart moves the parser's
 * position and later reads depend on it. The helpers fill one DataRow in a fixed order: issue date
 * before currency, and company data before place of issue. The contractor table is cached on the
 * instance and reused by every later import.
 */
using Galnevex.Library;
using TalroVia.Faktura;
using System;
using System.Collections.ObjectModel;
using System.Data;

namespace TalroVia.KSeF
{
  public class KSeFImport
  {
    /// <summary>
    /// Contractor rows loaded on first use by PrzepiszPodmioty and kept for the life of this
    /// instance, so contractors added after the first load are not seen by it.
    /// </summary>
    private DataTable kontrahenci;

    /// <summary>
    /// Starts with no cache, so the first PrzepiszPodmioty call that needs a NIP match loads the
    /// KONTRAHENT table.
    /// </summary>
    public KSeFImport() => this.kontrahenci = null;

    /// <summary>
    /// Finds an inventory record for an invoice line. It ORs together the non-empty name, code and
    /// GTIN conditions, selects every matching KARTOTEKA row and lets WybierzKartoteke choose one.
    /// It returns 0 when all three inputs are empty or no single row can be chosen, and ImportFA3
    /// then stores 0 as the line's ID_KARTOTEKA.
    /// </summary>
    private long IdKartoteki(string nazwa, string kod, string gtin)
    {
      string warunek = "";
      if (nazwa != "")
        warunek = DataFunctions.Or(warunek, DataFunctions.WhereEquals("NAZWA", nazwa));
      if (kod != "")
        warunek = DataFunctions.Or(warunek, DataFunctions.WhereEquals("KOD", kod));
      if (gtin != "")
        warunek = DataFunctions.Or(warunek, DataFunctions.WhereEquals("GTIN", gtin));
      // With no usable key there is nothing to search on, so no query is run.
      if (warunek == "")
        return 0;
      DataTable dataTable = DataBase.Select("ID_KARTOTEKA, NAZWA, KOD, GTIN", "KARTOTEKA", warunek, "", "", 0, 0);
      DataRow kartoteka = this.WybierzKartoteke(dataTable, nazwa, kod, gtin);
      if (kartoteka != null)
        return Utils.ToLong(kartoteka["ID_KARTOTEKA"]);
      return 0;
    }

    /// <summary>
    /// Chooses one row from the OR-matched candidates. A lone candidate is accepted even if it
    /// matched only by name. With several candidates it tries pairs in this order: code and GTIN,
    /// code and name, GTIN and name. After that it tries code alone, then GTIN alone. Name alone is
    /// never enough. Example: two rows share KOD "A1" and only one also has GTIN "X", so for kod
    /// "A1" and gtin "X" the first pair picks that row.
    /// </summary>
    private DataRow WybierzKartoteke(
      DataTable kandydaci,
      string nazwa,
      string kod,
      string gtin)
    {
      if (kandydaci.Rows.Count == 1)
        return kandydaci.Rows[0];
      if (kandydaci.Rows.Count == 0)
        return null;
      // Each step accepts a row only if exactly one candidate fits, so an ambiguous pair falls
      // through to the next, weaker test.
      DataRow kartoteka = this.JednoznacznaKartoteka(kandydaci, "KOD", kod, "GTIN", gtin);
      if (kartoteka != null)
        return kartoteka;
      kartoteka = this.JednoznacznaKartoteka(kandydaci, "KOD", kod, "NAZWA", nazwa);
      if (kartoteka != null)
        return kartoteka;
      kartoteka = this.JednoznacznaKartoteka(kandydaci, "GTIN", gtin, "NAZWA", nazwa);
      if (kartoteka != null)
        return kartoteka;
      kartoteka = this.JednoznacznaKartoteka(kandydaci, "KOD", kod);
      if (kartoteka != null)
        return kartoteka;
      return this.JednoznacznaKartoteka(kandydaci, "GTIN", gtin);
    }

    /// <summary>
    /// Returns the single candidate whose two fields both equal the given values. It returns null
    /// when either value is empty, when no row matches, or as soon as a second match appears.
    /// </summary>
    private DataRow JednoznacznaKartoteka(
      DataTable kandydaci,
      string pole1,
      string wartosc1,
      string pole2,
      string wartosc2)
    {
      if (wartosc1 == "" || wartosc2 == "")
        return null;
      DataRow jednoznacznaKartoteka = null;
      foreach (DataRow row in kandydaci.Rows)
      {
        if (Utils.ToString(row[pole1]) == wartosc1 && Utils.ToString(row[pole2]) == wartosc2)
        {
          // A second match makes the pair ambiguous, so the search stops with null instead of
          // picking one.
          if (jednoznacznaKartoteka != null)
            return null;
          jednoznacznaKartoteka = row;
        }
      }
      return jednoznacznaKartoteka;
    }

    /// <summary>
    /// Single-field form of the pair test: null for an empty value, no match or more than one
    /// match.
    /// </summary>
    private DataRow JednoznacznaKartoteka(DataTable kandydaci, string pole, string wartosc)
    {
      if (wartosc == "")
        return null;
      DataRow jednoznacznaKartoteka = null;
      foreach (DataRow row in kandydaci.Rows)
      {
        if (Utils.ToString(row[pole]) == wartosc)
        {
          if (jednoznacznaKartoteka != null)
            return null;
          jednoznacznaKartoteka = row;
        }
      }
      return jednoznacznaKartoteka;
    }

    /// <summary>
    /// Turns an XML annotation flag into a boxed bool that is true only when the value's text is
    /// exactly "1". It is used for the split-payment flag.
    /// </summary>
    private object Adnotacja(object wartosc) => wartosc.ToString() == "1";

    /// <summary>
    /// Splits an address given on one line into postal code, locality and street part. It returns
    /// false unless exactly one of the two lines is non-empty, or when no code is found. For "ul.
    /// Polna 5, 00-950 Warszawa" the code is "00-950". The locality is the text after the code up
    /// to the next comma, here "Warszawa". Removing both from the line and trimming gives "ul.
    /// Polna 5,", and the trailing comma is then dropped.
    /// </summary>
    private bool RozbijAdres(
      string linia1,
      string linia2,
      out string kod,
      out string miejscowosc,
      out string adres)
    {
      kod = "";
      miejscowosc = "";
      adres = "";
      string linia;
      if (!string.IsNullOrEmpty(linia1) && string.IsNullOrEmpty(linia2))
        linia = linia1;
      else if (string.IsNullOrEmpty(linia1) && !string.IsNullOrEmpty(linia2))
        linia = linia2;
      else
        return false;
      // The bound keeps index + 5 inside the string, and a line shorter than six characters is
      // never scanned.
      for (int index = 0; index <= linia.Length - 6; ++index)
      {
        // Matches two digits, a hyphen and three digits. The first such match wins.
        if (linia[index] >= '0' && linia[index] <= '9' && linia[index + 1] >= '0' && linia[index + 1] <= '9' && linia[index + 2] == '-' && linia[index + 3] >= '0' && linia[index + 3] <= '9' && linia[index + 4] >= '0' && linia[index + 4] <= '9' && linia[index + 5] >= '0' && linia[index + 5] <= '9')
        {
          kod = linia.Substring(index, 6).Trim();
          break;
        }
      }
      // The six matched characters contain no spaces, so Trim leaves them intact and a length
      // other than 6 only means no code was found.
      if (kod.Length != 6)
        return false;
      int startIndex = linia.IndexOf(kod) + 6;
      int przecinek = linia.IndexOf(",", startIndex);
      // Without a comma after the code, the rest of the line is the locality.
      miejscowosc = przecinek >= 0 ? linia.Substring(startIndex, przecinek - startIndex) : linia.Substring(startIndex);
      miejscowosc = miejscowosc.Trim();
      adres = linia;
      if (miejscowosc.Length > 0)
        adres = adres.Replace(miejscowosc, "");
      if (kod.Length > 0)
        adres = adres.Replace(kod, "");
      adres = adres.Trim();
      if (adres.Length > 0 && adres[adres.Length - 1] == ',')
        adres = adres.Substring(0, adres.Length - 1);
      return true;
    }

    /// <summary>
    /// Finds the first postal code in a line and treats the rest of the line, with the code removed
    /// and trimmed, as the locality. For "00-950 Warszawa" this gives "00-950" and "Warszawa". It
    /// returns false with empty outputs when no code is present.
    /// </summary>
    private bool ZnajdzKodMiejscowosc(string linia, out string kod, out string miejscowosc)
    {
      int index = 0;
      kod = "";
      miejscowosc = "";
      for (; index <= linia.Length - 6; ++index)
      {
        if (linia[index] >= '0' && linia[index] <= '9' && linia[index + 1] >= '0' && linia[index + 1] <= '9' && linia[index + 2] == '-' && linia[index + 3] >= '0' && linia[index + 3] <= '9' && linia[index + 4] >= '0' && linia[index + 4] <= '9' && linia[index + 5] >= '0' && linia[index + 5] <= '9')
        {
          kod = linia.Substring(index, 6).Trim();
          miejscowosc = linia.Replace(kod, "");
          miejscowosc = miejscowosc.Trim();
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Writes one VAT summary row for header idNaglowek, kind rodzaj and rate label identyfikator.
    /// The three amounts are converted to decimals first, and when all are zero nothing is written.
    /// The condition string keys the row by kind, header and identifier, and the callback fills it,
    /// so kind 1 and kind 4 rows for the same rate stay separate.
    /// </summary>
    private void DodajZestawienieVAT(
      object idNaglowek,
      int rodzaj,
      Decimal stawka,
      string identyfikator,
      object netto,
      object vat,
      object vatWaluta)
    {
      Decimal kwotaNetto = Utils.ToDecimal(netto);
      Decimal kwotaVat = Utils.ToDecimal(vat);
      Decimal kwotaVatWaluta = Utils.ToDecimal(vatWaluta);
      // Skipping all-zero rates keeps rates the invoice does not use out of the summary.
      if (kwotaNetto == new Decimal(0) && kwotaVat == new Decimal(0) && kwotaVatWaluta == new Decimal(0))
        return;
      DataBase.Post(DataFunctions.InsertUpdateIfExists("ZESTAWIENIE_VAT", string.Format("RODZAJ = {0} AND ID_NAGLOWEK = {1} AND VAT_IDENTYFIKATOR = '{2}'", rodzaj, idNaglowek, identyfikator), zestawienieVAT =>
      {
        zestawienieVAT["ID_NAGLOWEK"] = idNaglowek;
        zestawienieVAT["RODZAJ"] = rodzaj;
        zestawienieVAT["VAT_STAWKA"] = stawka;
        zestawienieVAT["VAT_IDENTYFIKATOR"] = identyfikator;
        zestawienieVAT["WARTOSC_NETTO_PLN"] = kwotaNetto;
        zestawienieVAT["WARTOSC_VAT_PLN"] = kwotaVat;
        zestawienieVAT["WARTOSC_BRUTTO_PLN"] = kwotaNetto + kwotaVat;
        // A currency VAT that is non-zero and differs from the PLN VAT marks a foreign-currency
        // rate. Only the currency VAT is then stored, and currency net and gross are set to 0.
        // Example: PLN VAT 230 and currency VAT 50 give WARTOSC_VAT 50 with net and gross 0.
        // Otherwise the currency columns copy the PLN ones.
        if (kwotaVatWaluta != new Decimal(0) && kwotaVat != kwotaVatWaluta)
        {
          zestawienieVAT["WARTOSC_NETTO"] = 0;
          zestawienieVAT["WARTOSC_VAT"] = kwotaVatWaluta;
          zestawienieVAT["WARTOSC_BRUTTO"] = 0;
        }
        else
        {
          zestawienieVAT["WARTOSC_NETTO"] = zestawienieVAT["WARTOSC_NETTO_PLN"];
          zestawienieVAT["WARTOSC_VAT"] = zestawienieVAT["WARTOSC_VAT_PLN"];
          zestawienieVAT["WARTOSC_BRUTTO"] = zestawienieVAT["WARTOSC_BRUTTO_PLN"];
        }
      }));
    }

    /// <summary>
    /// Maps the line's rate code to the label used in VAT_IDENTYFIKATOR and in the summary rows.
    /// Unknown codes give an empty label.
    /// </summary>
    private string VATIdentyfikator(object vat)
    {
      switch (vat.ToString())
      {
        case "0":
          return "0%";
        case "3":
          return "3%";
        case "4":
          return "4%";
        case "5":
          return "5%";
        case "7":
          return "7%";
        case "8":
          return "8%";
        case "22":
          return "22%";
        case "23":
          return "23%";
        case "np":
          return "np.";
        case "oo":
          return "o.o.";
        case "zw":
          return "zw.";
        default:
          return "";
      }
    }

    /// <summary>
    /// Numeric rate for the same codes. The "np", "oo" and "zw" codes and unknown codes all give 0,
    /// so no VAT is derived for them later.
    /// </summary>
    private Decimal VATStawka(object vat)
    {
      switch (vat.ToString())
      {
        case "0":
          return new Decimal(0);
        case "3":
          return new Decimal(3);
        case "4":
          return new Decimal(4);
        case "5":
          return new Decimal(5);
        case "7":
          return new Decimal(7);
        case "8":
          return new Decimal(8);
        case "22":
          return new Decimal(22);
        case "23":
          return new Decimal(23);
        default:
          return new Decimal(0);
      }
    }

    /// <summary>
    /// Chooses the DOKUMENT id for the invoice from three facts: whether the company is the seller
    /// or the buyer, whether the currency is foreign, and the invoice kind. It returns 0 when
    /// neither party's NIP matches the configured company NIP or the kind is not listed. ImportFA3
    /// then stops when no DOKUMENT row has the returned id.
    /// </summary>
    private long UstalDokument(XMLParser parser)
    {
      parser.Reset();
      // Both NIPs are reduced to digits before comparing, so formatting such as hyphens or a
      // country prefix does not matter. GetNextPart must succeed first, otherwise the flag is
      // false.
      bool firmaSprzedawca = parser.GetNextPart("Podmiot1") && Utils.OnlyNumbers(parser["NIP"]) == Utils.OnlyNumbers(Settings.ReadString("DaneFirmy", "NIP", ""));
      bool firmaNabywca = parser.GetNextPart("Podmiot2") && Utils.OnlyNumbers(parser["NIP"]) == Utils.OnlyNumbers(Settings.ReadString("DaneFirmy", "NIP", ""));
      parser.Reset();
      // An empty currency code is treated like PLN.
      bool walutowa = parser["KodWaluty"].ToString() != "PLN" && parser["KodWaluty"].ToString() != "";
      bool korekta = parser["RodzajFaktury"].ToString() == "KOR" || parser["RodzajFaktury"].ToString() == "KOR_ZAL" || parser["RodzajFaktury"].ToString() == "KOR_ROZ";
      string rodzaj = parser["RodzajFaktury"].ToString();
      // The seller test comes first, so when both parties carry the company NIP the seller branch
      // is used.
      if (firmaSprzedawca)
      {
        if (!walutowa)
        {
          if (!korekta)
          {
            switch (rodzaj)
            {
              case "VAT":
                return 2;
              case "ZAL":
                return 21;
              case "ROZ":
                return 28;
            }
          }
          else
          {
            switch (rodzaj)
            {
              case "KOR":
                return 3;
              case "KOR_ROZ":
                return 0;
              case "KOR_ZAL":
                return 252;
            }
          }
        }
        else if (!korekta)
        {
          switch (rodzaj)
          {
            case "VAT":
              return 7;
            case "ZAL":
              return 220;
            case "ROZ":
              return 230;
          }
        }
        else
        {
          switch (rodzaj)
          {
            case "KOR":
              return 8;
            case "KOR_ROZ":
              return 0;
            case "KOR_ZAL":
              return 253;
          }
        }
      }
      else if (firmaNabywca)
      {
        if (!walutowa)
        {
          if (!korekta)
          {
            switch (rodzaj)
            {
              case "VAT":
                return 10;
              case "ZAL":
                return 91;
              case "ROZ":
                return 92;
            }
          }
          else
          {
            switch (rodzaj)
            {
              case "KOR":
                return 11;
              case "KOR_ROZ":
                return 0;
              case "KOR_ZAL":
                return 95;
            }
          }
        }
        else if (!korekta)
        {
          switch (rodzaj)
          {
            case "VAT":
              return 80;
            case "ZAL":
              return 93;
            case "ROZ":
              return 94;
          }
        }
        else
        {
          switch (rodzaj)
          {
            case "KOR":
              return 81;
            case "KOR_ROZ":
              return 0;
            case "KOR_ZAL":
              return 96;
          }
        }
      }
      return 0;
    }

    /// <summary>
    /// Copies the type settings of the chosen document (its id, group, multiplier and recalculation
    /// flag) onto the header. MNOZNIK is later copied to each line and compared with line
    /// multipliers when splitting correction totals.
    /// </summary>
    private void PrzepiszDokument(DataRow naglowek, DataRow dokument)
    {
      naglowek["ID_DOKUMENT"] = dokument["ID_DOKUMENT"];
      naglowek["ID_GRUPA"] = dokument["ID_GRUPA"];
      naglowek["MNOZNIK"] = dokument["MNOZNIK"];
      naglowek["PRZELICZANY"] = dokument["PRZELICZANY"];
    }

    /// <summary>
    /// Fills the company fields from settings and the counterparty fields from the invoice. For a
    /// sales document the counterparty is the buyer part, Podmiot2, and otherwise the seller part,
    /// Podmiot1.
    /// </summary>
    private void PrzepiszPodmioty(DataRow naglowek, DataRow dokument, XMLParser parser)
    {
      parser.Reset();
      naglowek["FIRMA_NAZWA"] = Settings.ReadString("DaneFirmy", "NazwaFirmy", "");
      naglowek["FIRMA_ADRES"] = Settings.ReadString("DaneFirmy", "Adres", "");
      naglowek["FIRMA_NIP"] = Settings.ReadString("DaneFirmy", "NIP", "");
      naglowek["FIRMA_REGON"] = Settings.ReadString("DaneFirmy", "REGON", "");
      naglowek["FIRMA_KRS"] = Settings.ReadString("DaneFirmy", "KRS", "");
      naglowek["FIRMA_KOD"] = Settings.ReadString("DaneFirmy", "Kod", "");
      naglowek["FIRMA_MIEJSCOWOSC"] = Settings.ReadString("DaneFirmy", "Miejscowosc", "");
      naglowek["FIRMA_BDO"] = Settings.ReadString("DaneFirmy", "BDO", "");
      naglowek["FIRMA_EORI"] = Settings.ReadString("DaneFirmy", "EORI", "");
      naglowek["FIRMA_REX"] = Settings.ReadString("DaneFirmy", "REX", "");
      naglowek["FIRMA_KAPITAL"] = Settings.ReadString("DaneFirmy", "Kapital", "");
      if (Dokument.Sprzedaz(dokument["ID_DOKUMENT"]))
        parser.GetNextPart("Podmiot2");
      if (!Dokument.Sprzedaz(dokument["ID_DOKUMENT"]))
        parser.GetNextPart("Podmiot1");
      // When the XML carries the no-identifier marker, only the name is stored and no contractor
      // match is attempted.
      if (Utils.ToString(parser["Podmiot1"]).IndexOf("<BrakID>1</BrakID>") >= 0)
      {
        naglowek["PLATNIK_NAZWA"] = parser["Nazwa"];
      }
      else
      {
        string nip = Utils.OnlyNumbers(parser["NIP"]);
        naglowek["PLATNIK_NIP"] = nip;
        naglowek["PLATNIK_NAZWA"] = parser["Nazwa"];
        // The whole KONTRAHENT table is loaded once and cached, so each later import only scans it
        // in memory.
        if (this.kontrahenci == null)
          this.kontrahenci = DataBase.Select("*", "KONTRAHENT", "", "", "", 0, 0);
        foreach (DataRow row in this.kontrahenci.Rows)
        {
          // The first contractor whose NIP digits equal the invoice NIP is linked. If none
          // matches, ID_KONTRAHENT is left as it was.
          if (Utils.OnlyNumbers(row["NIP"]) == nip)
          {
            naglowek["ID_KONTRAHENT"] = row["ID_KONTRAHENT"];
            break;
          }
        }
      }
      string linia1 = parser["AdresL1"].ToString().Trim();
      string linia2 = parser["AdresL2"].ToString().Trim();
      string kod;
      string miejscowosc;
      string adres;
      if (this.RozbijAdres(linia1, linia2, out kod, out miejscowosc, out adres))
      {
        naglowek["PLATNIK_KOD"] = kod;
        naglowek["PLATNIK_MIEJSCOWOSC"] = miejscowosc;
        naglowek["PLATNIK_ADRES"] = adres;
      }
      else if (this.ZnajdzKodMiejscowosc(linia1, out kod, out miejscowosc))
      {
        naglowek["PLATNIK_KOD"] = kod;
        naglowek["PLATNIK_MIEJSCOWOSC"] = miejscowosc;
        naglowek["PLATNIK_ADRES"] = linia2;
      }
      else if (this.ZnajdzKodMiejscowosc(linia2, out kod, out miejscowosc))
      {
        naglowek["PLATNIK_KOD"] = kod;
        naglowek["PLATNIK_MIEJSCOWOSC"] = miejscowosc;
        naglowek["PLATNIK_ADRES"] = linia1;
      }
      else
      {
        // With no postal code anywhere, both address lines are appended to the name on separate
        // lines so the text is kept.
        naglowek["PLATNIK_NAZWA"] = naglowek["PLATNIK_NAZWA"]?.ToString() + "\r\n" + linia1 + "\r\n" + linia2;
      }
      naglowek["PLATNIK_RABAT"] = 0;
      naglowek["PLATNIK_CENA"] = 0;
      naglowek["ADRESAT_EMAIL"] = parser["Email"];
    }

    /// <summary>
    /// Sets the header currency from KodWaluty and the rate from KursWalutyZ. A missing or zero
    /// rate becomes 1, and the correction rate is copied before that fallback and fixed separately.
    /// It needs DATA_WYSTAWIENIA already set on the header, because a foreign-currency invoice
    /// still at rate 1 gets its rate from the NBP table A mid rate. That rate is looked up for the
    /// date Utils.BeforeWorkingDay gives for the issue date.
    /// </summary>
    public void PrzepiszWalute(DataRow naglowek, XMLParser parser)
    {
      parser.Reset();
      naglowek["WALUTA_IDENTYFIKATOR"] = parser["KodWaluty"];
      naglowek["WALUTA_SYMBOL"] = Waluta.SymbolWaluty(parser["KodWaluty"].ToString());
      naglowek["WALUTA_KURS"] = Utils.ToDecimal(parser["KursWalutyZ"]);
      naglowek["WALUTA_PRZELICZNIK"] = 1;
      naglowek["WALUTA_KURS_KOREKTA"] = naglowek["WALUTA_KURS"];
      naglowek["WALUTA_PRZELICZNIK_KOREKTA"] = naglowek["WALUTA_PRZELICZNIK"];
      if (Utils.ToFloat(naglowek["WALUTA_KURS"]) == 0.0)
        naglowek["WALUTA_KURS"] = 1;
      if (Utils.ToFloat(naglowek["WALUTA_KURS_KOREKTA"]) == 0.0)
        naglowek["WALUTA_KURS_KOREKTA"] = 1;
      // Leaves here for PLN, and for any foreign currency whose rate is already something other
      // than 1, so the web lookup runs only when it is needed.
      if (!(naglowek["WALUTA_IDENTYFIKATOR"].ToString() != "PLN") || !(Utils.ToDecimal(naglowek["WALUTA_KURS"]) == 1M))
        return;
      DateTime date = Utils.BeforeWorkingDay(Utils.ToDate(naglowek["DATA_WYSTAWIENIA"]));
      RateA rateA = new REST().NBPA(date, naglowek["WALUTA_IDENTYFIKATOR"].ToString());
      // When no rate comes back, the rate stays 1 and WALUTA_DATA is not set.
      if (rateA == null)
        return;
      naglowek["WALUTA_KURS"] = rateA.Mid;
      naglowek["WALUTA_DATA"] = date;
    }

    /// <summary>
    /// Builds UWAGI from every Informacje part's StopkaFaktury, one per line, joined with CRLF. It
    /// gives an empty string when there are none.
    /// </summary>
    public void PrzepiszUwagi(DataRow naglowek, XMLParser parser)
    {
      string uwagi = "";
      parser.Reset();
      parser.GetNextPart("Stopka");
      parser.Back();
      while (parser.GetNextPart("Informacje"))
      {
        if (uwagi.Length > 0)
          uwagi += "\r\n";
        uwagi += parser["StopkaFaktury"];
      }
      naglowek["UWAGI"] = uwagi;
    }

    /// <summary>
    /// Runs the whole import. It picks the document type and upserts the header with its fields,
    /// then totals and payment state. It posts the header, replaces the lines and adds up their GTU
    /// and procedure bits. It then writes the VAT summary and the correction or advance totals,
    /// replaces the extra descriptions, recalculates stock for the matched inventory records, and
    /// finally marks the document type and currency as used.
    /// </summary>
    private void ImportFA3(string dane, string KSeFNumber, string invoiceHash)
    {
      // Collects the inventory ids matched by the lines, for the stock recalculation at the end.
      Collection<long> kartoteki = new Collection<long>();
      XMLParser parser = new XMLParser(dane);
      long idDokumentu = this.UstalDokument(parser);
      DataRow dokument = DataBase.TopSelect("*", "DOKUMENT", string.Format("ID_DOKUMENT = {0}", idDokumentu), "", "");
      // An invoice whose document type cannot be worked out is not imported at all.
      if (dokument == null)
        return;
      parser.Reset();
      // The header is matched by KSeF number, with quotes doubled for SQL. A null or empty number
      // cannot match an existing row because of the non-empty test, so each such import writes a
      // new header, while a known number updates its header in place.
      DataRow naglowek1 = DataFunctions.InsertUpdateIfExists("NAGLOWEK", "NOT KSEF_REFERENCE_NUMBER IS NULL AND KSEF_REFERENCE_NUMBER <> '' AND KSEF_REFERENCE_NUMBER = '" + (KSeFNumber ?? "").Replace("'", "''") + "'", naglowek =>
      {
        naglowek["KSEF_REFERENCE_NUMBER"] = KSeFNumber;
        naglowek["STATUS_KSEF"] = 200;
        naglowek["KSEF_HASH"] = invoiceHash;
        naglowek["WYSLANY_DO_KSEF"] = true;
        this.PrzepiszDokument(naglowek, dokument);
        // PrzepiszPodmioty leaves the parser inside a party part, hence the Reset that follows it.
        this.PrzepiszPodmioty(naglowek, dokument, parser);
        parser.Reset();
        // The issue date must be set before PrzepiszWalute, which uses it for the NBP rate lookup.
        naglowek["DATA_WYSTAWIENIA"] = parser["P_1"];
        this.PrzepiszWalute(naglowek, parser);
        parser.Reset();
        // The fallback uses the company locality that PrzepiszPodmioty has just written.
        if (parser["P_1M"].ToString() != "")
          naglowek["MIEJSCE_WYSTAWIENIA"] = parser["P_1M"];
        else
          naglowek["MIEJSCE_WYSTAWIENIA"] = naglowek["FIRMA_MIEJSCOWOSC"];
        naglowek["NUMER"] = parser["P_2"];
        naglowek["RABAT_OD_WARTOSCI"] = true;
        if (parser["P_6"].ToString() != "")
          naglowek["DATA_SPRZEDAZY"] = parser["P_6"];
        else
          naglowek["DATA_SPRZEDAZY"] = naglowek["DATA_WYSTAWIENIA"];
        naglowek["DATA_REJESTR"] = naglowek["DATA_SPRZEDAZY"];
        naglowek["SPLIT_PAYMENT"] = this.Adnotacja(parser["P_18A"]);
        naglowek["POWOD_KOREKTY"] = parser["PrzyczynaKorekty"];
        // Present only on corrections. Both correction dates take the corrected invoice's issue
        // date.
        if (parser.GetNextPart("DaneFaKorygowanej"))
        {
          naglowek["DATA_KOREKTY"] = parser["DataWystFaKorygowanej"];
          naglowek["DATA_SPRZEDAZY_KOREKTY"] = parser["DataWystFaKorygowanej"];
          naglowek["NUMER_KOREKTY"] = parser["NrFaKorygowanej"];
        }
        parser.GetNextPart("Platnosc");
        // Paid invoices are marked settled at once, dated by DataZaplaty or else by the issue
        // date.
        naglowek["ZAPLACONO"] = Utils.ToBool(parser["Zaplacono"]);
        naglowek["ROZLICZONY"] = naglowek["ZAPLACONO"];
        if (Utils.ToBool(naglowek["ROZLICZONY"]))
        {
          if (parser["DataZaplaty"] != "")
            naglowek["DATA_ROZLICZENIA"] = Utils.ToDateString(parser["DataZaplaty"]);
          else
            naglowek["DATA_ROZLICZENIA"] = naglowek["DATA_WYSTAWIENIA"];
        }
        // The due date defaults to the issue date and is replaced below only when a non-empty
        // Termin is found.
        naglowek["DATA_TERMIN"] = naglowek["DATA_WYSTAWIENIA"];
        if (Utils.ToBool(parser["PlatnoscInna"]))
        {
          naglowek["PLATNOSC_IDENTYFIKATOR"] = parser["OpisPlatnosci"];
        }
        else
        {
          // Codes 1 to 7 map to payment names. Any other code leaves PLATNOSC_IDENTYFIKATOR unset.
          switch (Utils.ToInt(parser["FormaPlatnosci"]))
          {
            case 1:
              naglowek["PLATNOSC_IDENTYFIKATOR"] = "Gotówka";
              break;
            case 2:
              naglowek["PLATNOSC_IDENTYFIKATOR"] = "Karta";
              break;
            case 3:
              naglowek["PLATNOSC_IDENTYFIKATOR"] = "Bon";
              break;
            case 4:
              naglowek["PLATNOSC_IDENTYFIKATOR"] = "Czek";
              break;
            case 5:
              naglowek["PLATNOSC_IDENTYFIKATOR"] = "Kredyt";
              break;
            case 6:
              naglowek["PLATNOSC_IDENTYFIKATOR"] = "Przelew";
              break;
            case 7:
              naglowek["PLATNOSC_IDENTYFIKATOR"] = "Mobilna";
              break;
          }
        }
        parser.Reset();
        if (parser.GetNextPart("RachunekBankowy"))
        {
          naglowek["KONTO"] = Utils.FormatIBAN(parser["NrRB"].ToString());
          naglowek["SWIFT"] = parser["SWIFT"];
          naglowek["BANK"] = parser["NazwaBanku"];
        }
        parser.Reset();
        if (parser.GetNextPart("TerminPlatnosci") && parser["Termin"].ToString() != "")
          naglowek["DATA_TERMIN"] = parser["Termin"];
        parser.Reset();
        this.PrzepiszUwagi(naglowek, parser);
      });
      parser.Reset();
      // The net total adds rates 1 to 4 with the zero-rated and exempt amounts, and the VAT total
      // adds rates 1 to 4. PLN values are the currency
      // amounts times the rate, so with a rate of 1 they are equal.
      naglowek1["SUMA_NETTO"] = Utils.ToDecimal(parser["P_13_1"]) + Utils.ToDecimal(parser["P_13_2"]) + Utils.ToDecimal(parser["P_13_3"]) + Utils.ToDecimal(parser["P_13_4"]) + Utils.ToDecimal(parser["P_13_6_1"]) + Utils.ToDecimal(parser["P_13_6_2"]) + Utils.ToDecimal(parser["P_13_6_3"]) + Utils.ToDecimal(parser["P_13_7"]);
      naglowek1["SUMA_VAT"] = Utils.ToDecimal(parser["P_14_1"]) + Utils.ToDecimal(parser["P_14_2"]) + Utils.ToDecimal(parser["P_14_3"]) + Utils.ToDecimal(parser["P_14_4"]);
      naglowek1["SUMA_BRUTTO"] = Utils.ToDecimal(parser["P_15"]);
      naglowek1["SUMA_NETTO_PLN"] = Utils.ToDecimal(naglowek1["SUMA_NETTO"]) * Utils.ToDecimal(naglowek1["WALUTA_KURS"]);
      naglowek1["SUMA_VAT_PLN"] = Utils.ToDecimal(naglowek1["SUMA_VAT"]) * Utils.ToDecimal(naglowek1["WALUTA_KURS"]);
      naglowek1["SUMA_BRUTTO_PLN"] = Utils.ToDecimal(naglowek1["SUMA_BRUTTO"]) * Utils.ToDecimal(naglowek1["WALUTA_KURS"]);
      parser.Reset();
      // A DoZaplaty of 0 or a missing DoZaplaty falls back to the gross total.
      if (Utils.ToDecimal(parser["DoZaplaty"]) != new Decimal(0))
      {
        naglowek1["DO_ZAPLATY"] = Utils.ToDecimal(parser["DoZaplaty"]);
        naglowek1["DO_ZAPLATY_PLN"] = Utils.ToDecimal(parser["DoZaplaty"]) * Utils.ToDecimal(naglowek1["WALUTA_KURS"]);
      }
      else
      {
        naglowek1["DO_ZAPLATY"] = Utils.ToDecimal(naglowek1["SUMA_BRUTTO"]);
        naglowek1["DO_ZAPLATY_PLN"] = Utils.ToDecimal(naglowek1["SUMA_BRUTTO"]) * Utils.ToDecimal(naglowek1["WALUTA_KURS"]);
      }
      // A settled invoice counts the whole amount due as paid and nothing as remaining. An
      // unsettled one counts the reverse.
      if (Utils.ToBool(naglowek1["ROZLICZONY"]))
      {
        naglowek1["KWOTA_ZAPLACONO"] = naglowek1["DO_ZAPLATY"];
        naglowek1["KWOTA_ZAPLACONO_PLN"] = naglowek1["DO_ZAPLATY_PLN"];
        naglowek1["KWOTA_POZOSTALO"] = 0;
        naglowek1["KWOTA_POZOSTALO_PLN"] = 0;
      }
      else
      {
        naglowek1["KWOTA_ZAPLACONO"] = 0;
        naglowek1["KWOTA_ZAPLACONO_PLN"] = 0;
        naglowek1["KWOTA_POZOSTALO"] = naglowek1["DO_ZAPLATY"];
        naglowek1["KWOTA_POZOSTALO_PLN"] = naglowek1["DO_ZAPLATY_PLN"];
      }
      // An advance invoice records its amount due as the advance.
      if (Dokument.Zaliczka(naglowek1["ID_DOKUMENT"]))
      {
        naglowek1["ZALICZKA"] = naglowek1["DO_ZAPLATY"];
        naglowek1["ZALICZKA_PLN"] = naglowek1["DO_ZAPLATY_PLN"];
      }
      naglowek1["POTRACENIA"] = 0;
      parser.Reset();
      if (parser["P_9A"] != "")
        naglowek1["WYLICZANIE"] = 1;
      else
        naglowek1["WYLICZANIE"] = 2;
      KalkulatorCen kalkulatorCen = new KalkulatorCen();
      // The header is posted before the lines, which copy its ID_NAGLOWEK.
      DataBase.Post(naglowek1);
      int gtu = 0;
      int procedura = 0;
      // Removing the old lines first makes a re-import replace them instead of adding duplicates.
      DataBase.Delete("POZYCJA", string.Format("ID_NAGLOWEK = {0}", naglowek1["ID_NAGLOWEK"]));
      while (parser.GetNextPart("FaWiersz"))
      {
        DataBase.Post(DataBase.Insert("POZYCJA", pozycja =>
        {
          // Lines with no matched inventory record are still written, with ID_KARTOTEKA 0, and are
          // not added to the stock recalculation.
          long idKartoteki = this.IdKartoteki(parser["P_7"].ToString(), parser["Indeks"].ToString(), parser["GTIN"].ToString());
          if (idKartoteki != 0L)
            kartoteki.Add(idKartoteki);
          pozycja["ID_NAGLOWEK"] = naglowek1["ID_NAGLOWEK"];
          pozycja["ID_KARTOTEKA"] = idKartoteki;
          pozycja["LP"] = parser["NrWierszaFa"];
          pozycja["MNOZNIK"] = Utils.ToInt(naglowek1["MNOZNIK"]);
          pozycja["NAZWA"] = parser["P_7"];
          pozycja["KOD"] = parser["Indeks"];
          pozycja["GTIN"] = parser["GTIN"];
          pozycja["PKWIU"] = (parser["PKWiU"] + " " + parser["CN"]).Trim();
          if (pozycja.Table.Columns.Contains("PKOB"))
            pozycja["PKOB"] = parser["PKOB"];
          pozycja["JM_IDENTYFIKATOR"] = parser["P_8A"];
          pozycja["VAT_IDENTYFIKATOR"] = this.VATIdentyfikator(parser["P_12"]);
          pozycja["VAT_STAWKA"] = this.VATStawka(parser["P_12"]);
          pozycja["ILOSC"] = Utils.ToDecimal(parser["P_8B"]);
          pozycja["ROZNICOWA"] = false;
          // A net unit price yields the gross one through the calculator, a gross unit price
          // yields the net one, and both are rounded to 2 places. With neither price the values
          // are derived at the end of the callback.
          if (parser["P_9A"] != "")
          {
            pozycja["CENA"] = Utils.ToDecimal(parser["P_9A"]);
            pozycja["CENA_BRUTTO"] = kalkulatorCen.ObliczBruttoOdNetto(Utils.ToDecimal(parser["P_9A"]), Utils.ToDecimal(pozycja["VAT_STAWKA"]), 2);
          }
          else if (parser["P_9B"] != "")
          {
            pozycja["CENA_BRUTTO"] = Utils.ToDecimal(parser["P_9B"]);
            pozycja["CENA"] = kalkulatorCen.ObliczNettoOdBrutto(Utils.ToDecimal(parser["P_9B"]), Utils.ToDecimal(pozycja["VAT_STAWKA"]), 2);
          }
          int znak = 1;
          // In a correction, a line marked StanPrzed = 1 holds the state before the correction.
          // Its multiplier and amounts are negated, so it differs from the header multiplier.
          // Every other line is marked as a difference line.
          if (Dokument.Korekta(naglowek1["ID_DOKUMENT"]))
          {
            if (Utils.ToInt(parser["StanPrzed"]) == 1)
            {
              pozycja["MNOZNIK"] = -Utils.ToInt(pozycja["MNOZNIK"]);
              znak = -1;
            }
            else
              pozycja["ROZNICOWA"] = true;
          }
          pozycja["WARTOSC_NETTO"] = Utils.ToDecimal(parser["P_11"]) * znak;
          pozycja["WARTOSC_VAT"] = Utils.ToDecimal(parser["P_11Vat"]) * znak;
          pozycja["WARTOSC_BRUTTO"] = Utils.ToDecimal(parser["P_11A"]) * znak;
          // Missing VAT is computed from net, or failing that from gross, but only when the rate
          // is above 0.
          if (Utils.ToDecimal(pozycja["WARTOSC_NETTO"]) != new Decimal(0) && Utils.ToDecimal(pozycja["WARTOSC_VAT"]) == new Decimal(0) && Utils.ToDecimal(pozycja["VAT_STAWKA"]) > new Decimal(0))
            pozycja["WARTOSC_VAT"] = kalkulatorCen.ObliczVATOdNetto(Utils.ToDecimal(pozycja["WARTOSC_NETTO"]), Utils.ToDecimal(pozycja["VAT_STAWKA"]), 2);
          else if (Utils.ToDecimal(pozycja["WARTOSC_BRUTTO"]) != new Decimal(0) && Utils.ToDecimal(pozycja["WARTOSC_VAT"]) == new Decimal(0) && Utils.ToDecimal(pozycja["VAT_STAWKA"]) > new Decimal(0))
            pozycja["WARTOSC_VAT"] = kalkulatorCen.ObliczVATOdBrutto(Utils.ToDecimal(pozycja["WARTOSC_BRUTTO"]), Utils.ToDecimal(pozycja["VAT_STAWKA"]), 2);
          // A missing gross is net plus VAT and a missing net is gross minus VAT. When both are
          // zero, both stay zero.
          if (Utils.ToDecimal(pozycja["WARTOSC_NETTO"]) != new Decimal(0) && Utils.ToDecimal(pozycja["WARTOSC_BRUTTO"]) == new Decimal(0))
            pozycja["WARTOSC_BRUTTO"] = Utils.ToDecimal(pozycja["WARTOSC_NETTO"]) + Utils.ToDecimal(pozycja["WARTOSC_VAT"]);
          else if (Utils.ToDecimal(pozycja["WARTOSC_NETTO"]) == new Decimal(0) && Utils.ToDecimal(pozycja["WARTOSC_BRUTTO"]) != new Decimal(0))
            pozycja["WARTOSC_NETTO"] = Utils.ToDecimal(pozycja["WARTOSC_BRUTTO"]) - Utils.ToDecimal(pozycja["WARTOSC_VAT"]);
          // PLN values use the header rate, which is 1 unless a currency rate was read or fetched.
          pozycja["WARTOSC_NETTO_PLN"] = Utils.ToDecimal(pozycja["WARTOSC_NETTO"]) * Utils.ToDecimal(naglowek1["WALUTA_KURS"]);
          pozycja["WARTOSC_VAT_PLN"] = Utils.ToDecimal(pozycja["WARTOSC_VAT"]) * Utils.ToDecimal(naglowek1["WALUTA_KURS"]);
          pozycja["WARTOSC_BRUTTO_PLN"] = Utils.ToDecimal(pozycja["WARTOSC_BRUTTO"]) * Utils.ToDecimal(naglowek1["WALUTA_KURS"]);
          if (parser["GTU"] != "")
            pozycja["GTU"] = Faktura.GTU.Symbol(parser["GTU"].ToString());
          if (parser["Procedura"] != "")
            pozycja["PROCEDURA"] = Procedura.Symbol(parser["Procedura"].ToString());
          // Each line sets one bit per GTU and procedure number, so a line with GTU number 3 adds
          // 8. C# masks an int shift to five bits, so number 32 would set bit 0.
          gtu |= 1 << Utils.ToInt(pozycja["GTU"]);
          procedura |= 1 << Utils.ToInt(pozycja["PROCEDURA"]);
          // The discount is the share of the list value removed: 100 minus value times 100 over
          // value plus the P_10 discount. Net 90 with P_10 10 gives 100 - 9000 / 100 = 10. When
          // value plus discount is 0 the discount is taken as 100.
          if (parser["P_9A"] != "" && parser["P_10"] != "")
          {
            if (Utils.ToDecimal(pozycja["WARTOSC_NETTO"]) + Utils.ToDecimal(parser["P_10"]) != new Decimal(0))
              pozycja["RABAT"] = new Decimal(100) - Utils.ToDecimal(pozycja["WARTOSC_NETTO"]) * new Decimal(100) / (Utils.ToDecimal(pozycja["WARTOSC_NETTO"]) + Utils.ToDecimal(parser["P_10"]));
            else
              pozycja["RABAT"] = 100;
          }
          else if (parser["P_9B"] != "" && parser["P_10"] != "")
          {
            if (Utils.ToDecimal(pozycja["WARTOSC_BRUTTO"]) + Utils.ToDecimal(parser["P_10"]) != new Decimal(0))
              pozycja["RABAT"] = new Decimal(100) - Utils.ToDecimal(pozycja["WARTOSC_BRUTTO"]) * new Decimal(100) / (Utils.ToDecimal(pozycja["WARTOSC_BRUTTO"]) + Utils.ToDecimal(parser["P_10"]));
            else
              pozycja["RABAT"] = 100;
          }
          // A unit price read from P_9A or P_9B has already been set above, so the method returns
          // here. Only when neither price is present and ILOSC is not 0 is the price derived from
          // the value divided by ILOSC.
          if (!(parser["P_9A"] == "") || !(parser["P_9B"] == "") || Utils.ToDecimal(pozycja["ILOSC"]) == new Decimal(0))
            return;
          pozycja["CENA"] = Utils.ToDecimal(pozycja["WARTOSC_NETTO"]) / Utils.ToDecimal(pozycja["ILOSC"]);
          pozycja["CENA_BRUTTO"] = Utils.ToDecimal(pozycja["WARTOSC_BRUTTO"]) / Utils.ToDecimal(pozycja["ILOSC"]);
        }));
      }
      // The GTU and procedure masks are known only after all lines, so the header is edited and
      // posted again.
      naglowek1.BeginEdit();
      naglowek1["GTU"] = gtu;
      naglowek1["PROCEDURA"] = procedura;
      DataBase.Post(naglowek1);
      parser.Reset();
      // Kind 1 summary rows come straight from the invoice's per-rate fields. The three zero-rate
      // net fields are summed into one "0%" row, and the exempt row and the row labelled "o.o."
      // carry no VAT.
      this.DodajZestawienieVAT(naglowek1["ID_NAGLOWEK"], 1, new Decimal(23), "23%", parser["P_13_1"], parser["P_14_1"], parser["P_14_1W"]);
      this.DodajZestawienieVAT(naglowek1["ID_NAGLOWEK"], 1, new Decimal(8), "8%", parser["P_13_2"], parser["P_14_2"], parser["P_14_2W"]);
      this.DodajZestawienieVAT(naglowek1["ID_NAGLOWEK"], 1, new Decimal(5), "5%", parser["P_13_3"], parser["P_14_3"], parser["P_14_3W"]);
      this.DodajZestawienieVAT(naglowek1["ID_NAGLOWEK"], 1, new Decimal(4), "4%", parser["P_13_4"], parser["P_14_4"], parser["P_14_4W"]);
      this.DodajZestawienieVAT(naglowek1["ID_NAGLOWEK"], 1, new Decimal(0), "0%", Utils.ToDecimal(parser["P_13_6_1"]) + Utils.ToDecimal(parser["P_13_6_2"]) + Utils.ToDecimal(parser["P_13_6_3"]), 0, 0);
      this.DodajZestawienieVAT(naglowek1["ID_NAGLOWEK"], 1, new Decimal(0), "zw.", parser["P_13_7"], 0, 0);
      this.DodajZestawienieVAT(naglowek1["ID_NAGLOWEK"], 1, new Decimal(0), "o.o.", parser["P_13_10"], 0, 0);
      // Corrections, advance invoices and final invoices also get totals rebuilt from the stored
      // lines.
      if (Dokument.Korekta(naglowek1["ID_DOKUMENT"]) || Dokument.Zaliczka(naglowek1["ID_DOKUMENT"]) || Dokument.Koncowa(naglowek1["ID_DOKUMENT"]))
      {
        Decimal roznicaNetto = 0M;
        Decimal roznicaNettoPln = 0M;
        Decimal roznicaVat = 0M;
        Decimal roznicaVatPln = 0M;
        Decimal roznicaBrutto = 0M;
        Decimal roznicaBruttoPln = 0M;
        Decimal przedNetto = 0M;
        Decimal przedNettoPln = 0M;
        Decimal przedVat = 0M;
        Decimal przedVatPln = 0M;
        Decimal przedBrutto = 0M;
        Decimal przedBruttoPln = 0M;
        Decimal sumaNetto = 0M;
        Decimal sumaNettoPln = 0M;
        Decimal sumaVat = 0M;
        Decimal sumaVatPln = 0M;
        Decimal sumaBrutto = 0M;
        Decimal sumaBruttoPln = 0M;
        foreach (DataRow row in DataBase.Select("*", "POZYCJA", "ID_NAGLOWEK = " + Utils.ToLong(naglowek1["ID_NAGLOWEK"]).ToString(), "", "", 0, 0).Rows)
        {
          // A line whose multiplier equals the header's is a difference line. A line with a
          // negated multiplier is a before-correction line. All lines count toward the overall
          // sums.
          if (Utils.ToInt(row["MNOZNIK"]) == Utils.ToInt(naglowek1["MNOZNIK"]))
          {
            roznicaNetto += Utils.ToDecimal(row["WARTOSC_NETTO"]);
            roznicaVat += Utils.ToDecimal(row["WARTOSC_VAT"]);
            roznicaBrutto += Utils.ToDecimal(row["WARTOSC_BRUTTO"]);
            roznicaNettoPln += Utils.ToDecimal(row["WARTOSC_NETTO_PLN"]);
            roznicaVatPln += Utils.ToDecimal(row["WARTOSC_VAT_PLN"]);
            roznicaBruttoPln += Utils.ToDecimal(row["WARTOSC_BRUTTO_PLN"]);
          }
          else
          {
            przedNetto += Utils.ToDecimal(row["WARTOSC_NETTO"]);
            przedVat += Utils.ToDecimal(row["WARTOSC_VAT"]);
            przedBrutto += Utils.ToDecimal(row["WARTOSC_BRUTTO"]);
            przedNettoPln += Utils.ToDecimal(row["WARTOSC_NETTO_PLN"]);
            przedVatPln += Utils.ToDecimal(row["WARTOSC_VAT_PLN"]);
            przedBruttoPln += Utils.ToDecimal(row["WARTOSC_BRUTTO_PLN"]);
          }
          sumaNetto += Utils.ToDecimal(row["WARTOSC_NETTO"]);
          sumaVat += Utils.ToDecimal(row["WARTOSC_VAT"]);
          sumaBrutto += Utils.ToDecimal(row["WARTOSC_BRUTTO"]);
          sumaNettoPln += Utils.ToDecimal(row["WARTOSC_NETTO_PLN"]);
          sumaVatPln += Utils.ToDecimal(row["WARTOSC_VAT_PLN"]);
          sumaBruttoPln += Utils.ToDecimal(row["WARTOSC_BRUTTO_PLN"]);
        }
        naglowek1.BeginEdit();
        if (Dokument.Korekta(naglowek1["ID_DOKUMENT"]))
        {
          naglowek1["ROZNICA_NETTO"] = roznicaNetto;
          naglowek1["ROZNICA_VAT"] = roznicaVat;
          naglowek1["ROZNICA_BRUTTO"] = roznicaBrutto;
          naglowek1["ROZNICA_NETTO_PLN"] = roznicaNettoPln;
          naglowek1["ROZNICA_VAT_PLN"] = roznicaVatPln;
          naglowek1["ROZNICA_BRUTTO_PLN"] = roznicaBruttoPln;
          naglowek1["PRZED_NETTO"] = przedNetto;
          naglowek1["PRZED_VAT"] = przedVat;
          naglowek1["PRZED_BRUTTO"] = przedBrutto;
          naglowek1["PRZED_NETTO_PLN"] = przedNettoPln;
          naglowek1["PRZED_VAT_PLN"] = przedVatPln;
          naglowek1["PRZED_BRUTTO_PLN"] = przedBruttoPln;
        }
        else
        {
          naglowek1["SUMA_NETTO_PRZED"] = sumaNetto;
          naglowek1["SUMA_VAT_PRZED"] = sumaVat;
          naglowek1["SUMA_BRUTTO_PRZED"] = sumaBrutto;
          naglowek1["SUMA_NETTO_PRZED_PLN"] = sumaNettoPln;
          naglowek1["SUMA_VAT_PRZED_PLN"] = sumaVatPln;
          naglowek1["SUMA_BRUTTO_PRZED_PLN"] = sumaBruttoPln;
        }
        // For a final invoice the advances are the stored line gross minus the header gross. Lines
        // totalling 1230 against a header gross of 492 give 738.
        if (Dokument.Koncowa(naglowek1["ID_DOKUMENT"]))
        {
          naglowek1["ZALICZKA"] = Utils.ToDecimal(naglowek1["SUMA_BRUTTO_PRZED"]) - Utils.ToDecimal(naglowek1["SUMA_BRUTTO"]);
          naglowek1["ZALICZKA_PLN"] = Utils.ToDecimal(naglowek1["SUMA_BRUTTO_PRZED_PLN"]) - Utils.ToDecimal(naglowek1["SUMA_BRUTTO_PLN"]);
        }
        DataBase.Post(naglowek1);
        if (Dokument.Zaliczka(naglowek1["ID_DOKUMENT"]) || Dokument.Koncowa(naglowek1["ID_DOKUMENT"]))
        {
          // The VAT summary for advance and final invoices (kind 4) is rebuilt from the stored
          // lines, grouped by rate. The stored rate is written as it is.
          foreach (DataRow row in DataBase.Select("VAT_IDENTYFIKATOR, VAT_STAWKA, SUM(WARTOSC_NETTO_PLN) AS NETTO_PLN, SUM(WARTOSC_VAT_PLN) AS VAT_PLN, SUM(WARTOSC_VAT) AS VAT", "POZYCJA", string.Format("ID_NAGLOWEK = {0}", naglowek1["ID_NAGLOWEK"]), "", "VAT_IDENTYFIKATOR, VAT_STAWKA", 0, 0).Rows)
            this.DodajZestawienieVAT(naglowek1["ID_NAGLOWEK"], 4, Utils.ToDecimal(row["VAT_STAWKA"]), row["VAT_IDENTYFIKATOR"].ToString(), Utils.ToDecimal(row["NETTO_PLN"]), Utils.ToDecimal(row["VAT_PLN"]), Utils.ToDecimal(row["VAT"]));
        }
      }
      parser.Reset();
      // Extra descriptions are deleted and written again, as the lines are, so a re-import does
      // not duplicate them.
      DataBase.Delete("DODATKOWY_OPIS", string.Format("ID_NAGLOWEK = {0}", naglowek1["ID_NAGLOWEK"]));
      while (parser.GetNextPart("DodatkowyOpis"))
      {
        DataRow row = DataBase.Insert("DODATKOWY_OPIS", null);
        row["ID_NAGLOWEK"] = naglowek1["ID_NAGLOWEK"];
        if (parser["NrWiersza"] != null)
          row["LP"] = Utils.ToInt(parser["NrWiersza"]);
        row["KLUCZ"] = parser["Klucz"];
        row["WARTOSC"] = parser["Wartosc"];
        DataBase.Post(row);
      }
      // Stock is recalculated for the matched inventory records as of the sale date, with this
      // header's id passed along.
      Magazyn.PrzeliczStanyMagazynowe(DataFunctions.GetIdentities(kartoteki), true, Utils.ToLong(naglowek1["ID_NAGLOWEK"]), Utils.ToDateTime(naglowek1["DATA_SPRZEDAZY"]));
      // Marks the document type and the currency as used once the invoice refers to them.
      DataBase.Command(string.Format("UPDATE DOKUMENT SET DOKUMENT_UZYTY = TRUE WHERE ID_DOKUMENT = {0}", naglowek1["ID_DOKUMENT"]));
      DataBase.Command(string.Format("UPDATE WALUTA SET WALUTA_UZYTA = TRUE WHERE IDENTYFIKATOR = '{0}'", naglowek1["WALUTA_IDENTYFIKATOR"].ToString().Replace("'", "''")));
    }

    /// <summary>
    /// Public entry point. It ignores null or empty XML and otherwise imports it as an FA(3)
    /// invoice together with its KSeF number and hash.
    /// </summary>
    public void Import(string dane, string KSeFNumber, string invoiceHash)
    {
      if (string.IsNullOrEmpty(dane))
        return;
      this.ImportFA3(dane, KSeFNumber, invoiceHash);
    }
  }
}
