/*
 * Closes a print run. When prepared, it asks an optional delegate for a file name, passes that
 * name to Printer.EndDocument and keeps it in FileName. Title, recipient and message are only held
 * as properties.
 */
namespace Galnevex.Library
{
    public class PrintEndDocument : PrintObject
    {
        private string title;
        private string recipient;
        private string message;
        private string fileName;
        private ReplaceMethodDelegate replaceMethod;

        public PrintEndDocument(Printer printer, ReplaceMethodDelegate replaceMethod, string title, string recipient, string message)
            : base(printer)
        {
            this.replaceMethod = replaceMethod;
            this.title = title;
            this.recipient = recipient;
            this.message = message;
        }

        public override void Prepare(float left, float top)
        {
            // Starts empty so EndDocument still gets a string when no delegate was given. This
            // local shadows the fileName field.
            string fileName = "";
            if (replaceMethod != null)
                replaceMethod(out fileName);
            Printer.EndDocument(fileName);

            // Stored after EndDocument, so FileName reads back exactly the name that was passed.
            this.fileName = fileName;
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

        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }
    }
}
