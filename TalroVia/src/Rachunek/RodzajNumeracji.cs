using Galnevex.Library;
using System.Collections.ObjectModel;

namespace TalroVia.Rachunek
{
    /// <summary>
    /// Rodzaj numeracji dokumentów (Dokumenty.Numeracja.1), with the codes GeneratorNumeru reads:
    /// 0 leaves the number as typed, 1 counts monthly, 2 yearly and 3 fills Dokumenty.Maska.1.
    /// </summary>
    public class RodzajNumeracji : Collection<DataFieldListItem>
    {
        public const int Reczna = 0;
        public const int Miesieczna = 1;
        public const int Roczna = 2;
        public const int Wlasna = 3;

        /// <summary>
        /// The schema-based numbering is offered only when wlasna is true.
        /// </summary>
        public RodzajNumeracji(bool wlasna)
        {
            Add(new DataFieldListItem(Reczna, "Numeracja ręczna"));
            Add(new DataFieldListItem(Miesieczna, "Numeracja miesięczna"));
            Add(new DataFieldListItem(Roczna, "Numeracja roczna"));
            if (wlasna)
                Add(new DataFieldListItem(Wlasna, "Numeracja własna według schematu"));
        }
    }
}
