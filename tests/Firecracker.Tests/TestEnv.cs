using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Firecracker.Tests
{
    /// <summary>Folders and settings the tests share: a registry store and temp folders of their own.</summary>
    public static class TestEnv
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "firecracker-tests-" + Guid.NewGuid().ToString("N").Substring(0, 8));
        public static readonly string BinFolder = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);

        static TestEnv()
        {
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", NewFolder("registry"));
        }

        public static void Init() { }

        public static string NewFolder(string name)
        {
            string folder = Path.Combine(Root, name + "-" + Guid.NewGuid().ToString("N").Substring(0, 6));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>Runs the ics:// handler's Main on the UI thread, as a browser starts it for a link (its log writer reset, as in a new process).</summary>
        public static void RunHandler(string link)
        {
            Type program = Type.GetType("ICSProtocolHandler.Program, ICSProtocolHandler");
            program.GetField("swLog", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            Ui.Run(() => program.GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { new[] { link } }));
        }

        /// <summary>Ends the processes whose command line holds the text.</summary>
        public static void KillProcesses(string commandLine)
        {
            foreach (string pid in Directory.GetDirectories("/proc").Select(Path.GetFileName).Where(p => p.All(char.IsDigit)))
                try { if (File.ReadAllText("/proc/" + pid + "/cmdline").Contains(commandLine)) System.Diagnostics.Process.GetProcessById(int.Parse(pid)).Kill(); } catch (Exception) { }
        }

        public static void MakeExecutable(string path) => System.Diagnostics.Process.Start("chmod", "+x \"" + path + "\"").WaitForExit();

        /// <summary>The repository's root, found from the test's build folder.</summary>
        public static string RepoRoot
        {
            get
            {
                string dir = BinFolder;
                while (dir != null && !File.Exists(Path.Combine(dir, "Firecracker.slnx")))
                    dir = Path.GetDirectoryName(dir);
                return dir;
            }
        }
    }
}
