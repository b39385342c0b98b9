using Galnevex.Library;
using System.Collections.ObjectModel;

namespace TalroVia.Rachunek
{
    /// <summary>
    /// Sposób drukowania daty sprzedaży (Wydruk.DrukujDataSprzedazy)
    /// </summary>
    public class SposobWyswietlaniaDatySprzedazy : Collection<DataFieldListItem>
    {
        /// <summary>
        /// The printouts and the KSeF export print the date always for -1, only when it differs
        /// from the issue date for 0, and as month and year for 2; any other value, such as 1,
        /// prints none.
        /// </summary>
        public const int Zawsze = -1;
        public const int GdyRoznaOdDatyWystawienia = 0;
        public const int Nigdy = 1;
        public const int MiesiacIRok = 2;

        public SposobWyswietlaniaDatySprzedazy()
        {
            Add(new DataFieldListItem(Zawsze, "Zawsze"));
            Add(new DataFieldListItem(GdyRoznaOdDatyWystawienia, "Tylko gdy jest różna od daty wystawienia"));
            Add(new DataFieldListItem(MiesiacIRok, "Jako miesiąc i rok sprzedaży"));
            Add(new DataFieldListItem(Nigdy, "Nie drukuj"));
        }
    }
}
