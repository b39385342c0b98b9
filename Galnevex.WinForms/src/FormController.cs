using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Galnevex.Library;

namespace Galnevex.WinForms
{
    /// <summary>
    /// The library's IController for Windows Forms. A window for a library type Ns.X is the
    /// program's form Ns.WinForms.FormX when there is one, else the generic FormEditor, FormBrowser
    /// or FormView. Calls from a background thread are carried over to the interface thread.
    /// </summary>
    public class FormController : IController
    {
        private readonly SynchronizationContext context;
        private readonly System.Threading.Thread uiThread;

        /// <summary>
        /// Must be made on the interface thread.
        /// </summary>
        public FormController()
        {
            context = SynchronizationContext.Current as WindowsFormsSynchronizationContext ?? new WindowsFormsSynchronizationContext();
            uiThread = System.Threading.Thread.CurrentThread;
        }

        /// <summary>
        /// Sets the library's hooks for Windows Forms: Utils.IsWinForms, PrintImageDriver.Instance
        /// and Controller.IController. Call it first, on the interface thread.
        /// </summary>
        public static void Initialize()
        {
            Utils.IsWinForms = true;
            PrintImageDriver.Instance = new PrintImageDriverWinForms();
            Controller.IController = new FormController();
        }

        #region Forms by name

        /// <summary>
        /// The program's form for a library type: Ns.WinForms.Form + name, searched in the entry
        /// assembly, then in the loaded ones; it must derive from formBase and have a parameterless
        /// constructor. Null when there is none.
        /// </summary>
        public static Type FindFormType(Type type, Type formBase)
        {
            string name = type.Namespace + ".WinForms.Form" + type.Name;
            List<Assembly> assemblies = new List<Assembly>();
            Assembly entry = Assembly.GetEntryAssembly();
            if (entry != null)
                assemblies.Add(entry);
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!assemblies.Contains(assembly))
                    assemblies.Add(assembly);
            }
            foreach (Assembly assembly in assemblies)
            {
                Type formType = assembly.GetType(name, false);
                if (formType != null && formBase.IsAssignableFrom(formType) && !formType.IsAbstract
                    && formType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                    return formType;
            }
            return null;
        }

        /// <summary>
        /// The form for the editor, holding this editor in place of the one its constructor made.
        /// </summary>
        public static FormEditor CreateEditorForm(Editor editor)
        {
            Type formType = FindFormType(editor.GetType(), typeof(FormEditor)) ?? typeof(FormEditor);
            FormEditor form = (FormEditor)Activator.CreateInstance(formType, true);
            form.Editor = editor;
            return form;
        }

        /// <summary>
        /// The form for a view: a FormBrowser (or the program's subclass) holding a Browser, else a
        /// FormView.
        /// </summary>
        public static Form CreateViewForm(Galnevex.Library.View view)
        {
            if (view is Browser browser)
            {
                Type formType = FindFormType(browser.GetType(), typeof(FormBrowser)) ?? typeof(FormBrowser);
                FormBrowser form = (FormBrowser)Activator.CreateInstance(formType, true);
                form.Browser = browser;
                return form;
            }
            return new FormView(view);
        }

        /// <summary>
        /// The form for a new view of the type. A program's form that makes its own browser of the
        /// type keeps it and no second one is made: a browser's constructor may hook itself up (to
        /// the KSeF state, for one), so the one shown must be the one made last.
        /// </summary>
        public static Form CreateViewForm(Type viewType)
        {
            Type formType = FindFormType(viewType, typeof(FormBrowser));
            if (formType != null)
            {
                FormBrowser form = (FormBrowser)Activator.CreateInstance(formType, true);
                if (form.Browser != null && form.Browser.GetType() == viewType)
                    return form;
                form.Dispose();
            }
            return CreateViewForm((Galnevex.Library.View)Activator.CreateInstance(viewType));
        }

        #endregion

        #region Static helpers of the programs

        /// <summary>
        /// Shows a new view of the type as a picking dialog and returns the closed form: its
        /// DialogResult is OK and Browser.Row holds the record when one was picked.
        /// </summary>
        public static Form ShowDictionary(Type browserType)
        {
            Form form = CreateViewForm(browserType);
            SetDictionary(form);
            form.ShowDialog();
            return form;
        }

        /// <summary>
        /// Saves the print to a PDF file chosen by the user, named after the print by default. The
        /// PDF is A4 in the item's orientation, so the printer settings are not needed.
        /// </summary>
        public static void SaveToPDF(PrintItem printItem, System.Drawing.Printing.PrinterSettings settings)
        {
            PrintManager printManager = new PrintManager();
            printManager.Printer = new PrinterPDF();
            printManager.Landscape = printItem.Landscape;
            printItem.CreatePrint(printManager);
            if (printItem.PrintModule != null && printItem.PrintModule.Aborted)
            {
                if (!string.IsNullOrEmpty(printItem.PrintModule.AbortMessage))
                    Controller.Warning(printItem.PrintModule.AbortMessage);
                return;
            }
            printManager.Prepare();

            string name = printManager.FileName;
            if (string.IsNullOrEmpty(name))
                name = printManager.FileNamePattern;
            if (string.IsNullOrEmpty(name))
                name = printItem.Title;
            string fileName = Controller.SaveFileBox("Zapisz do PDF", "Dokument PDF (*.pdf)|*.pdf", "pdf", Utils.ToFileName(name) + ".pdf");
            if (fileName == "")
                return;
            printManager.SaveToFile(fileName);
        }

        /// <summary>
        /// Opens the address in the system's web browser; false, with a warning, when that fails.
        /// </summary>
        public static bool OpenInSystemBrowser(string url)
        {
            try
            {
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
                return true;
            }
            catch (Exception)
            {
            }
            try
            {
                Process.Start(new ProcessStartInfo("xdg-open", "\"" + url.Replace("\"", "%22") + "\"") { UseShellExecute = false });
                return true;
            }
            catch (Exception)
            {
            }
            MessageBox.Show("Nie udało się otworzyć adresu:\r\n" + url, Caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return false;
        }

        #endregion

        #region IController

        public Result Show(string message, MessageType type)
        {
            return OnUIThread(() =>
            {
                switch (type)
                {
                    case MessageType.QuestionYesNo:
                        return ToResult(MessageBox.Show(message, Caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question), Result.No);
                    case MessageType.QuestionYesNoCancel:
                        return ToResult(MessageBox.Show(message, Caption, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question), Result.Cancel);
                    case MessageType.Warning:
                        MessageBox.Show(message, Caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return Result.Ok;
                    case MessageType.Error:
                        MessageBox.Show(message, Caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return Result.Ok;
                    default:
                        MessageBox.Show(message, Caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return Result.Ok;
                }
            });
        }

        /// <summary>
        /// Ok with the entered value in output, or Cancel with the starting value.
        /// </summary>
        public Result Input(string text, out object output, object value = null)
        {
            object entered = value;
            Result result = OnUIThread(() =>
            {
                using (FormInput form = new FormInput(text, value))
                {
                    if (form.ShowDialog() != DialogResult.OK)
                        return Result.Cancel;
                    entered = form.Value;
                    return Result.Ok;
                }
            });
            output = entered;
            return result;
        }

        /// <summary>
        /// The chosen file, or "" when the box was cancelled.
        /// </summary>
        public string SaveFileBox(string title, string filter, string defaultExt, string fileName = "")
        {
            return OnUIThread(() =>
            {
                using (SaveFileDialog dialog = new SaveFileDialog())
                    return FileBox(dialog, title, filter, defaultExt, fileName);
            });
        }

        /// <summary>
        /// The chosen file, or "" when the box was cancelled.
        /// </summary>
        public string OpenFileBox(string title, string filter, string defaultExt, string fileName = "")
        {
            return OnUIThread(() =>
            {
                using (OpenFileDialog dialog = new OpenFileDialog())
                    return FileBox(dialog, title, filter, defaultExt, fileName);
            });
        }

        /// <summary>
        /// The new record's id, or 0 when the insert was cancelled.
        /// </summary>
        public long Insert(Editor editor)
        {
            return OnUIThread(() =>
            {
                using (FormEditor form = CreateEditorForm(editor))
                    return form.Insert();
            });
        }

        public bool Open(Editor editor)
        {
            return OnUIThread(() =>
            {
                using (FormEditor form = CreateEditorForm(editor))
                    return form.Open();
            });
        }

        public bool Update(Editor editor, long id)
        {
            return OnUIThread(() =>
            {
                using (FormEditor form = CreateEditorForm(editor))
                    return form.Update(id);
            });
        }

        /// <summary>
        /// The chosen id, or 0 when the choice was cancelled.
        /// </summary>
        public long Choice(Choice choice)
        {
            return OnUIThread(() =>
            {
                using (FormChoice form = new FormChoice(choice))
                    return form.Choose();
            });
        }

        public void Reports(Reports reports)
        {
            OnUIThread(() =>
            {
                using (FormReports form = new FormReports(reports))
                    form.ShowDialog();
                return true;
            });
        }

        /// <summary>
        /// As a dialog: true when a record was picked (Browser.Row). Otherwise the window opens
        /// beside the others and the result is false, as nothing is picked.
        /// </summary>
        public bool BrowserOpen(Browser browser, bool isDialog)
        {
            return ViewOpen(browser, isDialog);
        }

        /// <summary>
        /// As BrowserOpen, for any view.
        /// </summary>
        public bool ViewOpen(Galnevex.Library.View view, bool isDialog)
        {
            return OnUIThread(() =>
            {
                Form form = CreateViewForm(view);
                if (!isDialog)
                {
                    form.Show();
                    return false;
                }
                SetDictionary(form);
                using (form)
                    return form.ShowDialog() == DialogResult.OK;
            });
        }

        /// <summary>
        /// Shows an address or an HTML page given as text.
        /// </summary>
        public void WebBrowser(string url)
        {
            OnUIThread(() =>
            {
                using (FormWebBrowser form = new FormWebBrowser(url))
                    form.ShowDialog();
                return true;
            });
        }

        public void WebBrowser2(string url)
        {
            WebBrowser(url);
        }

        public void GoToWebsite(string url)
        {
            OnUIThread(() => OpenInSystemBrowser(url));
        }

        /// <summary>
        /// Runs the work on a background thread under a wait cursor. When it ends, on the interface
        /// thread, an exception is shown and the editor window it was started from refreshes its
        /// fields (Editor.Refresh).
        /// </summary>
        public void Thread(ThreadStart thread)
        {
            Form form = OnUIThread(() =>
            {
                Form active = Form.ActiveForm;
                if (!(active is FormEditor))
                {
                    foreach (Form open in Application.OpenForms)
                    {
                        if (open is FormEditor && open.Visible)
                            active = open;
                    }
                }
                if (active != null)
                    active.UseWaitCursor = true;
                return active;
            });

            System.Threading.Thread worker = new System.Threading.Thread(() =>
            {
                Exception error = null;
                try
                {
                    thread();
                }
                catch (Exception exception)
                {
                    error = exception;
                }
                context.Post(delegate
                {
                    if (form != null && !form.IsDisposed)
                    {
                        form.UseWaitCursor = false;
                        if (form is FormEditor formEditor && formEditor.Editor != null)
                            formEditor.Editor.Refresh();
                    }
                    if (error != null)
                        Show(error.Message, MessageType.Error);
                }, null);
            });
            worker.IsBackground = true;
            worker.Start();
        }

        #endregion

        #region Helpers

        private static string Caption
        {
            get { return (Main.Title + " " + Main.Subtitle).Trim(); }
        }

        /// <summary>
        /// Yes and No as they are; any other answer (Cancel, or the box closed) is otherwise.
        /// </summary>
        internal static Result ToResult(DialogResult dialogResult, Result otherwise)
        {
            if (dialogResult == DialogResult.Yes)
                return Result.Yes;
            if (dialogResult == DialogResult.No)
                return Result.No;
            return otherwise;
        }

        /// <summary>
        /// Puts a view's window into picking mode.
        /// </summary>
        private static void SetDictionary(Form form)
        {
            if (form is FormBrowser formBrowser)
                formBrowser.IsDictionary = true;
            else if (form is FormView formView)
                formView.IsDictionary = true;
        }

        private static string FileBox(FileDialog dialog, string title, string filter, string defaultExt, string fileName)
        {
            dialog.Title = title;
            dialog.Filter = filter;
            dialog.DefaultExt = defaultExt;
            dialog.AddExtension = true;
            dialog.FileName = fileName ?? "";
            return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : "";
        }

        /// <summary>
        /// Runs the function on the interface thread, waiting for its result.
        /// </summary>
        private T OnUIThread<T>(Func<T> function)
        {
            if (System.Threading.Thread.CurrentThread == uiThread)
                return function();
            T result = default(T);
            Exception error = null;
            context.Send(delegate
            {
                try
                {
                    result = function();
                }
                catch (Exception exception)
                {
                    error = exception;
                }
            }, null);
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
            return result;
        }

        #endregion
    }
}
