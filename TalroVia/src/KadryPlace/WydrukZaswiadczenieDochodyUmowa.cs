/*
 * A separate type over WydrukZaswiadczenieDochody with no added behaviour; its constructor passes
 * both arguments through.
 */
using System.Collections.ObjectModel;
using System.Data;
using Galnevex.Library;

namespace TalroVia.KadryPlace
{
    public class WydrukZaswiadczenieDochodyUmowa : WydrukZaswiadczenieDochody
    {
        public WydrukZaswiadczenieDochodyUmowa(PrintManager printManager, Collection<DataRow> dataRows) : base(printManager, dataRows)
        {
        }
    }
}
