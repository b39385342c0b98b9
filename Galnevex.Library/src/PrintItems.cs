using System;
using System.Collections.ObjectModel;

namespace Galnevex.Library
{
    /// <summary>
    /// The print menu of a view, in the order the entries were added. The main print is the first
    /// entry added as main; it is the one sent by e-mail.
    /// </summary>
    public class PrintItems : Collection<PrintItem>
    {
        private PrintItem mainPrint;

        public PrintItem Add(string title, Type printModuleType, bool isMain = false, bool isLandscape = false)
        {
            PrintItem printItem = new PrintItem(title, printModuleType, isLandscape);
            Add(printItem, isMain);
            return printItem;
        }

        public PrintItem Add(string title, CreatePrintDelegate createPrintDelegate, bool isMain = false, bool isLandscape = false)
        {
            PrintItem printItem = new PrintItem(title, createPrintDelegate, isLandscape);
            Add(printItem, isMain);
            return printItem;
        }

        public void Add(PrintItem printItem, bool isMain)
        {
            Add(printItem);
            if (isMain && mainPrint == null)
                mainPrint = printItem;
        }

        public void AddSeparator()
        {
            Add(new PrintItem());
        }

        public PrintItem MainPrint
        {
            get { return mainPrint; }
        }
    }
}
