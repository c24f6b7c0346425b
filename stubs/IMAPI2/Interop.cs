// Stand-in for IMAPI2, Windows' optical-disc COM API (IMAPI2.Interop): a plain replacement with
// the members Firecracker calls. The "recorder" is a folder named by FIRECRACKER_DRIVE; its disc is
// the file "disc" in that folder (see FileImage.BurnHelper).
using System.ComponentModel;
using System.Runtime.InteropServices.ComTypes;

namespace IMAPI2.Interop
{
    public enum IMAPI_MEDIA_PHYSICAL_TYPE
    {
        [Description("Unknown media type")] IMAPI_MEDIA_TYPE_UNKNOWN = 0,
        [Description("DVD+R")] IMAPI_MEDIA_TYPE_DVDPLUSR = 6,
    }

    public enum FsiFileSystems
    {
        FsiFileSystemNone = 0,
        FsiFileSystemISO9660 = 1,
        FsiFileSystemJoliet = 2,
        FsiFileSystemUDF = 4,
    }

    public delegate void DiscFormat2Data_EventsHandler(object sender, object progress);

    public interface IDiscRecorder2
    {
        string ActiveDiscRecorder { get; }
        void EjectMedia();
        void CloseTray();
    }

    public interface IFileSystemImageResult
    {
        System.IO.Stream ImageStream { get; }
    }

    public interface IFileSystemImage
    {
        IFileSystemImageResult CreateResultImage();
    }

    public interface IDiscFormat2Data
    {
        void Write(IStream data);
    }
}
