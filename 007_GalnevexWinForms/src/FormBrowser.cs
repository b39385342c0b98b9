using System;
using System.Windows.Forms;
using Galnevex.Library;

namespace Galnevex.WinForms
{
    // SKELETON (helper B replaces the bodies)
    public class FormBrowser : Form
    {
        protected ToolStrip toolStrip;
        public FormBrowser() { }
        public Browser Browser { get; set; }
        /// <summary>Picking mode: Wybierz/Anuluj, a double click or Enter picks the row (DialogResult.OK).</summary>
        public bool IsDictionary { get; set; }
        protected DataGridViewManager DataGridViewManager { get { throw new NotImplementedException(); } }
        protected virtual void AfterSetBrowser() { }
        protected virtual void FormLoad(object sender, EventArgs e) { }
    }
}
