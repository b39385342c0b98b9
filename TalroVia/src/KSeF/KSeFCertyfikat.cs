/*
 * Reads PEM certificate and private-key text from files, checks each only for its PEM marker, and
 * derives the certificate's SHA-256 thumbprint as lowercase hex. UtworzCertyfikatKlucz then parses
 * both texts with BouncyCastle, decrypting the key with the given password, and packs them into a
 * PKCS#12 blob protected by that same password. SprawdzCertyfikatKlucz reopens the blob through
 * .NET and signs and verifies a fixed payload to confirm the key belongs to the certificate. The
 * static methods report failure by returning false with a message in an out parameter instead of
 * throwing.
 */
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using X509Certificate = Org.BouncyCastle.X509.X509Certificate;

namespace TalroVia.KSeF {
    public class KSeFCertyfikat {
        /// <summary>
        /// The returned certificate text is the input UtworzCertyfikatKlucz expects; it is assigned
        /// before the marker check, so it can hold the file contents even when false is returned.
        /// </summary>
        public static bool WczytajCertyfikat(string fileName, out string certificate, out string odciskPalca, out string message) {
            X509Certificate cert;

            certificate = "";
            odciskPalca = "";
            message = "";
            try {
                certificate = File.ReadAllText(fileName);

                if (certificate.IndexOf("BEGIN CERTIFICATE") < 0) {
                    message = "Nieprawidłowy format pliku certyfikatu.";
                    return false;
                }

                using (StringReader reader = new StringReader(certificate)) {
                    // ReadObject returns the first PEM object; if that object is not a certificate
                    // (for example a key), the cast yields null and the check below rejects it.
                    cert = new PemReader(reader).ReadObject() as X509Certificate;
                }

                if (cert == null) {
                    message = "Nie udało się odczytać certyfikatu.";
                    return false;
                }

                byte[] encoded = cert.GetEncoded();
                // The thumbprint is hashed over the DER encoding rather than the PEM text, so line
                // endings or extra text around the PEM block do not change it.
                byte[] digest = DigestUtilities.CalculateDigest("SHA-256", encoded);
                // BitConverter produces "AB-01-…"; removing dashes and lowercasing turns bytes
                // 0xAB, 0x01 into "ab01", giving 64 hex characters for the 32-byte digest.
                odciskPalca = BitConverter.ToString(digest).Replace("-", "").ToLower();

                return true;
            }
            catch (Exception) {
                message = "Wystąpił błąd podczas ładowania certyfikatu.";
                return false;
            }
        }

        /// <summary>
        /// Only reads the file and looks for the marker; the key is neither parsed nor decrypted
        /// here, so a wrong password only shows up in UtworzCertyfikatKlucz.
        /// </summary>
        public static bool WczytajKluczPrywatny(string fileName, out string key, out string message) {
            key = "";
            message = "";
            try {
                key = File.ReadAllText(fileName);

                if (key.IndexOf("PRIVATE KEY") < 0) {
                    message = "Nieprawidłowy format pliku klucza prywatnego.";
                    return false;
                }

                return true;
            }
            catch (Exception) {
                message = "Wystąpił błąd podczas ładowania klucza prywatnego.";
                return false;
            }
        }

        /// <summary>
        /// PemReader calls GetPassword when it meets an encrypted key; the same array passed to the
        /// constructor is returned.
        /// </summary>
        private class PasswordFinder : IPasswordFinder {
            private readonly char[] password;

            public PasswordFinder(char[] password) {
                this.password = password;
            }

            public char[] GetPassword() {
                return password;
            }
        }

        public static bool UtworzCertyfikatKlucz(
            string certificate,
            string key,
            string password,
            out byte[] certificateKey,
            out string message
        ) {
            certificateKey = null;
            message = "";

            try {
                if (string.IsNullOrWhiteSpace(certificate)) {
                    message = "Nie wczytano certyfikatu.";
                    return false;
                }

                if (string.IsNullOrWhiteSpace(key)) {
                    message = "Nie wczytano klucza prywatnego.";
                    return false;
                }

                X509Certificate x509Certificate;
                using (StringReader certReader = new StringReader(certificate)) {
                    x509Certificate = new PemReader(certReader).ReadObject() as X509Certificate;
                }

                if (x509Certificate == null) {
                    message = "Nie udało się odczytać certyfikatu.";
                    return false;
                }

                AsymmetricKeyParameter privateKey;
                using (StringReader keyReader = new StringReader(key)) {
                    // A null password becomes an empty string, both here and when the PKCS#12
                    // store is saved.
                    PasswordFinder passwordFinder = new PasswordFinder((password ?? "").ToCharArray());
                    object keyObject = new PemReader(keyReader, passwordFinder).ReadObject();

                    if (keyObject == null) {
                        message = "Nie udało się odczytać klucza prywatnego. Być może błędne hasło.";
                        return false;
                    }

                    // Traditional OpenSSL key files yield a key pair, while PKCS#8 files yield the
                    // private key parameter directly; both branches reduce to a single private
                    // key.
                    if (keyObject is AsymmetricCipherKeyPair keyPair) {
                        privateKey = keyPair.Private;
                    }
                    else if (keyObject is AsymmetricKeyParameter directKey) {
                        privateKey = directKey;
                    }
                    else {
                        message = "Nieprawidłowy format klucza prywatnego.";
                        return false;
                    }
                }

                // The public half comes from the certificate, not the key file, and only Private
                // is stored below, so a mismatched pair is not caught here but by the signing
                // check at the end.
                AsymmetricCipherKeyPair keyPairToUse =
                    new AsymmetricCipherKeyPair(x509Certificate.GetPublicKey(), privateKey);

                Pkcs12Store store = new Pkcs12StoreBuilder().Build();

                string alias = "Certyfikat";

                // Stores one key entry whose chain is just this certificate.
                store.SetKeyEntry(
                    alias,
                    new AsymmetricKeyEntry(keyPairToUse.Private),
                    new[] { new X509CertificateEntry(x509Certificate) }
                );

                using (var ms = new MemoryStream()) {
                    // The same password that decrypted the PEM key protects the store, and
                    // SprawdzCertyfikatKlucz needs it to reopen the blob.
                    store.Save(ms, (password ?? "").ToCharArray(), new SecureRandom());

                    // certificateKey is set before verification, so it holds the blob even when
                    // the check returns false.
                    certificateKey = ms.ToArray();

                    return SprawdzCertyfikatKlucz(
                        certificateKey,
                        password,
                        out message
                    );
                }
            }
            catch (Exception) {
                message = "Nie udało się poprawnie przetworzyć certyfikatu, klucza prywatnego i hasła.";
                return false;
            }
        }

        /// <summary>
        /// Round-trip test: load the blob with .NET, sign the UTF-8 bytes of "KSeF" with the
        /// private key, and verify with the certificate's public key. RSA is tried first, then
        /// ECDSA.
        /// </summary>
        private static bool SprawdzCertyfikatKlucz(
            byte[] certificateKey,
            string password,
            out string message
        ) {
            message = "";

            try {
                // Opening the PKCS#12 needs the matching password; a wrong one throws and is
                // handled by the catch below.
                using (X509Certificate2 cert = new X509Certificate2(
                    certificateKey,
                    password,
                    X509KeyStorageFlags.Exportable
                )) {
                    if (!cert.HasPrivateKey) {
                        message = "Certyfikat nie zawiera klucza prywatnego.";
                        return false;
                    }

                    byte[] data = Encoding.UTF8.GetBytes("KSeF");

                    // GetRSAPrivateKey returns null for a non-RSA key, so control falls through to
                    // the ECDSA attempt.
                    using (RSA rsa = cert.GetRSAPrivateKey()) {
                        if (rsa != null) {
                            byte[] sig = rsa.SignData(
                                data,
                                HashAlgorithmName.SHA256,
                                RSASignaturePadding.Pkcs1
                            );

                            using (RSA pub = cert.GetRSAPublicKey()) {
                                // A failed verification means the stored private key does not pair
                                // with the certificate's public key.
                                if (pub == null || !pub.VerifyData(data, sig, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)) {
                                    message = "Klucz prywatny nie pasuje do certyfikatu.";
                                    return false;
                                }

                                return true;
                            }
                        }
                    }

                    using (ECDsa ecdsa = cert.GetECDsaPrivateKey()) {
                        if (ecdsa != null) {
                            byte[] sig = ecdsa.SignData(data, HashAlgorithmName.SHA256);

                            using (ECDsa pub = cert.GetECDsaPublicKey()) {
                                if (pub == null || !pub.VerifyData(data, sig, HashAlgorithmName.SHA256)) {
                                    message = "Klucz prywatny nie pasuje do certyfikatu.";
                                    return false;
                                }

                                return true;
                            }
                        }
                    }

                    // Reached only when the key is neither RSA nor ECDSA.
                    message = "Nieobsługiwany typ klucza prywatnego w certyfikacie.";
                    return false;
                }
            }
            catch (Exception) {
                message = "Nie udało się otworzyć certyfikatu po połączeniu z kluczem prywatnym. Sprawdź hasło oraz zgodność certyfikatu z kluczem.";
                return false;
            }
        }
    }
}
