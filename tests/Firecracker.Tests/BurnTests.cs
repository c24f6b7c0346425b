/*
 * Drives the disc list, burn, erase, playback and help features through their handlers and menu
 * items. It checks what lands in Ui.Messages, the list contents, and the ISO image read back from
 * fc.Disc with DiscUtils' CDReader. Most tests start from Downloaded, which downloads, selects
 * all, skips and clears the messages in that order. SplitOverTwoDiscs adds a Detect with a disc
 * size that forces two discs. The disc file's state (missing, empty or written) is set up and
 * checked directly. The "ics" collection makes xUnit run these tests one after another with the
 * rest of that collection.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DiscUtils.Iso9660;
using Xunit;

namespace Firecracker.Tests
{
    /// <summary>Firecracker's disc and burn jobs, with the burner stand-in's drive in a folder of the test's own.</summary>
    [Collection("ics")]
    public class BurnTests
    {
        /// <summary>
        /// Expected record names, in the order the lists and playlists show them. In every playlist
        /// checked below, Rec3 ends in .mp3, while Rec1 and Rec2 carry the downloaded type.
        /// </summary>
        private const string Rec1 = "100001_A1234_20260105_101500_5551234567_ST01", Rec2 = "100002_B2345_20260106_111600_5552345678_ST02",
            Rec3 = "100003_C3456_20260107_121700_5553456789_ST03";

        /// <summary>
        /// xUnit makes a new instance for each test, so TestEnv.Init runs before every one of them.
        /// </summary>
        public BurnTests() { TestEnv.Init(); }

        /// <summary>Firecracker with the records downloaded as the type given and the failed one skipped.</summary>
        private static Fc Downloaded(string type, long discSize = 0)
        {
            var fc = new Fc(discSize: discSize);
            fc.Download(type);
            fc.Click("selectAll_Click");
            fc.Click("skipBtn_Click");
            // Clearing here means each test's assertions on Ui.Messages, such as Assert.Empty or
            // Single, see only the messages of its own steps.
            Ui.ClearMessages();
            return fc;
        }

        /// <summary>
        /// The second column of each row of discList, one entry per disc.
        /// DetectWithABlankDiscSplitsTheRecordsOverDiscsBySize expects every entry to end in %.
        /// </summary>
        private static string[] Percentages(Fc fc) => Ui.Run(() => fc.List("discList").Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).ToArray());
        /// <summary>
        /// Disc numbers start at 1 here, while discList's rows start at 0, as the SelectedIndices
        /// checks below show.
        /// </summary>
        private static string[] OnDisc(Fc fc, int disc) => Ui.Run(() => fc.DiscRecords(disc).Items.Cast<ListViewItem>().Select(i => i.Text).ToArray());

        private static void BurnSelectedDisc(Fc fc)
        {
            fc.Click("burnButton_Click");
            // Returns on either a Burn Complete message or an Error in the message field, so a
            // failed burn doesn't wait out the full limit. Callers then assert on the messages or
            // the image.
            Ui.WaitFor(() => Ui.Messages.Any(m => m.StartsWith("Burn Complete")) || fc.Text("message").StartsWith("Error"), 120, "the burn");
        }

        /// <summary>A click on a disc's record list, raised as the list raises it.</summary>
        private static void ClickRecords(ListView records) => Ui.Run(() => Ui.Call(records, "OnClick", EventArgs.Empty));

        /// <summary>
        /// The true argument makes CDReader read the Joliet names, so the mixed-case file names
        /// below can be looked up. Callers dispose the reader.
        /// </summary>
        private static CDReader Image(Fc fc) => new CDReader(File.OpenRead(fc.Disc), true);

        private static string Read(CDReader iso, string path)
        {
            // Disposing the StreamReader closes the stream OpenFile gave, so each call leaves
            // nothing open in the image.
            using (var reader = new StreamReader(iso.OpenFile(path, FileMode.Open)))
                return reader.ReadToEnd();
        }

        /// <summary>Records downloaded as WAV for a blank disc that holds the player files and about one recording: disc 1 gets Rec1, disc 2 the others.</summary>
        private static Fc DownloadedForTwoDiscs()
        {
            string install = Fc.NewInstall();
            // Sums the sizes of the install's top-level files other than config.xml and lame.exe.
            // Directory.GetFiles doesn't look in subfolders, so files under lib are not counted.
            long player = Directory.GetFiles(install).Where(f => !f.EndsWith("config.xml") && !f.EndsWith("lame.exe")).Sum(f => new FileInfo(f).Length);
            // Multiplication comes first. With player = 1,000,000 the size is (1,045,000 × 5) / 4
            // + 4096 = 1,306,250 + 4096 = 1,310,346.
            return Downloaded("wav", (player + 45000) * 5 / 4 + 4096);
        }

        /// <summary>DownloadedForTwoDiscs, then detected: the records are split over two discs.</summary>
        private static Fc SplitOverTwoDiscs()
        {
            Fc fc = DownloadedForTwoDiscs();
            fc.Click("btnDetectDisc_Click");
            return fc;
        }

        [Fact]
        public void DetectWithNoDiscOrAWrittenDiscSaysSoAndEjects()
        {
            // With blankDisc false, Detect is expected to report that no disc is present and to
            // leave the type unknown.
            using (var fc = new Fc(blankDisc: false))
            {
                fc.Click("btnDetectDisc_Click");
                // Single also checks that exactly one message was raised.
                Assert.StartsWith("No Disc: Tray is not closed OR no disc detected", Ui.Messages.Single());
                Assert.Equal("Unknown media type", fc.Text("discType"));

                // Text in the disc file makes it a written disc. The second Detect must refuse it
                // and eject, which the test sees as the file being gone.
                File.WriteAllText(fc.Disc, "written");
                Ui.ClearMessages();
                // This time Detect comes from the menu, so both the button and the menu item are
                // covered.
                fc.Menu("detectToolStripMenuItem");
                Assert.Equal("Disc Not Empty: The disc is not empty.  Please insert an empty disc.", Ui.Messages.Single());
                Assert.False(File.Exists(fc.Disc));
            }
        }

        [Fact]
        public void DetectWithABlankDiscSplitsTheRecordsOverDiscsBySize()
        {
            using (var fc = SplitOverTwoDiscs())
            {
                // Detecting a blank disc raises no message at all.
                Assert.Empty(Ui.Messages);
                // With room for about one recording, Rec1 fills disc 1 and the other two go to
                // disc 2.
                Assert.Equal(new[] { Rec1 }, OnDisc(fc, 1));
                Assert.Equal(new[] { Rec2, Rec3 }, OnDisc(fc, 2));
                Assert.All(Percentages(fc), p => Assert.EndsWith("%", p));
                Assert.Equal("DVD+R", fc.Text("discType"));
            }
        }

        [Fact]
        public void DiscsCanBeAddedRenamedDeletedAndFilledByDragging()
        {
            using (var fc = Downloaded("wav"))
            {
                // the download reset the disc list: a click on disc 1's records selects nothing until Detect
                ClickRecords(fc.List("callRecs"));
                // After Detect there is one disc, and each Add appends the next number, giving
                // three names.
                fc.Click("btnDetectDisc_Click");
                fc.Click("addBtn_Click");
                fc.Click("addBtn_Click");
                Assert.Equal(new[] { "ICS_Calls_1", "ICS_Calls_2", "ICS_Calls_3" }, Ui.Run(() => fc.List("discList").Items.Cast<ListViewItem>().Select(i => i.Text).ToArray()));

                // rename disc 2: an empty name and a name in use are refused
                Ui.Run(() => fc.List("discList").Items[1].Selected = true);
                // Three names go through one rename. The empty one and the one disc 1 already uses
                // are each refused with a message, and Evidence is taken.
                foreach (string name in new[] { "", "ICS_Calls_1", "Evidence" })
                {
                    // Each prompt answer types the name and posts the Accept click with
                    // BeginInvoke, so the click runs after the answer returns. Each refused name
                    // is followed by an OK answer for its error message, so five answers are
                    // queued in order: prompt, OK, prompt, OK, prompt.
                    Ui.Answers.Enqueue(prompt => { Ui.Field<TextBox>(prompt, "newNameTxt").Text = name; prompt.BeginInvoke((Action)(() => prompt.AcceptButton.PerformClick())); return DialogResult.None; });
                    if (name != "Evidence")
                        Ui.Answers.Enqueue(box => DialogResult.OK);
                }
                fc.Click("renameButton_Click");
                // Messages starting with [ are left out of the comparison; only the two refusals
                // must remain, in order.
                Assert.Equal(new[] { "No Name: Please enter a name for the disc.", "Name In Use: Another disc already has that name." }, Ui.Messages.Where(m => !m.StartsWith("[")));
                Assert.Equal("Evidence", Ui.Run(() => fc.List("discList").Items[1].Text));

                // drag a record from disc 1 to disc 2: the sizes follow it
                string before = Percentages(fc)[1];
                // Rec1, the first item of disc 1's list, is selected and dropped on disc 2's list
                // through listView_DragDrop, with Fc.Drag(disc1) as the event data.
                Ui.Run(() => { ListView disc1 = fc.List("callRecs"); disc1.Items[0].Selected = true; Ui.Call(fc.Form, "listView_DragDrop", fc.DiscRecords(2), Fc.Drag(disc1)); });
                Assert.Equal(new[] { Rec1 }, OnDisc(fc, 2));
                // Disc 2 gained Rec1, so its percentage must differ from the one read before the
                // drop.
                Assert.NotEqual(before, Percentages(fc)[1]);
                // Unlike the click before Detect, a click on a disc's record list now selects that
                // disc's row: disc 1 gives row 0, disc 2 gives row 1.
                ClickRecords(fc.List("callRecs"));
                Assert.Equal(0, Ui.Run(() => fc.List("discList").SelectedIndices[0]));
                ClickRecords(fc.DiscRecords(2));
                Assert.Equal(1, Ui.Run(() => fc.List("discList").SelectedIndices[0]));

                // delete: not disc 1, not a disc holding records; an empty disc goes
                Ui.ClearMessages();
                // Row 0 is disc 1 and is refused, and row 1 holds Rec1 and is refused. Row 2 is
                // empty and goes, so two messages and two discs remain.
                foreach (int disc in new[] { 0, 1, 2 })
                {
                    Ui.Run(() => fc.List("discList").Items[disc].Selected = true);
                    fc.Click("deleteButton_Click");
                }
                Assert.Equal(new[] { "Cannot Delete: Sorry, Disc 1 cannot be deleted.", "Disc Not Empty?: Disc must be empty before deleting.  Drag call records to different disc before pressing the Delete Button." }, Ui.Messages);
                Assert.Equal(2, Ui.Run(() => fc.List("discList").Items.Count));
            }
        }

        [Fact]
        public void BurnWritesTheDiscsImageWhosePlayerPlaysItsPlaylist()
        {
            using (var fc = Downloaded("spx"))
            {
                fc.Click("btnDetectDisc_Click");
                BurnSelectedDisc(fc);
                // The confirmation comes first and Burn Complete second; no other message is
                // allowed.
                Assert.Equal(new[] { "Are You Sure?: Are you sure you want to burn Disc ICS_Calls_1?", "Burn Complete: Burn Complete" }, Ui.Messages);
                string root = TestEnv.NewFolder("image");
                using (CDReader iso = Image(fc))
                {
                    // ImageRepository's VolumeId upper-cases the name and keeps its underscores,
                    // turning ICS_Calls_1 into ICS_CALLS_1.
                    Assert.Equal("ICS_CALLS_1", iso.VolumeLabel);
                    Assert.Equal(new[] { Rec1 + ".spx", Rec2 + ".spx", Rec3 + ".mp3" }, Read(iso, "audio\\playlist.txt").Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
                    string index = Read(iso, "index.html");
                    // The index page must hold the numbers that start Rec1 and Rec3, each in its
                    // own table cell.
                    Assert.Contains("<td>100001</td>", index);
                    Assert.Contains("<td>100003</td>", index);
                    Assert.StartsWith("CSN,Recording", Read(iso, "call_details.csv"));
                    // Each file must be in the image and is copied out under root. Its backslashes
                    // are turned into the local separator, so the lib and audio folders get
                    // created.
                    foreach (string file in new[] { "Playback.exe", "Playback.exe.config", "autorun.inf", "lib\\ColorSlider.dll", "lib\\WMPLib.dll", "lib\\speexdec.exe",
                        "lib\\System.Resources.Extensions.dll", "audio\\" + Rec1 + ".spx", "audio\\" + Rec2 + ".spx", "audio\\" + Rec3 + ".mp3" })
                    {
                        Assert.True(iso.FileExists(file), file);
                        string target = Path.Combine(root, file.Replace('\\', Path.DirectorySeparatorChar));
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        using (Stream from = iso.OpenFile(file, FileMode.Open), to = File.Create(target))
                            from.CopyTo(to);
                    }
                    // These libraries are copied without an Assert. Their target path relies on
                    // the loop above having already created root's lib folder.
                    foreach (string lib in new[] { "System.Memory.dll", "System.Buffers.dll", "System.Runtime.CompilerServices.Unsafe.dll" })
                        using (Stream from = iso.OpenFile("lib\\" + lib, FileMode.Open), to = File.Create(Path.Combine(root, "lib", lib)))
                            from.CopyTo(to);
                    // playlist.txt is not in the list above, so its text is written out
                    // separately.
                    File.WriteAllText(Path.Combine(root, "audio", "playlist.txt"), Read(iso, "audio\\playlist.txt"));
                }

                // the disc's player, started as autorun.inf starts it, decodes the Speex recordings of its playlist
                TestEnv.MakeExecutable(Path.Combine(root, "lib", "speexdec.exe"));
                string cache = TestEnv.NewFolder("config");
                // UseShellExecute false is what lets the environment variable below be set for the
                // mono process.
                var start = new System.Diagnostics.ProcessStartInfo("mono", "Playback.exe") { WorkingDirectory = root, UseShellExecute = false };
                // Points the player's config at a folder of the test's own, the folder the wait
                // below looks in.
                start.EnvironmentVariables["XDG_CONFIG_HOME"] = cache;
                using (var player = System.Diagnostics.Process.Start(start))
                {
                    try
                    {
                        // Waits for Rec2's WAV under HT in that folder. The finally block kills
                        // the player whether or not the file came.
                        Ui.WaitOffUi(() => File.Exists(Path.Combine(cache, "HT", Rec2 + ".wav")), 60, "the player to decode its playlist");
                    }
                    finally
                    {
                        player.Kill();
                    }
                }
            }
        }

        [Fact]
        public void BurnCompleteSelectsTheNextDiscWhichBurnsNext()
        {
            using (var fc = SplitOverTwoDiscs())
            {
                // Burns disc 1; on completion disc 2's row, index 1, must be selected.
                BurnSelectedDisc(fc);
                Assert.Equal(1, Ui.Run(() => fc.List("discList").SelectedIndices[0]));
                // Emptying the disc file makes it blank again, the state other tests check with a
                // length of 0, before disc 2 is burned.
                File.WriteAllBytes(fc.Disc, new byte[0]);
                Ui.ClearMessages();
                BurnSelectedDisc(fc);
                // Only Messages[0] is checked here, and the confirmation must name disc 2.
                Assert.Equal("Are You Sure?: Are you sure you want to burn Disc ICS_Calls_2?", Ui.Messages[0]);
                using (CDReader iso = Image(fc))
                {
                    Assert.Equal("ICS_CALLS_2", iso.VolumeLabel);
                    // Disc 2's playlist holds Rec2 as WAV and Rec3 as mp3.
                    Assert.Equal(new[] { Rec2 + ".wav", Rec3 + ".mp3" }, Read(iso, "audio\\playlist.txt").Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
                }
            }
        }

        [Fact]
        public void DownloadAndBurnOfRecordsNeedingTwoDiscsBurnsTheFirst()
        {
            using (Fc fc = DownloadedForTwoDiscs())
            {
                fc.Click("startBurnButton_Click");
                Ui.WaitFor(() => Ui.Messages.Any(m => m.StartsWith("Burn Complete")), 120, "the burn");
                // No Detect was clicked, yet the records are split: Rec2 and Rec3 stay on disc 2
                // while only Rec1 is in the burned image.
                Assert.Equal(new[] { Rec2, Rec3 }, OnDisc(fc, 2));
                using (CDReader iso = Image(fc))
                    Assert.Equal(new[] { Rec1 + ".wav" }, Read(iso, "audio\\playlist.txt").Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
            }
        }

        [Fact]
        public void AnImageThatCannotBeMadeIsNotBurned()
        {
            using (var fc = Downloaded("spx"))
            {
                fc.Click("btnDetectDisc_Click");
                // A folder taking the path disc1.iso in the working folder means no file can be
                // created there, so making the image is expected to fail.
                Directory.CreateDirectory(Path.Combine(fc.WorkingFolder, "disc1.iso"));
                fc.Click("burnButton_Click");
                Assert.Equal("Are You Sure?: Are you sure you want to burn Disc ICS_Calls_1?", Ui.Messages[0]);
                // The confirmation comes first and the error last.
                Assert.StartsWith("Error: Unexpected problem - ", Ui.Messages.Last());
                Ui.WaitFor(() => !fc.Get<System.ComponentModel.BackgroundWorker>("_backgroundWorkerBurn").IsBusy, 30, "the burner");
                // Once the worker has stopped, the message field must no longer show an error, the
                // disc list must be enabled again, and the disc file stays empty.
                Assert.False(fc.Text("message").StartsWith("Error"), fc.Text("message"));
                Assert.True(Ui.Run(() => fc.List("discList").Enabled));
                Assert.Equal(0, new FileInfo(fc.Disc).Length);
            }
        }

        [Fact]
        public void BurnRefusesWithoutADiscSelectedAnEmptyDiscAndAnOverfullDisc()
        {
            using (var fc = SplitOverTwoDiscs())
            {
                // A third, empty disc is added for the Nothing to Burn case.
                fc.Click("addBtn_Click");
                Ui.ClearMessages();
                // With no row selected, Burn must ask which disc.
                Ui.Run(() => fc.List("discList").SelectedItems.Clear());
                fc.Click("burnButton_Click");
                // Row 2 is the empty third disc.
                Ui.Run(() => fc.List("discList").Items[2].Selected = true);
                fc.Click("burnButton_Click");
                // Moving all of disc 2's records to disc 1's list puts all three on disc 1, more
                // than the size DownloadedForTwoDiscs gives, so Burn must refuse.
                Ui.Run(() => { ListView disc2 = fc.DiscRecords(2); foreach (ListViewItem i in disc2.Items) i.Selected = true;
                    Ui.Call(fc.Form, "listView_DragDrop", fc.List("callRecs"), Fc.Drag(disc2)); });
                Ui.Run(() => fc.List("discList").Items[0].Selected = true);
                fc.Click("burnButton_Click");
                Assert.Equal(new[] { "Which Disc?: No disc selected.  Please select a disc, then press the Burn Button.",
                    "Nothing to Burn: No call records on this disc.  Drag and drop call records to the disc before pressing the Burn Button.",
                    "Disc Size Exceeded: Disc size exceeded.  Moves some files off this disc and try again." }, Ui.Messages);
                // None of the three refusals wrote to the disc file.
                Assert.Equal(0, new FileInfo(fc.Disc).Length);

                // With the disc file gone, Burn must stop at the missing disc, with only that one
                // message.
                File.Delete(fc.Disc);
                Ui.ClearMessages();
                fc.Click("burnButton_Click");
                Assert.StartsWith("No Disc: Tray is not closed OR no disc detected", Ui.Messages.Single());
            }
        }

        [Fact]
        public void ExpressBurnBurnsRightAfterTheDownload()
        {
            IcsServer.Start();
            // Adds a record to the server's data by copying Rec1's three files under a new name.
            // The finally block deletes the copies so later tests see the data as before.
            string missing = Path.Combine(IcsServer.Data, "recordings", "100008_G7890_20260111_162100_5557890123_ST08");
            foreach (string type in new[] { ".spx", ".wav", ".mp3" })
                File.Copy(Path.Combine(IcsServer.Data, "recordings", Rec1 + type), missing + type);
            try
            {
                using (var fc = new Fc())
                {
                    // Express burn is clicked on from its menu item before the download starts.
                    Ui.Run(() => fc.Get<ToolStripMenuItem>("expressBurnMenuItem").PerformClick());
                    // The download isn't waited on. The wait is for the Burn Complete the express
                    // burn must bring with no Burn click.
                    fc.Download("mp3", wait: false);
                    Ui.WaitFor(() => Ui.Messages.Any(m => m.StartsWith("Burn Complete")), 120, "the express burn");
                    using (CDReader iso = Image(fc))
                        Assert.True(iso.FileExists("audio\\100008_G7890_20260111_162100_5557890123_ST08.mp3"));
                }
            }
            finally
            {
                foreach (string type in new[] { ".spx", ".wav", ".mp3" })
                    File.Delete(missing + type);
            }
        }

        [Fact]
        public void DiscMenuEjectsClosesTheTrayAndErases()
        {
            using (var fc = new Fc())
            {
                // Text in the disc file stands for a written disc.
                File.WriteAllText(fc.Disc, "written");
                fc.Menu("closeTrayToolStripMenuItem");
                // Closing the tray must leave the disc as it was.
                Assert.Equal("written", File.ReadAllText(fc.Disc));
                fc.Menu("quickFormatToolStripMenuItem");
                // Waits for the message field to show Formatting. After that the disc file must be
                // empty and no message raised.
                Ui.WaitFor(() => fc.Text("message").StartsWith("Formatting"), 30, "the erase");
                Assert.Equal(0, new FileInfo(fc.Disc).Length);
                Assert.Empty(Ui.Messages);

                // The next question is answered No, since erasing a disc that is already blank
                // asks first.
                Ui.Answers.Enqueue(box => DialogResult.No);
                fc.Menu("quickFormatToolStripMenuItem");
                Assert.Equal("Disc Is Empty: The disk is already blank; do you want to continue?", Ui.Messages.Single());

                fc.Menu("ejectToolStripMenuItem");
                // Eject takes the disc file away and the type goes back to unknown.
                Assert.False(File.Exists(fc.Disc));
                Assert.Equal("Unknown media type", fc.Text("discType"));
            }
        }

        [Fact]
        public void PlayFilesStartsThePlayerOnTheDownloadedCalls()
        {
            using (var fc = Downloaded("spx"))
            {
                // Play Files writes its playlist under $TEMP/ICS/Firecracker, the product's own name, which the test process does not have
                string ics = Path.GetDirectoryName(Path.GetDirectoryName(fc.WorkingFolder));
                if (!Directory.Exists(Path.Combine(ics, "Firecracker")))
                    System.Diagnostics.Process.Start("ln", string.Format("-s \"{0}\" \"{1}\"", Path.GetDirectoryName(fc.WorkingFolder), Path.Combine(ics, "Firecracker"))).WaitForExit();
                string cache = TestEnv.NewFolder("config");
                // Set on the test process itself, as the player is started from the menu rather
                // than by this test.
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", cache);
                fc.Menu("playToolStripMenuItem");
                Assert.Empty(Ui.Messages);
                // The playlist must list the three downloaded calls in order, Rec3 as mp3.
                Assert.Equal(new[] { Rec1 + ".spx", Rec2 + ".spx", Rec3 + ".mp3" }, File.ReadAllLines(Path.Combine(fc.WorkingFolder, "playlist.txt")));
                try
                {
                    Ui.WaitOffUi(() => File.Exists(Path.Combine(cache, "HT", Rec1 + ".wav")), 60, "the player to decode the calls");
                }
                finally
                {
                    // Stops any Playback.exe process, whether or not the wait succeeded.
                    TestEnv.KillProcesses("Playback.exe");
                }
            }
        }

        [Fact]
        public void HelpShowsAboutAndSaysWhenTheHelpDocumentIsMissing()
        {
            using (var fc = new Fc())
            {
                fc.Menu("aboutToolStripMenuItem");
                fc.Menu("helpDocumentToolStripMenuItem");
                // About and the missing help document each raise one message, in that order.
                Assert.Equal(2, Ui.Messages.Count);
                Assert.StartsWith("[About ", Ui.Messages[0]);
                // Nothing comes before the colon of this message, unlike the others in this file.
                Assert.Equal(": Sorry, but the Help Document is missing. Please call QuariRix.", Ui.Messages[1]);
            }
        }
    }
}
