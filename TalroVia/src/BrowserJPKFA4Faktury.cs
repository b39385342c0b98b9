/*
 * Builds the invoice-header grid of a JPK_FA editor and fills it from stored documents. The user
 * picks documents through a document browser, and DodajDokument receives their ids. It reads the
 * headers (NAGLOWEK) and VAT summaries (ZESTAWIENIE_VAT) in one query each and maps every header
 * to one row of this list. It then reads the item rows (POZYCJA) into the separate items browser
 * held in the wiersze field. Finally it asks the JPK_FA_4 editor to recompute its totals, which
 * the insert, update and delete hooks also do. The column names declared in Create are the keys
 * that DodajDokument writes to, so the two must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Galnevex;
using Galnevex.Library;
using TalroVia;
using TalroVia.Faktura;
using static TalroVia.Faktura.Dokument;

namespace TalroVia
{

    /// <summary>
    /// Read-only list of invoice headers, one row per loaded document, owned by a JPK_FA_4 editor
    /// and paired with an items list that receives the same documents' positions.
    /// </summary>
    public class BrowserJPKFA4Faktury : ListaFormularza
    {
        /// <summary>
        /// Items list whose DataTable gets one row per document position in DodajDokument; set once
        /// in the constructor and shared with the caller that created it.
        /// </summary>
        private BrowserJPKFA4Wiersze wiersze;

        /// <summary>
        /// Both lists must be created for the same editor, because loading and the after-edit hooks
        /// cast Edytor to JPK_FA_4 to recompute totals covering both grids.
        /// </summary>
        public BrowserJPKFA4Faktury(EdytorFormularzy edytor, BrowserJPKFA4Wiersze wiersze) : base(edytor)
        {
            // Kept so DodajDokument can add position rows to the other grid in the same pass that
            // adds the header rows.
            this.wiersze = wiersze;
        }

        /// <summary>
        /// Defines the table name, the columns, the load option, the visible set and the sum, then
        /// lets the base class build the grid from them; base.Create is called last so it sees
        /// every setting.
        /// </summary>
        protected override void Create()
        {
            this.TableName = "Faktura";
            // The first argument is the caption shown to the user (field code plus its legal
            // description); the second is the DataTable column name that DodajDokument assigns to,
            // so renaming one requires renaming the other.
            AddColumn("KodWaluty: Trzyliterowy kod waluty (ISO-4217), w której faktura, zamówienie lub umowa zostały wystawione", "KodWaluty", GridColumnType.Text);
            // Date columns are filled with Utils.ToDateString output rather than raw database
            // values.
            AddColumn("P_1: Data wystawienia", "P_1", GridColumnType.DateTime);
            AddColumn("P_2A: Kolejny numer faktury, nadany w ramach jednej lub więcej serii, który w sposób jednoznaczny indentyfikuje fakturę", "P_2A", GridColumnType.Text);
            AddColumn("P_3A: Imię i nazwisko lub nazwa nabywcy towarów lub usług. Pole opcjonalne dla przypadku określonego w art. 106e ust. 5 pkt 3 ustawy", "P_3A", GridColumnType.Memo);
            AddColumn("P_3B: Adres nabywcy. Pole opcjonalne dla przypadków określonych w art. 106e ust. 5 pkt 3 ustawy oraz w § 3 pkt 2 i 4 rozporządzenia Ministra Finansów z dnia 3 grudnia 2013 r. w sprawie wystawiania faktur (Dz. U. z 2013 r., poz. 1485), a także § 3 pkt 2 i 4  rozporządzenia Ministra Finansów z dnia 29 października 2021 r. w sprawie wystawiania faktur (Dz. U. z 2021 r., poz. 1979)", "P_3B", GridColumnType.Memo);
            AddColumn("P_3C: Imię i nazwisko lub nazwa sprzedawcy towarów lub usług", "P_3C", GridColumnType.Memo);
            AddColumn("P_3D: Adres sprzedawcy", "P_3D", GridColumnType.Memo);
            AddColumn("P_4A: Kod (prefiks) podatnika VAT UE dla przypadków określonych w art. 97 ust. 10 pkt 2 i 3 ustawy oraz w przypadku, o którym mowa w art. 136 ust. 1 pkt 3 ustawy", "P_4A", GridColumnType.Text);
            AddColumn("P_4B: Numer, za pomocą którego podatnik jest zidentyfikowany na potrzeby podatku, z zastrzeżeniem pkt 24 lit. a ustawy. Pole opcjonalne dla przypadku określonego w art. 106e ust. 4 pkt 2 ustawy. W przypadku faktur wystawianych w procedurze uproszczonej przez drugiego w kolejności podatnika, o którym mowa w art. 135 ust. 1 pkt 4 lit. b i c oraz ust. 2 ustawy, numer, o którym mowa w art. 136 ust. 1 pkt 3 ustawy", "P_4B", GridColumnType.Text);
            AddColumn("P_5A: Kod (prefiks) nabywcy VAT UE, o którym mowa w art. 106e ust. 1 pkt 24 ustawy oraz w przypadku, o którym mowa w art. 136 ust. 1 pkt 4 ustawy", "P_5A", GridColumnType.Text);
            AddColumn("P_5B: Numer, za pomocą którego nabywca towarów lub usług jest identyfikowany dla podatku lub podatku od wartości dodanej, pod którym otrzymał on towary lub usługi, z zastrzeżeniem art. 106e ust. 1 pkt 24 lit. b ustawy. Pole opcjonalne dla przypadku określonego w art. 106e ust. 5 pkt 2 ustawy. W przypadku faktur wystawianych w procedurze uproszczonej przez drugiego w kolejności podatnika, o którym mowa w art. 135 ust. 1 pkt 4 lit. b i c oraz ust. 2 ustawy, numer, o którym mowa w art. 136 ust. 1 pkt 4 ustawy", "P_5B", GridColumnType.Text);
            AddColumn("P_6: Data dokonania lub zakończenia dostawy towarów lub wykonania usługi lub data otrzymania zapłaty, o której mowa w art. 106b ust. 1 pkt 4, o ile taka data jest określona i różni się od daty wystawienia faktury", "P_6", GridColumnType.DateTime);
            // The P_13_x columns hold net sums per rate group and the P_14_x columns the matching
            // tax; the W variants hold the tax converted to PLN and are filled only for documents
            // that Walutowy reports as foreign-currency.
            AddColumn("P_13_1: Suma wartości sprzedaży netto ze stawką podstawową - aktualnie 23% albo 22%. W przypadku faktur zaliczkowych, kwota zaliczki netto. W przypadku faktur korygujących, kwota różnicy, o której mowa w art. 106j ust. 2 pkt 5 ustawy", "P_13_1", GridColumnType.Money);
            AddColumn("P_14_1: Kwota podatku od sumy wartości sprzedaży netto ze stawką podstawową - aktualnie 23% albo 22%. W przypadku faktur zaliczkowych, kwota podatku wyliczona według wzoru, o którym mowa w art. 106f ust. 1 pkt 3 ustawy. W przypadku faktur korygujących, kwota różnicy, o której mowa w art. 106j ust. 2 pkt 5 ustawy", "P_14_1", GridColumnType.Money);
            AddColumn("P_14_1W: W przypadku gdy faktura jest wystawiona w walucie obcej, kwota podatku od sumy wartości sprzedaży netto ze stawką podstawową, przeliczona zgodnie z art. 31a w związku z art. 106e ust. 11 ustawy - aktualnie 23% albo 22%. W przypadku faktur zaliczkowych, kwota podatku wyliczona według wzoru, o którym mowa w art. 106f ust. 1 pkt 3 ustawy. W przypadku faktur korygujących, kwota różnicy, o której mowa w art. 106j ust. 2 pkt 5 ustawy. Pola opcjonalne dla przypadków określonych w art. 106e ust. 2 i 3 oraz ust. 4 pkt 1, a także ust. 4 pkt 3 i ust. 5 pkt 1-3 ustawy", "P_14_1W", GridColumnType.Money);
            AddColumn("P_13_2: Suma wartości sprzedaży netto ze stawką obniżoną pierwszą - aktualnie 8 % albo 7%. W przypadku faktur zaliczkowych, kwota zaliczki netto. W przypadku faktur korygujących, kwota różnicy, o której mowa w art. 106j ust. 2 pkt 5 ustawy", "P_13_2", GridColumnType.Money);
            AddColumn("P_14_2: Kwota podatku od sumy wartości sprzedaży netto ze stawką obniżoną pierwszą - aktualnie 8% albo 7%. W przypadku faktur zaliczkowych, kwota podatku wyliczona według wzoru, o którym mowa w art. 106f ust. 1 pkt 3 ustawy. W przypadku faktur korygujących, kwota różnicy, o której mowa w art. 106j ust. 2 pkt 5 ustawy", "P_14_2", GridColumnType.Money);
            AddColumn("P_14_2W: W przypadku gdy faktura jest wystawiona w walucie obcej, kwota podatku od sumy wartości sprzedaży netto ze stawką obniżoną, przeliczona zgodnie z art. 31a w związku z art. 106e ust. 11 ustawy - aktualnie 8% albo 7%. W przypadku faktur zaliczkowych, kwota podatku wyliczona według wzoru, o którym mowa w art. 106f ust. 1 pkt 3 ustawy. W przypadku faktur korygujących, kwota różnicy, o której mowa w art. 106j ust. 2 pkt 5 ustawy. Pola opcjonalne dla przypadków określonych w art. 106e ust. 2 i 3 oraz ust. 4 pkt 1, a także ust. 4 pkt 3 i ust. 5 pkt 1-3 ustawy", "P_14_2W", GridColumnType.Money);
            AddColumn("P_13_3: Suma wartości sprzedaży netto ze stawką obniżoną drugą - aktualnie 5%. W przypadku faktur zaliczkowych, kwota zaliczki netto. W przypadku faktur korygujących, kwota różnicy, o której mowa w art. 106j ust. 2 pkt 5 ustawy", "P_13_3", GridColumnType.Money);
            AddColumn("P_14_3: Kwota podatku od sumy wartości sprzedaży netto ze stawką obniżoną drugą - aktualnie 5%. W przypadku faktur zaliczkowych, kwota podatku wyliczona według wzoru, o którym mowa w art. 106f ust. 1 pkt 3 ustawy. W przypadku faktur korygujących, kwota różnicy, o której mowa w art. 106j ust. 2 pkt 5 ustawy", "P_14_3", GridColumnType.Money);
            AddColumn("P_14_3W: W przypadku gdy faktura jest wystawiona w walucie obcej, kwota podatku od sumy wartości sprzedaży netto ze stawką obniżoną drugą, przeliczona zgodnie z art. 31a w związku z art. 106e ust. 11 ustawy - aktualnie 5%. W przypadku faktur zaliczkowych, kwota podatku wyliczona według wzoru, o którym mowa w art. 106f ust. 1 pkt 3 ustawy. W przypadku faktur korygujących, kwota różnicy, o której mowa w art. 106j ust. 2 pkt 5 ustawy", "P_14_3W", GridColumnType.Money);
            AddColumn("P_13_4: Suma wartości sprzedaży netto ze stawką obniżoną trzecią w walucie, w której faktura została wystawiona - procedura odwrotnego obciążenia, dla której podatnikiem jest nabywca zgodnie z art. 17 ust. 1 pkt 7 i 8 ustawy oraz dla stawki podatku w przypadku ryczałtu dla taksówek osobowych. W przypadku faktur zaliczkowych, kwota zaliczki netto. W przypadku faktur korygujących, kwota różnicy, o której mowa w art. 106j ust. 2 pkt 5 ustawy", "P_13_4", GridColumnType.Money);
            AddColumn("P_14_4: Kwota \"0\" dla procedury odwrotnego obciążenia, dla której podatnikiem jest nabywca zgodnie z art. 17 ust. 1 pkt 7 i 8 ustawy oraz kwota podatku od sumy wartości sprzedaży netto dla stawki podatku w walucie, w której faktura została wystawiona w przypadku ryczałtu dla taksówek osobowych. W przypadku faktur zaliczkowych, kwota podatku wyliczona według wzoru, o którym mowa w art. 106f ust. 1 pkt 3 ustawy. W przypadku faktur korygujących, kwota różnicy, o której mowa w art. 106j ust. 2 pkt 5 ustawy", "P_14_4", GridColumnType.Money);
            AddColumn("P_14_4W: W przypadku gdy faktura jest wystawiona w walucie obcej, kwota \"0\" dla procedury odwrotnego obciążenia, dla której podatnikiem jest nabywca zgodnie z art. 17 ust. 1 pkt 7 i 8 ustawy oraz kwota podatku od sumy wartości sprzedaży netto w walucie obcej dla stawki podatku w przypadku ryczałtu dla taksówek osobowych, przeliczona zgodnie z art. 31a w związku z art. 106e ust. 11 ustawy. W przypadku faktur zaliczkowych, kwota podatku wyliczona według wzoru, o którym mowa w art. 106f ust. 1 pkt 3 ustawy. W przypadku faktur korygujących, kwota różnicy, o której mowa w art. 106j ust. 2 pkt 5 ustawy. Pola opcjonalne dla przypadków określonych w art. 106e ust.2 i 3 oraz ust. 4 pkt 1, a także ust. 4 pkt 3 i ust. 5 pkt 3 ustawy", "P_14_4W", GridColumnType.Money);
            AddColumn("P_13_5: Suma wartości sprzedaży netto dla transakcji dostawy towarów oraz świadczenia usług poza terytorium kraju. W przypadku faktur zaliczkowych, kwota zaliczki netto. W przypadku faktur korygujących, kwota różnicy, o której mowa w art. 106j ust. 2 pkt 5 ustawy", "P_13_5", GridColumnType.Money);
            AddColumn("P_14_5: Kwota podatku od wartości dodanej w przypadku procedur szczególnych, o których mowa w dziale XII w rozdziałach 6a, 7 i 9 ustawy", "P_14_5", GridColumnType.Money);
            AddColumn("P_13_6: Suma wartości sprzedaży netto ze stawką 0%. W przypadku faktur zaliczkowych, kwota zaliczki netto. Pole opcjonalne dla przypadków określonych w art. 106e ust. 2 i 3, a także ust. 4 pkt 3 i ust. 5 pkt 1-3 ustawy. W przypadku faktur korygujących, kwota różnicy, o której mowa w art. 106j ust. 2 pkt 5 ustawy", "P_13_6", GridColumnType.Money);
            AddColumn("P_13_7: Suma wartości sprzedaży zwolnionej. W przypadku faktur zaliczkowych, kwota zaliczki netto. Pola opcjonalne dla przypadków określonych w art. 106e ust. 2 i 3, a także ust. 4 pkt 3 i ust. 5 pkt 1-3 ustawy. W przypadku faktur korygujących, kwota różnicy, o której mowa w art. 106j ust. 2 pkt 5 ustawy", "P_13_7", GridColumnType.Money);
            // P_15 is summed at the bottom of the grid by the AddSum call below.
            AddColumn("P_15: Kwota należności ogółem. W przypadku faktur zaliczkowych kwota zapłaty dokumentowana fakturą. W przypadku faktur, o których mowa w art. 106f ust. 3 ustawy kwota pozostała do zapłaty. W przypadku faktur korygujących korekta kwoty wynikającej z faktury korygowanej. W przypadku, o którym mowa w art. 106j ust. 3 ustawy korekta kwot wynikających z faktur korygowanych", "P_15", GridColumnType.Money);
            // The Boolean columns from here on receive a bool computed in DodajDokument, or a
            // database value copied as is for P_18A.
            AddColumn("P_16: W przypadku dostawy towarów lub świadczenia usług, w odniesieniu do których obowiązek podatkowy powstaje zgodnie z art. 19a ust. 5 pkt 1 lub art. 21 ust. 1 - wyrazy \"metoda kasowa\", należy podać wartość \"true\"; w przeciwnym przypadku - wartość \"false\"", "P_16", GridColumnType.Boolean);
            AddColumn("P_17: W przypadku faktur, o których mowa w art. 106d ust. 1 - wyraz \"samofakturowanie\", należy podać wartość \"true\"; w przeciwnym przypadku - wartość \"false\"", "P_17", GridColumnType.Boolean);
            AddColumn("P_18: W przypadku dostawy towarów lub wykonania usługi, dla których obowiązanym do rozliczenia podatku od wartości dodanej lub podatku o podobnym charakterze jest nabywca towaru lub usługi - wyrazy \"odwrotne obciążenie\", należy podać wartość \"true\", w przeciwnym przypadku - wartość \"false\"", "P_18", GridColumnType.Boolean);
            AddColumn("P_18A: W przypadku faktur, w których kwota należności ogółem przekracza kwotę 15 000 zł lub jej równowartość wyrażoną w walucie obcej, obejmujących dokonaną na rzecz podatnika dostawę towarów lub świadczenie usług, o których mowa w załączniku nr 15 do ustawy - wyrazy \"mechanizm podzielonej płatności\", przy czym do przeliczania na złote kwot wyrażonych w walucie obcej stosuje się zasady przeliczania kwot stosowane w celu określenia podstawy opodatkowania; należy podać wartość \"true\", w przeciwnym przypadku - wartość \"false\"", "P_18A", GridColumnType.Boolean);
            AddColumn("P_19: W przypadku dostawy towarów lub świadczenia usług zwolnionych od podatku na podstawie art. 43 ust. 1, art. 113 ust. 1 i 9 albo przepisów wydanych na podstawie art. 82 ust. 3 należy podać wartość \"true\", w przeciwnym przypadku - wartość \"false\"", "P_19", GridColumnType.Boolean);
            AddColumn("P_19A: Jeśli pole P_19 równa się \"true\" - należy wskazać przepis ustawy albo aktu wydanego na podstawie ustawy, na podstawie którego podatnik stosuje zwolnienie od podatku", "P_19A", GridColumnType.Text);
            AddColumn("P_19B: Jeśli pole P_19 równa się \"true\" - należy wskazać przepis dyrektywy 2006/112/WE, który zwalnia od podatku taką dostawę towarów lub takie świadczenie usług", "P_19B", GridColumnType.Text);
            AddColumn("P_19C: Jeśli pole P_19 równa się \"true\" - należy wskazać inną podstawę prawną wskazującą na to, że dostawa towarów lub świadczenie usług korzysta ze zwolnienia", "P_19C", GridColumnType.Text);
            AddColumn("P_20: W przypadku, o którym mowa w art. 106c ustawy należy podać wartość \"true\", w przeciwnym przypadku - wartość \"false\"", "P_20", GridColumnType.Boolean);
            AddColumn("P_20A: Jeśli pole P_20 równa się \"true\" - należy podać nazwę organu egzekucyjnego lub imię i nazwisko komornika sądowego", "P_20A", GridColumnType.Text);
            AddColumn("P_20B: Jeśli pole P_20 równa się \"true\" - należy podać adres organu egzekucyjnego lub komornika sądowego", "P_20B", GridColumnType.Text);
            AddColumn("P_21: W przypadku faktur wystawianych w imieniu i na rzecz podatnika przez jego przedstawiciela podatkowego należy podać wartość \"true\", w przeciwnym przypadku - wartość \"false\"", "P_21", GridColumnType.Boolean);
            AddColumn("P_21A: Jeśli pole P_21 równa się \"true\" - należy podać nazwę lub imię i nazwisko przedstawiciela podatkowego", "P_21A", GridColumnType.Text);
            AddColumn("P_21B: Jeśli pole P_21 równa się \"true\" - należy podać adres przedstawiciela podatkowego", "P_21B", GridColumnType.Text);
            AddColumn("P_21C: Jeśli pole P_21 równa się \"true\" - należy podać numer przedstawiciela podatkowego, za pomocą którego jest on zidentyfikowany na potrzeby podatku", "P_21C", GridColumnType.Text);
            AddColumn("P_22: W przypadku gdy przedmiotem wewnątrzwspólnotowej dostawy są nowe środki transportu należy podać wartość \"true\", w przeciwnym przypadku - wartość \"false\"", "P_22", GridColumnType.Boolean);
            AddColumn("P_22A: Jeśli pole P_22 równa się \"true\" - należy podać datę dopuszczenia nowego środka transportu do użytku", "P_22A", GridColumnType.DateTime);
            AddColumn("P_22B: Jeśli pole P_22 równa się \"true\" a dostawa dotyczy pojazdów lądowych, o których mowa w art. 2 pkt 10 lit. a ustawy - należy podać przebieg pojazdu", "P_22B", GridColumnType.Text);
            AddColumn("P_22C: Jeśli pole P_22 równa się \"true\" a dostawa dotyczy jednostek pływających, o których mowa w art. 2 pkt 10 lit. b ustawy, oraz statków powietrznych, o których mowa w art. 2 pkt 10 lit. c ustawy, należy podać liczbę godzin roboczych używania nowego środka transportu", "P_22C", GridColumnType.Text);
            AddColumn("P_23: W przypadku faktur wystawianych w procedurze uproszczonej przez drugiego w kolejności podatnika, o którym mowa w art. 135 ust. 1 pkt 4 lit. b i c oraz ust. 2, zawierającej adnotację, o której mowa w art. 136 ust. 1 pkt 1 i stwierdzenie, o którym mowa w art. 136 ust. 1 pkt 2 ustawy należy podać wartość \"true\", w przeciwnym przypadku - wartość \"false\"", "P_23", GridColumnType.Boolean);
            AddColumn("P_106E_2: W przypadku świadczenia usług turystyki, dla których podstawę opodatkowania stanowi zgodnie z art. 119 ust. 1 kwota marży, faktura - w zakresie danych określonych w ust. 1 pkt 1-17 - powinna zawierać wyłącznie dane określone w ust. 1 pkt 1-8 i 15-17, a także wyrazy \"procedura marży dla biur podróży\", należy podać wartość \"true\", w przeciwnym przypadku - wartość \"false\"", "P_106E_2", GridColumnType.Boolean);
            AddColumn("P_106E_3: W przypadku dostawy towarów używanych, dzieł sztuki, przedmiotów kolekcjonerskich i antyków, dla których podstawę opodatkowania stanowi zgodnie z art. 120 ust. 4 i 5 marża, należy podać wartość \"true\", w przeciwnym przypadku - wartość \"false\"", "P_106E_3", GridColumnType.Boolean);
            AddColumn("P_106E_3A: Jeżeli pole P_106E_3 równa się \"true\", należy podać wyrazy: \"procedura marży - towary używane\" lub \"procedura marży - dzieła sztuki\" lub \"procedura marży - przedmioty kolekcjonerskie i antyki\"", "P_106E_3A", GridColumnType.Text);
            // The last five columns are not P_ fields. RodzajFaktury receives "KOREKTA", "VAT" or
            // "ZAL", and the correction columns are filled only for correction documents.
            AddColumn("RodzajFaktury: Rodzaj faktury", "RodzajFaktury", GridColumnType.Text);
            AddColumn("PrzyczynaKorekty: Przyczyna korekty dla faktur korygujących", "PrzyczynaKorekty", GridColumnType.Text);
            AddColumn("NrFaKorygowanej: Numer faktury korygowanej", "NrFaKorygowanej", GridColumnType.Text);
            AddColumn("OkresFaKorygowanej: Dla faktury korygującej - okres, do którego odnosi się udzielany opust lub obniżka, w przypadku gdy podatnik udziela opustu lub obniżki ceny w odniesieniu do wszystkich dostaw towarów lub usług dokonanych lub świadczonych na rzecz jednego odbiorcy w danym okresie", "OkresFaKorygowanej", GridColumnType.DateTime);
            AddColumn("NrFaZaliczkowej: Dla faktury, o której mowa w art. 106f ust. 3 i 4 ustawy - numery poprzednich faktur zaliczkowych", "NrFaZaliczkowej", GridColumnType.Text);
            // Adds the Wczytaj button, also bound to Ctrl+D, which runs WybierzDokument to pick
            // documents and load them.
            AddOption(WybierzDokument, "Wczytaj", "dokumenty.png", "Wczytaj dokumenty...", "Control,D", "Kliknij, aby wczytać dokumenty...", false);
            // Only these eight columns are shown at first; every other column still exists in the
            // table and is filled on load.
            SetDefaultVisible("KodWaluty, P_1, P_2A, P_3A, P_3B, P_5B, P_6, P_15");
            // Shows a total of P_15 (amount due) over all rows, labelled in zł.
            AddSum("Wartość faktur", "P_15", "zł", "");
            IsPrint = false;
            // Rows are not edited in the grid; their content comes only from DodajDokument.
            IsReadOnly = true;
            base.Create();
        }

        /// <summary>
        /// Loads the documents whose header ids arrive as a comma-separated string, adds one header
        /// row here and one items row per position in wiersze, then recomputes the editor's totals.
        /// </summary>
        public void DodajDokument(string ids)
        {
            // A null or empty string returns at once, with no query and no recomputation of
            // totals.
            if (string.IsNullOrEmpty(ids))
                return;
            // Each comma-separated token is trimmed and kept only if it parses as a long, and is
            // then re-rendered from that number. For example, "12, x ,7" becomes the list 12 and
            // 7, and the token "x" is dropped.
            List<string> identyfikatory = new List<string>();
            foreach (string id in ids.Split(','))
                if (long.TryParse(id.Trim(), out long liczba))
                    identyfikatory.Add(liczba.ToString());
            // When no token parses, the method returns before any query is made.
            if (identyfikatory.Count == 0)
                return;
            // The rebuilt list contains only integer text and is spliced into every IN clause
            // below.
            ids = string.Join(",", identyfikatory);
            // Headers are ordered by issue date and then id, so new rows appear in chronological
            // order within one load; an id listed twice still matches its header only once in the
            // IN query.
            DataTable dokumenty = DataBase.Select("*", "NAGLOWEK", "ID_NAGLOWEK IN (" + ids + ")", "DATA_WYSTAWIENIA, ID_NAGLOWEK");
            // VAT summary rows for all selected headers are read once here and then filtered in
            // memory per header by SumaStawekVAT, instead of querying once per rate.
            DataTable zestawienieVAT = DataBase.Select("*", "ZESTAWIENIE_VAT", "ID_NAGLOWEK IN (" + ids + ")");
            foreach (DataRow dokument in dokumenty.Rows)
            {
                // The row comes from this list's table, so it carries exactly the columns declared
                // in Create.
                DataRow dane = DataTable.NewRow();
                dane["KodWaluty"] = dokument["WALUTA_IDENTYFIKATOR"];
                dane["P_1"] = Utils.ToDateString(dokument["DATA_WYSTAWIENIA"]);
                dane["P_2A"] = dokument["NUMER"];
                dane["P_3A"] = dokument["PLATNIK_NAZWA"];
                // The buyer address is composed as "address, postcode town"; a missing part leaves
                // its separator in place.
                dane["P_3B"] = dokument["PLATNIK_ADRES"]?.ToString() + ", " + dokument["PLATNIK_KOD"]?.ToString() + " " + dokument["PLATNIK_MIEJSCOWOSC"]?.ToString();
                // Seller name and address come from the DaneFirmy settings, not from the document,
                // so they are the same on every row.
                dane["P_3C"] = Settings.ReadString("DaneFirmy", "NazwaFirmy", "");
                dane["P_3D"] = Settings.ReadString("DaneFirmy", "Adres", "") + ", " + Settings.ReadString("DaneFirmy", "Kod", "") + " " + Settings.ReadString("DaneFirmy", "Miejscowosc", "");
                // Seller and buyer tax numbers are filled only for sales documents; for other
                // documents P_4A, P_4B, P_5A and P_5B stay unset.
                if (Dokument.Sprzedaz(dokument["ID_DOKUMENT"]))
                {
                    // When GetCountry finds a country in the company NIP and it is an EU country,
                    // the code goes to P_4A and only the digits go to P_4B; otherwise P_4B keeps
                    // letters and digits and P_4A stays unset.
                    string country = Utils.GetCountry(Settings.ReadString("DaneFirmy", "NIP", ""));
                    if (country != "" && Utils.IsUECountry(country))
                    {
                        dane["P_4A"] = country;
                        dane["P_4B"] = Utils.OnlyNumbers(Settings.ReadString("DaneFirmy", "NIP", ""));
                    }
                    else
                        dane["P_4B"] = Utils.OnlyNumbersAndLetters(Settings.ReadString("DaneFirmy", "NIP", ""));
                    // A non-empty buyer PESEL takes precedence over the NIP and is stored as
                    // digits only, with P_5A left unset.
                    if (Utils.ToString(dokument["PLATNIK_PESEL"]) != "")
                        dane["P_5B"] = Utils.OnlyNumbers(dokument["PLATNIK_PESEL"].ToString());
                    else
                    {
                        // For an EU buyer, the detected country text is removed from the NIP
                        // before the remaining letters and digits go to P_5B, and the country goes
                        // to P_5A.
                        country = Utils.GetCountry(dokument["PLATNIK_NIP"].ToString());
                        if (country != "" && Utils.IsUECountry(country))
                        {
                            dane["P_5A"] = country;
                            dane["P_5B"] = Utils.OnlyNumbersAndLetters(dokument["PLATNIK_NIP"].ToString().Replace(country, ""));
                        }
                        else
                            dane["P_5B"] = Utils.OnlyNumbersAndLetters(dokument["PLATNIK_NIP"].ToString());
                    }
                }
                dane["P_6"] = Utils.ToDateString(dokument["DATA_SPRZEDAZY"]);
                // Sums the net (P_13_1) and tax (P_14_1) of this header's summary rows whose
                // identifier is one of the listed spellings and whose rate equals 23; a header
                // with no such row gets 0.
                dane["P_13_1"] = SumaStawekVAT(zestawienieVAT, Utils.ToLong(dokument["ID_NAGLOWEK"]), "WARTOSC_NETTO", new string[] { "23", "23%", "23 %" }, 23);
                dane["P_14_1"] = SumaStawekVAT(zestawienieVAT, Utils.ToLong(dokument["ID_NAGLOWEK"]), "WARTOSC_VAT", new string[] { "23", "23%", "23 %" }, 23);
                // For foreign-currency documents the PLN-converted tax column WARTOSC_VAT_PLN is
                // summed; otherwise the field is set to 0.
                if (Walutowy(dokument["ID_DOKUMENT"]))
                    dane["P_14_1W"] = SumaStawekVAT(zestawienieVAT, Utils.ToLong(dokument["ID_NAGLOWEK"]), "WARTOSC_VAT_PLN", new string[] { "23", "23%", "23 %" }, 23);
                else
                    dane["P_14_1W"] = 0;
                // The same three-field pattern repeated for the rate group stored with rate 8.
                dane["P_13_2"] = SumaStawekVAT(zestawienieVAT, Utils.ToLong(dokument["ID_NAGLOWEK"]), "WARTOSC_NETTO", new string[] { "8", "8%", "8 %" }, 8);
                dane["P_14_2"] = SumaStawekVAT(zestawienieVAT, Utils.ToLong(dokument["ID_NAGLOWEK"]), "WARTOSC_VAT", new string[] { "8", "8%", "8 %" }, 8);
                if (Walutowy(dokument["ID_DOKUMENT"]))
                    dane["P_14_2W"] = SumaStawekVAT(zestawienieVAT, Utils.ToLong(dokument["ID_NAGLOWEK"]), "WARTOSC_VAT_PLN", new string[] { "8", "8%", "8 %" }, 8);
                else
                    dane["P_14_2W"] = 0;
                // The same pattern again for the rate group stored with rate 5.
                dane["P_13_3"] = SumaStawekVAT(zestawienieVAT, Utils.ToLong(dokument["ID_NAGLOWEK"]), "WARTOSC_NETTO", new string[] { "5", "5%", "5 %" }, 5);
                dane["P_14_3"] = SumaStawekVAT(zestawienieVAT, Utils.ToLong(dokument["ID_NAGLOWEK"]), "WARTOSC_VAT", new string[] { "5", "5%", "5 %" }, 5);
                if (Walutowy(dokument["ID_DOKUMENT"]))
                    dane["P_14_3W"] = SumaStawekVAT(zestawienieVAT, Utils.ToLong(dokument["ID_NAGLOWEK"]), "WARTOSC_VAT_PLN", new string[] { "5", "5%", "5 %" }, 5);
                else
                    dane["P_14_3W"] = 0;
                // P_13_4, P_14_4 and P_14_4W are always set to zero here and are not computed from
                // the VAT summary.
                dane["P_13_4"] = 0.0;
                dane["P_14_4"] = 0.0;
                if (Walutowy(dokument["ID_DOKUMENT"]))
                    dane["P_14_4W"] = 0.0;
                else
                    dane["P_14_4W"] = 0;
                // Summary rows with one of these identifier spellings and a stored rate of zero
                // contribute their gross value to P_13_5.
                dane["P_13_5"] = SumaStawekVAT(zestawienieVAT, Utils.ToLong(dokument["ID_NAGLOWEK"]), "WARTOSC_BRUTTO", new string[] { "np", "np.", "n.p.", "np I", "NP I", "np i", "np ii" }, decimal.Zero);
                // For OSS documents P_14_5 takes the header's total VAT; for other documents the
                // column is left unset.
                if (Utils.ToBool(dokument["VAT_OSS"]))
                    dane["P_14_5"] = dokument["SUMA_VAT"];
                // P_13_6 (zero-rate spellings) and P_13_7 (exempt spellings) also sum gross values
                // and also require a stored rate of zero.
                dane["P_13_6"] = SumaStawekVAT(zestawienieVAT, Utils.ToLong(dokument["ID_NAGLOWEK"]), "WARTOSC_BRUTTO", new string[] { "0", "0%", "0 %", "0 KR", "0 kr", "0% kraj", "0 EXP", "0 exp", "0% exp", "0 WDT", "0 wdt", "0% wdt" }, decimal.Zero);
                dane["P_13_7"] = SumaStawekVAT(zestawienieVAT, Utils.ToLong(dokument["ID_NAGLOWEK"]), "WARTOSC_BRUTTO", new string[] { "zw", "zw", "zw." }, decimal.Zero);
                // Amount due is copied from the header as is; this is the column summed in the
                // footer.
                dane["P_15"] = dokument["DO_ZAPLATY"];
                // True only when the document is a sale and the MetodaKasowa setting is on.
                dane["P_16"] = Dokument.Sprzedaz(dokument["ID_DOKUMENT"]) && Settings.ReadBool("DaneFirmy", "MetodaKasowa", false);
                // P_17, P_19, P_20, P_22 and P_23 are never derived from the document here; every
                // row gets false, and the P_19 texts get empty strings.
                dane["P_17"] = false;
                dane["P_18"] = Dokument.OdwrotneObciazenie(dokument["ID_DOKUMENT"]);
                // Copied directly from the header, so a database null reaches the Boolean column
                // unchanged.
                dane["P_18A"] = dokument["SPLIT_PAYMENT"];
                dane["P_19"] = false;
                dane["P_19A"] = "";
                dane["P_19B"] = "";
                dane["P_19C"] = "";
                dane["P_20"] = false;
                // A non-empty issuer name in the Wystawca settings marks every loaded invoice as
                // issued by a representative and fills P_21A to P_21C from that section, keeping
                // only the digits of its NIP.
                if (Settings.ReadString("Wystawca", "NazwaFirmy", "") != "")
                {
                    dane["P_21"] = true;
                    dane["P_21A"] = Settings.ReadString("Wystawca", "NazwaFirmy", "");
                    dane["P_21B"] = Settings.ReadString("Wystawca", "Adres", "") + ", " + Settings.ReadString("Wystawca", "Kod", "") + " " + Settings.ReadString("Wystawca", "Miejscowosc", "");
                    dane["P_21C"] = Utils.OnlyNumbers(Settings.ReadString("Wystawca", "NIP", ""));
                }
                else
                    dane["P_21"] = false;
                dane["P_22"] = false;
                dane["P_23"] = false;
                // For margin documents the StopkaMarza setting chooses the flags. Value 1 sets
                // P_106E_2; values above 1 set P_106E_3, and 2, 3 and 4 pick the P_106E_3A text.
                // For example, 3 gives P_106E_2 false, P_106E_3 true and "procedura marży - dzieła
                // sztuki". A value the switch does not match leaves P_106E_3A unset.
                if (Dokument.Marza(dokument["ID_DOKUMENT"]))
                {
                    dane["P_106E_2"] = Settings.ReadInt("Wydruk", "StopkaMarza", 1) == 1;
                    dane["P_106E_3"] = Settings.ReadInt("Wydruk", "StopkaMarza", 1) > 1;
                    switch (Settings.ReadInt("Wydruk", "StopkaMarza", 0))
                    {
                        case 1:
                            dane["P_106E_3A"] = "";
                            break;
                        case 2:
                            dane["P_106E_3A"] = "procedura marży - towary używane";
                            break;
                        case 3:
                            dane["P_106E_3A"] = "procedura marży - dzieła sztuki";
                            break;
                        case 4:
                            dane["P_106E_3A"] = "procedura marży - przedmioty kolekcjonerskie i antyki";
                            break;
                    }
                }
                else
                {
                    // Non-margin documents get both margin flags false, and P_106E_3A stays unset.
                    dane["P_106E_2"] = false;
                    dane["P_106E_3"] = false;
                }
                // The order of checks matters. A correction is always "KOREKTA". A document
                // without a VAT summary is "VAT" before the advance check runs. Only documents
                // with a summary can become "ZAL". Everything else is "VAT".
                if (Dokument.Korekta(dokument["ID_DOKUMENT"]))
                    dane["RodzajFaktury"] = "KOREKTA";
                else if (!Dokument.JestZestawienieVAT(dokument["ID_DOKUMENT"]))
                    dane["RodzajFaktury"] = "VAT";
                else if (Dokument.Zaliczka(dokument["ID_DOKUMENT"]))
                    dane["RodzajFaktury"] = "ZAL";
                else
                    dane["RodzajFaktury"] = "VAT";
                // The correction reason is copied for every document; NrFaKorygowanej and
                // OkresFaKorygowanej are set only for corrections.
                dane["PrzyczynaKorekty"] = dokument["POWOD_KOREKTY"];
                if (Dokument.Korekta(dokument["ID_DOKUMENT"]))
                {
                    dane["NrFaKorygowanej"] = dokument["NUMER_KOREKTY"];
                    dane["OkresFaKorygowanej"] = dokument["DATA_KOREKTY"];
                }

                // The row is added immediately, so the header rows exist before any item rows are
                // added to wiersze.
                DataTable.Rows.Add(dane);
            }

            // Reads every position of the selected headers joined to its header, ordered by sale
            // date and then LP. POMNOZNIK is the product of the position and header multipliers
            // and scales the quantity and amounts below. After this loop the editor's totals are
            // recomputed, covering both grids.
            DataTable pozycje = DataBase.Select("P.*, N.*, P.MNOZNIK * N.MNOZNIK AS POMNOZNIK", "POZYCJA P LEFT OUTER JOIN NAGLOWEK N ON P.ID_NAGLOWEK = N.ID_NAGLOWEK", "N.ID_NAGLOWEK IN (" + ids + ")", "N.DATA_SPRZEDAZY, P.LP");
            foreach (DataRow pozycja in pozycje.Rows)
            {
                // Position rows go to the items list, not to this one, and are tied to their
                // invoice through P_2B, which holds the same header NUMER as P_2A.
                DataRow dane = wiersze.DataTable.NewRow();
                dane["P_2B"] = pozycja["NUMER"];
                dane["P_7"] = pozycja["NAZWA"];
                dane["P_8A"] = pozycja["JM_IDENTYFIKATOR"];
                // Quantity is scaled by POMNOZNIK; for example, ILOSC 3 with multipliers 1 and -1
                // gives POMNOZNIK -1 and P_8B -3.
                dane["P_8B"] = Utils.ToDecimal(pozycja["ILOSC"]) * Utils.ToDecimal(pozycja["POMNOZNIK"]);
                // WYLICZANIE 1 selects net pricing: P_9A is the net unit price, and P_10 is
                // quantity times price minus net value, scaled. For example, 2 × 50 − 90 gives
                // P_10 = 10 and P_11 = 90 when POMNOZNIK is 1. Any other value uses the gross
                // price and gross value, filling P_9B and P_11A instead.
                if (Utils.ToInt(pozycja["WYLICZANIE"]) == 1)
                {
                    dane["P_9A"] = pozycja["CENA"];
                    dane["P_10"] = (Utils.ToDecimal(Utils.ToDecimal(pozycja["ILOSC"]) * Utils.ToDecimal(pozycja["CENA"])) - Utils.ToDecimal(pozycja["WARTOSC_NETTO"])) * Utils.ToDecimal(pozycja["POMNOZNIK"]);
                    dane["P_11"] = Utils.ToDecimal(pozycja["WARTOSC_NETTO"]) * Utils.ToDecimal(pozycja["POMNOZNIK"]);
                }
                else
                {
                    dane["P_9B"] = pozycja["CENA_BRUTTO"];
                    dane["P_10"] = (Utils.ToDecimal(Utils.ToDecimal(pozycja["ILOSC"]) * Utils.ToDecimal(pozycja["CENA_BRUTTO"])) - Utils.ToDecimal(pozycja["WARTOSC_BRUTTO"])) * Utils.ToDecimal(pozycja["POMNOZNIK"]);
                    dane["P_11A"] = Utils.ToDecimal(pozycja["WARTOSC_BRUTTO"]) * Utils.ToDecimal(pozycja["POMNOZNIK"]);
                }
                // Non-OSS positions get a normalised rate text in P_12; OSS positions instead get
                // their VAT amount scaled by POMNOZNIK in P_12_XII, and P_12 stays unset.
                if (!Utils.ToBool(pozycja["VAT_OSS"]))
                    dane["P_12"] = KonwersjaStawkiVAT(pozycja["VAT_IDENTYFIKATOR"].ToString());
                else
                    dane["P_12_XII"] = Utils.ToDecimal(pozycja["WARTOSC_VAT"]) * Utils.ToDecimal(pozycja["POMNOZNIK"]);
                wiersze.DataTable.Rows.Add(dane);
            }

            (Edytor as JPK_FA_4).PodsumujEwidencje();
        }

        /// <summary>
        /// Opens the document browser and passes its selected row ids, as a comma-separated string,
        /// to DodajDokument only when BrowserOpen returns true; otherwise nothing is loaded.
        /// </summary>
        private void WybierzDokument(object sender, EventArgs e)
        {
            BrowserDokumenty browser = new BrowserDokumenty();
            if (Controller.BrowserOpen(browser, true))
                DodajDokument(browser.SelectedRowsIds);
        }

        /// <summary>
        /// Builds a DataTable.Select expression that matches summary rows with RODZAJ = 1, the
        /// given header id, any one of the given identifier spellings, and the rate written with a
        /// dot and two decimals. It then sums the requested column over the matches and returns 0
        /// when none match. For example, id 42 with {"8","8%"} filters on (VAT_IDENTYFIKATOR = '8'
        /// OR VAT_IDENTYFIKATOR = '8%') together with VAT_STAWKA equal to 8.
        /// </summary>
        private decimal SumaStawekVAT(DataTable zestawienieVAT, long idNaglowek, string pole, string[] identyfikatory, decimal stawka)
        {
            decimal wartosc = 0;
            string filtr = "";
            foreach (string identyfikator in identyfikatory)
            {
                // Joins the identifier comparisons with OR; the brackets added afterwards keep
                // that OR group from binding to the surrounding AND conditions.
                if (filtr.Length > 0)
                    filtr += " OR ";
                filtr += "VAT_IDENTYFIKATOR = '" + identyfikator + "'";
            }
            if (filtr.Length > 0)
                filtr = "(" + filtr + ")";
            // Both the spelling and the numeric rate must match, so a row spelled "23%" but stored
            // with another rate is not counted in the 23 group.
            foreach (DataRow vat in zestawienieVAT.Select(string.Format("RODZAJ = 1 AND ID_NAGLOWEK = {0} AND {1} AND VAT_STAWKA = {2}", idNaglowek, filtr, Utils.ToDoubleStringDot(stawka, 2))))
                wartosc = wartosc + Utils.ToDecimal(vat[pole]);
            return wartosc;
        }

        /// <summary>
        /// Maps a position's VAT identifier to the rate text for P_12. It lowercases first, so "NP
        /// I" and "np i" behave alike. Named variants collapse to "zw", "np", "0" or "oo". Anything
        /// else has "%" and spaces removed and a comma turned into a dot; for example, "23 %" gives
        /// "23" and "8,5%" gives "8.5".
        /// </summary>
        private string KonwersjaStawkiVAT(string identyfikator)
        {
            identyfikator = identyfikator.ToLower();
            if (identyfikator == "zw." || identyfikator == "zw")
                return "zw";
            if (identyfikator == "np." || identyfikator == "np" || identyfikator == "n.p.")
                return "np";
            if (identyfikator == "np i")
                return "np";
            if (identyfikator == "np ii")
                return "np";
            if (identyfikator == "0% kraj" || identyfikator == "0 kr")
                return "0";
            if (identyfikator == "0% wdt" || identyfikator == "0 wdt")
                return "0";
            if (identyfikator == "0% exp" || identyfikator == "0 exp")
                return "0";
            if (identyfikator == "oo." || identyfikator == "oo" || identyfikator == "o.o.")
                return "oo";
            // Reached only when none of the named spellings matched; the steps are applied in this
            // order, so "5 %" loses the percent sign and then the space.
            identyfikator = identyfikator.Replace("%", "");
            identyfikator = identyfikator.Replace(" ", "");
            identyfikator = identyfikator.Replace(",", ".");
            return identyfikator;
        }

        /// <summary>
        /// After a row is inserted or updated, the JPK_FA_4 editor recomputes its totals so they
        /// match the grid.
        /// </summary>
        public override void AfterInsertUpdate()
        {
            (Edytor as JPK_FA_4).PodsumujEwidencje();
        }

        /// <summary>
        /// After a row is deleted the totals are recomputed in the same way, so removed invoices
        /// drop out of them.
        /// </summary>
        public override void AfterDelete()
        {
            (Edytor as JPK_FA_4).PodsumujEwidencje();
        }
    }

}
