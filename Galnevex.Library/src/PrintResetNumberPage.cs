/*
 * Adds nothing; preparing it clears page sums just as PrintNextPage does.
 */
namespace Galnevex.Library
{
    public class PrintResetNumberPage : PrintNextPage
    {
        public PrintResetNumberPage(Printer printer)
            : base(printer)
        {
        }
    }
}
