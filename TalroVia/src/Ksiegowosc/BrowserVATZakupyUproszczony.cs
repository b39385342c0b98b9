/*
 * A purchase VAT register browser that also implements WidokUproszczony, adding nothing of its
 * own.
 */
namespace TalroVia.Ksiegowosc
{
    public class BrowserVATZakupyUproszczony : BrowserVATZakupy, WidokUproszczony
    {
        public BrowserVATZakupyUproszczony()
        {
        }
    }
}
