// Stand-in for the Krajowy System e-Faktur (KSeF, API v2), not the real system: what the stand-in keeps between
// runs, in the folder named by the environment variable TALROVIA_KSEF_STORE (Data/ksef/store beside the program
// when unset). There: its key pair and certificate (key.pem, certificate.pem), made at the first start; ksef.json
// with the subjects (per NIP their name, KSeF tokens and enrolled certificates; the first start copies them from
// Data/ksef/subjects.json) and every invoice received with its status and metadata; invoices/<KSeF number>.xml.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace Services
{
    public class KSeFStore
    {
        private static readonly SecureRandom random = new SecureRandom();

        public KSeFStore(string folder)
        {
            Folder = folder;
            Directory.CreateDirectory(Path.Combine(folder, "invoices"));
            string keyFile = Path.Combine(folder, "key.pem"), certificateFile = Path.Combine(folder, "certificate.pem");
            if (!File.Exists(keyFile) || !File.Exists(certificateFile))
            {
                RsaKeyPairGenerator generator = new RsaKeyPairGenerator();
                generator.Init(new KeyGenerationParameters(random, 2048));
                AsymmetricCipherKeyPair pair = generator.GenerateKeyPair();
                X509Name name = new X509Name("CN=KSeF stand-in, O=TalroVia stubs, C=PL");
                WritePem(keyFile, pair);
                WritePem(certificateFile, Issue(name, name, pair.Public, pair.Private, DateTime.UtcNow.AddDays(-1), DateTime.UtcNow.AddYears(10)));
            }
            using (StreamReader reader = File.OpenText(keyFile))
                Key = (AsymmetricCipherKeyPair)new PemReader(reader).ReadObject();
            using (StreamReader reader = File.OpenText(certificateFile))
                Certificate = (X509Certificate)new PemReader(reader).ReadObject();
            string data = Path.Combine(folder, "ksef.json");
            Data = File.Exists(data) ? JsonNode.Parse(File.ReadAllText(data)).AsObject()
                : new JsonObject { ["subjects"] = JsonNode.Parse(File.ReadAllText(Path.Combine(Server.DataFolder, "ksef", "subjects.json"))), ["invoices"] = new JsonArray() };
        }

        /// <summary>The store of the setting; a new one when the setting names another folder.</summary>
        public static KSeFStore Current
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("TALROVIA_KSEF_STORE");
                if (string.IsNullOrEmpty(folder))
                    folder = Path.Combine(Server.DataFolder, "ksef", "store");
                lock (typeof(KSeFStore))
                {
                    if (current == null || current.Folder != folder)
                        current = new KSeFStore(folder);
                    return current;
                }
            }
        }

        private static KSeFStore current;

        public string Folder { get; }

        public AsymmetricCipherKeyPair Key { get; }

        public X509Certificate Certificate { get; }

        public JsonObject Data { get; }

        public JsonArray Invoices => Data["invoices"].AsArray();

        public JsonObject Subject(string nip) => Data["subjects"].AsArray().Select(s => s.AsObject()).FirstOrDefault(s => (string)s["nip"] == nip);

        public void Save()
        {
            File.WriteAllText(Path.Combine(Folder, "ksef.json"), Data.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
        }

        public string InvoiceFile(string ksefNumber) => Path.Combine(Folder, "invoices", ksefNumber + ".xml");

        /// <summary>A certificate of the subject name for the public key, signed by the signing key.</summary>
        public static X509Certificate Issue(X509Name issuer, X509Name subject, AsymmetricKeyParameter publicKey, AsymmetricKeyParameter signingKey, DateTime from, DateTime to)
        {
            X509V3CertificateGenerator generator = new X509V3CertificateGenerator();
            generator.SetSerialNumber(new BigInteger(64, random).Add(BigInteger.One));
            generator.SetIssuerDN(issuer);
            generator.SetSubjectDN(subject);
            generator.SetNotBefore(from);
            generator.SetNotAfter(to);
            generator.SetPublicKey(publicKey);
            return generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", signingKey));
        }

        private static void WritePem(string fileName, object value)
        {
            using (StreamWriter writer = File.CreateText(fileName))
                new PemWriter(writer).WriteObject(value);
        }

        /// <summary>A reference number as KSeF gives them: date, kind, two groups of ten and one of two hex digits.</summary>
        public static string Reference(string kind) => DateTime.UtcNow.ToString("yyyyMMdd") + "-" + kind + "-" + Hex(5) + "-" + Hex(5) + "-" + Hex(1);

        /// <summary>A KSeF number: seller's NIP, date, twelve hex digits and their CRC-8 (polynomial 0x07) in hex.</summary>
        public static string KSeFNumber(string nip, DateTime date)
        {
            string number = nip + "-" + date.ToString("yyyyMMdd") + "-" + Hex(6);
            byte crc = 0;
            foreach (byte b in Encoding.ASCII.GetBytes(number))
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                    crc = (byte)((crc & 0x80) != 0 ? (crc << 1) ^ 0x07 : crc << 1);
            }
            return number + "-" + crc.ToString("X2");
        }

        public static string Hex(int bytes) => BitConverter.ToString(Random(bytes)).Replace("-", "");

        public static byte[] Random(int bytes)
        {
            byte[] value = new byte[bytes];
            random.NextBytes(value);
            return value;
        }

        public static string Sha256(byte[] data)
        {
            using (SHA256 sha = SHA256.Create())
                return Convert.ToBase64String(sha.ComputeHash(data));
        }

        public static string Date(DateTime utc) => utc.ToString("yyyy-MM-dd'T'HH:mm:ss.fffffff'+00:00'");
    }
}
