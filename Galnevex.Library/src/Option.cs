/*
 * Holds the data of one command entry. An entry is one of four kinds: a separator, an action named
 * by a Type plus an OptionActions value, an entry driven by an event handler, or an entry whose
 * Options list holds child entries. Each kind has its own constructor. The three non-separator
 * constructors apply the same caption defaults. Options creates and stores these entries, and
 * Clone makes a shallow copy that shares the handler, child list, parent and tag with its source.
 */
using System;

namespace Galnevex.Library
{
    public class Option
    {
        private string caption;
        private string description;
        private string toolTip;
        private string imageFileName;
        /// <summary>
        /// Child entries. Only the Options-taking constructor sets this, and it is also the only
        /// constructor that makes IsOptions true.
        /// </summary>
        private Options options;
        private EventHandler onClick;
        private string shortCut;
        private bool isSeparator;
        private bool isContext;
        private bool isOptions;
        private Type type;
        private object tag;
        /// <summary>
        /// Says what the entry does when chosen. The handler and child-list constructors fix it to
        /// Click, and the separator constructor leaves it at the enum default.
        /// </summary>
        private OptionActions optionAction;
        private View parent;
        private bool check;

        /// <summary>
        /// Builds a separator: caption, handler and child list stay null. IsContext starts true
        /// here, while the other constructors default isContext to false.
        /// </summary>
        public Option()
        {
            this.isSeparator = true;
            this.isOptions = false;
            this.isContext = true;
        }
        /// <summary>
        /// Builds an action entry without a click handler; the type together with optionAction
        /// describes what happens.
        /// </summary>
        public Option(Type type, OptionActions optionAction, string caption, string imageFileName = "", string description = "", string shortCut = "", string toolTip = "", bool isContext = false)
        {
            this.type = type;
            this.caption = caption;
            this.imageFileName = imageFileName;

            // description and toolTip must not be null, because Length is read on them. An empty
            // string falls back to the caption, so an entry captioned "Save" with both left at ""
            // gets "Save" for both.
            if (description.Length > 0)
                this.description = description;
            else
                this.description = caption;

            this.shortCut = shortCut;

            if (toolTip.Length > 0)
                this.toolTip = toolTip;
            else
                this.toolTip = caption;

            isSeparator = false;
            isOptions = false;
            this.isContext = isContext;
            this.optionAction = optionAction;
            this.check = false;
        }
        /// <summary>
        /// OptionAction is fixed to Click, so the handler is the only behaviour this entry carries.
        /// </summary>
        public Option(EventHandler onClick, string caption, string imageFileName = "", string description = "", string shortCut = "", string toolTip = "", bool isContext = false)
        {
            this.onClick = onClick;
            this.caption = caption;
            this.imageFileName = imageFileName;

            if (description.Length > 0)
                this.description = description;
            else
                this.description = caption;

            this.shortCut = shortCut;

            if (toolTip.Length > 0)
                this.toolTip = toolTip;
            else
                this.toolTip = caption;

            isSeparator = false;
            isOptions = false;
            this.isContext = isContext;
            this.optionAction = OptionActions.Click;
            this.check = false;
        }
        /// <summary>
        /// The child list is stored by reference, so entries added to it later are visible through
        /// Options.
        /// </summary>
        public Option(Options options, string caption, string imageFileName = "", string description = "", string shortCut = "", string toolTip = "", bool isContext = false)
        {
            this.options = options;
            this.caption = caption;
            this.imageFileName = imageFileName;

            if (description.Length > 0)
                this.description = description;
            else
                this.description = caption;

            this.shortCut = shortCut;

            if (toolTip.Length > 0)
                this.toolTip = toolTip;
            else
                this.toolTip = caption;

            isSeparator = false;
            isOptions = true;
            this.isContext = isContext;
            this.optionAction = OptionActions.Click;
            this.check = false;
        }

        public string Caption
        {
            get { return caption; }
            set { caption = value; }
        }

        public bool Check
        {
            get { return check; }
            set { check = value; }
        }

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        public string ToolTip
        {
            get { return toolTip; }
            set { toolTip = value; }
        }

        public string ImageFileName
        {
            get { return imageFileName; }
            set { imageFileName = value; }
        }

        public EventHandler OnClick
        {
            get { return onClick; }
            set { onClick = value; }
        }

        public string ShortCut
        {
            get { return shortCut; }
            set { shortCut = value; }
        }

        public object Tag
        {
            get { return tag; }
            set { tag = value; }
        }

        public bool IsSeparator
        {
            get { return isSeparator; }
        }

        public bool IsOptions
        {
            get { return isOptions; }
        }

        public bool IsContext
        {
            get { return isContext; }
            set { isContext = value; }
        }

        public bool IsButton
        {
            // True when the caption is null or empty, or when upper-casing changes it. "Save"
            // gives true and "SAVE" gives false. A caption with no letters, such as "123", also
            // gives false.
            get { return (!String.IsNullOrEmpty(this.caption) && this.caption.ToUpper() != this.caption) || String.IsNullOrEmpty(this.caption); }
        }

        public Options Options
        {
            get { return options; }
        }

        public Type Type
        {
            get { return type; }
            set { type = value; }
        }

        public OptionActions OptionAction
        {
            get { return optionAction; }
            set { optionAction = value; }
        }

        public View Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        /// <summary>
        /// MemberwiseClone copies fields shallowly. The copy shares onClick, options, parent, tag
        /// and type with the original, so editing the shared child list affects both.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
