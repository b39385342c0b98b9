// Stand-in for the outside services the programs call (README.md, "Stand-ins"); none of it is the real party.
// One HttpListener on 127.0.0.1 serves every party under its host name as the first path segment, which is where
// Galnevex.Library.Internet.Address sends a request when TALROVIA_SERVICES names this server. Each party is a Party
// subclass in this folder, found by its host names; it answers from its own data files in Data/ beside the program.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace Services
{
    public class Server
    {
        private readonly HttpListener listener = new HttpListener();

        private readonly Dictionary<string, Party> parties = new Dictionary<string, Party>(StringComparer.OrdinalIgnoreCase);

        public Server(int port)
        {
            Address = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(Address + "/");
            foreach (Type type in typeof(Server).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(Party)) && !t.IsAbstract))
            {
                Party party = (Party)Activator.CreateInstance(type);
                party.Server = this;
                foreach (string host in party.Hosts)
                {
                    parties[host] = party;
                }
            }
        }

        /// <summary>The base address, the value for TALROVIA_SERVICES.</summary>
        public string Address { get; }

        /// <summary>The folder of the data files, Data/ beside the program (where it was loaded from, not a shadow copy).</summary>
        public static string DataFolder => Path.Combine(Path.GetDirectoryName(new Uri(typeof(Server).Assembly.CodeBase).LocalPath), "Data");

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        HttpListenerContext context = listener.GetContext();
                        // A thread of its own: a busy thread pool of the process that hosts it (the tests) holds no answer back.
                        new Thread(() => Serve(context)) { IsBackground = true }.Start();
                    }
                    catch (Exception)
                    {
                    }
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Stop();
            listener.Close();
        }

        private void Serve(HttpListenerContext context)
        {
            Call call = new Call(context);
            try
            {
                if (parties.TryGetValue(call.Host, out Party party))
                {
                    party.Serve(call);
                }
                else
                {
                    call.Answer(404, "text/plain", "Unknown host " + call.Host);
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(call.Method + " " + context.Request.RawUrl + ": " + e);
                try
                {
                    call.Answer(500, "text/plain", e.Message);
                }
                catch (Exception)
                {
                }
            }
        }
    }

    /// <summary>One outside party of the stand-in, serving the hosts it names.</summary>
    public abstract class Party
    {
        public Server Server { get; set; }

        public abstract string[] Hosts { get; }

        public abstract void Serve(Call call);

        /// <summary>The text of a data file in Data/.</summary>
        protected static string Data(string fileName) => File.ReadAllText(Path.Combine(Server.DataFolder, fileName), Encoding.UTF8);
    }

    /// <summary>One request: the host it was meant for, the rest of its path, its query and body, and its answer.</summary>
    public class Call
    {
        public Call(HttpListenerContext context)
        {
            Context = context;
            string path = context.Request.Url.AbsolutePath;
            int slash = path.IndexOf('/', 1);
            Host = slash < 0 ? path.Trim('/') : path.Substring(1, slash - 1);
            Path = slash < 0 ? "/" : path.Substring(slash);
            using (MemoryStream body = new MemoryStream())
            {
                context.Request.InputStream.CopyTo(body);
                Body = body.ToArray();
            }
        }

        public HttpListenerContext Context { get; }

        public string Host { get; }

        /// <summary>The path after the host, beginning with "/".</summary>
        public string Path { get; }

        public string Method => Context.Request.HttpMethod;

        public NameValueCollection Query => Context.Request.QueryString;

        public NameValueCollection Headers => Context.Request.Headers;

        public byte[] Body { get; }

        public string Text => Encoding.UTF8.GetString(Body);

        public void Answer(int status, string contentType, string body) => Answer(status, contentType, Encoding.UTF8.GetBytes(body ?? ""));

        public void Answer(int status, string contentType, byte[] body)
        {
            HttpListenerResponse response = Context.Response;
            response.StatusCode = status;
            response.ContentType = contentType + (contentType.StartsWith("text/") || contentType.Contains("json") || contentType.Contains("xml") ? "; charset=utf-8" : "");
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }

        public void Json(string json, int status = 200) => Answer(status, "application/json", json);

        /// <summary>Sends the caller on to another address.</summary>
        public void Redirect(string address)
        {
            Context.Response.Redirect(address);
            Context.Response.Close();
        }
    }
}
