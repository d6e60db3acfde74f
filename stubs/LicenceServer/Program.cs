// A stand-in for the licence and update server, for running and testing off the real host.
// It always refuses a licence; the update and bookkeeping endpoints do their work with local folders.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace LicenceServer
{
    static class Program
    {
        const string Refusal = "Licenca nije pronađena";
        static string stable, staged, data;

        static int Main(string[] args)
        {
            int port = 0;
            for (int i = 0; i + 1 < args.Length; i += 2)
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--stable": stable = args[i + 1]; break;
                    case "--staged": staged = Path.GetFullPath(args[i + 1]); break;
                    case "--data": data = args[i + 1]; break;
                    default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
                }
            if (port <= 0)
            {
                Console.Error.WriteLine("usage: LicenceServer.exe --port N [--stable VERSION] [--staged DIR] [--data DIR]");
                return 2;
            }
            data = Path.GetFullPath(data ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LicenceServerData"));
            Directory.CreateDirectory(data);

            var listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.Start();
            Console.WriteLine("LicenceServer listening on " + port);
            Console.Out.Flush();
            while (true)
            {
                var ctx = listener.GetContext();
                try { Handle(ctx); }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                    try { Reply(ctx, 500, e.Message); } catch (Exception) { }
                }
            }
        }

        static void Handle(HttpListenerContext ctx)
        {
            var req = ctx.Request;
            string body;
            using (var r = new StreamReader(req.InputStream, Encoding.UTF8)) body = r.ReadToEnd();
            string route = req.HttpMethod + " " + req.Url.AbsolutePath.TrimEnd('/');
            Console.WriteLine(route);
            switch (route)
            {
                case "GET /lpfr/v2/check-online": Reply(ctx, 200, "OK"); break;
                case "POST /esir/v2/set-client-data": Keep("client-data.jsonl", body); Reply(ctx, 200, "OK"); break;
                case "POST /esir/v2/post-error-logs": Keep("error-logs.jsonl", body); Reply(ctx, 200, "OK"); break;
                case "POST /esir/v2/check-for-update": Reply(ctx, 200, NewerThan(body) ?? "false"); break;
                case "POST /esir/v2/set-target-version-to-fallback-version": Reply(ctx, 200, stable ?? "ERROR"); break;
                case "GET /esir/v2/download-update": Download(ctx, req.Headers["version"]); break;
                // The licence data in the body is ignored: init always gets the not-found text and
                // validation always gets false, where the real server decides by the licence sent.
                case "POST /initLicenseEsir": Reply(ctx, 200, Refusal); break;
                case "POST /isValidLicenceEsir": Reply(ctx, 200, "false"); break;
                default: Reply(ctx, 404, "Not found"); break;
            }
        }

        static void Keep(string file, string body)
        {
            lock (typeof(Program))
                File.AppendAllText(Path.Combine(data, file), body.Replace("\r", "").Replace("\n", " ") + "\n");
        }

        // Staged versions are subfolders of --staged named by their timestamp (yyyyMMddHHmmss).
        static string[] Versions() =>
            staged == null || !Directory.Exists(staged) ? new string[0]
            : Directory.GetDirectories(staged).Select(Path.GetFileName)
                .Where(n => n.Length > 0 && n.All(char.IsDigit)).ToArray();

        static string NewerThan(string body)
        {
            var m = Regex.Match(body, "\"timestamp\"\\s*:\\s*\"?(\\d+)");
            decimal current = m.Success ? decimal.Parse(m.Groups[1].Value) : 0;
            return Versions().Where(v => decimal.Parse(v) > current)
                .OrderByDescending(decimal.Parse).FirstOrDefault();
        }

        static void Download(HttpListenerContext ctx, string version)
        {
            if (string.IsNullOrEmpty(version) || !Versions().Contains(version)) { Reply(ctx, 404, "Not found"); return; }
            string zip = Path.GetTempFileName();
            try
            {
                File.Delete(zip);
                ZipFile.CreateFromDirectory(Path.Combine(staged, version), zip);
                Reply(ctx, 200, File.ReadAllBytes(zip), "application/zip");
            }
            finally { File.Delete(zip); }
        }

        static void Reply(HttpListenerContext ctx, int status, string text) =>
            Reply(ctx, status, Encoding.UTF8.GetBytes(text), "text/plain; charset=utf-8");

        static void Reply(HttpListenerContext ctx, int status, byte[] bytes, string type)
        {
            var res = ctx.Response;
            res.StatusCode = status;
            res.ContentType = type;
            res.ContentLength64 = bytes.Length;
            res.OutputStream.Write(bytes, 0, bytes.Length);
            res.Close();
        }
    }
}
