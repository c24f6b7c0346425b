using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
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
        private const int TimeLimitMinutes = 3;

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

        /// <summary>
        /// Runs CLASS.METHOD in its own process with FOLDER as its first argument and reads its output up to the
        /// pass line, then ends the process: Mono may hang in its shutdown after the scenario is done. A scenario
        /// that ends, or runs out of time, without the pass line fails with what it printed.
        /// </summary>
        public static void Run(string folder, string className, string method)
        {
            var start = new ProcessStartInfo("mono", string.Format("\"{0}\" \"{1}\" {2} {3}", Path.Combine(TestEnv.BinFolder, "Firecracker.Tests.exe"), folder, className, method))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            var output = new StringBuilder();
            var done = new ManualResetEvent(false); // not disposed: the reader may still report the end of the output after the kill
            using (Process p = new Process { StartInfo = start })
            {
                p.OutputDataReceived += (s, e) =>
                {
                    lock (output)
                        output.AppendLine(e.Data);
                    if (e.Data == null || e.Data == Passed)
                        done.Set();
                };
                p.Start();
                p.BeginOutputReadLine();
                bool ended = done.WaitOne(TimeSpan.FromMinutes(TimeLimitMinutes));
                try { p.Kill(); } catch (InvalidOperationException) { } // it has exited already
                lock (output)
                    Assert.True(output.ToString().Contains(Passed), (ended ? "" : "no pass line within " + TimeLimitMinutes + " minutes; ") + output);
            }
        }
    }
}
