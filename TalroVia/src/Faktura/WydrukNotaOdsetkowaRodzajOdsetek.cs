/*
 * Holds three DataFieldListItem entries with ids 1 to 3. The constructor uses literal ids that
 * equal the constants, and Handlowe and Inne are aliases for ids 2 and 3.
 */
namespace TalroVia.Faktura
{
    using System.Collections.ObjectModel;
    using Galnevex.Library;

    public class WydrukNotaOdsetkowaRodzajOdsetek : System.Collections.ObjectModel.Collection<Galnevex.Library.DataFieldListItem>
    {
        public const int Ustawowe = 1;
        public const int TransakcjeHandlowe = 2;
        public const int Umowne = 3;
        public const int Handlowe = TransakcjeHandlowe;
        public const int Inne = Umowne;

        public WydrukNotaOdsetkowaRodzajOdsetek()
        {
            base.Add(new Galnevex.Library.DataFieldListItem(1L, "Ustawowe"));
            base.Add(new Galnevex.Library.DataFieldListItem(2L, "W transakcjach handlowych"));
            base.Add(new Galnevex.Library.DataFieldListItem(3L, "Umowne"));
        }
    }
}
