/*
 * Handles the form's menu items, buttons and list events: it shows how full each planned disc is,
 * ejects, closes or formats the current recorder's medium, moves call records between the failed,
 * skipped and disc lists, and retries failed downloads. Each disc ListView keeps its used byte
 * count as text in its Tag, and updateDiscList and burnButton_Click compare that count with the
 * shared discSize. Retry downloads run asynchronously through WebClient.
 * webClient_retryFileCompleted moves a successful row into callRecs, decompresses it and converts
 * it to the chosen format, and finishDownload then decides whether the burning controls can
 * appear. enableDiscListArea, enableDetectCancel and showDiscListArea switch groups of controls on
 * and off around a burn.
 */
using CommonUtils;
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using FileImage;
using System.Text;
using System.Diagnostics;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Logger = CommonUtils.Logger;
using System.Reflection;


namespace ISOBurner
{
    public partial class ISOBurnerForm : Form
    {

        // Update the discList ListView within the UI with information on how much space each disc is taking up and
        // how much remains
        private void updateDiscList()
        {
            // Nothing is recalculated while the disc list is hidden, so this must be called again
            // once the list is shown.
            if (discList.Visible == true)
            {
            // Only a negative discSize reaches the else branch, which marks every row as No Disc;
            // zero and positive sizes are handled disc by disc.
            if (discSize >= 0)
            {
                foreach (ListViewItem item in discList.Items)
                {
                    // Rows map to discs by position: row 0 is disc 1, which matches the 1-based
                    // keys of the discs dictionary.
                    int discNum = item.Index + 1;
                    if (discs.ContainsKey(discNum) && discs[discNum] != null)
                    {
                        // The disc's Tag holds its used bytes as text; a Tag that doesn't parse as
                        // a number makes long.Parse throw here.
                        long discUsage = long.Parse(discs[discNum].Tag.ToString());
                        // Usage is shown as a share of the medium, e.g. 350,000,000 bytes used of
                        // 700,000,000 prints 50.00%; a zero size means no medium, so no division
                        // is made.
                        if (discSize > 0)
                            item.SubItems[1].Text = ((double)discUsage / discSize).ToString("P2");
                        else
                            item.SubItems[1].Text = "No Disc";
                        // A full or overfull disc turns yellow; with discSize 0, any usage, even 0
                        // bytes, counts as full.
                        item.SubItems[1].BackColor = (discUsage >= discSize ? Color.Yellow : Color.White);
                        Logger.log(this.GetType().Name, MethodBase.GetCurrentMethod().Name, "disc# " + discNum + " Bytes used: " + discUsage + " DiscSize: " + discSize);
                        // Without this the item's own style would override the sub-item back
                        // colour set above.
                        item.UseItemStyleForSubItems = false;
                    }
                }
                // Once at least one disc row exists, the disc controls and detect/cancel are
                // switched back on.
                if (discList.Items.Count > 0)
                {
                    enableDiscListArea(true);
                    enableDetectCancel(true);
                }
            }
            else
            {
                foreach (ListViewItem item in discList.Items)
                {
                    item.SubItems[1].Text = "No Disc";
                }
            }
            }
        }

        /// <summary>
        /// Saves the configuration, deletes this product's folder under logFolder and ends the
        /// application; the growing run of dots in the message gives visible progress while this
        /// runs on the UI thread.
        /// </summary>
        private void exitProcessing()
        {
            message.Text = "Firecracker is exiting....please wait..";
            progressFileActivity.Style = ProgressBarStyle.Marquee;
            message.Text = "Firecracker is exiting....please wait....";

            // save config
            saveConfig();
            message.Text = "Firecracker is exiting....please wait......";

            // A failure to delete the folder is only logged, so the exit still goes ahead.
            try
            {
                if (Directory.Exists(logFolder + Path.DirectorySeparatorChar + Application.ProductName))
                    Directory.Delete(logFolder + Path.DirectorySeparatorChar + Application.ProductName, true);
            }
            catch (Exception exception)
            {
                Logger.log(this.GetType().Name, MethodInfo.GetCurrentMethod().Name, "Unable to exit: " + exception.ToString());
            }

            Application.Exit();
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // exitProcessing overwrites this text almost at once with its own progress messages.
            message.Text = "Firecracker is exiting....please wait";
            exitProcessing();
        }

        /// <summary>
        /// Ejects the current recorder's medium, then rereads the drives so the form reflects the
        /// empty tray; with no recorder it does nothing.
        /// </summary>
        private void ejectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // ejecting the disc
            try
            {
                message.Text = String.Empty;
                if (CrtRecorder != null)
                {
                    CrtRecorder.EjectMedia();
                    // The one-second pause gives the drive time to eject before refreshBurners
                    // reads its state again.
                    System.Threading.Thread.Sleep(1000);
                    refreshBurners(false);
                }
            }
            catch (Exception exception)
            {
                // decodeError turns the exception message into readable text; an empty result
                // means no match, so the raw message is shown instead.
                String errorString = iErrors.decodeError(exception.Message);
                if (errorString == String.Empty)
                {
                    errorString = exception.Message;
                }
                message.Text = String.Format("Problem ejecting the disc: {0}.", errorString);
                Logger.log("e",this.GetType().Name, MethodInfo.GetCurrentMethod().Name, errorString + exception.ToString());
            }
        }

        /// <summary>
        /// Closes the tray of the current recorder, if there is one, and puts any error in the
        /// status message.
        /// </summary>
        private void closeTrayToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                message.Text = String.Empty;
                if (CrtRecorder != null)
                    CrtRecorder.CloseTray();
            }
            catch (Exception exception)
            {
                // The decoded text is written straight into the message; when it is empty, a
                // generic text with the raw message and a reboot hint replaces it, otherwise it
                // gets a prefix. The final text is also logged.
                message.Text = iErrors.decodeError(exception.Message);
                if (message.Text == String.Empty)
                {
                    message.Text = String.Format("Error attempting to close disc tray {0}.{1}A reboot may resolve the problem.", exception.Message, Environment.NewLine);
                }
                else
                {
                    message.Text = "Error attempting to close disc tray.  " + message.Text;
                }
                Logger.log("e",this.GetType().Name, MethodInfo.GetCurrentMethod().Name, message.Text + exception.ToString());
            }
        }

        /// <summary>
        /// Starts a quick erase of the current medium on a background worker after checking that
        /// the medium can be written.
        /// </summary>
        private void quickFormatToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                message.Text = String.Empty;

                // The format is refused when the recorder can't write the medium, which covers an
                // open tray, no disc or a medium it can't use.
                if (!BurnHelper.CanWriteMedia(CrtRecorder))
                {
                    MessageBox.Show(this, "The tray is ejected or there is no disc.", "Tray Ejected", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    Logger.log(this.GetType().Name, MethodInfo.GetCurrentMethod().Name, "CanWriteMedia failed before format request; Incompatible media?");
                    return;
                }

                // A blank disc only triggers a question; answering Yes still formats it.
                if (BurnHelper.IsMediaBlank(CrtRecorder) && MessageBox.Show(this, "The disk is already blank; do you want to continue?", "Disc Is Empty", MessageBoxButtons.YesNo) == DialogResult.No)
                    return;

                string selectedDisc = this.CrtRecorder.ActiveDiscRecorder;
                // The recorder id and two flags go to the erase worker as one object array, so
                // their order here is what the worker receives.
                object[] eraseArgs = new object[3];
                eraseArgs[0] = selectedDisc;
                eraseArgs[1] = true;
                eraseArgs[2] = false;
                // The summary bar is reset to a 0–100 range before the worker starts reporting
                // progress.
                this.progressSummary.Maximum = 100;
                this.progressSummary.Value = 0;
                this._backgroundWorkerErase.RunWorkerAsync(eraseArgs);
            }
            catch (Exception ex)
            {
                message.Text = ex.Message;
                Logger.log("e", this.GetType().Name, MethodInfo.GetCurrentMethod().Name, ex.ToString());
            }
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AboutBox FirecrackerAboutBox = new AboutBox();
            FirecrackerAboutBox.ShowDialog();
        }

        /// <summary>
        /// Opens the PDF manual from the install folder with the shell's default viewer; if it
        /// can't be started, the error is logged and reported to the user.
        /// </summary>
        private void helpDocumentToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string helpFile = installFolder + Path.DirectorySeparatorChar + "firecracker.pdf";
            LogAll("Help doc at " + helpFile);
            try
            {
                System.Diagnostics.Process.Start(helpFile);
            }
            catch (Exception)
            {
                string errorString = "Help document missing";
                LogAll("e", errorString);
                MessageBox.Show(this, "Sorry, but the Help Document is missing. Please call QuariRix.");
            }
        }

        /// <summary>
        /// Opens this run's log, named from the product name and burnID, in the ICS folder under
        /// TEMP; if that fails, the ICS folder itself is opened instead.
        /// </summary>
        private void viewLogToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(Environment.GetEnvironmentVariable("TEMP") + Path.DirectorySeparatorChar + "ICS" + Path.DirectorySeparatorChar + Application.ProductName + burnID + ".Log");
            }
            catch (Exception exception)
            {
                System.Diagnostics.Process.Start(Environment.GetEnvironmentVariable("TEMP") + Path.DirectorySeparatorChar + "ICS");
            }
        }

        /// <summary>
        /// Opens manifest.xml from the working folder; if that fails, the ICS folder under TEMP is
        /// opened instead.
        /// </summary>
        private void viewManifestToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(CommonUtils.GlobalVariables.workingFolder + Path.DirectorySeparatorChar + "manifest.xml");
            }
            catch (Exception exception)
            {
                System.Diagnostics.Process.Start(Environment.GetEnvironmentVariable("TEMP") + Path.DirectorySeparatorChar + "ICS");
            }
        }

        /// <summary>
        /// Writes the callRecs list to a playlist file named by burnID, then starts Playback.exe
        /// with that playlist's path as its only argument.
        /// </summary>
        private void playToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                string uri = installFolder + "Playback.exe";

                string playListFile = Environment.GetEnvironmentVariable("TEMP") + Path.DirectorySeparatorChar + "ICS" + Path.DirectorySeparatorChar + "Firecracker" + Path.DirectorySeparatorChar + burnID;

                // write the playlist of calls to play
                createPlayList(playListFile, callRecs);

                // get the Shim player.
                ProcessStartInfo playerStart = new ProcessStartInfo(uri);

                Logger.log(this.GetType().Name, MethodInfo.GetCurrentMethod().Name, "Launch shim player: " + playerStart.FileName);
                playerStart.Arguments = playListFile;
                // The inner catch covers only the player launch and logs it; the outer catch
                // covers building the playlist and shows the same message.
                try
                {
                    System.Diagnostics.Process.Start(playerStart);
                    Logger.log(this.GetType().Name, MethodInfo.GetCurrentMethod().Name, "Shim player launched successfully.");
                }
                catch (Exception exception)
                {
                    Logger.log(this.GetType().Name, MethodInfo.GetCurrentMethod().Name, "Shim player launch error: " + exception.Message);
                    MessageBox.Show("Problem launching ICS Player. Please save locally and select \"Playback.exe\" from the saved file location.");
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show("Problem launching ICS Player. Please save locally and select \"Playback.exe\" from the saved file location.");
            }
        }

        private void callRecs_MouseLeave(object sender, EventArgs e)
        {
            // Clears the tooltip so it doesn't linger after the pointer leaves the list.
            toolTip2.SetToolTip(this.callRecs, "");
        }

        /// <summary>
        /// Shows or hides the disc-planning controls; showing them swaps startBurnButton for the
        /// highlighted burnButton and selects the first disc, so Burn and Rename have a target.
        /// </summary>
        protected void showDiscListArea(bool visible)
        {
            if (visible)
            {
                burnButton.Visible = true;
                burnButton.BackColor = Color.Yellow;
                startBurnButton.Visible = false;
            }
            else
            {
                burnButton.Visible = false;
            }

            renameButton.Visible = visible;
            addBtn.Visible = visible;

            discList.Visible = visible;
            discLbl.Visible = visible;
            if (visible && discList.Items.Count > 0)
            {
                discList.Items[0].Selected = true;
            }
        }

        /// <summary>
        /// Enables or disables the disc-planning controls. Enabling also makes the list and
        /// burnButton visible, while disabling only greys them out and resets the burn button's
        /// colour.
        /// </summary>
        protected void enableDiscListArea(bool enable)
        {
            discLbl.Enabled = enable;
            burnButton.Enabled = enable;
            addBtn.Enabled = enable;
            renameButton.Enabled = enable;
            discList.Enabled = enable;
            if (enable)
            {
                discList.Visible = true;
                burnButton.Visible = true;
                burnButton.BackColor = Color.Yellow;
                startBurnButton.Visible = false;
            }
            else
            {
                burnButton.BackColor = Control.DefaultBackColor;
            }

        }

        /// <summary>
        /// Toggles the cancel button together with both detect controls, the menu item and the
        /// button.
        /// </summary>
        protected void enableDetectCancel(bool enable)
        {
            cancelButton.Enabled = enable;
            this.enableDetect(enable);
        }
        protected void enableDetect(bool enable)
        {
            detectToolStripMenuItem.Enabled = enable;
            btnDetectDisc.Enabled = enable;
        }

        /// <summary>
        /// Checks the selected disc, asks for confirmation, builds an ISO image of it and hands it
        /// to InvokeBurner. Controls are locked for the burn and unlocked here only if building the
        /// image fails.
        /// </summary>
        private void burnButton_Click(object sender, EventArgs e)
        {
            int selDisc = -1;
            toggleButtonVisible(false);
            // The medium is detected and the drives reread first, so discSize is current for the
            // checks below; when refreshBurners returns false, nothing else happens.
            detectDisc();
            if (refreshBurners(false))
            {
                // see if the disc list has a disc selected
                if (discList.SelectedItems.Count > 0)
                {
                    // Disc numbers are 1-based: the first row gives selDisc 1, the key used in
                    // discs.
                    selDisc = discList.SelectedIndices[0] + 1;
                }

                if (discList.SelectedItems.Count == 0)
                {
                    MessageBox.Show("No disc selected.  Please select a disc, then press the Burn Button.", "Which Disc?", MessageBoxButtons.OK, MessageBoxIcon.Question);
                    return;
                }
                else if (discSize == 0)
                {
                    // discSize 0 means detection found no usable medium.
                    MessageBox.Show("No disc in tray or tray is not closed.", "No Disc", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                else if (selDisc >= 0 && discs[selDisc].Items.Count == 0)
                {
                    MessageBox.Show("No call records on this disc.  Drag and drop call records to the disc before pressing the Burn Button.", "Nothing to Burn", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                else if (long.Parse(discs[selDisc].Tag.ToString()) > discSize)
                {
                    MessageBox.Show("Disc size exceeded.  Moves some files off this disc and try again.", "Disc Size Exceeded", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                string prompt = discList.SelectedItems[0].SubItems[0].Text;
                message.Text = "Preparing to burn...";
                if (MessageBox.Show(String.Format("Are you sure you want to burn Disc {0}?", prompt), "Are You Sure?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    // Before building, the file progress bar is hidden, the summary progress is
                    // shown, and every control that could change the plan or start another action
                    // is disabled.
                    progressFileActivity.Visible = false;
                    showProgressBar(true);
                    enableDiscListArea(false);
                    enableDetectCancel(false);
                    toggleButtonEnabled(false);
                    changeAudioTypeBtn.Enabled = false;
                    // When buildISOFile returns false there is no image, so the same controls are
                    // restored and the user can try again.
                    if (buildISOFile(discs[selDisc], selDisc))
                    {
                        InvokeBurner(selDisc);
                    }
                    else
                    {
                        enableDiscListArea(true);
                        showProgressBar(false);
                        enableDetectCancel(true);
                        changeAudioTypeBtn.Enabled = true;
                        toggleButtonEnabled(true);
                    }
                }
                else
                {
                    message.Text = "Burn Cancelled";
                }
            }
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // Cancel here means leaving the whole application, not stopping a single operation.
            DialogResult result = MessageBox.Show("Are you sure you want to exit Firecracker?", "Cancel Requested", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
            if (result == DialogResult.OK)
            {
                message.Text = "Firecracker is exiting....please wait";
                // The cancel field is set before the exit steps run.
                this.cancel = true;
                exitProcessing();
            }
        }

        private void failedRecs_MouseMove(object sender, MouseEventArgs e)
        {
            // The tooltip follows the row under the pointer and is cleared over empty space.
            ListViewItem hoveredItem = failedRecs.GetItemAt(e.X, e.Y);
            if (hoveredItem == null)
            {
                toolTip2.SetToolTip(this.failedRecs, "");
                return;
            }
            // It shows the row's second column, which a failed retry fills with the error message.
            toolTip2.SetToolTip(this.failedRecs, hoveredItem.SubItems[1].Text);
        }

        private void selectAll_Click(object sender, EventArgs e)
        {
            // Checks every failed row so the skip or retry buttons act on all of them.
            foreach (ListViewItem item in failedRecs.Items)
                item.Checked = true;
        }

        private void failedRecs_DragEnter(object sender, DragEventArgs e)
        {
            // A drop is allowed only when the drag data includes the ListView selected-items
            // format that DoDragDrop of SelectedItems supplies; any match sets Move.
            for (int i = e.Data.GetFormats().Length - 1; i >= 0; i--)
            {
                if (e.Data.GetFormats()[i].Equals("System.Windows.Forms.ListView+SelectedListViewItemCollection"))
                {
                    e.Effect = DragDropEffects.Move;
                }
            }
        }

        private void skippedRecs_DragEnter(object sender, DragEventArgs e)
        {
            for (int i = e.Data.GetFormats().Length - 1; i >= 0; i--)
            {
                if (e.Data.GetFormats()[i].Equals("System.Windows.Forms.ListView+SelectedListViewItemCollection"))
                {
                    e.Effect = DragDropEffects.Move;
                }
            }
        }

        /// <summary>
        /// Moves the selected skipped rows back to the failed list; the rows are taken from
        /// skippedRecs' own selection, not from the drop data.
        /// </summary>
        private void failedRecs_DragDrop(object sender, DragEventArgs e)
        {
            foreach (ListViewItem item in this.skippedRecs.SelectedItems)
            {
                this.skippedRecs.Items.Remove(item);
                this.failedRecs.Items.Add(item);
            }
        }

        /// <summary>
        /// Moves the selected failed rows to the skipped list, then rechecks through finishDownload
        /// whether burning can go ahead.
        /// </summary>
        private void skippedRecs_DragDrop(object sender, DragEventArgs e)
        {
            foreach (ListViewItem item in this.failedRecs.SelectedItems)
            {
                this.failedRecs.Items.Remove(item);
                this.skippedRecs.Items.Add(item);
            }
            finishDownload();
        }

        /// <summary>
        /// Rows coloured with the SKIP colour can't stay selected, so a drag from this list never
        /// includes them.
        /// </summary>
        private void skippedRecs_SelectedIndexChanged(object sender, EventArgs e)
        {
            foreach (ListViewItem item in this.skippedRecs.SelectedItems)
            {
                if (item.ForeColor == GlobalVariables.SKIP)
                {
                    item.Selected = false;
                }
            }
        }

        /// <summary>
        /// Moves each checked failed row to the skipped list, unchecks it and deletes its file from
        /// the working folder, named from the row text plus the download audio type, e.g. call1
        /// with mp3 gives call1.mp3.
        /// </summary>
        private void skipBtn_Click(object sender, EventArgs e)
        {
            // The loop walks a copy, since it removes items from failedRecs.Items.
            foreach (ListViewItem item in new ArrayList(failedRecs.Items))
            {
                if (item.Checked)
                {
                    failedRecs.Items.Remove(item);
                    item.Checked = false;
                    skippedRecs.Items.Add(item);
                    // remove it from the temp area
                    File.Delete(
                        CommonUtils.GlobalVariables.workingFolder
                        + Path.DirectorySeparatorChar + item.Text + "." + Enum.GetName(typeof(audioType), downloadAudioType));
                }
            }
            // Skipping can empty the failed list, so the download state is re-evaluated.
            finishDownload();
        }

        /// <summary>
        /// Acts only once the failed list is empty. The lower panel collapses if the skipped list
        /// is also empty, and the burn controls appear only when at least one call record was
        /// downloaded; otherwise an error is shown.
        /// </summary>
        protected void finishDownload()
        {
            // clean up screen after re-downloading
            if (failedRecs.Items.Count == 0)
            {
                if (skippedRecs.Items.Count == 0)
                    splitContainer1.Panel2Collapsed = true;
                if (callRecs.Items.Count > 0)
                {
                    showProgressBar(false);
                    toggleButtonEnabled(true);
                    toggleButtonVisible(true);

                }
                else
                {
                    MessageBox.Show("Cannot proceed to burning discs; no call records were successfully downloaded.", "No Call Records", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

        }

        /// <summary>
        /// Starts an asynchronous re-download for each failed row that is selected or checked;
        /// results arrive in webClient_retryFileCompleted.
        /// </summary>
        private void retryBtn_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in failedRecs.Items)
            {
                try
                {
                    if (item.Selected == true || item.Checked == true)
                    {
                        // The certificate callback applies to the whole process and accepts a
                        // server certificate only when there are no SSL policy errors.
                        ServicePointManager.ServerCertificateValidationCallback =
                            delegate (object s, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) { return sslPolicyErrors == SslPolicyErrors.None; };

                        // The format appends parameters with &, so the base URL in column 3 is
                        // expected to carry a query already; credentials and the audio type name
                        // are added.
                        string url = string.Format("{0}&username={1}&auth_key={2}&audiotype={3}", item.SubItems[3].Text, username, password, Enum.GetName(typeof(audioType), downloadAudioType));

                        WebClient client = new WebClient();
                        useDefaultProxy(ref client, item.SubItems[3].Text);

                        // The local file name is column 4 plus the audio type name, e.g. rec42
                        // with mp3 gives rec42.mp3; a compressed request adds .gz.
                        string callRecName = item.SubItems[4].Text + "." + Enum.GetName(typeof(audioType), downloadAudioType);

                        client.Headers.Add("user-agent", Application.ProductName + " v" + Application.ProductVersion + " (ISOBurnerForm.retryBtn_Click)");
                        client.Headers["X-Requested-With"] = "XMLHttpRequest";
                        // Request compressed output
                        if ((downloadAudioType == audioType.mp3 && compressMP3MenuItem.Checked)
                            || (downloadAudioType == audioType.wav && compressWAVMenuItem.Checked))
                        {
                            client.Headers.Add("Accept-Encoding", "gzip");
                            client.Headers["X-Requested-With"] = "XMLHttpRequest";
                            callRecName = callRecName + ".gz";
                        }

                        // The row text goes into the client's QueryString under name so the
                        // completion handler can find the row again; WebClient also sends it with
                        // the request.
                        client.QueryString.Add("name", item.Text);
                        client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(client_RetryProgressChanged);
                        client.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(webClient_retryFileCompleted);

                        Uri fileUrl = new Uri(url);

                        Logger.log(this.GetType().Name, MethodInfo.GetCurrentMethod().Name, item.SubItems[3].Text + "Starting ReDownload of " + callRecName + " at " + DateTime.Now.ToString());
                        // The file lands in the working folder and the row is passed as user
                        // state.
                        client.DownloadFileAsync(fileUrl, CommonUtils.GlobalVariables.workingFolder + Path.DirectorySeparatorChar + callRecName, item);

                    }
                }
                catch (Exception exception)
                {
                    // A failure to start one row's download is only logged, and the loop moves on
                    // to the next row.
                    Logger.log(this.GetType().Name, MethodInfo.GetCurrentMethod().Name,
                        "Could not download file " + item.SubItems[1].Text + ": " + exception.Message);
                }
            }
            // This runs as soon as the downloads have started, not after they finish; each
            // completion calls finishDownload again.
            finishDownload();
        }

        /// <summary>
        /// Handles the end of one retry download. A failed retry leaves the row checked for another
        /// attempt; a success moves the row, decompresses the file if compression was requested and
        /// converts a Speex download towards the selected audio type.
        /// </summary>
        private void webClient_retryFileCompleted(Object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            WebClient client = (WebClient)sender;
            string recName = client.QueryString["name"];
            // Items[recName] finds the row by its Name key; a null result means no such failed
            // row, and both branches then do nothing with it.
            ListViewItem item = failedRecs.Items[recName];
            if (e.Error != null)
            {
                if (item != null)
                {
                    // A failed row is checked again and coloured RETRY, so a later retry or skip
                    // picks it up.
                    item.Checked = true;
                    item.Selected = false;
                    item.ForeColor = CommonUtils.GlobalVariables.RETRY;
                    item.SubItems[1].Text = "Unsuccessful retry " + e.Error.Message;
                }
            }
            else if (item != null)
            {
                // On success the row moves from failed to downloaded, and its Tag (byte size) is
                // added to bytesDownloaded. A row no longer in the failed list is left where it is.
                failedRecs.Items.Remove(item);
                callRecs.Items.Add(item);
                bytesDownloaded += long.Parse(item.Tag.ToString());
                item.ForeColor = CommonUtils.GlobalVariables.DOWNLOADED;
                this.progressSummary.Increment(1);
                formatProgress(callRecs.Items.Count, totalDownloads, " Downloaded");

                // The path starts without an extension; the compressed branch adds the audio
                // extension and decompresses name.ext.gz into name.ext.
                string sourceFilePath = CommonUtils.GlobalVariables.workingFolder + Path.DirectorySeparatorChar + recName;

                if ((downloadAudioType == audioType.mp3 && compressMP3MenuItem.Checked) ||
                    (downloadAudioType == audioType.wav && compressWAVMenuItem.Checked))
                {
                    sourceFilePath = sourceFilePath + "." + Enum.GetName(typeof(audioType), downloadAudioType);
                    string callRecGzPath = sourceFilePath + ".gz";
                    Logger.log(this.GetType().Name, MethodInfo.GetCurrentMethod().Name, "decompressing " + callRecGzPath + " to " + sourceFilePath);
                    this.decompress(callRecGzPath, sourceFilePath);
                }

                audioType sourceAudioType = downloadAudioType;

                if (downloadAudioType == audioType.spx && downloadAudioType != selectedAudioType)
                {
                    ProcessStartInfo info;
                    String tagArgs = String.Empty;
                    // Each pass steps one format along the spx -> wav -> mp3 chain; the break at
                    // the bottom stops once the selected type is reached. Only a Speex download is
                    // converted, as in webClient_downloadFileCompleted, so the loop always ends.
                    while (sourceAudioType != selectedAudioType)
                    {
                        if (sourceAudioType == audioType.spx)
                        {
                            sourceAudioType = audioType.wav;
                        }
                        else if (sourceAudioType == audioType.wav)
                        {
                            sourceAudioType = audioType.mp3;
                        }
                        // speexdec reads name.spx and writes name.wav in stereo.
                        if (sourceAudioType == audioType.wav)
                        {
                            string speexdecArgs = $" --stereo \"{sourceFilePath}.spx\" \"{sourceFilePath}.wav\"";
                            Logger.log(this.GetType().Name, MethodInfo.GetCurrentMethod().Name, "Converting to WAV: \"" + advancedPlayerFolder + "speexdec.exe\" " + speexdecArgs);
                            info = new ProcessStartInfo(advancedPlayerFolder + "speexdec.exe", speexdecArgs);
                        }
                        else
                        {
                            // convert the WAV to MP3
                            string lameArgs = $" -h --tg 101 {tagArgs} \"{sourceFilePath}.wav\" \"{sourceFilePath}.mp3\"";
                            info = new ProcessStartInfo(advancedPlayerFolder + "lame.exe", lameArgs);
                            Logger.log(this.GetType().Name, MethodInfo.GetCurrentMethod().Name, "Converting to MP3: \"" + advancedPlayerFolder + "lame.exe\" " + lameArgs);
                        }
                        // Output and error streams are read asynchronously into buffers, so a
                        // converter that fills its pipes can't block WaitForExit.
                        info.RedirectStandardOutput = true;
                        info.RedirectStandardError = true;
                        info.UseShellExecute = false;
                        info.CreateNoWindow = true;
                        using Process converter = new Process();
                        converter.StartInfo = info;
                        StringBuilder output = new StringBuilder();
                        StringBuilder error = new StringBuilder();

                        using (AutoResetEvent outputWaitHandle = new AutoResetEvent(false))
                        using (AutoResetEvent errorWaitHandle = new AutoResetEvent(false))
                        {
                            // A null Data line marks the end of a stream; the wait handle then
                            // tells the code below that all output has been read.
                            converter.OutputDataReceived += (esender, ee) =>
                            {
                                if (ee.Data == null)
                                {
                                    outputWaitHandle.Set();
                                }
                                else
                                {
                                    output.AppendLine(ee.Data);
                                }
                            };
                            converter.ErrorDataReceived += (esender, ee) =>
                            {
                                if (ee.Data == null)
                                {
                                    errorWaitHandle.Set();
                                }
                                else
                                {
                                    error.AppendLine(ee.Data);
                                }
                            };

                            converter.Start();

                            converter.BeginOutputReadLine();
                            converter.BeginErrorReadLine();

                            // check if process ran within the alloted time
                            if (converter.WaitForExit(TIMEOUT)
                                && outputWaitHandle.WaitOne(TIMEOUT)
                                && errorWaitHandle.WaitOne(TIMEOUT))
                            {
                                // After the WAV step the Speex file is deleted. When MP3 is the
                                // target, encodeArgs first reads tag arguments from the .spx,
                                // because the following lame step uses them and the file is about
                                // to go.
                                if (sourceAudioType == audioType.wav)
                                {
                                    Logger.log(this.GetType().Name, MethodInfo.GetCurrentMethod().Name, "wav conversion completed");
                                    if (selectedAudioType == audioType.mp3)
                                    {
                                        tagArgs = encodeArgs(sourceFilePath + ".spx");
                                    }
                                    File.Delete(sourceFilePath + ".spx");
                                }
                                else
                                {
                                    Logger.log(this.GetType().Name, MethodInfo.GetCurrentMethod().Name, "mp3 conversion completed");
                                    // After the MP3 step the intermediate WAV is no longer needed.
                                    File.Delete(sourceFilePath + ".wav");
                                }
                            }
                            else
                            {
                                // timed out
                                Logger.log(this.GetType().Name, MethodInfo.GetCurrentMethod().Name, "Conversion process timed out.  Increate the timeout value in the config file.");
                                // After a timeout the partial output is deleted and the input
                                // kept, and no further step runs.
                                converter.Kill();
                                if (sourceAudioType == audioType.wav)
                                {
                                    Logger.log(this.GetType().Name, MethodInfo.GetCurrentMethod().Name, "wav conversion timed out.  Increate the timeout value in the config file.");
                                    File.Delete(sourceFilePath + ".wav");
                                }
                                else
                                {
                                    Logger.log(this.GetType().Name, MethodInfo.GetCurrentMethod().Name, "mp3 conversion timed out.  Increate the timeout value in the config file.");
                                    File.Delete(sourceFilePath + ".mp3");
                                }
                                break;
                            }
                            // The loop stops once the target format is reached: spx to wav takes
                            // one pass, spx to mp3 takes two.
                            if (sourceAudioType == selectedAudioType)
                            {
                                break;
                            }
                        }
                    }
                }
                // Download Complete is shown only when the attempted count equals the total; this
                // handler changes neither counter.
                if (attemptedDownloads == totalDownloads)
                {
                    SetControlPropertyThreadSafe("Download Complete.");
                }
            }
            Logger.log(this.GetType().Name, MethodInfo.GetCurrentMethod().Name, "Retry complete (" + recName + ")");
            // Each retry creates its own WebClient, so it is disposed here once its completion has
            // been handled.
            client.Dispose();

            finishDownload();
        }

        /// <summary>
        /// Sets the status text from any thread; off the UI thread it queues the update with
        /// BeginInvoke and returns without waiting.
        /// </summary>
        public void SetControlPropertyThreadSafe(string propertyValue)
        {
            if (this.message.InvokeRequired)
            {
                this.message.BeginInvoke((MethodInvoker)(() => this.message.Text = propertyValue));
            }
            else
            {
                this.message.Text = propertyValue;
            }
        }

        private void renameButton_Click(object sender, EventArgs e)
        {
            // Renaming needs a selected disc; otherwise the user is asked to select one.
            if (discList.SelectedIndices.Count > 0)
            {
                int selectedDisc = discList.SelectedIndices[0];
                string oldDiscName = discList.SelectedItems[0].SubItems[0].Text;

                if (selectedDisc >= 0)
                {
                    // The names of all other discs are collected and passed to the name prompt.
                    ArrayList prevNames = new ArrayList();
                    foreach (ListViewItem item in this.discList.Items)
                    {
                        if (item.SubItems[0].Text != oldDiscName)
                        {
                            prevNames.Add(item.SubItems[0].Text);
                        }
                    }

                    namePrompt frmNamePrompt = new namePrompt(prevNames);
                    frmNamePrompt.StartPosition = FormStartPosition.CenterParent;
                    if (frmNamePrompt.ShowDialog(this) == DialogResult.OK)
                    {
                        // The new name goes onto the list row, then onto crLabel if it shows the
                        // old name, or else onto the first Label in the lower panel with the old
                        // text, whose Name changes as well.
                        discList.Items[selectedDisc].SubItems[0].Text = frmNamePrompt.newNameTxt.Text;
                        if (crLabel.Text == oldDiscName)
                        {
                            crLabel.Text = frmNamePrompt.newNameTxt.Text;
                        }
                        else
                        {
                            foreach (Control control in splitContainer1.Panel2.Controls)
                            {
                                if (control.GetType() == typeof(Label) && control.Text == oldDiscName)
                                {
                                    Label l = (Label)control;
                                    l.Text = frmNamePrompt.newNameTxt.Text;
                                    l.Name = frmNamePrompt.newNameTxt.Text;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                MessageBox.Show("Select the disc to be renamed, then press the Rename Button.", "Which disc?", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void addBtn_Click(object sender, EventArgs e)
        {
            // The new disc takes the next 1-based number, e.g. three rows give disc 4, and the
            // current medium size as its capacity.
            int discNum = discList.Items.Count + 1;
            addDisc(discNum, discSize);
        }

        #region Drag-n-Drop call records
        /**
         * Drag n Drop Logic 
         */
        private void listView_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
        {
            // Only a Move drag carrying ListView selected items is accepted onto a disc list.
            if (e.AllowedEffect == DragDropEffects.Move
                && e.Data.GetDataPresent(typeof(ListView.SelectedListViewItemCollection)))
                e.Effect = DragDropEffects.Move;
        }

        private void listView_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
        {
            ListView.SelectedListViewItemCollection items = (ListView.SelectedListViewItemCollection)e.Data.GetData(typeof(ListView.SelectedListViewItemCollection));

            foreach (ListViewItem item in items)
            {
                // A row whose column 5 isn't a number, or whose disc isn't in discs, is skipped
                // without a message while the other rows still move.
                try
                {
                    // Column 5 of a dragged row holds the number of the disc it is on, which finds
                    // the source list; the list that received the drop is the target.
                    int movedFromIndex = int.Parse(item.SubItems[5].Text);
                    ListView movedFromDisc = discs[movedFromIndex];
                    ListView movedToDisc = (ListView)sender;
                    moveCallRec(item, movedFromDisc, movedToDisc, true, discSize);
                }
                catch (Exception)
                {
                }
            }
        }

        private void listView_DragOver(object sender, DragEventArgs e)
        {
            // Keeps the drag effect allowed while the pointer moves over a disc list with selected
            // rows.
            if (e.Data.GetDataPresent(typeof(ListView.SelectedListViewItemCollection)))
            {
                e.Effect = e.AllowedEffect;
            }
        }

        private void listView_ItemDrag(object sender, ItemDragEventArgs e)
        {
            ListView list = (ListView)sender;
            // Dragging any row drags the whole current selection, and only Move is offered.
            list.DoDragDrop(list.SelectedItems, DragDropEffects.Move);
        }
        #endregion

        private void callRecs_DragOver(object sender, DragEventArgs e)
        {
            // Lets selected rows dragged over callRecs keep whatever effect the source allows.
            if (e.Data.GetDataPresent(typeof(ListView.SelectedListViewItemCollection)))
            {
                e.Effect = e.AllowedEffect;
            }
        }

    }
}
