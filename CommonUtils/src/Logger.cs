using System;
using System.Diagnostics;


namespace CommonUtils
{
    public class Logger
    {
        // the log() method writes a line naming the object and method
        //   that did the logging
        public static void log(string level, string obj, string method, string msg)
        {
            string line = string.Empty;

            try
            {
                // first, create message with datetime stamp
                if (level == string.Empty)
                {
                    // An empty prefix becomes two spaces so the columns after it stay aligned.
                    level = "  ";
                }
                else
                {
                    level += ":";
                }
                // Example with level "ERR": "2024-01-05 09:30:00 ERR: 4120 Downloader.Start begun".
                line = string.Format("{0} {1} {2} {3}.{4} {5}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), level,
                    Process.GetCurrentProcess().Id, obj, method, msg);

                // now write it to each trace listener
                foreach (TraceListener tl in Trace.Listeners)
                {
                    tl.WriteLine(line);
                }
            }
            catch(Exception exc)
            {
                // line stays empty if formatting itself failed, so the entry then shows only the
                // exception.
                EventLog.WriteEntry(GlobalVariables.EventLogProgramName,
                        string.Format("Error writing {0} to log. problem: {1}", line, exc.ToString()));
            }
        }

        // this is simply the log call without the first parameter
        public static void log(string obj, string method, string msg) => log(string.Empty, obj, method, msg);


        public static void close()
        {
            Trace.Flush();
            Trace.Close();
        }


        /// <summary>
        /// Runs on each collected Logger instance, so any instance that is finalized closes the
        /// shared trace listeners for the whole process.
        /// </summary>
        ~Logger()
        {
            Trace.TraceInformation("Close");
            close();
        }
    }
}
