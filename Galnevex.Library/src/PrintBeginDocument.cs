/*
 * Marks the start of a print run. When prepared, it opens a new document on the Printer and clears
 * the running page sums. Title, recipient and message are only stored and exposed through
 * properties.
 */
namespace Galnevex.Library
{
    public class PrintBeginDocument : PrintObject
    {
        private string title;
        private string recipient;
        private string message;

        public PrintBeginDocument(Printer printer, string title, string recipient, string message)
            : base(printer)
        {
            this.title = title;
            this.recipient = recipient;
            this.message = message;
        }

        public override void Prepare(float left, float top)
        {
            // BeginDocument runs first. ResetPageSum only acts if a PrintSum has been built since
            // the last PrintSum.Clear.
            Printer.BeginDocument();
            PrintSum.ResetPageSum();
        }

        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        public string Recipient
        {
            get { return recipient; }
            set { recipient = value; }
        }

        public string Message
        {
            get { return message; }
            set { message = value; }
        }
    }
}
