using System;
using System.Collections;
using System.Windows.Forms;

namespace Galnevex.WinForms
{
    // SKELETON (helper B replaces the bodies)
    public delegate void ViewManagerDataChange(ViewManager viewManager);

    public class ViewManager
    {
    }

    public class DataGridViewManager : ViewManager
    {
        public DataGridView DataGridView { get { throw new NotImplementedException(); } }
        public IEnumerable Columns { get { throw new NotImplementedException(); } }
        public event ViewManagerDataChange ViewManagerDataChange;
        public void InsertClick(object sender, EventArgs e) { throw new NotImplementedException(); }
        public void ViewSummaryClick(object sender, EventArgs e) { throw new NotImplementedException(); }
    }
}
