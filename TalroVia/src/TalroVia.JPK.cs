/*
 * Sends the document held in the editor's XML field to a remote storage service in steps that
 * share state through private fields. UtworzZadanieUwierzytelniajace must run first. It makes a
 * random AES key and IV, encrypts the key with the RSA public key of an embedded certificate, zips
 * the XML, AES-encrypts the zip and describes all of this in an InitUpload XML. Wyslij then gets
 * that XML signed, or takes data that is already signed, and posts it. It uploads the encrypted
 * file to each URL the reply lists, reports the blob names as finished and writes the resulting
 * status into editor fields.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Galnevex.Library;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography.X509Certificates;

namespace TalroVia
{
    public class WysylkaJPK : WysylkaDokumentu
    {
        /// <summary>
        /// This is the base address for both posts; the endpoint paths are appended to it in
        /// WyslijZadanieUwierzytelniajace and FinalizujWysylke.
        /// </summary>
        private const string JPK_URI = "https://e-dokumenty.mf.gov.pl";
        /// <summary>
        /// key and iv hold the AES key (32 bytes) and IV (16 bytes). rsa is the key encrypted for
        /// the service, zip holds the archive bytes and aes the encrypted archive.
        /// UtworzZadanieUwierzytelniajace sets all of them and the later steps read them.
        /// </summary>
        private byte[] key;
        private byte[] iv;
        private byte[] rsa;
        private byte[] zip;
        private byte[] aes;
        /// <summary>
        /// UtworzInitUpload builds this. DaneDoPodpisu and both signing branches read it, so it
        /// stays null until that step has run.
        /// </summary>
        private XMLBuilder xmlInitUpload;
        /// <summary>
        /// WyslijZadanieUwierzytelniajace posts this request body; Wyslij picks one of three
        /// sources for it.
        /// </summary>
        private Stream initUploadSigned;
        /// <summary>
        /// This is parsed from the JSON reply. It supplies the reference number, the upload URLs
        /// with their headers, and the blob names used by every later step.
        /// </summary>
        private InitUploadResponse initUploadResponse;
        private FinishUploadRequest finishUploadRequest;
        public WysylkaJPK(Editor editor) : base(editor) { }
        public string GetFileName() => "jpk.xml";
        public class WeatherForecast
        {
            public DateTimeOffset Date { get; set; }
            public int TemperatureCelsius { get; set; }
            public string Summary { get; set; }
        }
        /// <summary>
        /// Reading this before xmlInitUpload is built throws NullReferenceException.
        /// </summary>
        public override string DaneDoPodpisu => xmlInitUpload.ToString(); 
        /// <summary>
        /// Each call draws a new key and IV from a cryptographic random generator, so every later
        /// step must use the pair from the same run.
        /// </summary>
        private void GenerujPareKluczy()
        {
            using (var rnd = RandomNumberGenerator.Create())
            {
                key = new byte[32];
                iv = new byte[16];
                rnd.GetBytes(key);
                rnd.GetBytes(iv);
            }
        }
        private void SzyfrowanieKlucza()
        {
            // The certificate is embedded as Base64 bytes and parsed on each call; only its public
            // key is used.
            var cert = new X509Certificate2(Convert.FromBase64String("MIIGNTCCBB2gAwIBAgIQOALR4JTl1Rw150X5pVnrXTANBgkqhkiG9w0BAQsFADBOMQswCQYDVQQGEwJQTDEhMB8GA1UECgwYQXNzZWNvIERhdGEgU3lzdGVtcyBTLkEuMRwwGgYDVQQDDBNDZXJ0dW0gU01JTUUgUlNBIENBMB4XDTI1MDcwNzEwMzQxMloXDTI3MDcwNzEwMzQxMVowgagxGTAXBgNVBGETEFZBVFBMLTUyNjAyNTAyNzQxCzAJBgNVBAYTAlBMMRQwEgYDVQQIDAttYXpvd2llY2tpZTERMA8GA1UEBwwIV2Fyc3phd2ExHzAdBgNVBAoMFk1pbmlzdGVyc3R3byBGaW5hbnPDs3cxFjAUBgNVBAMMDWpwa0BtZi5nb3YucGwxHDAaBgkqhkiG9w0BCQEWDWpwa0BtZi5nb3YucGwwggEiMA0GCSqGSIb3DQEBAQUAA4IBDwAwggEKAoIBAQDA+K3WmnMrY7LPeSOZzFMlQjEY6QP4x4GxF3YMZaZIviTwMD9ikJZbjVq9aVMLWOUQY6DRLpyVt80w06toiGylsmNsEnK39vSbic5lVcBqDIVd5g27m5dCkj9rtx4AT5uaVtR8oiiZYlGfkxwOM+2g2Bi8IMdM2adAmwoRhpTM3+DIMLCWlBsZV/32A5PU3wFgYOibJzj+dyUIC78NPYvw29tiQPijfTyncBY7O2Xq6YBJj4371eAL/52yFuOW7T72/5FMWc6zSYDdkayoK/SIwsREBPXpJSUX3YSF7qP9hS7LALxKcFiPcPAypPb8jjUlCr/VGljGRZsJIwqjavQVAgMBAAGjggGyMIIBrjAMBgNVHRMBAf8EAjAAMEEGA1UdHwQ6MDgwNqA0oDKGMGh0dHA6Ly9jc21pbWVyc2FjYS5jcmwuY2VydHVtLnBsL2NzbWltZXJzYWNhLmNybDCBgwYIKwYBBQUHAQEEdzB1MC4GCCsGAQUFBzABhiJodHRwOi8vY3NtaW1lcnNhY2Eub2NzcC1jZXJ0dW0uY29tMEMGCCsGAQUFBzAChjdodHRwOi8vY3NtaW1lcnNhY2EucmVwb3NpdG9yeS5jZXJ0dW0ucGwvY3NtaW1lcnNhY2EuY2VyMB8GA1UdIwQYMBaAFGb7ww++9L/gnMmrTd5HGb3AyqZoMB0GA1UdDgQWBBTSUnT+8OPTvd5Dy5wR99ylwFo0BDBMBgNVHSAERTBDMAkGB2eBDAEFAgIwNgYLKoRoAYb2dwJkAwEwJzAlBggrBgEFBQcCARYZaHR0cHM6Ly93d3cuY2VydHVtLnBsL0NQUzAdBgNVHSUEFjAUBggrBgEFBQcDBAYIKwYBBQUHAwIwDgYDVR0PAQH/BAQDAgTwMBgGA1UdEQQRMA+BDWpwa0BtZi5nb3YucGwwDQYJKoZIhvcNAQELBQADggIBADwQ42tISAkagNkCO9/8Ty7jwjQr3z1M+pDQhC/bJtZUp4KNteFQmD8FYctRYQxJ0+PeZclQeOswON7IJabM5BQf2ApuMU3HBuNG1sjFpndfqooBAX+/8XQw8Z4edhJRX5Y1a1Fx+nZn6h+jQ11JyQbMzFccYXHzFnnt3k6qOIjHu6ssqfUVlmMWL9n+8srQUK2efHZ9pEY7VcjoFfAOolpS+qkYCwZQy64+/W0BvuOCQLCpunNxRRf/Co6HBCXHTvcyqW7K2NdwlzeZspcsUIWl+j7ghxx8ZrpnGh5nl2toPSCDQi3maydTZQnC5oYjOxuz8zKlIyaU1d3VyCnA5NyRO659CBA4jpYS0JS4KADUdb6qNiosN12Goy6lSc6MddbftzRoXshI5XZmf6U67FkE2WHZqi0b19BYyJOESTfQ1r2Gn8bE/Jq5v3iC8DwreLiqbbHlvMqhYHI58v8U3raC04J3HQI/zTFgP23ZcX7BGMplqgd2LyDCotx8mLzsWesySK7WnSIqKFc/gHEE3EhfSzs00PWfv8PktIlMRP5pfw/SEp9O1qVZevgyudpo27KYJacqdtKGyAotV2PITUz2omq3ACuzPxzQ8fI09MXe+39Q33IuIfT+w3dD5BdYwPtv4bKQz9UJE3RCdIPJLYtyhZ+MGtqGHLNQIYVaO7ks"));
            // The explicit cast requires the key object to be an RSACryptoServiceProvider,
            // otherwise it throws InvalidCastException.
            using (var pubKey = (RSACryptoServiceProvider)cert.PublicKey.Key)
            {
                // false selects PKCS#1 v1.5 padding, which is what the EncryptionKey element
                // declares; the 32-byte key becomes one block the size of the RSA modulus.
                rsa = pubKey.Encrypt(key, false);
            }
        }
        /// <summary>
        /// Writes the XML text as a single entry named jpk.xml, the same name declared as FileName
        /// in the request.
        /// </summary>
        private void KompresjaZIP()
        {
            var stream1 = new MemoryStream();
            // leaveOpen true keeps stream1 usable after the archive is disposed. The archive must
            // be disposed before ToArray so that its central directory is written.
            using (var zipArchive = new ZipArchive(stream1, ZipArchiveMode.Create, true))
            {
                var zipArchiveEntry = zipArchive.CreateEntry("jpk.xml");
                using (Stream zipStream = zipArchiveEntry.Open())
                    using (StreamWriter sw = new StreamWriter(zipStream))
                        sw.Write(Editor["XML"].AsString);
            }
            zip = stream1.ToArray();
        }
        /// <summary>
        /// Encrypts the zip bytes with AES-256 in CBC mode with PKCS7 padding, using key and iv.
        /// For example, a 1000-byte zip pads to 1008 bytes.
        /// </summary>
        private void SzyfrujAES256()
        {
            using (var ms = new MemoryStream())
            {
                using (var aesAlg = new RijndaelManaged())
                {
                    aesAlg.KeySize = 256;
                    aesAlg.BlockSize = 128;
                    aesAlg.Padding = PaddingMode.PKCS7;
                    aesAlg.Mode = CipherMode.CBC;
                    using (CryptoStream cs = new CryptoStream(ms, aesAlg.CreateEncryptor(key, iv), CryptoStreamMode.Write))
                    {
                        cs.Write(zip, 0, zip.Length);
                        // Closing the CryptoStream flushes the final padded block; ToArray still
                        // works on the MemoryStream after it has been closed.
                        cs.Close();
                    }
                    aes = ms.ToArray();
                }
            }
        }
        /// <summary>
        /// Needs rsa, iv and aes, so it must follow the three earlier steps. The request describes
        /// both the plain XML, by length and SHA-256 hash, and the encrypted file, by name, length
        /// and MD5 hash.
        /// </summary>
        private void UtworzInitUpload()
        {
            xmlInitUpload = new XMLBuilder();
            xmlInitUpload.Open("InitUpload", "xmlns", "http://e-dokumenty.mf.gov.pl");
            xmlInitUpload.Add("DocumentType", "JPK");
            xmlInitUpload.Add("Version", "01.02.01.20160617");
            xmlInitUpload.Add("EncryptionKey", Convert.ToBase64String(rsa), "algorithm", "RSA", "encoding", "Base64", "mode", "ECB", "padding", "PKCS#1");
            xmlInitUpload.Open("DocumentList");
                xmlInitUpload.Open("Document");
                // FormCode takes the text of the KodFormularza element in the source XML and
                // copies its kodSystemowy and wersjaSchemy attributes as systemCode and
                // schemaVersion.
                xmlInitUpload.Add("FormCode", Utils.GetXMLTag(Editor["XML"].AsString, "KodFormularza", true), "systemCode", Utils.GetXMLAttribute(Editor["XML"].AsString, "KodFormularza", "kodSystemowy"), "schemaVersion", Utils.GetXMLAttribute(Editor["XML"].AsString, "KodFormularza", "wersjaSchemy"));
                xmlInitUpload.Add("FileName", "jpk.xml");
                // ContentLength is the byte length of the XML field read as a stream, not the
                // length of its string.
                xmlInitUpload.Add("ContentLength", Editor["XML"].AsStream.Length);
                xmlInitUpload.Add("HashValue", Utils.SHA256(Editor["XML"].AsStream), "algorithm", "SHA-256", "encoding", "Base64");
                xmlInitUpload.Open("FileSignatureList", "filesNumber", "1");
                    xmlInitUpload.Open("Packaging");
                    xmlInitUpload.Add("SplitZip", "", true, "type", "split", "mode", "zip");
                    xmlInitUpload.Close("Packaging");
                    xmlInitUpload.Open("Encryption");
                    xmlInitUpload.Open("AES", "size", "256", "block", "16", "mode", "CBC", "padding", "PKCS#7");
                        xmlInitUpload.Add("IV", Convert.ToBase64String(iv), "bytes", "16", "encoding", "Base64");
                    xmlInitUpload.Close("AES");
                    xmlInitUpload.Close("Encryption");
                    xmlInitUpload.Open("FileSignature");
                    xmlInitUpload.Add("OrdinalNumber", 1);
                    xmlInitUpload.Add("FileName", "jpk.xml.zip.aes");
                    // This is the size after encryption and padding, which is the same byte array
                    // WyslijDoAzure uploads.
                    xmlInitUpload.Add("ContentLength", aes.Length);
                    xmlInitUpload.Add("HashValue", Utils.MD5(aes), "algorithm", "MD5", "encoding", "Base64");
                    xmlInitUpload.Close("FileSignature");
                xmlInitUpload.Close("FileSignatureList");
            xmlInitUpload.Close("Document");
            xmlInitUpload.Close("DocumentList");
            xmlInitUpload.Close("InitUpload");
        }
        /// <summary>
        /// Used in place of a certificate signature. It encrypts the PodpisPrzychodem text as UTF-8
        /// with the same AES key and IV as the document, then adds the Base64 result as an AuthData
        /// element through InsertAfter on InitUpload. It returns the whole XML as a stream.
        /// </summary>
        private Stream PodpiszPrzychodemPodatnika()
        {
            byte[] inp = Encoding.UTF8.GetBytes(PodpisPrzychodem);
            byte[] adp = null;
            using (var ms = new MemoryStream())
            {
                using (var aesAlg = new RijndaelManaged())
                {
                    aesAlg.KeySize = 256;
                    aesAlg.BlockSize = 128;
                    aesAlg.Padding = PaddingMode.PKCS7;
                    aesAlg.Mode = CipherMode.CBC;
                    using (CryptoStream cs = new CryptoStream(ms, aesAlg.CreateEncryptor(key, iv), CryptoStreamMode.Write))
                    {
                        cs.Write(inp, 0, inp.Length);
                        cs.Close();
                    }
                    adp = ms.ToArray();
                }
            }
            xmlInitUpload.InsertAfter("InitUpload", "<AuthData>" + Convert.ToBase64String(adp) + "</AuthData>");
            return xmlInitUpload.ToStream();
        }
        private void WyslijZadanieUwierzytelniajace()
        {
            // The reply is JSON even though the body is sent as XML.
            Stream stream = Internet.Post(JPK_URI + "/api/Storage/InitUploadSigned", initUploadSigned, "application/xml");
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(InitUploadResponse));
            // The as cast leaves initUploadResponse null if the result is not an
            // InitUploadResponse, and the later steps read it without a check.
            initUploadResponse = serializer.ReadObject(stream) as InitUploadResponse;
            // Under Mono a response keeps its connection until closed, and a host gets two.
            stream.Close();
        }
        /// <summary>
        /// Sends the same encrypted bytes to every URL in the reply, using the HTTP method and
        /// headers the reply gives for that entry. Each response, if any, is closed right away.
        /// </summary>
        protected void WyslijDoAzure()
        {
            foreach (var fileToUpload in initUploadResponse.RequestToUploadFileList)
            {
                var headers = new WebHeaderCollection();
                foreach (var headerList in fileToUpload.HeaderList)
                {
                    headers.Add(headerList.Key, headerList.Value);
                }
                Internet.Request(fileToUpload.Url, fileToUpload.Method, aes, headers)?.Close();
            }
        }
        /// <summary>
        /// Builds the completion request from the reply's reference number and the blob name of
        /// each upload entry, kept in the same order as the entries.
        /// </summary>
        protected void FinalizujWysylke()
        {
            finishUploadRequest = new FinishUploadRequest();
            finishUploadRequest.ReferenceNumber = initUploadResponse.ReferenceNumber;
            finishUploadRequest.AzureBlobNameList = new string[initUploadResponse.RequestToUploadFileList.Length];
            for (int i = 0; i < finishUploadRequest.AzureBlobNameList.Length; i++)
            {
                finishUploadRequest.AzureBlobNameList[i] = initUploadResponse.RequestToUploadFileList[i].BlobName;
            }
            MemoryStream stream1 = new MemoryStream();
            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(FinishUploadRequest));
            ser.WriteObject(stream1, finishUploadRequest);
            // Rewinding is needed after serialization; without it the post would read from the end
            // of the stream and send an empty body.
            stream1.Position = 0;
            Internet.Post(JPK_URI + "/api/Storage/FinishUpload", stream1, "application/json")?.Close();
        }
        /// <summary>
        /// Asks for the status by reference number and stores its description and code. It also
        /// stores the reference number, a delivered flag and the current local time as both the
        /// send and update dates.
        /// </summary>
        protected void AktualizujStatus()
        {
            JPKStatus status = new REST().JPKStatus(initUploadResponse.ReferenceNumber);
            Editor["MESSAGE"].Value = status.Description;
            Editor["STATUS"].Value = status.Code;
            Editor["REFERENCE_NUMBER"].Value = initUploadResponse.ReferenceNumber;
            Editor["DELIVERED"].Value = true;
            Editor["DATE_SEND"].Value = Utils.ToDateTimeString(DateTime.Now);
            Editor["DATE_UPDATE"].Value = Utils.ToDateTimeString(DateTime.Now);
        }
        /// <summary>
        /// Order matters: the key must exist before it is RSA-encrypted and used for AES, and the
        /// InitUpload XML needs rsa, iv and aes.
        /// </summary>
        public void UtworzZadanieUwierzytelniajace()
        {
            GenerujPareKluczy();
            SzyfrowanieKlucza();
            KompresjaZIP();
            SzyfrujAES256();
            UtworzInitUpload();
        }
        public override void Wyslij()
        {
            // AUTHORIZATION2 picks how the request is signed. A value of 1 builds it and signs it
            // with PodpiszXADESBES, 2 takes already signed data from DANE_PODPISANE, and any other
            // value builds it and uses PodpiszPrzychodemPodatnika. The four steps after the branch
            // run in the same order every time.
            if (Editor["AUTHORIZATION2"].AsInt == 1)
            {
                UtworzZadanieUwierzytelniajace();
                initUploadSigned = PodpiszXADESBES(xmlInitUpload.ToString());
            }
            else if (Editor["AUTHORIZATION2"].AsInt == 2)
            {
                // No request is built here, yet WyslijDoAzure uploads the aes field. This path
                // therefore relies on UtworzDaneDoPodpisu having run earlier on this same
                // instance, producing the key, IV and data that went into the signed request.
                initUploadSigned = Editor["DANE_PODPISANE"].AsStream;
            }else
            {
                UtworzZadanieUwierzytelniajace();
                initUploadSigned = PodpiszPrzychodemPodatnika();
            }
            WyslijZadanieUwierzytelniajace();
            WyslijDoAzure();
            FinalizujWysylke();
            AktualizujStatus();
        }
        /// <summary>
        /// Prepares the InitUpload XML for an outside signer to read through DaneDoPodpisu. The key
        /// material stays in the fields for a later Wyslij with AUTHORIZATION2 set to 2.
        /// </summary>
        public override void UtworzDaneDoPodpisu()
        {
            UtworzZadanieUwierzytelniajace();
        }
    }
}
