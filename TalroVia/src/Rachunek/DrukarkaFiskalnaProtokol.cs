using Galnevex.Library;
using System.Collections.ObjectModel;

namespace TalroVia.Rachunek
{
    /// <summary>
    /// Protokół drukarki fiskalnej (DrukarkaFiskalna.Protokol)
    /// </summary>
    public class DrukarkaFiskalnaProtokol : Collection<DataFieldListItem>
    {
        /// <summary>
        /// The programs drive a Posnet printer for 2 and a Thermal one for any other value.
        /// </summary>
        public const int Thermal = 1;
        public const int Posnet = 2;

        public DrukarkaFiskalnaProtokol()
        {
            Add(new DataFieldListItem(Thermal, "Thermal"));
            Add(new DataFieldListItem(Posnet, "Posnet"));
        }
    }
}
