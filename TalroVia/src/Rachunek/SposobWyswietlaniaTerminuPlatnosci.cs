using Galnevex.Library;
using System.Collections.ObjectModel;

namespace TalroVia.Rachunek
{
    /// <summary>
    /// Sposób drukowania terminu płatności (Wydruk.IloscDniTerminu)
    /// </summary>
    public class SposobWyswietlaniaTerminuPlatnosci : Collection<DataFieldListItem>
    {
        /// <summary>
        /// As the printouts and the KSeF export read them: 0 the due date, -1 the number of days,
        /// 1 both, 2 no payment term at all.
        /// </summary>
        public const int Data = 0;
        public const int LiczbaDni = -1;
        public const int DataILiczbaDni = 1;
        public const int Brak = 2;

        public SposobWyswietlaniaTerminuPlatnosci()
        {
            Add(new DataFieldListItem(Data, "Data terminu płatności"));
            Add(new DataFieldListItem(LiczbaDni, "Liczba dni"));
            Add(new DataFieldListItem(DataILiczbaDni, "Data terminu płatności i liczba dni"));
            Add(new DataFieldListItem(Brak, "Nie drukuj"));
        }
    }
}
