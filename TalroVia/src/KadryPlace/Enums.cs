/*
 * Lookup lists for employee, payroll and absence fields. Each class is a Collection of
 * DataFieldListItem filled in its constructor, with public constants giving the id stored for each
 * choice and, in some classes, static predicates that group those ids. The ids follow no single
 * scheme: some lists start at 0, some at 1, some skip values, and Etat uses fractional doubles, so
 * callers should compare against the constants and not against list positions.
 * KodTytuluUbezpieczenia and KodZawodu load their entries from XML files at construction, with the
 * path chosen by Utils.IsCocoa, and the first of these keeps the file text so it can answer flag
 * queries for each code later.
 */
using Galnevex.Library;
using System;
using System.Collections.ObjectModel;

namespace TalroVia.KadryPlace
{
    /// <summary>
    /// Items here carry only a label, while the other lists pass an id with each label.
    /// </summary>
    public class Wojewodztwa : Collection<DataFieldListItem>
    {
        public Wojewodztwa()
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

    public class DokumentTozsamosci : Collection<DataFieldListItem>
    {
        public const int DowodOsobisty = 1;
        public const int Paszport = 2;

        public DokumentTozsamosci()
        {
            Add(new DataFieldListItem(DowodOsobisty, "Dowod osobisty"));
            Add(new DataFieldListItem(Paszport, "Paszport"));
        }
    }

    public class RodzajZatrudnienia : Collection<DataFieldListItem>
    {
        public const int OkresProbny = 1;
        public const int CzasOkreslony = 2;
        public const int CzasNieokreslony = 3;
        public const int Zastepstwo = 4;
        public const int UmowaZlecenia = 5;
        public const int UmowaDzielo = 6;
        public const int UmowaZleceniaCzas = 7;
        public const int OsobaWspolpracujaca = 8;

        public RodzajZatrudnienia()
        {
            Add(new DataFieldListItem(OkresProbny, "Okres próbny"));
            Add(new DataFieldListItem(CzasOkreslony, "Czas określony"));
            Add(new DataFieldListItem(CzasNieokreslony, "Czas nieokreślony"));
            Add(new DataFieldListItem(Zastepstwo, "Zastępstwo"));
            Add(new DataFieldListItem(UmowaZlecenia, "Umowa zlecenia"));
            // UmowaZleceniaCzas (7) is added before UmowaDzielo (6), so collection order does not
            // follow id order and an index cannot be turned into an id by adding one.
            Add(new DataFieldListItem(UmowaZleceniaCzas, "Umowa zlecenia z ewidencją czasu pracy"));
            Add(new DataFieldListItem(UmowaDzielo, "Umowa o dzieło"));
            Add(new DataFieldListItem(OsobaWspolpracujaca, "Osoba współpracująca"));
        }
    }

    public class RodzajZwolnienia : Collection<DataFieldListItem>
    {
        public const int Dyscyplinarnie = 1;
        public const int WygasniecieUmowy = 2;
        public const int WypowiedzeniePracodawcy = 3;
        public const int WypowiedzeniePracownika = 4;
        public const int UplywCzasu = 5;
        public const int ZaPorozumieniemStron = 6;

        public RodzajZwolnienia()
        {
            Add(new DataFieldListItem(Dyscyplinarnie, "Dyscyplinarnie"));
            Add(new DataFieldListItem(WygasniecieUmowy, "Wygaśnięcie umowy"));
            Add(new DataFieldListItem(WypowiedzeniePracodawcy, "Wypowiedzenie pracodawcy"));
            Add(new DataFieldListItem(WypowiedzeniePracownika, "Wypowiedzenie pracownika"));
            Add(new DataFieldListItem(UplywCzasu, "Z upływem czasu"));
            Add(new DataFieldListItem(ZaPorozumieniemStron, "Za porozumieniem stron"));
        }
    }

    /// <summary>
    /// Each id is the fraction of a full post shown in its label, stored as a double: the "1 / 2"
    /// item carries 0.5, "3 / 8" carries 0.375 and "1 / 5" carries 0.2.
    /// </summary>
    public class Etat : Collection<DataFieldListItem>
    {
        public const double PelenEtat = 1D;
        public const double Etat1p2 = 0.5D;
        public const double Etat1p4 = 0.25D;
        public const double Etat3p4 = 0.75D;
        public const double Etat1p5 = 0.2D;
        public const double Etat2p5 = 0.4D;
        public const double Etat3p5 = 0.6D;
        public const double Etat4p5 = 0.8D;
        public const double Etat1p8 = 0.125D;
        public const double Etat3p8 = 0.375D;
        public const double Etat5p8 = 0.625D;
        public const double Etat7p8 = 0.875D;

        public Etat()
        {
            Add(new DataFieldListItem(PelenEtat, "Pełen etat"));
            Add(new DataFieldListItem(Etat1p2, "1 / 2"));
            Add(new DataFieldListItem(Etat1p4, "1 / 4"));
            Add(new DataFieldListItem(Etat3p4, "3 / 4"));
            Add(new DataFieldListItem(Etat1p5, "1 / 5"));
            Add(new DataFieldListItem(Etat2p5, "2 / 5"));
            Add(new DataFieldListItem(Etat3p5, "3 / 5"));
            Add(new DataFieldListItem(Etat4p5, "4 / 5"));
            Add(new DataFieldListItem(Etat1p8, "1 / 8"));
            Add(new DataFieldListItem(Etat3p8, "3 / 8"));
            Add(new DataFieldListItem(Etat5p8, "5 / 8"));
            Add(new DataFieldListItem(Etat7p8, "7 / 8"));
        }
    }

    public class RodzajWynagrodzenia : Collection<DataFieldListItem>
    {
        public const int Miesieczne = 1;
        public const int Godzinowe = 2;

        public RodzajWynagrodzenia()
        {
            Add(new DataFieldListItem(Miesieczne, "Miesięczne"));
            Add(new DataFieldListItem(Godzinowe, "Godzinowe"));
        }
    }

    public class FormaPlatnosciWynagrodzenia : Collection<DataFieldListItem>
    {
        public const int Przelew = 1;
        public const int Gotowka = 2;

        public FormaPlatnosciWynagrodzenia()
        {
            Add(new DataFieldListItem(Przelew, "Przelew"));
            Add(new DataFieldListItem(Gotowka, "Gotówka"));
        }

        /// <summary>
        /// Any id other than Przelew (1), including 0 or an unknown value, yields "Gotówka"; the
        /// labels are written out here and are not read from the list items.
        /// </summary>
        public static string Nazwa(int id)
        {
            return id == Przelew ? "Przelew" : "Gotówka";
        }
    }

    /// <summary>
    /// Items are added in the id order 1, 2, 4, 3, 5, 6, 7, so the three 50% variants (3, 5, 6) do
    /// not sit in one numeric block with the standard ones.
    /// </summary>
    public class KosztUzyskania : Collection<DataFieldListItem>
    {
        public const int Brak = 1;
        public const int Standardowe = 2;
        public const int PowiekszoneDojazdy = 4;
        public const int KontraktMenedzerski = 7;
        public const int DlaTworcowBrak = 3;
        public const int DlaTworcowStandardowe = 5;
        public const int DlaTworcowDojazdy = 6;

        public KosztUzyskania()
        {
            Add(new DataFieldListItem(Brak, "Brak"));
            Add(new DataFieldListItem(Standardowe, "Standardowe"));
            Add(new DataFieldListItem(PowiekszoneDojazdy, "Powiększone o dojazdy do pracy"));
            Add(new DataFieldListItem(DlaTworcowBrak, "50% dla twórców"));
            Add(new DataFieldListItem(DlaTworcowStandardowe, "50% dla twórców standardowe"));
            Add(new DataFieldListItem(DlaTworcowDojazdy, "50% dla twórców powiększone o dojazdy"));
            Add(new DataFieldListItem(KontraktMenedzerski, "W kontrakcie menedżerskim"));
        }

        /// <summary>
        /// Accepts any object and converts it with Utils.ToInt, so a raw field value can be passed
        /// in; it is true only for 3, 5 and 6, e.g. 5 gives true and 4 gives false.
        /// </summary>
        public static bool Tworca(object idKosztUzyskania)
        {
            int k = Utils.ToInt(idKosztUzyskania);
            return k == DlaTworcowBrak || k == DlaTworcowStandardowe || k == DlaTworcowDojazdy;
        }

        /// <summary>
        /// Takes an int that has already been converted, unlike Tworca; it is true for 4 and 6, so
        /// PowiekszoneDojazdy counts with or without the 50% variant.
        /// </summary>
        public static bool Dojazdy(int id)
        {
            return id == PowiekszoneDojazdy || id == DlaTworcowDojazdy;
        }

        public static bool KontraktMenedzerskiKoszt(object idKosztUzyskania)
        {
            int k = Utils.ToInt(idKosztUzyskania);
            // True only for KontraktMenedzerski (7).
            return k == KontraktMenedzerski;
        }
    }

    /// <summary>
    /// Ids start at 0, so an int left at its default already selects the "1 / 12" entry.
    /// </summary>
    public class KwotaZmniejszajacaPodatek : Collection<DataFieldListItem>
    {
        public const int Przez12 = 0;
        public const int Przez24 = 1;
        public const int Przez36 = 2;

        public KwotaZmniejszajacaPodatek()
        {
            Add(new DataFieldListItem(Przez12, "1 / 12"));
            Add(new DataFieldListItem(Przez24, "1 / 24"));
            Add(new DataFieldListItem(Przez36, "1 / 36"));
        }
    }

    /// <summary>
    /// Zwolniony has the highest id (4) but is added first; the remaining ids run 0 to 3 in list
    /// order.
    /// </summary>
    public class RodzajPodatku : Collection<DataFieldListItem>
    {
        public const int Zwolniony = 4;
        public const int Prog1 = 0;
        public const int Prog2 = 1;
        public const int Cudzoziemiec = 2;
        public const int Przejsciowy2019 = 3;

        public RodzajPodatku()
        {
            Add(new DataFieldListItem(Zwolniony, "Zwolniony"));
            Add(new DataFieldListItem(Prog1, "12%"));
            Add(new DataFieldListItem(Prog2, "32%"));
            Add(new DataFieldListItem(Cudzoziemiec, "20%"));
            Add(new DataFieldListItem(Przejsciowy2019, "Przejściowy 17,75%"));
        }
    }

    /// <summary>
    /// Brak is 0, so an id of 0 means no relief; the income ranges exist only in the labels and are
    /// not checked anywhere in this class.
    /// </summary>
    public class UlgaDlaKlasySredniej : Collection<DataFieldListItem>
    {
        public const int Brak = 0;
        public const int Prog1 = 1;
        public const int Prog2 = 2;

        public UlgaDlaKlasySredniej()
        {
            Add(new DataFieldListItem(Brak, "Brak ulgi"));
            Add(new DataFieldListItem(Prog1, "Ulga dla przychodów 68412 zł - 102588 zł"));
            Add(new DataFieldListItem(Prog2, "Ulga dla przychodów 102589 zł - 133692 zł"));
        }
    }

    public class FormaOpodatkowaniaWlasciciela : Collection<DataFieldListItem>
    {
        public const int Skala = 0;
        public const int Liniowy = 1;
        public const int Ryczalt = 2;
        public const int KartaPodatkowa = 3;

        public FormaOpodatkowaniaWlasciciela()
        {
            Add(new DataFieldListItem(Skala, "Zasady ogólne - podatek według skali"));
            Add(new DataFieldListItem(Liniowy, "Zasady ogólne - podatek liniowy"));
            Add(new DataFieldListItem(Ryczalt, "Ryczałt od przychodów ewidencjonowanych"));
            Add(new DataFieldListItem(KartaPodatkowa, "Karta podatkowa"));
        }
    }

    public class LiczenieWypowiedzeniaUmowyZlecenia : Collection<DataFieldListItem>
    {
        public const int Tygodnie = 0;
        public const int Miesiace = 1;

        public LiczenieWypowiedzeniaUmowyZlecenia()
        {
            Add(new DataFieldListItem(Tygodnie, "W tygodniach"));
            Add(new DataFieldListItem(Miesiace, "W miesiącach"));
        }
    }

    /// <summary>
    /// Ids are neither contiguous nor grouped by kind: UrlopMacierzynskiZUS100 is 4 while the other
    /// UrlopMacierzynski ids are 27 and 37, and no constant uses 36. The constructor adds only two
    /// entries, so every other id exists here only as a constant, and some of them are grouped by
    /// the predicates below.
    /// </summary>
    public class RodzajNieobecnosci : Collection<DataFieldListItem>
    {
        public const int DzienUstawowoWolny = 1;
        public const int Obecny = 2;
        public const int UrlopWypoczynkowy = 3;
        public const int UrlopWychowawczy = 5;
        public const int UrlopBezplatny = 6;
        public const int UrlopOkolicznosciowy = 7;
        public const int NieplatneZwolnienieOdPracy = 8;
        public const int ChorobaPracownika80 = 9;
        public const int OpiekaNadDzieckiemLubInnymCzlonkiemRodziny = 10;
        public const int NieobecnoscUsprawiedliwiona = 11;
        public const int NieobecnoscNieusprawiedliwiona = 12;
        public const int DelegacjaKrajowa = 13;
        public const int NieobecnoscPlatna = 14;
        public const int ChorobaPracownika100 = 15;
        public const int ChorobaPracownikaZUS80 = 16;
        public const int ChorobaPracownikaZUS100 = 17;
        public const int UrlopNaZadanie = 18;
        public const int DzienWolnyZaSobote = 19;
        public const int DzienWolnyZaPraceDniuUstawowoWolnym = 20;
        public const int UrlopRodzicielski60 = 21;
        public const int UrlopRodzicielski70 = 38;
        public const int UrlopRodzicielski815 = 41;
        public const int NieobecnoscUsprawiedliwionaBezplatna = 22;
        public const int UrlopOjcowski = 23;
        public const int ChorobaPracownika70 = 24;
        public const int ChorobaPracownikaZUS70 = 25;
        public const int ZasilekRehabilitacyjny = 26;
        public const int UrlopMacierzynskiZUS80 = 27;
        public const int UrlopMacierzynskiZUS815 = 37;
        public const int UrlopMacierzynskiZUS100 = 4;
        public const int ZasilekRehabilitacyjny75 = 28;
        public const int UrlopSzkoleniowy = 29;
        public const int ZasilekCovid19 = 30;
        public const int PrzestojEkonomiczny = 33;
        public const int WypadekPrzyPracyZUS100 = 34;
        public const int DelegacjaZagraniczna = 35;
        public const int ZgonPracownika = 39;
        public const int HonoroweKrwiodawstwo = 40;
        public const int UrlopOpiekunczy = 42;
        public const int Wlasna1 = 31;
        public const int Wlasna2 = 32;

        public RodzajNieobecnosci()
        {
            Add(new DataFieldListItem(DzienUstawowoWolny, "Dzień ustawowo wolny od pracy"));
            Add(new DataFieldListItem(Obecny, "Obecny w pracy"));
        }

        /// <summary>
        /// Counts Wlasna1 and Wlasna2 (31, 32) as presence along with Obecny (2); e.g. 31 gives
        /// true and UrlopWypoczynkowy (3) gives false.
        /// </summary>
        public static bool Obecnosc(object idNieobecnosc)
        {
            int k = Utils.ToInt(idNieobecnosc);
            return k == Obecny || k == Wlasna1 || k == Wlasna2;
        }

        /// <summary>
        /// True only for DzienUstawowoWolny (1), DzienWolnyZaSobote (19) and
        /// DzienWolnyZaPraceDniuUstawowoWolnym (20).
        /// </summary>
        public static bool DzienWolnyOdPracy(object idNieobecnosc)
        {
            int k = Utils.ToInt(idNieobecnosc);
            return k == DzienUstawowoWolny || k == DzienWolnyZaSobote || k == DzienWolnyZaPraceDniuUstawowoWolnym;
        }

        /// <summary>
        /// Covers both employer-paid and ZUS sickness ids, plus UrlopWychowawczy (5) and
        /// UrlopOjcowski (23), which are in neither payment predicate. It leaves out
        /// OpiekaNadDzieckiemLubInnymCzlonkiemRodziny (10), ZasilekCovid19 (30) and
        /// ZasilekRehabilitacyjny (26); only ZasilekRehabilitacyjny75 (28) counts.
        /// </summary>
        public static bool Niezdolnosc(object idNieobecnosc)
        {
            int k = Utils.ToInt(idNieobecnosc);
            return k == ChorobaPracownika70 || k == ChorobaPracownika80 || k == ChorobaPracownika100
                || k == ChorobaPracownikaZUS70 || k == ChorobaPracownikaZUS80 || k == ChorobaPracownikaZUS100
                || k == UrlopWychowawczy || k == UrlopRodzicielski60 || k == UrlopRodzicielski70
                || k == UrlopRodzicielski815 || k == UrlopOjcowski || k == UrlopMacierzynskiZUS80
                || k == UrlopMacierzynskiZUS815 || k == UrlopMacierzynskiZUS100
                || k == ZasilekRehabilitacyjny75 || k == WypadekPrzyPracyZUS100;
        }

        /// <summary>
        /// Only ChorobaPracownika70, 80 and 100 (24, 9, 15); e.g. 9 gives true here and in
        /// Niezdolnosc, but false in ChorobowePlatneZUS.
        /// </summary>
        public static bool ChorobowePlatnePracodawca(object idNieobecnosc)
        {
            int k = Utils.ToInt(idNieobecnosc);
            return k == ChorobaPracownika70 || k == ChorobaPracownika80 || k == ChorobaPracownika100;
        }

        /// <summary>
        /// Overlaps Niezdolnosc but also counts OpiekaNadDzieckiemLubInnymCzlonkiemRodziny (10) and
        /// ZasilekCovid19 (30), and leaves out UrlopWychowawczy, UrlopOjcowski and the
        /// employer-paid sickness ids; e.g. 10 gives true here and false in Niezdolnosc.
        /// </summary>
        public static bool ChorobowePlatneZUS(object idNieobecnosc)
        {
            int k = Utils.ToInt(idNieobecnosc);
            return k == ChorobaPracownikaZUS70 || k == ChorobaPracownikaZUS80 || k == ChorobaPracownikaZUS100
                || k == UrlopRodzicielski60 || k == UrlopRodzicielski70 || k == UrlopRodzicielski815
                || k == UrlopMacierzynskiZUS80 || k == UrlopMacierzynskiZUS815 || k == UrlopMacierzynskiZUS100
                || k == WypadekPrzyPracyZUS100 || k == ZasilekRehabilitacyjny75
                || k == OpiekaNadDzieckiemLubInnymCzlonkiemRodziny
                || k == ZasilekCovid19;
        }

        /// <summary>
        /// Only UrlopWypoczynkowy (3) and UrlopNaZadanie (18); UrlopOkolicznosciowy (7),
        /// NieobecnoscPlatna (14) and every other id give false.
        /// </summary>
        public static bool UrlopPlatny(object idNieobecnosc)
        {
            int k = Utils.ToInt(idNieobecnosc);
            return k == UrlopWypoczynkowy || k == UrlopNaZadanie;
        }
    }

    /// <summary>
    /// Entries come from TytulyUbezpieczen.xml: each "w" element becomes an item whose id is its k2
    /// text and whose label is k2, " - " and k3.
    /// </summary>
    public class KodTytuluUbezpieczenia : Collection<DataFieldListItem>
    {
        /// <summary>
        /// The raw XML text is kept after construction so that Flaga can parse it again for each
        /// lookup.
        /// </summary>
        private string content;

        public KodTytuluUbezpieczenia()
        {
            // Under Cocoa the file is read from Contents/Resources below the current directory;
            // otherwise the bare file name resolves against the current directory. If the file is
            // missing, File.ReadAllText throws and construction fails.
            if (Utils.IsCocoa)
                content = System.IO.File.ReadAllText(System.IO.Directory.GetCurrentDirectory() + "/Contents/Resources/TytulyUbezpieczen.xml");
            else
                content = System.IO.File.ReadAllText("TytulyUbezpieczen.xml");

            XMLParser parser = new XMLParser(content);
            while (parser.GetNextPart("w"))
                Add(new DataFieldListItem(parser["k2"].ToString(), parser["k2"] + " - " + parser["k3"]));
        }

        /// <summary>
        /// Returns true for every instance without reading the data; the overload that takes kod
        /// reads the k10 flag instead.
        /// </summary>
        public bool JestFEP()
        {
            return true;
        }

        /// <summary>
        /// Parses content from the start on every call and scans the "w" elements in order. The
        /// first one whose k2 text equals Utils.ToString(kod) decides the result through
        /// Utils.ToBool of the requested field, and a code with no match gives false.
        /// </summary>
        private bool Flaga(string kod, string pole)
        {
            XMLParser parser = new XMLParser(content);
            while (parser.GetNextPart("w"))
            {
                if (parser["k2"].ToString() == Utils.ToString(kod))
                    return Utils.ToBool(parser[pole]);
            }

            return false;
        }

        /// <summary>
        /// This method and the two after it differ only in the field they read: k4, k8 and k10.
        /// </summary>
        public bool PodlegaUbezpieczeniomSpolecznym(string kod)
        {
            return Flaga(kod, "k4");
        }

        public bool PodlegaUbezpieczeniuZdrowotnemu(string kod)
        {
            return Flaga(kod, "k8");
        }

        public bool JestFEP(string kod)
        {
            return Flaga(kod, "k10");
        }
    }

    /// <summary>
    /// Entries come from KodyZawodow.xml, loaded through DataSet.ReadXml, which infers a table for
    /// each repeated element. Only the table named "w" is used, and if it is absent the list stays
    /// empty.
    /// </summary>
    public class KodZawodu : Collection<DataFieldListItem>
    {
        public KodZawodu()
        {
            string content;
            if (Utils.IsCocoa)
                content = System.IO.File.ReadAllText(System.IO.Directory.GetCurrentDirectory() + "/Contents/Resources/KodyZawodow.xml");
            else
                content = System.IO.File.ReadAllText("KodyZawodow.xml");

            System.Data.DataSet dataSet = new System.Data.DataSet();
            using (System.IO.StringReader reader = new System.IO.StringReader(content))
            {
                dataSet.ReadXml(reader);
            }

            if (!dataSet.Tables.Contains("w"))
                return;

            System.Data.DataTable table = dataSet.Tables["w"];

            // Rows are grouped by parent_id so that each level can be walked without scanning the
            // whole table again. A DBNull parent_id turns into the empty-string key, and such rows
            // are never reached from the root.
            System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<System.Data.DataRow>> children =
                new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<System.Data.DataRow>>();

            foreach (System.Data.DataRow row in table.Rows)
            {
                string parentId = row["parent_id"].ToString();
                if (!children.ContainsKey(parentId))
                    children.Add(parentId, new System.Collections.Generic.List<System.Data.DataRow>());
                children[parentId].Add(row);
            }

            System.Collections.Generic.HashSet<string> visited = new System.Collections.Generic.HashSet<string>();
            // The walk starts from parent id "0", so a row whose chain of parents never reaches
            // "0" is not added.
            AddChildren("0", 0, children, visited);
        }

        /// <summary>
        /// Depth-first: each row is added, then its children follow it at once, so the flat list
        /// keeps tree order and level adds two spaces of indent for each step of depth. Recursion
        /// depth equals the depth of the tree.
        /// </summary>
        private void AddChildren(string parentId, int level, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<System.Data.DataRow>> children, System.Collections.Generic.HashSet<string> visited)
        {
            if (!children.ContainsKey(parentId))
                return;

            foreach (System.Data.DataRow row in children[parentId])
            {
                string id = row["id_w"].ToString();
                // HashSet.Add returns false for an id already seen, so a duplicate id_w or a cycle
                // in the parent links adds the row once and cannot recurse forever; the first
                // occurrence in walk order is the one kept.
                if (!visited.Add(id))
                    continue;

                string kod = row["kod"].ToString().Trim();
                // An empty code, or one longer than six characters, is not listed, but its
                // children are still visited one level deeper. Shorter codes are padded on the
                // right with zeros to form the value: kod "23" at level 1 gives the value "230000"
                // and a label of two spaces, "23 - ", then opis.
                if (kod.Length > 0 && kod.Length <= 6)
                {
                    string nazwa = row["opis"].ToString().Trim();
                    string indent = new string(' ', level * 2);
                    Add(new DataFieldListItem(kod.PadRight(6, '0'), indent + kod + " - " + nazwa));
                }

                AddChildren(id, level + 1, children, visited);
            }
        }
    }
}
