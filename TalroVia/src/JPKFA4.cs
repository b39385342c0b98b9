/*
 * Builds a JPK_FA (4) XML invoice file from a collection of invoice header rows and saves it to
 * the given path. Create walks the rows three times. The first pass finds the sale-date range for
 * the header. The second pass writes one Faktura element per row and totals their values for
 * FakturaCtrl. The third pass loads each invoice's line items from the POZYCJA table, writes a
 * FakturaWiersz for each, and counts and sums them for FakturaWierszCtrl. Seller data comes from
 * the DaneFirmy settings section rather than from the rows.
 */
using System;
using Galnevex.Library;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Collections.ObjectModel;
using TalroVia.Classes.FormularzeElektroniczne;

namespace TalroVia
{
    public class JPKFA4
    {
        /// <summary>
        /// Writes the document in one pass through a single XMLBuilder, so each Open must be
        /// matched by a Close in nesting order before Save is called at the end.
        /// </summary>
        public void Create(Collection<DataRow> faktury, string plik)
        {
            DateTime minDate, maxDate;
            XMLBuilder xml;
            ParserAdres parserAdres;
            decimal sumaFaktury;
            int iloscWierszy;
            decimal sumaWierszy;

            //Zakres dat
            minDate = new DateTime(2100, 01, 01);
            // The starting bounds are deliberately inverted so that the first row replaces both.
            // With an empty collection they stay as they are, and DataOd becomes 2100-01-01 while
            // DataDo becomes 2000-01-01.
            maxDate = new DateTime(2000, 01, 01);
            foreach (DataRow dataRow in faktury)
            {
                if (DateTime.Compare(Utils.ToDateTime(dataRow["DATA_SPRZEDAZY"]), minDate) < 0)
                {
                    minDate = Utils.ToDateTime(dataRow["DATA_SPRZEDAZY"]);
                }
                if (DateTime.Compare(Utils.ToDateTime(dataRow["DATA_SPRZEDAZY"]), maxDate) > 0)
                {
                    maxDate = Utils.ToDateTime(dataRow["DATA_SPRZEDAZY"]);
                }
            }

            xml = new XMLBuilder();
            // Opens the root element and declares the default and tns namespaces; it stays open
            // until just before Save.
            xml.Open("tns:JPK", "xmlns", "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2018/08/24/eD/DefinicjeTypy/", "xmlns:tns", "http://jpk.mf.gov.pl/wzor/2022/02/17/02171/");

            xml.Open("tns:Naglowek");
            xml.Add("tns:KodFormularza", "JPK_FA", "kodSystemowy", "JPK_FA (4)", "wersjaSchemy", "1-0");
            xml.Add("tns:WariantFormularza", 4);
            xml.Add("tns:CelZlozenia", 1);
            xml.Add("tns:DataWytworzeniaJPK", Utils.ToDateTimeJPKString());
            xml.Add("tns:DataOd", Utils.ToDateString(minDate));
            xml.Add("tns:DataDo", Utils.ToDateString(maxDate));
            // Looks up the tax office code by matching the configured office name against the
            // NAZWA column of URZAD_SKARBOWY.
            xml.Add("tns:KodUrzedu", DataBase.SimpleSelect("KOD", "URZAD_SKARBOWY", DataFunctions.Like("NAZWA", Settings.ReadString("DaneFirmy", "UrzadSkarbowy", ""))));
            xml.Close("tns:Naglowek");

            xml.Open("tns:Podmiot1");
            xml.Open("tns:IdentyfikatorPodmiotu");
            xml.Add("tns:NIP", Utils.OnlyNumbers(Settings.ReadString("DaneFirmy", "NIP", "")));
            xml.Add("tns:PelnaNazwa", Settings.ReadString("DaneFirmy", "NazwaFirmy", ""));
            xml.Close("tns:IdentyfikatorPodmiotu");
            // Splits the configured seller address into street, building and unit for the address
            // fields below.
            parserAdres = new ParserAdres(Settings.ReadString("DaneFirmy", "Adres", ""));
            xml.Open("tns:AdresPodmiotu");
            // These address elements are written without the tns prefix, unlike the rest of the
            // document.
            xml.Add("KodKraju", "PL");
            xml.Add("Wojewodztwo", Settings.ReadString("DaneFirmy", "Wojewodztwo", ""));
            xml.Add("Powiat", Settings.ReadString("DaneFirmy", "Powiat", ""));
            xml.Add("Gmina", Settings.ReadString("DaneFirmy", "Gmina", ""));
            xml.Add("Ulica", parserAdres.Ulica);
            xml.Add("NrDomu", parserAdres.Budynek);
            xml.Add("NrLokalu", parserAdres.Lokal);
            xml.Add("Miejscowosc", Settings.ReadString("DaneFirmy", "Miejscowosc", ""));
            xml.Add("KodPocztowy", Settings.ReadString("DaneFirmy", "Kod", ""));
            xml.Close("tns:AdresPodmiotu");
            xml.Close("tns:Podmiot1");

            // Accumulates the WARTOSC_WALUTA of every invoice, which is the same value written to
            // P_15 below, so that FakturaCtrl matches the invoice elements.
            sumaFaktury = 0;
            foreach (DataRow dataRow in faktury)
            {
                xml.Open("tns:Faktura");

                xml.Add("tns:KodWaluty", dataRow["WALUTA_IDENTYFIKATOR"]);
                xml.Add("tns:P_1", Utils.ToDateString(dataRow["DATA_WYSTAWIENIA"]));
                xml.Add("tns:P_2A", dataRow["NUMER"]);
                xml.Add("tns:P_3A", dataRow["PLATNIK_NAZWA"]);
                // Joins buyer street, postcode and town as "street, code town"; a null column
                // contributes an empty piece but the separators remain.
                xml.Add("tns:P_3B", dataRow["PLATNIK_ADRES"]?.ToString() + ", " + dataRow["PLATNIK_KOD"]?.ToString() + " " + dataRow["PLATNIK_MIEJSCOWOSC"]?.ToString());
                xml.Add("tns:P_3C", Settings.ReadString("DaneFirmy", "NazwaFirmy", ""));
                xml.Add("tns:P_3D", Settings.ReadString("DaneFirmy", "Adres", "") + ", " + Settings.ReadString("DaneFirmy", "Kod", "") + " " + Settings.ReadString("DaneFirmy", "Miejscowosc", ""));
                // The country code is derived from the seller NIP. The variable is reused further
                // down for the buyer's NIP.
                string code = Utils.GetCountry(Settings.ReadString("DaneFirmy", "NIP", ""));
                // An EU country code is written separately as P_4A next to digits-only P_4B.
                // Otherwise P_4B keeps letters as well as digits.
                if (code != "" && Utils.IsUECountry(code))
                {
                    xml.Add("tns:P_4A", code);
                    xml.Add("tns:P_4B", Utils.OnlyNumbers(Settings.ReadString("DaneFirmy", "NIP", "")));
                }
                else
                {
                    xml.Add("tns:P_4B", Utils.OnlyNumbersAndLetters(Settings.ReadString("DaneFirmy", "NIP", "")));
                }

                // A non-empty PESEL takes precedence: it goes to P_5B as digits only, and no buyer
                // country code is written.
                if (Utils.ToString(dataRow["PLATNIK_PESEL"]) != "")
                {
                    xml.Add("tns:P_5B", Utils.OnlyNumbers(dataRow["PLATNIK_PESEL"].ToString()));
                }
                else
                {
                    code = Utils.GetCountry(dataRow["PLATNIK_NIP"].ToString());
                    if (code != "" && Utils.IsUECountry(code))
                    {
                        xml.Add("tns:P_5A", code);
                        // Removes the detected country code from the buyer NIP before filtering,
                        // so that P_5B does not repeat what P_5A holds.
                        xml.Add("tns:P_5B", Utils.OnlyNumbersAndLetters(dataRow["PLATNIK_NIP"].ToString().Replace(code, "")));
                    }
                    else
                    {
                        xml.Add("tns:P_5B", Utils.OnlyNumbersAndLetters(dataRow["PLATNIK_NIP"].ToString()));
                    }
                }
                xml.Add("tns:P_6", Utils.ToDateString(dataRow["DATA_SPRZEDAZY"]));
                // All rate-specific net and tax fields are written as zero. The whole value is
                // reported only in P_13_7 and P_15, consistent with every line item being marked
                // "zw".
                xml.Add("tns:P_13_1", Utils.ToDoubleStringDot(0));
                xml.Add("tns:P_14_1", Utils.ToDoubleStringDot(0));
                xml.Add("tns:P_14_1W", Utils.ToDoubleStringDot(0));
                xml.Add("tns:P_13_2", Utils.ToDoubleStringDot(0));
                xml.Add("tns:P_14_2", Utils.ToDoubleStringDot(0));
                xml.Add("tns:P_14_2W", Utils.ToDoubleStringDot(0));
                xml.Add("tns:P_13_3", Utils.ToDoubleStringDot(0));
                xml.Add("tns:P_14_3", Utils.ToDoubleStringDot(0));
                xml.Add("tns:P_14_3W", Utils.ToDoubleStringDot(0));
                xml.Add("tns:P_13_4", Utils.ToDoubleStringDot(0));
                xml.Add("tns:P_14_4", Utils.ToDoubleStringDot(0));
                xml.Add("tns:P_14_4W", Utils.ToDoubleStringDot(0));
                xml.Add("tns:P_13_5", Utils.ToDoubleStringDot(0));
                xml.Add("tns:P_14_5", Utils.ToDoubleStringDot(0));
                xml.Add("tns:P_13_6", Utils.ToDoubleStringDot(0));
                xml.Add("tns:P_13_7", Utils.ToDoubleStringDot(dataRow["WARTOSC_WALUTA"]));
                xml.Add("tns:P_15", Utils.ToDoubleStringDot(dataRow["WARTOSC_WALUTA"])); 
                xml.Add("tns:P_16", Utils.ToBoolString(false));
                xml.Add("tns:P_17", Utils.ToBoolString(false));
                xml.Add("tns:P_18", Utils.ToBoolString(false));
                xml.Add("tns:P_18A", Utils.ToBoolString(false));
                xml.Add("tns:P_19", Utils.ToBoolString(true));
                // P_19 is set to true, and the configured print footer text is used as its
                // accompanying P_19A content.
                xml.Add("tns:P_19A", Settings.ReadString("Wydruk", "TrescStopki", ""));
                xml.Add("tns:P_20", Utils.ToBoolString(false));
                xml.Add("tns:P_21", Utils.ToBoolString(false));
                xml.Add("tns:P_22", Utils.ToBoolString(false));
                xml.Add("tns:P_23", Utils.ToBoolString(false));
                xml.Add("tns:P_106E_2", Utils.ToBoolString(false));
                xml.Add("tns:P_106E_3", Utils.ToBoolString(false));

                // The document id decides between a correction and a regular VAT invoice. Only
                // corrections carry the reason, the corrected number and the corrected period.
                if (Rachunek.Dokument.Korekta(dataRow["ID_DOKUMENT"]))
                {
                    xml.Add("tns:RodzajFaktury", "KOREKTA");
                    xml.Add("tns:PrzyczynaKorekty", dataRow["POWOD_KOREKTY"]);
                    xml.Add("tns:NrFaKorygowanej", dataRow["NUMER_KOREKTY"]);
                    xml.Add("tns:OkresFaKorygowanej", Utils.ToDateString(dataRow["DATA_KOREKTY"]));
                }
                else
                {
                    xml.Add("tns:RodzajFaktury", "VAT");
                }

                xml.Close("tns:Faktura");

                sumaFaktury += Utils.ToDecimal(dataRow["WARTOSC_WALUTA"]);
            }

            xml.Open("tns:FakturaCtrl");
            // The invoice count is the size of the input collection, which equals the number of
            // Faktura elements written.
            xml.Add("tns:LiczbaFaktur", faktury.Count);
            // Formats the total with 2 decimal places for the control section.
            xml.Add("tns:WartoscFaktur", Utils.ToDoubleStringDot(sumaFaktury, 2));
            xml.Close("tns:FakturaCtrl");

            iloscWierszy = 0;
            sumaWierszy = 0;
            foreach (DataRow dataRow in faktury)
            {
                DataTable dt;

                // Formats the header id with the invariant culture so that the SQL condition
                // always uses a dot. For example, 15 becomes "ID_NAGLOWEK = 15" regardless of the
                // system locale.
                dt = DataBase.Select("*", "POZYCJA", "ID_NAGLOWEK = " + Utils.ToDecimal(dataRow["ID_NAGLOWEK"]).ToString(CultureInfo.InvariantCulture));
                foreach (DataRow dataRowPozycja in dt.Rows)
                {
                    xml.Open("tns:FakturaWiersz");
                    // P_2B repeats the parent invoice number, which links each line to its
                    // Faktura.
                    xml.Add("tns:P_2B", dataRow["NUMER"]);
                    // Line names are cut to 255 characters.
                    xml.Add("tns:P_7", Utils.Substring(dataRowPozycja["NAZWA"], 255));
                    xml.Add("tns:P_8A", dataRowPozycja["JM_IDENTYFIKATOR"]);
                    xml.Add("tns:P_8B", Utils.ToDoubleStringDot(dataRowPozycja["ILOSC"]));
                    xml.Add("tns:P_9B", Utils.ToDoubleStringDot(dataRowPozycja["CENA_WALUTA"]));
                    // P_10 is quantity times unit price minus the line value. For example, ILOSC 2
                    // with CENA_WALUTA 10.00 and WARTOSC_WALUTA 18.00 gives 2.00. It comes out
                    // negative when the stored value exceeds quantity times price.
                    xml.Add("tns:P_10", Utils.ToDoubleStringDot(Utils.ToDecimal(dataRowPozycja["ILOSC"]) * Utils.ToDecimal(dataRowPozycja["CENA_WALUTA"]) - Utils.ToDecimal(dataRowPozycja["WARTOSC_WALUTA"])));
                    xml.Add("tns:P_11A", Utils.ToDoubleStringDot(dataRowPozycja["WARTOSC_WALUTA"]));
                    xml.Add("tns:P_12", "zw");
                    xml.Close("tns:FakturaWiersz");

                    // Every written line adds its value and increments the count, so
                    // FakturaWierszCtrl reflects exactly the FakturaWiersz elements emitted.
                    sumaWierszy += Utils.ToDecimal(dataRowPozycja["WARTOSC_WALUTA"]);
                    iloscWierszy++;
                }
            }

            xml.Open("tns:FakturaWierszCtrl");
            xml.Add("tns:LiczbaWierszyFaktur", iloscWierszy);
            xml.Add("tns:WartoscWierszyFaktur", Utils.ToDoubleStringDot(sumaWierszy, 2));
            xml.Close("tns:FakturaWierszCtrl");

            xml.Close("tns:JPK");
            // The file is written only after the root is closed; nothing reaches disk if any
            // earlier step throws.
            xml.Save(plik);
        }

    }
}
