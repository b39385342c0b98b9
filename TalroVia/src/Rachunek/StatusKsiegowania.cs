using Galnevex.Library;
using System.Collections.ObjectModel;

namespace TalroVia.Rachunek
{
    /// <summary>
    /// Status księgowania dokumentu (NAGLOWEK.ZAKSIEGOWANY)
    /// </summary>
    public class StatusKsiegowania : Collection<DataFieldListItem>
    {
        /// <summary>
        /// Ksiegowanie writes 1 after posting and 2 after reversing, which keeps a reversed
        /// document apart from one never posted (0 or empty).
        /// </summary>
        public const int Niezaksiegowany = 0;
        public const int Zaksiegowany = 1;
        public const int Wyksiegowany = 2;

        public StatusKsiegowania()
        {
            Add(new DataFieldListItem(Niezaksiegowany, "Niezaksięgowany"));
            Add(new DataFieldListItem(Zaksiegowany, "Zaksięgowany"));
            Add(new DataFieldListItem(Wyksiegowany, "Wyksięgowany"));
        }
    }
}
