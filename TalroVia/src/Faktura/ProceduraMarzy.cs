using System.Collections.ObjectModel;
using Galnevex.Library;

namespace TalroVia.Faktura
{
    /// <summary>
    /// Lista procedur marży (ustawienie Wydruk.StopkaMarza)
    /// </summary>
    public class ProceduraMarzy : Collection<DataFieldListItem>
    {
        /// <summary>
        /// Keys 1 to 4 pick P_PMarzy_2, P_PMarzy_3_1, P_PMarzy_3_2 and P_PMarzy_3_3 in KSeF and
        /// JPK. The printout reads the text at index key - 1, so the items stay in key order.
        /// </summary>
        public const int BiuraPodrozy = 1;
        public const int TowaryUzywane = 2;
        public const int DzielaSztuki = 3;
        public const int PrzedmiotyKolekcjonerskieIAntyki = 4;

        public ProceduraMarzy()
            : base()
        {
            Add(new DataFieldListItem(BiuraPodrozy, "procedura marży dla biur podróży"));
            Add(new DataFieldListItem(TowaryUzywane, "procedura marży - towary używane"));
            Add(new DataFieldListItem(DzielaSztuki, "procedura marży - dzieła sztuki"));
            Add(new DataFieldListItem(PrzedmiotyKolekcjonerskieIAntyki, "procedura marży - przedmioty kolekcjonerskie i antyki"));
        }
    }
}
