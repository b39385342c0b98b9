/*
 * Gives each derived object shared state: a short display name and title taken from its type, a
 * data slot, a default size, an abort flag with a message, a simple stopwatch and printer setup.
 * The constructor derives Name and Title once. Abort is the only way to set the abort state, and
 * it then calls the OnAbort hook. StartTimer must run before StopTimer so the logged time has a
 * start point.
 */
using System;
using System.Resources;
using System.Xml.Serialization;

namespace Galnevex.Library
{
    public class Base
    {
        private string name;
        private string title;
        private object data;
        private bool aborted;
        private string abortMessage;
        private int width;
        private int height;
        private bool resize;
        /// <summary>
        /// Start moment written by StartTimer and read by StopTimer to compute the elapsed
        /// milliseconds.
        /// </summary>
        private DateTime timer;

        public Base()
        {
            // For a type that does not override ToString this is the full type name, and only the
            // part after the last dot is kept, so "Galnevex.Library.Base" becomes "Base"; a name
            // whose only dot is at index 0 stays as it is, because the test needs an index above
            // 0.
            Name = ToString();
            if ((Name != null) && (Name.LastIndexOf(".") > 0))
            {
                Name = Name.Substring(Name.LastIndexOf(".") + 1);
            }
            // Title is virtual, so a derived override of its setter runs here, before the derived
            // constructor body has run.
            Title = Name;
            aborted = false;
            width = 0;
            height = 0;
            resize = false;
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        public virtual string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
            }
        }

        public virtual object Data
        {
            get
            {
                return data;
            }
            set
            {
                data = value;
            }
        }

        public int Width
        {
            get
            {
                return width;
            }
            set
            {
                width = value;
            }
        }

        public int Height
        {
            get
            {
                return height;
            }
            set
            {
                height = value;
            }
        }

        public bool Resize
        {
            get
            {
                return resize;
            }
            set
            {
                resize = value;
            }
        }

        /// <summary>
        /// Read-only to callers; only the constructor, which clears it, and Abort, which sets it,
        /// write the flag.
        /// </summary>
        public bool Aborted
        {
            get
            {
                return aborted;
            }
        }

        public string AbortMessage
        {
            get
            {
                return abortMessage;
            }
        }

        public void SetDefaultSize(int width, int height, bool resize = false)
        {
            Width = width;
            Height = height;
            Resize = resize;
        }

        /// <summary>
        /// The flag and message are stored before OnAbort runs, so an override already sees Aborted
        /// as true and can read AbortMessage.
        /// </summary>
        public void Abort(string message = "")
        {
            aborted = true;
            abortMessage = message;
            OnAbort();
        }

        protected virtual void OnAbort()
        {
        }

        /// <summary>
        /// The base handles no code and reports false; derived types override this to react to a
        /// scanned code.
        /// </summary>
        public virtual bool BarcodeRead(string code)
        {
            return false;
        }

        protected void StartTimer()
        {
            timer = DateTime.Now;
        }

        /// <summary>
        /// With "Load" the logged text is "Load: 12.5 ms", and with the default empty message it is
        /// just "12.5 ms"; the result goes to Controller.Information.
        /// </summary>
        protected void StopTimer(string message = "")
        {
            if (message != "")
            {
                message = message + ": ";
            }
            message = message + (DateTime.Now - timer).TotalMilliseconds.ToString() + " ms";
            Controller.Information(message);
        }

        /// <summary>
        /// Reads the font scale and the four margins from the "Printer" settings section, falling
        /// back to 0 and the foot flag to false. The margins are applied to printManager itself,
        /// and only the font scale is set on the returned PrintFunctions.
        /// </summary>
        protected PrintFunctions CreatePrintFunctions(PrintManager printManager)
        {
            PrintFunctions printFunctions = new PrintFunctions(printManager);
            printFunctions.SetFontScale(Settings.ReadInt("Printer", "Font.Size", 0L));
            printManager.SetMargins(Settings.ReadFloat("Printer", "Margin.Top", 0f), Settings.ReadFloat("Printer", "Margin.Right", 0f), Settings.ReadFloat("Printer", "Margin.Bottom", 0f), Settings.ReadFloat("Printer", "Margin.Left", 0f), Settings.ReadBool("Printer", "Foot", false));
            return printFunctions;
        }
    }
}
