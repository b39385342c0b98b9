using System;
using System.Windows.Forms;
using Galnevex.Library;

namespace Galnevex.WinForms
{
    // SKELETON (helper C replaces the bodies)
    public class FormEditor : Form
    {
        protected Button buttonSave;
        public FormEditor() { }
        public Editor Editor { get; set; }
        protected int MarginTop { get; set; }
        protected int MarginBottom { get; set; }
        protected int Space { get; set; }
        protected int TextBoxHeight { get { throw new NotImplementedException(); } }
        protected int TabsHeight { get { throw new NotImplementedException(); } }
        protected int ButtonsHeight { get { throw new NotImplementedException(); } }
        protected int ButtonWidth { get { throw new NotImplementedException(); } }
        protected TabControl LastTabControl { get { throw new NotImplementedException(); } }
        protected Control LastParentControl { get; set; }
        protected Button LastButton { get { throw new NotImplementedException(); } }
        protected virtual void CreateForm() { }
        protected virtual void FormLoad(object sender, EventArgs e) { }
        protected virtual void FormShown(object sender, EventArgs e) { }
        protected virtual void FormActivated(object sender, EventArgs e) { }
        protected virtual void BeforeInsert() { }
        protected virtual bool Post() { throw new NotImplementedException(); }
        protected Control GetControl(string name, Type type = null) { throw new NotImplementedException(); }
        protected void AddPictureBox(int left, int top, string imageFileName, int width, int height) { throw new NotImplementedException(); }
        protected void AddTabControl(int left, int top, int width, int height) { throw new NotImplementedException(); }
        protected void AddSpeedButton(int left, int top, int width, int height, string text, string imageFileName, EventHandler onClick) { throw new NotImplementedException(); }
        protected void MoveControl(string name, int left, int width) { throw new NotImplementedException(); }
        protected void RefreshFields(bool all = false) { throw new NotImplementedException(); }
        protected DataGridViewManager GetDataGridViewManager(string gridName, int index) { throw new NotImplementedException(); }
        protected ToolStripMenuItem AddToolStripMenuItem(ContextMenuStrip menu, string text, string imageFileName, EventHandler onClick, string shortcut) { throw new NotImplementedException(); }
        public long Insert() { throw new NotImplementedException(); }
        public bool Update(long id) { throw new NotImplementedException(); }
        public bool Open() { throw new NotImplementedException(); }
    }
}
