using System.Drawing;

namespace CommonUtils
{
    // this static class contains variables that are to be
    //   able to be accessed by anyone anywhere. As such,
    //   the variables are accessed without instantiating
    //   a copy.

    public static class GlobalVariables
    {

        /// <summary>
        /// Values are FAIL, RETRY and DOWNLOADED in that order, so their underlying numbers are 0,
        /// 1 and 2.
        /// </summary>
        public enum callRecGroup { FAIL, RETRY, DOWNLOADED };

        /// <summary>
        /// Starts empty, so any path built from it before it is assigned is relative to the current
        /// directory.
        /// </summary>
        public static string workingFolder = string.Empty;

        // the following deals with colorizing rows by download state
        public static Color LISTED = Color.Black;
        /// <summary>
        /// Each state colour is a mutable static field, so a change made anywhere affects every
        /// later row.
        /// </summary>
        public static Color DOWNLOADING = Color.Blue;
        public static Color DOWNLOADED = Color.Green;
        public static Color SKIP = Color.Gray;
        public static Color RETRY = Color.Red;

        // the app name needs to be accessed by multiple routines
        private static string programName = string.Empty;
        public static string ProgramName
        {
            get
            {
                return programName;
            }

            set
            {
                programName = value;
            }
        }

        /// <summary>
        /// Used as the event-log source when writing a trace line fails, so it should be set before
        /// the first log call.
        /// </summary>
        private static string eventLogProgramName = string.Empty;
        public static string EventLogProgramName
        {
            get
            {
                return eventLogProgramName;
            }

            set
            {
                eventLogProgramName = value;
            }
        }

    }   // public static class GlobalVariables
}
