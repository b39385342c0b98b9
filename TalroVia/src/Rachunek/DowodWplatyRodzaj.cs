using Galnevex.Library;
using System.Collections.ObjectModel;

namespace TalroVia.Rachunek
{
    /// <summary>
    /// Rodzaj potwierdzenia wpłaty na wydruku dowodu wpłaty
    /// </summary>
    public class DowodWplatyRodzaj : Collection<DataFieldListItem>
    {
        /// <summary>
        /// WydrukDowodWplaty adds "KP" to the title for 0 and "BP" for 1.
        /// </summary>
        public const int KP = 0;
        public const int BP = 1;

        public DowodWplatyRodzaj()
        {
            Add(new DataFieldListItem(KP, "KP - kasa przyjmie"));
            Add(new DataFieldListItem(BP, "BP - bank przyjmie"));
        }
    }
}
