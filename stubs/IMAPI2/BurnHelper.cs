// Stand-in for the IMAPI2 burn helper (FileImage.BurnHelper) and its drive: a recorder is the
// folder named by the environment variable FIRECRACKER_DRIVE, and its disc is the file "disc" in it:
// no file = no disc, an empty file = a blank disc, anything else = a written disc.
// FIRECRACKER_DISC_SIZE (bytes, optional) makes the disc smaller than a DVD.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using IMAPI2.Interop;

namespace FileImage
{
    public class DiscRecorder : IDiscRecorder2
    {
        public DiscRecorder(string folder) { Folder = folder; }
        public string Folder { get; }
        public string DiscFile => Path.Combine(Folder, "disc");
        public string ActiveDiscRecorder => Folder;
        public void EjectMedia() { if (File.Exists(DiscFile)) File.Delete(DiscFile); }
        public void CloseTray() { }
    }

    public class BurnHelper
    {
        public const int SectorSize = 2048;
        private const long DvdSectors = 2295104;
        private readonly BackgroundWorker worker;

        public BurnHelper(BackgroundWorker worker) { this.worker = worker; }

        /// <summary>The recorders for the burner list: Key is the recorder, Value its text, starting with a drive letter.</summary>
        public static List<KeyValuePair<IDiscRecorder2, string>> RecordersInfo
        {
            get
            {
                var list = new List<KeyValuePair<IDiscRecorder2, string>>();
                string folder = Environment.GetEnvironmentVariable("FIRECRACKER_DRIVE");
                if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder))
                    list.Add(new KeyValuePair<IDiscRecorder2, string>(new DiscRecorder(folder), "D: [" + folder + "]"));
                return list;
            }
        }

        private static FileInfo Disc(IDiscRecorder2 recorder) =>
            recorder is DiscRecorder r && File.Exists(r.DiscFile) ? new FileInfo(r.DiscFile) : null;

        public static IMAPI_MEDIA_PHYSICAL_TYPE CurrentPhysicalMediaType(IDiscRecorder2 recorder) =>
            Disc(recorder) == null ? IMAPI_MEDIA_PHYSICAL_TYPE.IMAPI_MEDIA_TYPE_UNKNOWN : IMAPI_MEDIA_PHYSICAL_TYPE.IMAPI_MEDIA_TYPE_DVDPLUSR;

        public static bool IsMediaBlank(IDiscRecorder2 recorder) => Disc(recorder)?.Length == 0;

        public static bool CanWriteMedia(IDiscRecorder2 recorder) => Disc(recorder) != null;

        public static bool WriteProtectedMedia(IDiscRecorder2 recorder) => false;

        public static long TotalSectorsOnMedia(IDiscRecorder2 recorder)
        {
            if (Disc(recorder) == null) return 0;
            long.TryParse(Environment.GetEnvironmentVariable("FIRECRACKER_DISC_SIZE"), out long bytes);
            return bytes > 0 ? bytes / SectorSize : DvdSectors;
        }

        public static long FreeSectorsOnMedia(IDiscRecorder2 recorder) =>
            IsMediaBlank(recorder) ? TotalSectorsOnMedia(recorder) : 0;

        public static string GetMediaStateDescription(IDiscRecorder2 recorder)
        {
            FileInfo disc = Disc(recorder);
            if (disc == null) return "No disc in the drive";
            return disc.Length == 0 ? "Blank disc" : "Disc is written and closed";
        }

        /// <summary>Writes the image onto the recorder's disc, reporting percentages, 99 while closing and 100 when closed.</summary>
        public int WriteStream(IStream image, string recorderId, string clientName, bool forceMediaToBeClosed, int speed, bool closeMedia, bool cav)
        {
            var recorder = new DiscRecorder(recorderId);
            if (!CanWriteMedia(recorder)) throw iErrors.Raise(iErrors.E_NO_MEDIA);
            if (!IsMediaBlank(recorder)) throw iErrors.Raise(iErrors.E_NOT_BLANK);
            image.Stat(out System.Runtime.InteropServices.ComTypes.STATSTG stat, 1);
            if (stat.cbSize > TotalSectorsOnMedia(recorder) * SectorSize) throw iErrors.Raise(iErrors.E_TOO_LARGE);

            int lastPct = -1;
            using (FileStream disc = File.OpenWrite(recorder.DiscFile))
                ComStream.Copy(image, disc, written =>
                {
                    int pct = stat.cbSize > 0 ? (int)(written * 98 / stat.cbSize) : 98;
                    if (pct != lastPct)
                    {
                        worker.ReportProgress(pct, string.Format("Writing: {0}% ({1:#,0} of {2:#,0} bytes)", pct, written, stat.cbSize));
                        lastPct = pct;
                    }
                    if (worker.CancellationPending) throw iErrors.Raise(iErrors.E_CANCELLED);
                    return true;
                });
            worker.ReportProgress(99, "Closing disc...");
            worker.ReportProgress(100, "Disc closed.");
            return 0;
        }

        /// <summary>Erases the recorder's disc, leaving it blank.</summary>
        public void FormatMedia(string recorderId, string clientName, bool quick, bool eject)
        {
            var recorder = new DiscRecorder(recorderId);
            if (!CanWriteMedia(recorder)) throw iErrors.Raise(iErrors.E_NO_MEDIA);
            worker.ReportProgress(50, "Erasing...");
            File.WriteAllBytes(recorder.DiscFile, new byte[0]);
            worker.ReportProgress(100, "Erased.");
            if (eject) recorder.EjectMedia();
        }
    }

    public static class MediaTypeExtensions
    {
        public static string GetDescription(this IMAPI_MEDIA_PHYSICAL_TYPE type)
        {
            var field = typeof(IMAPI_MEDIA_PHYSICAL_TYPE).GetField(type.ToString());
            var attr = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return attr?.Description ?? type.ToString();
        }
    }

    /// <summary>Texts for the error codes this stand-in raises.</summary>
    public static class iErrors
    {
        public const int E_CANCELLED = unchecked((int)0xC0AA0002);
        public const int E_NO_MEDIA = unchecked((int)0xC0AA0202);
        public const int E_NOT_BLANK = unchecked((int)0xC0AA0403);
        public const int E_TOO_LARGE = unchecked((int)0xC0AA0404);

        private static readonly Dictionary<int, string> texts = new Dictionary<int, string>
        {
            { E_CANCELLED, "The request was cancelled." },
            { E_NO_MEDIA, "There is no disc in the drive." },
            { E_NOT_BLANK, "The disc is not blank." },
            { E_TOO_LARGE, "The data does not fit on the disc." },
        };

        public static COMException Raise(int code) => new COMException(string.Format("IMAPI error 0x{0:X8}", code), code);

        /// <summary>The text for the first known code in the message; empty when it holds none.</summary>
        public static string decodeError(string message)
        {
            foreach (var entry in texts)
                if (message != null && message.IndexOf(entry.Key.ToString("X8"), StringComparison.OrdinalIgnoreCase) >= 0)
                    return entry.Value;
            return string.Empty;
        }
    }

    public enum VolumeFlags { Media = 1 }
    public enum DeviceType { Volume = 2 }
    public enum DeviceEventBroadcast { DeviceArrival, DeviceRemoveComplete }

    /// <summary>Plain: this machine raises no drive events.</summary>
    public class DeviceMonitor : IDisposable
    {
        public delegate void DeviceEventHandler(IList<char> drives, DeviceEventBroadcast eventType);
        public event DeviceEventHandler DeviceAction;
        public DeviceMonitor(object owner, VolumeFlags flags, DeviceType type, IList<char> drives) { Drives = drives; }
        public IList<char> Drives { get; set; }
        public void Dispose() { }
    }
}
