/*
 * Plays a list of recordings in an embedded Windows Media Player control inside a borderless
 * window, and shows call details parsed from each file name. When the form is shown, a playlist
 * text file in the media folder fills the list box. The media folder is the first command-line
 * value, or "audio" by default. File dialog picks are appended to the same list. Names ending in
 * .spx are first decoded to WAV by an external decoder into a per-user cache folder. The arrays
 * files and paths are rebuilt from myfiles and mypaths in list box order, and selecting an item
 * indexes paths by position and passes it to PlayAudio. Player state changes swap the play images
 * and start or stop a shared one-second timer that moves the progress slider.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Playback
{
    public class NorriMex : Form
    {
        /// <summary>
        /// Full playback paths at the same indexes as lboxAudio.Items. For decoded items this holds
        /// the cache folder plus the .spx name; the swap to .wav happens on selection.
        /// </summary>
        private string[] paths;
        /// <summary>
        /// Display names in list order, rebuilt alongside paths.
        /// </summary>
        private string[] files;
        /// <summary>
        /// Running lists behind files and paths. btSelectAudio_Click appends to them, and prepFiles
        /// replaces them with fresh lists built from every list box item.
        /// </summary>
        private List<string> mypaths = new List<string>();
        private List<string> myfiles = new List<string>();
        /// <summary>
        /// First command-line value, copied into mediaPath by LoadPlaylist.
        /// </summary>
        private string argPath = string.Empty;
        /// <summary>
        /// A relative folder unless replaced. The playlist file and each playlist item are resolved
        /// against it, and the file dialog opens in it.
        /// </summary>
        private string mediaPath = "audio";
        /// <summary>
        /// Per-user application data folder that holds the WAV files decoded from .spx.
        /// </summary>
        private readonly string decodeCacheFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + Path.DirectorySeparatorChar + "HT";
        /// <summary>
        /// Cursor offset from the form corner, recorded when a header drag starts.
        /// </summary>
        private Point startPoint;
        /// <summary>
        /// True only between a left-button press and the release on the header or its label.
        /// </summary>
        private bool draggable = false;

        /// <summary>
        /// Static, so a single timer drives the progress display. It is stopped when paused and on
        /// close.
        /// </summary>
        private static readonly Timer playTimer = new Timer();

        /// <summary>
        /// Owns the tooltip; disposed in Dispose.
        /// </summary>
        private IContainer components = null;
        private RichTextBox RtInfo;
        private Panel WinHead;
        private PictureBox btClose;
        private ToolTip toolTip;
        private Label lblLogo;
        private Label LblVolume;
        private PictureBox BtNext;
        private PictureBox BtPrev;
        private Label LblDuration;
        private Panel BgControls;
        private PictureBox BtPlay;
        private ColorSlider.ColorSlider VolumeSlider;
        private PictureBox BtMute;
        private PictureBox BtUnmute;
        private PictureBox BtPause;
        private PictureBox BtPlayDisabled;
        private ColorSlider.ColorSlider PlaybackSlider;
        private AxWMPLib.AxWindowsMediaPlayer axWindowsMediaPlayerAudio;
        private Label lblFooter;
        private Button btSelectAudio;
        private ListBox lboxAudio;
        private PictureBox ImgLogo;

        /// <summary>
        /// Replaces the footer text set in InitializeComponent so it shows
        /// Application.ProductVersion at run time.
        /// </summary>
        public NorriMex()
        {
            InitializeComponent();
            lblFooter.Text = "Copyright Harbor Telecom, LLC (v " + Application.ProductVersion + ")";
        }

        private void ImgLogo_Click(object sender, EventArgs e)
        {
            Process.Start("http://www.harbortelecom.example");
        }

        private void btClose_Click(object sender, EventArgs e)
        {
            // The timer is static and its Tick handler reads the player, so it is stopped before
            // the form closes.
            playTimer.Stop();
            Close(); // raises FormClosed, which removes the decode cache; Mono's Application.Exit does not
        }

        private void btSelectAudio_Click(object sender, EventArgs e)
        {
            // Pauses playback while the file dialog is open.
            axWindowsMediaPlayerAudio.Ctlcontrols.pause();
            // SafeFileNames and FileNames come back at matching indexes, which the loop below
            // relies on.
            OpenFileDialog dialog = new OpenFileDialog { Multiselect = true };
            // mediaPath may have been replaced by the command-line folder in LoadPlaylist.
            dialog.InitialDirectory = mediaPath + Path.DirectorySeparatorChar;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                files = dialog.SafeFileNames;
                paths = dialog.FileNames;
                for (int i = 0; i < files.Length; i++)
                {
                    lboxAudio.Items.Add(files[i]);
                    myfiles.Add(files[i]);
                    // Text after the last dot, lowercased. A name with no dot yields the whole
                    // name.
                    string extension = files[i].Substring(files[i].LastIndexOf(".") + 1).ToLower();
                    if (extension == "spx")
                    {
                        // Decoding runs synchronously, one file at a time, so this handler holds
                        // the UI until every picked .spx is done.
                        SPX2WAV(paths[i], files[i]);
                        // For example, picking a.spx from any folder stores cache\a.spx here,
                        // while the decoder wrote cache\a.wav.
                        mypaths.Add(decodeCacheFolder + Path.DirectorySeparatorChar + files[i]);
                    }
                    else
                    {
                        // Other types are played from where they were picked.
                        mypaths.Add(paths[i]);
                    }
                }
                // The arrays are rebuilt from the running lists, so files added in later
                // selections keep indexes that match the list box.
                files = myfiles.ToArray();
                paths = mypaths.ToArray();
            }
        }

        private void lboxAudio_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Indexes into paths by list position, so paths must stay in the same order as
            // lboxAudio.Items. Decoded entries are stored as cache path plus the .spx name, and
            // swapping the extension, in whatever case, gives the file SPX2WAV wrote.
            string fname = Regex.Replace(paths[lboxAudio.SelectedIndex], @"\.spx$", ".wav", RegexOptions.IgnoreCase);
            // PlayAudio checks that the resolved file exists before handing it to the player.
            PlayAudio(fname);
        }

        private void PlayAudio(string fname)
        {
            // A missing file only shows a message; the player, the slider and the details box keep
            // their previous state.
            if (File.Exists(fname))
            {
                // Assigning URL hands the file to the player. The state changes that follow arrive
                // through PlayStateChange.
                axWindowsMediaPlayerAudio.URL = fname;
                // The slider is disabled in InitializeComponent until the first file is found.
                PlaybackSlider.Enabled = true;
                getMetaDataFromFileName(fname);
            }
            else
            {
                MessageBox.Show(fname + " could not be found.");
            }
        }

        /// <summary>
        /// Builds the call details text from the file name. For example, "A_B_C_1430_E_F" gives CSN
        /// A, Inmate ID B, Date/Time "C/14:30", Called # E and Station F, while "A_B" shows N/A for
        /// the last three lines.
        /// </summary>
        private void getMetaDataFromFileName(string fname)
        {
            string info = string.Empty;
            fname = Path.GetFileNameWithoutExtension(fname);
            // Underscore-separated fields in order: CSN, Inmate ID, date, time, called number,
            // station. A missing or empty field shows N/A.
            string[] parts = fname.Split(new char[] { '_' });
            try
            {
                // "\par" is an RTF paragraph break. The whole string is wrapped in an RTF group
                // below.
                info += "\\par           CSN:   ";
                if (parts.Length != 0 && parts[0] != string.Empty)
                    info += parts[0];
                else
                    info += "N/A";

                info += "\\par   Inmate ID:   ";
                if (parts.Length > 1 && parts[1] != string.Empty)
                    info += parts[1];
                else
                    info += "N/A";

                info += "\\par Date/Time:   ";
                // Date/Time needs both the date and time fields. For example, time "143005" is
                // shown as "14:30:05".
                if (parts.Length > 3 && parts[2] != string.Empty && parts[3] != string.Empty)
                    info = info + parts[2] + "/" + DateString2Time(parts[3]);
                else
                    info += "N/A";

                info += "\\par     Called #:   ";
                if (parts.Length > 4 && parts[4] != string.Empty)
                    info += parts[4];
                else
                    info += "N/A";

                info += "\\par       Station:   ";
                if (parts.Length > 5 && parts[5] != string.Empty)
                    info += parts[5];
                else
                    info += "N/A";
            }
            catch (Exception)
            {
                // Any exception discards the partly built text and shows this single line instead.
                info = "\\parNo data available.";
            }
            // \b and \b0 turn bold on and off around the heading, and the field lines follow in
            // normal weight.
            RtInfo.Rtf = "{\\rtf1\\ansi \\b CALL DETAILS \\b0 " + info + "}";
        }

        private void NorriMex_Shown(object sender, EventArgs e)
        {
            // Shown fires once, after the form is first displayed, so the playlist is loaded once
            // per run.
            LoadPlaylist();
        }

        private void LoadPlaylist()
        {
            // Default location, used when no command-line value replaces the media folder.
            string playlist = mediaPath + Path.DirectorySeparatorChar + "playlist.txt";
            try
            {
                // Element 0 is the program itself, so args[1] is the first real argument.
                string[] args = Environment.GetCommandLineArgs();
                // With no command-line argument, args[1] throws and the catch keeps the default
                // "audio" folder. Only the first comma-separated value is used as the media
                // folder.
                ArrayList argList = new ArrayList(args[1].Split(new char[] { ',' }));
                if (argList.Count > 0)
                {
                    // For example, the argument "recs,extra" gives the media folder "recs".
                    argPath = argList[0].ToString();
                    mediaPath = argPath;
                    playlist = mediaPath + Path.DirectorySeparatorChar + "playlist.txt";
                }
            }
            catch (Exception)
            {
            }

            if (File.Exists(playlist))
            {
                // Each line, including any blank one, becomes one list item that is taken as a
                // name inside mediaPath.
                string[] lines = File.ReadAllLines(playlist);
                foreach (string line in lines)
                {
                    lboxAudio.Items.Add(line);
                }
                // Every .spx item is decoded synchronously before "Ready." shows, so paths is
                // complete before any selection.
                prepFiles();
            }
            else
            {
                // The list stays empty until files are added through the dialog.
                RtInfo.Text = "There is no playlist found. Please select files to play.";
            }
        }

        private void prepFiles()
        {
            // Shows 0 of the item count before decoding starts, then counts up per item.
            RtInfo.Text = "Preparing files...0/" + lboxAudio.Items.Count.ToString();
            // Fresh lists replace any earlier contents, so the rebuilt arrays match the list box
            // item for item.
            myfiles = new List<string>();
            mypaths = new List<string>();
            int count = 0;
            foreach (string item in lboxAudio.Items)
            {
                myfiles.Add(item);
                string extension = item.Substring(item.LastIndexOf(".") + 1).ToLower();
                if (extension == "spx")
                {
                    // Playlist items are names inside mediaPath, so the decode source is built
                    // from that folder.
                    SPX2WAV(mediaPath + Path.DirectorySeparatorChar + item, item);
                    mypaths.Add(decodeCacheFolder + Path.DirectorySeparatorChar + item);
                }
                else
                {
                    mypaths.Add(mediaPath + Path.DirectorySeparatorChar + item);
                }
                count++;
                // For example, the third of ten items shows "Preparing files...3/10".
                RtInfo.Text = "Preparing files..." + count.ToString() + "/" + lboxAudio.Items.Count.ToString();
            }
            files = myfiles.ToArray();
            paths = mypaths.ToArray();
            RtInfo.Text = "Ready.";
        }

        private void SPX2WAV(string pname, string fname)
        {
            // The cache is created on demand. CreateDirectory also creates any missing parent
            // folders.
            if (!Directory.Exists(decodeCacheFolder))
            {
                Directory.CreateDirectory(decodeCacheFolder);
            }
            // The extension is dropped and ".wav" added below, so "x\a.spx" decodes to
            // cache\a.wav. The cache is keyed by file name alone.
            string target = decodeCacheFolder + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(pname);
            // A WAV already in the cache is reused, so a file is decoded at most once per session.
            // The cache folder is deleted on close.
            if (!File.Exists(target + ".wav"))
            {
                // Both paths are quoted so that paths with spaces reach the decoder as single
                // arguments.
                string arguments = string.Format("\"{0}\" \"{1}\"", pname, target + ".wav");
                // The decoder is expected in a lib folder beside the application executable.
                string decoder = Application.StartupPath + Path.DirectorySeparatorChar + "lib" + Path.DirectorySeparatorChar + "speexdec.exe";
                // UseShellExecute must be false for the output redirection to work. CreateNoWindow
                // keeps the decoder's console hidden.
                ProcessStartInfo startInfo = new ProcessStartInfo(decoder, arguments)
                {
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                };
                using Process process = new Process { StartInfo = startInfo };
                process.Start();
                // Both redirected streams are drained asynchronously so the decoder cannot stall
                // on a full pipe while WaitForExit waits.
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
                // Blocks the calling UI thread until the decoder exits, so decoding has finished
                // before the caller stores the cache path.
                process.WaitForExit();
            }
        }

        /// <summary>
        /// Reads playState from the control itself rather than from the event argument.
        /// </summary>
        private void axWindowsMediaPlayerAudio_PlayStateChange(object sender, AxWMPLib._WMPOCXEvents_PlayStateChangeEvent e)
        {
            // BtPlay, BtPause and BtPlayDisabled share one location and one click handler, so
            // exactly one of them is made visible.
            switch (axWindowsMediaPlayerAudio.playState)
            {
                case WMPLib.WMPPlayState.wmppsTransitioning:
                    BtPlayDisabled.Visible = true;
                    BtPlay.Visible = BtPause.Visible = false;
                    break;
                case WMPLib.WMPPlayState.wmppsPlaying:
                    // Runs on every entry to Playing, including resume after a pause.
                    SetTimer();
                    BtPause.Visible = true;
                    BtPlay.Visible = BtPlayDisabled.Visible = false;
                    break;
                case WMPLib.WMPPlayState.wmppsPaused:
                    // Stopping the timer freezes the slider and the time label at the paused
                    // position.
                    playTimer.Stop();
                    BtPlay.Visible = true;
                    BtPause.Visible = BtPlayDisabled.Visible = false;
                    break;
                // Covers every other state, such as stopped, buffering or media ended. The
                // disabled image still routes clicks to BtPlay_Click.
                default:
                    BtPlayDisabled.Visible = true;
                    BtPlay.Visible = BtPause.Visible = false;
                    break;
            }
        }

        /// <summary>
        /// Characters are copied as they are, so "ab12" gives "ab:12".
        /// </summary>
        private string DateString2Time(string str)
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < str.Length; i++)
            {
                // Inserts a colon before every second character after the first pair. "1430" gives
                // "14:30" and an odd length gives "14:30:5".
                if (i % 2 == 0 && i > 0)
                    builder.Append(':');
                builder.Append(str[i]);
            }
            return builder.ToString();
        }

        /// <summary>
        /// "mm" is the minutes component only, so 3725 seconds (1 h 2 min 5 s) shows as "02:05".
        /// </summary>
        private string secMin(decimal secs)
        {
            // Truncates to whole seconds before formatting. 75.9 gives "01:15".
            TimeSpan time = TimeSpan.FromSeconds((int)secs);
            return time.ToString("mm\\:ss");
        }

        /// <summary>
        /// Runs on each tick of the Windows Forms timer, which raises Tick on the UI thread, so
        /// controls can be updated directly.
        /// </summary>
        private void TimerEventProcessor(object myObject, EventArgs myEventArgs)
        {
            decimal position = (decimal)axWindowsMediaPlayerAudio.Ctlcontrols.currentPosition;
            decimal duration = (decimal)axWindowsMediaPlayerAudio.currentMedia.duration;
            // A zero duration is treated as 1 to avoid dividing by zero. The slider then reads 100
            // times the position.
            if (duration == 0)
            {
                duration = 1;
            }
            // Maps position onto the 0–100 slider scale. 30 s of 120 s gives 25.
            decimal percent = 100m / duration * position;
            // The slider range is 0 to 100, set in InitializeComponent.
            PlaybackSlider.Value = percent;
            // For example, position 75.9 and duration 120 give "01:15/02:00".
            LblDuration.Text = secMin(position) + "/" + secMin(duration);
        }

        private void SetTimer()
        {
            // Removing before adding keeps exactly one handler attached, even though every Playing
            // state calls this again. Removing a handler that is not attached does nothing.
            playTimer.Tick -= TimerEventProcessor;
            playTimer.Tick += TimerEventProcessor;
            // One tick per second.
            playTimer.Interval = 1000;
            playTimer.Start();
        }

        /// <summary>
        /// Shared by the play, pause and disabled play images, so one click handler serves
        /// whichever image is visible.
        /// </summary>
        private void BtPlay_Click(object sender, EventArgs e)
        {
            // With nothing selected, the first press selects item 0 and playback starts through
            // SelectedIndexChanged. After that the button toggles between pause and play.
            if (lboxAudio.SelectedIndex == -1)
            {
                // On an empty list the click does nothing.
                if (lboxAudio.Items.Count > 0)
                    lboxAudio.SelectedIndex = 0;
            }
            else if (axWindowsMediaPlayerAudio.playState == WMPLib.WMPPlayState.wmppsPlaying)
            {
                axWindowsMediaPlayerAudio.Ctlcontrols.pause();
            }
            else
            {
                // Any state other than Playing, such as paused or stopped, calls play.
                axWindowsMediaPlayerAudio.Ctlcontrols.play();
            }
        }

        private void BtMute_Click(object sender, EventArgs e)
        {
            // Mutes by setting the level to 0, so the volume slider and its label keep their old
            // values.
            axWindowsMediaPlayerAudio.settings.volume = 0;
            BtUnmute.Visible = true;
            BtMute.Visible = false;
        }

        private void BtUnmute_Click(object sender, EventArgs e)
        {
            // Unmute restores a fixed level of 50, not the slider position.
            axWindowsMediaPlayerAudio.settings.volume = 50;
            BtMute.Visible = true;
            BtUnmute.Visible = false;
        }

        private void VolumeSlider_Scroll(object sender, ScrollEventArgs e)
        {
            // The slider range is 0 to 100, set in InitializeComponent, and that value is passed
            // straight to the player volume.
            int volume = (int)VolumeSlider.Value;
            axWindowsMediaPlayerAudio.settings.volume = volume;
            LblVolume.Text = volume.ToString();
        }

        private void PlaybackSlider_MouseClick(object sender, MouseEventArgs e)
        {
            // Uses the value the slider holds when MouseClick fires.
            decimal percent = PlaybackSlider.Value;
            decimal duration = (decimal)axWindowsMediaPlayerAudio.currentMedia.duration;
            // The inverse of the tick mapping: 25 on a 120 s file seeks to 30 s. The seek happens
            // when the click completes.
            decimal position = duration / 100m * percent;
            axWindowsMediaPlayerAudio.Ctlcontrols.currentPosition = (double)position;
        }

        private void BtNext_Click(object sender, EventArgs e)
        {
            // An unselected list has index -1, so Next goes to item 0. After the last item it
            // wraps to the first.
            if (lboxAudio.SelectedIndex < lboxAudio.Items.Count - 1)
            {
                // Changing SelectedIndex raises SelectedIndexChanged, which plays the new item, so
                // Next and Prev need no direct play call.
                lboxAudio.SelectedIndex++;
            }
            else if (lboxAudio.Items.Count > 0)
            {
                lboxAudio.SelectedIndex = 0;
            }
        }

        private void BtPrev_Click(object sender, EventArgs e)
        {
            // With nothing selected the index is -1, so the else branch picks the last item; three
            // items go to index 2.
            if (lboxAudio.SelectedIndex > 0)
            {
                lboxAudio.SelectedIndex--;
            }
            else
            {
                // From the first item it wraps to the last. An empty list gets -1.
                lboxAudio.SelectedIndex = lboxAudio.Items.Count - 1;
            }
        }

        private void WinHead_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Set only for the left button, so other buttons never start a drag.
                draggable = true;
                // Stores the cursor offset from the form's top-left corner. MouseMove keeps that
                // offset so the borderless form follows the cursor.
                startPoint = new Point(Cursor.Position.X - Form.ActiveForm.Location.X, Cursor.Position.Y - Form.ActiveForm.Location.Y);
            }
        }

        private void WinHead_MouseUp(object sender, MouseEventArgs e)
        {
            // Any button release ends the drag.
            draggable = false;
        }

        private void WinHead_MouseMove(object sender, MouseEventArgs e)
        {
            if (draggable)
            {
                // New corner = cursor minus the stored offset. An offset of (40,10) with the
                // cursor at (500,300) puts the corner at (460,290).
                Form.ActiveForm.Location = new Point(Cursor.Position.X - startPoint.X, Cursor.Position.Y - startPoint.Y);
            }
        }

        private void Playback_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                // Skips the delete when nothing was ever decoded.
                if (Directory.Exists(decodeCacheFolder))
                {
                    // Removes the per-user decode cache. Failures are ignored so closing is never
                    // blocked.
                    Directory.Delete(decodeCacheFolder, true);
                }
            }
            catch
            {
            }
        }

        private void NorriMex_Paint(object sender, PaintEventArgs e)
        {
            // Width and height are reduced by one because DrawRectangle draws the right and bottom
            // edges at x+width and y+height.
            Rectangle border = new Rectangle(0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
            // Drawn on each Paint because the borderless window has no frame of its own.
            e.Graphics.DrawRectangle(Pens.MidnightBlue, border);
        }

        /// <summary>
        /// Disposes the components container, which holds the tooltip, then the form and its
        /// controls through the base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates, places and wires every control used above. The play, pause and disabled play
        /// images are stacked at one spot, with only the disabled image visible at first. Mute and
        /// unmute share another spot. The progress slider starts disabled, and the volume slider
        /// starts at 50 to match its label. The logo label forwards mouse events to the header drag
        /// handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NorriMex));
            this.RtInfo = new System.Windows.Forms.RichTextBox();
            this.WinHead = new System.Windows.Forms.Panel();
            this.ImgLogo = new System.Windows.Forms.PictureBox();
            this.btClose = new System.Windows.Forms.PictureBox();
            this.lblLogo = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.BtNext = new System.Windows.Forms.PictureBox();
            this.BtPrev = new System.Windows.Forms.PictureBox();
            this.BtUnmute = new System.Windows.Forms.PictureBox();
            this.BtMute = new System.Windows.Forms.PictureBox();
            this.VolumeSlider = new ColorSlider.ColorSlider();
            this.BtPlayDisabled = new System.Windows.Forms.PictureBox();
            this.BtPause = new System.Windows.Forms.PictureBox();
            this.BtPlay = new System.Windows.Forms.PictureBox();
            this.LblVolume = new System.Windows.Forms.Label();
            this.LblDuration = new System.Windows.Forms.Label();
            this.BgControls = new System.Windows.Forms.Panel();
            this.PlaybackSlider = new ColorSlider.ColorSlider();
            this.lblFooter = new System.Windows.Forms.Label();
            this.btSelectAudio = new System.Windows.Forms.Button();
            this.lboxAudio = new System.Windows.Forms.ListBox();
            this.axWindowsMediaPlayerAudio = new AxWMPLib.AxWindowsMediaPlayer();
            this.WinHead.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ImgLogo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btClose)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.BtNext)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.BtPrev)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.BtUnmute)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.BtMute)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.BtPlayDisabled)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.BtPause)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.BtPlay)).BeginInit();
            this.BgControls.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.axWindowsMediaPlayerAudio)).BeginInit();
            this.SuspendLayout();
            // 
            // RtInfo
            // 
            this.RtInfo.BackColor = System.Drawing.SystemColors.Control;
            this.RtInfo.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.RtInfo.Location = new System.Drawing.Point(15, 304);
            this.RtInfo.Name = "RtInfo";
            this.RtInfo.Size = new System.Drawing.Size(327, 87);
            this.RtInfo.TabIndex = 14;
            this.RtInfo.Text = "";
            // 
            // WinHead
            // 
            this.WinHead.BackColor = System.Drawing.Color.MidnightBlue;
            this.WinHead.Controls.Add(this.ImgLogo);
            this.WinHead.Controls.Add(this.btClose);
            this.WinHead.Controls.Add(this.lblLogo);
            this.WinHead.Dock = System.Windows.Forms.DockStyle.Top;
            this.WinHead.Location = new System.Drawing.Point(0, 0);
            this.WinHead.Name = "WinHead";
            this.WinHead.Size = new System.Drawing.Size(707, 33);
            this.WinHead.TabIndex = 0;
            this.WinHead.MouseDown += new System.Windows.Forms.MouseEventHandler(this.WinHead_MouseDown);
            this.WinHead.MouseMove += new System.Windows.Forms.MouseEventHandler(this.WinHead_MouseMove);
            this.WinHead.MouseUp += new System.Windows.Forms.MouseEventHandler(this.WinHead_MouseUp);
            // 
            // ImgLogo
            // 
            this.ImgLogo.BackColor = System.Drawing.Color.Transparent;
            this.ImgLogo.Cursor = System.Windows.Forms.Cursors.Hand;
            this.ImgLogo.Image = ((System.Drawing.Image)(resources.GetObject("ImgLogo.Image")));
            this.ImgLogo.Location = new System.Drawing.Point(15, 6);
            this.ImgLogo.Name = "ImgLogo";
            this.ImgLogo.Size = new System.Drawing.Size(20, 22);
            this.ImgLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.ImgLogo.TabIndex = 2;
            this.ImgLogo.TabStop = false;
            this.ImgLogo.Click += new System.EventHandler(this.ImgLogo_Click);
            // 
            // btClose
            // 
            this.btClose.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btClose.Image = ((System.Drawing.Image)(resources.GetObject("btClose.Image")));
            this.btClose.Location = new System.Drawing.Point(673, 6);
            this.btClose.Name = "btClose";
            this.btClose.Size = new System.Drawing.Size(22, 22);
            this.btClose.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.btClose.TabIndex = 1;
            this.btClose.TabStop = false;
            this.toolTip.SetToolTip(this.btClose, "Close");
            this.btClose.Click += new System.EventHandler(this.btClose_Click);
            // 
            // lblLogo
            // 
            this.lblLogo.AutoSize = true;
            this.lblLogo.Font = new System.Drawing.Font("Adobe Gothic Std B", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.lblLogo.ForeColor = System.Drawing.Color.White;
            this.lblLogo.Location = new System.Drawing.Point(39, 9);
            this.lblLogo.Name = "lblLogo";
            this.lblLogo.Size = new System.Drawing.Size(72, 16);
            this.lblLogo.TabIndex = 0;
            this.lblLogo.Text = "- AV Player";
            this.lblLogo.MouseDown += new System.Windows.Forms.MouseEventHandler(this.WinHead_MouseDown);
            this.lblLogo.MouseMove += new System.Windows.Forms.MouseEventHandler(this.WinHead_MouseMove);
            this.lblLogo.MouseUp += new System.Windows.Forms.MouseEventHandler(this.WinHead_MouseUp);
            // 
            // BtNext
            // 
            this.BtNext.Cursor = System.Windows.Forms.Cursors.Hand;
            this.BtNext.Image = ((System.Drawing.Image)(resources.GetObject("BtNext.Image")));
            this.BtNext.Location = new System.Drawing.Point(294, 42);
            this.BtNext.Name = "BtNext";
            this.BtNext.Size = new System.Drawing.Size(18, 18);
            this.BtNext.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.BtNext.TabIndex = 13;
            this.BtNext.TabStop = false;
            this.toolTip.SetToolTip(this.BtNext, "Play Next File");
            this.BtNext.Click += new System.EventHandler(this.BtNext_Click);
            // 
            // BtPrev
            // 
            this.BtPrev.Cursor = System.Windows.Forms.Cursors.Hand;
            this.BtPrev.Image = ((System.Drawing.Image)(resources.GetObject("BtPrev.Image")));
            this.BtPrev.Location = new System.Drawing.Point(270, 42);
            this.BtPrev.Name = "BtPrev";
            this.BtPrev.Size = new System.Drawing.Size(18, 18);
            this.BtPrev.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.BtPrev.TabIndex = 14;
            this.BtPrev.TabStop = false;
            this.toolTip.SetToolTip(this.BtPrev, "Play Previous File");
            this.BtPrev.Click += new System.EventHandler(this.BtPrev_Click);
            // 
            // BtUnmute
            // 
            this.BtUnmute.BackColor = System.Drawing.Color.Transparent;
            this.BtUnmute.Cursor = System.Windows.Forms.Cursors.Hand;
            this.BtUnmute.Image = ((System.Drawing.Image)(resources.GetObject("BtUnmute.Image")));
            this.BtUnmute.Location = new System.Drawing.Point(44, 42);
            this.BtUnmute.Name = "BtUnmute";
            this.BtUnmute.Size = new System.Drawing.Size(18, 18);
            this.BtUnmute.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.BtUnmute.TabIndex = 11;
            this.BtUnmute.TabStop = false;
            this.toolTip.SetToolTip(this.BtUnmute, "Unmute");
            this.BtUnmute.Visible = false;
            this.BtUnmute.Click += new System.EventHandler(this.BtUnmute_Click);
            // 
            // BtMute
            // 
            this.BtMute.BackColor = System.Drawing.Color.Transparent;
            this.BtMute.Cursor = System.Windows.Forms.Cursors.Hand;
            this.BtMute.Image = ((System.Drawing.Image)(resources.GetObject("BtMute.Image")));
            this.BtMute.Location = new System.Drawing.Point(44, 42);
            this.BtMute.Name = "BtMute";
            this.BtMute.Size = new System.Drawing.Size(18, 18);
            this.BtMute.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.BtMute.TabIndex = 10;
            this.BtMute.TabStop = false;
            this.toolTip.SetToolTip(this.BtMute, "Mute");
            this.BtMute.Click += new System.EventHandler(this.BtMute_Click);
            // 
            // VolumeSlider
            // 
            this.VolumeSlider.BackColor = System.Drawing.Color.LightGray;
            this.VolumeSlider.BarInnerColor = System.Drawing.Color.LightSlateGray;
            this.VolumeSlider.BarPenColorBottom = System.Drawing.Color.LightSteelBlue;
            this.VolumeSlider.BarPenColorTop = System.Drawing.Color.LightSteelBlue;
            this.VolumeSlider.BorderRoundRectSize = new System.Drawing.Size(8, 8);
            this.VolumeSlider.Cursor = System.Windows.Forms.Cursors.Hand;
            this.VolumeSlider.ElapsedInnerColor = System.Drawing.Color.MidnightBlue;
            this.VolumeSlider.ElapsedPenColorBottom = System.Drawing.Color.MidnightBlue;
            this.VolumeSlider.ElapsedPenColorTop = System.Drawing.Color.RoyalBlue;
            this.VolumeSlider.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F);
            this.VolumeSlider.ForeColor = System.Drawing.Color.Transparent;
            this.VolumeSlider.LargeChange = new decimal(new int[] { 5, 0, 0, 0 });
            this.VolumeSlider.Location = new System.Drawing.Point(68, 36);
            this.VolumeSlider.Maximum = new decimal(new int[] { 100, 0, 0, 0 });
            this.VolumeSlider.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            this.VolumeSlider.Name = "VolumeSlider";
            this.VolumeSlider.ScaleDivisions = new decimal(new int[] { 10, 0, 0, 0 });
            this.VolumeSlider.ScaleSubDivisions = new decimal(new int[] { 5, 0, 0, 0 });
            this.VolumeSlider.ShowDivisionsText = true;
            this.VolumeSlider.ShowSmallScale = false;
            this.VolumeSlider.Size = new System.Drawing.Size(99, 30);
            this.VolumeSlider.SmallChange = new decimal(new int[] { 1, 0, 0, 0 });
            this.VolumeSlider.TabIndex = 9;
            this.VolumeSlider.Text = "volume";
            this.VolumeSlider.ThumbInnerColor = System.Drawing.Color.MidnightBlue;
            this.VolumeSlider.ThumbOuterColor = System.Drawing.Color.RoyalBlue;
            this.VolumeSlider.ThumbPenColor = System.Drawing.Color.MidnightBlue;
            this.VolumeSlider.ThumbRoundRectSize = new System.Drawing.Size(8, 8);
            this.VolumeSlider.ThumbSize = new System.Drawing.Size(8, 8);
            this.VolumeSlider.TickAdd = 0F;
            this.VolumeSlider.TickColor = System.Drawing.Color.Transparent;
            this.VolumeSlider.TickDivide = 0F;
            this.toolTip.SetToolTip(this.VolumeSlider, "Adjust Volume");
            this.VolumeSlider.Value = new decimal(new int[] { 50, 0, 0, 0 });
            this.VolumeSlider.Scroll += new System.Windows.Forms.ScrollEventHandler(this.VolumeSlider_Scroll);
            // 
            // BtPlayDisabled
            // 
            this.BtPlayDisabled.BackColor = System.Drawing.Color.Transparent;
            this.BtPlayDisabled.Cursor = System.Windows.Forms.Cursors.Hand;
            this.BtPlayDisabled.Image = ((System.Drawing.Image)(resources.GetObject("BtPlayDisabled.Image")));
            this.BtPlayDisabled.Location = new System.Drawing.Point(9, 36);
            this.BtPlayDisabled.Name = "BtPlayDisabled";
            this.BtPlayDisabled.Size = new System.Drawing.Size(29, 30);
            this.BtPlayDisabled.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.BtPlayDisabled.TabIndex = 7;
            this.BtPlayDisabled.TabStop = false;
            this.toolTip.SetToolTip(this.BtPlayDisabled, "Play...");
            this.BtPlayDisabled.Click += new System.EventHandler(this.BtPlay_Click);
            // 
            // BtPause
            // 
            this.BtPause.BackColor = System.Drawing.Color.Transparent;
            this.BtPause.Cursor = System.Windows.Forms.Cursors.Hand;
            this.BtPause.Image = ((System.Drawing.Image)(resources.GetObject("BtPause.Image")));
            this.BtPause.Location = new System.Drawing.Point(9, 36);
            this.BtPause.Name = "BtPause";
            this.BtPause.Size = new System.Drawing.Size(30, 30);
            this.BtPause.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.BtPause.TabIndex = 6;
            this.BtPause.TabStop = false;
            this.toolTip.SetToolTip(this.BtPause, "Pause");
            this.BtPause.Visible = false;
            this.BtPause.Click += new System.EventHandler(this.BtPlay_Click);
            // 
            // BtPlay
            // 
            this.BtPlay.BackColor = System.Drawing.Color.Transparent;
            this.BtPlay.Cursor = System.Windows.Forms.Cursors.Hand;
            this.BtPlay.Image = ((System.Drawing.Image)(resources.GetObject("BtPlay.Image")));
            this.BtPlay.Location = new System.Drawing.Point(9, 36);
            this.BtPlay.Name = "BtPlay";
            this.BtPlay.Size = new System.Drawing.Size(30, 30);
            this.BtPlay.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.BtPlay.TabIndex = 5;
            this.BtPlay.TabStop = false;
            this.toolTip.SetToolTip(this.BtPlay, "Play");
            this.BtPlay.Visible = false;
            this.BtPlay.Click += new System.EventHandler(this.BtPlay_Click);
            // 
            // LblVolume
            // 
            this.LblVolume.AutoSize = true;
            this.LblVolume.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.LblVolume.Location = new System.Drawing.Point(171, 45);
            this.LblVolume.Name = "LblVolume";
            this.LblVolume.Size = new System.Drawing.Size(19, 13);
            this.LblVolume.TabIndex = 12;
            this.LblVolume.Text = "50";
            // 
            // LblDuration
            // 
            this.LblDuration.AutoSize = true;
            this.LblDuration.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.LblDuration.Location = new System.Drawing.Point(255, 13);
            this.LblDuration.Name = "LblDuration";
            this.LblDuration.Size = new System.Drawing.Size(66, 13);
            this.LblDuration.TabIndex = 15;
            this.LblDuration.Text = "00:00/00:00";
            // 
            // BgControls
            // 
            this.BgControls.BackColor = System.Drawing.Color.LightGray;
            this.BgControls.Controls.Add(this.LblDuration);
            this.BgControls.Controls.Add(this.BtPrev);
            this.BgControls.Controls.Add(this.BtNext);
            this.BgControls.Controls.Add(this.LblVolume);
            this.BgControls.Controls.Add(this.BtPlay);
            this.BgControls.Controls.Add(this.VolumeSlider);
            this.BgControls.Controls.Add(this.BtMute);
            this.BgControls.Controls.Add(this.BtUnmute);
            this.BgControls.Controls.Add(this.BtPause);
            this.BgControls.Controls.Add(this.BtPlayDisabled);
            this.BgControls.Location = new System.Drawing.Point(15, 227);
            this.BgControls.Name = "BgControls";
            this.BgControls.Size = new System.Drawing.Size(327, 71);
            this.BgControls.TabIndex = 12;
            // 
            // PlaybackSlider
            // 
            this.PlaybackSlider.BackColor = System.Drawing.Color.LightGray;
            this.PlaybackSlider.BarInnerColor = System.Drawing.Color.LightSlateGray;
            this.PlaybackSlider.BarPenColorBottom = System.Drawing.Color.LightSteelBlue;
            this.PlaybackSlider.BarPenColorTop = System.Drawing.Color.LightSteelBlue;
            this.PlaybackSlider.BorderRoundRectSize = new System.Drawing.Size(8, 8);
            this.PlaybackSlider.Cursor = System.Windows.Forms.Cursors.Hand;
            this.PlaybackSlider.ElapsedInnerColor = System.Drawing.Color.MidnightBlue;
            this.PlaybackSlider.ElapsedPenColorBottom = System.Drawing.Color.MidnightBlue;
            this.PlaybackSlider.ElapsedPenColorTop = System.Drawing.Color.RoyalBlue;
            this.PlaybackSlider.Enabled = false;
            this.PlaybackSlider.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F);
            this.PlaybackSlider.ForeColor = System.Drawing.Color.Transparent;
            this.PlaybackSlider.LargeChange = new decimal(new int[] { 1, 0, 0, 0 });
            this.PlaybackSlider.Location = new System.Drawing.Point(24, 231);
            this.PlaybackSlider.Maximum = new decimal(new int[] { 100, 0, 0, 0 });
            this.PlaybackSlider.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            this.PlaybackSlider.Name = "PlaybackSlider";
            this.PlaybackSlider.ScaleDivisions = new decimal(new int[] { 1, 0, 0, 0 });
            this.PlaybackSlider.ScaleSubDivisions = new decimal(new int[] { 5, 0, 0, 65536 });
            this.PlaybackSlider.ShowDivisionsText = true;
            this.PlaybackSlider.ShowSmallScale = false;
            this.PlaybackSlider.Size = new System.Drawing.Size(240, 30);
            this.PlaybackSlider.SmallChange = new decimal(new int[] { 1, 0, 0, 65536 });
            this.PlaybackSlider.TabIndex = 8;
            this.PlaybackSlider.Text = "progress";
            this.PlaybackSlider.ThumbInnerColor = System.Drawing.Color.MidnightBlue;
            this.PlaybackSlider.ThumbOuterColor = System.Drawing.Color.RoyalBlue;
            this.PlaybackSlider.ThumbPenColor = System.Drawing.Color.MidnightBlue;
            this.PlaybackSlider.ThumbRoundRectSize = new System.Drawing.Size(8, 8);
            this.PlaybackSlider.ThumbSize = new System.Drawing.Size(16, 8);
            this.PlaybackSlider.TickAdd = 0F;
            this.PlaybackSlider.TickColor = System.Drawing.Color.Transparent;
            this.PlaybackSlider.TickDivide = 0F;
            this.PlaybackSlider.Value = new decimal(new int[] { 0, 0, 0, 0 });
            this.PlaybackSlider.MouseClick += new System.Windows.Forms.MouseEventHandler(this.PlaybackSlider_MouseClick);
            // 
            // lblFooter
            // 
            this.lblFooter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblFooter.AutoSize = true;
            this.lblFooter.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.lblFooter.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblFooter.Location = new System.Drawing.Point(453, 384);
            this.lblFooter.Name = "lblFooter";
            this.lblFooter.Size = new System.Drawing.Size(242, 13);
            this.lblFooter.TabIndex = 4;
            this.lblFooter.Text = "Copyright Harbor Telecom, LLC (v 0.0.0.0)";
            this.lblFooter.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // btSelectAudio
            // 
            this.btSelectAudio.BackColor = System.Drawing.Color.MidnightBlue;
            this.btSelectAudio.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btSelectAudio.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btSelectAudio.Font = new System.Drawing.Font("Adobe Gothic Std B", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.btSelectAudio.ForeColor = System.Drawing.Color.White;
            this.btSelectAudio.Location = new System.Drawing.Point(348, 333);
            this.btSelectAudio.Name = "btSelectAudio";
            this.btSelectAudio.Size = new System.Drawing.Size(347, 41);
            this.btSelectAudio.TabIndex = 2;
            this.btSelectAudio.Text = "Select Audio/Video Files...";
            this.btSelectAudio.UseVisualStyleBackColor = false;
            this.btSelectAudio.Click += new System.EventHandler(this.btSelectAudio_Click);
            // 
            // lboxAudio
            // 
            this.lboxAudio.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lboxAudio.FormattingEnabled = true;
            this.lboxAudio.Location = new System.Drawing.Point(348, 49);
            this.lboxAudio.Name = "lboxAudio";
            this.lboxAudio.Size = new System.Drawing.Size(347, 277);
            this.lboxAudio.TabIndex = 1;
            this.lboxAudio.SelectedIndexChanged += new System.EventHandler(this.lboxAudio_SelectedIndexChanged);
            // 
            // axWindowsMediaPlayerAudio
            // 
            this.axWindowsMediaPlayerAudio.Enabled = true;
            this.axWindowsMediaPlayerAudio.Location = new System.Drawing.Point(15, 49);
            this.axWindowsMediaPlayerAudio.Name = "axWindowsMediaPlayerAudio";
            this.axWindowsMediaPlayerAudio.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axWindowsMediaPlayerAudio.OcxState")));
            this.axWindowsMediaPlayerAudio.Size = new System.Drawing.Size(327, 176);
            this.axWindowsMediaPlayerAudio.TabIndex = 3;
            this.axWindowsMediaPlayerAudio.PlayStateChange += new AxWMPLib._WMPOCXEvents_PlayStateChangeEventHandler(this.axWindowsMediaPlayerAudio_PlayStateChange);
            // 
            // NorriMex
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(707, 409);
            this.Controls.Add(this.axWindowsMediaPlayerAudio);
            this.Controls.Add(this.RtInfo);
            this.Controls.Add(this.lblFooter);
            this.Controls.Add(this.btSelectAudio);
            this.Controls.Add(this.lboxAudio);
            this.Controls.Add(this.WinHead);
            this.Controls.Add(this.PlaybackSlider);
            this.Controls.Add(this.BgControls);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = Playback.Properties.Resources.AppICO;
            this.Name = "NorriMex";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "HT - AV Player";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Playback_FormClosed);
            this.Shown += new System.EventHandler(this.NorriMex_Shown);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.NorriMex_Paint);
            this.WinHead.ResumeLayout(false);
            this.WinHead.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ImgLogo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btClose)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.BtNext)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.BtPrev)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.BtUnmute)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.BtMute)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.BtPlayDisabled)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.BtPause)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.BtPlay)).EndInit();
            this.BgControls.ResumeLayout(false);
            this.BgControls.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.axWindowsMediaPlayerAudio)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
