using System.Collections.ObjectModel;
using Galnevex.Library;

namespace TalroVia.KadryPlace
{
    /// <summary>
    /// Lista sposobu prezentacji karty wynagrodzeń.
    /// </summary>
    public class SposobPrezentacjiKartaWynagrodzen : Collection<DataFieldListItem>
    {
        #region Constructors

        /// <summary>
        /// Tworzy nowa instancje klasy SposobPrezentacjiKartaWynagrodzen.
        /// </summary>
        public SposobPrezentacjiKartaWynagrodzen()
        {
            // The numeric keys are stored as the selection value and the text is shown to the
            // user; the constants below must stay matched to these items.
            Add(new DataFieldListItem(MiesiacPracy, "Zgodnie z miesiącem pracy"));
            Add(new DataFieldListItem(MiesiacWynagrodzenia, "Zgodnie z miesiącem wypłaty wynagrodzenia"));
        }

        #endregion

        #region Public fields

        /// <summary>
        /// Miesiąc pracy.
        /// </summary>
        public const int MiesiacPracy = 1;

        /// <summary>
        /// Miesiąc wynagrodzenia.
        /// </summary>
        public const int MiesiacWynagrodzenia = 2;

        #endregion
    }
}
