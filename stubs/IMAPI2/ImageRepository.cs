// Stand-in for the IMAPI2 file-system image helpers (FileImage.ImageRepository, OpticalImage.ISOFormatter):
// the image is a real ISO 9660/Joliet image built with DiscUtils.Iso9660, handed out as a COM IStream.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using DiscUtils.Iso9660;
using IMAPI2.Interop;

namespace FileImage
{
    public class ImageRepository : IFileSystemImage
    {
        public delegate void CancelingHandler();
        public event DiscFormat2Data_EventsHandler Update;

        // image path -> source file (null for a folder)
        private readonly List<KeyValuePair<string, string>> entries = new List<KeyValuePair<string, string>>();
        private readonly Dictionary<string, string> folders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public string VolumeName { get; set; }
        public FsiFileSystems FileSystemsToCreate { get; set; }
        public object BootableImageFile { get; set; }
        public bool Cancel { get; private set; }
        public long SizeBeforeFormatting { get; private set; }
        public long ActualSize { get; private set; }
        public List<string> Items => entries.ConvertAll(e => e.Key);

        /// <summary>
        /// An empty body here, so the media type sets nothing. IMAPI2's file-system image instead
        /// chooses default file systems and an image size for the media type given.
        /// </summary>
        public void ChooseImageDefaultsForMediaType(IMAPI_MEDIA_PHYSICAL_TYPE type) { }

        public void CancelOp() { Cancel = true; }

        /// <summary>Adds a folder named after dir at the image root.</summary>
        public void AddNewFolder(string dir)
        {
            string name = Path.GetFileName(dir.TrimEnd(Path.DirectorySeparatorChar));
            folders[Path.GetFullPath(dir).TrimEnd(Path.DirectorySeparatorChar)] = name;
            entries.Add(new KeyValuePair<string, string>(name, null));
        }

        /// <summary>Adds a file under the added folder that holds it, else at the image root.</summary>
        public void AddNewFile(string path)
        {
            string full = Path.GetFullPath(path);
            folders.TryGetValue(Path.GetDirectoryName(full), out string folder);
            string name = Path.GetFileName(full);
            entries.Add(new KeyValuePair<string, string>(folder == null ? name : folder + "\\" + name, full));
        }

        public void CalculateSizeBeforeFormatting()
        {
            SizeBeforeFormatting = 0;
            foreach (var e in entries)
                if (e.Value != null) SizeBeforeFormatting += new FileInfo(e.Value).Length;
        }

        /// <summary>Builds the ISO image of the entries; null when cancelled.</summary>
        public IFileSystemImageResult CreateResultImage()
        {
            // The image is always ISO 9660 with Joliet, and FileSystemsToCreate and
            // BootableImageFile are never read. IMAPI2 builds the file systems it is told to and
            // adds a boot image when one is set.
            var builder = new CDBuilder { UseJoliet = true, VolumeIdentifier = VolumeId(VolumeName) };
            ActualSize = 0;
            foreach (var e in entries)
            {
                if (Cancel) return null;
                if (e.Value == null) { builder.AddDirectory(e.Key); continue; }
                long size = new FileInfo(e.Value).Length;
                builder.AddFile(e.Key, e.Value);
                ActualSize += size;
                Update?.Invoke(e.Key, size);
            }
            return new ImageResult(builder.Build());
        }

        public void Reset()
        {
            entries.Clear();
            folders.Clear();
            Cancel = false;
            SizeBeforeFormatting = ActualSize = 0;
        }

        public static IStream LoadCOMStream(string path) => ComStream.Create(File.OpenRead(path));

        private static string VolumeId(string name)
        {
            var id = new System.Text.StringBuilder();
            foreach (char c in (name ?? "DISC").ToUpperInvariant())
                id.Append(char.IsLetterOrDigit(c) && c < 128 ? c : '_');
            return id.Length > 32 ? id.ToString(0, 32) : id.ToString();
        }

        private class ImageResult : IFileSystemImageResult
        {
            public ImageResult(Stream stream) { ImageStream = stream; }
            public Stream ImageStream { get; }
        }
    }

    [ComImport, Guid("0000000C-0000-0000-C000-000000000046")]
    internal class ComStreamObject { }

    /// <summary>A managed stream handed out as a real COM IStream, so Marshal.FinalReleaseComObject accepts it.</summary>
    public class ComStream : IStream
    {
        private readonly Stream stream;
        private ComStream(Stream stream) { this.stream = stream; }

        public static IStream Create(Stream stream)
        {
            IntPtr p = Marshal.GetComInterfaceForObject(new ComStream(stream), typeof(IStream));
            try { return (IStream)Marshal.GetTypedObjectForIUnknown(p, typeof(ComStreamObject)); }
            finally { Marshal.Release(p); }
        }

        /// <summary>Copies a COM stream to a stream; after each chunk keepGoing gets the bytes written so far and may stop the copy.</summary>
        public static void Copy(IStream source, Stream target, Func<long, bool> keepGoing)
        {
            byte[] buffer = new byte[1 << 17];
            IntPtr read = Marshal.AllocHGlobal(sizeof(int));
            try
            {
                long written = 0;
                do
                {
                    source.Read(buffer, buffer.Length, read);
                    int n = Marshal.ReadInt32(read);
                    if (n <= 0) break;
                    target.Write(buffer, 0, n);
                    written += n;
                } while (keepGoing(written));
            }
            finally
            {
                Marshal.FreeHGlobal(read);
            }
        }

        public void Read(byte[] pv, int cb, IntPtr pcbRead)
        {
            int total = 0, n;
            while (total < cb && (n = stream.Read(pv, total, cb - total)) > 0) total += n;
            if (pcbRead != IntPtr.Zero) Marshal.WriteInt32(pcbRead, total);
        }

        public void Write(byte[] pv, int cb, IntPtr pcbWritten)
        {
            stream.Write(pv, 0, cb);
            if (pcbWritten != IntPtr.Zero) Marshal.WriteInt32(pcbWritten, cb);
        }

        public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition)
        {
            long pos = stream.Seek(dlibMove, (SeekOrigin)dwOrigin);
            if (plibNewPosition != IntPtr.Zero) Marshal.WriteInt64(plibNewPosition, pos);
        }

        /// <summary>
        /// Only the type and size are filled in, and grfStatFlag is ignored. The IStream contract
        /// also returns the stream's name unless the flag asks for none.
        /// </summary>
        public void Stat(out System.Runtime.InteropServices.ComTypes.STATSTG pstatstg, int grfStatFlag)
        {
            pstatstg = new System.Runtime.InteropServices.ComTypes.STATSTG { type = 2, cbSize = stream.Length };
        }

        public void SetSize(long libNewSize) => stream.SetLength(libNewSize);
        public void Commit(int grfCommitFlags) => stream.Flush();
        public void Revert() { }
        public void Clone(out IStream ppstm) => throw new NotSupportedException();
        public void CopyTo(IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten) => throw new NotSupportedException();
        public void LockRegion(long libOffset, long cb, int dwLockType) { }
        public void UnlockRegion(long libOffset, long cb, int dwLockType) { }
    }
}

namespace OpticalImage
{
    /// <summary>Writes an image stream to an ISO file.</summary>
    public class ISOFormatter : IDiscFormat2Data, IDisposable
    {
        private readonly string isoPath;
        public ISOFormatter(string isoPath) { this.isoPath = isoPath; }
        public bool Cancel { get; private set; }
        public void CancelOp() { Cancel = true; }

        public IStream CreateImageStream(IFileSystemImageResult result) => FileImage.ComStream.Create(result.ImageStream);

        public void Write(IStream data)
        {
            using (FileStream iso = File.Create(isoPath))
                if (!Cancel)
                    FileImage.ComStream.Copy(data, iso, written => !Cancel);
        }

        public void Dispose() { }
    }
}
