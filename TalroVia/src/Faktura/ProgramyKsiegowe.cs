using Galnevex.Library;
using System.Collections.ObjectModel;

namespace TalroVia.Faktura
{
    /// <summary>
    /// Kolekcja programów księgowych.
    /// </summary>
    public class ProgramyKsiegowe : Collection<DataFieldListItem>
    {
        /// <summary>
        /// Brak.
        /// </summary>
        public const int Brak = 0;

        /// <summary>
        /// Pakiet Przedsiębiorcy - Księga.
        /// </summary>
        public const int Ksiega = 1;

        /// <summary>
        /// Pakiet Przedsiębiorcy - Ryczałt.
        /// </summary>
        public const int Ryczalt = 2;

        /// <summary>
        /// Pakiet Przedsiębiorcy - Mała Księgowość.
        /// </summary>
        public const int MalaKsiegowosc = 3;

        /// <summary>
        /// Tworzy nowy obiekt klasy "ProgramyKsiegowe".
        /// </summary>
        public ProgramyKsiegowe()
        {
            // Brak has an empty label so "no program" shows as a blank choice.
            Add(new DataFieldListItem(Brak, ""));
            Add(new DataFieldListItem(Ksiega, "Pakiet Przedsiębiorcy - Księga"));
            Add(new DataFieldListItem(Ryczalt, "Pakiet Przedsiębiorcy - Ryczałt"));
            Add(new DataFieldListItem(MalaKsiegowosc, "Pakiet Przedsiębiorcy - Mała Księgowość"));
        }
    }
}
