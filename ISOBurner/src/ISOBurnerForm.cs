/*
 * Runs a Windows Forms tool that downloads a manifest of call records, sorts them into records it
 * can fetch and records it skips, and builds each disc's files into a UDF image for burning
 * through the IMAPI2 interop. Form1_Load parses the comma-separated start argument, creates a
 * working folder and a log under TEMP, reads config.xml and downloads the manifest, which
 * processManifest turns into rows of callRecs or skippedRecs. For each disc, buildISOFile stages
 * recordings, a playlist, player files, a CSV and an index page in a numbered subfolder and
 * registers them with the shared _repository. CreateFileImage then writes the image, and
 * InvokeBurner starts a background burn worker with the selected device and speed options. The
 * Stop event links cancellation to whichever repository and formatter are active, and closing the
 * form fires it, kills Playback processes and deletes the working folder.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using IMAPI2.Interop;
using OpticalImage;
using FileImage;
using System.Xml;
using System.Collections.Generic;
using System.Collections;
using Microsoft.Win32;
using System.Diagnostics;
using System.Runtime.InteropServices;
using CommonUtils;
using COMMON.Config;

namespace ISOBurner
{
    /// <summary>
    /// These names are also used as file extensions: processManifest matches manifest format tokens
    /// against them with Enum.TryParse, and buildISOFile appends the selected name to a record's
    /// dest to find its downloaded file.
    /// </summary>
    public enum audioType { none, spx, wav, mp3, mp4 }
    /// <summary>
    /// The token "mp4" parses both as audioType.mp4 and as videoType.mp4, so processManifest leaves
    /// mp4 out of its audio test and counts it only as video.
    /// </summary>
    public enum videoType { none, mp4 }
    /// <summary>
    /// processManifest sets this from the format tokens of every accepted record: both kinds give
    /// mix, audio only gives audio, and mp4 only gives video.
    /// </summary>
    public enum mediaType { none, audio, video, mix }

    public partial class ISOBurnerForm : Form
    {
        private const int MAX_THREADS = 1;
        /// <summary>
        /// Form1_Load replaces this with config/timeout. A missing key keeps 60000 because the
        /// default string is passed in, but a value that fails to parse sets it to 0, since
        /// int.TryParse writes 0 to its out argument.
        /// </summary>
        private int TIMEOUT = 60000;

        /// <summary>
        /// Both credentials come from the start argument and go out as the username and auth_key
        /// query parameters of the CSV and index requests.
        /// </summary>
        private string username = string.Empty;
        private string password = string.Empty;
        private string enfIP = string.Empty;
        /// <summary>
        /// Taken from the manifest's csv_url element. createCSV appends "&amp;username=…" directly,
        /// so the stored URL needs to already carry a query string.
        /// </summary>
        private string csv_location = string.Empty;
        private string volumeLabelName = string.Empty;
        /// <summary>
        /// A 17-digit timestamp that runs down to milliseconds. It names both the working folder
        /// and the log file, so each run gets its own.
        /// </summary>
        private string burnID = string.Empty;
        /// <summary>
        /// The ICS environment variable, or the startup path plus a separator. config.xml is joined
        /// by plain concatenation, so an ICS value needs a trailing separator for that path to
        /// resolve.
        /// </summary>
        private string installFolder = string.Empty;
        private string logFolder = string.Empty;
        /// <summary>
        /// Starts as a bare file name. Form1_Load prefixes it with the working folder path.
        /// </summary>
        private string isoNameTemplate = "disc.iso";
        /// <summary>
        /// Image path of the disc being built, set by buildISOFile. CreateFileImage writes this
        /// file and deletes it on cancellation or on most errors.
        /// </summary>
        private string isoName = string.Empty;
        /// <summary>
        /// Set in the constructor and parsed once in Form1_Load.
        /// </summary>
        private readonly string startArgument;
        private ConfigFile config;

        private Dictionary<int, ListView> discs = new Dictionary<int, ListView>();
        private long discSize = 0;

        private int counter = 0;
        private int totalDownloads = 0;
        private int actualDownloads = 0;
        private int attemptedDownloads = 0;
        private int annotationDownloads = 0;
        private int annotationAttempts = 0;
        private long bytesDownloaded = 0;
        private bool networkOutage = false;
        private bool cancel = false;
        /// <summary>
        /// Set by processManifest when a feature element holds an annotations child whose integer
        /// value is 1.
        /// </summary>
        private bool annotationsFeature = false;
        private bool downloadAnnotation = false;
        /// <summary>
        /// Set from config/audiotypeDefault equal to "1", and forced to true by processManifest
        /// when the manifest offers video only.
        /// </summary>
        private bool audioTypeDefaulted = false;
        private bool spxAudioTypeDownloaded = false;
        private bool enableCallRecs = false;

        /// <summary>
        /// Read from config/audiotype. A missing or unparsable value leaves none. buildISOFile uses
        /// this name as the preferred extension and counts the player files in its progress total
        /// only while it is none.
        /// </summary>
        private audioType selectedAudioType = audioType.none;
        /// <summary>
        /// processManifest sets this to mp4 when the manifest offers video only.
        /// </summary>
        private audioType downloadAudioType = audioType.none;
        private mediaType availableMediaType = mediaType.none;

        // The player goes onto each disc: the first three at its root, the rest in lib/.
        private static string advancedPlayerFolder = string.Empty;
        /// <summary>
        /// buildISOFile matches the three root file names literally, so renaming one here needs the
        /// same change there. The remaining seven are copied into each disc's lib folder.
        /// </summary>
        private static List<string> advancedPlayerFiles = new List<string> { "Playback.exe", "Playback.exe.config", "autorun.inf", "ColorSlider.dll", "WMPLib.dll", "speexdec.exe",
            "System.Resources.Extensions.dll", "System.Memory.dll", "System.Buffers.dll", "System.Runtime.CompilerServices.Unsafe.dll" };
        /// <summary>
        /// Refers to the same List instance as advancedPlayerFiles, so any change through either
        /// name is seen through both.
        /// </summary>
        private static List<string> advancedPlayerFilesForLocalSave = advancedPlayerFiles;
        /// <summary>
        /// Static, and increased with += at each form load rather than assigned.
        /// </summary>
        private static long advancedPlayerFilesSize = 0;
        private static string supplementalFilesFolder = string.Empty;
        /// <summary>
        /// Its count enters the progress maximum in buildISOFile. Form1_Load adds its size to
        /// supplementalFilesSize.
        /// </summary>
        private static List<string> supplementalFiles = new List<string>();
        private static long supplementalFilesSize = 0;

        /// <summary>
        /// buildISOFile replaces this with a new instance for each disc. InitRepository, RestoreUI
        /// and the Stop handlers all reach the repository through this field, so it must not change
        /// between InitRepository and RestoreUI, or the handlers are removed from the wrong object.
        /// </summary>
        private ImageRepository _repository = new ImageRepository();
        /// <summary>
        /// Disposed when the form closes, after DeviceEventAction has been unhooked.
        /// </summary>
        private DeviceMonitor _devmon = null;
        /// <summary>
        /// When non-null, WaitForSelection signals it after the user answers the retry prompt.
        /// </summary>
        private System.Threading.AutoResetEvent _waitForSelectionEvent = null;

        /// <summary>
        /// The "as" cast gives null when nothing is selected or the selected value is not a
        /// recorder. isDiscReady, InitRepository and the BurnHelper calls all read the drive
        /// through this property.
        /// </summary>
        private IDiscRecorder2 CrtRecorder
        {
            get { return burnerList.SelectedValue as IDiscRecorder2; }
        }

        /// <param name="argument">The handler's argument: user,password,manifestUrl,proxyFlag.</param>
        public ISOBurnerForm(string argument)
        {
            // Parsing waits for Form1_Load, because it writes to controls such as
            // proxyEnabledMenuItem that InitializeComponent creates.
            startArgument = argument;
            InitializeComponent();
        }

        /// <summary>
        /// The order of steps matters. Folders and the log come first, because later steps write
        /// into them. The manifest must be on disk before processManifest reads it. The IMAPI setup
        /// runs after the manifest, so a missing manifest still shows its own message.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            string[] parts = startArgument.Split(',');
            username = parts[0];
            password = parts.Length > 1 ? parts[1] : string.Empty;
            string manifestUrl = parts.Length > 2 ? parts[2] : string.Empty;
            // Only "true", trimmed and in any case, turns the proxy on. Any other value or a
            // missing field leaves it off.
            proxyEnabledMenuItem.Checked = parts.Length > 3 && parts[3].Trim().Equals("true", StringComparison.OrdinalIgnoreCase);

            string ics = Environment.GetEnvironmentVariable("ICS");
            installFolder = string.IsNullOrEmpty(ics) ? Application.StartupPath + Path.DirectorySeparatorChar : ics;
            advancedPlayerFolder = installFolder;
            supplementalFilesFolder = installFolder;
            // The log folder is TEMP\ICS. It sits above the per-run working folder, so the log
            // survives when the form deletes that folder at close.
            logFolder = Environment.GetEnvironmentVariable("TEMP") + Path.DirectorySeparatorChar + "ICS";
            burnID = DateTime.Now.ToString("yyyyMMddHHmmssfff");
            // Per-run folder TEMP\ICS\<product>\<burnID>. The manifest, the downloads and the
            // per-disc staging folders all live here, and ISOBurnerForm_FormClosed deletes it
            // recursively.
            GlobalVariables.workingFolder = logFolder + Path.DirectorySeparatorChar + Application.ProductName + Path.DirectorySeparatorChar + burnID;
            Directory.CreateDirectory(GlobalVariables.workingFolder);
            isoNameTemplate = GlobalVariables.workingFolder + Path.DirectorySeparatorChar + isoNameTemplate;

            GlobalVariables.ProgramName = Application.ProductName;
            GlobalVariables.EventLogProgramName = Application.ProductName;
            CELog.TraceLog.Open(logFolder + Path.DirectorySeparatorChar + Application.ProductName + burnID + ".Log");
            LogAll(Application.ProductName + " v" + Application.ProductVersion + " started for user " + username);

            config = new ConfigFile(installFolder + "config.xml");
            // Enum.TryParse leaves none when the text fails to parse. It also accepts numeric
            // text, so "2" gives wav.
            Enum.TryParse(config.GetValue("config/audiotype", "none"), out selectedAudioType);
            audioTypeDefaulted = config.GetValue("config/audiotypeDefault", "0") == "1";
            int.TryParse(config.GetValue("config/timeout", TIMEOUT.ToString()), out TIMEOUT);
            audioTypeLbl.Text = Enum.GetName(typeof(audioType), selectedAudioType);

            string manifestFile = GlobalVariables.workingFolder + Path.DirectorySeparatorChar + "manifest.xml";
            try
            {
                // An empty or malformed URL throws here. The catch below only logs it, enfIP stays
                // empty, and processManifest then reports that no manifest file exists.
                Uri manifestUri = new Uri(manifestUrl);
                enfIP = manifestUri.Scheme + "://" + manifestUri.Authority;
                WebClient client = new WebClient();
                useDefaultProxy(ref client, manifestUrl);
                client.Headers.Add("user-agent", Application.ProductName + " v" + Application.ProductVersion + " (ISOBurnerForm.Form1_Load)");
                client.DownloadFile(manifestUri, manifestFile);
            }
            catch (Exception ex)
            {
                LogAll("e", "Unable to download the manifest: " + ex.Message);
            }
            // The main controls are shown only when the manifest produced at least one
            // downloadable record.
            groupBox1.Visible = processManifest(manifestFile);

            try
            {
                // A COMException from init goes to CheckForIMAPI. That method acts only on
                // class-not-registered, so other COM errors end here without a message.
                init();
            }
            catch (COMException ex)
            {
                CheckForIMAPI(ex);
            }
            initNetStatus();
            // These use += on static totals, so each load adds to earlier values.
            advancedPlayerFilesSize += getAdvancedPlayerFilesInfo();
            supplementalFilesSize += getSupplementalFilesInfo();
        }

        /// <summary>
        /// When the menu item is checked, requests go through the system proxy with the logged-on
        /// user's credentials. Otherwise Proxy is null and requests go directly, ignoring any
        /// system proxy.
        /// </summary>
        protected void useDefaultProxy(ref WebClient client, string url)
        {
            if (proxyEnabledMenuItem.Checked)
            {
                client.Proxy = WebRequest.GetSystemWebProxy();
                client.Proxy.Credentials = CredentialCache.DefaultCredentials;
            }
            else
            {
                client.Proxy = null;
            }
        }

        /// <summary>
        /// Saves the response as call_details.csv in targetFolder. It returns false after logging
        /// any failure, and buildISOFile puts the CSV into the image only when this returns true.
        /// </summary>
        protected Boolean downloadCSV(string location, string targetFolder)
        {
            WebClient client = new WebClient();
            useDefaultProxy(ref client, location);
            client.Headers.Add("user-agent", Application.ProductName + " v" + Application.ProductVersion + " (ISOBurnerForm.downloadCSV)");
            string filename = targetFolder + Path.DirectorySeparatorChar + "call_details.csv";
            try
            {
                client.DownloadFile(location, filename);
                return true;
            }
            catch (Exception ex)
            {
                LogAll(string.Format("Unable to create call_details.csv: {0}", ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Saves right after each change. A failed save is only logged by saveConfig, so the
        /// in-memory value and the file can then differ.
        /// </summary>
        protected void updateConfig(string xpath, string value)
        {
            config.SetValue(xpath, value);
            saveConfig();
        }

        protected void saveConfig()
        {
            try
            {
                config.Save();
            }
            catch (Exception ex)
            {
                LogAll("e", "Unable to save the config: " + ex.Message);
            }
        }

        /// <summary>
        /// Saves an index.html into targetFolder and returns false, after logging, if the download
        /// fails. The log line keeps only the part of the URL before '?', so the query with
        /// username and auth_key is not written to the log.
        /// </summary>
        protected Boolean downloadIndexHtml(string location, string targetFolder)
        {
            bool retval = true;

            WebClient client = new WebClient();
            useDefaultProxy(ref client, location);

            client.Headers.Add("user-agent", Application.ProductName + " v" + Application.ProductVersion + " (ISOBurnerForm.downloadIndexHtml)");
            // This header is sent on this request only. The other WebClient requests in the form
            // do not set it.
            client.Headers["X-Requested-With"] = "XMLHttpRequest";

            string filename = targetFolder + Path.DirectorySeparatorChar + "index.html";
            CommonUtils.Logger.log(this.GetType().Name,
                        MethodBase.GetCurrentMethod().Name,
                        "Downloading from " + (location == null ? null : location.Split('?')[0]) + " to " + filename);
            try
            {
                client.DownloadFile(location, filename);
            }
            catch (Exception ex)
            {
                LogAll(string.Format("Unable to create index.html: {0}", ex.Message));
                retval = false;
            }
            return retval;
        }
        /// <summary>
        /// Streams the manifest with XmlTextReader. Each cdr start element creates a fresh row, the
        /// elements that follow fill that row, and the cdr end element decides whether it goes to
        /// callRecs or skippedRecs. Sub-item slots are: 1 status, 2 csn, 3 url, 4 dest, 5 the
        /// constant "1", 6 formats, 7 annotation URL. A non-empty status marks the row as rejected.
        /// A csn, dest, url or annotations element before any cdr uses a null row, which lands in
        /// the outer catch and fails the whole manifest.
        /// </summary>
        protected bool processManifest(string location)
        {
            // Only callRecs is cleared here. Rows already in skippedRecs stay.
            callRecs.Items.Clear();
            XmlTextReader reader = null;

            try
            {
                String sValue = String.Empty;
                ListViewItem lvi = null;
                string format = String.Empty;
                string formats = String.Empty;
                string files = string.Empty;


                // A missing file and an empty file each hide the buttons and return false before
                // any XML parsing starts.
                if (!File.Exists(location))
                {
                    MessageBox.Show(string.Format("Manifest not downloaded to {0}", location), "No Manifest", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    toggleButtonVisible(false);
                    return false;
                }
                FileInfo fileInfo = new FileInfo(location);
                if (fileInfo.Length == 0)
                {
                    MessageBox.Show(string.Format("Manifest at {0} is empty", location), "Empty Manifest", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    toggleButtonVisible(false);
                    return false;
                }
                reader = new XmlTextReader(location);
                if (reader == null)
                {
                    MessageBox.Show(string.Format("Unable to get downloaded manifest at {0}", location), "No Manifest", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    toggleButtonVisible(false);
                    return false;
                }
                while (reader.Read())
                {
                    if (reader.IsStartElement())
                    {
                        #region processing elements

                        switch (reader.Name)
                        {
                            case ("name"):
                                volumeLabelName = reader.ReadString();
                                sValue = String.Empty;
                                break;
                            case ("agency"):
                                break;
                            case ("cdr"):
                                // Builds the text column plus seven empty sub-items, so later
                                // cases can index SubItems[1] through SubItems[7] without bounds
                                // errors.
                                lvi = new ListViewItem("");
                                lvi.SubItems.Add("");
                                lvi.SubItems.Add("");
                                lvi.SubItems.Add("");
                                lvi.SubItems.Add("");
                                lvi.SubItems.Add("1");
                                lvi.SubItems.Add("");
                                lvi.SubItems.Add("");
                                lvi.Tag = 0;

                                break;
                            // Sets the row's key and caption from the csn. A later dest element
                            // overwrites both, so when both are present the row is keyed by dest.
                            case ("csn"):
                                sValue = reader.ReadString();
                                lvi.SubItems[2].Text = sValue;
                                lvi.Name = sValue;
                                lvi.Text = "CSN: " + sValue;
                                break;
                            case ("dest"):
                                string folderName = reader.ReadString();
                                lvi.SubItems[4].Text = folderName;
                                string fileTitle = folderName;

                                lvi.Name = fileTitle;
                                lvi.Text = fileTitle;
                                // Rejects any dest that resolves outside the working folder, such
                                // as "..\x". The status text set here makes the cdr end element
                                // keep the row out of callRecs.
                                if (!isInsideFolder(GlobalVariables.workingFolder, folderName))
                                {
                                    string msg = string.Format("Invalid file={0}.  ", fileTitle);
                                    LogAll("f", msg);

                                    lvi.ForeColor = GlobalVariables.SKIP;
                                    lvi.SubItems[1].Text = "Invalid Location";
                                    skippedRecs.Items.Add(lvi);
                                }
                                else if (callRecs.Items[fileTitle] != null)
                                {
                                    string msg = string.Format("Duplicate file={0}.  ", fileTitle);
                                    LogAll("f", msg);

                                    lvi.ForeColor = GlobalVariables.SKIP;
                                    lvi.SubItems[1].Text = "Duplicate";
                                    skippedRecs.Items.Add(lvi);
                                }
                                break;
                            case ("reason"):
                                // Holds the manifest's reason text. The cdr end element shows it
                                // as the status when the record has no formats.
                                format = reader.ReadString();
                                break;
                            case ("url"):
                                sValue = reader.ReadString();
                                lvi.SubItems[3].Text = sValue;
                                try
                                {
                                    if (!Uri.IsWellFormedUriString(sValue, UriKind.Absolute))
                                    {
                                        string msg = string.Format("Invalid Location={0}.  ", lvi.Name);
                                        LogAll("f", msg);

                                        lvi.ForeColor = GlobalVariables.SKIP;
                                        lvi.SubItems[1].Text = "Invalid Location";
                                        // The ListView check stops a row that dest has already put
                                        // in skippedRecs from being added a second time.
                                        if (lvi.ListView == null) skippedRecs.Items.Add(lvi);
                                    }
                                    else
                                    {
                                        lvi.ForeColor = GlobalVariables.LISTED;
                                    }
                                }
                                catch (System.Exception ex)
                                {
                                    string msg = string.Format("Error processing argv file={0} error={1}.  ", sValue, ex.ToString());
                                    LogAll("f", msg);

                                    lvi.SubItems[1].Text = "Invalid location";
                                    lvi.ForeColor = GlobalVariables.SKIP;
                                }
                                break;
                            case ("format"):
                                string values = reader.ReadString();
                                // Collects tokens with a leading comma, e.g. spx then mp3 gives
                                // ",spx,mp3". The cdr end element strips the first comma.
                                formats = formats + "," + values;
                                break;
                            case ("csv_url"):
                                csv_location = reader.ReadString();
                                break;
                            case ("feature"):
                                // Reads only inside this element. ReadElementContentAsInt throws
                                // on non-integer content, and that exception ends in the outer
                                // catch.
                                XmlReader feature = reader.ReadSubtree();
                                while (feature.Read())
                                {
                                    if (feature.IsStartElement())
                                    {
                                        if (feature.Name == "annotations")
                                        {
                                            //<feature id="1" description="XYZ annotation" category="annotation">1</feature>
                                            if (feature.ReadElementContentAsInt() == 1)
                                            {
                                                annotationsFeature = true;
                                            }
                                        }
                                    }
                                }
                                break;
                            case ("annotations"):
                                string annotationUrl = reader.ReadString();
                                // An annotation URL that is not absolute is stored as empty
                                // instead of rejecting the record.
                                if (Uri.IsWellFormedUriString(annotationUrl, UriKind.Absolute))
                                {
                                    lvi.SubItems[7].Text = annotationUrl;
                                }
                                else
                                {
                                    lvi.SubItems[7].Text = string.Empty;
                                }
                                break;

                            default:

                                break;
                        }
                        #endregion
                    }
                    else if (reader.NodeType == XmlNodeType.EndElement)
                    {
                        if (reader.Name == "cdr")
                        {
                            try
                            {
                                // An empty status means the row is accepted. If no format element
                                // appeared, formats is empty, Remove(0, 1) throws, the catch logs
                                // it, and the check below then skips the row.
                                if (lvi.SubItems[1].Text == String.Empty)
                                {
                                    lvi.SubItems[6].Text = formats.Remove(0, 1);
                                    // Collects the formats of every accepted record across the
                                    // whole manifest. The media-type check after the loop reads
                                    // this list.
                                    files = files + "," + formats.Remove(0, 1);
                                    formats = string.Empty;
                                    callRecs.Items.Add(lvi);
                                }
                                else
                                {
                                    // Callers have already set a status here. Remove does nothing
                                    // if the row was never added to callRecs.
                                    lvi.ForeColor = GlobalVariables.SKIP;
                                    if (lvi.ListView == null) skippedRecs.Items.Add(lvi);
                                    callRecs.Items.Remove(lvi);
                                }
                            }
                            catch (Exception ex)
                            {
                                LogAll("e", "Error processing cdr...no format supplied: " + ex.ToString());
                            }
                            // Catches accepted rows that had no formats. E.g. a cdr with reason
                            // "Deleted" and no format element is shown as skipped with status
                            // "Deleted", or with "No recording available" when there is no reason
                            // either.
                            if (lvi.SubItems[6].Text == string.Empty && lvi.ListView == null)
                            {
                                lvi.ForeColor = GlobalVariables.SKIP;
                                string message = string.Empty;
                                if (format == string.Empty)
                                {
                                    message = "No recording available";
                                }
                                else
                                {
                                    message = format;
                                }
                                lvi.SubItems[1].Text = message;
                                skippedRecs.Items.Add(lvi);
                                callRecs.Items.Remove(lvi);
                            }
                            // Clears the per-record state, so formats and the reason do not carry
                            // over to the next cdr.
                            format = formats = string.Empty;
                        }
                    }
                }
                // Used later in buildISOFile as the denominator of its progress text.
                totalDownloads = callRecs.Items.Count;
                splitContainer1.Panel2Collapsed = !(skippedRecs.Items.Count > 0);
                char[] separator = { ',' };
                // E.g. ",spx,mp4" becomes ["spx", "mp4"]. An empty list becomes [""], which parses
                // as neither type and leaves availableMediaType unchanged.
                string[] type = files.TrimStart(',').Split(separator);
                bool audioExists = false;
                bool videoExists = false;


                // Trace for ["spx", "mp4"]: spx sets audioExists, mp4 parses as audio mp4
                // (ignored) and as video, so the result is mix.
                foreach (var typ in type)
                {
                    if (Enum.TryParse(typ, out audioType at))
                    {
                        if (at != audioType.mp4)
                        {
                            audioExists = true;
                        }
                    }

                    if (Enum.TryParse(typ, out videoType vt))
                    {
                        videoExists = true;
                    }
                }
                if (audioExists & videoExists)
                { availableMediaType = mediaType.mix; }
                if (audioExists && !videoExists)
                { availableMediaType = mediaType.audio; }
                if (!audioExists & videoExists)
                {
                    availableMediaType = mediaType.video;
                    downloadAudioType = audioType.mp4;
                    audioTypeDefaulted = true;
                }

                // Success means at least one row was accepted, and the progress label starts at
                // "0/N Downloaded".
                if (callRecs.Items.Count > 0)
                {
                    toggleButtonEnabled(true);
                    showProgressBar(true);
                    formatProgress(0, callRecs.Items.Count, "Downloaded");
                    return true;
                }
                else
                {
                    toggleButtonEnabled(false);
                    MessageBox.Show(this, "No Call Records to Download", "No Call Records", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                #region exception handlers
            }
            catch (Exception e)
            {
                string message = string.Format("manifest at {0} is empty or wrong format. ", location);

                //log this error
                LogAll("e", message + e.ToString());

                //tell the user
                MessageBox.Show("Unable to process manifest: " + message, "No Manifest", MessageBoxButtons.OK, MessageBoxIcon.Error);
                toggleButtonVisible(false);
                return false;
            }
            finally
            {
                // Runs on the early returns too, so the file is closed on every path.
                if (reader != null)
                    reader.Close();
            }
            #endregion
        }
        protected void showProgressBar(bool show)
        {
            progressLbl.Visible = show;
            progressTitleLbl.Visible = show;
            progressSummary.Visible = show;
            progressFileActivity.Visible = show;
        }
        /// <summary>
        /// Reacts only to class-not-registered. The form closes whether the user agrees to install
        /// or not. On Yes, it starts a browser process on a support article. Other error codes
        /// return without any action.
        /// </summary>
        void CheckForIMAPI(COMException ex)
        {
            if (ex.ErrorCode == -2147221164)  // REGDB_E_CLASSNOTREG
            {
                DialogResult dResult = MessageBox.Show(this, "IMAPI2 is not installed on this machine.\nDo you want to install it?",
                    "Error", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

                if (dResult == DialogResult.Yes)
                {
                    CommonUtils.Logger.log(this.GetType().Name,
                        MethodBase.GetCurrentMethod().Name,
                        "IMAPI Not installed.  User will attempt to install");

                    Process.Start("Iexplore.exe", "http://support.microsoft.com/kb/KB932716");
                }
                else
                {
                    CommonUtils.Logger.log(this.GetType().Name,
                        MethodBase.GetCurrentMethod().Name,
                        "IMAPI Not installed.  User has elected not to install.");
                }
                Close();
            }
        }
        /// <summary>
        /// When called from a worker thread, it re-invokes itself on the UI thread with the same
        /// arguments. The percentage is ActualSize / SizeBeforeFormatting × 100, e.g. 300 of 1200
        /// gives 25. The label is hidden right after its text is set, so only the bar shows the
        /// value.
        /// </summary>
        private void AsyncRepositoryUpdate(object o1, object o2)
        {
            if (InvokeRequired)
            {
                Invoke(new DiscFormat2Data_EventsHandler(AsyncRepositoryUpdate), new Object[] { o1, o2 });
                return;
            }
            string item = o1 as string;
            long size = Convert.ToInt64(o2);
            int value = (int)((double)_repository.ActualSize / _repository.SizeBeforeFormatting * 100);

            progressLbl.Text = string.Format("Creating ISO file: {0}% complete", value);
            progressLbl.Visible = false;
            progressSummary.Value = value;

            message.Text = string.Format("Adding {0} to ISO; size = {1}", item, size);
            CommonUtils.Logger.log(this.GetType().Name,
                        MethodBase.GetCurrentMethod().Name,
                        message.Text);
            Application.DoEvents();
        }
        /// <summary>
        /// Handler that InitRepository attaches to _repository.Update. Each call adds one step to
        /// the bar. It touches controls without the InvokeRequired check that AsyncRepositoryUpdate
        /// has, so it depends on being raised on the UI thread.
        /// </summary>
        private void RepositoryUpdate(object o1, object o2)
        {
            string item = o1 as string;
            long size = Convert.ToInt64(o2);

            progressSummary.Increment(1);
            formatProgress(progressSummary.Value, progressSummary.Maximum, "Files added to image.");

            message.Text = string.Format("Adding {0} size = {1}", item, size);
            CommonUtils.Logger.log(this.GetType().Name,
                        MethodBase.GetCurrentMethod().Name,
                        message.Text);
            Application.DoEvents();
        }
        /// <summary>
        /// E.g. (3, 10, "Downloaded") gives "3/10 Downloaded".
        /// </summary>
        private void formatProgress(int actual, int ttl, string operation)
        {
            progressLbl.Text = String.Format("{0}/{1} {2}", actual, ttl, operation);
        }
        /// <summary>
        /// InitRepository and CreateFileImage add handlers to this event, and RestoreUI removes
        /// them. Raising it at form close cancels whichever image build or write is running.
        /// </summary>
        private event FileImage.ImageRepository.CancelingHandler Stop;

        /// <summary>
        /// Answering No asks the ISO worker to cancel. Either way the wait event is signaled, and
        /// CreateFileImage reads CancellationPending afterward to decide whether to retry.
        /// </summary>
        private void WaitForSelection(object val)
        {
            DialogResult result = MessageBox.Show(this, "Do you want to close other apps and try again?", "Can't write " + val?.ToString(), MessageBoxButtons.YesNo);

            if (result == DialogResult.No)
            {
                _backgroundISOWorker.CancelAsync();
            }
            if (_waitForSelectionEvent != null)
            {
                _waitForSelectionEvent.Set();
            }

        }
        private Boolean createCSV(string targetFolder)
        {
            // E.g. "…?id=5" becomes "…?id=5&username=u&auth_key=p". The log line below records
            // only the stored location, without the credentials.
            string csv_url = string.Format("{0}&username={1}&auth_key={2}", this.csv_location, username, password);
            CommonUtils.Logger.log(this.GetType().Name,
                        MethodBase.GetCurrentMethod().Name, "Starting download of csv file from " + this.csv_location);
            return downloadCSV(csv_url, targetFolder);
        }
        private Boolean createIndexHtml(ArrayList csnList, string targetFolder)
        {
            // E.g. CSNs "101" and "102" give csn_list=101,102. The list holds only the records
            // that buildISOFile actually staged.
            string csnParam = string.Join(",", (string[])csnList.ToArray(typeof(string)));
            string theUri = string.Format("{0}/call_records.php?buildIndex=1&operation=search&csn_list={1}&username={2}&auth_key={3}", this.enfIP, csnParam, username, password);
            return downloadIndexHtml(theUri, targetFolder);
        }
        /// <summary>
        /// Needs a ready disc and a non-empty list. If the image file already exists, it returns
        /// true without staging again. Otherwise it stages files under
        /// workingFolder\&lt;discNumber&gt;, registers each one with a new repository, and then
        /// builds the image. The return value reflects only whether the image file exists
        /// afterward.
        /// </summary>
        private bool buildISOFile(ListView list, int discNumber)
        {
            string error = string.Empty;
            if (!isDiscReady(ref error))
            {
                MessageBox.Show(error, "Check Disc", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            if (list.Items.Count <= 0)
            {
                MessageBox.Show("No files to burn", "No Files", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            progressSummary.Minimum = 0;
            // E.g. 5 records, no supplemental files and audio type none give 5 + 0 + 10 + 1 = 16
            // steps, where the extra step is the CSV.
            int supplementalFileTotal = (selectedAudioType == default(audioType)) ? supplementalFiles.Count + advancedPlayerFiles.Count : supplementalFiles.Count;
            progressSummary.Maximum = list.Items.Count + supplementalFileTotal + 1; //csv file too
            progressSummary.Value = 0;


            isoName = makeISOName(discNumber);
            if (File.Exists(isoName))
            {
                return true;
            }
            // Each disc gets its own repository, so files registered for an earlier disc are not
            // carried over.
            _repository = new FileImage.ImageRepository();

            string targetFolder = GlobalVariables.workingFolder + Path.DirectorySeparatorChar + discNumber;
            Directory.CreateDirectory(targetFolder);
            Directory.CreateDirectory(targetFolder + Path.DirectorySeparatorChar + "audio");
            Directory.CreateDirectory(targetFolder + Path.DirectorySeparatorChar + "lib");
            
            using StreamWriter playlistfile = new StreamWriter(targetFolder + Path.DirectorySeparatorChar + "audio" + Path.DirectorySeparatorChar + "playlist.txt");
            ArrayList csnList = new ArrayList();
            if (createCSV(targetFolder))
            {
                repositoryAddFile(targetFolder + Path.DirectorySeparatorChar + "call_details.csv");
            }
            repositoryAddFolder(targetFolder + Path.DirectorySeparatorChar + "audio");
            repositoryAddFolder(targetFolder + Path.DirectorySeparatorChar + "lib");

            repositoryAddFile(targetFolder + Path.DirectorySeparatorChar + "audio" + Path.DirectorySeparatorChar + "playlist.txt");

            foreach (string file in advancedPlayerFiles)
            {
                // The three root files are registered straight from the install folder. The rest
                // are copied into lib (overwriting old copies) and registered from there.
                if (file == "autorun.inf" || file == "Playback.exe" || file == "Playback.exe.config")
                {
                    repositoryAddFile(advancedPlayerFolder + Path.DirectorySeparatorChar + file);
                }
                else
                {
                    File.Copy(Path.Combine(advancedPlayerFolder, file), Path.Combine(targetFolder + Path.DirectorySeparatorChar + "lib", file), true);
                    repositoryAddFile(targetFolder + Path.DirectorySeparatorChar + "lib" + Path.DirectorySeparatorChar + file);
                }
                progressSummary.Increment(1);
            }

            foreach (ListViewItem lvi in list.Items) // get file names out of the list
            {
                // Chooses the extension. If dest plus the selected extension exists in the working
                // folder, that file is used. Otherwise the selected name is removed from the first
                // manifest format, and if nothing remains the selected name is used anyway. E.g.
                // formats "spx,mp3" with mp3 selected and no mp3 file give spx, while "mp3,spx"
                // gives mp3.
                string allAudioTypes = lvi.SubItems[6].Text;
                string selected = Enum.GetName(typeof(audioType), selectedAudioType);
                string fileType = allAudioTypes.Split(',')[0];

                string mp3File = GlobalVariables.workingFolder + Path.DirectorySeparatorChar + lvi.SubItems[4].Text + "." + selected;
                if (File.Exists(mp3File))
                {
                    fileType = selected;
                }
                else
                {
                    fileType = fileType.Replace(selected, "");
                    if (fileType == "")
                    {
                        fileType = selected;
                    }
                }
                string filename = lvi.SubItems[4].Text + "." + fileType;
                // The file must resolve inside both the working folder and this disc's audio
                // folder. Files that fail are skipped but still count as a progress step.
                if (!isInsideFolder(GlobalVariables.workingFolder, filename) ||
                    !isInsideFolder(targetFolder + Path.DirectorySeparatorChar + "audio", filename))
                {
                    CommonUtils.Logger.log(this.GetType().Name,
                        MethodBase.GetCurrentMethod().Name, "Skipping file " + filename + " outside of the working folder.");
                    progressSummary.Increment(1);
                    continue;
                }
                csnList.Add(lvi.SubItems[2].Text);
              
                playlistfile.Write(filename + Environment.NewLine);

                // The file is moved, not copied, so it leaves the working folder. File.Move throws
                // if the target already exists, and that exception leaves this method.
                File.Move(GlobalVariables.workingFolder + Path.DirectorySeparatorChar + filename, targetFolder + Path.DirectorySeparatorChar + "audio" + Path.DirectorySeparatorChar + filename);
                repositoryAddFile(targetFolder + Path.DirectorySeparatorChar + "audio" + Path.DirectorySeparatorChar + filename);
                CommonUtils.Logger.log(this.GetType().Name,
                        MethodBase.GetCurrentMethod().Name, "Adding audio file " + filename + " to repository for burn.");
                progressSummary.Increment(1);
                // Divides by totalDownloads from the whole manifest, not by this disc's list
                // count.
                formatProgress(progressSummary.Value, totalDownloads, "Files Read");
            }

            playlistfile.Close();
            // Runs after the loop, so the index page covers exactly the records staged for this
            // disc.
            if (createIndexHtml(csnList, targetFolder))
            {
                repositoryAddFile(targetFolder + Path.DirectorySeparatorChar + "index.html");
            }
            CreateFileImage();
            return File.Exists(isoName);
        }
        /// <summary>
        /// Builds the UDF result image from _repository and writes it to isoName through
        /// ISOFormatter. An IO error or a sharing-violation COM error prompts the user and retries
        /// the write once unless they cancel. Other failures are shown in the message label, and
        /// the partial image is deleted except after IO or sharing errors. The finally block
        /// releases the stream, deletes the image if the repository was cancelled, and unhooks all
        /// handlers through RestoreUI.
        /// </summary>
        private void CreateFileImage()
        {
            progressSummary.Value = 0;
            IFileSystemImageResult resultImage = null;
            ISOFormatter formatter = null;
            System.Runtime.InteropServices.ComTypes.IStream dataStream = null;
            try
            {
                if (_repository.Items.Count == 0)
                {
                    CommonUtils.Logger.log(String.Empty, this.GetType().Name,
                     MethodBase.GetCurrentMethod().Name, "No items to archive");
                    MessageBox.Show(this, "No items to archive");
                    return;
                }
                IFileSystemImage image = InitRepository();
                Application.DoEvents();
                // A null result is treated as the repository being cancelled, and the method
                // returns without writing anything.
                resultImage = image.CreateResultImage();
                if (resultImage == null)
                {
                    if (_repository.Cancel)
                    {
                        message.Text = "Cancelled";
                        CommonUtils.Logger.log(this.GetType().Name,
                         MethodBase.GetCurrentMethod().Name, message.Text);
                    }
                    return;
                }
                formatter = new ISOFormatter(isoName);
                // Hooked before the write starts, so raising Stop at form close can cancel the
                // formatter while it writes.
                Stop += new ImageRepository.CancelingHandler(formatter.CancelOp);
                dataStream = formatter.CreateImageStream(resultImage);
                IDiscFormat2Data d2d = (IDiscFormat2Data)formatter;
                try
                {
                    d2d.Write(dataStream);
                }
                catch (System.ApplicationException ex)
                {
                    CommonUtils.Logger.log(this.GetType().Name,
                     MethodBase.GetCurrentMethod().Name, "Unexpected exception thrown to parent {0}", ex.ToString());
                    throw;
                }
                catch (System.IO.IOException ex)
                {
                    CommonUtils.Logger.log(this.GetType().Name,
                     MethodBase.GetCurrentMethod().Name, "Exception {0}", ex.ToString());
                    WaitForSelection(isoName);
                    if (_backgroundISOWorker.CancellationPending)
                    {
                        throw;
                    }
                    else
                    {
                        d2d.Write(dataStream);
                    }
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    CommonUtils.Logger.log(this.GetType().Name,
                     MethodBase.GetCurrentMethod().Name, "Exception {0}", ex.ToString());
                    // Sharing violations follow the same prompt-and-retry path as IOException. Any
                    // other COM error is rethrown to the outer COMException handler.
                    if (ex.ErrorCode == unchecked((int)0x80070020))   //error code = Sharing violation, hex 20
                    {
                        WaitForSelection(isoName);
                        if (_backgroundISOWorker.CancellationPending)
                        {
                            throw;
                        }
                        else
                        {
                            d2d.Write(dataStream);
                        }
                    }
                    else
                    {
                        CommonUtils.Logger.log(this.GetType().Name,
                                             MethodBase.GetCurrentMethod().Name, "Unexpected COM exception thrown to parent {0}", ex.ToString());
                        throw;
                    }
                }

                if (formatter.Cancel)
                {
                    message.Text = "Cancelled";
                    CommonUtils.Logger.log(this.GetType().Name,
                                        MethodBase.GetCurrentMethod().Name, message.Text);
                }
                else
                {
                    // The "#,#" format groups digits, e.g. 1234567 shows as "1,234,567" with the
                    // current culture's separator, and a size of 0 shows as an empty string.
                    message.Text = string.Format("Creating {0}  of size {1} ", isoName, new FileInfo(isoName).Length.ToString("#,#"));
                    CommonUtils.Logger.log(this.GetType().Name,
                                        MethodBase.GetCurrentMethod().Name, message.Text);
                }
                return;
            }
            catch (COMException ex)
            {
                //Try to decode Windows numeric value
                string errorMsg = iErrors.decodeError(ex.Message);
                if (errorMsg == string.Empty)
                {
                    errorMsg = ex.Message;
                }
                CommonUtils.Logger.log(this.GetType().Name,
                                        MethodBase.GetCurrentMethod().Name, String.Format("Exception {0} {1}", errorMsg, ex.ToString()));

                // This hint about media size is shown only for this one error code, and only when
                // decodeError had no text for it.
                if (errorMsg == ex.Message && ex.ErrorCode == -1062555360)
                {
                    message.Text = "Media size could be too small for the amount of data";
                    CommonUtils.Logger.log(this.GetType().Name,
                     MethodBase.GetCurrentMethod().Name, message.Text);
                }
                else
                {
                    message.Text = errorMsg;
                }
                CommonUtils.Logger.log(this.GetType().Name,
                    MethodBase.GetCurrentMethod().Name, message.Text);
                // A sharing-violation image is kept, because another process holds the file. Every
                // other COM failure deletes the partial image.
                if (ex.ErrorCode != unchecked((int)0x80070020) && File.Exists(isoName))
                {
                    File.Delete(isoName);
                }
                return;
            }
            catch (Exception ex)
            {
                CommonUtils.Logger.log("f", this.GetType().Name,
                    MethodBase.GetCurrentMethod().Name, "Exception " + ex.ToString());
                MessageBox.Show(this, "Unexpected problem - " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

                // Writes to the label only while the form still exists, since an exception can
                // arrive after the form has closed.
                if (!IsDisposed)
                {
                    if (_repository.Cancel)
                    {
                        message.Text = "Cancelled";
                        CommonUtils.Logger.log(this.GetType().Name,
                                    MethodBase.GetCurrentMethod().Name, message.Text);
                    }
                    else
                    {
                        message.Text = ex.Message;
                        CommonUtils.Logger.log(this.GetType().Name,
                                    MethodBase.GetCurrentMethod().Name, message.Text);
                    }
                }
                // IOException leaves the partial file on disk. Any other failure removes it.
                if (!(ex is IOException) && File.Exists(isoName))
                {
                    File.Delete(isoName);
                }
                return;
            }
            finally
            {
                if (dataStream != null)
                {
                    // Releases the COM stream before RestoreUI disposes the formatter that created
                    // it.
                    Marshal.FinalReleaseComObject(dataStream);
                    dataStream = null;
                }
                if (_repository.Cancel && !string.IsNullOrEmpty(isoName))
                {
                    File.Delete(isoName);
                }
                RestoreUI(formatter);
            }
        }
        /// <summary>
        /// Sets up the current repository for UDF only, applies defaults for the media in the
        /// selected drive, and names the volume after the first column of the selected discList
        /// row. It throws if no row is selected. It hooks Stop and Update, then computes the
        /// pre-format size that AsyncRepositoryUpdate uses as its divisor.
        /// </summary>
        private IFileSystemImage InitRepository()
        {
            Application.DoEvents();
            // The local variable and _repository are the same object, so settings made through
            // either name apply to that one repository.
            ImageRepository repository = _repository;
            const FsiFileSystems allImageFormats = FsiFileSystems.FsiFileSystemUDF; //UDF only
            repository.FileSystemsToCreate = allImageFormats;
            _repository.BootableImageFile = null;
            repository.ChooseImageDefaultsForMediaType(BurnHelper.CurrentPhysicalMediaType(CrtRecorder));
            repository.VolumeName = discList.Items[discList.SelectedIndices[0]].SubItems[0].Text;
            Stop += new ImageRepository.CancelingHandler(_repository.CancelOp);
            _repository.Update += new DiscFormat2Data_EventsHandler(RepositoryUpdate);

            message.Text = string.Format("Calculating size ...");
            Application.DoEvents();
            _repository.CalculateSizeBeforeFormatting();
            return repository;
        }
        /// <summary>
        /// Removal works with new delegate instances, because delegates compare equal when they
        /// have the same target and method. Reset clears the repository for the next disc.
        /// </summary>
        private void RestoreUI(ISOFormatter formatter)
        {
            _repository.Update -= new DiscFormat2Data_EventsHandler(RepositoryUpdate);
            if (formatter != null)
            {
                Stop -= new ImageRepository.CancelingHandler(formatter.CancelOp);
                formatter.Dispose();
                formatter = null;
            }
            Stop -= new ImageRepository.CancelingHandler(_repository.CancelOp);
            _repository.Reset();
        }
        /// <summary>
        /// The checks run in order: media present, not write-protected, free sectors. The first one
        /// that fails sets error. An exception becomes the error text. When the disc is not ready,
        /// the buttons are shown and enabled again so the user can retry.
        /// </summary>
        protected Boolean isDiscReady(ref string error)
        {
            Boolean bReady = false;

            try
            {
                if (!BurnHelper.CanWriteMedia(CrtRecorder))
                {
                    error = "The tray is ejected or there is no disc.  Please insert a disc.";
                }
                else if (BurnHelper.WriteProtectedMedia(CrtRecorder))
                {
                    error = "The disc cannot be burned because it is write-protected.  Please use a different disc.";
                }
                else if (BurnHelper.FreeSectorsOnMedia(CrtRecorder) == 0)
                {
                    error = "The disc is full.  Please insert an empty disc.";
                }
                else
                {
                    bReady = true;
                }
            }
            catch (Exception ex)
            {
                CommonUtils.Logger.log(this.GetType().Name,
                        MethodBase.GetCurrentMethod().Name, "Exception {0}", ex.ToString());
                error = ex.Message;
            }
            if (!bReady)
            {
                toggleButtonVisible(true);
                toggleButtonEnabled(true);
            }
            return bReady;
        }
        /// <summary>
        /// Does nothing once the burn worker has a cancellation pending. The worker receives, in
        /// order: the active recorder's device id, true, a rotation speed of -1 when the fast item
        /// is checked and 0 otherwise, true, and a close-disc flag from the CAV menu item.
        /// Exceptions are only logged.
        /// </summary>
        private void InvokeBurner(int discNumber)
        {
            if (_backgroundWorkerBurn.CancellationPending)
            {
                return;
            }
            progressSummary.Minimum = 0;
            progressSummary.Maximum = 100;
            progressSummary.Value = 0;
            progressLbl.Text = string.Empty;

            try
            {
                string error = string.Empty;
                if (!isDiscReady(ref error))
                {
                    MessageBox.Show(this, error, "Check Disc", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    String deviceId = (burnerList.SelectedValue as IDiscRecorder2).ActiveDiscRecorder.ToString();
                    int rotationSpeed = fastToolStripMenuItem.Checked ? -1 : 0;
                    bool shouldCloseDiscUponCompletion = cAVToolStripMenuItem.Checked;
                    var args = new object[] { deviceId, true, rotationSpeed, true, shouldCloseDiscUponCompletion };
                    _backgroundWorkerBurn.RunWorkerAsync(args);
                }
            }
            catch (Exception ex)
            {
                CommonUtils.Logger.log(this.GetType().Name,
                        MethodBase.GetCurrentMethod().Name, "Exception {0}", ex.ToString());
            }
        }
        /// <summary>
        /// Cancels any running image work first, then stops the device monitor, then kills every
        /// process named Playback, and only then deletes the working folder. Failures in the last
        /// two steps are logged, not raised.
        /// </summary>
        private void ISOBurnerForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (Stop != null && Stop.GetInvocationList().Length != 0)
            {
                Stop();
            }
            if (_devmon != null)
            {
                _devmon.DeviceAction -= DeviceEventAction;
                _devmon.Dispose();
            }
            try
            {
                Process[] procs = Process.GetProcessesByName("Playback");
                foreach (Process p in procs)
                {
                    p.Kill();
                }
            }
            catch (System.Exception ex)
            {
                CommonUtils.Logger.log(this.GetType().Name,
                     MethodBase.GetCurrentMethod().Name, "Exception {0}", ex.ToString());
            }
            string workingFolder = CommonUtils.GlobalVariables.workingFolder;
            if (Directory.Exists(workingFolder))
            {
                try
                {
                    Directory.Delete(workingFolder, recursive: true);

                }
                catch (System.Exception ex)
                {
                    CommonUtils.Logger.log(this.GetType().Name,
                     MethodBase.GetCurrentMethod().Name, "Exception {0}", ex.ToString());
                }
            }
        }
        /// <summary>
        /// Both paths are normalized and then compared by prefix, ignoring case. E.g. base C:\w
        /// with "a\b" resolves to C:\w\a\b and passes, while "..\x" resolves to C:\x and fails. The
        /// trailing separator on the base stops C:\w2 from matching C:\w. Names that GetFullPath
        /// rejects give false.
        /// </summary>
        private static bool isInsideFolder(string baseFolder, string name)
        {
            try
            {
                string basePath = Path.GetFullPath(baseFolder + Path.DirectorySeparatorChar);
                string fullPath = Path.GetFullPath(baseFolder + Path.DirectorySeparatorChar + name);
                return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Counts 2048 bytes per sector and keeps four fifths of the total. E.g. 1000 sectors give
        /// 2,048,000 bytes, then 409,600 after dividing by 5, then 1,638,400 after multiplying by
        /// 4. Dividing before multiplying discards the remainder of the division by 5.
        /// </summary>
        private long getDiscBytes(IDiscRecorder2 recorder)
        {
            long totalSectors = FileImage.BurnHelper.TotalSectorsOnMedia(recorder);
            return (((totalSectors * 2048) / 5) * 4);
        }
    }
}
