using System;
using System.Threading;
using System.Windows.Forms;
using Galnevex.Library;

namespace Galnevex.WinForms
{
    // SKELETON (helper A replaces the bodies)
    public class FormController : IController
    {
        public static Form ShowDictionary(Type browserType) { throw new NotImplementedException(); }
        public static void SaveToPDF(PrintItem printItem, System.Drawing.Printing.PrinterSettings settings) { throw new NotImplementedException(); }
        public Result Show(string message, MessageType type) { throw new NotImplementedException(); }
        public Result Input(string text, out object output, object value = null) { throw new NotImplementedException(); }
        public string SaveFileBox(string title, string filter, string defaultExt, string fileName = "") { throw new NotImplementedException(); }
        public string OpenFileBox(string title, string filter, string defaultExt, string fileName = "") { throw new NotImplementedException(); }
        public long Insert(Editor editor) { throw new NotImplementedException(); }
        public bool Open(Editor editor) { throw new NotImplementedException(); }
        public bool Update(Editor editor, long id) { throw new NotImplementedException(); }
        public long Choice(Choice choice) { throw new NotImplementedException(); }
        public void Reports(Reports reports) { throw new NotImplementedException(); }
        public bool BrowserOpen(Browser browser, bool isDialog) { throw new NotImplementedException(); }
        public bool ViewOpen(Galnevex.Library.View view, bool isDialog) { throw new NotImplementedException(); }
        public void WebBrowser(string url) { throw new NotImplementedException(); }
        public void WebBrowser2(string url) { throw new NotImplementedException(); }
        public void GoToWebsite(string url) { throw new NotImplementedException(); }
        public void Thread(ThreadStart thread) { throw new NotImplementedException(); }
    }
}
