/*
 * Wraps the KSeF online web interface. Each public method builds one request body, either JSON
 * through the JSON helper or XML through XMLBuilder, sends it to a path under KSEF_URI and returns
 * the parsed or raw answer. A session starts with AuthorisationChallenge. The returned challenge
 * goes into an InitSession XML that is either signed with XAdES-BES (InitSessionSigned) or carries
 * an RSA-encrypted token and timestamp (InitSessionToken). The credential, query, status and
 * invoice calls then take a session token, which Header sends in the SessionToken header.
 * DecodeX509PublicKey turns a DER public key into the RSA provider used for the token encryption.
 */
namespace TalroVia
{
  using Galnevex.Library;
  using System;
  using System.IO;
  using System.Net;
  using System.Text;
  using System.Text.Json.Nodes;

  public class KSeFOnLine
  {
    public static string IdentifierTypeNIP = "onip";
    public static string IdentifierTypePESEL = "pesel";

    /// <summary>
    /// Every endpoint is formed by appending its path to this base.
    /// </summary>
    const string KSEF_URI = "https://ksef.mf.gov.pl";

    /// <summary>
    /// The session token is the only header the authenticated calls send.
    /// </summary>
    private WebHeaderCollection Header(string token)
    {
      return new WebHeaderCollection { { "SessionToken", token } };
    }

    /// <summary>
    /// A null response stream becomes a null node instead of an exception. A non-null stream is
    /// parsed whole, so malformed JSON still throws from JsonNode.Parse.
    /// </summary>
    private JsonNode ToJsonNode(Stream json)
    {
      if (json != null)
        return JsonNode.Parse(json);
      return null;
    }

    public JSON GenerateToken(
      string token, 
      string description, 
      string roles
    )
    {
      JSON JSON = new JSON();
      JSON.Open("generateToken");
      JSON.OpenTable("credentialsRoleList");
      // Roles arrive as one space-separated string, and each becomes an entry using the role name
      // as both type and description; "a b" gives two entries. Split(' ') keeps empty strings, so
      // doubled spaces add empty roles, and a null roles string throws.
      foreach (string role in roles.Split(' '))
      {
        JSON.Open();
        JSON.Add("roleType", role, false);
        JSON.Add("roleDescription", role, false);
        JSON.Close();
      };
      JSON.CloseTable();
      JSON.Add("description", description, false);
      JSON.Close();
      return
          new JSON(Internet.Post(
          KSEF_URI + "/api/online/Credentials/GenerateToken",
          JSON.ToString(),
          "application/json",
          Header(token),
          ""));
    }

    /// <summary>
    /// Builds grantCredentials with the identifier block first, then the description, then the role
    /// list, and posts it under the caller's session token.
    /// </summary>
    public JSON CredentialsGrant(
      string token,
      string identifier,
      string type,
      string description,
      string roles
    )
    {
      JSON JSON = new JSON();
      JSON.Open("grantCredentials");
      JSON.Open("credentialsIdentifier");
      JSON.Add("identifier", identifier, false);
      JSON.Add("type", type, false);
      JSON.Close();
      JSON.Add("description", description, false);
      JSON.OpenTable("credentialsRoleList");
      foreach (string role in roles.Split(' '))
      {
        JSON.Open();
        JSON.Add("roleType", role, false);
        JSON.Add("roleDescription", role, false);
        JSON.Close(); 
      };
      JSON.CloseTable();
      JSON.Close();
      return
          new JSON(Internet.Post(
          KSEF_URI + "/api/online/Credentials/Grant",
          JSON.ToString(),
          "application/json",
          Header(token),
          ""));
    }

    public JSON Revoke(
      string token,
      string identifier,
      string type,
      string roles
    )
    {
      JSON JSON = new JSON();
      JSON.Open("revokeCredentials");
      JSON.Open("credentialsIdentifier");
      JSON.Add("identifier", identifier, false);
      JSON.Add("type", type, false);
      JSON.Close();
      JSON.OpenTable("credentialsRoleList");
      foreach (string role in roles.Split(' '))
      {
        // Revoke entries carry only roleType, unlike the grant and generate entries, which also
        // repeat the name as roleDescription.
        JSON.Open();
        JSON.Add("roleType", role, false);
        JSON.Close();
      }
      JSON.CloseTable();
      JSON.Close();
      return
          new JSON(Internet.Post(
          KSEF_URI + "/api/online/Credentials/Revoke",
          JSON.ToString(),
          "application/json",
          Header(token),
          ""));
    }

    /// <summary>
    /// Revokes a single token by its tokenNumber, qualified by the identifier and type in
    /// sourceTokenIdentifier.
    /// </summary>
    public JSON RevokeToken(
      string token,
      string identifier,
      string type,
      string tokenNumber
    )
    {
      JSON JSON = new JSON();
      JSON.Open("revokeToken");
      JSON.Open("sourceTokenIdentifier");
      JSON.Add("identifier", identifier, false);
      JSON.Add("type", type, false);
      JSON.Close();
      JSON.Add("tokenNumber", tokenNumber, false);
      JSON.Close();
      return
          new JSON(Internet.Post(
          KSEF_URI + "/api/online/Credentials/RevokeToken",
          JSON.ToString(),
          "application/json",
          Header(token),
          ""));
    }

    /// <summary>
    /// The criteria are fixed (list everything, every credential type, current scope), so only the
    /// token changes between calls.
    /// </summary>
    public JSON QueryCredentialSync(string token)
    {
      JSON JSON = new JSON();
      JSON.Open("queryCriteria");
      JSON.Add("type", "list_all", false);
      JSON.Add("queryCredentialsTypeResultType", "all", false);
      JSON.Add("queryCredentialsScopeResultType", "current", false);
      JSON.Close();
      return
          new JSON(Internet.Post(
          KSEF_URI + "/api/online/Query/Credential/Sync",
          JSON.ToString(),
          "application/json",
          Header(token),
          ""));
    }

    /// <summary>
    /// Paging travels in the query string; pageSize 100 and offset 200 give
    /// ?PageSize=100&amp;PageOffset=200. The answer is parsed directly rather than wrapped in JSON.
    /// </summary>
    public JsonNode QueryInvoiceSync(
      string token,
      string subject,
      DateTime fromDate,
      DateTime toDate,
      int pageSize,
      int offset)
    {
      JSON JSON = new JSON();
      JSON.Open("queryCriteria");
      JSON.Add("subjectType", subject, false);
      JSON.Add("type", "incremental", false);
      // The "s" pattern plus a fixed ".000Z" suffix marks the time as UTC without converting it.
      // The DateTime's clock value is therefore sent as if it already were UTC, whatever its Kind.
      JSON.Add("acquisitionTimestampThresholdFrom", fromDate.ToString("s").Replace(' ', 'T') + ".000Z", false);
      JSON.Add("acquisitionTimestampThresholdTo", toDate.ToString("s").Replace(' ', 'T') + ".000Z", false);
      JSON.Close();
      return
          JsonNode.Parse(Internet.Post(
          KSEF_URI + "/api/online/Query/Invoice/Sync?PageSize=" + pageSize.ToString() + "&PageOffset=" + offset.ToString(),
          JSON.ToString(),
          "application/json",
          Header(token),
          ""));
    }

    /// <summary>
    /// Opens the handshake without a session token (null headers). The identifier is cut down to
    /// its digits, so a NIP written with dashes or spaces is sent as plain digits.
    /// </summary>
    public System.Text.Json.Nodes.JsonNode AuthorisationChallenge(string identifier, string type)
    {
      JSON JSON = new JSON();
      JSON.Open("contextIdentifier");
      JSON.Add("identifier", Utils.OnlyNumbers(identifier), false);
      JSON.Add("type", type, false);
      JSON.Close();
      return
          ToJsonNode(Internet.Post(
          KSEF_URI + "/api/online/Session/AuthorisationChallenge",
          JSON.ToString(),
          "application/json",
          null));
    }

    /// <summary>
    /// Returns, without sending, the same unsigned InitSessionSignedRequest document that
    /// InitSessionSigned builds before signing it.
    /// </summary>
    public string CreateXMLInitSession(string challenge, string identifier)
    {
      XMLBuilder builder = new XMLBuilder();
      builder.Open("ns3:InitSessionSignedRequest",
        "xmlns", "http://ksef.mf.gov.pl/schema/gtw/svc/online/types/2021/10/01/0001",
        "xmlns:ns2", "http://ksef.mf.gov.pl/schema/gtw/svc/types/2021/10/01/0001",
        "xmlns:ns3", "http://ksef.mf.gov.pl/schema/gtw/svc/online/auth/request/2021/10/01/0001");
      builder.Open("ns3:Context");
      builder.Add("Challenge", challenge, false);
      builder.Open("Identifier",
        "xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance",
        "xsi:type", "ns2:SubjectIdentifierByCompanyType");
      builder.Add("ns2:Identifier", Utils.OnlyNumbers(identifier));
      builder.Close("Identifier");
      builder.Open("DocumentType");
      builder.Add("ns2:Service", "KSeF");
      builder.Open("ns2:FormCode");
      builder.Add("ns2:SystemCode", "FA (2)");
      builder.Add("ns2:SchemaVersion", "1-0E");
      builder.Add("ns2:TargetNamespace", "http://crd.gov.pl/wzor/2023/06/29/12648/");
      builder.Add("ns2:Value", "FA");
      builder.Close("ns2:FormCode");
      builder.Close("DocumentType");
      // The token-based request puts a Token element in this position instead of Type.
      builder.Add("Type", "SerialNumber");
      builder.Close("ns3:Context");
      builder.Close("ns3:InitSessionSignedRequest");
      return builder.ToString();
    }

    /// <summary>
    /// Posts an already signed InitSession document as an octet stream without a session header. It
    /// returns null when no response stream comes back.
    /// </summary>
    public JsonNode SendInitSession(string initSessionSigned)
    {
      return
          ToJsonNode(Internet.Post(
          KSEF_URI + "/api/online/Session/InitSigned",
          initSessionSigned,
          "application/octet-stream"));
    }

    public System.Text.Json.Nodes.JsonNode InitSessionSigned(string challenge, string identifier, string idCertificate)
    {
      var builder = new XMLBuilder();
      builder.Open("ns3:InitSessionSignedRequest",
        "xmlns", "http://ksef.mf.gov.pl/schema/gtw/svc/online/types/2021/10/01/0001",
        "xmlns:ns2", "http://ksef.mf.gov.pl/schema/gtw/svc/types/2021/10/01/0001",
        "xmlns:ns3", "http://ksef.mf.gov.pl/schema/gtw/svc/online/auth/request/2021/10/01/0001");
      builder.Open("ns3:Context");
      builder.Add("Challenge", challenge);
      builder.Open("Identifier",
        "xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance",
        "xsi:type", "ns2:SubjectIdentifierByCompanyType");
      builder.Add("ns2:Identifier", Utils.OnlyNumbers(identifier));
      builder.Close("Identifier");
      builder.Open("DocumentType");
      builder.Add("ns2:Service", "KSeF");
      builder.Open("ns2:FormCode");
      builder.Add("ns2:SystemCode", "FA (2)");
      builder.Add("ns2:SchemaVersion", "1-0E");
      builder.Add("ns2:TargetNamespace", "http://crd.gov.pl/wzor/2023/06/29/12648/");
      builder.Add("ns2:Value", "FA");
      builder.Close("ns2:FormCode");
      builder.Close("DocumentType");
      builder.Add("Type", "SerialNumber");
      builder.Close("ns3:Context");
      builder.Close("ns3:InitSessionSignedRequest");

      // The signature covers the whole XML built above, so any change to the request must happen
      // before Sign. Only the signed string is posted.
      XadesBes xadesBes = new XadesBes();
      var signedString = xadesBes.Sign(builder.ToString(), idCertificate);

      return
          ToJsonNode(Internet.Post(
          KSEF_URI + "/api/online/Session/InitSigned",
          signedString,
          "application/octet-stream"));
    }

    public System.Text.Json.Nodes.JsonNode InitSessionToken(string challenge, string identifier, string token, string timestamp)
    {
      // The timestamp is parsed in the current culture, converted to UTC and expressed as
      // milliseconds since the Unix epoch. For example, 1.5 s past the epoch gives 1500, so the
      // plain text becomes token|1500. Fractional milliseconds would appear with the culture's
      // decimal separator.
      DateTime dt = System.DateTime.Parse(timestamp).ToUniversalTime();
      DateTime ed = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
      var s = (dt - ed);

      string tokenWithTs = token + "|" + s.TotalMilliseconds.ToString();//publiczny klucz MF RSA
      string pKBase64 = "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAtCVoNVHGeaOwmzuFMiScJozTbh+ULVtQYmRNTON+20ilBOqkHrJRUZCtXUg0w+ztYMvWFr4U74ykGMnEYODT7l2F8JGuJeE9YGK8hKqaY5h0YYxJW7fWybZOxQJhwXzuasjKt/OHYWrI6SmL96bSanr6MwGNr6yiNQV3R6EFB/wpZ4scwh8ZfEs0kk29uIgZVEbkq+9n/xRQjbAtaQs6eiDb4AUOBd7nm4+Uis5goHkjTtJwmhcpQq5Vw7lug3FUsn7/luNyCVhaR4BkpB3NVexxepYSByJneFrOgOh/3GilK2a47WPAEVG3hRQAiGBUR0m7Ev7WYboQtA1TI7hc6wIDAQAB";
      // DecodeX509PublicKey returns null for any layout it rejects, and Encrypt on the next line
      // would then throw.
      System.Security.Cryptography.RSACryptoServiceProvider rsa = this.DecodeX509PublicKey(Convert.FromBase64String(pKBase64));
      // PKCS#1 v1.5 padding needs the ASCII plain text to be at least 11 bytes shorter than the
      // key modulus.
      byte[] encryptedToken = rsa.Encrypt(Encoding.ASCII.GetBytes(tokenWithTs), System.Security.Cryptography.RSAEncryptionPadding.Pkcs1);

      var builder = new XMLBuilder();
      builder.Open("ns3:InitSessionTokenRequest",
        "xmlns", "http://ksef.mf.gov.pl/schema/gtw/svc/online/types/2021/10/01/0001",
        "xmlns:ns2", "http://ksef.mf.gov.pl/schema/gtw/svc/types/2021/10/01/0001",
        "xmlns:ns3", "http://ksef.mf.gov.pl/schema/gtw/svc/online/auth/request/2021/10/01/0001");
      builder.Open("ns3:Context");
      builder.Add("Challenge", challenge);
      builder.Open("Identifier",
        "xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance",
        "xsi:type", "ns2:SubjectIdentifierByCompanyType");
      builder.Add("ns2:Identifier", Utils.OnlyNumbers(identifier));
      builder.Close("Identifier");
      builder.Open("DocumentType");
      builder.Add("ns2:Service", "KSeF");
      builder.Open("ns2:FormCode");
      builder.Add("ns2:SystemCode", "FA (2)");
      builder.Add("ns2:SchemaVersion", "1-0E");
      builder.Add("ns2:TargetNamespace", "http://crd.gov.pl/wzor/2023/06/29/12648/");
      builder.Add("ns2:Value", "FA");
      builder.Close("ns2:FormCode");
      builder.Close("DocumentType");
      // The Base64 ciphertext stands where the signed variant relies on a signature. This request
      // has no Type element and is posted unsigned to InitToken.
      builder.Add("Token", Convert.ToBase64String(encryptedToken));
      builder.Close("ns3:Context");
      builder.Close("ns3:InitSessionTokenRequest");
      return
          ToJsonNode(Internet.Post(
          KSEF_URI + "/api/online/Session/InitToken",
          builder.ToString(),
          "application/octet-stream"));
    }

    /// <summary>
    /// Status and Terminate both use GET with the session header only and wrap the answer in JSON.
    /// </summary>
    public JSON Status(string token)
    {
      return
          new JSON(Internet.Get(
          KSEF_URI + "/api/online/Session/Status",
          Header(token)));
    }

    public JSON Terminate(string token)
    {
      return
          new JSON(Internet.Get(
          KSEF_URI + "/api/online/Session/Terminate",
          Header(token)));
    }

    /// <summary>
    /// Hash input and invoiceBody come from the same text, and fileSize counts UTF-8 bytes, not
    /// characters. A body containing one 'ł' is one byte longer than its string length.
    /// </summary>
    public System.Text.Json.Nodes.JsonNode InvoiceSend(string token, string body)
    {
      byte[] byteBody = Encoding.UTF8.GetBytes(body);
      JSON JSON = new JSON();
      JSON.Open("invoiceHash");
      JSON.Open("hashSHA");
      JSON.Add("algorithm", "SHA-256", false);
      JSON.Add("encoding", "Base64", false);
      JSON.Add("value", Utils.SHA256(body), false);
      JSON.Close();
      JSON.Add("fileSize", byteBody.Length, false);
      JSON.Close();
      JSON.Open("invoicePayload");
      JSON.Add("type", "plain", false);
      JSON.Add("invoiceBody", Convert.ToBase64String(byteBody), false);
      JSON.Close();

      string json = JSON.ToString();

      // The invoice is sent with PUT, not POST, and the answer is parsed straight into a JsonNode.
      return
          JsonNode.Parse(
            Internet.Put(
              KSEF_URI + "/api/online/Invoice/Send",
              json,
              "application/json",
              Header(token)
            )
          );
    }

    public System.Text.Json.Nodes.JsonNode InvoiceStatus(
      string token,
      string elementReferenceNumber)
    {
      // The element reference number is appended to the path exactly as given, without escaping.
      return
          ToJsonNode(Internet.Get(
          KSEF_URI + "/api/online/Invoice/Status/" + elementReferenceNumber,
          Header(token)));
    }

    public string InvoiceGet(
      string token,
      string KSeFReferenceNumber)
    {
      // Unlike the other calls, the answer body is returned as text rather than parsed.
      return
          Utils.StreamToString(Internet.Get(KSEF_URI +
          "/api/online/Invoice/Get/" + KSeFReferenceNumber,
          Header(token)));
    }
    
    /// <summary>
    /// Compares byte by byte and reports arrays of different lengths as unequal at once. A short
    /// ReadBytes result near the end of the data therefore fails the check instead of throwing.
    /// </summary>
    private Boolean CompareBytearrays(byte[] a, byte[] b)
    {
      if (a.Length != b.Length)
        return false;
      int i = 0;
      foreach (byte c in a)
      {
        if (c != b[i])
          return false;
        i++;
      }
      return true;
    }

    /// <summary>
    /// Walks a DER public-key structure by position: outer SEQUENCE, algorithm identifier, BIT
    /// STRING with a zero pad byte, inner SEQUENCE, then the modulus and exponent INTEGERs. Each
    /// tag and length-form pair is read as a little-endian UInt16, so bytes 30 81 arrive as 0x8130.
    /// Any unexpected value returns null, and so does reading past the end, because the catch turns
    /// the exception into null.
    /// </summary>
    public System.Security.Cryptography.RSACryptoServiceProvider DecodeX509PublicKey(byte[] x509Key)
    {
      // encoded OID sequence for PKCS #1 rsaEncryption szOID_RSA_RSA = "1.2.840.113549.1.1.1"
      byte[] SeqOID = { 0x30, 0x0D, 0x06, 0x09, 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x01, 0x05, 0x00 };
      using (MemoryStream stream = new System.IO.MemoryStream(x509Key))
      using (BinaryReader reader = new System.IO.BinaryReader(stream))
      {
        try
        {
          // read 0x30 (SEQUENCE) - the whole object is a sequence
          UInt16 twoBytes = reader.ReadUInt16();
          // Only long-form lengths are accepted: 0x81 means one length byte follows, 0x82 two.
          // Those length bytes are skipped, since parsing goes by position; a short-form length
          // returns null.
          switch (twoBytes)
          {
            case 0x8130:
              reader.ReadByte();
              break;
            case 0x8230:
              reader.ReadInt16();
              break;
            default:
              return null;
          }

          // read and compare SEQ oid 30 0D 06 09 2A 86 48 86 F7 0D 01 01 01 05 00
          byte[] seq = reader.ReadBytes(15);
          if (!CompareBytearrays(seq, SeqOID)) //make sure Sequence for OID is correct
            return null;

          // next we get a bit string 03 81 8B 00 
          twoBytes = reader.ReadUInt16();
          if (twoBytes == 0x8103) //data read as little endian order (actual data order for Bit String is 03 81)
            reader.ReadByte();
          else if (twoBytes == 0x8203)
            reader.ReadInt16();
          else
            return null;

          // zero
          if (reader.ReadByte() != 0x00)
            return null;

          // read next sequence 30 81 89 02 81 81 00 
          twoBytes = reader.ReadUInt16();
          if (twoBytes == 0x8130) //data read as little endian order (actual data order for Sequence is 30 81)
            reader.ReadByte();
          else if (twoBytes == 0x8230)
            reader.ReadInt16();
          else
            return null;

          // The modulus length is read as one byte for 0x81 or as two for 0x82, high byte first.
          // For example, 02 82 01 01 gives high 0x01 and low 0x01, so modLength is 257.
          twoBytes = reader.ReadUInt16();
          byte low = 0x00, high = 0x00;
          if (twoBytes == 0x8102)
            low = reader.ReadByte();// read next bytes which is bytes in modulus
          else if (twoBytes == 0x8202)
          {
            high = reader.ReadByte();
            low = reader.ReadByte();
          }
          else
            return null;
          int modLength = System.BitConverter.ToInt32(new byte[] { low, high, 0x00, 0x00 }, 0);

          // The first modulus byte is peeked and the stream stepped back. It is then read again,
          // either as the skipped zero or as the first byte of the modulus.
          byte firstByte = reader.ReadByte();
          reader.BaseStream.Seek(-1, System.IO.SeekOrigin.Current);

          //Pozbądź się wiodącego zera, jeśli jest
          if (firstByte == 0x00)
          {
            //Pomijaj pierwszy bajt - jest to 0
            reader.ReadByte();
            // DER adds a leading zero when the top bit is set, to keep the integer positive.
            // RSAParameters takes the magnitude only, so 257 bytes shrink to 256.
            modLength -= 1;
          }

          byte[] modulus = reader.ReadBytes(modLength);

          if (reader.ReadByte() != 0x02) //TAG EXPONENT
            return null;

          // The exponent length is taken as a single short-form byte; a long-form length would be
          // misread as the byte count.
          int expBytes = (int)reader.ReadByte();
          byte[] exponent = reader.ReadBytes(expBytes);

          //Dążymy do uzyskania rsa obiekt parametrów dostawcy CSP
          var rsa = new System.Security.Cryptography.RSACryptoServiceProvider();
          // Only Modulus and Exponent are set, so the provider holds a public key and can encrypt
          // but not decrypt or sign.
          System.Security.Cryptography.RSAParameters rsaKeyInfo = new System.Security.Cryptography.RSAParameters();
          rsaKeyInfo.Modulus = modulus;
          rsaKeyInfo.Exponent = exponent;

          //klucz publiczny - rsa
          rsa.ImportParameters(rsaKeyInfo);

          return rsa;
        }
        catch (Exception)
        {
          // Reads past the end of the data and import errors end here as null rather than
          // propagating to the caller.
          return null;
        }
      }
    }
  }
}
