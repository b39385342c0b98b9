/*
 * Mail form that either starts without content or, when given a PrintItem, renders the print to
 * PDF in memory and fills the subject, recipient, body and attachment from the print manager. Open
 * calls Prepare after the base open and switches to insert mode; Create defines the fields and
 * adds the attachment field only for a print. Sending happens inside AbsoluteValidation according
 * to the Mail/Way setting: 0 posts an XML request to a remote web service, and 2 sends over SMTP
 * with credentials from the settings. A failed send returns false with a message, and SaveData
 * stores only the copy and confirmation preferences.
 */
using System;
using System.Net;
using System.Net.Mail;
using System.Text;
using System.Diagnostics;
using System.IO;

namespace Galnevex.Library
{
    /// <summary>
    /// Formularz służący do wysłania oraz zapisania maila.
    /// </summary>

	public class SendMail : Editor
	{
        /// <summary>
        /// When null, the form is a plain message with no attachment field and no print-module
        /// callback.
        /// </summary>
        private PrintItem printItem;
        private bool landscape;

        // Metoda tworząca obiekt

        public SendMail()
        {
            Title = "E-mail";
            ImageFileName = "mailsend.png";
            ButtonText = "&Wyślij";
        }

        // Metoda tworząca obiekt

        public SendMail(PrintItem printItem, bool landscape)
        {
            Title = "E-mail";
            ImageFileName = "mailsend.png";
            ButtonText = "&Wyślij";

            this.printItem = printItem;
            this.landscape = landscape;
            
            // An empty or whitespace-only company address aborts the form, because both sending
            // paths use it as the sender.
            if (Settings.ReadString("DaneFirmy", "Email", "").Trim().Length == 0)
            {
                Abort("Brak adresu e-mail nadawcy. Zdefiniuj adres e-mail nadawcy w Konfiguracji i spróbuj ponownie.");
                return;
            }
        }

        // Funkcja ustawia wartości domyślne formularza

        public void Prepare()
        {
            if (printItem != null)
            {
                // Output goes to PrinterPDF, so the attachment is the PDF bytes read back from the
                // memory stream below.
                PrintManager printManager = new PrintManager();
                printManager.Printer = new PrinterPDF();
                printManager.Landscape = landscape;
                printManager.IsMail = true;
                printItem.CreatePrint(printManager);
                printManager.Prepare();

                MemoryStream memoryStream = new MemoryStream();
                
                printManager.SaveToStream(memoryStream);
                memoryStream.Position = 0;

                // Przygotowuje pole załącznika

                this["SUBJECT"].Value      = printManager.Title;
                this["RECIPIENT"].Value    = printManager.Recipient;
                // %WYDRUK_NAZWA% in the print manager's message template is replaced by the print
                // item title.
                this["CONTENT"].Value      = printManager.Message.Replace("%WYDRUK_NAZWA%", printItem.Title);

                // Nazwa pliku - pdf

                if (!String.IsNullOrEmpty(printManager.FileName))
                {
                    // The file name comes from printManager.FileName, else printManager.Title,
                    // else this form's Title, each passed through Utils.ToFileName with .pdf
                    // appended; for example, an empty FileName and a Title "X" give
                    // ToFileName("X") + ".pdf".
                    this["FILENAME"].Value = Utils.ToFileName(printManager.FileName) + ".pdf";
                }
                else if (!String.IsNullOrEmpty(printManager.Title))
                {
                    this["FILENAME"].Value = Utils.ToFileName(printManager.Title) + ".pdf";
                }
                else
                {
                    this["FILENAME"].Value = Utils.ToFileName(Title) + ".pdf";
                }
                // ATTACHMENT holds the raw PDF bytes, while FILENAME is only the name used when
                // the bytes are saved or sent.
                this["ATTACHMENT"].Value = memoryStream.ToArray();
            }
            else if (OwnerView is Grid)
            {
                // Without a print, a grid owner supplies the recipient from its EMAIL value.
                this["RECIPIENT"].Value = (OwnerView as Grid).RowValueAsString("EMAIL");
            }

            // These defaults apply in both cases; SEND_COPY and CONFIRM reuse the choices that
            // SaveData stored last time.
            this["SEND_COPY"].Value = Settings.ReadBool("SendMail", "SendCopy", false);
            this["CC"].Value = Settings.ReadString("Kontrahenci", "DW", "");
            this["CONFIRM"].Value = Settings.ReadBool("SendMail", "Confirm", false);
        }

        // Metoda tworzy wszystkie pola formularza

        public override void Create()
        {
            AddSection("Wiadomość");
            AddDataField("Adres e-mail odbiorcy", "RECIPIENT", EditorFieldType.EMails, true);
            AddDataField("Kopia do", "CC", EditorFieldType.EMail);
            AddDataField("Wyślij kopię do siebie", "SEND_COPY", EditorFieldType.Boolean);
            AddDataField("Temat", "SUBJECT", EditorFieldType.Text);
            AddDataField("Treść", "CONTENT", EditorFieldType.LongText);
            
            if (printItem != null)
            {
                AddDataField("Załącznik", "FILENAME", EditorFieldType.FileOpen);
            }

            AddDataField("Żądaj potwierdzenia doręczenia", "CONFIRM", EditorFieldType.Boolean);
        }

        // Metoda wywoływana podczas otworzenia formularza

        public override void Open()
        {
            base.Open();

            Prepare();
            EditorMode = EditorMode.Insert;
        }

        // Metoda wywoływana podczas próby przesłania formularza

        public override bool AbsoluteValidation(out string message)
        {
            message = "";

            // Selects the sending path: 0 is the web service and 2 is direct SMTP.
            int way = Settings.ReadInt("Mail", "Way", 0);

            if (way == 0)
            {
                // Builds the request. The recipient and CC strings double as display names, and
                // the license code and application subtitle are sent with it.
                XMLBuilder builder = new XMLBuilder();
                builder.Open("Mail");
                builder.Add("Application", Main.Subtitle);
                builder.Add("Code", License.Code);
                builder.Add("From", Settings.ReadString("DaneFirmy", "Email", ""));
                builder.Add("FromName", Settings.ReadString("DaneFirmy", "NazwaFirmy", ""));
                builder.Add("To", this["RECIPIENT"].AsString);
                builder.Add("ToName", this["RECIPIENT"].AsString);
                builder.Add("CopyTo", this["CC"].AsString);
                builder.Add("CopyToName", this["CC"].AsString);
                builder.Add("Subject", this["SUBJECT"].AsString);
                // The body is encoded as UTF-8 and then Base64, so any text fits in the XML value.
                builder.Add("Content", Convert.ToBase64String(Encoding.UTF8.GetBytes(this["CONTENT"].AsString)));
                builder.Add("SendCopy", this["SEND_COPY"].AsBoolean);
                builder.Add("Confirm", this["CONFIRM"].AsBoolean);
                // The attachment is included only when FILENAME is not empty, and Prepare sets
                // FILENAME only for a print.
                if (this["FILENAME"].AsString != "")
                {
                    builder.Add("Attachment", Convert.ToBase64String(this["ATTACHMENT"].AsArray));
                    builder.Add("FileName", this["FILENAME"].AsString);
                }
                builder.Close("Mail");

                // Posts to a remote mail web service and reads the whole reply as a string.
                String answer = Utils.StreamToString(Internet.Post("https://www.softwarevendor.example/webservices/mail", builder.ToStream(), "", null, ""));

                if (!String.IsNullOrEmpty(answer))
                {
                    JSONParser jsonParser = new JSONParser(answer);

                    // The reply is parsed as JSON, and a Status other than 1 counts as a failed
                    // send.
                    if (Utils.ToInt(jsonParser["Status"]) != 1)
                    {
                        message = "Nie można wysłać wiadomości.";
                        return false;
                    }
                }
                else
                {
                    // An empty or null reply means the service gave no usable answer.
                    message = "Wystąpił błąd podczas przetwarzania żądania lub usługa chwilowo niedostępna.";
                    return false;
                }

                // The print module is notified only after a successful send.
                if (printItem != null)
                {
                    if (printItem.PrintModule != null)
                    {
                        printItem.PrintModule.AfterSendMail();
                    }
                }
            }
            else if (way == 2)
            {
                #pragma warning disable CS0618

                // CS0618 warnings are suppressed around this SMTP block.
                MailMessage mail = new MailMessage();

                mail.From = new MailAddress(Settings.ReadString("DaneFirmy", "Email", ""), Settings.ReadString("DaneFirmy", "NazwaFirmy", ""));

                // Recipients may be separated by comma, semicolon or space, and empty pieces from
                // adjacent separators are skipped; for example, "A; B" splits into A, an empty
                // piece and B.
                string[] recipients = this["RECIPIENT"].AsString.Split(new char[] { ',', ';', ' ' });
                
                foreach (String recipient in recipients)
                {
                    if (recipient.Length > 0)
                    {
                        mail.To.Add(new MailAddress(recipient, recipient));
                    }
                }
                if (this["CC"].AsString.Length > 0)
                {
                    // Unlike the recipient list, CC is taken as a single address and is not split.
                    mail.CC.Add(new MailAddress(this["CC"].AsString, this["CC"].AsString));
                }

                if (this["SEND_COPY"].AsBoolean)
                {
                    // The copy to the sender goes as BCC, so the other recipients don't see it.
                    mail.Bcc.Add(mail.From);
                }
                if (this["CONFIRM"].AsBoolean)
                {
                    // Adds a read-receipt request header that points to the sender address.
                    mail.Headers.Add("Disposition-Notification-To", mail.From.Address);
                }

                mail.Subject    = this["SUBJECT"].AsString;
                // The body is sent as HTML, with CRLF turned into HTML line-break tags so that
                // line breaks survive.
                mail.Body       = this["CONTENT"].AsString.Replace("\r\n", "<br />");
                mail.IsBodyHtml = true;

                if (this["FILENAME"].AsString != "")
                {
                    // The attachment bytes are written to disk under FILENAME because the
                    // Attachment is built from a path; the file is deleted after the send whether
                    // or not it succeeds.
                    this["ATTACHMENT"].SaveToFile(this["FILENAME"].AsString);
                    mail.Attachments.Add(new Attachment(this["FILENAME"].AsString));
                }

                SmtpClient client = new SmtpClient();

                client.DeliveryMethod        = SmtpDeliveryMethod.Network;
                client.UseDefaultCredentials = false;

                client.EnableSsl = Settings.ReadBool("Mail", "SSL", false);
                client.Host = Settings.ReadString("Mail", "Server", "").Trim();
                // Port 0 results only if the setting is missing; SetDefaultPredefineSettings in
                // Main seeds 587.
                client.Port = (int)Settings.ReadInt("Mail", "Port", 0);
                client.Credentials = new NetworkCredential(Settings.ReadString("Mail", "UserName", "").Trim(),
                                                           Settings.ReadString("Mail", "Password", "").Trim());

                try
                {
                    client.Send(mail);

                    // Disposing the message releases the attachment's file handle before the file
                    // is deleted.
                    mail.Dispose();

                    if (this["FILENAME"].AsString != "" && File.Exists(this["FILENAME"].AsString))
                    {
                        File.Delete(this["FILENAME"].AsString);
                    }
                }
                catch (Exception ex)
                {
                    // The SMTP error text becomes the validation message shown to the user.
                    message = ex.Message;

                    mail.Dispose();

                    if (this["FILENAME"].AsString != "" && File.Exists(this["FILENAME"].AsString))
                    {
                        File.Delete(this["FILENAME"].AsString);
                    }

                    return false;
                }

                if (printItem != null)
                {
                    if (printItem.PrintModule != null)
                    {
                        printItem.PrintModule.AfterSendMail();
                    }
                }

                #pragma warning restore CS0618
            }

            // Way values other than 0 and 2 send nothing and still pass validation.
            return true;
        }

        // Metoda wywoływana po wybraniu polecenia otwarcia załącznika

        public override void OpenFile(string columnName)
        {
            // Saves the attachment under FILENAME and opens it with the program associated with it
            // in the shell.
            this["ATTACHMENT"].SaveToFile(this["FILENAME"].AsString);
            Process.Start(this["FILENAME"].AsString);
        }

        // Metoda wywoływana podczas zatwierdzenia formularza

        protected override void SaveData()
        {
            // Only the two preferences are saved; the message itself is not stored.
            Settings.WriteBool("SendMail", "SendCopy", this["SEND_COPY"].AsBoolean);
            Settings.WriteBool("SendMail", "Confirm", this["CONFIRM"].AsBoolean);
        }
    }
}
