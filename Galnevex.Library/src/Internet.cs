/*
 * Static HTTP helper. Get, Post, Put and Delete all go through one of two Request overloads, which
 * clear the last message, error and headers, send the body either as bytes or copied from a
 * stream, and return the response stream, or null on a WebException. On failure SetException keeps
 * the server's error body, the message and the headers, and callers read these afterwards through
 * Message, Error and Headers. Address can send every request to a base address taken from
 * TALROVIA_SERVICES. Check instead asks REST's NetCheck to echo a random number.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Galnevex.Library
{
    public class Internet
    {
		#region Static

		/// <summary>
		/// Holds the exception message after a failure, and is emptied at the start of each
		/// request.
		/// </summary>
		private static string lastMessage = "";

		/// <summary>
		/// On an error response this is the response body as text; when there is no response it is
		/// the exception message.
		/// </summary>
		private static string lastError = "";

		/// <summary>
		/// Headers of the last response, error responses included; null when no response arrived.
		/// </summary>
		private static WebHeaderCollection lastHeaders = null;

		/// <summary>
		/// The error body is read to its end inside the using blocks, so the response stream is
		/// consumed and disposed here.
		/// </summary>
		private static void SetException(WebException exception)
		{
			if(exception.Response != null)
			{
				using(Stream stream = exception.Response.GetResponseStream())
				{
					using(StreamReader reader = new StreamReader(stream))
					{
						lastError = reader.ReadToEnd();

						lastMessage = exception.Message;

						lastHeaders = exception.Response.Headers;
					}
				}
			}
			else
			{
				lastError = exception.Message;

				lastMessage = exception.Message;

				lastHeaders = null;
			}
		}

		/// <summary>
		/// The address a request goes to. With the environment variable TALROVIA_SERVICES set to the base address of
		/// the stand-in of the outside services (stubs/Services), http(s)://host/path?query goes to
		/// base/host/path?query; unset, or for an address on the stand-in itself, the address is kept.
		/// </summary>
		public static string Address(string URI)
		{
			string services = Environment.GetEnvironmentVariable("TALROVIA_SERVICES");

			// Gives -1 for a null address or one without a scheme separator, and such an address
			// goes out unchanged.
			int start = URI?.IndexOf("://") ?? -1;

			if(string.IsNullOrEmpty(services) || start < 0 || URI.StartsWith(services))
			{
				return URI;
			}

			// All hosts share the stand-in's one address, and with it the two connections a host gets; a response
			// stream a caller leaves open would hold one until collected, so the stand-in gets as many as are asked.
			ServicePointManager.FindServicePoint(new Uri(services)).ConnectionLimit = int.MaxValue;

			// start + 3 skips the "://", so the scheme is dropped and the host becomes the first
			// path segment; trimming the base's trailing slash joins the two with exactly one
			// slash.
			return services.TrimEnd('/') + "/" + URI.Substring(start + 3);
		}

		#endregion

		#region Properties

		/// <summary>
		/// True only when the service answers with status 1 and echoes the same number it was sent;
		/// any exception counts as no connection.
		/// </summary>
		public static bool Check
		{
			get
			{
				try
				{
					REST rest = new REST();

					// A fresh value on each call, so an answer carrying an old number fails the
					// comparison.
					int response = new Random().Next();

					NetCheck netCheck = rest.NetCheck(response);

					return netCheck.Status == 1 && netCheck.Response == response;
				}
				catch(Exception)
				{
					return false;
				}
			}
		}

		#endregion

		#region Request

		/// <summary>
		/// Returns the open response stream, which the caller must dispose, or null on a
		/// WebException; other exceptions propagate.
		/// </summary>
		public static Stream Request(string URI, string method, byte[] content = null, WebHeaderCollection header = null, string contentType = "", string accept = "", string userAgent = "")
		{
			// Cleared first, so Message, Error and Headers never describe an earlier call once
			// this one has started.
			lastMessage = "";

			lastError = "";

			lastHeaders = null;

			try
            {
                try
                {
                    // These are process-wide settings: assigning Tls12 replaces the allowed
                    // protocols for all later connections, and a runtime that refuses either
                    // setting is ignored.
                    ServicePointManager.Expect100Continue = true;

                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                }
                catch (Exception)
                {
                }

				HttpWebRequest rqs = (HttpWebRequest)WebRequest.Create(Address(URI));

				// GETs get a 10-second limit except for those two address prefixes, which keep
				// HttpWebRequest's 100-second default; the check reads the address as given,
				// before Address rewrites it.
				if (method == "GET" && string.IsNullOrEmpty(URI) == false && URI.IndexOf("https://www.vendor.example/update/") < 0 && URI.IndexOf("https://api.allegro.pl/order/checkout-forms?limit=100&offset=") < 0)
				{
					rqs.Timeout = 10000;
				}

				rqs.Method = method;

				if(header != null)
				{
					// Replaces the whole header collection, so this must come before ContentType,
					// Accept and UserAgent, which write into it and would otherwise be lost.
					rqs.Headers = header;
				}

				if(contentType.Length > 0) 
				{
					rqs.ContentType = contentType;
				}

				if(accept != "")
				{
					rqs.Accept = accept;
				}

				if(userAgent != "")
				{
					rqs.UserAgent = userAgent;
				}

				// A null or empty body writes nothing, so Get and Delete send no content.
				if(content != null && content.Length > 0)
				{
					using(Stream stream = rqs.GetRequestStream())
					{
						stream.Write(content, 0, content.Length);
					}
				}
				else if(method == "POST" || method == "PUT")
				{
					// An empty POST or PUT says so, as .NET Framework sends it; Mono would leave the length out.
					rqs.ContentLength = 0;
				}
				
				// A non-success status throws a WebException here, and that path is what fills
				// Error with the server's body.
				HttpWebResponse resp = (HttpWebResponse)rqs.GetResponse();

				lastHeaders = resp.Headers;

				return resp.GetResponseStream();
			}
			catch(WebException e)
			{
				SetException(e);
				
				return null;
			}
		}

		/// <summary>
		/// This overload always writes a body. The stream is rewound to its start, so it must be
		/// seekable, and it is copied whole; the caller still owns and disposes it.
		/// </summary>
		public static Stream Request(string URI, string method, Stream stream, WebHeaderCollection header = null, string contentType = "", string userAgent = "")
		{
			lastMessage = "";

			lastError = "";

			lastHeaders = null;

			try
            {
                try
                {
                    ServicePointManager.Expect100Continue = true;

                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                }
                catch (Exception)
                {
                }

				HttpWebRequest rqs = (HttpWebRequest)WebRequest.Create(Address(URI));

				// IndexOf == 0 means a prefix match, so only POSTs to addresses starting with that
				// license address get the 10-second limit.
				if(method == "POST" && string.IsNullOrEmpty(URI) == false && URI.IndexOf("https://www.vendor.example/webservices/license") == 0)
				{
					rqs.Timeout = 10000;
				}

				rqs.Method = method;

				if(header != null)
				{
					rqs.Headers = header;
				}

				if(contentType.Length > 0) 
				{
					rqs.ContentType = contentType;
				}

				if(userAgent != "")
				{
					rqs.UserAgent = userAgent;
				}

				using(Stream strm = rqs.GetRequestStream())
				{
					stream.Seek(0, SeekOrigin.Begin);

					stream.CopyTo(strm);
				}
				
				HttpWebResponse resp = (HttpWebResponse)rqs.GetResponse();

				lastHeaders = resp.Headers;

				return resp.GetResponseStream();
			}
			catch(WebException e)
			{
				SetException(e);

				return null;
			}
		}

		#endregion

		#region Post

		/// <summary>
		/// UTF-8 bytes; an empty string gives an empty array, which Request sends as an explicit
		/// zero length.
		/// </summary>
		public static Stream Post(string URI, string content, string contentType = "", WebHeaderCollection header = null, string accept = "", string userAgent = "")
		{
			return Request(URI, "POST", Encoding.UTF8.GetBytes(content), header, contentType, accept, userAgent);
		}

		public static Stream Post(string URI, Stream content, string contentType = "", WebHeaderCollection header = null, string userAgent = "")
		{
			return Request(URI, "POST", content, header, contentType, userAgent);
		}

		#endregion

		#region Put

		public static Stream Put(string URI, string content, string contentType = "", WebHeaderCollection header = null, string userAgent = "")
		{
			return Request(URI, "PUT", Encoding.UTF8.GetBytes(content), header, contentType, "", userAgent);
		}

		public static Stream Put(string URI, Stream content, string contentType = "", WebHeaderCollection header = null, string userAgent = "")
		{
			return Request(URI, "PUT", content, header, contentType, userAgent);
		}

		#endregion

		#region Delete

		public static Stream Delete(string URI, string contentType = "", WebHeaderCollection header = null, string userAgent = "")
		{
			// An empty body on a DELETE means no content and no ContentLength is set.
			return Request(URI, "DELETE", new byte[0], header, contentType, "", userAgent);
		}

		#endregion

		#region Get

		public static Stream Get(string URI, WebHeaderCollection header = null, string userAgent = "")
		{
			// Passes through the byte overload, so the 10-second GET limit applies unless the
			// address is one of the two exceptions.
			return Request(URI, "GET", new byte[0], header, "", "", userAgent);
		}
		
		#endregion

		#region Message

		/// <summary>
		/// Message, Error and Headers read shared static fields, so they report the most recent
		/// request made on any thread.
		/// </summary>
		public static string Message
        {
            get { return lastMessage; }
        }

        #endregion

        #region Error

        public static string Error
        {
            get { return lastError; }
        }

        #endregion

        #region Headers

        public static WebHeaderCollection Headers
        {
            get { return lastHeaders; }
        }

        #endregion
    }
}
