/*
 * Interface through which library code reaches the user: messages and input, file pickers,
 * editors, choices, reports, browsers and views, web pages, and background work.
 */
using System.Threading;

namespace Galnevex.Library
{  
    public interface IController
    {
        Result Show(string message, MessageType type);

        Result Input(string text, out object output, object value = null);

        string SaveFileBox(string title, string filter, string defaultExt, string fileName = "");

        string OpenFileBox(string title, string filter, string defaultExt, string fileName = "");

        long Insert(Editor editor);

        bool Open(Editor editor);

        bool Update(Editor editor, long id);

        long Choice(Choice choice);

        void Reports(Reports reports);

        bool BrowserOpen(Browser browser, bool isDialog);

        bool ViewOpen(View view, bool isDialog);

        void WebBrowser(string url);

        void WebBrowser2(string url);

        void GoToWebsite(string url);

        /// <summary>
        /// Work started here shares the database connection with the windows, and
        /// DataBaseProviderMySQL locks that connection around each statement.
        /// </summary>
        void Thread(ThreadStart thread);
        
    }
}
