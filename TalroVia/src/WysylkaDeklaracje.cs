using System;
using System.IO;
using System.Text;
using Galnevex.Library;

namespace TalroVia
{
    /// <summary>
    /// Sends one tax declaration to the e-Deklaracje gateway and records the answer in the
    /// register row: signed for a qualified signature or the trusted profile, unsigned with the
    /// taxpayer's income data otherwise.
    /// </summary>
    public class WysylkaDeklaracje : WysylkaDokumentu
    {
        private string daneDoPodpisu = "";

        public WysylkaDeklaracje(Editor editor) : base(editor) { }

        /// <summary>
        /// The trusted profile signs the declaration itself.
        /// </summary>
        public override string DaneDoPodpisu => daneDoPodpisu;

        public override void UtworzDaneDoPodpisu()
        {
            daneDoPodpisu = Editor["XML"].AsString;
        }

        /// <summary>
        /// AUTHORIZATION2 1 signs here with XAdES, 2 sends the data signed elsewhere, and any
        /// other value sends the declaration unsigned with the income data inside it.
        /// </summary>
        public override void Wyslij()
        {
            GateServicePortTypeClient client = new GateServicePortTypeClient(EndpointConfiguration.GateServiceSOAP12port);
            try
            {
                if (Editor["AUTHORIZATION2"].AsInt == 1 || Editor["AUTHORIZATION2"].AsInt == 2)
                {
                    sendDocument dokument = new sendDocument();
                    if (Editor["AUTHORIZATION2"].AsInt == 1)
                        dokument.document = Bajty(PodpiszXADESBES(Editor["XML"].AsString));
                    else
                        dokument.document = Bajty(Editor["DANE_PODPISANE"].AsStream);
                    sendDocumentResponse odpowiedz = client.sendDocument(dokument);
                    AktualizujStatus(odpowiedz.refId, odpowiedz.status, odpowiedz.statusOpis);
                }
                else
                {
                    sendUnsignDocument dokument = new sendUnsignDocument();
                    dokument.document = Encoding.UTF8.GetBytes(DeklaracjaZPodpisemPrzychodem(Editor["XML"].AsString, PodpisPrzychodem));
                    sendUnsignDocumentResponse odpowiedz = client.sendUnsignDocument(dokument);
                    AktualizujStatus(odpowiedz.refId, odpowiedz.status, odpowiedz.statusOpis);
                }
            }
            finally
            {
                client.Close();
            }
        }

        /// <summary>
        /// The authorising data goes in as the last child of the declaration's root element, just
        /// before its closing tag.
        /// </summary>
        public static string DeklaracjaZPodpisemPrzychodem(string deklaracja, string daneAutoryzujace)
        {
            return deklaracja.Insert(deklaracja.LastIndexOf("</", StringComparison.Ordinal), daneAutoryzujace);
        }

        /// <summary>
        /// The gateway's reference number is what BrowserEdeklaracje later asks for the receipt.
        /// </summary>
        private void AktualizujStatus(string refId, int status, string statusOpis)
        {
            Editor["MESSAGE"].Value = statusOpis;
            Editor["STATUS"].Value = status;
            Editor["REFERENCE_NUMBER"].Value = refId;
            Editor["DELIVERED"].Value = true;
            Editor["DATE_SEND"].Value = Utils.ToDateTimeString(DateTime.Now);
            Editor["DATE_UPDATE"].Value = Utils.ToDateTimeString(DateTime.Now);
        }

        private static byte[] Bajty(Stream stream)
        {
            using (MemoryStream bajty = new MemoryStream())
            {
                stream.CopyTo(bajty);
                return bajty.ToArray();
            }
        }
    }
}
