using System.Collections.ObjectModel;
using Galnevex.Library;

namespace TalroVia.Faktura
{
    /// <summary>
    /// Lista rodzajów kartotek (kolumna USLUGA)
    /// </summary>
    public class RodzajKartoteki : Collection<DataFieldListItem>
    {
        /// <summary>
        /// Boolean keys, as stored in KARTOTEKA.USLUGA: false is a stocked good, true a service.
        /// </summary>
        public const bool Towar = false;
        public const bool Usluga = true;

        public RodzajKartoteki()
            : base()
        {
            Add(new DataFieldListItem(Towar, "Towar"));
            Add(new DataFieldListItem(Usluga, "Usługa"));
        }
    }
}
