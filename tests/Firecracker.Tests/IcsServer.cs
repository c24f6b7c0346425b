/*
 * Runs the Python ICS server script with sample data on a free loopback port, once per test
 * collection or once per scenario process tree. Start is idempotent: the first call builds the
 * data, starts the server, waits for it to answer, and publishes its URL and data folder in
 * environment variables. Child processes read those variables instead of starting their own
 * server. Cdr and ManifestArgument write custom manifests that point at this server, and Dispose
 * kills the server.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Firecracker.Tests
{
    /// <summary>
    /// xUnit creates one IcsServer for the collection and disposes it after the collection's last
    /// test.
    /// </summary>
    [Xunit.CollectionDefinition("ics")]
    public class IcsCollection : Xunit.ICollectionFixture<IcsServer> { }

    /// <summary>The ICS server stand-in with its sample data, started once for the tests that use it on a free local port.</summary>
    public class IcsServer : IDisposable
    {
        public const string User = "bob", Key = "key";
        /// <summary>
        /// The process and port are static so every Start call in the process shares them,
        /// whichever test makes it.
        /// </summary>
        private static Process server;
        private static int port;

        /// <summary>The data folder the server serves.</summary>
        public static string Data { get; private set; }

        public static string ManifestUrl => Start() + "/manifest?id=1";

        /// <summary>A manifest record: its dest, formats ("spx,wav"), url (the server's recording by default) and reason.</summary>
        public static string Cdr(string dest, string formats, string url = null, string reason = null) =>
            "<cdr><csn>" + dest.TrimStart('.', '/').Split('_')[0] + "</csn><dest>" + dest + "</dest><url>" + (url ?? Start() + "/recording?dest=" + dest) + "</url>"
            + string.Concat(formats.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(f => "<format>" + f + "</format>"))
            + (reason == null ? "" : "<reason>" + reason + "</reason>") + "</cdr>";

        /// <summary>Firecracker's argument for a manifest of the records given, read from a file of the test's own.</summary>
        public static string ManifestArgument(params string[] cdrs)
        {
            // The manifest is written to a local file and passed as a file URI, while its csv_url
            // still points at the server.
            string file = Path.Combine(TestEnv.NewFolder("manifest"), "manifest.xml");
            File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"utf-8\"?><manifest><name>ICS_Calls</name><csv_url>" + Start() + "/calls.csv?burn=1</csv_url><cdrs>"
                + string.Concat(cdrs) + "</cdrs></manifest>");
            return string.Join(",", User, Key, new Uri(file).AbsoluteUri, "False");
        }

        /// <summary>Serves a copy of a sample recording under another name.</summary>
        public static void Serve(string name, string sample) => File.Copy(Path.Combine(Data, "recordings", sample), Path.Combine(Data, "recordings", name), true);

        public static string Start()
        {
            string shared = Environment.GetEnvironmentVariable("FIRECRACKER_TEST_SERVER");
            // The inherited variable is used only while this process has no server of its own.
            if (server == null && shared != null)
            {
                // a scenario process uses its parent's server
                Data = Environment.GetEnvironmentVariable("FIRECRACKER_TEST_DATA");
                return shared;
            }
            if (server == null)
            {
                string data = Data = TestEnv.NewFolder("icsdata");
                string stubs = Path.Combine(TestEnv.RepoRoot, "stubs", "ics_server");
                // The sample data must be complete before the server starts serving that folder.
                Process.Start("python3", string.Format("\"{0}\" \"{1}\" 1", Path.Combine(stubs, "make_sample_data.py"), data)).WaitForExit();
                // Binding to port 0 makes the OS pick a free port, which is read back and released
                // for the server to take.
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                server = Process.Start(new ProcessStartInfo("python3", string.Format("\"{0}\" --port {1} --data \"{2}\" --user {3} --key {4}",
                    Path.Combine(stubs, "ics_server.py"), port, data, User, Key)) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
                // Both redirected outputs are read asynchronously, so their pipes are drained
                // while the server runs.
                server.BeginOutputReadLine();
                server.BeginErrorReadLine();
                // Tries up to 100 times, 100 ms apart, until /manifest answers. If it never does,
                // the loop ends without throwing.
                for (int i = 0; i < 100; i++)
                {
                    try { new WebClient().DownloadString("http://127.0.0.1:" + port + "/manifest"); break; }
                    catch (WebException) { Thread.Sleep(100); }
                }
                // These variables let child processes started afterwards reach the same server and
                // data folder.
                Environment.SetEnvironmentVariable("FIRECRACKER_TEST_SERVER", "http://127.0.0.1:" + port);
                Environment.SetEnvironmentVariable("FIRECRACKER_TEST_DATA", data);
            }
            return "http://127.0.0.1:" + port;
        }

        public void Dispose()
        {
            // Resetting the fields and the variable lets a later Start build a new server instead
            // of reusing the dead one.
            server?.Kill();
            server = null;
            Environment.SetEnvironmentVariable("FIRECRACKER_TEST_SERVER", null);
        }
    }
}
