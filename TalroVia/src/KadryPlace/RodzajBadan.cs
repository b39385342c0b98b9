/*
 * Fills itself on construction with three DataFieldListItem entries, each built from one string
 * passed twice, in a fixed order.
 */
using System.Collections.ObjectModel;
using Galnevex.Library;

namespace TalroVia.KadryPlace
{
    public class RodzajBadan : Collection<DataFieldListItem>
    {
        public RodzajBadan()
        {
            this.Add(new DataFieldListItem("Wstępne", "Wstępne"));
            this.Add(new DataFieldListItem("Okresowe", "Okresowe"));
            this.Add(new DataFieldListItem("Kontrolne", "Kontrolne"));
        }
    }
}
