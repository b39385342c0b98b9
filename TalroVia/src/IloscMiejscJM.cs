using System.Collections.ObjectModel;
using Galnevex.Library;

namespace TalroVia
{
    /// <summary>
    /// Liczba miejsc po przecinku w ilościach (Ogolne.PrecyzjaJM)
    /// </summary>
    public class IloscMiejscJM : Collection<DataFieldListItem>
    {
        public IloscMiejscJM()
        {
            for (int i = 0; i <= 4; i++)
                Add(new DataFieldListItem(i));
        }
    }
}
