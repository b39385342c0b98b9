/*
 * Reuses WydrukZaswiadczenieDochody unchanged; the constructor only passes the print manager and
 * data rows on to it.
 */
using System.Collections.ObjectModel;
using System.Data;
using Galnevex.Library;

namespace TalroVia.KadryPlace
{
    public class WydrukZaswiadczenieDochodyListaPlac : WydrukZaswiadczenieDochody
    {
        public WydrukZaswiadczenieDochodyListaPlac(PrintManager printManager, Collection<DataRow> dataRows) : base(printManager, dataRows)
        {
        }
    }
}
