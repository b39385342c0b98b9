/*
 * A page-break marker whose only preparation step is clearing the running page sums.
 */
namespace Galnevex.Library
{
    public class PrintNextPage : PrintObject
    {
        public PrintNextPage(Printer printer)
            : base(printer)
        {
        }

        public override void Prepare(float left, float top)
        {
            PrintSum.ResetPageSum();
        }
    }
}
