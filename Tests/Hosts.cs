// Test helpers: the repo's bin/ folder, free ports, and the stand-ins started as processes under mono.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ESIR.Tests
{
    static class Hosts
    {
        public static string RepoRoot
        {
            get
            {
                string root = AppDomain.CurrentDomain.BaseDirectory;
                while (!File.Exists(Path.Combine(root, "PRITAVEL.slnx"))) root = Path.GetDirectoryName(root.TrimEnd('/', '\\'));
                return root;
            }
        }

        public static string Bin => Path.Combine(RepoRoot, "bin");

        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>Starts exe under mono with MONO_IOMAP=all in dir; waits for readyLine on its output when given.</summary>
        public static Process Mono(string exe, string args, string dir, string readyLine = null)
        {
            var psi = new ProcessStartInfo("mono", $"\"{exe}\" {args}") { UseShellExecute = false, WorkingDirectory = dir, RedirectStandardOutput = readyLine != null };
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            var process = Process.Start(psi);
            if (readyLine != null)
            {
                var ready = new ManualResetEventSlim();
                process.OutputDataReceived += (s, e) => { if (e.Data?.Contains(readyLine) == true) ready.Set(); };
                process.BeginOutputReadLine();
                if (!ready.Wait(30000)) { Stop(process); throw new Exception(exe + " did not start"); }
            }
            return process;
        }

        /// <summary>The stand-in of stubs/ named name (FiscalApi, LicenceServer) on a free port.</summary>
        public static Process StandIn(string name, string args, out int port)
        {
            port = FreePort();
            return Mono(Path.Combine(Bin, "stubs", name + ".exe"), $"--port {port} {args}", Path.GetTempPath(), "listening on " + port);
        }

        /// <summary>A client certificate for the VSDC settings, made by stubs/FiscalApi/make-cert.sh; returns its path.</summary>
        public static string MakeCertificate(string dir, string name, string password)
        {
            var make = Process.Start(new ProcessStartInfo("sh", $"\"{Path.Combine(RepoRoot, "stubs", "FiscalApi", "make-cert.sh")}\" \"{dir}\" {name} {password}") { UseShellExecute = false });
            make.WaitForExit();
            Assert.Equal(0, make.ExitCode);
            return Path.Combine(dir, name);
        }

        /// <summary>Polls ready until it holds (a throw counts as not yet) or seconds pass.</summary>
        public static bool WaitFor(Func<bool> ready, int seconds = 90)
        {
            for (DateTime end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(250))
                try { if (ready()) return true; } catch (Exception) { }
            return false;
        }

        public static void Stop(params Process[] processes)
        {
            foreach (var p in processes)
                try { if (p != null && !p.HasExited) { p.Kill(); p.WaitForExit(5000); } } catch (Exception) { }
        }
    }
}
