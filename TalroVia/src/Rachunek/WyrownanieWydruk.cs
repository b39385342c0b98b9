using Galnevex.Library;
using System.Collections.ObjectModel;
using System.Drawing;

namespace TalroVia.Rachunek
{
    /// <summary>
    /// Wyrównanie logo, pieczęci i uwag na wydrukach (Wydruk.LogoRownaj, PieczecRownaj,
    /// WyrownanieUwag)
    /// </summary>
    public class WyrownanieWydruk : Collection<DataFieldListItem>
    {
        /// <summary>
        /// The printouts cast WyrownanieUwag straight to StringAlignment, so the keys are its
        /// values; the logo and stamp layouts use the same 0, 1 and 2.
        /// </summary>
        public const int DoLewej = (int)StringAlignment.Near;
        public const int DoSrodka = (int)StringAlignment.Center;
        public const int DoPrawej = (int)StringAlignment.Far;

        public WyrownanieWydruk()
        {
            Add(new DataFieldListItem(DoLewej, "Do lewej"));
            Add(new DataFieldListItem(DoSrodka, "Do środka"));
            Add(new DataFieldListItem(DoPrawej, "Do prawej"));
        }
    }
}
