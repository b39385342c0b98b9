/*
 * Sorts document types, which are integer IDs held in the constants at the end of the class, into
 * families such as sales, purchases, stock, corrections, foreign-currency, advance and final
 * invoices. From those families it decides which header fields, VAT rules, payment options and
 * follow-up documents apply to a type. Every predicate converts its object argument with
 * Galnevex.Library.Utils.ToLong and compares it with the constants, and many predicates are built
 * from other predicates, so editing one membership list changes every rule that depends on it. The
 * Dokumenty* builders run one predicate over IDs 0 to 319 and join the matching IDs into a
 * comma-separated string. A few methods read Galnevex.Library.Settings or Faktura flags on each
 * call, and KolejnaData queries the NAGLOWEK and INWENTARYZACJA_NAGLOWEK tables to find the next
 * free timestamp on a given day.
 */
using System;

namespace TalroVia.Faktura
{
    /// <summary>
    /// Holds only static members and constants. Sprzedaz, Zakup and Magazyn each list every
    /// constant of their own prefix below 320, and no ID is in more than one of these lists, so a
    /// type below 320 belongs to at most one of the three families.
    /// </summary>
    public class Dokument
    {
        /// <summary>
        /// Returns one of three fixed ID lists, chosen on every call from
        /// Faktura.JestSprzedazMagazyn and the DaneFirmy/VAT setting. Nothing is cached, so a
        /// change to either flag takes effect on the next call. The lists use the same "a, b, c"
        /// format that the Dokumenty* builders produce, but they are written out by hand and are
        /// not derived from the predicates.
        /// </summary>
        public static string DokumentyObslugiwane()
        {
            // The VAT setting is consulted only on this branch. When JestSprzedazMagazyn is false,
            // the list on the else branch is returned whatever the VAT setting holds.
            if (Faktura.JestSprzedazMagazyn)
            {
                // Reads the VAT flag from the DaneFirmy section, passing false as the fallback
                // argument.
                if (Galnevex.Library.Settings.ReadBool("DaneFirmy", "VAT", false))
                {
                    return "1, 2, 3, 4, 5, 7, 8, 9, 10, 11, 15, 16, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28, 29, 30, 40, 50, 60, 70, 80, 81, 82, 83, 85, 87, 89, 90, 91, 93, 92, 94, 95, 96, 97, 98, 99, 100, 101, 102, 110, 120, 160, 170, 180, 190, 220, 230, 234, 235, 237, 238, 250, 251, 252, 253, 254, 255";
                }
                else
                {
                    // This list is returned when JestSprzedazMagazyn is set and the VAT flag is
                    // off. It shares only part of its IDs with the list above, so a type supported
                    // in one mode can drop out in the other.
                    return "1, 9, 10, 11, 16, 20, 23, 26, 27, 80, 81, 82, 83, 85, 87, 88, 89, 90, 91, 92, 93, 94, 95, 96, 101, 102, 150, 239, 240, 241, 242, 243, 244, 245, 246, 247, 248, 249, 256, 257, 258, 259";

                }
            }
            else
            {
                // Returned whenever JestSprzedazMagazyn is false, without reading the VAT setting.
                return "1, 2, 3, 4, 5, 7, 8, 15, 16, 18, 19, 20, 21, 28, 29, 30, 40, 50, 98, 99, 100, 101, 102, 110, 120, 140, 160, 170, 180, 190, 210, 220, 230, 234, 235, 236, 237, 250, 251, 252, 253, 254, 255";
            }
        }

        /// <summary>
        /// Returns, for a given document type, a fixed comma-separated list of type IDs, chosen by
        /// a switch on the converted ID. Only the types named in the cases have a list. Any other
        /// type, including every correction and most purchase and stock types, falls to the default
        /// and gets "0" rather than an empty string, so callers receive a single zero entry.
        /// </summary>
        public static string DokumentyDoRealizacji(object idDokument)
        {
            // The case labels are int constants and the switch value is long. C# widens each
            // constant label, so the cases match the same numeric values that the predicates
            // compare against.
            switch (Galnevex.Library.Utils.ToLong(idDokument))
            {
                case Dokument.DokumentSprzedazFakturaProforma:
                    return "2, 15, 20, 21, 24, 60, 30, 40";
                case Dokument.DokumentSprzedazParagon:
                    return "1, 15";
                case Dokument.DokumentSprzedazFakturaZaliczka:
                    return "28";
                case Dokument.DokumentSprzedazFakturaZaliczkaWalutowa:
                    return "230";
                case Dokument.DokumentSprzedazZamowienie:
                    // The order list depends on a global flag: "16" is appended only when
                    // Faktura.JestFakturaVAT is set, so the same order type yields nine or ten IDs
                    // depending on application state at call time.
                    if (Faktura.JestFakturaVAT)
                        return "2, 15, 4, 20, 21, 24, 60, 30, 40, 16";
                    else
                        return "2, 15, 4, 20, 21, 24, 60, 30, 40";
                case Dokument.DokumentSprzedazOferta:
                    return "2, 15, 4, 21, 24, 60, 30, 110, 40";
                // The currency proforma and the currency order return identical lists, and the
                // currency offer returns the same IDs plus two more.
                case Dokument.DokumentSprzedazFakturaProformaWalutowa:
                    return "2, 7, 18, 19, 220, 255";
                case Dokument.DokumentSprzedazZamowienieWalutowe:
                    return "2, 7, 18, 19, 220, 255";
                case Dokument.DokumentSprzedazOfertaWalutowa:
                    return "2, 7, 18, 19, 220, 170, 180, 255";
                // The BezVAT order and offer variants get short lists of their own and do not
                // share the lists of their VAT-bearing counterparts.
                case Dokument.DokumentSprzedazZamowienieBezVAT:
                    return "243";
                case Dokument.DokumentSprzedazOfertaBezVAT:
                    return "242, 247, 258";
                case Dokument.DokumentSprzedazZamowienieWalutoweBezVAT:
                    return "241";
                case Dokument.DokumentSprzedazOfertaWalutowaBezVAT:
                    return "239, 245";

                // Purchase types start here. Each case returns a short list, and a purchase type
                // without a case returns "0".
                case Dokument.DokumentZakupFaktura:
                    return "2, 15, 24, 60";
                case Dokument.DokumentZakupFakturaWalutowa:
                    return "7";
                case Dokument.DokumentZakupFakturaRR:
                    return "2";
                case Dokument.DokumentZakupNabycieWewnatrzwspolnotowe:
                    return "18";
                case Dokument.DokumentZakupFakturaProforma:
                    return "10";
                case Dokument.DokumentZakupZamowienie:
                    return "10, 16, 25, 70";
                case Dokument.DokumentZakupZamowienieWalutowe:
                    return "80";
                case Dokument.DokumentZakupFakturaZaliczka:
                    return "92";
                case Dokument.DokumentZakupFakturaZaliczkaWalutowa:
                    return "94";
                // Only the plain WZ and PZ stock types and their BezVAT variants have lists. The
                // currency, MM, RW and PW stock types fall to the default.
                case Dokument.DokumentMagazynWZ:
                    return "20, 22, 30, 40";
                case Dokument.DokumentMagazynPZ:
                    return "23, 2, 15, 16, 20";
                case Dokument.DokumentMagazynWZBezVAT:
                    return "256";
                case Dokument.DokumentMagazynPZBezVAT:
                    return "257";
                // "0" is the shared answer for every type not handled above, including IDs outside
                // the constants.
                default:
                    return "0";
            }
        }

        /// <summary>
        /// True for every sale-prefixed constant below 320: invoices, receipts, corrections,
        /// proformas, orders, offers and charge notes. Because proformas, orders and offers are
        /// included, Sprzedaz alone does not mean a binding sale, and predicates such as Handlowy
        /// subtract those groups again.
        /// </summary>
        public static bool Sprzedaz(object idDokument)
        {
            // ToLong is evaluated again for each comparison. Short-circuit evaluation stops at the
            // first match, so a frequent type near the front costs fewer conversions than one near
            // the end. An ID that matches no constant, such as 0, returns false.
            return (Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazRachunek || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFaktura || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaProforma || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaMarza
                || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaWalutowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaWalutowaKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaDoParagonu || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaMP || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazDostawaWewnatrzwspolnotowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaEksport || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazParagon || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaZaliczka || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaDoWZ
                || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaKoncowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaWewnetrzna || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaDetaliczna || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaOdwrotneObciazenie || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaUproszczona || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazDostawaWewnatrzwspolnotowaKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazZamowienie || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazOferta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaDoZamowienia || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaDoOferty
                || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazRachunekKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazParagonKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaProformaWalutowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazZamowienieWalutowe || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazOfertaWalutowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaWalutowaDoZamowienia || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaWalutowaDoOferty || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaZaliczkaWalutowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaKoncowaWalutowa
                || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaKoncowaWalutowaKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaKoncowaKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazRachunekDoWZ || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaOdwrotneObciazenieKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaOdwrotneObciazenieWalutowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaOdwrotneObciazenieWalutowaKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaZaliczkaKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaZaliczkaWalutowaKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaMarzaKorekta
                || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazRachunekWalutowy || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazRachunekWalutowyKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazZamowienieBezVAT || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazOfertaBezVAT || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazZamowienieWalutoweBezVAT || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazOfertaWalutowaBezVAT || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazRachunekDoZamowieniaBezVAT || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazRachunekDoOfertyBezVAT
                || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazRachunekDoZamowieniaWalutoweBezVAT || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazRachunekDoOfertaWalutowaBezVAT || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaEksportKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaMarzaWalutowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaMarzaWalutowaKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazNotaObciazeniowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazNotaObciazeniowaWalutowa);
        }

        /// <summary>
        /// True for every purchase-prefixed constant, IDs 9 to 99 in the constants below. This
        /// includes the correction note 14, purchase orders 83 and 85 and the purchase receipt 97.
        /// Several predicates exclude 14 separately, because being in this list does not exclude
        /// it.
        /// </summary>
        public static bool Zakup(object idDokument)
        {
            return (Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupRachunek || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFaktura || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaProforma || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaMarza || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupNotaKorygujaca || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaRR || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaDoPZ || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaWalutowa
                || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaKorektaWalutowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupNabycieWewnatrzwspolnotowe || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupZamowienie || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupZamowienieWalutowe || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaDoZamowienia || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaWalutowaDoZamowienia || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupRachunekKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupRachunekDoPZ
                || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupNabycieWewnatrzwspolnotoweKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaRRKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaZaliczka || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaKoncowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaZaliczkaWalutowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaKoncowaWalutowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaZaliczkaKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaZaliczkaWalutowaKorekta
                || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupSamofakturowanie || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupSamofakturowanieKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupParagon);
        }

        /// <summary>
        /// True for the twelve stock types: WZ, PZ and their currency and BezVAT variants, MM plus
        /// and minus, and RW and PW with their BezVAT variants. None of these IDs appears in
        /// Sprzedaz or Zakup.
        /// </summary>
        public static bool Magazyn(object idDokument)
        {
            return (Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentMagazynWZ || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentMagazynPZ || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentMagazynWZWalutowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentMagazynPZWalutowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentMagazynMMPlus || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentMagazynMMMinus || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentMagazynRW || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentMagazynPW || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentMagazynWZBezVAT || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentMagazynPZBezVAT || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentMagazynRWBezVAT || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentMagazynPWBezVAT);
        }

        /// <summary>
        /// The cash-accounting VAT rule applies when the DaneFirmy/MetodaKasowa setting is on or
        /// the type is an RR invoice or its correction, and the type is not in the exempt list. For
        /// example, RR type 16 is true even with the setting off, while intra-community delivery 18
        /// is false even with it on.
        /// </summary>
        public static bool MetodaKasowaVAT(object idDokument)
        {
            return ((Galnevex.Library.Settings.ReadBool("DaneFirmy", "MetodaKasowa", false) || FakturaRR(idDokument)) && !NiePodlegajacyMetodzieKasowej(idDokument));
        }

        /// <summary>
        /// Returns the DaneFirmy/PITKasowy setting with false as the fallback argument. The result
        /// depends only on that setting, so every type gives the same answer.
        /// </summary>
        public static bool MetodaKasowaPIT(object idDokument)
        {
            return Galnevex.Library.Settings.ReadBool("DaneFirmy", "PITKasowy", false);
        }

        /// <summary>
        /// Lists the six types excluded from the cash-accounting VAT rule: intra-community
        /// delivery, export and intra-community acquisition, each with its correction (IDs 18, 100,
        /// 19, 238, 82 and 89). MetodaKasowaVAT negates this, so adding a type here switches cash
        /// accounting off for it regardless of settings.
        /// </summary>
        public static bool NiePodlegajacyMetodzieKasowej(object idDokument)
        {
            return (Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazDostawaWewnatrzwspolnotowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazDostawaWewnatrzwspolnotowaKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaEksport || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaEksportKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupNabycieWewnatrzwspolnotowe || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupNabycieWewnatrzwspolnotoweKorekta);
        }

        /// <summary>
        /// Builds the ascending, comma-separated list of all sale type IDs by testing each ID from
        /// 0 to 319 with Sprzedaz. The list is recomputed on every call.
        /// </summary>
        public static string DokumentySprzedazy()
        {
            string dokumenty = "";

            // The upper bound 319 caps every builder in this class. A type constant of 320 or
            // more, such as the two fiscal report IDs, never appears in any generated list, so a
            // new type ID must stay below 320 to be picked up.
            for (int i = 0; i <= 319; i++)
            {
                // The int loop variable is boxed into the object parameter, and Sprzedaz converts
                // it back with ToLong.
                if (Dokument.Sprzedaz(i))
                {
                    // The separator goes in only before the second and later IDs. For matches 1, 2
                    // and 3, the string grows as "1", then "1, 2", then "1, 2, 3", with no leading
                    // or trailing comma.
                    if (dokumenty.Length > 0)
                        dokumenty += ", ";
                    dokumenty += i.ToString();
                }
            }

            // When no ID matches, the result is the empty string, not "0" as in
            // DokumentyDoRealizacji.
            return dokumenty;
        }

        /// <summary>
        /// Same scan as DokumentySprzedazy, driven by Zakup. It yields the purchase IDs from 9 to
        /// 99 in ascending order.
        /// </summary>
        public static string DokumentyZakupu()
        {
            string dokumenty = "";

            for (int i = 0; i <= 319; i++)
            {
                if (Dokument.Zakup(i))
                {
                    if (dokumenty.Length > 0)
                        dokumenty += ", ";
                    dokumenty += i.ToString();
                }
            }

            return dokumenty;
        }

        /// <summary>
        /// Same scan, driven by Magazyn. Because the loop runs in numeric order, the result is "24,
        /// 25, 26, 27, 60, 70, 221, 222, 256, 257, 258, 259", regardless of the order in which
        /// Magazyn lists them.
        /// </summary>
        public static string DokumentyMagazynowe()
        {
            string dokumenty = "";

            for (int i = 0; i <= 319; i++)
            {
                if (Dokument.Magazyn(i))
                {
                    if (dokumenty.Length > 0)
                        dokumenty += ", ";
                    dokumenty += i.ToString();
                }
            }

            return dokumenty;
        }

        /// <summary>
        /// Same scan, driven by Proforma. Only IDs 4 and 170 match, giving "4, 170", which is the
        /// same text that Proformy returns as a fixed string.
        /// </summary>
        public static string DokumentyProforma()
        {
            string dokumenty = "";

            for (int i = 0; i <= 319; i++)
            {
                if (Dokument.Proforma(i))
                {
                    if (dokumenty.Length > 0)
                        dokumenty += ", ";
                    dokumenty += i.ToString();
                }
            }

            return dokumenty;
        }

        /// <summary>
        /// Same scan, driven by Handlowy. Handlowy is a negative test, so every ID in 0..319 that
        /// is not excluded, including numbers that match no constant, lands in this list.
        /// </summary>
        public static string DokumentyHandlowe()
        {
            string dokumenty = "";

            for (int i = 0; i <= 319; i++)
            {
                if (Dokument.Handlowy(i))
                {
                    if (dokumenty.Length > 0)
                        dokumenty += ", ";
                    dokumenty += i.ToString();
                }
            }

            return dokumenty;
        }

        /// <summary>
        /// Same scan, driven by ZamowienieDoDostawcy. The result is "83, 85".
        /// </summary>
        public static string DokumentyZamowieniaDoDostawcow()
        {
            string dokumenty = "";

            for (int i = 0; i <= 319; i++)
            {
                if (Dokument.ZamowienieDoDostawcy(i))
                {
                    if (dokumenty.Length > 0)
                        dokumenty += ", ";
                    dokumenty += i.ToString();
                }
            }

            return dokumenty;
        }

        /// <summary>
        /// Same scan, driven by Oferta. The result is "120, 190, 244, 246", in numeric rather than
        /// declaration order.
        /// </summary>
        public static string DokumentyOferty()
        {
            string dokumenty = "";

            for (int i = 0; i <= 319; i++)
            {
                if (Dokument.Oferta(i))
                {
                    if (dokumenty.Length > 0)
                        dokumenty += ", ";
                    dokumenty += i.ToString();
                }
            }

            return dokumenty;
        }

        /// <summary>
        /// Same scan, driven by ZamowienieOdOdbiorcy. The result is "110, 180, 245, 247".
        /// </summary>
        public static string DokumentyZamowieniaOdOdbiorcow()
        {
            string dokumenty = "";

            for (int i = 0; i <= 319; i++)
            {
                if (Dokument.ZamowienieOdOdbiorcy(i))
                {
                    if (dokumenty.Length > 0)
                        dokumenty += ", ";
                    dokumenty += i.ToString();
                }
            }

            return dokumenty;
        }

        /// <summary>
        /// Same scan, driven by Zamowienie, the union of customer and supplier orders. The result
        /// is "83, 85, 110, 180, 245, 247".
        /// </summary>
        public static string DokumentyZamowienia()
        {
            string dokumenty = "";

            for (int i = 0; i <= 319; i++)
            {
                if (Dokument.Zamowienie(i))
                {
                    if (dokumenty.Length > 0)
                        dokumenty += ", ";
                    dokumenty += i.ToString();
                }
            }

            return dokumenty;
        }

        /// <summary>
        /// Same scan, driven by Walutowy. Intra-community delivery, export and intra-community
        /// acquisition types are included, because Walutowy lists them.
        /// </summary>
        public static string DokumentyWalutowe()
        {
            string dokumenty = "";

            for (int i = 0; i <= 319; i++)
            {
                if (Dokument.Walutowy(i))
                {
                    if (dokumenty.Length > 0)
                        dokumenty += ", ";
                    dokumenty += i.ToString();
                }
            }

            return dokumenty;
        }

        /// <summary>
        /// Same scan, driven by Korekta. Each correction type of sales and purchases is listed. The
        /// stock types have no corrections in Korekta, so none appear.
        /// </summary>
        public static string DokumentyKorekty()
        {
            string dokumenty = "";

            for (int i = 0; i <= 319; i++)
            {
                if (Dokument.Korekta(i))
                {
                    if (dokumenty.Length > 0)
                        dokumenty += ", ";
                    dokumenty += i.ToString();
                }
            }

            return dokumenty;
        }

        /// <summary>
        /// Same scan, but the test is Ksiegowanie.PodlegaVATSprzedaz. The set therefore follows
        /// that class's rule for each ID 0..319, not a predicate of this class.
        /// </summary>
        public static string DokumentyPodlegajaceVATSprzedaz()
        {
            string dokumenty = "";

            for (int i = 0; i <= 319; i++)
            {
                if (Ksiegowanie.PodlegaVATSprzedaz(i))
                {
                    if (dokumenty.Length > 0)
                        dokumenty += ", ";
                    dokumenty += i.ToString();
                }
            }

            return dokumenty;
        }

        /// <summary>
        /// Same scan, with Ksiegowanie.PodlegaVATZakupy as the test for each ID.
        /// </summary>
        public static string DokumentyPodlegajaceVATZakupy()
        {
            string dokumenty = "";

            for (int i = 0; i <= 319; i++)
            {
                if (Ksiegowanie.PodlegaVATZakupy(i))
                {
                    if (dokumenty.Length > 0)
                        dokumenty += ", ";
                    dokumenty += i.ToString();
                }
            }

            return dokumenty;
        }

        /// <summary>
        /// Same scan, driven by DokumentRealizowany. The result lists the types that are built from
        /// another document or that correct one.
        /// </summary>
        public static string DokumentyRealizowane()
        {
            string dokumenty = "";

            for (int i = 0; i <= 319; i++)
            {
                if (Dokument.DokumentRealizowany(i))
                {
                    if (dokumenty.Length > 0)
                        dokumenty += ", ";
                    dokumenty += i.ToString();
                }
            }

            return dokumenty;
        }

        /// <summary>
        /// Returns true for any argument, whatever its value.
        /// </summary>
        public static bool Standardowy(object idDokument)
        {
            return true;
        }

        /// <summary>
        /// True for the foreign-currency types. The list also holds intra-community delivery and
        /// its correction (18, 100), export (19, 238) and intra-community acquisition (82, 89), so
        /// JestWTT must remove export again. Purchase invoices 80 and 81 are here, and so are the
        /// BezVAT currency offer and order.
        /// </summary>
        public static bool Walutowy(object idDokument)
        {
            return (Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaProformaWalutowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaWalutowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaWalutowaKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaEksport || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaEksportKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazDostawaWewnatrzwspolnotowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazDostawaWewnatrzwspolnotowaKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaZaliczkaWalutowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaZaliczkaWalutowaKorekta
                || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaOdwrotneObciazenieWalutowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaOdwrotneObciazenieWalutowaKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaMarzaWalutowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaKoncowaWalutowaKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazOfertaWalutowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaKoncowaWalutowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazZamowienieWalutowe || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazZamowienieWalutoweBezVAT || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazOfertaWalutowaBezVAT
                || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazRachunekDoZamowieniaWalutoweBezVAT || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazRachunekDoOfertaWalutowaBezVAT || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazRachunekWalutowy || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazNotaObciazeniowaWalutowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaWalutowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaKorektaWalutowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupNabycieWewnatrzwspolnotowe || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupZamowienieWalutowe
                || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaWalutowaDoZamowienia || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupNabycieWewnatrzwspolnotoweKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaZaliczkaWalutowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaKoncowaWalutowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaZaliczkaWalutowaKorekta);
        }

        /// <summary>
        /// A separate list from Walutowy, so the two cannot be assumed equal. For example, export
        /// 19 is in Walutowy but not here, while currency receipt 249 and its correction 248 are
        /// here. Sale and purchase types mix in one list, and no stock type is included.
        /// </summary>
        public static bool PrzeliczanyNaZlotowki(object idDokument)
        {
            return (Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazOfertaWalutowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazOfertaWalutowaBezVAT || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazZamowienieWalutowe || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazZamowienieWalutoweBezVAT || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazRachunekWalutowy || 
                                   Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazRachunekWalutowyKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazRachunekDoOfertaWalutowaBezVAT || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazRachunekDoZamowieniaWalutoweBezVAT || Galnevex.Library.Utils.ToLong(idDokument) == DokumentSprzedazFakturaWalutowa || Galnevex.Library.Utils.ToLong(idDokument) == DokumentSprzedazFakturaWalutowaKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaWalutowaDoZamowienia || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaWalutowaDoOferty || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaOdwrotneObciazenieWalutowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaOdwrotneObciazenieWalutowaKorekta || 
                                   Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaProformaWalutowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaZaliczkaWalutowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaZaliczkaWalutowaKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaKoncowaWalutowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaKoncowaWalutowaKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaMarzaWalutowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaMarzaWalutowaKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazNotaObciazeniowaWalutowa || 
                                   Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazDostawaWewnatrzwspolnotowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazDostawaWewnatrzwspolnotowaKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaWalutowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaKorektaWalutowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaWalutowaDoZamowienia);
        }

        /// <summary>
        /// True only for intra-community delivery 18 and its correction 100.
        /// </summary>
        public static bool DostawaWewnatrzwspolnotowa(object idDokument)
        {
            return (Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazDostawaWewnatrzwspolnotowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazDostawaWewnatrzwspolnotowaKorekta);
        }

        /// <summary>
        /// True only for intra-community acquisition 82 and its correction 89.
        /// </summary>
        public static bool NabycieWewnatrzwspolnotowe(object idDokument)
        {
            return (Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupNabycieWewnatrzwspolnotowe || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupNabycieWewnatrzwspolnotoweKorekta);
        }

        /// <summary>
        /// True only for export invoice 19 and its correction 238.
        /// </summary>
        public static bool Eksport(object idDokument)
        {
            return (Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaEksport || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaEksportKorekta);
        }

        /// <summary>
        /// Covers the sale receipt 20 and the purchase receipt 97. The receipt correction 160 is
        /// not part of this test, so rules built on Paragon, such as JestMiejsceWystawienia, treat
        /// 160 like an ordinary sale type.
        /// </summary>
        public static bool Paragon(object idDokument)
        {
            return (Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazParagon || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupParagon);
        }

        /// <summary>
        /// True only for sale proforma 4 and currency proforma 170. The purchase proforma constant
        /// 12 is not matched, so Handlowy and PrzeliczaneStany see 12 as a normal purchase type.
        /// </summary>
        public static bool Proforma(object idDokument)
        {
            return (Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaProforma || Galnevex.Library.Utils.ToLong(idDokument) == DokumentSprzedazFakturaProformaWalutowa);
        }

        /// <summary>
        /// True for the four sale offer types: 120, 190, 244 and 246.
        /// </summary>
        public static bool Oferta(object idDokument)
        {
            return (Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazOferta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazOfertaBezVAT || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazOfertaWalutowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazOfertaWalutowaBezVAT);
        }

        /// <summary>
        /// Union of customer orders and supplier orders, so any change to either sub-predicate also
        /// changes Zamowienie, Handlowy and DokumentyZamowienia.
        /// </summary>
        public static bool Zamowienie(object idDokument)
        {
            return (ZamowienieOdOdbiorcy(idDokument) || ZamowienieDoDostawcy(idDokument));
        }

        /// <summary>
        /// True for the four customer order types: 110, 180, 245 and 247.
        /// </summary>
        public static bool ZamowienieOdOdbiorcy(object idDokument)
        {
            return (Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazZamowienie || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazZamowienieBezVAT || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazZamowienieWalutowe || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazZamowienieWalutoweBezVAT);
        }

        /// <summary>
        /// True for purchase orders 83 and 85 only. Numerowany uses this to re-admit these purchase
        /// types to numbering.
        /// </summary>
        public static bool ZamowienieDoDostawcy(object idDokument)
        {
            return (Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupZamowienie || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupZamowienieWalutowe);
        }

        /// <summary>
        /// Defined by exclusion: anything that is not stock, an offer, an order, a proforma, a
        /// charge note or correction note 14 counts as commercial. Unknown IDs therefore return
        /// true, so Handlowy(0) is true. Sale invoices such as 2 and purchase invoices such as 10
        /// are true, while 24, 120 and 110 are false.
        /// </summary>
        public static bool Handlowy(object idDokument)
        {
            return !Magazyn(idDokument) && !Oferta(idDokument) && !Zamowienie(idDokument) && !Proforma(idDokument) && !NotaObciazeniowa(idDokument) && !(Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupNotaKorygujaca);
        }

        /// <summary>
        /// Outgoing documents: every sale type, plus the stock issues WZ, currency WZ, RW and their
        /// BezVAT forms. Because Sprzedaz includes offers, orders and proformas, these also count
        /// as outgoing. MM minus 27 is in neither this test nor Przychod.
        /// </summary>
        public static bool Rozchod(object idDokument)
        {
            // Sprzedaz is handed the already converted long, which is boxed back into object and
            // converted once more inside it.
            return (Sprzedaz(Galnevex.Library.Utils.ToLong(idDokument)) || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentMagazynWZ || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentMagazynWZWalutowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentMagazynRW || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentMagazynWZBezVAT || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentMagazynRWBezVAT);
        }

        /// <summary>
        /// Incoming documents: every purchase type, including orders and correction note 14, plus
        /// PZ, currency PZ, PW and their BezVAT forms. MM plus 26 is not included.
        /// </summary>
        public static bool Przychod(object idDokument)
        {
            return (Zakup(Galnevex.Library.Utils.ToLong(idDokument)) || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentMagazynPZ || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentMagazynPZWalutowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentMagazynPW || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentMagazynPZBezVAT || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentMagazynPWBezVAT);
        }

        /// <summary>
        /// True for the three WZ forms: 24, currency 221 and BezVAT 256.
        /// </summary>
        public static bool WZ(object idDokument)
        {
            return (Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentMagazynWZ || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentMagazynWZWalutowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentMagazynWZBezVAT);
        }

        /// <summary>
        /// True for the three PZ forms: 25, currency 222 and BezVAT 257.
        /// </summary>
        public static bool PZ(object idDokument)
        {
            return (Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentMagazynPZ || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentMagazynPZWalutowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentMagazynPZBezVAT);
        }

        /// <summary>
        /// Also defined by exclusion: a type is treated as coming from the counterparty unless it
        /// is a sale, an RR invoice or its correction, a WZ form, or note 14. Purchases, PZ, MM, RW
        /// and PW types and unknown IDs all return true. For example, 10 is true and 16 is false.
        /// </summary>
        public static bool OdKontrahenta(object idDokument)
        {
            return (!Dokument.Sprzedaz(Galnevex.Library.Utils.ToLong(idDokument)) && !FakturaRR(Galnevex.Library.Utils.ToLong(idDokument)) && !Dokument.WZ(Galnevex.Library.Utils.ToLong(idDokument)) && !(Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupNotaKorygujaca));
        }

        /// <summary>
        /// Internal documents: the internal sale invoice 29 and the PW and RW stock types with
        /// their BezVAT forms. MM types are not included.
        /// </summary>
        public static bool Wewnetrzny(object idDokument)
        {
            return (Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaWewnetrzna || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentMagazynPW || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentMagazynRW || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentMagazynRWBezVAT || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentMagazynPWBezVAT);
        }

        /// <summary>
        /// Types that take the non-VAT bill path. Besides sale and purchase bills and their
        /// corrections, the list takes in the BezVAT orders and offers (244 to 247), the bills
        /// created from them, and the four BezVAT stock types. JestZestawienieVAT and
        /// JestBruttoNetto both return false for every one of these.
        /// </summary>
        public static bool Rachunek(object idDokument)
        {
            return (Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazRachunek || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazRachunekWalutowy || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazRachunekKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazRachunekWalutowyKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazZamowienieBezVAT || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazZamowienieWalutoweBezVAT || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazOfertaBezVAT || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazOfertaWalutowaBezVAT
                || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazRachunekDoOfertaWalutowaBezVAT || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazRachunekDoOfertyBezVAT || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazRachunekDoZamowieniaWalutoweBezVAT || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazRachunekDoZamowieniaBezVAT || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazRachunekDoWZ || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupRachunek || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupRachunekKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupRachunekDoPZ || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentMagazynWZBezVAT || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentMagazynPZBezVAT || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentMagazynPWBezVAT || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentMagazynRWBezVAT);
        }

        /// <summary>
        /// True for margin invoices, plain and currency, and their corrections: 5, 237, 251 and
        /// 236.
        /// </summary>
        public static bool Marza(object idDokument)
        {
            return (Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaMarza || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaMarzaWalutowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaMarzaKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaMarzaWalutowaKorekta);
        }

        /// <summary>
        /// Advance invoices for both sales and purchases, plain and currency, with their
        /// corrections: eight IDs. JestDataSprzedazy and JestPlatnoscCzesciowa exclude all of them.
        /// </summary>
        public static bool Zaliczka(object idDokument)
        {
            return (Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaZaliczka ||
            Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaZaliczkaKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaZaliczkaWalutowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaZaliczkaWalutowaKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaZaliczka || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaZaliczkaKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaZaliczkaWalutowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaZaliczkaWalutowaKorekta);
        }

        /// <summary>
        /// True for the reverse-charge sale types and their corrections: 40, 250, 255 and 254. No
        /// purchase type is included.
        /// </summary>
        public static bool OdwrotneObciazenie(object idDokument)
        {
            return (Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaOdwrotneObciazenie || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaOdwrotneObciazenieKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaOdwrotneObciazenieWalutowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaOdwrotneObciazenieWalutowaKorekta);
        }

        /// <summary>
        /// True for sale charge notes 101 and 102. These IDs are also in Sprzedaz, which is why
        /// OznaczenieDaty tests them first.
        /// </summary>
        public static bool NotaObciazeniowa(object idDokument)
        {
            return (Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazNotaObciazeniowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazNotaObciazeniowaWalutowa);
        }

        /// <summary>
        /// True for final invoices of sales (28 and 230, with corrections 234 and 235) and
        /// purchases (92 and 94). Purchase final invoices have no correction entry here.
        /// </summary>
        public static bool Koncowa(object idDokument)
        {
            return (Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaKoncowa ||
                    Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaKoncowaWalutowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaKoncowaKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaKoncowaWalutowaKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaKoncowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaKoncowaWalutowa);
        }

        /// <summary>
        /// True for the RR purchase invoice 16 and its correction 90. Several rules branch on this,
        /// including cash VAT, numbering, addressee and the third-party flag.
        /// </summary>
        public static bool FakturaRR(object idDokument)
        {
            return (Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaRR || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaRRKorekta);
        }

        /// <summary>
        /// True for self-billing purchase types 98 and 99, which Numerowany and DokumentProgram
        /// treat like program-issued documents.
        /// </summary>
        public static bool Samofakturowanie(object idDokument)
        {
            return (Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupSamofakturowanie || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupSamofakturowanieKorekta);
        }

        /// <summary>
        /// True only for the simplified sale invoice 50. This test removes it from split payment,
        /// reverse charge and the issue-place and issuer fields.
        /// </summary>
        public static bool Uproszczona(object idDokument)
        {
            return (Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaUproszczona);
        }

        /// <summary>
        /// Every correction type: 23 IDs across sales and purchases. It matches the targets of
        /// ZwrocKorekte, except that it also includes the sale correction 3, which ZwrocKorekte
        /// does return, and it has no stock types.
        /// </summary>
        public static bool Korekta(object idDokument)
        {
            return (Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazRachunekKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaKorektaWalutowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazDostawaWewnatrzwspolnotowaKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazParagonKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaOdwrotneObciazenieKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaOdwrotneObciazenieWalutowaKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaZaliczkaKorekta
                || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaZaliczkaWalutowaKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaKoncowaKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaKoncowaWalutowaKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaMarzaKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazRachunekWalutowyKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaEksportKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaMarzaWalutowaKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaWalutowaKorekta
                || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupRachunekKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupNabycieWewnatrzwspolnotoweKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaRRKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaZaliczkaKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaZaliczkaWalutowaKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupSamofakturowanieKorekta);
        }

        /// <summary>
        /// Maps a derived sale type to the base type it is built on: bills made from WZ, offers or
        /// orders go to 1, the BezVAT currency bills to 249, invoices made from a receipt, WZ,
        /// order or offer to 2, and currency invoices from an order or offer to 7. Any other value
        /// is returned unchanged after conversion, so Glowny(240) is 1 and Glowny(3) is 3.
        /// </summary>
        public static long Glowny(object idDokument)
        {
            switch (Galnevex.Library.Utils.ToLong(idDokument))
            {
                case Dokument.DokumentSprzedazRachunek:
                case Dokument.DokumentSprzedazRachunekDoWZ:
                case Dokument.DokumentSprzedazRachunekDoOfertyBezVAT:
                case Dokument.DokumentSprzedazRachunekDoZamowieniaBezVAT:
                    return Dokument.DokumentSprzedazRachunek;
                case Dokument.DokumentSprzedazRachunekDoOfertaWalutowaBezVAT:
                case Dokument.DokumentSprzedazRachunekDoZamowieniaWalutoweBezVAT:
                    return Dokument.DokumentSprzedazRachunekWalutowy;
                case Dokument.DokumentSprzedazFakturaDoParagonu:
                case Dokument.DokumentSprzedazFakturaDoWZ:
                case Dokument.DokumentSprzedazFakturaDoZamowienia:
                case Dokument.DokumentSprzedazFakturaDoOferty:
                    return Dokument.DokumentSprzedazFaktura;
                case Dokument.DokumentSprzedazFakturaWalutowaDoZamowienia:
                case Dokument.DokumentSprzedazFakturaWalutowaDoOferty:
                    return Dokument.DokumentSprzedazFakturaWalutowa;
                default:
                    return Galnevex.Library.Utils.ToLong(idDokument);
            }
        }

        /// <summary>
        /// Types created by settling or correcting another document: each correction, and each
        /// invoice or bill made from a receipt, WZ, PZ, order, offer or advance, including final
        /// invoices. DokumentyRealizowane lists exactly these IDs.
        /// </summary>
        public static bool DokumentRealizowany(object idDokument)
        {
            return (Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaWalutowaKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaDoParagonu || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaDoWZ || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaKoncowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaKoncowaKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazDostawaWewnatrzwspolnotowaKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaDoZamowienia || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaDoOferty
                || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazRachunekKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazParagonKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaWalutowaDoZamowienia || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaWalutowaDoOferty || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaKoncowaWalutowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaKoncowaWalutowaKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazRachunekDoWZ || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaOdwrotneObciazenieKorekta
                || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaOdwrotneObciazenieWalutowaKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaZaliczkaKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaZaliczkaWalutowaKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaMarzaKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazRachunekWalutowyKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazRachunekDoZamowieniaBezVAT || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazRachunekDoOfertyBezVAT || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazRachunekDoZamowieniaWalutoweBezVAT
                || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazRachunekDoOfertaWalutowaBezVAT || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaEksportKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaMarzaWalutowaKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaDoPZ || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaKorektaWalutowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaDoZamowienia || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaWalutowaDoZamowienia
                || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupRachunekKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupRachunekDoPZ || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupNabycieWewnatrzwspolnotoweKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaRRKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaKoncowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaKoncowaWalutowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaZaliczkaKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaZaliczkaWalutowaKorekta);
        }

        /// <summary>
        /// A blacklist of types that do not recompute stock levels: proformas, invoice-to-receipt
        /// 15, advance invoices and their corrections for both sides, and each sale offer and
        /// order. Any other ID, including stock documents and unknown numbers, returns true.
        /// Supplier orders 83 and 85 are not on the list, so they return true.
        /// </summary>
        public static bool PrzeliczaneStany(object idDokument)
        {
            return (Galnevex.Library.Utils.ToLong(idDokument) != Dokument.DokumentSprzedazFakturaProforma && Galnevex.Library.Utils.ToLong(idDokument) != Dokument.DokumentSprzedazFakturaProformaWalutowa && Galnevex.Library.Utils.ToLong(idDokument) != Dokument.DokumentSprzedazFakturaDoParagonu && Galnevex.Library.Utils.ToLong(idDokument) != Dokument.DokumentSprzedazFakturaZaliczka && Galnevex.Library.Utils.ToLong(idDokument) != Dokument.DokumentSprzedazFakturaZaliczkaWalutowa && Galnevex.Library.Utils.ToLong(idDokument) != Dokument.DokumentSprzedazFakturaZaliczkaKorekta && Galnevex.Library.Utils.ToLong(idDokument) != Dokument.DokumentSprzedazFakturaZaliczkaWalutowaKorekta && Galnevex.Library.Utils.ToLong(idDokument) != Dokument.DokumentSprzedazOferta && Galnevex.Library.Utils.ToLong(idDokument) != Dokument.DokumentSprzedazOfertaBezVAT
                && Galnevex.Library.Utils.ToLong(idDokument) != Dokument.DokumentSprzedazOfertaWalutowa && Galnevex.Library.Utils.ToLong(idDokument) != Dokument.DokumentSprzedazOfertaWalutowaBezVAT && Galnevex.Library.Utils.ToLong(idDokument) != Dokument.DokumentSprzedazZamowienie && Galnevex.Library.Utils.ToLong(idDokument) != Dokument.DokumentSprzedazZamowienieBezVAT && Galnevex.Library.Utils.ToLong(idDokument) != Dokument.DokumentSprzedazZamowienieWalutowe && Galnevex.Library.Utils.ToLong(idDokument) != Dokument.DokumentSprzedazZamowienieWalutoweBezVAT && Galnevex.Library.Utils.ToLong(idDokument) != Dokument.DokumentZakupFakturaZaliczka && Galnevex.Library.Utils.ToLong(idDokument) != Dokument.DokumentZakupFakturaZaliczkaKorekta && Galnevex.Library.Utils.ToLong(idDokument) != Dokument.DokumentZakupFakturaZaliczkaWalutowa && !(Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaZaliczkaWalutowaKorekta));
        }

        /// <summary>
        /// A type gets its own number unless it is a purchase. Supplier orders, self-billing, RR
        /// invoices and correction note 14 are purchases that still get one. For example, sale 2
        /// and stock 24 are true, purchase invoice 10 is false, and purchase order 83 is true.
        /// </summary>
        public static bool Numerowany(object idDokument)
        {
            return (!Zakup(Galnevex.Library.Utils.ToLong(idDokument)) || ZamowienieDoDostawcy(Galnevex.Library.Utils.ToLong(idDokument)) || Samofakturowanie(Galnevex.Library.Utils.ToLong(idDokument)) || FakturaRR(Galnevex.Library.Utils.ToLong(idDokument)) || (Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupNotaKorygujaca));
        }

        /// <summary>
        /// True for corrections (through Korekta), note 14, and each type built on a prior
        /// document, such as invoice to receipt or WZ, order- or offer-based invoices and bills,
        /// invoices to PZ, and final invoices. A change to Korekta changes this result too.
        /// </summary>
        public static bool JestPowiazany(object idDokument)
        {
            return (Korekta(idDokument) || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupNotaKorygujaca || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaDoParagonu || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaDoWZ || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazRachunekDoWZ || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaKoncowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaDoZamowienia || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaDoOferty || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaWalutowaDoZamowienia || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaWalutowaDoOferty || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaKoncowaWalutowa
                || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazRachunekDoZamowieniaBezVAT || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazRachunekDoOfertyBezVAT || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazRachunekDoZamowieniaWalutoweBezVAT || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazRachunekDoOfertaWalutowaBezVAT || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaDoPZ || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupRachunekDoPZ || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaDoZamowienia || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaWalutowaDoZamowienia || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaKoncowa
                || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupFakturaKoncowaWalutowa);
        }

        /// <summary>
        /// Picks the label of the main date field. The order of checks matters: charge notes and
        /// offers also pass Sprzedaz, so they are tested first to get their own labels. An unknown
        /// ID returns the empty string.
        /// </summary>
        public static string OznaczenieDaty(object idDokument)
        {
            if (NotaObciazeniowa(Galnevex.Library.Utils.ToLong(idDokument)))
                return "Data operacji";
            else if (Oferta(Galnevex.Library.Utils.ToLong(idDokument)))
                return "Data oferty";
            else if (Sprzedaz(Galnevex.Library.Utils.ToLong(idDokument)))
                return "Data sprzedaży";
            else if (Zakup(Galnevex.Library.Utils.ToLong(idDokument)))
                return "Data zakupu";
            else if (Magazyn(Galnevex.Library.Utils.ToLong(idDokument)))
            {
                // Stock types are split by Rozchod, so WZ and RW forms get the issue label and the
                // other stock types get the receipt label. MM minus 27 is not in Rozchod, so it
                // takes the receipt label as well.
                if (Rozchod(Galnevex.Library.Utils.ToLong(idDokument)))
                {
                    return "Data wydania";
                }
                else
                    return "Data przyjęcia";
            }
            else
                return "";
        }

        /// <summary>
        /// Split payment needs a VAT summary and excludes RR, margin, stock, export,
        /// intra-community delivery, reverse charge, simplified, internal and retail invoices and
        /// note 14. Because JestZestawienieVAT already removes bills, margin, reverse charge, notes
        /// and 14, some exclusions here repeat that gate. Sale invoice 2 and purchase invoice 10
        /// are true.
        /// </summary>
        public static bool JestSplitPayment(object idDokument)
        {
            return (JestZestawienieVAT(Galnevex.Library.Utils.ToLong(idDokument)) && !Dokument.FakturaRR(Galnevex.Library.Utils.ToLong(idDokument)) && !Dokument.Marza(Galnevex.Library.Utils.ToLong(idDokument)) && !Dokument.Magazyn(Galnevex.Library.Utils.ToLong(idDokument)) && !Dokument.Eksport(Galnevex.Library.Utils.ToLong(idDokument)) 
                && !Dokument.DostawaWewnatrzwspolnotowa(Galnevex.Library.Utils.ToLong(idDokument)) && !Dokument.OdwrotneObciazenie(Galnevex.Library.Utils.ToLong(idDokument)) && !Dokument.Uproszczona(Galnevex.Library.Utils.ToLong(idDokument)) 
                && Galnevex.Library.Utils.ToLong(idDokument) != Dokument.DokumentSprzedazFakturaWewnetrzna && Galnevex.Library.Utils.ToLong(idDokument) != Dokument.DokumentZakupNotaKorygujaca && !(Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaDetaliczna));
                
        }

        /// <summary>
        /// Same gate as JestSplitPayment, but without the export, intra-community delivery and
        /// reverse-charge exclusions. The reverse-charge types 40, 250, 255 and 254 still return
        /// false, because JestZestawienieVAT rejects them first.
        /// </summary>
        public static bool JestOdwrotneObciazenie(object idDokument)
        {
            return (JestZestawienieVAT(Galnevex.Library.Utils.ToLong(idDokument)) && !Dokument.FakturaRR(Galnevex.Library.Utils.ToLong(idDokument)) && !Dokument.Marza(Galnevex.Library.Utils.ToLong(idDokument)) && !Dokument.Magazyn(Galnevex.Library.Utils.ToLong(idDokument))
                && !Dokument.Uproszczona(Galnevex.Library.Utils.ToLong(idDokument))
                && Galnevex.Library.Utils.ToLong(idDokument) != Dokument.DokumentSprzedazFakturaWewnetrzna && Galnevex.Library.Utils.ToLong(idDokument) != Dokument.DokumentZakupNotaKorygujaca && !(Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaDetaliczna));
        }

        /// <summary>
        /// Currency types other than export, so intra-community delivery and acquisition and the
        /// other currency invoices are true, while 19 and 238 are false. Types outside Walutowy are
        /// false.
        /// </summary>
        public static bool JestWTT(object idDokument)
        {
            return (Walutowy(Galnevex.Library.Utils.ToLong(idDokument)) && !Eksport(Galnevex.Library.Utils.ToLong(idDokument)));
        }


        /// <summary>
        /// Net/gross selection is offered unless the type is margin, a receipt, reverse charge, a
        /// bill, note 14, invoice-to-receipt 15 or a charge note. Stock types other than the BezVAT
        /// ones pass this test, since only Rachunek covers stock.
        /// </summary>
        public static bool JestBruttoNetto(object idDokument)
        {
            return !Marza(Galnevex.Library.Utils.ToLong(idDokument)) && !Paragon(Galnevex.Library.Utils.ToLong(idDokument)) && !OdwrotneObciazenie(Galnevex.Library.Utils.ToLong(idDokument)) && !Rachunek(Galnevex.Library.Utils.ToLong(idDokument)) && Galnevex.Library.Utils.ToLong(idDokument) != Dokument.DokumentZakupNotaKorygujaca && Galnevex.Library.Utils.ToLong(idDokument) != Dokument.DokumentSprzedazFakturaDoParagonu && !NotaObciazeniowa(Galnevex.Library.Utils.ToLong(idDokument));
        }

        /// <summary>
        /// The &amp;&amp; terms bind tighter than ||, so this is (commercial, not a receipt, not an
        /// advance and not 14) or a charge note or a stock type. Charge notes and stock types enter
        /// only through the later terms, because Handlowy excludes them. For example, 2 and 24 are
        /// true, while 20 and 21 are false.
        /// </summary>
        public static bool JestDataSprzedazy(object idDokument)
        {
            return (Handlowy(Galnevex.Library.Utils.ToLong(idDokument)) && !Paragon(Galnevex.Library.Utils.ToLong(idDokument)) && !Zaliczka(Galnevex.Library.Utils.ToLong(idDokument)) && Galnevex.Library.Utils.ToLong(idDokument) != Dokument.DokumentZakupNotaKorygujaca || NotaObciazeniowa(Galnevex.Library.Utils.ToLong(idDokument)) || Magazyn(Galnevex.Library.Utils.ToLong(idDokument)));
        }

        /// <summary>
        /// Receipts and the simplified invoice have no place of issue. Every other ID, including
        /// unknown ones, returns true.
        /// </summary>
        public static bool JestMiejsceWystawienia(object idDokument)
        {
            return (!Paragon(Galnevex.Library.Utils.ToLong(idDokument)) && !Uproszczona(Galnevex.Library.Utils.ToLong(idDokument)));
        }

        /// <summary>
        /// Same rule as JestMiejsceWystawienia, kept as a separate method so the two fields can
        /// diverge.
        /// </summary>
        public static bool JestOsobaWystawiajaca(object idDokument)
        {
            return (!Paragon(Galnevex.Library.Utils.ToLong(idDokument)) && !Uproszczona(Galnevex.Library.Utils.ToLong(idDokument)));
        }

        public static bool JestTerminPlatnosci(object idDokument)
        {
            // Stock documents and the correction note have no payment term.
            return !Magazyn(Galnevex.Library.Utils.ToLong(idDokument)) && !(Galnevex.Library.Utils.ToLong(idDokument) == DokumentZakupNotaKorygujaca);
        }

        /// <summary>
        /// An addressee applies to outgoing documents, RR invoices, note 14 and the PZ forms. A
        /// plain purchase invoice such as 10 returns false, because it is in Przychod but not in
        /// any of these tests.
        /// </summary>
        public static bool JestAdresat(object idDokument)
        {
            return Rozchod(Galnevex.Library.Utils.ToLong(idDokument)) || FakturaRR(Galnevex.Library.Utils.ToLong(idDokument)) || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupNotaKorygujaca || PZ(Galnevex.Library.Utils.ToLong(idDokument));
        }

        /// <summary>
        /// The &amp;&amp; terms bind tighter than ||, so the rule is (outgoing and not a receipt)
        /// or (incoming and not RR). For example, sale receipt 20 is false, purchase receipt 97 is
        /// true, RR 16 is false, and MM 26 and 27 are false on both sides.
        /// </summary>
        public static bool JestPodmiot3(object idDokument)
        {
            return (Rozchod(Galnevex.Library.Utils.ToLong(idDokument)) && !Paragon(Galnevex.Library.Utils.ToLong(idDokument)) || 
                Przychod(Galnevex.Library.Utils.ToLong(idDokument)) && !FakturaRR(Galnevex.Library.Utils.ToLong(idDokument)));
        }

        /// <summary>
        /// Partial payments apply to commercial types other than receipts, advances, charge notes,
        /// final invoices, note 14 and invoice-to-receipt 15. For example, 2 is true, while 21
        /// (advance) and 28 (final) are false.
        /// </summary>
        public static bool JestPlatnoscCzesciowa(object idDokument)
        {
            return (Handlowy(Galnevex.Library.Utils.ToLong(idDokument)) && !Paragon(Galnevex.Library.Utils.ToLong(idDokument)) && !Zaliczka(Galnevex.Library.Utils.ToLong(idDokument)) && !NotaObciazeniowa(Galnevex.Library.Utils.ToLong(idDokument)) && !Koncowa(Galnevex.Library.Utils.ToLong(idDokument)) &&
                Galnevex.Library.Utils.ToLong(idDokument) != Dokument.DokumentZakupNotaKorygujaca && Galnevex.Library.Utils.ToLong(idDokument) != Dokument.DokumentSprzedazFakturaDoParagonu);
        }

        /// <summary>
        /// Commercial types other than charge notes and note 14. Handlowy already rejects both, so
        /// the result equals Handlowy for every ID.
        /// </summary>
        public static bool JestZaplacono(object idDokument)
        {
            return (Handlowy(Galnevex.Library.Utils.ToLong(idDokument)) && !NotaObciazeniowa(Galnevex.Library.Utils.ToLong(idDokument)) && Galnevex.Library.Utils.ToLong(idDokument) != Dokument.DokumentZakupNotaKorygujaca);
        }

        /// <summary>
        /// A VAT summary is shown unless the type is a bill (including the BezVAT orders, offers
        /// and stock types), margin, reverse charge, a charge note or note 14. Many other
        /// predicates start from this one, including JestSplitPayment, JestOdwrotneObciazenie and
        /// TylkoCenyBrutto.
        /// </summary>
        public static bool JestZestawienieVAT(object idDokument)
        {
            return (!Rachunek(Galnevex.Library.Utils.ToLong(idDokument)) && !Marza(Galnevex.Library.Utils.ToLong(idDokument)) && !OdwrotneObciazenie(Galnevex.Library.Utils.ToLong(idDokument)) && !NotaObciazeniowa(Galnevex.Library.Utils.ToLong(idDokument)) && Galnevex.Library.Utils.ToLong(idDokument) != Dokument.DokumentZakupNotaKorygujaca);
        }

        /// <summary>
        /// Gross-only pricing applies where there is no VAT summary, or the type is a receipt, but
        /// never to reverse charge. For example, bill 1 and receipt 20 are true, while invoice 2
        /// and reverse-charge 40 are false; 40 has no summary but is removed by the last term.
        /// </summary>
        public static bool TylkoCenyBrutto(object idDokument)
        {
            return ((!Dokument.JestZestawienieVAT(Galnevex.Library.Utils.ToLong(idDokument)) || Paragon(Galnevex.Library.Utils.ToLong(idDokument))) && !OdwrotneObciazenie(Galnevex.Library.Utils.ToLong(idDokument)));
        }

        /// <summary>
        /// Types the program issues itself: outgoing documents, RR and self-billing purchases, PW
        /// and PZ with their BezVAT forms, and note 14. Ordinary purchase invoices such as 10
        /// return false.
        /// </summary>
        public static bool DokumentProgram(object idDokument)
        {
            return (Rozchod(Galnevex.Library.Utils.ToLong(idDokument)) || FakturaRR(Galnevex.Library.Utils.ToLong(idDokument)) || Samofakturowanie(Galnevex.Library.Utils.ToLong(idDokument)) ||Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentMagazynPW || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentMagazynPZ || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentMagazynPWBezVAT || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentMagazynPZBezVAT || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentZakupNotaKorygujaca);
        }

        /// <summary>
        /// Types sent for fiscal registration: sale bills and invoices of most kinds, receipts and
        /// receipt corrections, and the BezVAT bills made from orders or offers. Proformas, orders,
        /// offers, corrections other than 160, and every purchase and stock type return false.
        /// </summary>
        public static bool PodlegaFiskalizacji(object idDokument)
        {
            return (Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazRachunek || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazRachunekWalutowy || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazRachunekDoWZ || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFaktura || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaDoWZ || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaZaliczka || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaKoncowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaDetaliczna || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaMarza || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaMarzaWalutowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaDoZamowienia || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaDoOferty || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaWalutowa
                || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaEksport || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazFakturaUproszczona || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazDostawaWewnatrzwspolnotowa || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazParagon || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazParagonKorekta || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazRachunekDoZamowieniaBezVAT || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazRachunekDoOfertyBezVAT
                || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazRachunekDoZamowieniaWalutoweBezVAT || Galnevex.Library.Utils.ToLong(idDokument) == Dokument.DokumentSprzedazRachunekDoOfertaWalutowaBezVAT);
        }

        /// <summary>
        /// Returns false for any argument.
        /// </summary>
        public static bool PodlegaKsiegowaniu(object idDokument)
        {
            return false;
        }

        /// <summary>
        /// Fixed strings returned as written; unlike the Dokumenty* builders, they are not computed
        /// from a predicate.
        /// </summary>
        public static string Standardowe()
        {
            return "1, 3";
        }

        /// <summary>
        /// Holds the same IDs that DokumentyProforma computes from Proforma, so a change to one
        /// does not update the other.
        /// </summary>
        public static string Proformy()
        {
            return "4, 170";
        }

        public static string Korekty()
        {
            return "2, 4";
        }

        /// <summary>
        /// Returns the correction type to create for a document. Derived types share the correction
        /// of their base; for example, invoice to WZ 22 gives 3, bill to WZ 240 gives 150 and
        /// currency purchase advance 93 gives 96. Types with no case, such as correction types
        /// themselves, internal invoice 29, simplified 50 and each stock type, return 0, which no
        /// constant uses and so means no correction type exists.
        /// </summary>
        public static long ZwrocKorekte(object idDokument)
        {
            switch (Galnevex.Library.Utils.ToLong(idDokument))
            {
                case Dokument.DokumentSprzedazRachunek:
                case Dokument.DokumentSprzedazRachunekDoWZ:
                case Dokument.DokumentSprzedazRachunekDoOfertyBezVAT:
                case Dokument.DokumentSprzedazRachunekDoZamowieniaBezVAT:
                    return Dokument.DokumentSprzedazRachunekKorekta;
                case Dokument.DokumentSprzedazRachunekWalutowy:
                case Dokument.DokumentSprzedazRachunekDoOfertaWalutowaBezVAT:
                case Dokument.DokumentSprzedazRachunekDoZamowieniaWalutoweBezVAT:
                    return Dokument.DokumentSprzedazRachunekWalutowyKorekta;
                case Dokument.DokumentSprzedazFaktura:
                case Dokument.DokumentSprzedazFakturaDoParagonu:
                case Dokument.DokumentSprzedazFakturaDoWZ:
                case Dokument.DokumentSprzedazFakturaMP:
                case Dokument.DokumentSprzedazFakturaDetaliczna:
                case Dokument.DokumentSprzedazFakturaDoZamowienia:
                case Dokument.DokumentSprzedazFakturaDoOferty:
                    return Dokument.DokumentSprzedazFakturaKorekta;
                case Dokument.DokumentSprzedazFakturaMarza:
                    return Dokument.DokumentSprzedazFakturaMarzaKorekta;
                case Dokument.DokumentSprzedazFakturaWalutowa:
                case Dokument.DokumentSprzedazFakturaWalutowaDoZamowienia:
                case Dokument.DokumentSprzedazFakturaWalutowaDoOferty:
                    return Dokument.DokumentSprzedazFakturaWalutowaKorekta;
                case Dokument.DokumentSprzedazDostawaWewnatrzwspolnotowa:
                    return Dokument.DokumentSprzedazDostawaWewnatrzwspolnotowaKorekta;
                case Dokument.DokumentSprzedazFakturaEksport:
                    return Dokument.DokumentSprzedazFakturaEksportKorekta;
                case Dokument.DokumentSprzedazParagon:
                    return Dokument.DokumentSprzedazParagonKorekta;
                case Dokument.DokumentSprzedazFakturaZaliczka:
                    return Dokument.DokumentSprzedazFakturaZaliczkaKorekta;
                case Dokument.DokumentSprzedazFakturaKoncowa:
                    return Dokument.DokumentSprzedazFakturaKoncowaKorekta;
                case Dokument.DokumentSprzedazFakturaOdwrotneObciazenie:
                    return Dokument.DokumentSprzedazFakturaOdwrotneObciazenieKorekta;
                case Dokument.DokumentSprzedazFakturaMarzaWalutowa:
                    return Dokument.DokumentSprzedazFakturaMarzaWalutowaKorekta;
                case Dokument.DokumentSprzedazFakturaZaliczkaWalutowa:
                    return Dokument.DokumentSprzedazFakturaZaliczkaWalutowaKorekta;
                case Dokument.DokumentSprzedazFakturaKoncowaWalutowa:
                    return Dokument.DokumentSprzedazFakturaKoncowaWalutowaKorekta;
                case Dokument.DokumentSprzedazFakturaOdwrotneObciazenieWalutowa:
                    return Dokument.DokumentSprzedazFakturaOdwrotneObciazenieWalutowaKorekta;
                case Dokument.DokumentZakupRachunek:
                case Dokument.DokumentZakupRachunekDoPZ:
                    return Dokument.DokumentZakupRachunekKorekta;
                case Dokument.DokumentZakupFaktura:
                case Dokument.DokumentZakupFakturaDoPZ:
                case Dokument.DokumentZakupFakturaDoZamowienia:
                // Purchase final invoices are corrected with the ordinary purchase correction
                // types, 11 for 92 and 81 for 94, not with an advance correction.
                case Dokument.DokumentZakupFakturaKoncowa:
                    return Dokument.DokumentZakupFakturaKorekta;
                case Dokument.DokumentZakupFakturaRR:
                    return Dokument.DokumentZakupFakturaRRKorekta;
                case Dokument.DokumentZakupFakturaWalutowa:
                case Dokument.DokumentZakupFakturaWalutowaDoZamowienia:
                case Dokument.DokumentZakupFakturaKoncowaWalutowa:
                    return Dokument.DokumentZakupFakturaKorektaWalutowa;
                case Dokument.DokumentZakupNabycieWewnatrzwspolnotowe:
                    return Dokument.DokumentZakupNabycieWewnatrzwspolnotoweKorekta;
                case Dokument.DokumentZakupFakturaZaliczka:
                    return Dokument.DokumentZakupFakturaZaliczkaKorekta;
                case Dokument.DokumentZakupFakturaZaliczkaWalutowa:
                    return Dokument.DokumentZakupFakturaZaliczkaWalutowaKorekta;
                case Dokument.DokumentZakupSamofakturowanie:
                    return Dokument.DokumentZakupSamofakturowanieKorekta;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Has only a default branch, so it returns 0 for every input.
        /// </summary>
        public static int ZwrocDoRealizacji(object idDokument)
        {
            switch (Galnevex.Library.Utils.ToLong(idDokument))
            {
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Has only a default branch, so it returns the empty string for every input.
        /// </summary>
        public static string InneDokumenty(object idDokument)
        {
            switch (Galnevex.Library.Utils.ToLong(idDokument))
            {
                default:
                    return "";
            }
        }

        /// <summary>
        /// Returns a fixed string value, not a number.
        /// </summary>
        public static string StawkaVATRR()
        {
            return "7";
        }

        /// <summary>
        /// Finds the next timestamp to give a document on the day of data. It reads the latest
        /// value of column pole in NAGLOWEK on that day, optionally raises it to the latest closed
        /// inventory on that day, then adds one second. Both queries ignore the record being
        /// edited, so re-saving a document does not push past its own stored time.
        /// </summary>
        public static DateTime KolejnaData(string pole, DateTime data, long idNaglowek, long idInwentaryzacjaNaglowek)
        {
            // Holds the raw result of whichever query ran last; both queries write to it in turn.
            object dataDokumentu;

            // pole is placed into the SQL as a column name, so it must name a date-time column of
            // NAGLOWEK. The day filter compares YEAR, MONTH and DAY separately, so the time part
            // of data plays no role in the search. A nonzero idNaglowek removes that header from
            // the search.
            if (idNaglowek != 0)
                dataDokumentu = Galnevex.Library.DataBase.SimpleSelect("MAX(" + pole + ")", "NAGLOWEK", "ID_NAGLOWEK <> " + idNaglowek.ToString() + " AND YEAR(" + pole + ") = " + data.Year.ToString() + " AND MONTH(" + pole + ") = " + data.Month.ToString() + " AND DAY(" + pole + ") = " + data.Day.ToString(), "", "");
            else
                dataDokumentu = Galnevex.Library.DataBase.SimpleSelect("MAX(" + pole + ")", "NAGLOWEK", "YEAR(" + pole + ") = " + data.Year.ToString() + " AND MONTH(" + pole + ") = " + data.Month.ToString() + " AND DAY(" + pole + ") = " + data.Day.ToString(), "", "");

            DateTime dataNajwiekszaNaglowek;
            // MAX over no matching rows yields SQL NULL, seen here as DBNull.Value. In that case
            // data itself becomes the base, so an empty day returns data plus one second.
            if (dataDokumentu != DBNull.Value)
                dataNajwiekszaNaglowek = Galnevex.Library.Utils.ToDateTime(dataDokumentu);
            else
                dataNajwiekszaNaglowek = data;

            DateTime dataNajwiekszaInwentaryzacja;
            // The header result is the default; inventory can only raise it, never lower it.
            DateTime dataGlowna = dataNajwiekszaNaglowek;
            // Inventory dates are considered only when Faktura.JestSprzedazMagazyn is set;
            // otherwise inventories are ignored.
            if (Faktura.JestSprzedazMagazyn)
            {
                // Only closed inventories (ZAMKNIETA = TRUE) on the same day count, and a nonzero
                // idInwentaryzacjaNaglowek excludes that inventory from the search.
                if (idInwentaryzacjaNaglowek != 0)
                    dataDokumentu = Galnevex.Library.DataBase.SimpleSelect("MAX(DATA)", "INWENTARYZACJA_NAGLOWEK", "ZAMKNIETA = TRUE AND ID_INWENTARYZACJA_NAGLOWEK <> " + idInwentaryzacjaNaglowek.ToString() + " AND YEAR(DATA) = " + data.Year.ToString() + " AND MONTH(DATA) = " + data.Month.ToString() + " AND DAY(DATA) = " + data.Day.ToString(), "", "");
                else
                    dataDokumentu = Galnevex.Library.DataBase.SimpleSelect("MAX(DATA)", "INWENTARYZACJA_NAGLOWEK", "ZAMKNIETA = TRUE AND YEAR(DATA) = " + data.Year.ToString() + " AND MONTH(DATA) = " + data.Month.ToString() + " AND DAY(DATA) = " + data.Day.ToString(), "", "");

                if (dataDokumentu != DBNull.Value)
                    dataNajwiekszaInwentaryzacja = Galnevex.Library.Utils.ToDateTime(dataDokumentu);
                else
                    dataNajwiekszaInwentaryzacja = data;

                // Strictly later wins, so on a tie the header time is kept; either way the same
                // second is advanced below.
                if (dataNajwiekszaInwentaryzacja > dataNajwiekszaNaglowek)
                    dataGlowna = dataNajwiekszaInwentaryzacja;
            }

            // One second is added unless that would cross midnight. A base of 14:05:30 gives
            // 14:05:31, while 23:59:59 is returned unchanged, so two documents can share that last
            // second. The base is the stored maximum, so the result can be earlier than the time
            // carried in data.
            if (dataGlowna.AddSeconds(1d).Date == dataGlowna.Date)
                return dataGlowna.AddSeconds(1d);
            else return dataGlowna;

        }

        /// <summary>
        /// Returns the availability column to use. DOSTEPNY_LACZNIE is chosen only when the
        /// Dokumenty/TypyOsobno setting is off and Faktura.JestSprzedazMagazyn is set; in any other
        /// combination the answer is DOSTEPNY.
        /// </summary>
        public static string PoleDostepny()
        {
            if (!Galnevex.Library.Settings.ReadBool("Dokumenty", "TypyOsobno", false) && Faktura.JestSprzedazMagazyn)
                return "DOSTEPNY_LACZNIE";
            else
                return "DOSTEPNY";
        }

        /// <summary>
        /// Sale type IDs. They are declared as int but compared as long after ToLong, and the
        /// values are neither contiguous nor declared in numeric order, so lookups must use the
        /// names rather than ranges.
        /// </summary>
        public const int DokumentSprzedazRachunek = 1;
        public const int DokumentSprzedazFaktura = 2;
        public const int DokumentSprzedazFakturaKorekta = 3;
        public const int DokumentSprzedazFakturaProforma = 4;
        public const int DokumentSprzedazFakturaMarza = 5;
        public const int DokumentSprzedazFakturaWalutowa = 7;
        public const int DokumentSprzedazFakturaWalutowaKorekta = 8;
        public const int DokumentSprzedazFakturaDoParagonu = 15;
        public const int DokumentSprzedazFakturaMP = 17;
        public const int DokumentSprzedazDostawaWewnatrzwspolnotowa = 18;
        public const int DokumentSprzedazFakturaEksport = 19;
        public const int DokumentSprzedazParagon = 20;
        public const int DokumentSprzedazFakturaZaliczka = 21;
        public const int DokumentSprzedazFakturaDoWZ = 22;
        public const int DokumentSprzedazFakturaKoncowa = 28;
        public const int DokumentSprzedazFakturaWewnetrzna = 29;
        public const int DokumentSprzedazFakturaDetaliczna = 30;
        public const int DokumentSprzedazFakturaOdwrotneObciazenie = 40;
        public const int DokumentSprzedazFakturaUproszczona = 50;
        public const int DokumentSprzedazDostawaWewnatrzwspolnotowaKorekta = 100;
        public const int DokumentSprzedazZamowienie = 110;
        public const int DokumentSprzedazOferta = 120;
        public const int DokumentSprzedazFakturaDoZamowienia = 130;
        public const int DokumentSprzedazFakturaDoOferty = 140;
        public const int DokumentSprzedazRachunekKorekta = 150;
        public const int DokumentSprzedazParagonKorekta = 160;
        public const int DokumentSprzedazFakturaProformaWalutowa = 170;
        public const int DokumentSprzedazZamowienieWalutowe = 180;
        public const int DokumentSprzedazOfertaWalutowa = 190;
        public const int DokumentSprzedazFakturaWalutowaDoZamowienia = 200;
        public const int DokumentSprzedazFakturaWalutowaDoOferty = 210;
        public const int DokumentSprzedazFakturaZaliczkaWalutowa = 220;
        public const int DokumentSprzedazFakturaKoncowaWalutowa = 230;
        public const int DokumentSprzedazFakturaKoncowaKorekta = 234;
        public const int DokumentSprzedazFakturaKoncowaWalutowaKorekta = 235;
        public const int DokumentSprzedazRachunekDoWZ = 240;
        public const int DokumentSprzedazFakturaOdwrotneObciazenieKorekta = 250;
        /// <summary>
        /// The currency reverse-charge type is 255 and its correction 254. From here the values run
        /// downward to 236. The predicates compare exact values, so numeric order carries no
        /// meaning.
        /// </summary>
        public const int DokumentSprzedazFakturaOdwrotneObciazenieWalutowa = 255;
        public const int DokumentSprzedazFakturaOdwrotneObciazenieWalutowaKorekta = 254;
        public const int DokumentSprzedazFakturaZaliczkaKorekta = 252;
        public const int DokumentSprzedazFakturaZaliczkaWalutowaKorekta = 253;
        public const int DokumentSprzedazFakturaMarzaKorekta = 251;
        public const int DokumentSprzedazRachunekWalutowy = 249;
        public const int DokumentSprzedazRachunekWalutowyKorekta = 248;
        public const int DokumentSprzedazZamowienieBezVAT = 247;
        public const int DokumentSprzedazOfertaBezVAT = 246;
        public const int DokumentSprzedazZamowienieWalutoweBezVAT = 245;
        public const int DokumentSprzedazOfertaWalutowaBezVAT = 244;
        public const int DokumentSprzedazRachunekDoZamowieniaBezVAT = 243;
        public const int DokumentSprzedazRachunekDoOfertyBezVAT = 242;
        public const int DokumentSprzedazRachunekDoZamowieniaWalutoweBezVAT = 241;
        public const int DokumentSprzedazRachunekDoOfertaWalutowaBezVAT = 239;
        public const int DokumentSprzedazFakturaEksportKorekta = 238;
        public const int DokumentSprzedazFakturaMarzaWalutowa = 237;
        public const int DokumentSprzedazFakturaMarzaWalutowaKorekta = 236;
        /// <summary>
        /// The charge notes 101 and 102 sit numerically among purchase-range neighbours but are
        /// sale types; Sprzedaz lists them, and Zakup does not.
        /// </summary>
        public const int DokumentSprzedazNotaObciazeniowa = 101;
        public const int DokumentSprzedazNotaObciazeniowaWalutowa = 102;
        /// <summary>
        /// Purchase type IDs, all between 9 and 99. They interleave with sale IDs below 24, so a
        /// range test cannot separate sales from purchases.
        /// </summary>
        public const int DokumentZakupRachunek = 9;
        public const int DokumentZakupFaktura = 10;
        public const int DokumentZakupFakturaKorekta = 11;
        public const int DokumentZakupFakturaProforma = 12;
        public const int DokumentZakupFakturaMarza = 13;
        public const int DokumentZakupNotaKorygujaca = 14;
        public const int DokumentZakupFakturaRR = 16;
        public const int DokumentZakupFakturaDoPZ = 23;
        public const int DokumentZakupFakturaWalutowa = 80;
        public const int DokumentZakupFakturaKorektaWalutowa = 81;
        public const int DokumentZakupNabycieWewnatrzwspolnotowe = 82;
        public const int DokumentZakupZamowienie = 83;
        public const int DokumentZakupFakturaDoZamowienia = 84;
        public const int DokumentZakupZamowienieWalutowe = 85;
        public const int DokumentZakupFakturaWalutowaDoZamowienia = 86;
        public const int DokumentZakupRachunekKorekta = 87;
        public const int DokumentZakupRachunekDoPZ = 88;
        public const int DokumentZakupNabycieWewnatrzwspolnotoweKorekta = 89;
        public const int DokumentZakupFakturaRRKorekta = 90;
        public const int DokumentZakupFakturaZaliczka = 91;
        public const int DokumentZakupFakturaKoncowa = 92;
        public const int DokumentZakupFakturaZaliczkaWalutowa = 93;
        public const int DokumentZakupFakturaKoncowaWalutowa = 94;
        public const int DokumentZakupFakturaZaliczkaKorekta = 95;
        public const int DokumentZakupFakturaZaliczkaWalutowaKorekta = 96;
        public const int DokumentZakupSamofakturowanie = 98;
        public const int DokumentZakupSamofakturowanieKorekta = 99;
        public const int DokumentZakupParagon = 97;
        /// <summary>
        /// Stock type IDs. The plain forms sit at 24 to 27, 60 and 70, and the currency and BezVAT
        /// forms at 221, 222 and 256 to 259.
        /// </summary>
        public const int DokumentMagazynWZ = 24;
        public const int DokumentMagazynPZ = 25;
        public const int DokumentMagazynWZWalutowa = 221;
        public const int DokumentMagazynPZWalutowa = 222;
        public const int DokumentMagazynMMPlus = 26;
        public const int DokumentMagazynMMMinus = 27;
        public const int DokumentMagazynRW = 60;
        public const int DokumentMagazynPW = 70;
        public const int DokumentMagazynWZBezVAT = 256;
        public const int DokumentMagazynPZBezVAT = 257;
        public const int DokumentMagazynRWBezVAT = 258;
        public const int DokumentMagazynPWBezVAT = 259;
        /// <summary>
        /// The fiscal report IDs lie above 319, so none of the Dokumenty* builders can include
        /// them.
        /// </summary>
        public const int DokumentSprzedazDobowyRaportFiskalny = 10000;
        public const int DokumentSprzedazMiesiecznyRaportFiskalny = 10010;
    }
}
