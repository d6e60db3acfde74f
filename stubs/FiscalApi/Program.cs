// Stand-in for the LPFR/VSDC fiscal API (the fiscal processor and the tax service), used for
// running and testing the ESIR off the real hosts. It listens on localhost only, under /api/v3,
// and computes every reply from the requests it gets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FiscalApi
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string role = null, pin = "1234";
            int port = 0;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--role": role = args[i + 1].ToLowerInvariant(); break;
                    case "--port": int.TryParse(args[i + 1], out port); break;
                    case "--pin": pin = args[i + 1]; break;
                    default: return Usage();
                }
            }
            if (args.Length % 2 != 0 || (role != "lpfr" && role != "vsdc") || port <= 0 || port > 65535)
                return Usage();

            new Server(role, port, pin).Run();
            return 0;
        }

        private static int Usage()
        {
            Console.Error.WriteLine("usage: mono FiscalApi.exe --role lpfr|vsdc --port N [--pin 1234]");
            return 2;
        }
    }

    internal sealed class Server
    {
        private readonly string role;
        private readonly int port;
        private readonly string pin;
        private readonly Fiscalizer fiscalizer;
        private readonly Dictionary<string, string> kept = new Dictionary<string, string>();
        private readonly object sync = new object();
        private bool pinAccepted;

        public Server(string role, int port, string pin)
        {
            this.role = role;
            this.port = port;
            this.pin = pin;
            fiscalizer = new Fiscalizer(role, port);
        }

        private bool IsLpfr => role == "lpfr";

        public void Run()
        {
            var listener = new HttpListener();
            // Plain HTTP on loopback only, where a real VSDC is reached over HTTPS with a client
            // certificate.
            listener.Prefixes.Add($"http://localhost:{port}/");
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Console.WriteLine($"FiscalApi {role} listening on {port}");
            Console.Out.Flush();
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            Reply reply;
            try
            {
                reply = Route(context.Request);
            }
            catch (Exception ex)
            {
                reply = Reply.Error(500, "Internal error: " + ex.Message);
            }
            try
            {
                HttpListenerResponse response = context.Response;
                byte[] bytes = Encoding.UTF8.GetBytes(reply.Body);
                response.StatusCode = reply.Status;
                response.ContentType = reply.ContentType;
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
                response.OutputStream.Close();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("FiscalApi: could not answer: " + ex.Message);
            }
        }

        private Reply Route(HttpListenerRequest request)
        {
            // Empty segments are dropped, so "/api/v3//status" and "/api/v3/status/" both match.
            string[] path = request.Url.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (path.Length < 3 || !Same(path[0], "api") || !Same(path[1], "v3"))
                return Reply.Error(404, "Not found");

            string endpoint = path[2].ToLowerInvariant();
            string method = request.HttpMethod.ToUpperInvariant();
            if (path.Length == 4 && method == "GET" && endpoint == "invoices")
                return GetInvoice(request, Uri.UnescapeDataString(path[3]));
            if (path.Length != 3)
                return Reply.Error(404, "Not found");

            switch (method + " " + endpoint)
            {
                case "GET attention": return new Reply(200, "OK", "text/plain; charset=utf-8");
                case "GET status": return Reply.Json(Status());
                case "GET environment-parameters": return Reply.Json(EnvironmentParameters());
                case "POST pin" when IsLpfr: return PostPin(ReadBody(request));
                case "POST invoices": return PostInvoice(request, ReadBody(request));
                default: return Reply.Error(404, "Not found");
            }
        }

        private JObject Status()
        {
            lock (sync)
            {
                // Make, model and version fields are fixed text here, where a real device reports
                // its own.
                return new JObject
                {
                    ["make"] = "FiscalApi stand-in",
                    ["model"] = IsLpfr ? "LPFR stand-in" : "VSDC stand-in",
                    ["softwareVersion"] = "1.0",
                    ["hardwareVersion"] = "1.0",
                    ["deviceSerialNumber"] = fiscalizer.SignedBy,
                    ["uid"] = fiscalizer.SignedBy,
                    ["protocolVersion"] = "3.0",
                    ["isPinRequired"] = IsLpfr && !pinAccepted,
                    ["auditRequired"] = false,
                    ["sdcDateTime"] = Fiscalizer.Now(),
                    ["lastInvoiceNumber"] = fiscalizer.LastInvoiceNumber,
                    ["supportedLanguages"] = new JArray("sr-Cyrl-RS", "sr-Latn-RS", "en-US"),
                    ["currentTaxRates"] = Fiscalizer.CurrentTaxRates(),
                };
            }
        }

        private JObject EnvironmentParameters()
        {
            string root = $"http://localhost:{port}/";
            // Every value is fixed and each endpoint points back at this listener, where the real
            // service returns the tax authority's own settings and addresses.
            return new JObject
            {
                ["organizationName"] = "Poreska uprava (stand-in)",
                ["serverTimeZone"] = "Europe/Belgrade",
                ["street"] = "Primerska 1",
                ["city"] = "Beograd",
                ["country"] = "RS",
                ["endpoints"] = new JObject
                {
                    ["taxpayerAdminPortal"] = root + "tap/",
                    ["taxCoreApi"] = root + "api/v3/",
                    ["vsdc"] = root + "api/v3/",
                    ["root"] = root,
                },
                ["environmentName"] = "stand-in",
                ["logo"] = root + "logo.png",
                ["ntpServer"] = "localhost",
                ["supportedLanguages"] = new JArray("sr-Cyrl-RS", "sr-Latn-RS", "en-US"),
            };
        }

        private Reply PostPin(string body)
        {
            bool right = body.Trim().Trim('"').Trim() == pin;
            lock (sync)
                pinAccepted |= right;
            return new Reply(200, right ? "\"0100\"" : "\"2100\"", "application/json; charset=utf-8");
        }

        private Reply PostInvoice(HttpListenerRequest request, string body)
        {
            Reply refusal = Refusal(request);
            if (refusal != null)
                return refusal;

            JObject invoice;
            try
            {
                using (var reader = new JsonTextReader(new StringReader(body)) { FloatParseHandling = FloatParseHandling.Decimal, DateParseHandling = DateParseHandling.None })
                    invoice = JObject.Load(reader);
            }
            catch (JsonException ex)
            {
                return Reply.Error(400, "Invalid JSON: " + ex.Message);
            }

            string requestId = request.Headers["RequestId"];
            lock (sync)
            {
                JObject result;
                string error;
                try
                {
                    result = fiscalizer.Fiscalize(invoice, body, out error);
                }
                catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is ArgumentException || ex is OverflowException)
                {
                    return Reply.Error(400, "Invalid invoice request: " + ex.Message);
                }
                if (result == null)
                    return Reply.Error(400, error);
                string json = result.ToString(Formatting.None);
                if (!string.IsNullOrEmpty(requestId))
                    kept[requestId] = json;
                return new Reply(200, json, "application/json; charset=utf-8");
            }
        }

        private Reply GetInvoice(HttpListenerRequest request, string requestId)
        {
            Reply refusal = Refusal(request);
            if (refusal != null)
                return refusal;
            lock (sync)
            {
                if (kept.TryGetValue(requestId, out string json))
                    return new Reply(200, json, "application/json; charset=utf-8");
            }
            return Reply.Error(404, "No invoice is kept under this request id");
        }

        // LPFR wants the PIN first; VSDC wants a PAC header (any value; the client certificate is not checked).
        private Reply Refusal(HttpListenerRequest request)
        {
            if (IsLpfr)
            {
                lock (sync)
                    return pinAccepted ? null : Reply.Error(401, "PIN is required: POST the PIN to /api/v3/pin first");
            }
            return string.IsNullOrWhiteSpace(request.Headers["PAC"]) ? Reply.Error(401, "PAC header is missing") : null;
        }

        private static string ReadBody(HttpListenerRequest request)
        {
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                return reader.ReadToEnd();
        }

        private static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
    }

    internal sealed class Reply
    {
        public readonly int Status;
        public readonly string Body;
        public readonly string ContentType;

        public Reply(int status, string body, string contentType)
        {
            Status = status;
            Body = body;
            ContentType = contentType;
        }

        public static Reply Json(JObject body) => new Reply(200, body.ToString(Formatting.None), "application/json; charset=utf-8");

        // The ESIR takes any reply containing "signature" for a signed invoice, so error texts
        // (which may quote the request) never carry that word.
        public static Reply Error(int status, string message)
        {
            message = Regex.Replace(message, "signature", "sig.", RegexOptions.IgnoreCase);
            var body = new JObject { ["message"] = message, ["statusCode"] = status };
            return new Reply(status, body.ToString(Formatting.None), "application/json; charset=utf-8");
        }
    }
}
