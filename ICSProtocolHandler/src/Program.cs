using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace ICSProtocolHandler
{
    static class Program
    {

        /// <summary>
        /// Positions of the request segments after splitting on slashes: the command, then username
        /// and password, and from OTHERS on the pieces of the manifest URL. PARAMCOUNT, which is 4,
        /// is the fewest segments a burner request may have.
        /// </summary>
        enum burner_params {
            CMD,
            USERNAME,
            PWD,
            OTHERS,
            PARAMCOUNT
        };

        /// <summary>
        /// Opened lazily by the first log call and shared by every later call for the rest of the
        /// process.
        /// </summary>
        private static StreamWriter swLog;

        /// <summary>
        /// Appends a time-stamped, trimmed line to a per-day file in an ICS folder under %TEMP%,
        /// creating the folder and file on first use. The file is opened in append mode, so several
        /// runs on one day share it. Every failure to find, create or write it becomes a plain
        /// Exception, which Main reports in a message box.
        /// </summary>
        public static void log(string value)
        {

            if (swLog == null)
            {
                DateTime now = DateTime.Now;

                string logPath = Environment.GetEnvironmentVariable("TEMP");
                if (string.IsNullOrEmpty(logPath))
                {
                    throw new Exception("'appdata' environment variable not found.");
                }

                logPath = logPath + Path.DirectorySeparatorChar + "ICS";

                if (!Directory.Exists(logPath)) {
                    try
                    {
                        Directory.CreateDirectory(logPath);
                    }
                    catch {
                        throw new Exception("Failed to create directory " + logPath);
                    }
                }

                // The yyyy-MM-dd stamp gives one file per calendar day.
                logPath = logPath + Path.DirectorySeparatorChar + "ProtocolHandler." + now.ToString("yyyy-MM-dd") + ".log";
                try
                {
                    swLog = new StreamWriter(logPath, true);
                } catch {
                    throw new Exception("Permission denied to write to " + logPath);
                }
            }

            try {
                swLog.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + value.Trim());
                // Flushing after each line keeps the log complete even when the process leaves
                // through Environment.Exit in checkVersion, which never reaches the Close at the
                // end of Main.
                swLog.Flush();
             }
            catch {
                throw new Exception("Failed to write to log file.");
            }
        }

        public static bool fetchProxy(string uri)
        {
            bool hasProxy = false;

            if (!uri.Contains("://")) { uri = "https://" + uri; }

            try {
                // GetProxy hands back the destination itself when no proxy applies, so a result
                // equal to the request means a direct connection.
                string proxy = WebRequest.DefaultWebProxy.GetProxy(new Uri(uri)).ToString();
                if (uri.EndsWith("/")) { uri = uri.Substring(0, uri.LastIndexOf("/")); }
                if (proxy.EndsWith("/")) { proxy = proxy.Substring(0, proxy.LastIndexOf("/")); }

                if (proxy != uri)
                {
                    // Even when a different address came back, the system proxy's bypass list is
                    // checked, and a bypassed host counts as direct.
                    IWebProxy webProxy = WebRequest.GetSystemWebProxy();
                    bool proxyBypass = webProxy.IsBypassed(new Uri(uri));
                    if (!proxyBypass)
                    {
                        hasProxy = true;
                    }
                }
            }
            catch (Exception)
            {
                log("Failed to get proxy from the registry.");
                throw new Exception("Failed to get proxy from the registry.");
            }

            return hasProxy;
        }

        /// <summary>
        /// Reads target_version from the manifest's query text and the installed DisplayVersion
        /// from the registry, and offers an update when the target is newer. Choosing Yes opens
        /// setup.php on the manifest's scheme and host and ends the process with Environment.Exit,
        /// so Main's launch never happens. Choosing No returns, and the launch goes on.
        /// </summary>
        public static void checkVersion(ArrayList cmdAry,string searchstr)
        {
            string target_version = string.Empty;
            string registry_version = string.Empty;

            log("checking for target version in " + searchstr);
            if (searchstr.Contains("target_version"))
            {
                // Takes the text from target_version up to the next &, then drops the name.
                // Example: ?a=1&target_version=2.1&b=2 gives 2.1.
                int startIndx = searchstr.IndexOf("target_version");
                string targetParam = searchstr.Substring(startIndx);
                if (targetParam.Contains("&"))
                {
                    int endIndx = targetParam.IndexOf("&");
                    targetParam = targetParam.Substring(0, endIndx);
                }
                target_version = targetParam.Replace("target_version=", "");
                log("Target version received: " + target_version);

            }
            string REG_PATH_64 = "HKEY_LOCAL_MACHINE\\SOFTWARE\\QuariRix\\Supplement";
            string REG_PATH_32 = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\QuariRix\\Supplement";
            string DefaultValue = string.Empty;
            try
            {
                // Registry.GetValue returns null when the key is absent, so ToString throws and
                // the Wow6432Node key is tried. If both fail, the version stays empty and no
                // prompt is shown.
                registry_version = Microsoft.Win32.Registry.GetValue(REG_PATH_64, "DisplayVersion", DefaultValue).ToString().Trim();
            }
            catch (Exception)
            {
                try
                {
                    registry_version = Microsoft.Win32.Registry.GetValue(REG_PATH_32, "DisplayVersion", DefaultValue).ToString().Trim();
                }
                catch (Exception)
                {
                    registry_version = string.Empty;
                }
            }

            // QA targets, and DEV targets on a machine with a version installed, force the
            // installed version to 1.0.0. Because those targets do not parse as a Version, the
            // check below always prompts for them.
            if (target_version == "QA" || (target_version == "DEV" && !string.IsNullOrEmpty(registry_version)))
            {
                registry_version = "1.0.0";
            }
            
            Version target;
            // Prompts only when both versions are known and the target either does not parse as a
            // Version or is higher. Example: installed 2.0.5 with target 2.1 prompts; installed
            // 2.1 with target 2.1 does not. new Version throws if the registry text is not a
            // version, and Main's catch reports it.
            if (!string.IsNullOrEmpty(registry_version) && !string.IsNullOrEmpty(target_version) && (!Version.TryParse(target_version, out target) || new Version(registry_version) < target))
            {
                log("registry version: " + registry_version);
                DialogResult userResult = MessageBox.Show(string.Format("There is a new ICS Supplement available.{1}New version: {0}{1}Current version: {2}{1}Would you like to install the new version?", target_version, Environment.NewLine, registry_version), "New ICS Enforcer Supplement", MessageBoxButtons.YesNo, MessageBoxIcon.Information);
                switch (userResult)
                {
                    case DialogResult.Yes:
                        // The whole manifest is unescaped again, and only its scheme and host are
                        // kept for the download address.
                        string urlFromCmd = Uri.UnescapeDataString(searchstr);
                        Uri uri = new Uri(urlFromCmd);
                        string domain = uri.Scheme + "://" + uri.Host;
                        log("Sending user to new version download at: " + domain + "/setup.php");
                        System.Diagnostics.Process.Start(domain + "/setup.php");
                        Environment.Exit(0);
                        break;
                    case DialogResult.No:
                        log("User wishes to proceed using currently installed version versus downloading the new version of the Supplement.");
                        break;
                    default:
                        break;
                }
            }
            else
            {
                log("Registry version could not be read or target version not passed....proceed using currently installed version.");
            }
        }

        /// <summary>
        /// Windows Forms expects the main thread to be a single-threaded apartment.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            string protocolName = "ics://";
            string caption = "ICS Protocol Handler";

            try
            {
                char[] sepchar = { '/', '\\' };

                // ICS names the install folder; the supplement version file and the launched
                // executable are looked up there.
                string icsPath = Environment.GetEnvironmentVariable("ICS");
                if (string.IsNullOrEmpty(icsPath))
                {
                    throw new Exception("'ICS' environment variable not found.  Did you reboot after installing the ICS Supplement?");
                }
                log("icsPath: " + icsPath);
                if (!args[0].StartsWith(protocolName))
                {
                    throw new Exception("Unhandled protocol.");
                }

                string cmd = args[0].Substring(protocolName.Length).Trim(sepchar);
                log("Request: " + Regex.Replace(args[0], @"^(ics://[/\\]*burner[/\\][^/\\]*[/\\])[^/\\]*", "$1*****", RegexOptions.IgnoreCase));
                ArrayList req = new ArrayList(cmd.Split(sepchar));
                if (req.Count < 1)
                {
                    throw new Exception("Not enough arguments.");
                }

                // The command segment is matched case-insensitively after trimming.
                switch (req[(int)burner_params.CMD].ToString().Trim().ToLower())
                {
                    // test is accepted and does nothing beyond the logging above.
                    case "test":
                        break;
                    case "about":
                    case "version":
                        string registry_version = "";
                        string supplement_version = "";
                        string REG_PATH_64 = "HKEY_LOCAL_MACHINE\\SOFTWARE\\QuariRix\\Supplement";
                        string REG_PATH_32 = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\QuariRix\\Supplement";
                        string DefaultValue = string.Empty;
                        // Same 64-bit then 32-bit registry lookup as checkVersion, but here a
                        // failure of both is fatal.
                        try
                        {
                            registry_version = Microsoft.Win32.Registry.GetValue(REG_PATH_64, "DisplayVersion", DefaultValue).ToString().Trim();
                        }
                        catch (Exception)
                        {
                            try
                            {
                                registry_version = Microsoft.Win32.Registry.GetValue(REG_PATH_32, "DisplayVersion", DefaultValue).ToString().Trim();
                            }
                            catch (Exception)
                            {
                                registry_version = string.Empty;
                                throw new Exception("Failed to get version from the registry.");
                            }
                        }

                        try
                        {
                            // The file's whole text, trimmed, becomes the second line of the About
                            // message.
                            using (StreamReader sr = new StreamReader(Path.Combine(icsPath, "supplement_ver.txt")))
                            {
                                supplement_version = sr.ReadToEnd().Trim();
                            }
                        }
                        catch (Exception)
                        {
                            throw new Exception("Failed to read supplement_ver.");
                        }

                        MessageBox.Show(string.Format("ICS Supplement Version installed: {0}{1}{2}", registry_version, Environment.NewLine, supplement_version), "About ICS Enforcer Supplement", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        log("registry version: " + registry_version);
                        log("supplement_ver.txt: " + supplement_version);
                        break;
                    case "burner":
                        {
                            // A burner request needs the command, username, password and at least
                            // one manifest segment.
                            if (req.Count < (int)burner_params.PARAMCOUNT)
                            {
                                throw new Exception("Firecracker: Not enough arguments.");
                            }
                            string username = req[(int)burner_params.USERNAME].ToString().Trim();
                            log("user " + username);
                            string password = req[(int)burner_params.PWD].ToString().Trim();

                            req.RemoveRange(0, (int)burner_params.OTHERS);
                            string manifest = string.Join("/", (string[])req.ToArray(typeof(string)));

                            // Percent-escapes are undone only after joining, so an escaped %2F
                            // stays inside its segment through the split.
                            manifest = Uri.UnescapeDataString(manifest);
                            log("manifest " + manifest);
                            // May end the process if the user accepts the update.
                            checkVersion(req, manifest);

                            Uri uri = new Uri(manifest);
                            string domain = uri.Scheme + "://" + uri.Host;
                            // Only scheme and host go to fetchProxy; its result is passed to the
                            // launched program as True or False.
                            bool proxyCondition = fetchProxy(domain);

                            // A manifest that is not a well-formed URL after unescaping is refused
                            // instead of launched.
                            if (uri.IsWellFormedOriginalString())
                            {
                                ProcessStartInfo startInfo = new ProcessStartInfo(icsPath + "firecracker.exe");
                                log("firecracker launch: " + startInfo.FileName);
                                // The four values go as one comma-separated argument: username,
                                // password, manifest and the proxy flag.
                                string launchArgs = username + "," + password + "," + manifest + "," + proxyCondition;
                                // Escapes for the Windows command line, since the whole list is
                                // wrapped in one pair of quotes: each quote gets a backslash, and
                                // backslashes right before it are doubled. Example: a\"b becomes
                                // a\\\"b.
                                launchArgs = Regex.Replace(launchArgs, "(\\\\*)\"", "$1$1\\\"");
                                // Backslashes at the very end are doubled so they do not escape
                                // the closing quote added next; c:\dir\ becomes c:\dir\\.
                                launchArgs = Regex.Replace(launchArgs, "(\\\\+)$", "$1$1");
                                startInfo.Arguments = "\"" + launchArgs + "\"";

                                try
                                {
                                    Process.Start(startInfo);
                                    log("firecracker launched successfully");
                                }
                                catch (Exception e)
                                {
                                    log("launch error " + e.ToString());
                                    // Rethrown with only the message, which the outer catch shows;
                                    // the full exception is already in the log.
                                    throw new Exception(e.Message);
                                }
                            }
                            else 
                            {
                                throw new Exception("Firecracker: Malformed manifest URL.  " + manifest);
                            }
                        }
                        break;
                    default:
                        throw new Exception("Unrecognized request.");
                }
            }
            catch (IOException ioe)
            {
                //IOException is triggered if the drive is unwritable.
                string message = "Cannot write to disk: " + ioe.Message;
                // Disk errors are shown and logged, then rethrown out of Main.
                MessageBox.Show(message);
                log("f: " + message);
                throw new Exception(message);
            }
            catch (Exception ex)
            {
                // log is called only if the writer already exists. The failure may have come from
                // opening the log itself, and a second attempt would throw inside this catch.
                if (swLog != null)
                {
                    log("f: " + ex.Message);
                }
                MessageBox.Show(ex.Message, caption, MessageBoxButtons.OK);
            }

            // Closing flushes and releases the log file; the writer is null if nothing was logged.
            if (swLog != null) { swLog.Close(); }
        }
    }
}
