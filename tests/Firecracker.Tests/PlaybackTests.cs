/*
 * Tests the Playback player end to end by running each scenario in a separate process, with a
 * generated media folder passed as its command-line argument. In the test process, MediaFolder
 * writes a tone WAV, encodes one copy to Speex with speexenc, optionally adds a playlist and
 * points the config home at a fresh folder. In the player's process, Start invokes Playback's Main
 * by reflection, finds its NorriMex form and waits until the playlist has loaded. Every helper
 * reads and drives that form's private controls by field or handler name, so Start must run before
 * any of them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Firecracker.Tests
{
    /// <summary>
    /// Playback's jobs. Playback reads its folder from its own command line and its decoder from beside
    /// its exe, so each job runs in a process of its own (Scenario) with the media folder as its argument.
    /// </summary>
    public class PlaybackTests
    {
        /// <summary>
        /// Spx and Wav hold six underscore-separated fields each, while Short has only two, so the
        /// details panel has fields to fill in for the first two and none for the last.
        /// </summary>
        private const string Spx = "100001_A1234_20260105_101500_5551234567_ST01.spx", Wav = "100002_B2345_20260106_111600_5552345678_ST02.wav", Short = "100009_X9.wav";

        /// <summary>
        /// xUnit creates a new instance for every test, so TestEnv.Init runs before each one.
        /// </summary>
        public PlaybackTests() { TestEnv.Init(); }

        /// <summary>
        /// Writes a canonical 44-byte-header PCM WAV: mono, 16-bit, 8000 Hz, holding a 440 Hz sine.
        /// For 4 seconds that is 32000 samples and 64000 data bytes, so the RIFF size field is
        /// 64036.
        /// </summary>
        private static void WriteWav(string path, int seconds)
        {
            int rate = 8000, samples = rate * seconds;
            using (var w = new BinaryWriter(File.Create(path)))
            {
                // The RIFF size counts everything after its own field: 36 header bytes plus the
                // sample data.
                w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + samples * 2); w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                // The fmt chunk is 16 bytes: PCM format 1, one channel, the sample rate, a byte
                // rate of rate × 2, a block align of 2 and 16 bits per sample.
                w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(rate); w.Write(rate * 2); w.Write((short)2); w.Write((short)16);
                w.Write(Encoding.ASCII.GetBytes("data")); w.Write(samples * 2);
                // An amplitude of 8000 stays well within the short range, so no sample overflows.
                for (int i = 0; i < samples; i++) w.Write((short)(8000 * Math.Sin(2 * Math.PI * 440 * i / rate)));
            }
        }

        /// <summary>A media folder with a Speex file and two WAV files, with or without a playlist; the decode cache goes to a folder of its own.</summary>
        private static string MediaFolder(bool playlist)
        {
            string folder = TestEnv.NewFolder("media");
            WriteWav(Path.Combine(folder, Wav), 4);
            WriteWav(Path.Combine(folder, Short), 4);
            WriteWav(Path.Combine(folder, "speech.wav"), 4);
            // The WAV is encoded under the Spx name and then deleted, so the folder ends up with
            // exactly the three files the tests expect. WaitForExit makes sure the .spx is
            // complete before the player starts.
            Process.Start("speexenc", string.Format("--quiet \"{0}\" \"{1}\"", Path.Combine(folder, "speech.wav"), Path.Combine(folder, Spx))).WaitForExit();
            File.Delete(Path.Combine(folder, "speech.wav"));
            if (playlist)
                File.WriteAllLines(Path.Combine(folder, "playlist.txt"), new[] { Spx, Wav, Short });
            // On Unix, .NET resolves ApplicationData from XDG_CONFIG_HOME, so Cache points into
            // this fresh folder and no leftover cache from an earlier run survives.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", TestEnv.NewFolder("config"));
            return folder;
        }

        /// <summary>
        /// Each Fact builds its folder here and names a scenario. The scenario methods have no
        /// [Fact] attribute, so xUnit never runs them inside the test process itself.
        /// </summary>
        [Fact]
        public void APlaylistIsListedAndItsSpeexFilesDecoded() => Scenario.Run(MediaFolder(true), nameof(PlaybackTests), nameof(Playlist));

        [Fact]
        public void WithoutAPlaylistThePlayerAsksForFiles() => Scenario.Run(MediaFolder(false), nameof(PlaybackTests), nameof(NoPlaylist));

        [Fact]
        public void PickingAFilePlaysItShowsItsDetailsAndTheSliderSeeks() => Scenario.Run(MediaFolder(true), nameof(PlaybackTests), nameof(Play));

        [Fact]
        public void PlayPauseNextPreviousMuteAndVolume() => Scenario.Run(MediaFolder(true), nameof(PlaybackTests), nameof(Controls));

        [Fact]
        public void SelectedFilesAreAddedAndPlay() => Scenario.Run(MediaFolder(false), nameof(PlaybackTests), nameof(SelectFiles));

        [Fact]
        public void DraggingTheHeaderMovesTheWindowAndCloseRemovesTheCache() => Scenario.Run(MediaFolder(true), nameof(PlaybackTests), nameof(MoveAndClose));

        // --- the scenarios, run in the player's own process ---

        private Form form;
        /// <summary>
        /// This is the decode cache the player writes decoded Speex files to. The scenarios check
        /// that it exists and that closing the player removes it.
        /// </summary>
        private static string Cache => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "HT");
        /// <summary>
        /// Index 0 is the program itself, so index 1 is the media folder handed over by
        /// Scenario.Run.
        /// </summary>
        private static string Folder => Environment.GetCommandLineArgs()[1];

        private void Start()
        {
            // Main is static and non-public, and it is invoked with no arguments. The player
            // therefore picks up its folder from this process's command line, as Folder does.
            Type program = Type.GetType("Playback.Program, Playback");
            Ui.RunAsync(() => program.GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null));
            Ui.WaitFor(() => Application.OpenForms.Cast<Form>().Any(f => f.GetType().Name == "NorriMex"), 30, "the player");
            form = Ui.Run(() => Application.OpenForms.Cast<Form>().First(f => f.GetType().Name == "NorriMex"));
            // Either message means loading has finished, and any Speex decoding has finished with
            // it. The cache and list assertions depend on waiting here.
            Ui.WaitFor(() => Info == "Ready." || Info.StartsWith("There is no playlist"), 30, "the playlist");
        }

        private T Get<T>(string field) => Ui.Run(() => Ui.Field<T>(form, field));
        private string Info => Ui.Run(() => Ui.Field<RichTextBox>(form, "RtInfo").Text);
        /// <summary>
        /// The media player is a COM control, so it is used late-bound through dynamic.
        /// </summary>
        private dynamic Player => Get<object>("axWindowsMediaPlayerAudio");
        private string[] Items => Ui.Run(() => Get<ListBox>("lboxAudio").Items.Cast<string>().ToArray());
        private void Select(int index) => Ui.Run(() => Get<ListBox>("lboxAudio").SelectedIndex = index);
        private void Click(string handler) => Ui.Run(() => Ui.Click(form, handler));

        /// <summary>A mouse click on a slider at the given fraction of its width, as the mouse sends it.</summary>
        private void ClickSlider(string slider, double fraction)
        {
            Ui.Run(() =>
            {
                Control c = Get<Control>(slider);
                var args = new MouseEventArgs(MouseButtons.Left, 1, (int)(c.Width * fraction), c.Height / 2, 0);
                foreach (string handler in new[] { "OnMouseDown", "OnMouseUp", "OnMouseClick" })
                    typeof(Control).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, new object[] { args });
            });
        }

        public void Playlist()
        {
            Start();
            Assert.Equal(new[] { Spx, Wav, Short }, Items);
            Assert.Equal("Ready.", Info);
            // A file longer than 44 bytes holds decoded audio beyond its WAV header.
            Assert.True(new FileInfo(Path.Combine(Cache, Path.ChangeExtension(Spx, ".wav"))).Length > 44);
        }

        public void NoPlaylist()
        {
            Start();
            Assert.Empty(Items);
            Assert.Equal("There is no playlist found. Please select files to play.", Info);
        }

        public void Play()
        {
            Start();
            Select(0);
            // Speex entries play from the cache under the same name with a .wav extension, not
            // from the media folder.
            Assert.Equal(Path.Combine(Cache, Path.ChangeExtension(Spx, ".wav")), Ui.Run(() => (string)Player.URL));
            string info = Info;
            foreach (string detail in new[] { "CSN:   100001", "Inmate ID:   A1234", "Date/Time:   20260105/10:15:00", "Called #:   5551234567", "Station:   ST01" })
                Assert.Contains(detail, info);
            Select(2);
            // Short lacks the later fields, so each one shows N/A instead of failing.
            foreach (string detail in new[] { "CSN:   100009", "Inmate ID:   X9", "Date/Time:   N/A", "Called #:   N/A", "Station:   N/A" })
                Assert.Contains(detail, Info);
            // the 4 s duration, with the position moving (a late tick may skip a second)
            Ui.WaitFor(() => Get<Label>("LblDuration").Text is string time && time.EndsWith("/00:04") && !time.StartsWith("00:00"), 10, "the time label");
            // Reading the slider after the label has moved shows that it tracks playback position
            // too.
            Assert.True(Ui.Run(() => Get<ColorSlider.ColorSlider>("PlaybackSlider").Value) >= 25);
            ClickSlider("PlaybackSlider", 0.9);
            // A click at 0.9 of a 4 s file seeks to about 3.6 s.
            Assert.InRange(Ui.Run(() => (double)Player.Ctlcontrols.currentPosition), 3.0, 4.0);
        }

        public void Controls()
        {
            Start();
            // Play with nothing selected picks the first entry and swaps in the pause button.
            // Later presses toggle between paused and playing.
            Click("BtPlay_Click");
            Assert.Equal(0, Ui.Run(() => Get<ListBox>("lboxAudio").SelectedIndex));
            Assert.True(Ui.Run(() => Get<PictureBox>("BtPause").Visible));
            Click("BtPlay_Click");
            Assert.Equal(WMPLib.WMPPlayState.wmppsPaused, Ui.Run(() => (WMPLib.WMPPlayState)Player.playState));
            Assert.True(Ui.Run(() => Get<PictureBox>("BtPlay").Visible));
            Click("BtPlay_Click");
            Assert.Equal(WMPLib.WMPPlayState.wmppsPlaying, Ui.Run(() => (WMPLib.WMPPlayState)Player.playState));

            // Previous from index 0 wraps to the last of the three entries, and Next from there
            // wraps back to 0.
            Click("BtPrev_Click");
            Assert.Equal(2, Ui.Run(() => Get<ListBox>("lboxAudio").SelectedIndex));
            Click("BtNext_Click");
            Assert.Equal(0, Ui.Run(() => Get<ListBox>("lboxAudio").SelectedIndex));
            Click("BtNext_Click");
            // The WAV entry plays straight from the media folder.
            Assert.EndsWith(Wav, Ui.Run(() => (string)Player.URL));

            Click("BtMute_Click");
            Assert.Equal(0, Ui.Run(() => (int)Player.settings.volume));
            Assert.True(Ui.Run(() => Get<PictureBox>("BtUnmute").Visible));
            Click("BtUnmute_Click");
            // Unmute brings the volume back to 50 after mute set it to 0.
            Assert.Equal(50, Ui.Run(() => (int)Player.settings.volume));
            ClickSlider("VolumeSlider", 1.0);
            Assert.Equal(100, Ui.Run(() => (int)Player.settings.volume));
            Assert.Equal("100", Get<Label>("LblVolume").Text);
        }

        public void SelectFiles()
        {
            const string upper = "100003_C3456_20260107_121700_5553456789_ST03.SPX";
            // The copy is made before Start, so the file is already on disk when the dialog names
            // it. Its capital .SPX extension exercises case-insensitive Speex detection.
            File.Copy(Path.Combine(Folder, Spx), Path.Combine(Folder, upper));
            Start();
            // The queued answer fills the file dialog with three quoted names and then presses
            // Open. It reaches that dialog through its owner field.
            Ui.Answers.Enqueue(dialog =>
            {
                var fileDialog = Ui.Field<FileDialog>(dialog, "owner");
                Ui.Field<ComboBox>(fileDialog, "fileNameComboBox").Text = "\"" + Spx + "\" \"" + Wav + "\" \"" + upper + "\"";
                var buttons = new List<Button>();
                Action<Control> walk = null;
                // walk is declared as null first so that the lambda can call itself while it
                // searches nested controls.
                walk = c => { foreach (Control child in c.Controls) { if (child is Button b) buttons.Add(b); walk(child); } };
                walk(dialog);
                // The ampersand is stripped because a button's text may carry an access-key
                // marker.
                buttons.First(b => b.Text.Replace("&", "") == "Open").PerformClick();
                return DialogResult.None;
            });
            Click("btSelectAudio_Click");
            Assert.Equal(new[] { Spx, Wav, upper }, Items);
            Select(0);
            Assert.Equal(Path.Combine(Cache, Path.ChangeExtension(Spx, ".wav")), Ui.Run(() => (string)Player.URL));
            // Selecting a Speex file decodes it on demand, so the cached WAV must exist on disk.
            Assert.True(File.Exists(Ui.Run(() => (string)Player.URL)));
            Select(1);
            Assert.Equal(Path.Combine(Folder, Wav), Ui.Run(() => (string)Player.URL));
            // a Speex file named in capitals plays its decoded WAV too
            Select(2);
            // ChangeExtension replaces .SPX with .wav, so the upper-case file maps to its own
            // cache entry.
            Assert.Equal(Path.Combine(Cache, Path.ChangeExtension(upper, ".wav")), Ui.Run(() => (string)Player.URL));
        }

        public void MoveAndClose()
        {
            // a window manager makes the player the active window, as on a desktop
            using (Process windowManager = Process.Start(new ProcessStartInfo("openbox") { UseShellExecute = false, RedirectStandardError = true }))
            {
                try
                {
                    Start();
                    Ui.WaitFor(() => { form.Activate(); return Form.ActiveForm == form; }, 30, "the player to be active");
                    System.Drawing.Point before = Ui.Run(() => form.Location);
                    Ui.Run(() =>
                    {
                        // The cursor is positioned to match each event's client coordinates, since
                        // the drag handlers may read Cursor.Position.
                        Cursor.Position = new System.Drawing.Point(before.X + 50, before.Y + 10);
                        Ui.Call(form, "WinHead_MouseDown", form, new MouseEventArgs(MouseButtons.Left, 1, 50, 10, 0));
                        Cursor.Position = new System.Drawing.Point(before.X + 90, before.Y + 40);
                        Ui.Call(form, "WinHead_MouseMove", form, new MouseEventArgs(MouseButtons.None, 0, 90, 40, 0));
                        Ui.Call(form, "WinHead_MouseUp", form, new MouseEventArgs(MouseButtons.Left, 0, 90, 40, 0));
                    });
                    // The window should move by the cursor's travel: 90 − 50 = 40 across and 40 −
                    // 10 = 30 down.
                    Ui.WaitFor(() => form.Location == new System.Drawing.Point(before.X + 40, before.Y + 30), 10, "the window to move");
                }
                finally
                {
                    // Killing in finally stops openbox from outliving a failed or timed-out wait.
                    windowManager.Kill();
                }
            }
            Assert.True(Directory.Exists(Cache));
            // The close handler is started without waiting on it, and the cache's removal is then
            // polled for with a 30-second limit.
            Ui.RunAsync(() => Ui.Click(form, "btClose_Click"));
            Ui.WaitOffUi(() => !Directory.Exists(Cache), 30, "the cache to go");
        }
    }
}
