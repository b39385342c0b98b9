/*
 * Command-line entry point that copies the database in args[0] into a newly created database at
 * args[1], using args[2] as the progress window's caption. Only the source database reports
 * progress. It returns -1 for fewer than three arguments, -3 when the source file is missing, -4
 * on any exception and 0 on success.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace ImportExport
{
    static class Program
    {
        /// <summary>
        /// Punkt wejścia dla aplikacji.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            try
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                if (args.Length < 3)
                    return -1;

                if (!File.Exists(args[0]))
                    return -3;

                FormProgress formProgress = new FormProgress();
                formProgress.Text = args[2];

                DataBase dbA = new DataBase();
                dbA.ProgressDelegate = new ProgressDelegage(formProgress.ProgressDelegate);
                dbA.Connect(args[0], DataBaseMode.OpenWrite);

                DataBase dbB = new DataBase();
                // Create mode deletes or overwrites any existing file at args[1].
                dbB.Connect(args[1], DataBaseMode.Create);

                dbA.CopyTo(dbB);

                dbB.Close();
                dbA.Close();
            }
            catch (Exception)
            {
                return -4;
            }

            return 0;
        }
    }
}
