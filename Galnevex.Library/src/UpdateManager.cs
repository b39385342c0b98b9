/*
 * Downloads an update archive on a background thread and launches an external installer. Download
 * uses a lock-protected flag to block a second concurrent download. DownloadFiles writes to a
 * temporary file and renames it to update.zip only after the full copy. Install acts only once
 * IsDownloaded is set, starting InstallUpdate.exe and then ending this process.
 */
using System;
using System.IO;
using System.Threading;
using System.Diagnostics;

namespace Galnevex.Library
{
    /// <summary>
    /// Klasa od pobierania aktualizacji.
    /// </summary>

    public class UpdateManager
    {
        private static bool isDownloaded;
        private static bool isDownloading;
        private static readonly object downloadLock = new object();

        private static void DownloadFiles()
        {
            isDownloading = true;

            string fileName = "update.zip";
            string tempFileName = "update.zip.tmp";

            // The URL folder comes from the subtitle link and the archive name from link, and one
            // specific link value is swapped for a different archive name.
            string link = Utils.ToLink(Main.Subtitle);

            if (link == "kadry-i-place")
            {
                link = "kadry-i-place-new";
            }

            File.Delete(fileName);
            File.Delete(tempFileName);

            Stream stream = Internet.Get("https://www.softwarevendor.example/update/" + Utils.ToLink(Main.Subtitle) + "/" + link + ".zip");
            // A null stream means nothing was downloaded, so the flag is cleared and isDownloaded
            // stays false.
            if (stream == null)
            {
                isDownloading = false;
                return;
            }

            // Writing under the .tmp name first means an interrupted copy never leaves a partial
            // update.zip, because File.Move runs only after a complete copy.
            FileStream fileStream = new FileStream(tempFileName, FileMode.Create);
            stream.CopyTo(fileStream);
            fileStream.Close();
            stream.Close();

            File.Move(tempFileName, fileName);

            isDownloaded = true;
            isDownloading = false;
        }

        public static void Download()
        {
            // The check and the set happen under one lock, so two callers cannot both start a
            // thread.
            lock (downloadLock)
            {
                if (isDownloading)
                {
                    return;
                }
                isDownloading = true;
            }

            Thread thread = new Thread(() =>
            {
                // Any exception from DownloadFiles is swallowed, and finally clears isDownloading
                // so that a later Download call can retry.
                try
                {
                    DownloadFiles();
                }
                catch (Exception)
                {
                }
                finally
                {
                    isDownloading = false;
                }
            });
            thread.Start();
        }

        public static void Install(bool restart)
        {
            if (IsDownloaded)
            {
                try
                {
                    if (restart)
                    {
                        // With restart, the path of the current executable is passed, quoted, as
                        // the installer's argument.
                        Process.Start("InstallUpdate.exe", "\"" + Process.GetCurrentProcess().MainModule.FileName + "\"");
                    }
                    else
                    {
                        Process.Start("InstallUpdate.exe");
                    }
                }
                catch (Exception ex)
                {
                    Controller.Error("Wyjątek podczas instalowania aktualizacji:\r\n\r\n" + ex.Message);
                }

                // Exits with code 1 even if starting the installer failed, once the error has been
                // shown.
                Environment.Exit(1);
            }
        }

        public static bool IsDownloading
        {
            get { return isDownloading; }
        }

        public static bool IsDownloaded
        {
            get { return isDownloaded; }
        }
    }
}
