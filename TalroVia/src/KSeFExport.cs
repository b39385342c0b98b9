/*
 * Turns one invoice header DataRow into an FA (2) structured invoice XML string, picking one of
 * two builders by the application subtitle. Each builder loads the header's line items from
 * POZYCJA, and the invoice builder also loads the VAT summary and the document-type record. It
 * then writes the sections in a fixed order (Naglowek, Podmiot1, Podmiot2, Fa, Stopka) through one
 * XMLBuilder, whose Open and Close calls must pair up in nesting order. Document-type checks on
 * ID_DOKUMENT decide the invoice kind, the annotations and which tax fields appear.
 */
using System;
using Library = Galnevex.Library;

namespace TalroVia {
/// <summary>
/// Holds no fields, so every Export call starts from a fresh XMLBuilder and calls cannot affect
/// each other.
/// </summary>
public class KSeFExport {


/// <summary>
/// Builds the XML for Rachunek documents. Seller data comes from program settings rather than the
/// header, every line is marked exempt, and both P_13_7 and P_15 take the header's WARTOSC.
/// </summary>
private string RachunekExport(System.Data.DataRow naglowek) {

    var PrecyzjaJM = Library.Settings.ReadInt("Ogolne", "PrecyzjaJM", 0);

    // The header id goes through ToLong before concatenation, so the filter is always a numeric
    // comparison. The ordering is LP, then ID_POZYCJA, then ROZNICOWA descending, so rows sharing
    // an LP come out in a stable order.
    var pozycja = Library.DataBase.Select(
        "*",
        "POZYCJA",
        "ID_NAGLOWEK = " + Library.Utils.ToLong(naglowek["ID_NAGLOWEK"]),
        "LP, ID_POZYCJA, ROZNICOWA DESC",
        "",
        0
    );

    // Every element below is written into this one builder, and the text returned at the end is
    // its serialized content.
    var XML = new Library.XMLBuilder();
    // The root element takes its attributes as alternating name and value arguments after the
    // element name. It stays open until the last Close before Save.
    XML.Open(
        "tns:Faktura",
        "xmlns",
        "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/01/05/eD/DefinicjeTypy/",
        "xmlns:tns",
        "http://crd.gov.pl/wzor/2023/06/29/12648/",
        "xsi:schemaLocation",
        "http://crd.gov.pl/wzor/2023/06/29/12648/ schema.xsd",
        "xmlns:xsi",
        "http://www.w3.org/2001/XMLSchema-instance"
    );

    // nagłówek
    XML.Open("tns:Naglowek");
    // Attributes follow the same name/value pair convention, here fixing the form code, the system
    // code and the schema version.
    XML.Add(
        "tns:KodFormularza",
        "FA",
        "kodSystemowy",
        "FA (2)",
        "wersjaSchemy",
        "1-0E"
    );
    XML.Add("tns:WariantFormularza", 2);

    // Before 2022 a fixed timestamp is written. From 2022 on, the current time is formatted by
    // ToDateTimeJPKString.
    if (DateTime.Now.Year < 2022)
        XML.Add("tns:DataWytworzeniaFa", "2022-01-01T00:00:01Z");
    else
        XML.Add("tns:DataWytworzeniaFa", Library.Utils.ToDateTimeJPKString());
    
    // Identifies the generating program as its title and subtitle joined by " - ".
    XML.Add(
        "tns:SystemInfo",
        Library.Main.Title + " - " + Library.Main.Subtitle
    );
    XML.Close("tns:Naglowek");

    //podmiot1
    XML.Open("tns:Podmiot1");
    XML.Open("tns:DaneIdentyfikacyjne");
    // The seller NIP comes from the DaneFirmy settings and passes through OnlyNumbers before it is
    // written.
    XML.Add(
        "tns:NIP",
        Library.Utils.OnlyNumbers(
            Library.Settings.ReadString("DaneFirmy", "NIP", "")
        )
    );
    XML.Add(
        "tns:Nazwa",
        Library.Settings.ReadString("DaneFirmy", "NazwaFirmy", "")
    );
    XML.Close("tns:DaneIdentyfikacyjne");
    
    // The seller's country code is always PL, whatever the configured address says.
    XML.Open("tns:Adres");
    XML.Add("tns:KodKraju", "PL");
    XML.Add(
        "tns:AdresL1",
        Library.Settings.ReadString("DaneFirmy", "Adres", "")
    );
    // The second address line joins postal code and town with one space, so an empty code still
    // leaves a leading space.
    XML.Add(
        "tns:AdresL2",
        Library.Settings.ReadString("DaneFirmy", "Kod", "") +
        " " +
        Library.Settings.ReadString("DaneFirmy", "Miejscowosc", "")
    );
    XML.Close("tns:Adres");

    XML.Open("tns:DaneKontaktowe");
    XML.Add(
        "tns:Email",
        Library.Settings.ReadString("DaneFirmy", "Email", "")
    );
    // The phone setting is cut by Substring to at most 16 characters.
    XML.Add(
        "tns:Telefon",
        Library.Utils.Substring(Library.Settings.ReadString("DaneFirmy", "Telefon", ""), 16)
    );
    XML.Close("tns:DaneKontaktowe");
    
    XML.Close("tns:Podmiot1");

    //podmiot2
    XML.Open("tns:Podmiot2");
    XML.Open("tns:DaneIdentyfikacyjne");
    // Maps the buyer's country name to its code through the KRAJ table. Single quotes in the name
    // are doubled so the value stays one SQL string literal.
    var Skrot = Library.Utils.ToString(
        Library.DataBase.SimpleSelect(
            "SKROT",
            "KRAJ",
            "NAZWA = '" + naglowek["PLATNIK_KRAJ"]?.ToString().Replace("'", "''") + "'",
            ""
        )
    );
    // With no matching country row, the buyer is treated as domestic. That choice then drives both
    // the identification branch and the address country below.
    if (Skrot == "") Skrot = "PL";

    // The buyer counts as identified when PLATNIK_NIP has any digit. A foreign EU country gets
    // KodUE plus NrVatUE, a non-EU country gets KodKraju plus NrID, and PL gets NIP. With no
    // digits, BrakID=1 is written instead and only the name follows.
    if (Library.Utils.OnlyNumbers(naglowek["PLATNIK_NIP"]).Length > 0) {
        if (Skrot != "PL") {
            if (Library.Utils.IsUECountry(Skrot)) {
                XML.Add("tns:KodUE", Skrot);
                XML.Add(
                    "tns:NrVatUE",
                    Library.Utils.OnlyNumbers(naglowek["PLATNIK_NIP"])
                );
            }
            else {
                XML.Add("tns:KodKraju", Skrot);
                XML.Add(
                    "tns:NrID",
                    Library.Utils.OnlyNumbers(naglowek["PLATNIK_NIP"])
                );
            }
        }
        else
            XML.Add(
                "tns:NIP",
                Library.Utils.OnlyNumbers(naglowek["PLATNIK_NIP"])
            );

        XML.Add("tns:Nazwa", naglowek["PLATNIK_NAZWA"]);

    } else {
        XML.Add("tns:BrakID", 1);
        XML.Add("tns:Nazwa", naglowek["PLATNIK_NAZWA"]);
    }
    XML.Close("tns:DaneIdentyfikacyjne");

    XML.Open("tns:Adres");
    // Reuses the same Skrot, so the address country always matches the country used for
    // identification.
    XML.Add("tns:KodKraju", Skrot);
    XML.Add("tns:AdresL1", naglowek["PLATNIK_ADRES"]);
    XML.Add(
        "tns:AdresL2",
        naglowek["PLATNIK_KOD"] + " " + naglowek["PLATNIK_MIEJSCOWOSC"]
    );
    XML.Close("tns:Adres");

    XML.Open("tns:DaneKontaktowe");
    XML.Add("tns:Email", naglowek["ADRESAT_EMAIL"]);
    XML.Close("tns:DaneKontaktowe");

    // The customer number is the header's contractor id.
    XML.Add("tns:NrKlienta", naglowek["ID_KONTRAHENT"]);

    XML.Close("tns:Podmiot2");

    // Fa
    XML.Open("tns:Fa");
    // Core invoice data: currency code, issue date, place of issue, number and sale date, taken
    // from the header as stored.
    XML.Add("tns:KodWaluty", naglowek["WALUTA_IDENTYFIKATOR"]);
    XML.Add("tns:P_1", naglowek["DATA_WYSTAWIENIA"]);
    XML.Add("tns:P_1M", naglowek["MIEJSCE_WYSTAWIENIA"]);
    XML.Add("tns:P_2", naglowek["NUMER"]);
    XML.Add("tns:P_6", naglowek["DATA_SPRZEDAZY"]);


    // The same WARTOSC value fills both the exempt-sales amount and the total due.
    XML.Add("tns:P_13_7", naglowek["WARTOSC"]);
    XML.Add("tns:P_15", naglowek["WARTOSC"]);

    // Annotation flags are fixed here: 2 for P_16, P_17, P_18 and P_18A, an exemption with P_19=1,
    // no new means of transport and no margin procedure.
    XML.Open("tns:Adnotacje");
    XML.Add("tns:P_16", 2);
    XML.Add("tns:P_17", 2);
    XML.Add("tns:P_18", 2);
    XML.Add("tns:P_18A", 2);

    XML.Open("tns:Zwolnienie");
    XML.Add("tns:P_19", 1);
    // The exemption text comes from the Wydruk/TrescStopki setting, so every document in this path
    // carries the same text.
    XML.Add("tns:P_19A", Library.Settings.ReadString("Wydruk", "TrescStopki", ""));

    XML.Close("tns:Zwolnienie");
    XML.Open("tns:NoweSrodkiTransportu");
    XML.Add("tns:P_22N", 1);
    XML.Close("tns:NoweSrodkiTransportu");

    XML.Add("tns:P_23", 2);

    XML.Open("tns:PMarzy");
    XML.Add("tns:P_PMarzyN", 1);
    XML.Close("tns:PMarzy");
    
    XML.Close("tns:Adnotacje");

    // Korekta
    if (TalroVia.Rachunek.Dokument.Korekta(naglowek["ID_DOKUMENT"])) {
        // A correction writes KOR, the reason from POWOD_KOREKTY, type 3, and the corrected
        // invoice's date and number from DATA_KOREKTY and NUMER_KOREKTY.
        XML.Add("tns:RodzajFaktury", "KOR");
        XML.Add("tns:PrzyczynaKorekty", naglowek["POWOD_KOREKTY"]);
        XML.Add("tns:TypKorekty", 3);

        XML.Open("tns:DaneFaKorygowanej");
        XML.Add("tns:DataWystFaKorygowanej", naglowek["DATA_KOREKTY"]);
        XML.Add("tns:NrFaKorygowanej", naglowek["NUMER_KOREKTY"]);
        XML.Add("tns:NrKSeFFaKorygowanej", "0000000000-00000000-000000-000000-00");
        XML.Close("tns:DaneFaKorygowanej");
    }
    else
        XML.Add("tns:RodzajFaktury", "VAT");

    // Writes one FaWiersz per position row in query order. Both branches number the line with the
    // row's LP.
    foreach (System.Data.DataRow row in pozycja.Rows) {
        XML.Open("tns:FaWiersz");
        if (TalroVia.Faktura.Dokument.Korekta(naglowek["ID_DOKUMENT"])) {
            XML.Add("tns:NrWierszaFa", row["LP"]);
        }
        else {
            XML.Add("tns:NrWierszaFa", row["LP"]);
        }

        // UU_ID carries the position's database id.
        XML.Add("tns:UU_ID", row["ID_POZYCJA"]);
        // The item name is cut by Substring to at most 255 characters.
        XML.Add("tns:P_7", Library.Utils.Substring(row["NAZWA"], 255));

        XML.Add("tns:PKWiU", row["PKWIU"]);
        
        XML.Add("tns:P_8A", row["JM_IDENTYFIKATOR"]);
        XML.Add(
            "tns:P_8B",
            Library.Utils.ToDoubleStringDot(row["ILOSC"], PrecyzjaJM)
        );
        XML.Add("tns:P_9A", row["CENA"]);
        // The line value is header MNOZNIK times row MNOZNIK times WARTOSC. The integer product is
        // cast to decimal first, so there is no float rounding. Example: header -1, row 1 and
        // WARTOSC 100.00 give -100.00.
        XML.Add(
            "tns:P_11",
            (decimal)(
                Library.Utils.ToInt(naglowek["MNOZNIK"]) *
                Library.Utils.ToInt(row["MNOZNIK"])
            ) *
            Library.Utils.ToDecimal(row["WARTOSC"])
        );

        // Every line in this path gets the rate "zw", whatever the row holds.
        XML.Add("tns:P_12", "zw");

        // For a foreign-currency document, the header's exchange rate is repeated on every line.
        if (TalroVia.Rachunek.Dokument.Walutowy(naglowek["ID_DOKUMENT"])) {
            XML.Add("tns:KursWaluty", naglowek["WALUTA_KURS"]);
        }
        XML.Close("tns:FaWiersz");
    }

    // Platnosc
    XML.Open("tns:Platnosc");
    // The invoice counts as paid when either ZAPLACONO or ROZLICZONY is set. The payment date is
    // ROZLICZENIE_DATA, or the sale date when that field is empty or DBNull, because
    // DBNull.ToString() returns an empty string. An unpaid invoice gets a due date from
    // DATA_TERMIN.
    if (
        Library.Utils.ToBool(naglowek["ZAPLACONO"]) ||
        Library.Utils.ToBool(naglowek["ROZLICZONY"])
    ) {
        XML.Add("tns:Zaplacono", 1);
        if (naglowek["ROZLICZENIE_DATA"].ToString() == "")
            XML.Add("tns:DataZaplaty", naglowek["DATA_SPRZEDAZY"]);
        else
            XML.Add("tns:DataZaplaty", naglowek["ROZLICZENIE_DATA"]);
    } else {
        XML.Open("tns:TerminPlatnosci");
        XML.Add("tns:Termin", naglowek["DATA_TERMIN"]);
        XML.Close("tns:TerminPlatnosci");
    }

    // The lowercased payment name is searched for substrings in this order, and the first hit
    // wins. For example, "Karta kredytowa" holds both "karta" and "kredyt", but karta is tested
    // first, so it gives 2. With no hit, PlatnoscInna and the original text are written.
    var Platnosc = naglowek["PLATNOSC_IDENTYFIKATOR"].ToString().ToLower();
    if (Platnosc.IndexOf("gotówka") >= 0)
        XML.Add("tns:FormaPlatnosci", 1);
    else if (Platnosc.IndexOf("karta") >= 0)
        XML.Add("tns:FormaPlatnosci", 2);
    else if (Platnosc.IndexOf("bon") >= 0)
        XML.Add("tns:FormaPlatnosci", 3);
    else if (Platnosc.IndexOf("czek") >= 0)
        XML.Add("tns:FormaPlatnosci", 4);
    else if (Platnosc.IndexOf("kredyt") >= 0)
        XML.Add("tns:FormaPlatnosci", 5);
    else if (Platnosc.IndexOf("przelew") >= 0)
        XML.Add("tns:FormaPlatnosci", 6);
    else if (Platnosc.IndexOf("mobilna") >= 0)
        XML.Add("tns:FormaPlatnosci", 7);
    else {
        XML.Add("tns:PlatnoscInna", 1);
        XML.Add("tns:OpisPlatnosci", naglowek["PLATNOSC_IDENTYFIKATOR"]);
    }

    // The bank block is always written: the account number through OnlyNumbers, plus SWIFT, even
    // when both are empty.
    XML.Open("tns:RachunekBankowy");
    XML.Add("tns:NrRB", Library.Utils.OnlyNumbers(naglowek["KONTO"]));

    XML.Add("tns:SWIFT", naglowek["SWIFT"]);
    XML.Close("tns:RachunekBankowy");
    XML.Close("tns:Platnosc");

    XML.Close("tns:Fa");

    XML.Open("tns:Stopka");
    // The share-capital footer appears only when the Kapital setting is non-empty. The KRS, REGON
    // and BDO register elements are written every time.
    if (!string.IsNullOrEmpty(Library.Settings.ReadString("DaneFirmy", "Kapital", ""))) {
        XML.Add(
            "tns:StopkaFaktury",
            "Kapitał zakładowy " + Library.Settings.ReadString("DaneFirmy", "Kapital", "")
        );
    }
    XML.Open("tns:Rejestry");
    XML.Add("tns:KRS", Library.Settings.ReadString("DaneFirmy", "KRS", ""));
    XML.Add("tns:REGON", Library.Settings.ReadString("DaneFirmy", "REGON", ""));
    XML.Add("tns:BDO", Library.Settings.ReadString("DaneFirmy", "BDO", ""));
    XML.Close("tns:Rejestry");
    XML.Close("tns:Stopka");

    XML.Close("tns:Faktura");

    // Writes the document to plik.xml, a path relative to the working directory, before the text
    // is returned.
    XML.Save("plik.xml");

    return XML.ToString();
    }

/// <summary>
/// Builds the XML for every document type other than Rachunek. Seller identity comes from the
/// header's FIRMA_ columns, tax amounts come from the VAT summary, and annotations follow settings
/// and header flags.
/// </summary>
private string FakturaExport(System.Data.DataRow naglowek) {
    // Same quantity precision setting as the receipt path.
    var PrecyzjaJM = Library.Settings.ReadInt("Ogolne", "PrecyzjaJM", 0);

    var pozycja = Library.DataBase.Select(
        "*",
        "POZYCJA",
        "ID_NAGLOWEK = " + Library.Utils.ToLong(naglowek["ID_NAGLOWEK"]),
        "LP, ID_POZYCJA, ROZNICOWA DESC",
        "",
        0
    );

    // Loads the VAT summary rows for this header with RODZAJ = 1. Only these rows feed the
    // per-rate amounts below.
    var zestawienieVAT = Library.DataBase.Select(
        "*",
        "ZESTAWIENIE_VAT",
        "RODZAJ = 1 AND ID_NAGLOWEK = " + Library.Utils.ToLong(naglowek["ID_NAGLOWEK"]),
        "",
        "",
        0
    );

    // Loads the document-type record. It is read only for the INFORMACJA text used as the
    // exemption reason on Rachunek types.
    var dokument = Library.DataBase.TopSelect(
        "*",
        "DOKUMENT",
        "ID_DOKUMENT = " + Library.Utils.ToLong(naglowek["ID_DOKUMENT"]),
        "",
        ""
    );

    var XML = new Library.XMLBuilder();
    XML.Open(
        "tns:Faktura",
        "xmlns",
        "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/01/05/eD/DefinicjeTypy/",
        "xmlns:tns",
        "http://crd.gov.pl/wzor/2023/06/29/12648/",
        "xsi:schemaLocation",
        "http://crd.gov.pl/wzor/2023/06/29/12648/ schema.xsd",
        "xmlns:xsi",
        "http://www.w3.org/2001/XMLSchema-instance"
    );

    // nagłówek
    XML.Open("tns:Naglowek");
    XML.Add(
        "tns:KodFormularza",
        "FA",
        "kodSystemowy",
        "FA (2)",
        "wersjaSchemy",
        "1-0E"
    );
    XML.Add("tns:WariantFormularza", 2);

    if (DateTime.Now.Year < 2022)
        XML.Add("tns:DataWytworzeniaFa", "2022-01-01T00:00:01Z");
    else
        XML.Add("tns:DataWytworzeniaFa",  Library.Utils.ToDateTimeJPKString());

    XML.Add(
        "tns:SystemInfo",
        Library.Main.Title + " - " + Library.Main.Subtitle
    );
    XML.Close("tns:Naglowek");

    //podmiot1
    XML.Open("tns:Podmiot1");
    XML.Open("tns:DaneIdentyfikacyjne");
    // Unlike the receipt path, the seller NIP and name come from the header row. Email and phone
    // still come from settings.
    XML.Add(
        "tns:NIP",
        Library.Utils.OnlyNumbers(naglowek["FIRMA_NIP"])
    );
    XML.Add("tns:Nazwa", naglowek["FIRMA_NAZWA"]);
    XML.Close("tns:DaneIdentyfikacyjne");
    
    XML.Open("tns:Adres");
    XML.Add("tns:KodKraju", "PL");
    XML.Add("tns:AdresL1", naglowek["FIRMA_ADRES"]);
    XML.Add(
        "tns:AdresL2",
        naglowek["FIRMA_KOD"] + " " + naglowek["FIRMA_MIEJSCOWOSC"]
    );
    XML.Close("tns:Adres");

    XML.Open("tns:DaneKontaktowe");
    XML.Add(
        "tns:Email",
        Library.Settings.ReadString("DaneFirmy", "Email", "")
    );
    XML.Add(
        "tns:Telefon",
        Library.Utils.Substring(Library.Settings.ReadString("DaneFirmy", "Telefon", ""), 16)
    );
    XML.Close("tns:DaneKontaktowe");
    
    XML.Close("tns:Podmiot1");

    //podmiot2
    XML.Open("tns:Podmiot2");
    XML.Open("tns:DaneIdentyfikacyjne");
    // Same country lookup, fallback to PL and identification branching as in the receipt builder.
    var Skrot = Library.Utils.ToString(
        Library.DataBase.SimpleSelect(
            "SKROT",
            "KRAJ",
            "NAZWA = '" + naglowek["PLATNIK_KRAJ"]?.ToString().Replace("'", "''") + "'",
            ""
        )
    );

    if (Skrot == "") Skrot = "PL";

    if (Library.Utils.OnlyNumbers(naglowek["PLATNIK_NIP"]).Length > 0) {
        if (Skrot != "PL") {
            if (Library.Utils.IsUECountry(Skrot)) {
                XML.Add("tns:KodUE", Skrot);
                XML.Add("tns:NrVatUE", Library.Utils.OnlyNumbers(naglowek["PLATNIK_NIP"]));
            }
            else {
                XML.Add("tns:KodKraju", Skrot);
                XML.Add("tns:NrID", Library.Utils.OnlyNumbers(naglowek["PLATNIK_NIP"]));
            }
        }
        else
            XML.Add("tns:NIP", Library.Utils.OnlyNumbers(naglowek["PLATNIK_NIP"]));

        XML.Add("tns:Nazwa", naglowek["PLATNIK_NAZWA"]);

    } else {
        XML.Add("tns:BrakID", 1);
        XML.Add("tns:Nazwa", naglowek["PLATNIK_NAZWA"]);
    }
    XML.Close("tns:DaneIdentyfikacyjne");

    XML.Open("tns:Adres");
    XML.Add("tns:KodKraju", Skrot);
    XML.Add("tns:AdresL1", naglowek["PLATNIK_ADRES"]);
    XML.Add(
        "tns:AdresL2",
        naglowek["PLATNIK_KOD"] + " " + naglowek["PLATNIK_MIEJSCOWOSC"]
    );
    XML.Close("tns:Adres");

    XML.Open("tns:DaneKontaktowe");
    XML.Add("tns:Email", naglowek["ADRESAT_EMAIL"]);
    XML.Close("tns:DaneKontaktowe");

    XML.Add("tns:NrKlienta", naglowek["ID_KONTRAHENT"]);

    XML.Close("tns:Podmiot2");

    // Fa
    XML.Open("tns:Fa");
    XML.Add("tns:KodWaluty", naglowek["WALUTA_IDENTYFIKATOR"]);
    XML.Add("tns:P_1", naglowek["DATA_WYSTAWIENIA"]);
    XML.Add("tns:P_1M", naglowek["MIEJSCE_WYSTAWIENIA"]);
    XML.Add("tns:P_2", naglowek["NUMER"]);
    XML.Add("tns:P_6", naglowek["DATA_SPRZEDAZY"]);


    // Rates 23, 8, 5 and 4 map to P_13_1 through P_13_4, each with net, VAT and VAT in PLN (the W
    // suffix). A separate pass per rate keeps the elements in rate order whatever the row order.
    // The rate is compared exactly after ToFloat, and each matching row writes its own triple.
    foreach (System.Data.DataRow row in zestawienieVAT.Rows) {
        if(Library.Utils.ToFloat(row["VAT_STAWKA"]) == 23){
            XML.Add("tns:P_13_1", row["WARTOSC_NETTO"]);
            XML.Add("tns:P_14_1", row["WARTOSC_VAT"]);
            XML.Add("tns:P_14_1W", row["WARTOSC_VAT_PLN"]);
        }
    } 
    foreach (System.Data.DataRow row in zestawienieVAT.Rows) {
        if(Library.Utils.ToFloat(row["VAT_STAWKA"]) == 8){
            XML.Add("tns:P_13_2", row["WARTOSC_NETTO"]);
            XML.Add("tns:P_14_2", row["WARTOSC_VAT"]);
            XML.Add("tns:P_14_2W", row["WARTOSC_VAT_PLN"]);
        }
    }
    foreach (System.Data.DataRow row in zestawienieVAT.Rows) {
        if(Library.Utils.ToFloat(row["VAT_STAWKA"]) == 5){
            XML.Add("tns:P_13_3", row["WARTOSC_NETTO"]);
            XML.Add("tns:P_14_3", row["WARTOSC_VAT"]);
            XML.Add("tns:P_14_3W", row["WARTOSC_VAT_PLN"]);
        }
    }
    foreach (System.Data.DataRow row in zestawienieVAT.Rows) {
        if(Library.Utils.ToFloat(row["VAT_STAWKA"]) == 4){
            XML.Add("tns:P_13_4", row["WARTOSC_NETTO"]);
            XML.Add("tns:P_14_4", row["WARTOSC_VAT"]);
            XML.Add("tns:P_14_4W", row["WARTOSC_VAT_PLN"]);
        }
    }
    // Zero-rate net values are emitted only for documents that are neither Rachunek nor margin
    // documents. Intra-community supplies go to P_13_6_2 and the rest go to P_13_6_1.
    if(!TalroVia.Faktura.Dokument.Rachunek(naglowek["ID_DOKUMENT"]) && !TalroVia.Faktura.Dokument.Marza(naglowek["ID_DOKUMENT"])){
        // The zero-rate net amount goes under P_13_6_1 or P_13_6_2, as the existing comment above
        // describes. Rachunek and margin documents instead get SUMA_BRUTTO in P_13_7 or P_13_11.
        if(!TalroVia.Faktura.Dokument.DostawaWewnatrzwspolnotowa(naglowek["ID_DOKUMENT"])){
            foreach (System.Data.DataRow row in zestawienieVAT.Rows) {
                if(Library.Utils.ToFloat(row["VAT_STAWKA"]) == 0){
                    XML.Add("tns:P_13_6_1", row["WARTOSC_NETTO"]);
                }
            }
        }
        else {
            foreach (System.Data.DataRow row in zestawienieVAT.Rows) {
                if(Library.Utils.ToFloat(row["VAT_STAWKA"]) == 0){
                    XML.Add("tns:P_13_6_2", row["WARTOSC_NETTO"]);
                }
            }
        }
    }
    else if (TalroVia.Faktura.Dokument.Rachunek(naglowek["ID_DOKUMENT"]))
        XML.Add("tns:P_13_7", naglowek["SUMA_BRUTTO"]);
    else if (TalroVia.Faktura.Dokument.Marza(naglowek["ID_DOKUMENT"]))
        XML.Add("tns:P_13_11", naglowek["SUMA_BRUTTO"]);

    
    
    
    
    // P_15 takes SUMA_BRUTTO in the invoice currency, the same unit as the P_13_x amounts above.
    XML.Add("tns:P_15", naglowek["SUMA_BRUTTO"]);

    XML.Open("tns:Adnotacje");
    // The P_16 annotation becomes 1 when the DaneFirmy/MetodaKasowa setting is true and 2
    // otherwise, defaulting to 2 when the setting is missing.
    if(Library.Settings.ReadBool("DaneFirmy", "MetodaKasowa", false)){
        XML.Add("tns:P_16", 1);
    }else
        XML.Add("tns:P_16", 2);
    XML.Add("tns:P_17", 2);
    XML.Add("tns:P_18", 2);
    // The split-payment flag on the header switches P_18A between 1 and 2.
    if(Library.Utils.ToBool(naglowek["SPLIT_PAYMENT"])){
        XML.Add("tns:P_18A", 1);
    }
    else XML.Add("tns:P_18A", 2);
    
    // Rachunek types declare an exemption, with its reason text from the document record. All
    // other types write the P_19N marker.
    if(TalroVia.Faktura.Dokument.Rachunek(naglowek["ID_DOKUMENT"])){
        XML.Open("tns:Zwolnienie");
        XML.Add("tns:P_19", 1);
        XML.Add("tns:P_19A", dokument["INFORMACJA"]);
        XML.Close("tns:Zwolnienie");
    }
    else{
        XML.Open("tns:Zwolnienie");
        XML.Add("tns:P_19N", 1);
        XML.Close("tns:Zwolnienie");
    }
    XML.Open("tns:NoweSrodkiTransportu");
    XML.Add("tns:P_22N", 1);
    XML.Close("tns:NoweSrodkiTransportu");
    XML.Add("tns:P_23", 2);
    XML.Open("tns:PMarzy");
    // A margin document writes P_PMarzy and one sub-flag chosen by Wydruk/StopkaMarza, values 1 to
    // 4. Any other value, including the default 0, adds no sub-flag. Non-margin documents write
    // P_PMarzyN.
    if (TalroVia.Faktura.Dokument.Marza(naglowek["ID_DOKUMENT"])) {
            XML.Add("tns:P_PMarzy", 1);
            switch (Library.Settings.ReadInt("Wydruk", "StopkaMarza", 0)) {
              case 1: XML.Add("tns:P_PMarzy_2", 1); break;
              case 2: XML.Add("tns:P_PMarzy_3_1", 1); break;
              case 3: XML.Add("tns:P_PMarzy_3_2", 1); break;
              case 4: XML.Add("tns:P_PMarzy_3_3", 1); break;
            }
    } else
        XML.Add("tns:P_PMarzyN", 1);
    
    XML.Close("tns:PMarzy");
    XML.Close("tns:Adnotacje");

    // Korekta
    if (TalroVia.Faktura.Dokument.Zaliczka(naglowek["ID_DOKUMENT"]) && !TalroVia.Faktura.Dokument.Korekta(naglowek["ID_DOKUMENT"])) {
        // An advance invoice becomes ZAL only when it is not also a correction, so a corrected
        // advance gets KOR with the correction details. Everything else is VAT.
        XML.Add("tns:RodzajFaktury", "ZAL");
    } else if (TalroVia.Faktura.Dokument.Korekta(naglowek["ID_DOKUMENT"])) {
        XML.Add("tns:RodzajFaktury", "KOR");
        XML.Add("tns:PrzyczynaKorekty", naglowek["POWOD_KOREKTY"]);
        XML.Add("tns:TypKorekty", 3);

        XML.Open("tns:DaneFaKorygowanej");
        XML.Add("tns:DataWystFaKorygowanej", naglowek["DATA_KOREKTY"]);
        XML.Add("tns:NrFaKorygowanej", naglowek["NUMER_KOREKTY"]);
        XML.Add("tns:NrKSeFFaKorygowanej", "0000000000-00000000-000000-000000-00");
        XML.Close("tns:DaneFaKorygowanej");
    }
    else
        XML.Add("tns:RodzajFaktury", "VAT");

    // The invoice for a receipt is the only type that gets the FP marker. The check compares
    // the raw ID_DOKUMENT against its type number.
    if (Library.Utils.ToLong(naglowek["ID_DOKUMENT"]) == TalroVia.Faktura.Dokument.DokumentSprzedazFakturaDoParagonu) {
        XML.Add("tns:FP", 1);
    }

    // Line numbering follows LP in both branches, as in the receipt builder.
    foreach (System.Data.DataRow row in pozycja.Rows) {
        XML.Open("tns:FaWiersz");
        if (TalroVia.Faktura.Dokument.Korekta(naglowek["ID_DOKUMENT"])) {
             XML.Add("tns:NrWierszaFa", row["LP"]);
        }
        else {
             XML.Add("tns:NrWierszaFa", row["LP"]);
        }

        XML.Add("tns:UU_ID", row["ID_POZYCJA"]);
        XML.Add("tns:P_7", Library.Utils.Substring(row["NAZWA"], 255));

        XML.Add("tns:PKWiU", row["PKWIU"]);
        XML.Add("tns:P_8A", row["JM_IDENTYFIKATOR"]);
        XML.Add(
            "tns:P_8B",
            Library.Utils.ToDoubleStringDot(row["ILOSC"], PrecyzjaJM)
        );
        XML.Add("tns:P_9A", row["CENA"]);
        // Uses the net value WARTOSC_NETTO, scaled by the product of the header and row
        // multipliers.
        XML.Add(
            "tns:P_11",
            (decimal)(
                Library.Utils.ToInt(naglowek["MNOZNIK"]) * 
                Library.Utils.ToInt(row["MNOZNIK"])
            ) *
            Library.Utils.ToDecimal(row["WARTOSC_NETTO"])
        );

        // The rate code is reduced by OnlyNumbersAndLetters and lowercased before it is written as
        // P_12.
        var VATIdentyfikator = Library.Utils.OnlyNumbersAndLetters(
            row["VAT_IDENTYFIKATOR"].ToString()
        ).ToLower();
        XML.Add("tns:P_12", VATIdentyfikator);

        // The GTU and procedure elements are written only for nonzero codes. Each code is turned
        // into its symbol by the matching Symbol lookup.
        if (Library.Utils.ToInt(row["GTU"]) != 0) {
            XML.Add("tns:GTU", TalroVia.Faktura.GTU.Symbol(Library.Utils.ToInt(row["GTU"])));
        }
        if (Library.Utils.ToInt(row["PROCEDURA"]) != 0) {
            XML.Add("tns:Procedura", TalroVia.Faktura.Procedura.Symbol(Library.Utils.ToInt(row["PROCEDURA"])));
        }

        if (TalroVia.Faktura.Dokument.Walutowy(naglowek["ID_DOKUMENT"])) {
            XML.Add("tns:KursWaluty", naglowek["WALUTA_KURS"]);
        }
        XML.Close("tns:FaWiersz");
    }

    // platnosc
    XML.Open("tns:Platnosc");
    // Here only ZAPLACONO marks the invoice as paid. The date comes from DATA_ROZLICZENIA, falling
    // back to the sale date when that is empty or DBNull.
    if (Library.Utils.ToBool(naglowek["ZAPLACONO"])) {
        XML.Add("tns:Zaplacono", 1);
        if (naglowek["DATA_ROZLICZENIA"].ToString() == "")
            XML.Add("tns:DataZaplaty", naglowek["DATA_SPRZEDAZY"]);
        else
            XML.Add("tns:DataZaplaty", naglowek["DATA_ROZLICZENIA"]);
    } else {
        XML.Open("tns:TerminPlatnosci");
        XML.Add("tns:Termin", naglowek["DATA_TERMIN"]);
        XML.Close("tns:TerminPlatnosci");
    }

    // Same substring-ordered mapping of payment names to form codes as in the receipt path.
    var Platnosc = naglowek["PLATNOSC_IDENTYFIKATOR"].ToString().ToLower();
    if (Platnosc.IndexOf("gotówka") >= 0)
        XML.Add("tns:FormaPlatnosci", 1);
    else if (Platnosc.IndexOf("karta") >= 0)
        XML.Add("tns:FormaPlatnosci", 2);
    else if (Platnosc.IndexOf("bon") >= 0)
        XML.Add("tns:FormaPlatnosci", 3);
    else if (Platnosc.IndexOf("czek") >= 0)
        XML.Add("tns:FormaPlatnosci", 4);
    else if (Platnosc.IndexOf("kredyt") >= 0)
        XML.Add("tns:FormaPlatnosci", 5);
    else if (Platnosc.IndexOf("przelew") >= 0)
        XML.Add("tns:FormaPlatnosci", 6);
    else if (Platnosc.IndexOf("mobilna") >= 0)
        XML.Add("tns:FormaPlatnosci", 7);
    else {
        XML.Add("tns:PlatnoscInna", 1);
        XML.Add("tns:OpisPlatnosci", naglowek["PLATNOSC_IDENTYFIKATOR"]);
    }

    XML.Open("tns:RachunekBankowy");
    XML.Add("tns:NrRB", Library.Utils.OnlyNumbers(naglowek["KONTO"]));

    XML.Add("tns:SWIFT", naglowek["SWIFT"]);
    XML.Close("tns:RachunekBankowy");
    XML.Close("tns:Platnosc");

    XML.Close("tns:Fa");

    XML.Open("tns:Stopka");
    // The capital footer is written when FIRMA_KAPITAL has text. A DBNull value gives an empty
    // string, so no footer is written.
    if (naglowek["FIRMA_KAPITAL"].ToString().Length > 0) {
        XML.Add(
            "tns:StopkaFaktury",
            "Kapitał zakładowy " + naglowek["FIRMA_KAPITAL"]
        );
    }
    XML.Open("tns:Rejestry");
    // Register numbers come from the header's FIRMA_ columns and are written even when empty.
    XML.Add("tns:KRS", naglowek["FIRMA_KRS"]);
    XML.Add("tns:REGON", naglowek["FIRMA_REGON"]);
    XML.Add("tns:BDO", naglowek["FIRMA_BDO"]);
    XML.Close("tns:Rejestry");
    XML.Close("tns:Stopka");

    XML.Close("tns:Faktura");

    // Returns the serialized builder without writing a file.
    return XML.ToString();
}

/// <summary>
/// Public entry point. Only an exact, case-sensitive subtitle of "Rachunek" selects the receipt
/// builder, and any other subtitle, including an empty one, goes to FakturaExport.
/// </summary>
public string Export(System.Data.DataRow naglowek) {
    if (Library.Main.Subtitle == "Rachunek") {
        return RachunekExport(naglowek);
    } else {
        return FakturaExport(naglowek);
    }
}

}}
