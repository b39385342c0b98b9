using System;
using Galnevex.Library;

namespace Galnevex.WinForms
{
    /// <summary>
    /// Print window: the parameters of the print module (the library's Print editor), then on
    /// "&amp;Drukuj" the preview of the pages, from which they are printed, saved to PDF or mailed.
    /// A print without parameters goes straight to the preview.
    /// </summary>
    public class FormPrint : FormEditor
    {
        private PrintItem printItem;

        public FormPrint(PrintItem printItem)
        {
            this.printItem = printItem;
            Editor = new Print(printItem);
        }

        /// <summary>
        /// Whether the module asks for any parameter the user can see.
        /// </summary>
        private bool HasParameters
        {
            get
            {
                foreach (EditorField editorField in Editor.Fields)
                {
                    if (!editorField.IsSeparator && editorField.EditorFieldType != EditorFieldType.Hidden)
                        return true;
                }
                return false;
            }
        }

        protected override void FormShown(object sender, EventArgs e)
        {
            base.FormShown(sender, e);
            if (!HasParameters && Post())
                DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        /// <summary>
        /// With the parameters accepted, shows the preview; the parameter window closes with it.
        /// </summary>
        protected override bool Post()
        {
            if (!base.Post())
                return false;
            using (FormPrintPreview preview = new FormPrintPreview(printItem))
            {
                if (preview.Build())
                    preview.ShowDialog(this);
            }
            return true;
        }
    }
}
