// Stand-in for the vendor's cloud database broker (webservices/sqlaccess?login=&password=), which
// Galnevex.Library.DataBaseManager.SingleDataBaseName (www.service.example) and ConnectionConfig's Cloud method
// (www.vendor.example, passed on by the Licence stand-in) ask for the MariaDB connection of a cloud login. For a login
// and password of Data/chmura.csv it answers {"Status":0,"Server","Port","Database","Uid","Pwd"} from that row; any
// other gets {"Status":1}, which both callers take as a refusal. None of it is the real service.
using System.Linq;
using System.Text.Json.Nodes;

namespace Services
{
    public class CloudBroker : Party
    {
        public override string[] Hosts => new[] { "www.service.example" };

        public override void Serve(Call call)
        {
            if (call.Path == "/webservices/sqlaccess")
                SqlAccess(call);
            else
                call.Answer(404, "text/plain", "Unknown service " + call.Path);
        }

        public static void SqlAccess(Call call)
        {
            string[] row = Register.Rows("chmura.csv").FirstOrDefault(r => r[0] == call.Query["login"] && r[1] == call.Query["password"]);
            if (row == null)
            {
                call.Json(new JsonObject { ["Status"] = 1, ["Message"] = "Nieprawidłowy login lub hasło." }.ToJsonString(Register.Json));
                return;
            }
            call.Json(new JsonObject { ["Status"] = 0, ["Server"] = row[2], ["Port"] = int.Parse(row[3]), ["Database"] = row[4], ["Uid"] = row[5], ["Pwd"] = row[6] }.ToJsonString(Register.Json));
        }
    }
}
