using System;
using System.Windows.Forms;

namespace ConnectionConfig
{
    static class Program
    {
        /// <summary>
        /// With no argument the connection window opens; with a file name the server database of
        /// connection.xml is dumped into that file and Start's result is the exit code.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            if (args.Length > 0)
                return new DumpToFile(args[0]).Start();
            Application.Run(new FormMain());
            return 0;
        }
    }
}
