// Stand-in for the visualisation stylesheets of the structured invoice, not the official ones (which are not at hand):
// under their address (crd.gov.pl/wzor/<date>/<number>/styl.xsl) it serves Data/ksef/styl.xsl, a plain stylesheet
// that lists each part of the invoice with its fields and values.
namespace Services
{
    public class KSeFStylesheet : Party
    {
        public override string[] Hosts => new[] { "crd.gov.pl" };

        public override void Serve(Call call)
        {
            if (call.Method == "GET" && call.Path.StartsWith("/wzor/") && call.Path.EndsWith("/styl.xsl"))
                call.Answer(200, "text/xml", Data("ksef/styl.xsl"));
            else
                call.Answer(404, "text/plain", "Not found: " + call.Path);
        }
    }
}
