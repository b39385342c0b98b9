/*
 * Supplies the accounting-program choices as DataFieldListItem entries pairing an integer code
 * with a display label; the constants name codes 0 to 3, and Brak has an empty label.
 */
using System.Collections.ObjectModel;
using Galnevex.Library;

namespace TalroVia.Rachunek
{
    public class ProgramyKsiegowe : Collection<DataFieldListItem>
    {
        public const int Brak = 0;
        public const int Ksiega = 1;
        public const int Ryczalt = 2;
        public const int MalaKsiegowosc = 3;

        public ProgramyKsiegowe()
        {
            Add(new DataFieldListItem(Brak, ""));
            Add(new DataFieldListItem(Ksiega, "Pakiet Przedsiębiorcy - Księga"));
            Add(new DataFieldListItem(Ryczalt, "Pakiet Przedsiębiorcy - Ryczałt"));
            Add(new DataFieldListItem(MalaKsiegowosc, "Pakiet Przedsiębiorcy - Mała Księgowość"));
        }
    }
}
