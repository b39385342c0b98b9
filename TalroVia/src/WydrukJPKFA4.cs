/*
 * Builds a printout of JPK_FA invoice data by overriding Wydruk in a WydrukFormularza subclass,
 * whose constructor also sets the print title. Wydruk calls the inherited layout methods in a
 * fixed order: an identity row, a header, a section of file header fields, a section of taxpayer
 * identification data, one section per Faktura pass, the invoice totals, one section per
 * FakturaWiersz pass, and the line totals. Every field row is gated on its value. Text fields
 * print only when DaneXML returns something other than an empty string, amounts only when
 * Utils.ToDecimal gives a nonzero result, and flags only when Utils.ToBool is true. Sections and
 * rows are opened and closed in matching pairs, and each gated row splits a width of 100 into 6
 * for a filler, 50 for a label and 44 for the value.
 */
namespace TalroVia;

using Galnevex.Library;
using System.Collections.ObjectModel;
using System.Data;

/// <summary>
/// The class supplies only a constructor and the Wydruk override. The layout calls it makes
/// (PoczatekSekcji, PoczatekWiersza, DodajOpis, DaneXML, Petla and the rest) are used without
/// qualification and are not declared here. Their behaviour therefore lives elsewhere, and this
/// class decides only the order, the labels, the widths and the gate for each field.
/// </summary>
public class WydrukJPKFA4 : WydrukFormularza
{
    /// <summary>
    /// Passes printManager and the DataRow collection straight to the base constructor, then sets
    /// the title on that same printManager. C# runs the base constructor before this body, so any
    /// title the base assigns is replaced by this one.
    /// </summary>
    public WydrukJPKFA4(PrintManager printManager, Collection<DataRow> dataRows) : base(printManager, dataRows)
        => printManager.Title = "Jednolity plik kontrolny dla faktur VAT";

    /// <summary>
    /// Produces the whole printout in one pass with no early return. The order of the calls below
    /// is the order of the output, so moving a block moves its rows on the page. The only way a
    /// field row is dropped is through its own gate condition.
    /// </summary>
    protected override void Wydruk()
    {
        // This first section holds a single row and is closed before the spacer and the JPK_FA
        // header. That is why it appears above both of them.
        PoczatekSekcji("", "", "");

        PoczatekWiersza();
        // The widths in this row, 30 + 50 + 20, add up to 100, the same total as the 6 + 50 + 44
        // used in every gated row below. Widening one column here keeps that total only if another
        // column shrinks by the same amount.
        DodajTekst("1. Identyfikator podatkowy NIP podatnika", "", 30);
        // The two read-only names begin with an exclamation mark, unlike the plain field names
        // passed to DaneXML elsewhere, and they are handed to DodajTylkoOdczyt as written. This
        // row has no gate, so it is emitted on every printout.
        DodajTylkoOdczyt("2. Nr dokumentu", "!REFERENCE_NUMBER", 50);
        DodajTylkoOdczyt("3. Status", "!STATUS", 20);
        KoniecWiersza();

        // Every section in this method is closed with the same argument, true, so no section here
        // uses any other setting of KoniecSekcji.
        KoniecSekcji(true);

        Przestrzen();

        // The long title passed here is the same text the constructor assigns to
        // printManager.Title, so renaming the form means editing both places.
        Naglowek("JPK_FA", "Jednolity plik kontrolny dla faktur VAT");

        Przestrzen();

        // The header section checks seven fields in turn. If all seven come back empty, the
        // section is still opened and closed, just with no rows between the two calls.
        PoczatekSekcji("Nagłówek JPK_FA", "", "");

        // This is the text gate used for descriptive fields throughout. The comparison is with an
        // exact empty string, so a value made only of spaces passes and gets a row.
        // PoczatekWiersza and KoniecWiersza sit together inside the block, so a skipped field
        // never leaves a row half open.
        if (DaneXML("KodFormularza") != "")
        {
            PoczatekWiersza();
            // Each gated row starts with a 6-wide filler before its 50-wide label and 44-wide
            // value. Keeping this call first in every block keeps the labels and values of all
            // rows in the same columns.
            DodajWypelnienie(6, "");
            DodajOpis("Symbol wzoru formularza", 50);
            // DodajTekst gets the field name twice, and nothing in this method converts or formats
            // the value first. Compare the DodajKwota call used further down for money fields.
            DodajTekst("KodFormularza", "KodFormularza", 44);
            KoniecWiersza();
        }

        if (DaneXML("WariantFormularza") != "")
        {
            PoczatekWiersza();
            DodajWypelnienie(6, "");
            DodajOpis("WariantFormularza", 50);
            DodajTekst("WariantFormularza", "WariantFormularza", 44);
            KoniecWiersza();
        }

        if (DaneXML("CelZlozenia") != "")
        {
            PoczatekWiersza();
            DodajWypelnienie(6, "");
            DodajOpis("Określenie celu złożenia JPK", 50);
            DodajTekst("CelZlozenia", "CelZlozenia", 44);
            KoniecWiersza();
        }

        // The creation date, like DataOd and DataDo below, goes through DodajTekst. This method
        // neither parses nor reformats dates, so they appear in whatever form DaneXML returns.
        if (DaneXML("DataWytworzeniaJPK") != "")
        {
            PoczatekWiersza();
            DodajWypelnienie(6, "");
            DodajOpis("Data i czas wytworzenia JPK_FA", 50);
            DodajTekst("DataWytworzeniaJPK", "DataWytworzeniaJPK", 44);
            KoniecWiersza();
        }

        if (DaneXML("DataOd") != "")
        {
            PoczatekWiersza();
            DodajWypelnienie(6, "");
            DodajOpis("Data początkowa okresu, którego dotyczy JPK_FA", 50);
            DodajTekst("DataOd", "DataOd", 44);
            KoniecWiersza();
        }

        if (DaneXML("DataDo") != "")
        {
            PoczatekWiersza();
            DodajWypelnienie(6, "");
            DodajOpis("Data końcowa okresu, którego dotyczy JPK_FA", 50);
            DodajTekst("DataDo", "DataDo", 44);
            KoniecWiersza();
        }

        // KodUrzedu is the last header field. The section closes right after it, and the
        // identification fields that follow go into a section of their own.
        if (DaneXML("KodUrzedu") != "")
        {
            PoczatekWiersza();
            DodajWypelnienie(6, "");
            DodajOpis("Kod urzędu skarbowego, właściwy dla podatnika przekazującego JPK_FA", 50);
            DodajTekst("KodUrzedu", "KodUrzedu", 44);
            KoniecWiersza();
        }

        KoniecSekcji(true);

        // The identification section prints identifiers and address parts, each gated on a
        // non-empty value like the header fields. A partial address just prints fewer rows: with
        // NrLokalu empty, the NrDomu row is followed directly by Miejscowosc.
        PoczatekSekcji("Podstawowy zestaw danych identyfikacyjnych o osobie niefizycznej - bez elementu Numer REGON, rozszerzony o numery identyfikacyjne dla celów OSS i IOSS", "", "");

        // NIP is read here from DaneXML on its own gate. It has no link to the label-only NIP
        // column in the unconditional top row.
        if (DaneXML("NIP") != "")
        {
            PoczatekWiersza();
            DodajWypelnienie(6, "");
            DodajOpis("Identyfikator podatkowy NIP", 50);
            DodajTekst("NIP", "NIP", 44);
            KoniecWiersza();
        }

        if (DaneXML("EUPLVATID") != "")
        {
            PoczatekWiersza();
            DodajWypelnienie(6, "");
            DodajOpis("Numer identyfikacyjny VAT podatnika w procedurze nieunijnej", 50);
            DodajTekst("EUPLVATID", "EUPLVATID", 44);
            KoniecWiersza();
        }

        if (DaneXML("IMPLVATID") != "")
        {
            PoczatekWiersza();
            DodajWypelnienie(6, "");
            DodajOpis("Numer identyfikacyjny VAT podatnika w procedurze importu, nadany zgodnie z art. 138e ust. 7 pkt 1 i 2 ustawy", 50);
            DodajTekst("IMPLVATID", "IMPLVATID", 44);
            KoniecWiersza();
        }

        // The full name, and the address parts after it, print in this fixed order whatever order
        // the values have in the source data.
        if (DaneXML("PelnaNazwa") != "")
        {
            PoczatekWiersza();
            DodajWypelnienie(6, "");
            DodajOpis("Pełna nazwa", 50);
            DodajTekst("PelnaNazwa", "PelnaNazwa", 44);
            KoniecWiersza();
        }

        if (DaneXML("KodKraju") != "")
        {
            PoczatekWiersza();
            DodajWypelnienie(6, "");
            DodajOpis("Kod kraju", 50);
            DodajTekst("KodKraju", "KodKraju", 44);
            KoniecWiersza();
        }

        if (DaneXML("Wojewodztwo") != "")
        {
            PoczatekWiersza();
            DodajWypelnienie(6, "");
            DodajOpis("Województwo", 50);
            DodajTekst("Wojewodztwo", "Wojewodztwo", 44);
            KoniecWiersza();
        }

        if (DaneXML("Powiat") != "")
        {
            PoczatekWiersza();
            DodajWypelnienie(6, "");
            DodajOpis("Powiat", 50);
            DodajTekst("Powiat", "Powiat", 44);
            KoniecWiersza();
        }

        if (DaneXML("Gmina") != "")
        {
            PoczatekWiersza();
            DodajWypelnienie(6, "");
            DodajOpis("Gmina", 50);
            DodajTekst("Gmina", "Gmina", 44);
            KoniecWiersza();
        }

        // Street, building number and flat number each get their own row. An address stored
        // entirely in one of these fields prints as a single row.
        if (DaneXML("Ulica") != "")
        {
            PoczatekWiersza();
            DodajWypelnienie(6, "");
            DodajOpis("Nazwa ulicy", 50);
            DodajTekst("Ulica", "Ulica", 44);
            KoniecWiersza();
        }

        if (DaneXML("NrDomu") != "")
        {
            PoczatekWiersza();
            DodajWypelnienie(6, "");
            DodajOpis("Numer budynku", 50);
            DodajTekst("NrDomu", "NrDomu", 44);
            KoniecWiersza();
        }

        if (DaneXML("NrLokalu") != "")
        {
            PoczatekWiersza();
            DodajWypelnienie(6, "");
            DodajOpis("Numer lokalu", 50);
            DodajTekst("NrLokalu", "NrLokalu", 44);
            KoniecWiersza();
        }

        if (DaneXML("Miejscowosc") != "")
        {
            PoczatekWiersza();
            DodajWypelnienie(6, "");
            DodajOpis("Nazwa miejscowości", 50);
            DodajTekst("Miejscowosc", "Miejscowosc", 44);
            KoniecWiersza();
        }

        if (DaneXML("KodPocztowy") != "")
        {
            PoczatekWiersza();
            DodajWypelnienie(6, "");
            DodajOpis("Kod pocztowy", 50);
            DodajTekst("KodPocztowy", "KodPocztowy", 44);
            KoniecWiersza();
        }

        if (DaneXML("KodKraju") != "")
        {
            PoczatekWiersza();
            DodajWypelnienie(6, "");
            DodajOpis("Kod Kraju", 50);
            DodajTekst("KodKraju", "KodKraju", 44);
            KoniecWiersza();
        }

        KoniecSekcji(true);

        // Nothing is placed between this open and close. The section carries only the long
        // explanatory text passed as its second argument and sits just before the invoice
        // sections.
        PoczatekSekcji("", "Na podstawie art. 106a - 106q ustawy. Wartości sprzedaży i kwoty podatku wypełnia się w walucie, w której wystawiono fakturę, z wyjątkiem pól, w których kwoty podatku zostały przeliczone zgodnie z art. 31a w związku z art. 106e ust. 11 ustawy. W przypadku wystawienia faktury korygującej, wypełnia się wszystkie dane wg stanu po korekcie. Dane dotyczące podstaw opodatkowania, kwot podatku oraz kwoty ogółem wypełnia się poprzez różnicę", "");
        KoniecSekcji(true);

        // The body runs once for each true result of Petla with the name tns:Faktura, printing one
        // Faktura section per pass. If Petla returns false straight away, no invoice sections
        // appear and the totals section follows the note section directly. The field names inside
        // carry no tns: prefix, unlike the loop's argument.
        while (Petla("tns:Faktura"))
        {
            // Each pass opens its own section and closes it at the end of the body, so opens and
            // closes stay balanced however many passes there are.
            PoczatekSekcji("Faktura", "", "");

            // The currency code is printed as text. The amounts below are not tied to it by any
            // check in this method.
            if (DaneXML("KodWaluty") != "")
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("Trzyliterowy kod waluty (ISO-4217), w której faktura, zamówienie lub umowa zostały wystawione", 50);
                DodajTekst("KodWaluty", "KodWaluty", 44);
                KoniecWiersza();
            }

            if (DaneXML("P_1") != "")
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("Data wystawienia", 50);
                DodajTekst("P_1", "P_1", 44);
                KoniecWiersza();
            }

            // The invoice number printed here is what line sections can be matched against,
            // through the P_2B field printed in the FakturaWiersz loop.
            if (DaneXML("P_2A") != "")
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("Kolejny numer faktury, nadany w ramach jednej lub więcej serii, który w sposób jednoznaczny indentyfikuje fakturę", 50);
                DodajTekst("P_2A", "P_2A", 44);
                KoniecWiersza();
            }

            if (DaneXML("P_3A") != "")
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("Imię i nazwisko lub nazwa nabywcy towarów lub usług. Pole opcjonalne dla przypadku określonego w art. 106e ust. 5 pkt 3 ustawy", 50);
                DodajTekst("P_3A", "P_3A", 44);
                KoniecWiersza();
            }

            if (DaneXML("P_3B") != "")
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("Adres nabywcy. Pole opcjonalne dla przypadków określonych w art. 106e ust. 5 pkt 3 ustawy oraz w § 3 pkt 2 i 4 rozporządzenia Ministra Finansów z dnia 3 grudnia 2013 r. w sprawie wystawiania faktur (Dz. U. z 2013 r., poz. 1485), a także § 3 pkt 2 i 4  rozporządzenia Ministra Finansów z dnia 29 października 2021 r. w sprawie wystawiania faktur (Dz. U. z 2021 r., poz. 1979)", 50);
                DodajTekst("P_3B", "P_3B", 44);
                KoniecWiersza();
            }

            if (DaneXML("P_3C") != "")
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("Imię i nazwisko lub nazwa sprzedawcy towarów lub usług", 50);
                DodajTekst("P_3C", "P_3C", 44);
                KoniecWiersza();
            }

            if (DaneXML("P_3D") != "")
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("Adres sprzedawcy", 50);
                DodajTekst("P_3D", "P_3D", 44);
                KoniecWiersza();
            }

            if (DaneXML("P_4A") != "")
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("Kod (prefiks) podatnika VAT UE dla przypadków określonych w art. 97 ust. 10 pkt 2 i 3 ustawy oraz w przypadku, o którym mowa w art. 136 ust. 1 pkt 3 ustawy", 50);
                DodajTekst("P_4A", "P_4A", 44);
                KoniecWiersza();
            }

            if (DaneXML("P_4B") != "")
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("Numer, za pomocą którego podatnik jest zidentyfikowany na potrzeby podatku, z zastrzeżeniem pkt 24 lit. a ustawy. Pole opcjonalne dla przypadku określonego w art. 106e ust. 4 pkt 2 ustawy. W przypadku faktur wystawianych w procedurze uproszczonej przez drugiego w kolejności podatnika, o którym mowa w art. 135 ust. 1 pkt 4 lit. b i c oraz ust. 2 ustawy, numer, o którym mowa w art. 136 ust. 1 pkt 3 ustawy", 50);
                DodajTekst("P_4B", "P_4B", 44);
                KoniecWiersza();
            }

            if (DaneXML("P_5A") != "")
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("Kod (prefiks) nabywcy VAT UE, o którym mowa w art. 106e ust. 1 pkt 24 ustawy oraz w przypadku, o którym mowa w art. 136 ust. 1 pkt 4 ustawy", 50);
                DodajTekst("P_5A", "P_5A", 44);
                KoniecWiersza();
            }

            if (DaneXML("P_5B") != "")
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("Numer, za pomocą którego nabywca towarów lub usług jest identyfikowany dla podatku lub podatku od wartości dodanej, pod którym otrzymał on towary lub usługi, z zastrzeżeniem art. 106e ust. 1 pkt 24 lit. b ustawy. Pole opcjonalne dla przypadku określonego w art. 106e ust. 5 pkt 2 ustawy. W przypadku faktur wystawianych w procedurze uproszczonej przez drugiego w kolejności podatnika, o którym mowa w art. 135 ust. 1 pkt 4 lit. b i c oraz ust. 2 ustawy, numer, o którym mowa w art. 136 ust. 1 pkt 4 ustawy", 50);
                DodajTekst("P_5B", "P_5B", 44);
                KoniecWiersza();
            }

            if (DaneXML("P_6") != "")
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("Data dokonania lub zakończenia dostawy towarów lub wykonania usługi lub data otrzymania zapłaty, o której mowa w art. 106b ust. 1 pkt 4, o ile taka data jest określona i różni się od daty wystawienia faktury", 50);
                DodajTekst("P_6", "P_6", 44);
                KoniecWiersza();
            }

            // This is the amount gate. The value goes through Utils.ToDecimal and the row appears
            // only when the result is not 0. A zero total for this rate is hidden, while a
            // negative correction difference such as -120.50 still prints because it is nonzero.
            if (Utils.ToDecimal(DaneXML("P_13_1")) != 0)
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("Suma wartości sprzedaży netto ze stawką podstawową - aktualnie 23% albo 22%. W przypadku faktur zaliczkowych, kwota zaliczki netto. W przypadku faktur korygujących, kwota różnicy, o której mowa w art. 106j ust. 2 pkt 5 ustawy", 50);
                // Money fields use DodajKwota rather than DodajTekst, with the same 44 width, so
                // they share the value column with the text rows.
                DodajKwota("P_13_1", "P_13_1", 44);
                KoniecWiersza();
            }

            // For each rate the order is net sum (P_13_n), then its tax (P_14_n), then the
            // converted tax (P_14_nW). Each row has its own gate, so an invoice whose P_14_1W
            // converts to 0 shows only the first two rows of this group.
            if (Utils.ToDecimal(DaneXML("P_14_1")) != 0)
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("Kwota podatku od sumy wartości sprzedaży netto ze stawką podstawową - aktualnie 23% albo 22%. W przypadku faktur zaliczkowych, kwota podatku wyliczona według wzoru, o którym mowa w art. 106f ust. 1 pkt 3 ustawy. W przypadku faktur korygujących, kwota różnicy, o której mowa w art. 106j ust. 2 pkt 5 ustawy", 50);
                DodajKwota("P_14_1", "P_14_1", 44);
                KoniecWiersza();
            }

            // The converted-tax row is gated independently of KodWaluty. Whether it appears
            // depends only on its own value being nonzero, not on which currency the invoice uses.
            if (Utils.ToDecimal(DaneXML("P_14_1W")) != 0)
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("W przypadku gdy faktura jest wystawiona w walucie obcej, kwota podatku od sumy wartości sprzedaży netto ze stawką podstawową, przeliczona zgodnie z art. 31a w związku z art. 106e ust. 11 ustawy - aktualnie 23% albo 22%. W przypadku faktur zaliczkowych, kwota podatku wyliczona według wzoru, o którym mowa w art. 106f ust. 1 pkt 3 ustawy. W przypadku faktur korygujących, kwota różnicy, o której mowa w art. 106j ust. 2 pkt 5 ustawy", 50);
                DodajKwota("P_14_1W", "P_14_1W", 44);
                KoniecWiersza();
            }

            if (Utils.ToDecimal(DaneXML("P_13_2")) != 0)
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("Suma wartości sprzedaży netto ze stawką obniżoną pierwszą - aktualnie 8 % albo 7%. W przypadku faktur zaliczkowych, kwota zaliczki netto. W przypadku faktur korygujących, kwota różnicy, o której mowa w art. 106j ust. 2 pkt 5 ustawy", 50);
                DodajKwota("P_13_2", "P_13_2", 44);
                KoniecWiersza();
            }

            if (Utils.ToDecimal(DaneXML("P_14_2")) != 0)
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("Kwota podatku od sumy wartości sprzedaży netto ze stawką obniżoną pierwszą - aktualnie 8% albo 7%. W przypadku faktur zaliczkowych, kwota podatku wyliczona według wzoru, o którym mowa w art. 106f ust. 1 pkt 3 ustawy. W przypadku faktur korygujących, kwota różnicy, o której mowa w art. 106j ust. 2 pkt 5 ustawy", 50);
                DodajKwota("P_14_2", "P_14_2", 44);
                KoniecWiersza();
            }

            if (Utils.ToDecimal(DaneXML("P_14_2W")) != 0)
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("W przypadku gdy faktura jest wystawiona w walucie obcej, kwota podatku od sumy wartości sprzedaży netto ze stawką obniżoną, przeliczona zgodnie z art. 31a w związku z art. 106e ust. 11 ustawy - aktualnie 8% albo 7%. W przypadku faktur zaliczkowych, kwota podatku wyliczona według wzoru, o którym mowa w art. 106f ust. 1 pkt 3 ustawy. W przypadku faktur korygujących, kwota różnicy, o której mowa w art. 106j ust. 2 pkt 5 ustawy", 50);
                DodajKwota("P_14_2W", "P_14_2W", 44);
                KoniecWiersza();
            }

            if (Utils.ToDecimal(DaneXML("P_13_3")) != 0)
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("Suma wartości sprzedaży netto ze stawką obniżoną drugą - aktualnie 5%. W przypadku faktur zaliczkowych, kwota zaliczki netto. W przypadku faktur korygujących, kwota różnicy, o której mowa w art. 106j ust. 2 pkt 5 ustawy", 50);
                DodajKwota("P_13_3", "P_13_3", 44);
                KoniecWiersza();
            }

            if (Utils.ToDecimal(DaneXML("P_14_3")) != 0)
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("Kwota podatku od sumy wartości sprzedaży netto ze stawką obniżoną drugą - aktualnie 5%. W przypadku faktur zaliczkowych, kwota podatku wyliczona według wzoru, o którym mowa w art. 106f ust. 1 pkt 3 ustawy. W przypadku faktur korygujących, kwota różnicy, o której mowa w art. 106j ust. 2 pkt 5 ustawy", 50);
                DodajKwota("P_14_3", "P_14_3", 44);
                KoniecWiersza();
            }

            if (Utils.ToDecimal(DaneXML("P_14_3W")) != 0)
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("W przypadku gdy faktura jest wystawiona w walucie obcej, kwota podatku od sumy wartości sprzedaży netto ze stawką obniżoną drugą, przeliczona zgodnie z art. 31a w związku z art. 106e ust. 11 ustawy - aktualnie 5%. W przypadku faktur zaliczkowych, kwota podatku wyliczona według wzoru, o którym mowa w art. 106f ust. 1 pkt 3 ustawy. W przypadku faktur korygujących, kwota różnicy, o której mowa w art. 106j ust. 2 pkt 5 ustawy", 50);
                DodajKwota("P_14_3W", "P_14_3W", 44);
                KoniecWiersza();
            }

            if (Utils.ToDecimal(DaneXML("P_13_4")) != 0)
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("Suma wartości sprzedaży netto ze stawką obniżoną trzecią w walucie, w której faktura została wystawiona - procedura odwrotnego obciążenia, dla której podatnikiem jest nabywca zgodnie z art. 17 ust. 1 pkt 7 i 8 ustawy oraz dla stawki podatku w przypadku ryczałtu dla taksówek osobowych. W przypadku faktur zaliczkowych, kwota zaliczki netto. W przypadku faktur korygujących, kwota różnicy, o której mowa w art. 106j ust. 2 pkt 5 ustawy", 50);
                DodajKwota("P_13_4", "P_13_4", 44);
                KoniecWiersza();
            }

            if (Utils.ToDecimal(DaneXML("P_14_4")) != 0)
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("Kwota \"0\" dla procedury odwrotnego obciążenia, dla której podatnikiem jest nabywca zgodnie z art. 17 ust. 1 pkt 7 i 8 ustawy oraz kwota podatku od sumy wartości sprzedaży netto dla stawki podatku w walucie, w której faktura została wystawiona w przypadku ryczałtu dla taksówek osobowych. W przypadku faktur zaliczkowych, kwota podatku wyliczona według wzoru, o którym mowa w art. 106f ust. 1 pkt 3 ustawy. W przypadku faktur korygujących, kwota różnicy, o której mowa w art. 106j ust. 2 pkt 5 ustawy", 50);
                DodajKwota("P_14_4", "P_14_4", 44);
                KoniecWiersza();
            }

            if (Utils.ToDecimal(DaneXML("P_14_4W")) != 0)
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("W przypadku gdy faktura jest wystawiona w walucie obcej, kwota \"0\" dla procedury odwrotnego obciążenia, dla której podatnikiem jest nabywca zgodnie z art. 17 ust. 1 pkt 7 i 8 ustawy oraz kwota podatku od sumy wartości sprzedaży netto w walucie obcej dla stawki podatku w przypadku ryczałtu dla taksówek osobowych, przeliczona zgodnie z art. 31a w związku z art. 106e ust. 11 ustawy. W przypadku faktur zaliczkowych, kwota podatku wyliczona według wzoru, o którym mowa w art. 106f ust. 1 pkt 3 ustawy. W przypadku faktur korygujących, kwota różnicy, o której mowa w art. 106j ust. 2 pkt 5 ustawy", 50);
                DodajKwota("P_14_4W", "P_14_4W", 44);
                KoniecWiersza();
            }

            // From here the pattern changes. P_13_5 is followed by P_14_5 with no converted
            // counterpart, and P_13_6 and P_13_7 have no tax row at all in this printout.
            if (Utils.ToDecimal(DaneXML("P_13_5")) != 0)
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("Suma wartości sprzedaży netto dla transakcji dostawy towarów oraz świadczenia usług poza terytorium kraju. W przypadku faktur zaliczkowych, kwota zaliczki netto. W przypadku faktur korygujących, kwota różnicy, o której mowa w art. 106j ust. 2 pkt 5 ustawy", 50);
                DodajKwota("P_13_5", "P_13_5", 44);
                KoniecWiersza();
            }

            if (Utils.ToDecimal(DaneXML("P_14_5")) != 0)
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("Kwota podatku od wartości dodanej w przypadku procedur szczególnych, o których mowa w dziale XII w rozdziałach 6a, 7 i 9 ustawy", 50);
                DodajKwota("P_14_5", "P_14_5", 44);
                KoniecWiersza();
            }

            if (Utils.ToDecimal(DaneXML("P_13_6")) != 0)
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("Suma wartości sprzedaży netto ze stawką 0%. W przypadku faktur zaliczkowych, kwota zaliczki netto. Pole opcjonalne dla przypadków określonych w art. 106e ust. 2 i 3, a także ust. 4 pkt 3 i ust. 5 pkt 1-3 ustawy. W przypadku faktur korygujących, kwota różnicy, o której mowa w art. 106j ust. 2 pkt 5 ustawy", 50);
                DodajKwota("P_13_6", "P_13_6", 44);
                KoniecWiersza();
            }

            if (Utils.ToDecimal(DaneXML("P_13_7")) != 0)
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("Suma wartości sprzedaży zwolnionej. W przypadku faktur zaliczkowych, kwota zaliczki netto. Pola opcjonalne dla przypadków określonych w art. 106e ust. 2 i 3, a także ust. 4 pkt 3 i ust. 5 pkt 1-3 ustawy. W przypadku faktur korygujących, kwota różnicy, o której mowa w art. 106j ust. 2 pkt 5 ustawy", 50);
                DodajKwota("P_13_7", "P_13_7", 44);
                KoniecWiersza();
            }

            // The total due uses the same nonzero gate, so an invoice whose P_15 converts to 0
            // prints without a total row rather than with a zero.
            if (Utils.ToDecimal(DaneXML("P_15")) != 0)
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("Kwota należności ogółem. W przypadku faktur zaliczkowych kwota zapłaty dokumentowana fakturą. W przypadku faktur, o których mowa w art. 106f ust. 3 ustawy kwota pozostała do zapłaty. W przypadku faktur korygujących korekta kwoty wynikającej z faktury korygowanej. W przypadku, o którym mowa w art. 106j ust. 3 ustawy korekta kwot wynikających z faktur korygowanych", 50);
                DodajKwota("P_15", "P_15", 44);
                KoniecWiersza();
            }

            // This is the flag gate: the row appears only when Utils.ToBool gives true. A flag
            // holding false is never printed, even though the label describes both values. When
            // the row does print, the value goes through DodajTekst as stored, not as the bool
            // result.
            if (Utils.ToBool(DaneXML("P_16")))
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("W przypadku dostawy towarów lub świadczenia usług, w odniesieniu do których obowiązek podatkowy powstaje zgodnie z art. 19a ust. 5 pkt 1 lub art. 21 ust. 1 - wyrazy \"metoda kasowa\", należy podać wartość \"true\"; w przeciwnym przypadku - wartość \"false\"", 50);
                DodajTekst("P_16", "P_16", 44);
                KoniecWiersza();
            }

            if (Utils.ToBool(DaneXML("P_17")))
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("W przypadku faktur, o których mowa w art. 106d ust. 1 - wyraz \"samofakturowanie\", należy podać wartość \"true\"; w przeciwnym przypadku - wartość \"false\"", 50);
                DodajTekst("P_17", "P_17", 44);
                KoniecWiersza();
            }

            if (Utils.ToBool(DaneXML("P_18")))
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("W przypadku dostawy towarów lub wykonania usługi, dla których obowiązanym do rozliczenia podatku od wartości dodanej lub podatku o podobnym charakterze jest nabywca towaru lub usługi - wyrazy \"odwrotne obciążenie\", należy podać wartość \"true\", w przeciwnym przypadku - wartość \"false\"", 50);
                DodajTekst("P_18", "P_18", 44);
                KoniecWiersza();
            }

            // P_18A follows the same flag rule as P_18. Each flag is tested on its own, so several
            // of them can print for one invoice.
            if (Utils.ToBool(DaneXML("P_18A")))
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("W przypadku faktur, w których kwota należności ogółem przekracza kwotę 15 000 zł lub jej równowartość wyrażoną w walucie obcej, obejmujących dokonaną na rzecz podatnika dostawę towarów lub świadczenie usług, o których mowa w załączniku nr 15 do ustawy - wyrazy \"mechanizm podzielonej płatności\", przy czym do przeliczania na złote kwot wyrażonych w walucie obcej stosuje się zasady przeliczania kwot stosowane w celu określenia podstawy opodatkowania; należy podać wartość \"true\", w przeciwnym przypadku - wartość \"false\"", 50);
                DodajTekst("P_18A", "P_18A", 44);
                KoniecWiersza();
            }

            if (Utils.ToBool(DaneXML("P_19")))
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("W przypadku dostawy towarów lub świadczenia usług zwolnionych od podatku na podstawie art. 43 ust. 1, art. 113 ust. 1 i 9 albo przepisów wydanych na podstawie art. 82 ust. 3 należy podać wartość \"true\", w przeciwnym przypadku - wartość \"false\"", 50);
                DodajTekst("P_19", "P_19", 44);
                KoniecWiersza();
            }

            // P_19A, P_19B and P_19C are text fields, tested for content rather than through ToBool.
            if (DaneXML("P_19A") != "")
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("Jeśli pole P_19 równa się \"true\" - należy wskazać przepis ustawy albo aktu wydanego na podstawie ustawy, na podstawie którego podatnik stosuje zwolnienie od podatku", 50);
                DodajTekst("P_19A", "P_19A", 44);
                KoniecWiersza();
            }

            // This row is tested for text in the same way as P_19A.
            if (DaneXML("P_19B") != "")
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("Jeśli pole P_19 równa się \"true\" - należy wskazać przepis dyrektywy 2006/112/WE, który zwalnia od podatku taką dostawę towarów lub takie świadczenie usług", 50);
                DodajTekst("P_19B", "P_19B", 44);
                KoniecWiersza();
            }

            // This row is tested for text in the same way as P_19A.
            if (DaneXML("P_19C") != "")
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("Jeśli pole P_19 równa się \"true\" - należy wskazać inną podstawę prawną wskazującą na to, że dostawa towarów lub świadczenie usług korzysta ze zwolnienia", 50);
                DodajTekst("P_19C", "P_19C", 44);
                KoniecWiersza();
            }

            // P_20 is a flag, but P_20A and P_20B below are gated on their own content, not on
            // P_20. They print whenever they hold text, even when P_20 is false or absent.
            if (Utils.ToBool(DaneXML("P_20")))
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("W przypadku, o którym mowa w art. 106c ustawy należy podać wartość \"true\", w przeciwnym przypadku - wartość \"false\"", 50);
                DodajTekst("P_20", "P_20", 44);
                KoniecWiersza();
            }

            if (DaneXML("P_20A") != "")
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("Jeśli pole P_20 równa się \"true\" - należy podać nazwę organu egzekucyjnego lub imię i nazwisko komornika sądowego", 50);
                DodajTekst("P_20A", "P_20A", 44);
                KoniecWiersza();
            }

            if (DaneXML("P_20B") != "")
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("Jeśli pole P_20 równa się \"true\" - należy podać adres organu egzekucyjnego lub komornika sądowego", 50);
                DodajTekst("P_20B", "P_20B", 44);
                KoniecWiersza();
            }

            // The same split applies here. P_21 prints only when true, while P_21A, P_21B and
            // P_21C each print whenever they hold text.
            if (Utils.ToBool(DaneXML("P_21")))
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("W przypadku faktur wystawianych w imieniu i na rzecz podatnika przez jego przedstawiciela podatkowego należy podać wartość \"true\", w przeciwnym przypadku - wartość \"false\"", 50);
                DodajTekst("P_21", "P_21", 44);
                KoniecWiersza();
            }

            if (DaneXML("P_21A") != "")
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("Jeśli pole P_21 równa się \"true\" - należy podać nazwę lub imię i nazwisko przedstawiciela podatkowego", 50);
                DodajTekst("P_21A", "P_21A", 44);
                KoniecWiersza();
            }

            if (DaneXML("P_21B") != "")
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("Jeśli pole P_21 równa się \"true\" - należy podać adres przedstawiciela podatkowego", 50);
                DodajTekst("P_21B", "P_21B", 44);
                KoniecWiersza();
            }

            if (DaneXML("P_21C") != "")
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("Jeśli pole P_21 równa się \"true\" - należy podać numer przedstawiciela podatkowego, za pomocą którego jest on zidentyfikowany na potrzeby podatku", 50);
                DodajTekst("P_21C", "P_21C", 44);
                KoniecWiersza();
            }

            // P_22 follows the flag rule, and its three detail fields below are checked for text
            // independently of it.
            if (Utils.ToBool(DaneXML("P_22")))
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("W przypadku gdy przedmiotem wewnątrzwspólnotowej dostawy są nowe środki transportu należy podać wartość \"true\", w przeciwnym przypadku - wartość \"false\"", 50);
                DodajTekst("P_22", "P_22", 44);
                KoniecWiersza();
            }

            if (DaneXML("P_22A") != "")
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("Jeśli pole P_22 równa się \"true\" - należy podać datę dopuszczenia nowego środka transportu do użytku", 50);
                DodajTekst("P_22A", "P_22A", 44);
                KoniecWiersza();
            }

            // Mileage goes through the text gate and DodajTekst, so a stored "0" is non-empty and
            // prints. Under the decimal gate used for amounts, the same value would be hidden.
            if (DaneXML("P_22B") != "")
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("Jeśli pole P_22 równa się \"true\" a dostawa dotyczy pojazdów lądowych, o których mowa w art. 2 pkt 10 lit. a ustawy - należy podać przebieg pojazdu", 50);
                DodajTekst("P_22B", "P_22B", 44);
                KoniecWiersza();
            }

            if (DaneXML("P_22C") != "")
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("Jeśli pole P_22 równa się \"true\" a dostawa dotyczy jednostek pływających, o których mowa w art. 2 pkt 10 lit. b ustawy, oraz statków powietrznych, o których mowa w art. 2 pkt 10 lit. c ustawy, należy podać liczbę godzin roboczych używania nowego środka transportu", 50);
                DodajTekst("P_22C", "P_22C", 44);
                KoniecWiersza();
            }

            if (Utils.ToBool(DaneXML("P_23")))
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("W przypadku faktur wystawianych w procedurze uproszczonej przez drugiego w kolejności podatnika, o którym mowa w art. 135 ust. 1 pkt 4 lit. b i c oraz ust. 2, zawierającej adnotację, o której mowa w art. 136 ust. 1 pkt 1 i stwierdzenie, o którym mowa w art. 136 ust. 1 pkt 2 ustawy należy podać wartość \"true\", w przeciwnym przypadku - wartość \"false\"", 50);
                DodajTekst("P_23", "P_23", 44);
                KoniecWiersza();
            }

            // The two margin flags are tested separately. P_106E_3A, which names the margin
            // procedure, is gated on its own content just after P_106E_3.
            if (Utils.ToBool(DaneXML("P_106E_2")))
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("W przypadku świadczenia usług turystyki, dla których podstawę opodatkowania stanowi zgodnie z art. 119 ust. 1 kwota marży, faktura - w zakresie danych określonych w ust. 1 pkt 1-17 - powinna zawierać wyłącznie dane określone w ust. 1 pkt 1-8 i 15-17, a także wyrazy \"procedura marży dla biur podróży\", należy podać wartość \"true\", w przeciwnym przypadku - wartość \"false\"", 50);
                DodajTekst("P_106E_2", "P_106E_2", 44);
                KoniecWiersza();
            }

            if (Utils.ToBool(DaneXML("P_106E_3")))
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("W przypadku dostawy towarów używanych, dzieł sztuki, przedmiotów kolekcjonerskich i antyków, dla których podstawę opodatkowania stanowi zgodnie z art. 120 ust. 4 i 5 marża, należy podać wartość \"true\", w przeciwnym przypadku - wartość \"false\"", 50);
                DodajTekst("P_106E_3", "P_106E_3", 44);
                KoniecWiersza();
            }

            // P_106E_3A is a text field, tested for content.
            if (DaneXML("P_106E_3A") != "")
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("Jeżeli pole P_106E_3 równa się \"true\", należy podać wyrazy: \"procedura marży - towary używane\" lub \"procedura marży - dzieła sztuki\" lub \"procedura marży - przedmioty kolekcjonerskie i antyki\"", 50);
                DodajTekst("P_106E_3A", "P_106E_3A", 44);
                KoniecWiersza();
            }

            // The invoice kind and the correction fields below are gated only on their own text.
            // No check here ties PrzyczynaKorekty or NrFaKorygowanej to the value of
            // RodzajFaktury.
            if (DaneXML("RodzajFaktury") != "")
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("Rodzaj faktury", 50);
                DodajTekst("RodzajFaktury", "RodzajFaktury", 44);
                KoniecWiersza();
            }

            if (DaneXML("PrzyczynaKorekty") != "")
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("Przyczyna korekty dla faktur korygujących", 50);
                DodajTekst("PrzyczynaKorekty", "PrzyczynaKorekty", 44);
                KoniecWiersza();
            }

            if (DaneXML("NrFaKorygowanej") != "")
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("Numer faktury korygowanej", 50);
                DodajTekst("NrFaKorygowanej", "NrFaKorygowanej", 44);
                KoniecWiersza();
            }

            if (DaneXML("OkresFaKorygowanej") != "")
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("Dla faktury korygującej - okres, do którego odnosi się udzielany opust lub obniżka, w przypadku gdy podatnik udziela opustu lub obniżki ceny w odniesieniu do wszystkich dostaw towarów lub usług dokonanych lub świadczonych na rzecz jednego odbiorcy w danym okresie", 50);
                DodajTekst("OkresFaKorygowanej", "OkresFaKorygowanej", 44);
                KoniecWiersza();
            }

            // NrFaZaliczkowej is the last field of a Faktura pass. The close below ends this
            // pass's section before Petla is called again.
            if (DaneXML("NrFaZaliczkowej") != "")
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("Dla faktury, o której mowa w art. 106f ust. 3 i 4 ustawy - numery poprzednich faktur zaliczkowych", 50);
                DodajTekst("NrFaZaliczkowej", "NrFaZaliczkowej", 44);
                KoniecWiersza();
            }

            KoniecSekcji(true);
        }

        // This section opens only after the Faktura loop ends, so it follows the last invoice
        // section and prints once however many passes ran.
        PoczatekSekcji("Sumy kontrolne dla faktur", "", "");

        // The invoice count goes through the same nonzero decimal gate as the money fields and
        // through DodajKwota. With 0 invoices its row is left out.
        if (Utils.ToDecimal(DaneXML("LiczbaFaktur")) != 0)
        {
            PoczatekWiersza();
            DodajWypelnienie(6, "");
            DodajOpis("Liczba faktur, w okresie którego dotyczy JPK_FA", 50);
            DodajKwota("LiczbaFaktur", "LiczbaFaktur", 44);
            KoniecWiersza();
        }

        // The label describes the sum of the P_15 column. This method only prints the stored value
        // and does not add up the P_15 rows shown above, so any difference between the two is
        // printed as is.
        if (Utils.ToDecimal(DaneXML("WartoscFaktur")) != 0)
        {
            PoczatekWiersza();
            DodajWypelnienie(6, "");
            DodajOpis("Łączna wartość kolumny P_15 w tabeli Faktura w okresie, którego dotyczy JPK_FA", 50);
            DodajKwota("WartoscFaktur", "WartoscFaktur", 44);
            KoniecWiersza();
        }

        KoniecSekcji(true);

        // This is a second note-only section with nothing between open and close. It stands before
        // the line sections the same way the first note stands before the invoice sections.
        PoczatekSekcji("", "Szczegółowe pozycje faktury w walucie, w której wystawiono fakturę - węzeł opcjonalny dla faktury zaliczkowej, faktury korygującej fakturę zaliczkową, oraz faktur korygujących dotyczących wszystkich dostaw towarów lub usług dokonanych lub świadczonych w danym okresie, o których mowa w art. 106j ust. 3 ustawy, dla których należy podać dane dotyczące opustu lub obniżki w podziale na stawki podatku i procedury w sekcji Fa. W przypadku faktur korygujących, o których mowa w art. 106j ust. 3 ustawy, gdy opust lub obniżka ceny odnosi się do części dostaw towarów lub usług dokonanych lub świadczonych w danym okresie w sekcji FakturaWiersz należy podać nazwy (rodzaje) towarów lub usług objętych korektą. W przypadku faktur, o których mowa w art. 106f ust. 3 ustawy należy prezentować pełne wartości zamówienia lub umowy. W przypadku faktur korygujących pozycje faktury (w tym faktur korygujących faktury, o których mowa w art. 106f ust. 3 ustawy, jeśli korekta dotyczy wartości zamówienia) należy prezentować różnice wynikające z korekty poszczególnych pozycji lub storna poszczególnych pozycji korygowanych i prawidłowe wartości korygowanych pozycji jako osobne wiersze. W przypadku faktur korygujących faktury, o których mowa w art. 106f ust. 3 ustawy, jeśli korekta nie dotyczy wartości zamówienia i jednocześnie zmienia wysokość podstawy opodatkowania lub podatku, można wprowadzić zapis stornujący dany wiersz wg stanu przed korektą i zapis przywracający wartość zamówienia w celu potwierdzenia braku zmiany jego wartości", "");
        KoniecSekcji(true);

        // The second loop has the same shape as the invoice loop but uses tns:FakturaWiersz. It
        // starts only after the invoice totals are closed, so every line section prints after all
        // invoice sections rather than next to its invoice.
        while (Petla("tns:FakturaWiersz"))
        {
            PoczatekSekcji("FakturaWiersz", "", "");

            // P_2B holds the invoice number for this line. It is the only printed link between a
            // line section and its invoice, because the lines are not nested inside the invoice
            // sections here.
            if (DaneXML("P_2B") != "")
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("Kolejny numer faktury, nadany w ramach jednej lub więcej serii, który w sposób jednoznaczny indentyfikuje fakturę", 50);
                DodajTekst("P_2B", "P_2B", 44);
                KoniecWiersza();
            }

            if (DaneXML("P_7") != "")
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("Nazwa (rodzaj) towaru lub usługi. Pole opcjonalne wyłącznie dla przypadku określonego w art 106j ust. 3 pkt 2 ustawy (faktura korekta)", 50);
                DodajTekst("P_7", "P_7", 44);
                KoniecWiersza();
            }

            if (DaneXML("P_8A") != "")
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("Miara dostarczonych towarów lub zakres wykonanych usług. Pole opcjonalne dla przypadku określonego w art. 106e ust. 5 pkt 3 ustawy", 50);
                DodajTekst("P_8A", "P_8A", 44);
                KoniecWiersza();
            }

            // Quantity is gated on text and printed with DodajTekst. A quantity of "0" passes the
            // non-empty check and shows, whereas a 0 unit price under P_9A is hidden by its
            // decimal gate.
            if (DaneXML("P_8B") != "")
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("Ilość (liczba) dostarczonych towarów lub zakres wykonanych usług. Pole opcjonalne dla przypadku określonego w art. 106e ust. 5 pkt 3 ustawy", 50);
                DodajTekst("P_8B", "P_8B", 44);
                KoniecWiersza();
            }

            // Unit prices, discounts and line values use the nonzero amount gate. A line with no
            // discount therefore shows no P_10 row at all.
            if (Utils.ToDecimal(DaneXML("P_9A")) != 0)
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("Cena jednostkowa towaru lub usługi bez kwoty podatku (cena jednostkowa netto). Pole opcjonalne dla przypadków określonych w art. 106e ust. 2 i 3 oraz ust. 5 pkt 3 ustawy", 50);
                DodajKwota("P_9A", "P_9A", 44);
                KoniecWiersza();
            }

            if (Utils.ToDecimal(DaneXML("P_9B")) != 0)
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("Cena wraz z kwotą podatku (cena jednostkowa brutto), w przypadku zastosowania art. 106e ust. 7 i 8 ustawy", 50);
                DodajKwota("P_9B", "P_9B", 44);
                KoniecWiersza();
            }

            if (Utils.ToDecimal(DaneXML("P_10")) != 0)
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("Kwoty wszelkich opustów lub obniżek cen, w tym w formie rabatu z tytułu wcześniejszej zapłaty, o ile nie zostały one uwzględnione w cenie jednostkowej netto. Pole opcjonalne dla przypadków określonych w art. 106e ust. 2 i 3 oraz ust. 5 pkt 1 ustawy", 50);
                DodajKwota("P_10", "P_10", 44);
                KoniecWiersza();
            }

            // P_11 is the line's net value. The WartoscWierszyFaktur label below refers to this
            // column as the one being totalled.
            if (Utils.ToDecimal(DaneXML("P_11")) != 0)
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("Wartość dostarczonych towarów lub wykonanych usług, objętych transakcją, bez kwoty podatku (wartość sprzedaży netto). Pole opcjonalne dla przypadków określonych w art. 106e ust. 2 i 3 oraz ust. 5 pkt 3 ustawy", 50);
                DodajKwota("P_11", "P_11", 44);
                KoniecWiersza();
            }

            if (Utils.ToDecimal(DaneXML("P_11A")) != 0)
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("Wartość sprzedaży brutto, w przypadku zastosowania art. 106e ust. 7 i 8 ustawy", 50);
                DodajKwota("P_11A", "P_11A", 44);
                KoniecWiersza();
            }

            // The tax rate is treated as text, so a rate of "0" or a non-numeric code prints as
            // long as it is non-empty. It is never passed through Utils.ToDecimal.
            if (DaneXML("P_12") != "")
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("Stawka podatku. Pole opcjonalne dla przypadków określonych w art. 106e ust. 2, 3, 4 pkt 3 i ust. 5 pkt 3 ustawy", 50);
                DodajTekst("P_12", "P_12", 44);
                KoniecWiersza();
            }

            if (DaneXML("P_12_XII") != "")
            {
                PoczatekWiersza();
                DodajWypelnienie(6, "");
                DodajOpis("Stawka podatku od wartości dodanej w przypadku procedur szczególnych, o których mowa w dziale XII w rozdziałach 6a, 7 i 9 ustawy VAT", 50);
                DodajTekst("P_12_XII", "P_12_XII", 44);
                KoniecWiersza();
            }

            // This closes the section of one line pass, keeping opens and closes paired for each
            // FakturaWiersz iteration.
            KoniecSekcji(true);
        }

        // The line totals section opens after the line loop ends and is printed once. It mirrors
        // the invoice totals section in layout and gating.
        PoczatekSekcji("Sumy kontrolne dla wierszy faktur", "", "");

        // The line count uses the decimal gate and DodajKwota, so with no lines its row is
        // omitted.
        if (Utils.ToDecimal(DaneXML("LiczbaWierszyFaktur")) != 0)
        {
            PoczatekWiersza();
            DodajWypelnienie(6, "");
            DodajOpis("Liczba wierszy faktur, w okresie którego dotyczy JPK_FA", 50);
            DodajKwota("LiczbaWierszyFaktur", "LiczbaWierszyFaktur", 44);
            KoniecWiersza();
        }

        // The stored total is printed as given. The P_11 values shown in the line sections are not
        // summed here for comparison.
        if (Utils.ToDecimal(DaneXML("WartoscWierszyFaktur")) != 0)
        {
            PoczatekWiersza();
            DodajWypelnienie(6, "");
            DodajOpis("Łączna wartość kolumny P_11 tabeli FakturaWiersz w okresie, którego dotyczy JPK_FA", 50);
            DodajKwota("WartoscWierszyFaktur", "WartoscWierszyFaktur", 44);
            KoniecWiersza();
        }

        // This is the last call in the method. Every PoczatekSekcji above has a matching
        // KoniecSekcji, so no section is left open when Wydruk returns.
        KoniecSekcji(true);
    }
}
