namespace Galnevex.Library
{
    /// <summary>
    /// Base of every element the PrintManager lays out. Width and height are virtual units, percent
    /// of the printable width and height; a plain PrintObject is an empty box that only takes space.
    /// </summary>
    public class PrintObject
    {
        private Printer printer;
        private float width;
        private float height;

        public PrintObject(Printer printer)
            : this(printer, 0, 0)
        {
        }

        public PrintObject(Printer printer, float width, float height)
        {
            // The fields are set directly: subclasses override Width and Height and their setters
            // need fields that are not assigned yet while this constructor runs.
            this.printer = printer;
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Draws the object with its top left corner at the given virtual position. The base object
        /// draws nothing.
        /// </summary>
        public virtual void Prepare(float left, float top)
        {
        }

        public Printer Printer
        {
            get { return printer; }
        }

        public virtual float Width
        {
            get { return width; }
            set { width = value; }
        }

        public virtual float Height
        {
            get { return height; }
            set { height = value; }
        }
    }
}
