using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Xunit;

namespace Firecracker.Tests
{
    /// <summary>
    /// Runs one test method in a process of its own, for jobs that end the process's message loop
    /// (Application.Exit) or that read the program's own command line: Firecracker.Tests.exe FOLDER CLASS METHOD,
    /// where FOLDER is what the program sees as its first argument.
    /// </summary>
    public static class Scenario
    {
        private const string Passed = "scenario passed";

        public static int Main(string[] args)
        {
            try
            {
                Type type = Type.GetType("Firecracker.Tests." + args[1]);
                type.GetMethod(args[2]).Invoke(Activator.CreateInstance(type), null);
                Console.WriteLine(Passed);
                return 0;
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(e.InnerException);
                return 1;
            }
        }

        /// <summary>Runs CLASS.METHOD in its own process with FOLDER as its first argument; fails with what it printed.</summary>
        public static void Run(string folder, string className, string method)
        {
            var start = new ProcessStartInfo("mono", string.Format("\"{0}\" \"{1}\" {2} {3}", Path.Combine(TestEnv.BinFolder, "Firecracker.Tests.exe"), folder, className, method))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            using (Process p = Process.Start(start))
            {
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                // the exit code is not used: Mono may report the UI thread's abort at exit
                Assert.True(output.Contains(Passed), output);
            }
        }
    }
}
