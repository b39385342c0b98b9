using System.Collections.ObjectModel;
using Galnevex.Library;

namespace TalroVia
{
    /// <summary>
    /// Liczba miejsc po przecinku w cenach (Ogolne.PrecyzjaCen)
    /// </summary>
    public class IloscMiejscCena : Collection<DataFieldListItem>
    {
        public IloscMiejscCena()
        {
            for (int i = 2; i <= 4; i++)
                Add(new DataFieldListItem(i));
        }

        /// <summary>
        /// The configured number of decimals; both programs set 2 at start-up.
        /// </summary>
        public static int LiczbaMiejsc
        {
            get { return Settings.ReadInt("Ogolne", "PrecyzjaCen", 2); }
        }

        /// <summary>
        /// Float0 shifted by the number of decimals, the way the quantity columns use PrecyzjaJM.
        /// </summary>
        public static GridColumnType GridColumnType
        {
            get { return (GridColumnType)((int)GridColumnType.Float0 + LiczbaMiejsc); }
        }

        public static EditorFieldType EditorFieldType
        {
            get { return (EditorFieldType)((int)EditorFieldType.Float0 + LiczbaMiejsc); }
        }
    }
}
