using System;
using System.Collections.ObjectModel;
using System.Data;

namespace Galnevex.Library
{
    /// <summary>
    /// One entry of a view's print menu: a title and either a print module type or a method that
    /// adds the print to a PrintManager. Rows are the records chosen for the print.
    /// </summary>
    public class PrintItem
    {
        private string title;
        private Type printModuleType;
        private CreatePrintDelegate createPrintDelegate;
        private bool landscape;
        private bool isSeparator;
        private Collection<DataRow> rows;
        private PrintModule printModule;
        private EditorSection parameters;
        private EventDelegate refreshView;

        public PrintItem(string title, Type printModuleType, bool isLandscape)
        {
            this.title = title;
            this.printModuleType = printModuleType;
            this.landscape = isLandscape;
        }

        public PrintItem(string title, CreatePrintDelegate createPrintDelegate, bool isLandscape)
        {
            this.title = title;
            this.createPrintDelegate = createPrintDelegate;
            this.landscape = isLandscape;
        }

        /// <summary>
        /// A separator between menu entries.
        /// </summary>
        internal PrintItem()
        {
            this.title = "";
            this.isSeparator = true;
        }

        public string Title
        {
            get { return title; }
        }

        public Type PrintModuleType
        {
            get { return printModuleType; }
        }

        public bool Landscape
        {
            get { return landscape; }
        }

        public bool IsSeparator
        {
            get { return isSeparator; }
        }

        /// <summary>
        /// New rows drop the module built for the previous ones.
        /// </summary>
        public Collection<DataRow> Rows
        {
            get
            {
                if (rows == null)
                    rows = new Collection<DataRow>();
                return rows;
            }
            set
            {
                rows = value;
                printModule = null;
            }
        }

        /// <summary>
        /// The module whose parameters the parameter window shows, or the one the last print
        /// built.
        /// </summary>
        public PrintModule PrintModule
        {
            get { return printModule; }
            set { printModule = value; }
        }

        public EventDelegate RefreshView
        {
            get { return refreshView; }
            set { refreshView = value; }
        }

        /// <summary>
        /// Parameter values given without the parameter window ("Section.Key" fields); they win over
        /// the saved ones.
        /// </summary>
        public void SetParameters(EditorSection parameters)
        {
            this.parameters = parameters;
        }

        /// <summary>
        /// Adds the print to the print manager, whose printer must be set. A module type is built
        /// afresh for each print, taking the parameters of the module the parameter window showed;
        /// with Separate on and several rows, one module is built and printed for each row. An
        /// aborted module prints nothing.
        /// </summary>
        public void CreatePrint(PrintManager printManager)
        {
            printManager.Title = title;
            if (createPrintDelegate != null)
            {
                createPrintDelegate(printManager);
                return;
            }
            if (printModuleType == null)
                return;

            PrintModule source = printModule;
            PrintModule module = null;
            if (source == null)
            {
                module = CreateModule(printManager, Rows, null);
                source = module;
                printModule = module;
            }
            if (source.Aborted)
                return;
            source.StoreParameters();

            if (source.Separate && Rows.Count > 1)
            {
                foreach (DataRow row in Rows)
                {
                    Collection<DataRow> oneRow = new Collection<DataRow>();
                    oneRow.Add(row);
                    Print(CreateModule(printManager, oneRow, source));
                }
            }
            else
            {
                Print(module ?? CreateModule(printManager, Rows, source));
            }
        }

        private PrintModule CreateModule(PrintManager printManager, Collection<DataRow> rows, PrintModule source)
        {
            // The constructor must take (PrintManager, Collection<DataRow>), as for the parameter
            // window.
            PrintModule module = printModuleType.GetConstructor(new[] { typeof(PrintManager), typeof(Collection<DataRow>) }).Invoke(new object[] { printManager, rows }) as PrintModule;
            module.RefreshView = refreshView;
            // A module that does not name itself prints under the menu title.
            if (module.Title == module.Name)
                module.Title = title;
            if (source != null)
                CopyParameters(source.Parameters, module);
            if (parameters != null)
                CopyParameters(parameters, module);
            return module;
        }

        private static void CopyParameters(EditorSection from, PrintModule module)
        {
            foreach (EditorField field in from.Fields)
            {
                if (field.IsSeparator || !module.Parameters.Exists(field.ColumnName))
                    continue;
                if (field.IsNull)
                    module.Parameters[field.ColumnName].Clear();
                else
                    module.Parameters[field.ColumnName].Value = field.Value;
            }
        }

        private static void Print(PrintModule module)
        {
            if (!module.Aborted)
                module.CreatePrint();
        }
    }
}
