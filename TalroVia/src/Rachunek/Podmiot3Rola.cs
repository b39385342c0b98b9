using Galnevex.Library;
using System.Collections.ObjectModel;

namespace TalroVia.Rachunek
{
    /// <summary>
    /// Role podmiotu trzeciego (element Rola w Podmiot3 faktury ustrukturyzowanej)
    /// </summary>
    public class Podmiot3Rola : Collection<DataFieldListItem>
    {
        /// <summary>
        /// The KSeF export writes the stored key as Rola, so the keys are the schema's role codes.
        /// </summary>
        public const int Faktor = 1;
        public const int Odbiorca = 2;
        public const int PodmiotPierwotny = 3;
        public const int DodatkowyNabywca = 4;
        public const int WystawcaFaktury = 5;
        public const int DokonujacyPlatnosci = 6;
        public const int JSTWystawca = 7;
        public const int JSTOdbiorca = 8;
        public const int CzlonekGrupyVATWystawca = 9;
        public const int CzlonekGrupyVATOdbiorca = 10;

        public Podmiot3Rola()
            : this(Faktor, Odbiorca, PodmiotPierwotny, DodatkowyNabywca, WystawcaFaktury, DokonujacyPlatnosci, JSTWystawca, JSTOdbiorca, CzlonekGrupyVATWystawca, CzlonekGrupyVATOdbiorca)
        {
        }

        protected Podmiot3Rola(params int[] role)
        {
            foreach (int rola in role)
                Add(new DataFieldListItem(rola, Nazwa(rola)));
        }

        /// <summary>
        /// Name of a role code as printed on documents; an unknown code gives an empty string.
        /// </summary>
        public static string Nazwa(int rola)
        {
            switch (rola)
            {
                case Faktor: return "Faktor";
                case Odbiorca: return "Odbiorca";
                case PodmiotPierwotny: return "Podmiot pierwotny";
                case DodatkowyNabywca: return "Dodatkowy nabywca";
                case WystawcaFaktury: return "Wystawca faktury";
                case DokonujacyPlatnosci: return "Dokonujący płatności";
                case JSTWystawca: return "Jednostka samorządu terytorialnego - wystawca";
                case JSTOdbiorca: return "Jednostka samorządu terytorialnego - odbiorca";
                case CzlonekGrupyVATWystawca: return "Członek grupy VAT - wystawca";
                case CzlonekGrupyVATOdbiorca: return "Członek grupy VAT - odbiorca";
                default: return "";
            }
        }
    }
}
