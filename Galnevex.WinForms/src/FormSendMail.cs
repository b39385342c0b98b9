using Galnevex.Library;

namespace Galnevex.WinForms
{
    /// <summary>
    /// Sends a print by e-mail as a PDF attachment through the library's SendMail window.
    /// </summary>
    public static class FormSendMail
    {
        /// <summary>
        /// True when the mail was sent.
        /// </summary>
        public static bool OpenSendMail(PrintItem printItem)
        {
            SendMail sendMail = new SendMail(printItem, printItem.Landscape);
            if (sendMail.Aborted)
            {
                Controller.Warning(sendMail.AbortMessage);
                return false;
            }
            return Controller.Open(sendMail);
        }
    }
}
