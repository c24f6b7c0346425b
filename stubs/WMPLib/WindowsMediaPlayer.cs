// Stand-in for the Windows Media Player ActiveX control (AxWMPLib.AxWindowsMediaPlayer and WMPLib):
// a renderer, so a plain stand-in that plays nothing aloud. Setting URL "plays" the file: the state
// goes to transitioning, then playing; pause and play switch it; currentPosition runs with time while
// playing; the duration is read from a WAV file's header (0 when it can't tell); the volume is kept.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace WMPLib
{
    /// <summary>
    /// Only five states are defined here. Windows Media Player's enumeration also has states such
    /// as buffering, media ended and ready.
    /// </summary>
    public enum WMPPlayState
    {
        wmppsUndefined = 0,
        wmppsStopped = 1,
        wmppsPaused = 2,
        wmppsPlaying = 3,
        wmppsTransitioning = 9,
    }

    public class WMPMedia
    {
        public double duration { get; internal set; }
    }

    public class WMPSettings
    {
        public int volume { get; set; } = 50;
    }

    public class WMPControls
    {
        private readonly AxWMPLib.AxWindowsMediaPlayer player;
        private readonly Stopwatch clock = new Stopwatch();
        private double start;

        internal WMPControls(AxWMPLib.AxWindowsMediaPlayer player) { this.player = player; }

        public double currentPosition
        {
            get
            {
                double position = start + clock.Elapsed.TotalSeconds;
                double length = player.currentMedia.duration;
                // At the end of the media the position stays at the duration and the state stays
                // playing. Windows Media Player instead moves to media ended and then stopped.
                return length > 0 ? Math.Min(position, length) : position;
            }
            set { start = value; if (clock.IsRunning) clock.Restart(); else clock.Reset(); }
        }

        public void play()
        {
            if (player.URL == string.Empty) return;
            clock.Start();
            player.SetState(WMPPlayState.wmppsPlaying);
        }

        public void pause()
        {
            if (player.playState != WMPPlayState.wmppsPlaying) return;
            start = currentPosition;
            clock.Reset();
            player.SetState(WMPPlayState.wmppsPaused);
        }
    }
}

namespace AxWMPLib
{
    public class _WMPOCXEvents_PlayStateChangeEvent
    {
        public int newState;
        public _WMPOCXEvents_PlayStateChangeEvent(int newState) { this.newState = newState; }
    }

    public delegate void _WMPOCXEvents_PlayStateChangeEventHandler(object sender, _WMPOCXEvents_PlayStateChangeEvent e);

    public class AxWindowsMediaPlayer : Control, ISupportInitialize
    {
        private string url = string.Empty;

        public AxWindowsMediaPlayer()
        {
            Ctlcontrols = new WMPLib.WMPControls(this);
        }

        public event _WMPOCXEvents_PlayStateChangeEventHandler PlayStateChange;

        public AxHost.State OcxState { get; set; }
        public WMPLib.WMPPlayState playState { get; private set; } = WMPLib.WMPPlayState.wmppsUndefined;
        public WMPLib.WMPControls Ctlcontrols { get; }
        public WMPLib.WMPMedia currentMedia { get; private set; } = new WMPLib.WMPMedia();
        public WMPLib.WMPSettings settings { get; } = new WMPLib.WMPSettings();

        public string URL
        {
            get { return url; }
            set
            {
                url = value ?? string.Empty;
                Ctlcontrols.pause();
                SetState(WMPLib.WMPPlayState.wmppsTransitioning);
                currentMedia = new WMPLib.WMPMedia { duration = WavSeconds(url) };
                Ctlcontrols.currentPosition = 0;
                Ctlcontrols.play();
            }
        }

        internal void SetState(WMPLib.WMPPlayState state)
        {
            playState = state;
            PlayStateChange?.Invoke(this, new _WMPOCXEvents_PlayStateChangeEvent((int)state));
        }

        /// <summary>The length of a PCM WAV file from its header; 0 when it can't tell.</summary>
        private static double WavSeconds(string path)
        {
            try
            {
                using (BinaryReader r = new BinaryReader(File.OpenRead(path)))
                {
                    if (new string(r.ReadChars(4)) != "RIFF") return 0;
                    r.ReadInt32();
                    if (new string(r.ReadChars(4)) != "WAVE") return 0;
                    int byteRate = 0;
                    while (r.BaseStream.Position + 8 <= r.BaseStream.Length)
                    {
                        string id = new string(r.ReadChars(4));
                        int size = r.ReadInt32();
                        if (id == "fmt ")
                        {
                            r.ReadBytes(8);
                            byteRate = r.ReadInt32();
                            r.ReadBytes(size - 12);
                        }
                        else if (id == "data")
                            return byteRate > 0 ? (double)size / byteRate : 0;
                        else
                            r.BaseStream.Seek(size + (size & 1), SeekOrigin.Current);
                    }
                }
            }
            catch (Exception)
            {
            }
            return 0;
        }

        public void BeginInit() { }
        public void EndInit() { }
    }
}
