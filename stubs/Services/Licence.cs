// Stand-in for the vendor's licence server (www.vendor.example/webservices/license), to which
// Galnevex.Library.License posts <License><Application/><Version/><Code/><Device/><System/></License> when a key is
// registered or the licence refreshed. It always refuses: the Status is never 2 (registered) nor 3 (piracy), so the
// program stays a trial; no key, setting or date changes that. It also takes the notice of a licence file that cannot
// be written (webservices/readonly), and passes ConnectionConfig's cloud question (webservices/sqlaccess, on this host)
// to the CloudBroker stand-in. None of it is the real server.
using System;
using System.Text.Json.Nodes;
using System.Xml.Linq;

namespace Services
{
    public class Licence : Party
    {
        public override string[] Hosts => new[] { "www.vendor.example" };

        public override void Serve(Call call)
        {
            switch (call.Path)
            {
                case "/webservices/license":
                    string code = "";
                    try
                    {
                        code = (string)XDocument.Parse(call.Text).Root.Element("Code") ?? "";
                    }
                    catch (Exception)
                    {
                    }
                    // 0: no key was sent; 1: the key is not one this server gave. Neither registers.
                    call.Json(new JsonObject { ["Status"] = code == "" ? 0 : 1, ["IsUpgraded"] = false }.ToJsonString());
                    break;
                case "/webservices/readonly":
                    call.Json(new JsonObject { ["Status"] = call.Query["key"] == null ? 0 : 1 }.ToJsonString());
                    break;
                case "/webservices/sqlaccess":
                    CloudBroker.SqlAccess(call);
                    break;
                default:
                    call.Answer(404, "text/plain", "Unknown service " + call.Path);
                    break;
            }
        }
    }
}
