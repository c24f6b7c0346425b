/*
 * Drives the firecracker form end to end against the local ICS server built by IcsServer. Every
 * test shares the "ics" collection, so one server and its sample data serve them all in turn. Each
 * test builds an Fc, then reads its lists, labels and messages, or acts on its handlers. The
 * download helper waits for the final status message, so the assertions after it see the finished
 * state. The exit test runs in a separate process because closing the form ends the message loop.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace Firecracker.Tests
{
    /// <summary>Firecracker's start and download jobs against the ICS server stand-in.</summary>
    [Collection("ics")]
    public class FirecrackerTests
    {
        /// <summary>
        /// These names follow the server's sample manifest. Missing is listed there but has no
        /// recording on the server, so downloading it fails with a 404 until a test copies one in.
        /// The first underscore field is the csn, the same way Cdr derives it.
        /// </summary>
        private const string Rec1 = "100001_A1234_20260105_101500_5551234567_ST01", Rec2 = "100002_B2345_20260106_111600_5552345678_ST02",
            Rec3 = "100003_C3456_20260107_121700_5553456789_ST03", Missing = "100008_G7890_20260111_162100_5557890123_ST08";

        /// <summary>
        /// xUnit builds a new instance of the class for each test, so Init runs before every one of
        /// them.
        /// </summary>
        public FirecrackerTests() { TestEnv.Init(); }

        /// <summary>
        /// Returns the exact bytes the server sends for a file, so downloads can be compared byte
        /// for byte.
        /// </summary>
        private static byte[] ServerFile(string folder, string name) => File.ReadAllBytes(Path.Combine(IcsServer.Data, folder, name));

        [Fact]
        public void StartListsTheManifestsRecordsAndSkipsTheBadOnesWithTheirReason()
        {
            using (var fc = new Fc())
            {
                // Only the four records that pass the checks are listed, in manifest order.
                Assert.Equal(new[] { Rec1, Rec2, Rec3, Missing }, fc.Names("callRecs"));
                // Each skipped record carries its reason: a dest starting with "../" gives Invalid
                // Location, a repeat of Rec1 gives Duplicate, and the server's own reason is shown
                // for a record with no recording.
                Assert.Equal(new[] { "../100004_D4567_20260108_131800_5554567890_ST04: Invalid Location", Rec1 + ": Duplicate",
                    "100006_E5678_20260109_141900_5555678901_ST06: Invalid Location", "100007_F6789_20260110_152000_5556789012_ST07: Recording not available" }, fc.Reasons("skippedRecs"));
                Assert.True(File.Exists(Path.Combine(fc.WorkingFolder, "manifest.xml")));
                // The 4 in the label is the count of listed records, with none downloaded yet.
                Assert.Equal("0/4 Downloaded", fc.Text("progressLbl"));
                Assert.True(fc.Get<GroupBox>("groupBox1").Visible);
                Assert.Empty(Ui.Messages);
            }
        }

        [Fact]
        public void HandlerLinkStartsFirecrackerWhichFetchesTheManifest()
        {
            // Here the real handler starts a real firecracker process: ICS points at the bin
            // folder, and TEMP points at a folder of this test's own.
            string temp = TestEnv.NewFolder("temp");
            Environment.SetEnvironmentVariable("ICS", TestEnv.BinFolder + Path.DirectorySeparatorChar);
            Environment.SetEnvironmentVariable("TEMP", temp);
            TestEnv.RunHandler("ics://burner/bob/key/" + IcsServer.ManifestUrl);
            string firecracker = Path.Combine(temp, "ICS", "Firecracker");
            try
            {
                // The file is required to be non-empty because it can exist before its contents
                // are written; 60 is the limit passed to WaitFor.
                Ui.WaitFor(() => Directory.Exists(firecracker) && Directory.GetFiles(firecracker, "manifest.xml", SearchOption.AllDirectories).Any(f => new FileInfo(f).Length > 0), 60, "firecracker's manifest");
                Assert.Contains("<csn>100001</csn>", File.ReadAllText(Directory.GetFiles(firecracker, "manifest.xml", SearchOption.AllDirectories)[0]));
            }
            finally
            {
                // This runs in a finally block so the started processes are ended even when the
                // wait or the assertion fails.
                TestEnv.KillProcesses(IcsServer.ManifestUrl);
            }
        }

        /// <summary>
        /// One case is a path with no manifest behind it. The other serves a CSV where a manifest
        /// is expected, so the fetch succeeds but reading it fails.
        /// </summary>
        [Theory]
        [InlineData("/nomanifest", "No Manifest: Manifest not downloaded to ")]
        [InlineData("/calls.csv?username=bob&auth_key=key", "No Manifest: Unable to process manifest: manifest at ")]
        public void AManifestThatCantBeFetchedOrReadEndsInItsMessage(string path, string message)
        {
            using (var fc = new Fc("bob,key," + IcsServer.Start() + path + ",False"))
            {
                // Only the message prefix is checked, because the rest names the manifest's
                // location, which changes from run to run.
                Assert.StartsWith(message, Assert.Single(Ui.Messages));
                Assert.Empty(fc.Names("callRecs"));
                Assert.False(fc.Get<GroupBox>("groupBox1").Visible);
            }
        }

        [Fact]
        public void DownloadOnlyConvertsSpeexToTheChosenTypeAndKeepsTheTypeForTheNextStart()
        {
            string install;
            // The temp folder name contains a space, so the working folder's path contains one
            // too.
            using (var fc = new Fc(temp: "temp dir"))
            {
                install = fc.Install;
                fc.Download("wav");
                // Rec3 is an mp3 on the server and is kept byte for byte even though wav was
                // chosen; only the Speex records are converted.
                Assert.Equal(ServerFile("recordings", Rec3 + ".mp3"), File.ReadAllBytes(Path.Combine(fc.WorkingFolder, Rec3 + ".mp3")));
                foreach (string rec in new[] { Rec1, Rec2 })
                {
                    // A converted file must start with the RIFF header, and its .spx source must
                    // be gone.
                    Assert.StartsWith("RIFF", Encoding.ASCII.GetString(File.ReadAllBytes(Path.Combine(fc.WorkingFolder, rec + ".wav")), 0, 4));
                    Assert.False(File.Exists(Path.Combine(fc.WorkingFolder, rec + ".spx")));
                }
                Assert.Equal(new[] { Rec1, Rec2, Rec3 }, fc.Names("callRecs"));
                Assert.All(fc.List("callRecs").Items.Cast<ListViewItem>(), item => Assert.Equal(CommonUtils.GlobalVariables.DOWNLOADED, Ui.Run(() => item.ForeColor)));
                Assert.Equal("Save Locally", fc.Text("startButton"));
            }
            // A second form started from the same install folder must show the type chosen by the
            // first one.
            using (var fc = new Fc(install: install))
                Assert.Equal("wav", fc.Text("audioTypeLbl"));
        }

        [Fact]
        public void Mp3IsTaggedFromTheSpeexCommentsAndAnnotationsArePrepended()
        {
            using (var fc = new Fc(temp: "temp dir"))
            {
                // With annotations on, Rec3's file must be its annotation bytes followed by its
                // recording bytes, with nothing between.
                fc.Download("mp3", annotations: true);
                // lame writes the tags in Latin-1 or UTF-16, as the locale has it
                string tags = Encoding.ASCII.GetString(File.ReadAllBytes(Path.Combine(fc.WorkingFolder, Rec1 + ".mp3"))).Replace("\0", "");
                Assert.Contains("CSN: 100001", tags);
                Assert.Contains("Inmate: A1234, John Doe", tags);
                Assert.Contains("Dialed: [2026-01-05 10:15:00] 5551234567", tags);
                Assert.Contains("ORBITEL ST01", tags);
                byte[] merged = File.ReadAllBytes(Path.Combine(fc.WorkingFolder, Rec3 + ".mp3"));
                Assert.Equal(ServerFile("annotations", "100003.mp3").Concat(ServerFile("recordings", Rec3 + ".mp3")), merged);
            }
        }

        [Fact]
        public void ARecordWithABadLocationAndABadUrlIsSkippedOnce()
        {
            // The first record fails two checks at once, a "../" dest and an unusable URL, and
            // must still appear only once with the location reason.
            using (var fc = new Fc(IcsServer.ManifestArgument(IcsServer.Cdr("../100020_X", "spx", "not a url"), IcsServer.Cdr(Rec1, "spx"))))
            {
                Assert.Equal(new[] { "../100020_X: Invalid Location" }, fc.Reasons("skippedRecs"));
                Assert.Equal(new[] { Rec1 }, fc.Names("callRecs"));
                Assert.DoesNotContain("added more than once", File.ReadAllText(fc.LogFile));
            }
        }

        [Fact]
        public void RecordsInAnotherFormatOrWithAnIncompleteHeaderAreStillDownloadedAndAnUnknownFormatIsSkipped()
        {
            // The server is started first because Serve writes into Data, which Start sets.
            IcsServer.Start();
            IcsServer.Serve("100031_B.wav", Rec1 + ".wav");
            // a Speex header without the inmate_name comment
            string header = Path.Combine(IcsServer.Data, "recordings", "100032_C.spx");
            // speexenc is run to completion before the form starts, so the header file exists when
            // the manifest is read.
            System.Diagnostics.Process.Start("speexenc", string.Format("--quiet --comment csn=100032 --comment \"offhook=2026-01-12 09:00:00\" --comment inmate_id=C1 " +
                "--comment dialed_number=5550000000 --comment station_id=ST09 --comment speex_params=8000 \"{0}\" \"{1}\"",
                Path.Combine(IcsServer.Data, "recordings", Rec1 + ".wav"), header)).WaitForExit();
            // An "ogg" format is skipped as unknown, "Wav" in mixed case is accepted, and the
            // Speex record with an incomplete header is still converted and tagged from the
            // comments it has.
            using (var fc = new Fc(IcsServer.ManifestArgument(IcsServer.Cdr("100030_A", "ogg"), IcsServer.Cdr("100031_B", "Wav"), IcsServer.Cdr("100032_C", "spx"))))
            {
                fc.Download("mp3");
                Assert.StartsWith("Download Complete", fc.Text("message"));
                Assert.Equal(new[] { "100030_A" }, fc.Names("skippedRecs"));
                Assert.Equal(new[] { "100031_B", "100032_C" }, fc.Names("callRecs"));
                Assert.Equal(ServerFile("recordings", Rec1 + ".wav"), File.ReadAllBytes(Path.Combine(fc.WorkingFolder, "100031_B.wav")));
                string tags = Encoding.ASCII.GetString(File.ReadAllBytes(Path.Combine(fc.WorkingFolder, "100032_C.mp3"))).Replace("\0", "");
                Assert.Contains("CSN: 100032", tags);
                Assert.Contains("ORBITEL ST09", tags);
            }
        }

        [Fact]
        public void AConversionThatTimesOutKeepsTheSpeexRecording()
        {
            string install = Fc.NewInstall();
            // The config holds a timeout, and speexdec is replaced by a script that sleeps 5
            // seconds, so decoding runs past the limit.
            File.WriteAllText(install + "config.xml", "<config><timeout>500</timeout></config>");
            File.WriteAllText(install + "speexdec.exe", "#!/bin/sh\nexec sleep 5\n");
            using (var fc = new Fc(install: install))
            {
                fc.Download("wav");
                // After the timeout the downloaded Speex file is left unchanged and no wav is
                // produced.
                Assert.Equal(ServerFile("recordings", Rec1 + ".spx"), File.ReadAllBytes(Path.Combine(fc.WorkingFolder, Rec1 + ".spx")));
                Assert.False(File.Exists(Path.Combine(fc.WorkingFolder, Rec1 + ".wav")));
            }
        }

        [Fact]
        public void CompressedDownloadsAreUnpacked()
        {
            using (var fc = new Fc())
            {
                // The menu items are set directly on the UI thread before downloading, so the
                // server's compressed wav path is used.
                Ui.Run(() => { fc.Get<ToolStripMenuItem>("locConvertWAVMenu").Checked = false; fc.Get<ToolStripMenuItem>("compressWAVMenuItem").Checked = true; });
                fc.Download("wav");
                Assert.Equal(ServerFile("recordings", Rec1 + ".wav"), File.ReadAllBytes(Path.Combine(fc.WorkingFolder, Rec1 + ".wav")));
                // A compressed download must leave only the unpacked wav, identical to the
                // server's file, with no .gz behind.
                Assert.Empty(Directory.GetFiles(fc.WorkingFolder, "*.gz"));
            }
        }

        [Fact]
        public void AMissingRecordingFailsWithItsReasonAndRetryFetchesItOnceItIsThere()
        {
            using (var fc = new Fc())
            {
                fc.Download("spx");
                Assert.Equal(new[] { Missing }, fc.Names("failedRecs"));
                Assert.Contains("(404) Not Found", fc.Reasons("failedRecs")[0]);
                Assert.True(fc.Get<Button>("retryBtn").Visible);

                // Copying a recording in under Missing's name lets the retry succeed against the
                // same server.
                string served = Path.Combine(IcsServer.Data, "recordings", Missing + ".mp3");
                File.Copy(Path.Combine(IcsServer.Data, "recordings", Rec1 + ".mp3"), served);
                try
                {
                    fc.Click("retryBtn_Click");
                    Ui.WaitFor(() => fc.List("failedRecs").Items.Count == 0, 60, "the retry");
                }
                finally
                {
                    // The copy is deleted in a finally block because the server data is shared
                    // across the collection, and other tests expect Missing to keep failing.
                    File.Delete(served);
                }
                Assert.Contains(Missing, fc.Names("callRecs"));
                Assert.Equal(File.ReadAllBytes(Path.Combine(IcsServer.Data, "recordings", Rec1 + ".mp3")), File.ReadAllBytes(Path.Combine(fc.WorkingFolder, Missing + ".mp3")));
            }
        }

        [Fact]
        public void RetryMovesTheRecordItFetchedAndOneSkippedMeanwhileStaysSkipped()
        {
            // Neither record exists on the server at first. The names differ only by the "_2"
            // suffix, so this checks that a retry moves only the exact record it fetched.
            using (var fc = new Fc(IcsServer.ManifestArgument(IcsServer.Cdr("100040_P_2", "spx"), IcsServer.Cdr("100040_P", "spx"))))
            {
                fc.Download("spx");
                Assert.Equal(new[] { "100040_P_2", "100040_P" }, fc.Names("failedRecs"));
                // This waits for the automatic retry that follows the download to finish before
                // the manual retry begins.
                Ui.WaitFor(() => fc.Reasons("failedRecs").All(r => r.Contains("Unsuccessful retry")), 60, "the retry that follows the download");

                IcsServer.Serve("100040_P.spx", Rec1 + ".spx");
                fc.Click("selectAll_Click");
                fc.Click("retryBtn_Click");
                Ui.WaitFor(() => fc.Names("callRecs").Length == 1, 60, "the retry of both");
                Assert.Equal(new[] { "100040_P" }, fc.Names("callRecs"));
                Assert.Equal(new[] { "100040_P_2" }, fc.Names("failedRecs"));

                // a record skipped while its retry runs stays skipped
                IcsServer.Serve("100040_P_2.spx", Rec1 + ".spx");
                Ui.ClearMessages();
                string log = fc.LogFile;
                // Counts log lines for completed retries of 100040_P_2, so the wait below can
                // detect a new one however many came before.
                Func<int> retries = () => System.Text.RegularExpressions.Regex.Matches(File.ReadAllText(log), @"Retry complete \(100040_P_2\)").Count;
                int before = retries();
                // All three clicks run in one Ui.Run call, so the skip happens before the retry's
                // result can be handled.
                Ui.Run(() => { Ui.Click(fc.Form, "selectAll_Click"); Ui.Click(fc.Form, "retryBtn_Click"); Ui.Click(fc.Form, "skipBtn_Click"); });
                Ui.WaitFor(() => retries() > before, 60, "the retry of the skipped record");
                Assert.Contains("100040_P_2", fc.Names("skippedRecs"));
                Assert.Empty(Ui.Messages);
            }
        }

        [Fact]
        public void AWrongAuthKeyFailsEveryRecordAndTheFailedListCanBeSelectedSkippedAndDragged()
        {
            // A wrong key makes the server refuse every recording with 403, so all four listed
            // records fail.
            using (var fc = new Fc("bob,wrong," + IcsServer.ManifestUrl + ",False"))
            {
                fc.Download("spx");
                Assert.Equal(4, fc.Names("failedRecs").Length);
                Assert.All(fc.Reasons("failedRecs"), reason => Assert.Contains("(403) Forbidden", reason));
                Func<bool[]> checkedStates = () => Ui.Run(() => fc.List("failedRecs").Items.Cast<ListViewItem>().Select(i => i.Checked).ToArray());

                fc.Click("clearAll_Click");
                Assert.All(checkedStates(), Assert.False);
                fc.Click("selectAll_Click");
                Assert.All(checkedStates(), Assert.True);

                // drag one failed record to the skipped list and back
                Ui.Run(() => fc.List("failedRecs").Items[0].Selected = true);
                // The drop handler is called directly with the event arguments that a drag of the
                // selected items would carry.
                Ui.Run(() => Ui.Call(fc.Form, "skippedRecs_DragDrop", fc.List("skippedRecs"), Fc.Drag(fc.List("failedRecs"))));
                Assert.Equal(new[] { Rec2, Rec3, Missing }, fc.Names("failedRecs"));
                Assert.Contains(Rec1, fc.Names("skippedRecs"));
                // Last is used because skippedRecs already holds the manifest's Duplicate entry
                // for Rec1, and the dragged item is the one added after it.
                Ui.Run(() => fc.List("skippedRecs").Items.Cast<ListViewItem>().Last(i => i.Text == Rec1).Selected = true);
                Ui.Run(() => Ui.Call(fc.Form, "failedRecs_DragDrop", fc.List("failedRecs"), Fc.Drag(fc.List("skippedRecs"))));
                Assert.Equal(4, fc.Names("failedRecs").Length);

                fc.Click("selectAll_Click");
                fc.Click("skipBtn_Click");
                Assert.Empty(fc.Names("failedRecs"));
                // 8 is the 4 records skipped from the manifest plus the 4 failed ones just
                // skipped.
                Assert.Equal(8, fc.Names("skippedRecs").Length);
                // With every record skipped, the final message says burning cannot go ahead.
                Assert.Contains("Cannot proceed to burning discs; no call records were successfully downloaded.", Ui.Messages.Last());
            }
        }

        [Fact]
        public void SaveLocallyCopiesRecordingsCsvPlaylistAndPlayer()
        {
            using (var fc = new Fc())
            {
                fc.Download("spx");
                string target = TestEnv.NewFolder("saved");
                // The dialog's path is preset so the save writes into this test's folder.
                Ui.Run(() => fc.Get<FolderBrowserDialog>("folderBrowserDialog1").SelectedPath = target);
                fc.Click("startButton_Click");
                Assert.Equal("Files Saved: Files saved to " + target, Ui.Messages.Last());
                Assert.Equal(ServerFile("recordings", Rec1 + ".spx"), File.ReadAllBytes(Path.Combine(target, "audio", Rec1 + ".spx")));
                // The playlist lists each file name with the extension it was saved under, in list
                // order.
                Assert.Equal(new[] { Rec1 + ".spx", Rec2 + ".spx", Rec3 + ".mp3" }, File.ReadAllLines(Path.Combine(target, "audio", "playlist.txt")));
                Assert.StartsWith("CSN,Recording", File.ReadAllText(Path.Combine(target, "call_details.csv")));
                foreach (string file in new[] { "Playback.exe", "Playback.exe.config", "autorun.inf", "lib/ColorSlider.dll", "lib/WMPLib.dll", "lib/speexdec.exe" })
                    Assert.True(File.Exists(Path.Combine(target, file)), file);
            }
        }

        [Fact]
        public void ExitSavesTheConfigAndRemovesTheWorkingFolders()
        {
            IcsServer.Start();
            // Starting the server here sets FIRECRACKER_TEST_SERVER and FIRECRACKER_TEST_DATA, so
            // the child process that runs Exit reuses this server.
            Scenario.Run("-", nameof(FirecrackerTests), nameof(Exit));
        }

        /// <summary>Run by ExitSavesTheConfigAndRemovesTheWorkingFolders in a process of its own, since Exit ends the message loop.</summary>
        public void Exit()
        {
            // There is no using block because cancelling closes the form and ends the message
            // loop.
            var fc = new Fc();
            // The audio type is changed in the form's config so the exit can be shown to save it.
            Ui.Run(() => Ui.Field<COMMON.Config.ConfigFile>(fc.Form, "config").SetValue("config/audiotype", "spx"));
            string working = fc.WorkingFolder;
            Assert.True(Directory.Exists(working));
            fc.Click("cancelButton_Click");
            Assert.Equal("Cancel Requested: Are you sure you want to exit Firecracker?", Ui.Messages.Single());
            // WaitOffUi is used because the folder is removed as the form exits.
            Ui.WaitOffUi(() => !Directory.Exists(working), 30, "the working folder to go");
            Assert.False(Directory.Exists(working));
            // The working folder's parent must go as well.
            Assert.False(Directory.Exists(Path.GetDirectoryName(working)));
            Assert.Contains("<audiotype>spx</audiotype>", File.ReadAllText(fc.Install + "config.xml"));
        }

        [Fact]
        public void TheStatusStripShowsTheNetworkState()
        {
            using (var fc = new Fc())
            {
                // The expected status comes from the form's own static network check, called by
                // reflection with no arguments.
                bool up = (bool)Type.GetType("ISOBurner.ISOBurnerForm, firecracker").GetMethod("IsNetworkAvailable", Type.EmptyTypes).Invoke(null, null);
                Assert.Equal(up ? "Ready" : "Please connect to the internet to download files.", Ui.Run(() => fc.Get<ToolStripStatusLabel>("lbl_netstatus").Text));

                // a change of network is raised on another thread: the status is set on the UI thread
                Ui.Run(() => fc.Get<ToolStripStatusLabel>("lbl_netstatus").Text = string.Empty);
                // With this flag on, touching a control from another thread throws. It is
                // process-wide, so the finally block turns it off again for later tests.
                Control.CheckForIllegalCrossThreadCalls = true;
                try
                {
                    // The callback is run on a pool thread, and Wait rethrows anything it threw,
                    // so a direct cross-thread write to the label fails the test.
                    System.Threading.Tasks.Task.Run(() => Ui.Call(fc.Form, "NetChangeCallback", null, EventArgs.Empty)).Wait();
                }
                finally
                {
                    Control.CheckForIllegalCrossThreadCalls = false;
                }
                // The label is expected to be filled again; it was blanked first so any new text
                // counts, with 10 as the limit passed to WaitFor.
                Ui.WaitFor(() => fc.Get<ToolStripStatusLabel>("lbl_netstatus").Text != string.Empty, 10, "the status");
            }
        }
    }
}
