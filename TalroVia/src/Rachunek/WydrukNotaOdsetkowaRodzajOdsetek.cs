/*
 * Lists the three interest kinds as value and label pairs with values 1 to 3, built in a fixed
 * order.
 */
using Galnevex.Library;
using System.Collections.ObjectModel;

namespace TalroVia.Rachunek
{
    public class WydrukNotaOdsetkowaRodzajOdsetek : Collection<DataFieldListItem>
    {
        /// <summary>
        /// These constants are the same values the constructor adds, so code can compare a chosen
        /// value with them by name.
        /// </summary>
        public const int Ustawowe = 1;
        public const int TransakcjeHandlowe = 2;
        public const int Umowne = 3;

        public WydrukNotaOdsetkowaRodzajOdsetek()
        {
            Add(new DataFieldListItem(Ustawowe, "Ustawowe"));
            Add(new DataFieldListItem(TransakcjeHandlowe, "W transakcjach handlowych"));
            Add(new DataFieldListItem(Umowne, "Umowne"));
        }
    }
}
