using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace Firecracker.Tests
{
    /// <summary>The ics:// handler, run through its Program.Main as the browser starts it.</summary>
    public class HandlerTests
    {
        /// <summary>
        /// The handler reads the installed version from DisplayVersion under this key.
        /// </summary>
        private const string RegPath = "HKEY_LOCAL_MACHINE\\SOFTWARE\\QuariRix\\Supplement";
        private readonly string ics;
        private readonly string temp;

        public HandlerTests()
        {
            TestEnv.Init();
            ics = TestEnv.NewFolder("ics") + Path.DirectorySeparatorChar;
            temp = TestEnv.NewFolder("temp");
            // a firecracker.exe that records the argument it is started with
            File.WriteAllText(ics + "firecracker.exe", "#!/bin/sh\nprintf '%s' \"$*\" > \"$(dirname \"$0\")/args.txt\"\n");
            TestEnv.MakeExecutable(ics + "firecracker.exe");
            // Each test starts from installed version 2.1.0 unless it sets another.
            Registry.SetValue(RegPath, "DisplayVersion", "2.1.0");
            Ui.ClearMessages();
        }

        private string RunHandler(string link, bool setIcs = true)
        {
            // With setIcs false the variable is removed, giving the missing-ICS error case.
            Environment.SetEnvironmentVariable("ICS", setIcs ? ics : null);
            Environment.SetEnvironmentVariable("TEMP", temp);
            TestEnv.RunHandler(link);
            // The log is returned only when exactly one handler log exists; none, or several,
            // gives an empty string.
            string[] logs = Directory.Exists(Path.Combine(temp, "ICS")) ? Directory.GetFiles(Path.Combine(temp, "ICS"), "ProtocolHandler.*.log") : new string[0];
            return logs.Length == 1 ? File.ReadAllText(logs[0]) : string.Empty;
        }

        private string LaunchedWith()
        {
            string args = ics + "args.txt";
            // Polls up to 100 times, 100 ms apart, then waits another 200 ms so the script can
            // finish writing. If the file never appears, ReadAllText throws.
            for (int i = 0; i < 100 && !File.Exists(args); i++)
                System.Threading.Thread.Sleep(100);
            System.Threading.Thread.Sleep(200);
            return File.ReadAllText(args);
        }

        [Fact]
        public void TestLinkIsAcceptedQuietlyAndLogged()
        {
            string log = RunHandler("ics://test");
            Assert.Contains("Request: ics://test", log);
            Assert.Empty(Ui.Messages);
        }

        [Fact]
        public void AboutShowsRegistryAndSupplementVersions()
        {
            File.WriteAllText(ics + "supplement_ver.txt", "Supplement build 77\n");
            RunHandler("ics://about");
            // A message is its title, a colon, then its text: the registry version, a newline,
            // then the supplement file's first line.
            Assert.Equal("About ICS Enforcer Supplement: ICS Supplement Version installed: 2.1.0" + Environment.NewLine + "Supplement build 77", Assert.Single(Ui.Messages));
        }

        [Fact]
        public void VersionWithoutSupplementFileGivesItsMessage()
        {
            string log = RunHandler("ics://version");
            Assert.Equal("ICS Protocol Handler: Failed to read supplement_ver.", Assert.Single(Ui.Messages));
            // The log records errors with an "f: " prefix.
            Assert.Contains("f: Failed to read supplement_ver.", log);
        }

        [Fact]
        public void BurnerStartsFirecrackerWithUserPasswordManifestAndProxyFlag()
        {
            string log = RunHandler("ics://burner/bob/key/http://127.0.0.1:8088/manifest?id=1");
            Assert.Equal("bob,key,http://127.0.0.1:8088/manifest?id=1,False", LaunchedWith());
            Assert.Contains("firecracker launched successfully", log);
            // The key is masked as ***** in the logged request, and the next check makes sure
            // "key" appears nowhere else in the log.
            Assert.Contains("Request: ics://burner/bob/*****/http://127.0.0.1:8088/manifest?id=1", log);
            Assert.DoesNotContain("key", log);
            Assert.Empty(Ui.Messages);
        }

        /// <summary>
        /// Versions are compared by component, so 2.10.0 is older than 3.0.0. A non-numeric target
        /// such as "QA" is still offered.
        /// </summary>
        [Theory]
        [InlineData("2.1.0", "2.2.0")]
        [InlineData("2.10.0", "3.0.0")]
        [InlineData("2.1.0", "QA")]
        public void NewerTargetVersionIsOfferedAndDecliningStillStartsFirecracker(string installed, string target)
        {
            Registry.SetValue(RegPath, "DisplayVersion", installed);
            // Declining the offer must not stop the launch.
            Ui.Answers.Enqueue(f => System.Windows.Forms.DialogResult.No);
            RunHandler("ics://burner/bob/key/http://127.0.0.1:8088/manifest?id=1&target_version=" + target);
            Assert.StartsWith("New ICS Enforcer Supplement: There is a new ICS Supplement available." + Environment.NewLine + "New version: " + target, Assert.Single(Ui.Messages));
            Assert.Equal("bob,key,http://127.0.0.1:8088/manifest?id=1&target_version=" + target + ",False", LaunchedWith());
        }

        [Fact]
        public void OlderTargetVersionIsNotOffered()
        {
            Registry.SetValue(RegPath, "DisplayVersion", "2.1.0");
            // 2.0.10 is older than 2.1.0 because the second component, 0, is below 1.
            RunHandler("ics://burner/bob/key/http://127.0.0.1:8088/manifest?id=1&target_version=2.0.10");
            Assert.Empty(Ui.Messages);
            Assert.Equal("bob,key,http://127.0.0.1:8088/manifest?id=1&target_version=2.0.10,False", LaunchedWith());
        }

        [Theory]
        [InlineData("ics://burner/bob/key/http://127.0.0.1:8088/manifest?id=1", false, "'ICS' environment variable not found.  Did you reboot after installing the ICS Supplement?")]
        [InlineData("http://example.invalid/", true, "Unhandled protocol.")]
        [InlineData("ics://erase", true, "Unrecognized request.")]
        [InlineData("ics://burner/bob", true, "Firecracker: Not enough arguments.")]
        [InlineData("ics://burner/bob/key/http://127.0.0.1:8088/man%20ifest", true, "Firecracker: Malformed manifest URL.  http://127.0.0.1:8088/man ifest")]
        public void ErrorsEndInTheirMessage(string link, bool setIcs, string expected)
        {
            string log = RunHandler(link, setIcs);
            Assert.Equal("ICS Protocol Handler: " + expected, Assert.Single(Ui.Messages));
            if (setIcs)
                Assert.Contains("f: " + expected, log);
            // No error case may start firecracker.
            Assert.False(File.Exists(ics + "args.txt"));
        }
    }
}
