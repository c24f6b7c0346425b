using System.Diagnostics;
using System.IO;

namespace CELog
{
    /// <summary>Sends the program's trace lines (CommonUtils.Logger) to its log file.</summary>
    public static class TraceLog
    {
        public static void Open(string logFile)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(logFile));
            Trace.Listeners.Add(new TextWriterTraceListener(new StreamWriter(logFile, true) { AutoFlush = true }));
            Trace.AutoFlush = true;
        }
    }
}
