// Stand-in for the vendor's mail relay (www.softwarevendor.example/webservices/mail), to which Galnevex.Library.SendMail
// posts a message when the mail goes "Bezpośrednio z programu" (Mail/Way 0): the XML Mail element with From, FromName,
// To, CopyTo, Subject, Content (Base64 of UTF-8 text), SendCopy, Confirm and Attachment (Base64) with FileName. The
// stand-in passes the message on with SmtpClient to what the environment variable TALROVIA_SERVICES_SMTP names: a
// server as host:port, or a pickup folder (an existing directory). It answers {"Status":1} when the message went on,
// {"Status":0,"Message":...} when not. None of it is the real relay.
using System;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Text;
using System.Text.Json.Nodes;
using System.Xml.Linq;

namespace Services
{
    public class MailRelay : Party
    {
        public override string[] Hosts => new[] { "www.softwarevendor.example" };

        public override void Serve(Call call)
        {
            if (call.Path != "/webservices/mail" || call.Method != "POST")
            {
                call.Answer(404, "text/plain", "Unknown service " + call.Path);
                return;
            }
            JsonObject answer = new JsonObject { ["Status"] = 1 };
            try
            {
                Send(XDocument.Parse(call.Text).Root);
            }
            catch (Exception e)
            {
                answer = new JsonObject { ["Status"] = 0, ["Message"] = e.Message };
            }
            call.Json(answer.ToJsonString(Register.Json));
        }

        static void Send(XElement mail)
        {
            string Value(string name) => (string)mail.Element(name) ?? "";
            string target = Environment.GetEnvironmentVariable("TALROVIA_SERVICES_SMTP");
            if (string.IsNullOrEmpty(target))
                throw new InvalidOperationException("TALROVIA_SERVICES_SMTP names no SMTP server or pickup folder.");

            using (MailMessage message = new MailMessage())
            {
                message.From = new MailAddress(Value("From"), Value("FromName"));
                foreach (string to in Value("To").Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries))
                    message.To.Add(to);
                foreach (string copy in Value("CopyTo").Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries))
                    message.CC.Add(copy);
                if (Value("SendCopy") == "1")
                    message.Bcc.Add(message.From);
                if (Value("Confirm") == "1")
                    message.Headers.Add("Disposition-Notification-To", Value("From"));
                message.Subject = Value("Subject");
                message.SubjectEncoding = message.BodyEncoding = new UTF8Encoding(false);
                message.Body = Encoding.UTF8.GetString(Convert.FromBase64String(Value("Content")));
                if (Value("Attachment") != "")
                {
                    string fileName = Value("FileName");
                    message.Attachments.Add(new Attachment(new MemoryStream(Convert.FromBase64String(Value("Attachment"))), fileName,
                        fileName.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase) ? "application/pdf" : "application/octet-stream"));
                }

                SmtpClient client = new SmtpClient();
                if (Directory.Exists(target))
                {
                    client.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                    client.PickupDirectoryLocation = target;
                }
                else
                {
                    client.Host = target.Split(':')[0];
                    client.Port = target.Contains(":") ? int.Parse(target.Split(':')[1]) : 25;
                }
                client.Send(message);
            }
        }
    }
}
