/*
 * Adds no members of its own: it only combines BrowserKsiega with the WidokUproszczony interface.
 */
namespace TalroVia.Ksiegowosc
{
    public class BrowserKsiegaUproszczony : BrowserKsiega, WidokUproszczony
    {
        public BrowserKsiegaUproszczony()
        {
        }
    }
}
