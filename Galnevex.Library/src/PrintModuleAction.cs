/*
 * Pairs a caption with a click handler. Execute forwards the sender and event args to that handler
 * and does nothing when none was given.
 */
using System;

namespace Galnevex.Library
{
    public class PrintModuleAction
    {
        private string caption;
        private EventHandler onClick;

        public PrintModuleAction(string caption, EventHandler onClick)
        {
            this.caption = caption;
            this.onClick = onClick;
        }

        public void Execute(object sender, EventArgs e)
        {
            if (this.onClick != null)
                this.onClick(sender, e);
        }

        public string Caption
        {
            get { return caption; }
        }

        public EventHandler OnClick
        {
            get { return onClick; }
        }
    }
}
