using System.Windows.Forms;

namespace Galnevex.WinForms
{
    // SKELETON (helper D replaces the bodies)
    public class FormMain : Form
    {
        public FormMain(Galnevex.Library.Main main) { }
    }
}
