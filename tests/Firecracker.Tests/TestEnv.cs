using System;
using System.IO;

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
