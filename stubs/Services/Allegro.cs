// Stand-in for the Allegro marketplace that Faktura's Allegro window (TalroVia/src/Faktura/Allegro.cs) signs in
// to and reads orders from; none of it is the real marketplace. allegro.pl: the authorisation page (OAuth with PKCE)
// sends the browser on to the redirect_uri with a code, the token endpoint trades the code and the PKCE verifier for
// tokens; api.allegro.pl: order/checkout-forms pages the orders of Data/allegro-zamowienia.json for a known token;
// www.talrovia.pl: the pages the program's listener sends the browser to after the sign-in.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace Services
{
    public class Allegro : Party
    {
        /// <summary>The codes given out and not yet used, with what they were asked for.</summary>
        private readonly ConcurrentDictionary<string, (string ClientId, string RedirectUri, string Challenge)> codes = new ConcurrentDictionary<string, (string, string, string)>();

        private readonly ConcurrentDictionary<string, string> accessTokens = new ConcurrentDictionary<string, string>();

        public override string[] Hosts => new[] { "allegro.pl", "api.allegro.pl", "www.talrovia.pl" };

        public override void Serve(Call call)
        {
            if (call.Host == "allegro.pl" && call.Path == "/auth/oauth/authorize" && call.Method == "GET")
                Authorize(call);
            else if (call.Host == "allegro.pl" && call.Path == "/auth/oauth/token" && call.Method == "POST")
                Token(call);
            else if (call.Host == "api.allegro.pl" && call.Path == "/order/checkout-forms" && call.Method == "GET")
                CheckoutForms(call);
            else if (call.Host == "www.talrovia.pl" && call.Path == "/allegro/authorization")
                call.Answer(200, "text/html", "<html><body><h1>Program połączono z kontem Allegro.</h1><p>Możesz zamknąć to okno.</p></body></html>");
            else if (call.Host == "www.talrovia.pl" && call.Path == "/allegro/authorization2")
                call.Answer(200, "text/html", "<html><body><h1>Nie połączono programu z kontem Allegro.</h1></body></html>");
            else
                call.Answer(404, "text/plain", "Unknown address " + call.Host + call.Path);
        }

        /// <summary>The seller has signed in and agreed: the browser goes on to redirect_uri with a code, or with an error.</summary>
        private void Authorize(Call call)
        {
            string redirectUri = call.Query["redirect_uri"];
            if (string.IsNullOrEmpty(redirectUri) || !redirectUri.StartsWith("http"))
            {
                call.Answer(400, "text/plain", "Missing redirect_uri");
                return;
            }
            string answer;
            if (call.Query["response_type"] != "code" || string.IsNullOrEmpty(call.Query["client_id"]) || call.Query["code_challenge_method"] != "S256" || string.IsNullOrEmpty(call.Query["code_challenge"]))
            {
                answer = "error=invalid_request";
            }
            else
            {
                string code = NewKey();
                codes[code] = (call.Query["client_id"], redirectUri, call.Query["code_challenge"]);
                answer = "code=" + code;
            }
            call.Redirect(redirectUri + (redirectUri.Contains("?") ? "&" : "?") + answer);
        }

        /// <summary>A code is traded once, by the client it was given to, for the same redirect_uri and the verifier of its challenge.</summary>
        private void Token(Call call)
        {
            var form = call.Text.Split('&').Select(pair => pair.Split(new[] { '=' }, 2)).GroupBy(pair => Uri.UnescapeDataString(pair[0]))
                .ToDictionary(pair => pair.Key, pair => pair.Last().Length > 1 ? Uri.UnescapeDataString(pair.Last()[1].Replace('+', ' ')) : "");
            if (Field(form, "grant_type") != "authorization_code")
            {
                call.Json("{\"error\":\"unsupported_grant_type\"}", 400);
                return;
            }
            string verifier = Field(form, "code_verifier");
            string challenge;
            using (SHA256 sha = SHA256.Create())
                challenge = Convert.ToBase64String(sha.ComputeHash(Encoding.ASCII.GetBytes(verifier))).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            if (!codes.TryRemove(Field(form, "code"), out var asked) || asked.ClientId != Field(form, "client_id") || asked.RedirectUri != Field(form, "redirect_uri") || asked.Challenge != challenge)
            {
                call.Json("{\"error\":\"invalid_grant\",\"error_description\":\"Invalid authorization code or code verifier\"}", 400);
                return;
            }
            string accessToken = NewKey();
            accessTokens[accessToken] = asked.ClientId;
            call.Json(new JsonObject
            {
                ["access_token"] = accessToken,
                ["token_type"] = "bearer",
                ["refresh_token"] = NewKey(),
                ["expires_in"] = 43199,
                ["scope"] = "allegro:api:orders:read",
                ["allegro_api"] = true,
                ["jti"] = Guid.NewGuid().ToString()
            }.ToJsonString());
        }

        /// <summary>The seller's orders, limit (at most 100) from offset, for a token the token endpoint gave out.</summary>
        private void CheckoutForms(Call call)
        {
            string authorization = call.Headers["Authorization"] ?? "";
            if (!authorization.StartsWith("Bearer ") || !accessTokens.ContainsKey(authorization.Substring(7)))
            {
                call.Json("{\"error\":\"invalid_token\",\"error_description\":\"Invalid access token\"}", 401);
                return;
            }
            int limit = Math.Min(Math.Max(int.TryParse(call.Query["limit"], out int l) ? l : 100, 1), 100);
            int offset = Math.Max(int.TryParse(call.Query["offset"], out int o) ? o : 0, 0);
            JsonArray orders = JsonNode.Parse(Data("allegro-zamowienia.json"))["checkoutForms"].AsArray();
            JsonArray page = new JsonArray(orders.Skip(offset).Take(limit).Select(order => order.DeepClone()).ToArray());
            call.Json(new JsonObject
            {
                ["checkoutForms"] = page,
                ["count"] = page.Count,
                ["totalCount"] = orders.Count
            }.ToJsonString());
        }

        private static string Field(System.Collections.Generic.Dictionary<string, string> form, string name) => form.TryGetValue(name, out string value) ? value : "";

        private static string NewKey()
        {
            byte[] bytes = new byte[24];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
                random.GetBytes(bytes);
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }
    }
}
