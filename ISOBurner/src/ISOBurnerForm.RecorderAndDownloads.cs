/*
 * Drives the form's optical recorder, the burn and erase background workers, and the record
 * downloads. Recorder detection fills the burner combo and points a device monitor at the chosen
 * drive letter. Each media check sets discSize, and only blank media with waiting records triggers
 * assigning records to discs. Burn and erase workers get their settings as an object array, pass
 * them to BurnHelper, and report percentages that drive progressSummary; a finished burn selects
 * the next disc that still holds records. Each startNextDownload call starts one asynchronous
 * WebClient download for the record at the shared counter index, and handleDownloadError moves a
 * failed record to failedRecs and steps counter back.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.Xml;
using System.Drawing;
using System.Threading;
using System.Runtime.InteropServices;
using FileImage;

namespace ISOBurner
{
    public partial class ISOBurnerForm : Form
    {
        #region "Burn Recorder Methods"

        /// <summary>
        /// Reads the selected recorder's media state into the form and returns true only when the
        /// media is blank. Unknown media and non-blank media both return false, and with showError
        /// set they show a dialog and eject the tray. Any exception from the recorder lands in the
        /// outer catch, which also returns false.
        /// </summary>
        private bool refreshBurners(bool showError)
        {
            // Stays false on every path except the blank-media branch.
            bool refresh = false;

            // A null DataSource means InitBurnerSection found no recorders or failed, so there is
            // no recorder to query.
            if (burnerList.DataSource == null)
            {
                message.Text = "No Optical Burners Found";
                CommonUtils.Logger.log(GetType().Name, System.Reflection.MethodInfo.GetCurrentMethod().Name, message.Text);
                return refresh;
            }

            try
            {
                // The media state text is shown first; the branches below may overwrite it with a
                // more specific message.
                message.Text = FileImage.BurnHelper.GetMediaStateDescription(this.CrtRecorder);
                CommonUtils.Logger.log(GetType().Name, System.Reflection.MethodInfo.GetCurrentMethod().Name, message.Text);

                discType.Text = FileImage.BurnHelper.CurrentPhysicalMediaType(this.CrtRecorder).GetDescription();
                discType.BackColor = Color.White;

                // The description is compared case-insensitively by upper-casing it, so any
                // description beginning with "unknown" counts as no usable disc.
                if (discType.Text.ToUpper().StartsWith("UNKNOWN"))
                {
                    discType.BackColor = Color.Yellow;
                    // A zero size keeps the assignment check in the blank branch of a later
                    // refresh from using a stale capacity.
                    discSize = 0;
                    message.Text = string.Format("Tray is not closed OR no disc detected OR the disc type is not compatible with your optical drive.{0}Please insert a disc.", Environment.NewLine);
                    CommonUtils.Logger.log(GetType().Name, System.Reflection.MethodInfo.GetCurrentMethod().Name, message.Text);

                    // Dialogs and ejects happen only when the caller asks for them; background
                    // refreshes pass false.
                    if (showError)
                    {
                        MessageBox.Show(this, message.Text, "No Disc", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        try
                        {
                            message.Text = "";
                            if (this.CrtRecorder != null)
                            {
                                // Ejecting is skipped when no recorder is selected, but the dialog
                                // above has already been shown.
                                this.CrtRecorder.EjectMedia();
                                // Blocks the UI thread for one second before the drive is queried
                                // again.
                                System.Threading.Thread.Sleep(1000);
                                // The nested call passes false, so it shows no dialog and ejects
                                // nothing, which stops the recursion after one level. Its return
                                // value is discarded and this call still returns false.
                                refreshBurners(false);
                            }
                        }
                        catch (Exception ex)
                        {
                            // decodeError returns an empty string for errors it has no explanation
                            // for, and the raw exception message is used in that case.
                            string decodederror = iErrors.decodeError(ex.Message);      // see if this is an error we can explain
                            if (decodederror == string.Empty)
                                decodederror = ex.Message;

                            message.Text = string.Format("Problem ejecting the disc: {0}.", decodederror);
                            CommonUtils.Logger.log("e", GetType().Name, System.Reflection.MethodInfo.GetCurrentMethod().Name, decodederror + ex.ToString());
                        }
                    }
                }
                else if (! FileImage.BurnHelper.IsMediaBlank(this.CrtRecorder))
                {
                    // The size is still read for a non-blank disc, so discSize reflects the
                    // inserted media even though nothing will be burned to it.
                    discSize = getDiscBytes(this.CrtRecorder);
                    detectToolStripMenuItem.Enabled = true;
                    message.Text = "The disc is not empty.  Please insert an empty disc.";
                    CommonUtils.Logger.log(GetType().Name, System.Reflection.MethodInfo.GetCurrentMethod().Name, message.Text);

                    if (showError)
                    {
                        MessageBox.Show(this, message.Text, "Disc Not Empty", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        try
                        {
                            message.Text = "";
                            if (this.CrtRecorder != null)
                            {
                                this.CrtRecorder.EjectMedia();
                                System.Threading.Thread.Sleep(1000);
                                refreshBurners(false);
                            }
                        }
                        catch (Exception ex)
                        {
                            string decodederror = iErrors.decodeError(ex.Message);      // see if this is an error we can explain
                            if (decodederror == string.Empty)
                                decodederror = ex.Message;

                            message.Text = string.Format("Problem ejecting the disc: {0}.", decodederror);
                            CommonUtils.Logger.log("e", GetType().Name, System.Reflection.MethodInfo.GetCurrentMethod().Name, decodederror + ex.ToString());
                        }
                    }
                }
                else
                {
                    // This is the only branch that can make the method return true.
                    refresh = true;
                    // getDiscBytes may report zero, and the check below then skips assignment.
                    discSize = getDiscBytes(this.CrtRecorder);
                    CommonUtils.Logger.log(GetType().Name, System.Reflection.MethodInfo.GetCurrentMethod().Name, "Refresh reading disc size as " + discSize.ToString());

                    // Files are assigned only when the blank disc reports a size and records are
                    // waiting, so a zero size never drives the split. Records the user has spread
                    // over several discs keep their discs.
                    if (discSize > 0 && callRecs.Items.Count > 0 && discs.Count <= 1)
                    {
                        CommonUtils.Logger.log(GetType().Name, System.Reflection.MethodInfo.GetCurrentMethod().Name, "Files downloaded, but not yet assigned.  Assigning files now");
                        assignFilesToDisc();
                    }
                    else
                        CommonUtils.Logger.log(GetType().Name, System.Reflection.MethodInfo.GetCurrentMethod().Name, "Not assigning files.  Call Rec Count=" + callRecs.Items.Count.ToString() + " Discs count=" + discs.Count.ToString());
                }
                // The disc list is refreshed after all three branches, but not when an exception
                // jumps to the catch.
                updateDiscList();
            }
            catch (Exception ex)
            {
                // The recorder is asked again for its media type; if that fails too, the type shows as unknown.
                if (this.CrtRecorder != null)
                    try { discType.Text = FileImage.BurnHelper.CurrentPhysicalMediaType(this.CrtRecorder).GetDescription(); }
                    catch (Exception) { discType.Text = IMAPI2.Interop.IMAPI_MEDIA_PHYSICAL_TYPE.IMAPI_MEDIA_TYPE_UNKNOWN.GetDescription(); }
                else
                    discType.Text = IMAPI2.Interop.IMAPI_MEDIA_PHYSICAL_TYPE.IMAPI_MEDIA_TYPE_UNKNOWN.GetDescription();

                message.Text = "...";
                CommonUtils.Logger.log(GetType().Name, System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.Message);
            }

            return refresh;
        }

        /// <summary>
        /// Switching recorders re-reads the media without dialogs, then retargets the device
        /// monitor.
        /// </summary>
        private void burnerList_SelectedIndexChanged(object sender, EventArgs e)
        {
            refreshBurners(false);

            // The monitor exists only when init found a burner; before that there is nothing to
            // retarget.
            if (_devmon != null)
            {
                List<char> selectedDrives = new List<char>(1);
                // The first character of the combo text is taken as the drive letter; an empty
                // text would throw IndexOutOfRangeException.
                selectedDrives.Add(burnerList.Text[0]);
                _devmon.Drives = selectedDrives;
            }
        }

        private void DeviceEventAction(IList<char> drives, DeviceEventBroadcast eventType)
        {
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Initialize this particular program ISO Burner Form instance
        /// </summary>
        private void init()
        {
            // Holds at most the one drive letter of the default recorder.
            List<char> burners = new List<char>(1);

            InitBurnerSection();  // detect recorders on the system and select one by default

            // The drive letter comes from the first character of the selected combo text, as in
            // burnerList_SelectedIndexChanged.
            if (burnerList.DataSource != null)
                burners.Add(burnerList.Text[0]);

            // Initialize the device monitor for the selected drive

            if (_devmon == null && burners.Count > 0)
            {
                // The monitor is created once, and only when a burner was found; repeated init
                // calls reuse it.
                _devmon = new DeviceMonitor(this, VolumeFlags.Media, DeviceType.Volume, burners);
                _devmon.DeviceAction += new DeviceMonitor.DeviceEventHandler(DeviceEventAction);

                // Add an "Open with" entry for .iso files to the Explorer context menu
                string AppName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
                // The Explorer entry is registered in the same guarded block, so it is written
                // only the first time a monitor is created. %1 is the shell placeholder for the
                // clicked file's path, and the quotes keep paths with spaces intact.
                AddContextMenuItem(".iso", AppName, "Open with &" + AppName, "\"" + Application.ExecutablePath + "\" \"%1\"");
            }

            progressSummary.Value = 0;
        }

        /// <summary>
        /// Fills the burner combo from BurnHelper.RecordersInfo on the first call and disables the
        /// burn page when no recorder is usable. Later calls only refresh the media state of the
        /// current recorder.
        /// </summary>
        private void InitBurnerSection()
        {
            try
            {
                // Pending window messages are processed before recorder detection starts.
                Application.DoEvents();
                // Initialization only occurs if there is no current content in the combo:

                if (burnerList.DataSource == null)
                {
                    // Binding a null list leaves DataSource null, and that is what the next check
                    // and refreshBurners rely on.
                    burnerList.DataSource = FileImage.BurnHelper.RecordersInfo;

                    // Every control on the burn page is disabled in both failure cases, so the
                    // user cannot start a burn without a recorder.
                    if (burnerList.DataSource == null)
                    {
                        string msg = "Unable to detect the type of optical burner(s) available.";
                        LogAll("d", msg);                // put it in the log
                        foreach (Control ctl in burnPage.Controls)      // disable everything on the burn page
                            ctl.Enabled = false;
                        return;
                    }
                    else if (burnerList.Items.Count < 1)
                    {
                        string msg = "No Optical Drive";
                        LogAll("d", msg);                // put it in the log
                        foreach (Control ctl in burnPage.Controls)      // disable everything on the burn page
                            ctl.Enabled = false;
                        return;
                    }

                    // Select the first combo entry, by default

                    burnerList.SelectedIndex = 0;
                }
                else
                {
                    // A combo that is already filled only gets its media re-read, with no dialogs.
                    refreshBurners(false); // only test is fine (don't show no disc)
                }
            }
            catch (Exception ex)
            {
                LogAll("f", ex.ToString());
                // Clearing the binding makes refreshBurners report that no burner was found
                // instead of querying a broken recorder.
                burnerList.DataSource = null;
                MessageBox.Show(this, "Unexpected error while detecting optical burner.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // Runs on every path, including the early returns, so the progress bar always
                // spans 0 to 100 to match the workers' percentages.
                progressSummary.Maximum = 100;
            }
        }
        /// <summary>
        /// Logs under the program name at the given level.
        /// </summary>
        protected void LogAll(string level, string msg)
        {
            CommonUtils.Logger.log(level, CommonUtils.GlobalVariables.ProgramName, System.Reflection.MethodBase.GetCurrentMethod().Name, msg);
        }

        /// <summary>
        /// Logs under the program name through the logger overload that takes no level.
        /// </summary>
        protected void LogAll(string msg)
        {
            CommonUtils.Logger.log(CommonUtils.GlobalVariables.ProgramName, System.Reflection.MethodBase.GetCurrentMethod().Name, msg);
        }
        #endregion

        #region Utility Methods
        /// <summary>
        /// This means that the application will appear in the Windows Explorer's context menu.
        /// </summary>
        /// <param name="Extension">Extension that you want　to allow to open from Explorer's context menu.</param>
        /// <param name="MenuName">Name of Context Menu item.</param>
        /// <param name="MenuDescription">Text of Context Menu item.</param>
        /// <param name="MenuCommand">Command to run from Context Menu.</param>
        private static bool AddContextMenuItem(string Extension, string MenuName, string MenuDescription, string MenuCommand)
        {
            // Registers a shell verb under HKEY_CLASSES_ROOT and returns true once the command key
            // is written. Any exception, such as missing rights to write the registry, gives
            // false.
            bool ret = false;
            try
            {
                Microsoft.Win32.RegistryKey key;
                // The extension key's default value names the file type that holds shell verbs;
                // the key is opened writable so that value can be set.
                key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(Extension, true);
                if (key == null)
                {
                    // A new extension key is pointed at MenuName as its file type.
                    key = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(Extension);
                    key.SetValue("", MenuName);
                }
                string prgID = Convert.ToString(key.GetValue(""));
                // An extension key with an empty default value is also claimed for MenuName. An
                // existing non-empty type is kept, and the verb is added to that type.
                if (string.IsNullOrEmpty(prgID))
                {
                    key.SetValue("", MenuName);
                    prgID = MenuName;
                }
                key.Close();

                if (prgID.Length > 0)
                {
                    // For ".iso" with an existing type, say Foo.Image, the verb is written under
                    // Foo.Image\shell\<MenuName>.
                    key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(prgID, true);
                    if (key == null)
                        key = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(prgID);

                    // CreateSubKey builds the shell and verb levels too, so they need not exist
                    // beforehand.
                    string strName = @"shell\" + MenuName + @"\command";
                    Microsoft.Win32.RegistryKey key2 = key.CreateSubKey(strName);
                    if (key2 != null)
                    {
                        // The command key's default value is the command line Explorer runs.
                        key2.SetValue("", MenuCommand);
                        key2.Close();

                        // The verb key's default value is the text shown in the context menu.
                        key2 = key.OpenSubKey(@"shell\" + MenuName, true);
                        if (key2 != null)
                        {
                            key2.SetValue("", MenuDescription);
                            key2.Close();
                        }
                        // Success depends only on the command key being created; a failure to set
                        // the menu text still returns true.
                        ret = true;
                    }

                    key.Close();
                }
            }
            catch
            {
                ret = false;
            }

            return ret;
        }
        #endregion

        protected string makeISOName(int discNumber)
        {
            // LastIndexOf returns -1 when there is no dot, and Insert then throws
            // ArgumentOutOfRangeException.
            int lastDot = isoNameTemplate.LastIndexOf('.');
            // Inserts the disc number at the last dot: template "disc.iso" and discNumber 2 give
            // "disc2.iso". The template needs a dot.
            return isoNameTemplate.Insert(lastDot, discNumber.ToString());
        }


#region "BackgroundWorker Routines"
        /// <summary>
        /// Burns the ISO at isoName on the worker thread. Index 0 of the argument array goes to
        /// WriteStream as a string, index 1 is the invalidate flag, index 2 the speed and index 4
        /// the CAV flag. The WriteStream result becomes e.Result for RunWorkerCompleted.
        /// </summary>
        private void backgroundWorkerBurn_DoWork(object sender, DoWorkEventArgs e)
        {
            // Declared outside the try so the finally block can release it on every path.
            System.Runtime.InteropServices.ComTypes.IStream image = null;

            CommonUtils.Logger.log(GetType().Name, System.Reflection.MethodInfo.GetCurrentMethod().Name, "Into DoWork");
            try
            {
                object[] arguments = e.Argument as object[];
                // The image is loaded as a COM IStream because WriteStream takes that stream type.
                image = ImageRepository.LoadCOMStream(isoName);

                // BurnHelper gets the worker so it can report progress and see cancellation
                // through it.
                BurnHelper bh = new BurnHelper(_backgroundWorkerBurn);

                bool invalidateDisc = Convert.ToBoolean(arguments[1]);
                int spd = Convert.ToInt32(arguments[2]);
                // Media is always closed after the write; no argument controls this.
                bool closeMedia = true;
                bool cav = Convert.ToBoolean(arguments[4]);
                CommonUtils.Logger.log(GetType().Name, System.Reflection.MethodInfo.GetCurrentMethod().Name, string.Format("Calling Write String with init={0},forceClose={1},speed={2}, eject={3}, cav={4}", arguments[0].ToString(), invalidateDisc, spd, closeMedia, cav));

                if (image == null)
                    MessageBox.Show("null stream received");
                else if (bh == null)
                    MessageBox.Show("null bh received");

                CommonUtils.Logger.log(GetType().Name, System.Reflection.MethodInfo.GetCurrentMethod().Name, "sending " + arguments[0].ToString());
                // WriteStream runs synchronously on this worker thread until the burn ends or
                // throws.
                e.Result = bh.WriteStream(image, arguments[0].ToString(), "IMAPI2", invalidateDisc, spd, closeMedia, cav);

                CommonUtils.Logger.log(GetType().Name, System.Reflection.MethodInfo.GetCurrentMethod().Name, "BurnHelper.WriteStream launched and result = " + e.Result?.ToString());
            }
            catch (Exception ex)
            {
                CommonUtils.Logger.log("e", GetType().Name, System.Reflection.MethodInfo.GetCurrentMethod().Name, "error streamwrite");
                CommonUtils.Logger.log("e", GetType().Name, System.Reflection.MethodInfo.GetCurrentMethod().Name, "STREAMWRITE## error: " + ex.ToString());

                // -1 marks a failure, but it only reaches RunWorkerCompleted if the burn was
                // cancelled, because any other exception is rethrown.
                e.Result = -1;
                // An exception caused by a cancel request is turned into a cancelled result, so
                // RunWorkerCompleted takes the cancel branch instead of the error branch.
                if (_backgroundWorkerBurn.CancellationPending == true)
                {
                    e.Result = 1;
                    e.Cancel = true;
                }
                else
                  throw;
            }
            finally
            {
                CommonUtils.Logger.log("e", GetType().Name, System.Reflection.MethodInfo.GetCurrentMethod().Name, "releasing com object");
                // FinalReleaseComObject drops every reference count on the stream, so the image is
                // released even after a failed or cancelled burn.
                if (image != null)
                    Marshal.FinalReleaseComObject(image);
                CommonUtils.Logger.log("e", GetType().Name, System.Reflection.MethodInfo.GetCurrentMethod().Name, "finished do work");
            }
        }

        /// <summary>
        /// Maps burn percentages onto the progress bar. 99 switches to a marquee while the burn
        /// finishes, and 100 completes the bar and moves the selection to the next disc with
        /// records.
        /// </summary>
        private void backgroundWorkerBurn_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            CommonUtils.Logger.log(GetType().Name, System.Reflection.MethodInfo.GetCurrentMethod().Name, "Progress change " + e.ProgressPercentage.ToString());
            progressSummary.Value = e.ProgressPercentage;
            // At 99 the value no longer tracks the remaining work, so the bar shows indeterminate
            // motion instead.
            if (e.ProgressPercentage == 99)
            {
                progressSummary.Style = ProgressBarStyle.Marquee;
            }
            if (e.ProgressPercentage == 100) // closed
            {

                progressSummary.Style = ProgressBarStyle.Blocks;
                // The bar is filled to the top regardless of the reported value.
                progressSummary.Value = progressSummary.Maximum;
                showProgressBar(false);
                progressLbl.Text = "Burn Complete";

                // With no disc selected the search starts from index 0, so disc 1 is the first
                // candidate.
                int discNumber = 0;
                if (discList.SelectedItems.Count > 0)
                    discNumber = discList.SelectedItems[0].Index;

                // Skips empty discs. With three discs, disc 0 selected, disc 1 empty and disc 2
                // holding records, the loop moves discNumber to 1 and then selects disc 2. If no
                // later disc has records, the selection is left unchanged.
                while (discList.Items.Count - 1 > discNumber)
                {
                    if (discs[discNumber + 1].Items.Count > 0)
                    {
                        discList.Items[discNumber + 1].Selected = true;
                        break;
                    }
                    else discNumber++;
                }

                enableDetectCancel(true);
            }

            // A user state that is not a string sets the message to null, which clears it.
            message.Text = e.UserState as string;
            CommonUtils.Logger.log(GetType().Name, System.Reflection.MethodInfo.GetCurrentMethod().Name, message.Text);
        }

        /// <summary>
        /// Reports how the burn worker ended and puts the form back into its idle state. The three
        /// outcomes are exclusive, and all of them re-enable the disc list and buttons afterwards.
        /// </summary>
        void backgroundWorkerBurn_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            CommonUtils.Logger.log(GetType().Name, System.Reflection.MethodInfo.GetCurrentMethod().Name, "Into run worker completed");
            // Cancelled is set when DoWork set e.Cancel after a cancel request.
            if (e.Cancelled)
            {
                message.Text = "Burn cancelled";
                CommonUtils.Logger.log(GetType().Name, System.Reflection.MethodInfo.GetCurrentMethod().Name, message.Text);
            }
            else if (e.Error != null)
            {
                CommonUtils.Logger.log(GetType().Name, System.Reflection.MethodInfo.GetCurrentMethod().Name, "Run worker Completed error: " + e.Error.Message);
                // The full exception text is given to the decoder; an empty result means it has no
                // explanation, and the raw message and stack are shown instead.
                string error = iErrors.decodeError(e.Error.ToString());
                if (error != string.Empty)
                {
                    message.Text = "Error: " + error;
                }
                else
                    message.Text = "Error Burning: " + e.Error.Message + " " + e.Error.ToString();

                CommonUtils.Logger.log("e", GetType().Name, System.Reflection.MethodInfo.GetCurrentMethod().Name, message.Text);
            }
            else
            {
                message.Text = "Burn Complete.";
                CommonUtils.Logger.log(GetType().Name, System.Reflection.MethodInfo.GetCurrentMethod().Name, message.Text);
                progressSummary.Style = ProgressBarStyle.Blocks;
                // The bar is reset to zero here, while ProgressChanged at 100 had filled it.
                progressSummary.Value = 0;

                // Same next-disc search as in ProgressChanged, so a burn can end with the
                // following non-empty disc selected for the next run.
                int discNumber = 0;
                if (discList.SelectedItems.Count > 0)
                    discNumber = discList.SelectedItems[0].Index;

                while (discList.Items.Count - 1 > discNumber)
                {
                    if (discs[discNumber + 1].Items.Count > 0)
                    {
                        discList.Items[discNumber + 1].Selected = true;
                        break;
                    }
                    else discNumber++;
                }
                CommonUtils.Logger.log(GetType().Name, System.Reflection.MethodInfo.GetCurrentMethod().Name, "exit windows");
                MessageBox.Show("Burn Complete", "Burn Complete", MessageBoxButtons.OK);
                Org.Mentalis.Utilities.WindowsController.ExitWindows(Org.Mentalis.Utilities.RestartOptions.DoNothing, false);
            }
            CommonUtils.Logger.log(GetType().Name, System.Reflection.MethodInfo.GetCurrentMethod().Name, "enabling disc list");
            // Runs after all three outcomes, so the detect controls return even after an error or
            // cancel.
            enableDiscListArea(true); // show detect again

            CommonUtils.Logger.log(GetType().Name, System.Reflection.MethodInfo.GetCurrentMethod().Name, "detect cancel");
            enableDetectCancel(true);
            CommonUtils.Logger.log(GetType().Name, System.Reflection.MethodInfo.GetCurrentMethod().Name, "leaving method");
            // The audio type button is re-enabled after every burn outcome.
            changeAudioTypeBtn.Enabled = true;

        }

        private void repositoryAddFile(string path)
        {
            _repository.AddNewFile(path);
        }

        private void repositoryAddFolder(string path)
        {
            _repository.AddNewFolder(path);
        }

        /// <summary>
        /// Formats the media on the worker thread. Index 0 of the argument array goes to
        /// FormatMedia as a string and indices 1 and 2 as flags. Result 0 means success.
        /// </summary>
        private void backgroundWorkerErase_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                object[] arguments = e.Argument as object[];
                BurnHelper bh = new BurnHelper(_backgroundWorkerErase);
                // Runs on the worker thread, so the form control is set on the UI thread.
                BeginInvoke((MethodInvoker)(() => progressSummary.Value = 0));

                
                // FormatMedia runs synchronously and reports progress through the worker passed to
                // BurnHelper.
                bh.FormatMedia(arguments[0] as String, "IMAPI2", Convert.ToBoolean(arguments[1]), Convert.ToBoolean(arguments[2]));
                e.Result = 0;
            }
            catch (Exception)
            {
                // As in the burn worker, only a failure with a pending cancel becomes a cancelled
                // result; any other failure is rethrown into e.Error.
                e.Result = -1;
                if (_backgroundWorkerErase.CancellationPending == true)
                {
                    e.Result = 1;
                    e.Cancel = true;
                }
                else
                    throw;
            }
        }
  
        /// <summary>
        /// Setting a value outside the bar's range would throw ArgumentOutOfRangeException, and any
        /// exception here is ignored so a bad report does not stop the erase.
        /// </summary>
        private void backgroundWorkerErase_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                progressSummary.Value = e.ProgressPercentage;
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Shows the erase outcome and resets the progress bar; exceptions while updating the form
        /// are only logged.
        /// </summary>
        private void _backgroundWorkerErase_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (e.Cancelled == true)
                {
                    message.Text = "Formatting canceled the worker thread";
                }
                else if (e.Error != null)
                {
                    message.Text = "Error Formatting - " + e.Error.Message;
                }
                else
                {
                    // The success message is built from the ISO file name.
                    message.Text = String.Format("Formatting {0} ", Path.GetFileName(isoName));
                    Org.Mentalis.Utilities.WindowsController.ExitWindows(Org.Mentalis.Utilities.RestartOptions.DoNothing, false);
                }
                // Reset on all three outcomes, but skipped if setting a message above threw.
                progressSummary.Value = 0;
            }
            catch (Exception ex)
            {
                CommonUtils.Logger.log(GetType().Name, System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ToString());
            }
        }

        #endregion

        /// <summary>
        /// Shows or hides the failed-record panel together with its buttons; hiding also collapses
        /// the lower split panel so the record list takes its space.
        /// </summary>
        protected void showFailedRecs(bool isVisible)
        {
            failedRecs.Visible = isVisible;
            splitContainer1.Panel2Collapsed = !isVisible;
            selectAll.Visible = isVisible;
            clearAll.Visible = isVisible;
            skipBtn.Visible = isVisible;
            retryBtn.Visible = isVisible;
        }

        #region Button click events...

        /// <summary>
        /// Saves the downloaded records to a folder the user picks, with a CSV, an audio subfolder
        /// and, if chosen, a playlist and player files.
        /// </summary>
        private void startButton_Click(object sender, EventArgs e)
        {
            // Detect stays disabled for the whole save.
            enableDetect(false);
            // When no audio type is chosen yet the user is asked for one, and the save stops if
            // that returns false.
            if (selectedAudioType == audioType.none)
                if (!changeAudioType())
                {
                    return;
                }
            toggleButtonVisible(false);
            // The buttons hidden before the dialog come back at the end, whether the dialog is
            // confirmed or cancelled.
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                string folderSelected = folderBrowserDialog1.SelectedPath;
                string basePath = CommonUtils.GlobalVariables.workingFolder;
                createCSV(folderSelected);
                int saveFileCounter = 0;
                message.Text = "Saving files..." + saveFileCounter.ToString() + "/" + actualDownloads.ToString();
                if (!File.Exists(folderSelected + Path.DirectorySeparatorChar + "audio"))
                    Directory.CreateDirectory(folderSelected + Path.DirectorySeparatorChar + "audio");

                // Only the top level of the working folder is copied; subfolders are not searched.
                string[] files = Directory.GetFiles(basePath, "*.*", SearchOption.TopDirectoryOnly);
                foreach (string file in files)
                {
                    // Every file except .xml and .iso files is treated as audio. The extension
                    // test is case-sensitive, so an upper-case ".ISO" would be copied.
                    if (!file.EndsWith(".xml") && !file.EndsWith(".iso"))
                    {
                        // The working-folder prefix is swapped for the audio subfolder, keeping
                        // the file name. Existing files are overwritten.
                        File.Copy(file, file.Replace(basePath, folderSelected + Path.DirectorySeparatorChar + "audio"), true);
                        saveFileCounter++;
                        // The count is shown against actualDownloads, so the two can differ when
                        // the working folder holds other files.
                        message.Text = "Saving files..." + saveFileCounter.ToString() + "/" + actualDownloads.ToString();
                    }
                }

                CommonUtils.Logger.log(GetType().Name, System.Reflection.MethodInfo.GetCurrentMethod().Name, "spx type downloaded=" + spxAudioTypeDownloaded.ToString() + " addPlayerFiles=" + addPlayerFilesMenuItem.Checked.ToString());
                if (addPlayerFilesMenuItem.Checked)
                {
                    // create playlist file and copy into save folder
                    string playlistFile = createPlayList(CommonUtils.GlobalVariables.workingFolder, callRecs);
                    // The playlist is built in the working folder first, then copied into the
                    // audio subfolder.
                    File.Copy(playlistFile, folderSelected + Path.DirectorySeparatorChar + "audio" + Path.DirectorySeparatorChar + "playlist.txt", true);

                    //Copy the player files to the new location
                    foreach (string file in advancedPlayerFilesForLocalSave)
                    {
                        CommonUtils.Logger.log(GetType().Name, System.Reflection.MethodInfo.GetCurrentMethod().Name, "Adding Player Files " + advancedPlayerFolder + Path.DirectorySeparatorChar + file + " to " + folderSelected + Path.DirectorySeparatorChar + file);
                        // These three player files go to the save folder's root, and every other
                        // player file goes into a lib subfolder.
                        if (file == "autorun.inf" || file == "Playback.exe" || file == "Playback.exe.config")
                        {
                            File.Copy(advancedPlayerFolder + Path.DirectorySeparatorChar + file, folderSelected + Path.DirectorySeparatorChar + file, true);
                        }
                        else
                        {
                            if (!File.Exists(folderSelected + Path.DirectorySeparatorChar + "lib"))
                                Directory.CreateDirectory(folderSelected + Path.DirectorySeparatorChar + "lib");
                            File.Copy(advancedPlayerFolder + Path.DirectorySeparatorChar + file, folderSelected + Path.DirectorySeparatorChar + "lib" + Path.DirectorySeparatorChar + file, true);
                        }
                    }
                }

                MessageBox.Show("Files saved to " + folderSelected, "Files Saved", MessageBoxButtons.OK);
                message.Text = "Files saved to " + folderSelected;
            }
            toggleButtonVisible(true);
        }

        /// <summary>
        /// Writes one line per record, its name plus a file extension, to playlist.txt in path and
        /// returns that file's path.
        /// </summary>
        public string createPlayList(string path, ListView disc)
        {
            string fname = path + Path.DirectorySeparatorChar + "playlist.txt";
            StreamWriter sw = new StreamWriter(fname);
            foreach (System.Windows.Forms.ListViewItem item in disc.Items)
            {
                // The sixth subitem holds a comma-separated format description; only its first
                // field is used below.
                string formats = item.SubItems[6].Text; // example formatType: Wav, duration: 19.46, bytes: 698202
                string fileFormat = Enum.GetName(typeof(audioType), this.selectedAudioType); // requested format (wav, mp3, spx)
                string formatType = formats.Split(new char[] { ',' })[0];
                // A downloaded file in the requested format in the working folder wins, whatever
                // the description lists.
                if (File.Exists(CommonUtils.GlobalVariables.workingFolder + Path.DirectorySeparatorChar + item.SubItems[4].Text + "." + fileFormat))
                {
                    formatType = fileFormat;
                }
                else
                {
                     // Otherwise the requested format name is removed from the first field. With
                     // mp3 requested and a first field of "Wav", the line becomes "name.Wav"; a
                     // first field of just "mp3" leaves nothing, and mp3 is used. Replace is
                     // case-sensitive.
                     formatType = formatType.Replace(fileFormat,"");
                    if (formatType == "")
                    {
                        formatType = fileFormat;
                    }
                }
                CommonUtils.Logger.log(GetType().Name, System.Reflection.MethodInfo.GetCurrentMethod().Name, "specs...fmts: "+ formats + ", req: "+ fileFormat + ", avail: "+ formatType);
                // The fifth subitem is the record's base file name, the same one used when
                // downloading.
                string filestring = item.SubItems[4].Text + "." + formatType;
                sw.Write(filestring + Environment.NewLine);
            }
            // The writer is closed before the path is returned, so the caller can copy the
            // finished file.
            sw.Close();
            return fname;
        }


        /// <summary>
        /// Tracks progress for a record in the main list, looked up by the name sent in the
        /// client's query string.
        /// </summary>
        void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            try
            {
                string fName = ((WebClient)sender).QueryString["name"];
                ListViewItem item = callRecs.Items[fName];

                if (item != null)
                {
                    // The item's Tag holds the bytes counted for it as text. While it is zero the
                    // expected size is added once to bytesDownloaded and stored in Tag, so later
                    // events for the same file do not count it again. For example, Tag 0 and
                    // 698202 expected bytes give bytesDownloaded plus 698202 and Tag 698202.
                    if (long.Parse(item.Tag.ToString()) == 0)
                    {
                        bytesDownloaded += e.TotalBytesToReceive;
                        item.Tag = long.Parse(item.Tag.ToString()) + e.TotalBytesToReceive;
                    }

                    // A pending cancel aborts this client's download on its next progress event
                    // and shows the record as listed again.
                    if (cancel)
                    {
                        ((WebClient)sender).CancelAsync();
                        item.ForeColor = CommonUtils.GlobalVariables.LISTED;
                    }
                    else
                    {

                        // The single file progress bar shows whichever download reported last.
                        progressFileActivity.Value = e.ProgressPercentage;

                        item.ForeColor = CommonUtils.GlobalVariables.DOWNLOADING;
                    }
                }
            }
            catch (Exception ex)
            {
                CommonUtils.Logger.log(GetType().Name, System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.Message);
            }
        }

        /// <summary>
        /// Same lookup as the main progress handler, but against failedRecs for retried downloads.
        /// </summary>
        void client_RetryProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            string fName = ((WebClient)sender).QueryString["name"];
            ListViewItem item = failedRecs.Items[fName];

            if (item != null)
            {
                item.ForeColor = CommonUtils.GlobalVariables.DOWNLOADING;
            }

            // The progress bar is updated even when the record is not found.
            progressFileActivity.Value = e.ProgressPercentage;
        }

        /// <summary>
        /// Starts one asynchronous download for the record at counter and then advances counter.
        /// Callers must keep counter below the number of items in callRecs, or the indexer throws.
        /// </summary>
        private void startNextDownload()
        {
            CommonUtils.Logger.log(GetType().Name,
                    System.Reflection.MethodInfo.GetCurrentMethod().Name,
                    "STARTNEXTDOWNLOAD item#" + counter.ToString() + " list len: " + callRecs.Items.Count.ToString());
            ListViewItem item = callRecs.Items[counter];

            string downloadTypeName = System.Enum.GetName(typeof(audioType), this.downloadAudioType);
            // The format description must name the current download type; otherwise a fallback
            // type is taken from the description.
            if (!item.SubItems[6].Text.Contains(downloadTypeName))
            {
                string formatsString = item.SubItems[6].Text;
                string audioFormatType = formatsString.Split(new char[] { ',' })[0]; // example formatstype: Wav, Duration: 27.2400, Bytes: 1047204
                // The first field with the download type name removed must parse as an audioType
                // member, ignoring case, or Enum.Parse throws.
                audioFormatType = audioFormatType.Replace(downloadTypeName, "");
                // The message is shown only when the fallback differs from the type the user
                // selected.
                string requested = System.Enum.GetName(typeof(audioType), this.selectedAudioType).ToUpper();

                if (audioFormatType.ToUpper() != requested)
                {
                    this.message.Text = requested + " is not an available download format for one or more records. " + audioFormatType.ToUpper() + " will be downloaded for those records.";
                }
                // Falls back to the first listed format when the chosen download type is absent,
                // whatever its case.
                this.downloadAudioType = (audioType)Enum.Parse(typeof(audioType), audioFormatType, true);
                // MP3 compression is switched off when the download type falls back, so the gzip
                // check below does not use it for the new type.
                compressMP3MenuItem.Checked = false;
                audioTypeLbl.Text = System.Enum.GetName(typeof(audioType), this.selectedAudioType);
            }


            // The fourth subitem is the record's base URL, and the credentials and type are
            // appended as query parameters.
            string url = string.Format("{0}&username={1}&auth_key={2}&audiotype={3}", item.SubItems[3].Text, username, password, System.Enum.GetName(typeof(audioType), this.downloadAudioType));

            // This callback is process-wide through ServicePointManager and accepts a server
            // certificate only when there are no SSL policy errors.
            ServicePointManager.ServerCertificateValidationCallback = (s, c, ch, er) => { return er == SslPolicyErrors.None; };

            WebClient client = new WebClient();
            // The proxy is chosen for the record's URL and set on the client passed by reference.
            useDefaultProxy(ref client, item.SubItems[3].Text);

            client.Headers.Add("user-agent", Application.ProductName + " v" + Application.ProductVersion + " (ISOBurnerForm.startNextDownload)");
            client.Headers["X-Requested-With"] = "XMLHttpRequest";

            // Same URL with the credentials masked, for the log only.
            string urlLog = string.Format("{0}&username={1}&auth_key={2}&audiotype={3}", item.SubItems[3].Text, "****", "****", System.Enum.GetName(typeof(audioType), this.downloadAudioType));
            string fileName = item.SubItems[4].Text + "." + System.Enum.GetName(typeof(audioType), this.downloadAudioType);
            // Gzip is requested only for an MP3 or WAV download whose compress option is checked,
            // and the saved file then gets a .gz suffix.
            if ((((this.downloadAudioType == audioType.mp3) && (this.compressMP3MenuItem.Checked)) || ((this.downloadAudioType == audioType.wav) && (this.compressWAVMenuItem.Checked))))
            {
                client.Headers.Add("Accept-Encoding", "gzip");
                client.Headers["X-Requested-With"] = "XMLHttpRequest";
                fileName = fileName + ".gz";
            }

            // WebClient appends these pairs to the request address, and the progress handlers read
            // "name" back to find the list item.
            client.QueryString.Add("name", item.Text);          // record name
            client.QueryString.Add("dlname", fileName);         // filename for download
            client.QueryString.Add("typerequested", this.selectedAudioType.ToString()); // requested download type

            // Each call makes a new client with its own handlers, so concurrent downloads report
            // through separate senders.
            client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(client_DownloadProgressChanged);
            client.DownloadFileCompleted += new AsyncCompletedEventHandler(webClient_downloadFileCompleted);
            var url_uri = new Uri(url);

            // log the request url filtered for username/password...
            CommonUtils.Logger.log(GetType().Name,
                                        System.Reflection.MethodInfo.GetCurrentMethod().Name,
                                        urlLog + " time: " + DateTime.Now.ToString());

            // The file is saved into the working folder under fileName, and the list item is
            // passed as the user state of the asynchronous call.
            client.DownloadFileAsync(
                url_uri,
                CommonUtils.GlobalVariables.workingFolder + Path.DirectorySeparatorChar.ToString() + fileName, item);

            // Annotation files are fetched only when enabled and when the record's format
            // description does not contain "spx".
            if ((downloadAnnotation) && !item.SubItems[6].Text.Contains("spx"))
            {
                downloadAnnotationFile(item);
            }
            // counter moves on as soon as the download starts, not when it finishes.
            counter += 1;
        } // startNextDownload

        /// <summary>
        /// Moves a failed record from the main list to the failed list, marks it red and puts the
        /// error text in its second column. A name that is not in callRecs is only logged.
        /// </summary>
        public void handleDownloadError(string fname, string error)
        {
            ListViewItem item = callRecs.Items[fname];
            CommonUtils.Logger.log(GetType().Name, System.Reflection.MethodInfo.GetCurrentMethod().Name, "Call rec found: " + (item == null ? "false" : "true fname=" + fname));
            if (item != null)
            {
                // Removing the item shifts every later record down one index in callRecs.
                callRecs.Items.Remove(item);
                failedRecs.Items.Add(item);
                item.ForeColor = Color.Red;
                item.SubItems[1].Text = error;
                // Stepping counter back follows that shift, so the next startNextDownload gets the
                // record that moved into the freed index instead of skipping it.
                counter--;
            }
        }
#endregion

    } // partial class
} // namespace
