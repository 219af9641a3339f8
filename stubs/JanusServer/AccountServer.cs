// Stand-in for the account web API ("Janus"): sign-in, register, user, gifts (redemption), purchases and account deletion,
// served by HttpListener on 127.0.0.1 with the accounts in memory. It is a licence server too: every gift activation is
// refused (InvalidActivationKey) and no gift is ever owned (owned_digital_gifts is always empty).
// Errors are JSON {"type", "message"}; a wrong password or a missing token answers only a status (403, 401).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace JanusServer
{
    public sealed class AccountServer : IDisposable
    {
        sealed class Account { public int id; public string email, password; }

        readonly HttpListener listener = new HttpListener();
        readonly object gate = new object();
        readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, Account> tokens = new Dictionary<string, Account>();
        int nextId = 1000;
        /// <summary>The form of every registration posted, in order.</summary>
        public readonly List<Dictionary<string, string>> Registrations = new List<Dictionary<string, string>>();

        /// <summary>Base URL, e.g. http://127.0.0.1:40123 (no trailing slash).</summary>
        public string Url { get; }
        /// <summary>The form of every purchase posted, in order.</summary>
        public readonly List<Dictionary<string, string>> Purchases = new List<Dictionary<string, string>>();
        /// <summary>The form of every purchase activation (POST to the redemption link) tried, in order; all were refused.</summary>
        public readonly List<Dictionary<string, string>> Activations = new List<Dictionary<string, string>>();

        /// <summary>Starts listening on a free loopback port.</summary>
        public AccountServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            Task.Run(Serve);
        }

        public void AddAccount(string email, string password)
        {
            lock (gate) accounts[email] = new Account { id = ++nextId, email = email, password = password };
        }

        public void Dispose() => listener.Close();

        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Handle(ctx));
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            (int status, string body, string location) answer;
            try { lock (gate) answer = Route(ctx.Request); }
            catch (Exception e) { answer = (500, Error("ServerError", e.Message), null); }
            var bytes = Encoding.UTF8.GetBytes(answer.body ?? "");
            ctx.Response.StatusCode = answer.status;
            ctx.Response.ContentType = answer.body != null && answer.body.StartsWith("{") ? "application/json" : "text/plain";
            if (answer.location != null) ctx.Response.Headers["Location"] = answer.location;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        (int, string, string) Route(HttpListenerRequest req)
        {
            string path = req.Url.AbsolutePath.TrimEnd('/'), method = req.HttpMethod;
            if (method == "POST" && path == "/simple/oauth")
            {
                var form = ReadForm(req);
                if (!accounts.TryGetValue(form.GetValueOrDefault("username") ?? "", out var a) || a.password != form.GetValueOrDefault("password"))
                    return (403, null, null);
                string token = Guid.NewGuid().ToString("N");
                tokens[token] = a;
                return (200, JsonConvert.SerializeObject(new { access_token = token, token_type = "bearer" }), null);
            }
            if (method == "POST" && path == "/simple/register")
            {
                var form = ReadForm(req);
                Registrations.Add(form);
                string email = form.GetValueOrDefault("email") ?? "", password = form.GetValueOrDefault("password") ?? "";
                if (!Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$")) return (400, Error("Invalid", "Please enter a valid email address."), null);
                if (password.Length < 8) return (400, Error("Invalid", "Password must be at least 8 characters."), null);
                if (accounts.ContainsKey(email)) return (409, Error("CustomerAlreadyRegistered", "An account with this email already exists."), null);
                AddAccount(email, password);
                return (201, JsonConvert.SerializeObject(new { item = new { id = accounts[email].id } }), null);
            }

            string auth = req.Headers["Authorization"] ?? "";
            if (!auth.StartsWith("Bearer ") || !tokens.TryGetValue(auth.Substring(7), out var user)) return (401, null, null);
            string self = "/simple/user/" + user.id;
            if (method == "GET" && path == "/simple/user")
                return (200, JsonConvert.SerializeObject(new
                {
                    item = new { id = user.id, email = user.email },
                    rels = new Dictionary<string, string> { ["self"] = Url + self, ["redemption"] = Url + self + "/redemption", ["purchases"] = Url + self + "/purchases" }
                }), null);
            if (!path.StartsWith("/simple/user/")) return (404, Error("NotFound", "No such resource."), null);
            if (path != self && !path.StartsWith(self + "/")) return (403, Error("HTTPForbidden", "This is another user's resource."), null);

            if (path == self + "/redemption")
            {
                if (method == "GET") return (200, "{\"owned_digital_gifts\":[]}", null);
                if (method == "POST") Activations.Add(ReadForm(req));
                if (method == "PUT" || method == "POST") return (400, Error("InvalidActivationKey", "This activation key is not valid."), null);
            }
            if (method == "POST" && path == self + "/purchases")
            {
                Purchases.Add(ReadForm(req));
                int lineItem = Purchases.Count;
                return (201, "Created", Url + self + "/purchases/" + lineItem + "?line_item_id=" + lineItem);
            }
            if (method == "DELETE" && path == self)
            {
                accounts.Remove(user.email);
                foreach (var t in tokens.Where(t => t.Value == user).ToList()) tokens.Remove(t.Key);
                return (200, "Deleted", null);
            }
            return (404, Error("NotFound", "No such resource."), null);
        }

        static string Error(string type, string message) => JsonConvert.SerializeObject(new { type, message });

        /// <summary>Reads a multipart/form-data body into name → value (text sections only; a repeated name keeps the last).</summary>
        static Dictionary<string, string> ReadForm(HttpListenerRequest req)
        {
            var form = new Dictionary<string, string>();
            string body;
            using (var reader = new StreamReader(req.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
            var boundary = Regex.Match(req.ContentType ?? "", "boundary=\"?([^\";]+)");
            if (!boundary.Success) return form;
            foreach (var part in body.Split("--" + boundary.Groups[1].Value))
            {
                int split = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                var name = split < 0 ? Match.Empty : Regex.Match(part.Substring(0, split), "name=\"([^\"]*)\"");
                if (name.Success) form[name.Groups[1].Value] = part.Substring(split + 4, part.Length - split - 6);
            }
            return form;
        }
    }
}
