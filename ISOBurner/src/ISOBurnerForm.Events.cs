/*
 * Handles the form's user actions for a disc-burning workflow: dragging records between lists,
 * adding and deleting discs, detecting and ejecting media, choosing the audio type, downloading
 * call-record audio and optional preamble files over HTTP, unpacking gzip downloads and tracking
 * network availability. A burn runs through doBurn, which detects the disc, measures it, assigns
 * files to discs, builds an image for disc 1 and hands it to the burner, restoring the buttons on
 * each failure path. Downloads start asynchronously for up to MAX_THREADS records, and each
 * finished transfer reaches webClient_downloadFileCompleted or
 * webClient_downloadAnnotationCompleted. Shared form state such as discs, discList,
 * actualDownloads, selectedAudioType and downloadAudioType ties these handlers together, so the
 * order they run in changes what the buttons show and what gets downloaded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using System.Net;
using IMAPI2;
using BurnHelper = FileImage.BurnHelper;
using FileImage;
using OpticalImage;
using System.Net.NetworkInformation;
using CommonUtils;
using System.Runtime.CompilerServices;

namespace ISOBurner
{
    public partial class ISOBurnerForm : Form
    {
        #region Events

        // Failed Records: ListView ItemDrag action
        private void failedRecs_ItemDrag(object sender, ItemDragEventArgs e)
        {
            // Starts a move drag that carries the whole SelectedItems collection, not just the
            // dragged item, so a drop target receives every selected failed record at once.
            failedRecs.DoDragDrop(failedRecs.SelectedItems, DragDropEffects.Move);
        }
        // Skipped Records: ListView ItemDrag action
        private void skippedRecs_ItemDrag(object sender, ItemDragEventArgs e)
        {
            // Same as the failed list: every selected skipped record travels in one move drag.
            skippedRecs.DoDragDrop(skippedRecs.SelectedItems, DragDropEffects.Move);
        }

        // Disc List view clicking on disc will check the box for the call record under the discs single select
        private void listView_Click(object sender, EventArgs e)
        {
            // Clicks are ignored until call records are enabled; changeAudioType turns
            // enableCallRecs off again when it clears the discs.
            if (enableCallRecs)
            {
                // Each disc's ListView is named after its 1-based disc number, so parsing the name
                // gives the disc, e.g. a ListView named "3" selects discList.Items[2]; a name that
                // isn't an integer makes int.Parse throw.
                int clickIndex = int.Parse(((ListView)sender).Name);
                discList.Items[clickIndex - 1].Selected = true;
            }
        }
        
        // Clear all checkbox in ListView
        private void clearAll_Click(object sender, System.EventArgs e)
        {
            // Unchecks only the items in the failed records list; other ListViews keep their check
            // states.
            foreach (ListViewItem crtItem in failedRecs.Items)
            {
                crtItem.Checked = false;
            }
        }

        // Delete Disk Button
        private void deleteButton_Click(object sender, EventArgs e)
        {
            // Works on the first selected disc only; with nothing selected the user is told to
            // pick one.
            if (discList.SelectedItems.Count > 0)
            {
                // discList rows are 0-based while discs keys and disc ListView names are 1-based,
                // so the first row maps to key 1.
                int diskKey = discList.SelectedIndices[0] + 1; // discs keys are 1-based
                // The disc's size is kept as text in its Tag; a missing Tag throws here and
                // non-numeric text makes long.Parse throw.
                long diskSize = long.Parse(discs[diskKey].Tag.ToString());
                // Disc 1 is kept because doBurn builds and burns discs[1] first.
                if (diskKey == 1)
                {
                    MessageBox.Show("Sorry, Disc 1 cannot be deleted.", "Cannot Delete", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return;
                }
                else if (diskSize > advancedPlayerFilesSize)  // equal to "none of the files are selected" and "advancedPlayerFiles"
                {
                    // A disc whose size still exceeds advancedPlayerFilesSize holds call records
                    // and must be emptied by dragging; a size equal to or below that amount counts
                    // as empty and may be deleted.
                    MessageBox.Show("Disc must be empty before deleting.  Drag call records to different disc before pressing the Delete Button.", "Disc Not Empty?", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return;
                }
                // Need to deal with any other discs that were added, obviously w/o Disc 1 ;)
                Control[] disc = (splitContainer1.Panel2.Controls.Find(diskKey.ToString(), true));
                // Find searches Panel2 recursively for a control named with the disc key, the same
                // name listView_Click parses back into a disc number.
                if(disc != null)
                {
                    // The first match is taken as the disc's ListView; a control of another type
                    // with that name would make the cast throw.
                    ListView listView = (ListView)disc[0];
                    int position = splitContainer1.Panel2.Controls.IndexOf(listView);
                    // Removes the control at the index just before the disc's ListView in Panel2's
                    // collection, so it leaves together with the ListView.
                    splitContainer1.Panel2.Controls.RemoveAt(position - 1); 

                    splitContainer1.Panel2.Controls.Remove(listView);
                    // resizePanel2 runs only after both removals, so it sees the final set of disc
                    // controls.
                    resizePanel2();

                    // And lastly remove it from the discList 
                    discList.Items.Remove(discList.SelectedItems[0]);
                }
            }
            else
            {
                MessageBox.Show("Select the disc to be deleted, then press the Delete Button.", "Which disc?", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }

        /// <summary>
        /// The menu entry and btnDetectDisc_Click both route to detectDisc, so detection behaves
        /// the same from either place.
        /// </summary>
        private void detectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            detectDisc();
        }

        // detect blank disc
        private void detectDisc()
        {
            // refreshBurners(true) is the detection step; any exception from it is treated as no
            // usable disc, and the catch reports the media type, tells the user, logs and ejects.
            try
            {
                // Progress is reset first so a failed detection doesn't leave an earlier run's
                // progress on screen.
                progressSummary.Value = 0;
                progressLbl.Text = string.Empty;
                refreshBurners(true);
            }
            catch
            {
                // Shows the description of the media type the recorder currently reports, before
                // the user is told no usable disc was found.
                discType.Text = BurnHelper.CurrentPhysicalMediaType(CrtRecorder).GetDescription();
                // message 
                message.Text = String.Format("Tray is not closed OR no disc detected OR the disc is being burned OR the disc type is not compatible with your optical drive." +
                               "{0}Please insert a disc.", Environment.NewLine);
                // The dialog is modal to this form, so the eject below waits until the user
                // dismisses it.
                MessageBox.Show(this, message.Text, "No Disc", MessageBoxButtons.OK, MessageBoxIcon.Information);
                Logger.log(this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, message.Text);

                // eject disc
                try
                {
                    // The message is cleared first so no failure text remains after a successful
                    // eject; on an eject error it is replaced with the decoded reason.
                    message.Text = string.Empty;

                    // Ejecting is skipped when no recorder has been chosen.
                    if (CrtRecorder != null)
                    {
                        CrtRecorder.EjectMedia();
                        // The one-second pause gives the drive time to move the tray before
                        // refreshBurners(false) reads the drives again.
                        Thread.Sleep(1000);
                        refreshBurners(false);
                    }
                }
                catch (Exception exc)
                {
                    // decodeError turns the exception message into readable text; an empty result
                    // falls back to the raw message, so an unrecognised error shows exactly
                    // exc.Message.
                    string err = iErrors.decodeError(exc.Message);
                    if (err == string.Empty)
                        err = exc.Message;
                    message.Text = String.Format("Problem ejecting the disc: {0}.", err);
                    Logger.log("e", this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name,err + exc.ToString());
                }
            }
        }
        // detect blank disc
        private void btnDetectDisc_Click(object sender, EventArgs e)
        {
            detectDisc();
        }
        /// <summary>
        /// Enables or disables the three action buttons together; the two start buttons are yellow
        /// when usable and return to the default back colour when disabled, so their colour follows
        /// their state.
        /// </summary>
        private void toggleButtonEnabled(Boolean enabled)
        {
            startButton.Enabled = enabled;
            startBurnButton.Enabled = enabled;
            changeAudioTypeBtn.Enabled = enabled;
            if (!enabled)
            {
                // Gray buttons out when in use
                startButton.BackColor = Control.DefaultBackColor;
                startBurnButton.BackColor = Control.DefaultBackColor;
            }
            else
            {
                startButton.BackColor = Color.Yellow;
                startBurnButton.BackColor = Color.Yellow;
            }
        }
        // Toggle Visible button
        private void toggleButtonVisible(Boolean target)
        {
            // Nothing changes until at least one file has downloaded; while actualDownloads is
            // zero both buttons keep whatever visibility they had, including when doBurn asks to
            // hide them.
            if (actualDownloads > 0)
            {
                startButton.Visible = target;
                // Toggle Download and Burn only while the disc list is hidden
                if (!discList.Visible)
                {
                    startBurnButton.Visible = target;
                }
                else
                {
                    // With the disc list on screen, Download and Burn stays hidden even when
                    // target is true.
                    startBurnButton.Visible = false;
                }
                
            }
            
        }
        
        // jump to burn process
        private void doBurn()
        {
            // Runs one burn attempt end to end; every branch that stops early re-enables the
            // buttons and the audio-type button so the user can try again.
            Logger.log(this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, "Start Burn requested");
            // show progress bar, hide buttons
            toggleButtonVisible(false);

            // detect disc, calibrate, eject -- calibration will also brings the data panel
            detectDisc();
            // detectDisc above already refreshed with a full calibration; this second
            // refreshBurners(false) decides whether burning can go on, and false ends in the
            // hard-stop branch at the bottom.
            if(refreshBurners(false))
            {
                    // measure disc size
                    showProgressBar(false);
                    // The capacity of the inserted disc is stored in discSize before files are
                    // assigned to discs.
                    discSize = getDiscBytes(CrtRecorder);
                    showDiscListArea(true);
                    // assignFilesToDisc fills discs and discList; a false result restores the
                    // buttons without building anything.
                    if (assignFilesToDisc())
                    {
                        // total number of CD discs to be used
                        int discCount = discs.Count;
                        // Only disc 1 is built and burned here through InvokeBurner(1); with zero
                        // discs the disc list and buttons are re-enabled instead.
                        if (discCount >= 1)
                        {
                            ListViewItem firstRec = discList.Items[0];

                            // display only disc 1 rows
                            firstRec.Selected = true;

                            // The disc list and detect/cancel controls are locked next, so the
                            // disc assignment can't be edited while disc 1's image is built.
                            progressFileActivity.Visible = false;
                            showProgressBar(true);
                            this.enableDiscListArea(false);
                            this.enableDetectCancel(false);
                            // buildISOFile receives discs[1] with its number; on success the audio
                            // type is locked and burning starts, on failure detect/cancel and the
                            // buttons come back for another try.
                            if (buildISOFile(discs[1], 1))
                            {
                                changeAudioTypeBtn.Enabled = false;
                                InvokeBurner(1);
                            }
                            else
                            {
                                // allow a burn re-attempt
                                this.enableDetectCancel(true);
                                toggleButtonVisible(true);
                                this.toggleButtonEnabled(true);
                            }
                        }
                        else
                        {
                            // display disc list area
                            this.enableDiscListArea(true);

                            // Detect/cancel stays disabled in this branch; only the disc list and
                            // the buttons are re-enabled.
                            this.enableDetectCancel(false);
                            toggleButtonVisible(true);
                            this.toggleButtonEnabled(true);
                        }

                    }
                    else
                    {
                        // failed to assign files, enable buttons again
                        startButton.Visible = true;
                        // startButton was made visible directly on the line above because
                        // toggleButtonVisible leaves visibility untouched while actualDownloads is
                        // zero.
                        toggleButtonVisible(true);
                        this.toggleButtonEnabled(true);
                        this.changeAudioTypeBtn.Enabled = true;

                    }
                    // This check runs whatever assignFilesToDisc returned, so an empty call-record
                    // list shows the warning and restores the buttons even after a branch above
                    // already did.
                    if (callRecs.Items.Count == 0)
                    {
                        String reason = "No call records available";
                        
                        MessageBox.Show("No call records available", reason, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        Logger.log(this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, reason);
                        toggleButtonVisible(true);
                        this.toggleButtonEnabled(true);
                        this.changeAudioTypeBtn.Enabled = true;
                    }
            }
            else
            {
                // failed to calibrate disc - hard stop
                this.changeAudioTypeBtn.Enabled = true;
                toggleButtonVisible(true);
                this.toggleButtonEnabled(true);
            }
        }

        // burn data
        private void startBurnButton_Click(object sender, EventArgs e)
        {
            doBurn();
        }

        private void changeAudioTypeBtn_Click(object sender, EventArgs e)
        {
            changeAudioType();
        }

        /// <summary>
        /// Shows the audio-type dialog modally and acts on its result: Yes means download and
        /// build, OK means download only, anything else is a cancel. Yes and OK both store the
        /// choice in config and discard the current disc assignment; only OK starts downloadFiles,
        /// and only when a type other than none was picked. The return value says whether a type
        /// other than none is selected after any change.
        /// </summary>
        public Boolean changeAudioType()
        {
            audioTypePrompt prompt = new audioTypePrompt(this.selectedAudioType, this.audioTypeDefaulted, this.annotationsFeature, this.downloadAnnotation);
                prompt.StartPosition = FormStartPosition.CenterParent;
            DialogResult buildCheck = prompt.ShowDialog(this);
            if (buildCheck == DialogResult.Yes || buildCheck == DialogResult.OK)
            {
                selectedAudioType = prompt.selection;
                audioTypeLbl.Text = Enum.GetName(typeof(audioType), selectedAudioType);
                audioTypeDefaulted = prompt.defaulted;
                downloadAnnotation = prompt.dl_annotation;
                // The type is stored by enum name and the defaulted flag as "1" or "0".
                updateConfig("config/audiotype", Enum.GetName(typeof(audioType), selectedAudioType));
                updateConfig("config/audiotypeDefault", (audioTypeDefaulted) ? "1" : "0");
                showDiscListArea(false);
                enableDiscListArea(false);
                // Reset related values for new burns
                // disc list
                discs.Clear();
                // discs and discList are cleared together and call records disabled, so the next
                // doBurn starts from an empty disc assignment.
                discList.Items.Clear();
                enableCallRecs = false;
            }
            if (buildCheck == DialogResult.Yes)//Download and Build were selected
            {
                toggleButtonVisible(true);
                this.toggleButtonEnabled(true);
            }
            else if (buildCheck == DialogResult.OK)//Download Only
            {
                // With none selected nothing is downloaded; the preamble counters are zeroed
                // before each new batch.
                if (selectedAudioType > audioType.none)
                {
                    annotationDownloads = 0;
                    annotationAttempts = 0;
                    downloadFiles();
                }
            }
            else
            {
                toggleButtonVisible(true);
                this.toggleButtonEnabled(true);
            }
            return selectedAudioType > audioType.none;
        }
        /// <summary>
        /// Resets every call record's text colour to the LISTED state, removing colouring left by
        /// an earlier download run.
        /// </summary>
        public void clearDownloads()
        {
            foreach(ListViewItem i in callRecs.Items)
            {
                i.ForeColor = GlobalVariables.LISTED;
            }
        }
        /// <summary>
        /// Downloads the preamble file for one call record: builds the request URL from the record
        /// with credentials and its csn, probes it with a HEAD request, then starts an asynchronous
        /// download into the working folder.
        /// </summary>
        public void downloadAnnotationFile(ListViewItem callRec)
        {
            // Fixed column positions: SubItems[2] holds the csn and SubItems[7] the preamble
            // endpoint; a record with fewer columns throws here, outside the try.
            string csn = callRec.SubItems[2].Text;
            string webApiUriAnnotation = callRec.SubItems[7].Text;
            string qsDelim =  "?";

            // Parameters are joined with & when the endpoint already has a query string, e.g.
            // "x?a=1" becomes "x?a=1&username=..." rather than gaining a second ?.
            if (webApiUriAnnotation.Contains("?")) qsDelim = "&";
            String annotationWebAPI = String.Format("{0}" + qsDelim + "username={1}&auth_key={2}&csn={3}", webApiUriAnnotation, username, password, csn);
            
            // A URL that isn't a well-formed absolute URI is skipped without a log entry, and
            // annotationAttempts is then not counted.
            if (callRec != null && Uri.IsWellFormedUriString(annotationWebAPI, UriKind.Absolute))
            {
                try
                {
                    annotationAttempts++;
                    HttpWebRequest req = (HttpWebRequest)WebRequest.Create(new Uri(annotationWebAPI));
                    // The HEAD request only probes the endpoint; when GetResponse throws, the
                    // download is never started and the error is logged in the catch.
                    req.Method = "HEAD";
                    Logger.log(this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, "Request " + webApiUriAnnotation + " at " + DateTime.Now.ToString());
                    HttpWebResponse resp = (HttpWebResponse)req.GetResponse();
                    Logger.log(this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, "RETURN --  ContentLength: " + resp.ContentLength.ToString() + " / ContentType: " + resp.ContentType + " / StatusCode: " + resp.StatusCode.ToString());
                    // The probe response is closed before the actual download begins.
                    resp.Close();
                        WebClient wcAnnotation = new WebClient();
                        useDefaultProxy(ref wcAnnotation, annotationWebAPI);
                        wcAnnotation.Headers.Add("user-agent", Application.ProductName + " v" + Application.ProductVersion + " (ISOBurnerForm.downloadAnnotationFile)");
                        wcAnnotation.Headers["X-Requested-With"] = "XMLHttpRequest";
                        // Files are named from the record's first column plus "-preamble" and the
                        // download type's name, e.g. "1001" with spx gives "1001-preamble.spx".
                        string dlName = callRec.SubItems[0].Text + "-preamble";
                        string saveName = dlName + "." + Enum.GetName(typeof(audioType), downloadAudioType);
                        //Note: This should never gz the spx file regardless
                        wcAnnotation.QueryString.Add("name", dlName);
                        wcAnnotation.QueryString.Add("dlname", saveName);
                        wcAnnotation.QueryString.Add("typerequested", Enum.GetName(typeof(audioType), downloadAudioType));
                        wcAnnotation.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(webClient_downloadAnnotationCompleted);

                        Uri dnldUrl = new Uri(annotationWebAPI);
                        Logger.log(this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, webApiUriAnnotation + " :: Starting Download of " + saveName + " at " + DateTime.Now.ToString());
                        // The call returns at once; the record passed as user state lets
                        // webClient_downloadAnnotationCompleted tie the finished file back to its
                        // row.
                        wcAnnotation.DownloadFileAsync(dnldUrl, GlobalVariables.workingFolder + Path.DirectorySeparatorChar + saveName, callRec);
                }
                catch (Exception exc)
                {
                    Logger.log(this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, "Download Error: " + webApiUriAnnotation + " -- " + exc.Message);
                }

            }
            
        }

        /// <summary>
        /// Starts a batch download: resets counters and progress, chooses downloadAudioType from
        /// the selected type and the compression menus, then starts up to MAX_THREADS asynchronous
        /// downloads with progress and completion handlers, adding a preamble download for records
        /// without spx when requested.
        /// </summary>
        public void downloadFiles()
        {
            // Reset GUI
            clearDownloads();
            this.changeAudioTypeBtn.Enabled = false;
            // Counters are zeroed before any download starts so counts from a previous batch don't
            // carry over.
            counter = 0;
            actualDownloads = 0;
            attemptedDownloads = 0;
            progressSummary.Value = 0;

            bool shouldCompress = false;
            // downloadAudioType starts as the selected type and may be changed below, for the
            // whole batch or per record.
            downloadAudioType = this.selectedAudioType;
            // Look up our compression settings
            if (selectedAudioType == audioType.mp3) {
                // Compression is looked up only for mp3 and wav; any other type leaves
                // shouldCompress false.
                shouldCompress = locConvertMP3Menu.Checked;
            }
            else if (selectedAudioType == audioType.wav)
            {
                shouldCompress = locConvertWAVMenu.Checked;
            }

            message.Text = "Downloading Files..............";
            // Once an spx download has been selected, spxAudioTypeDownloaded stays true for later
            // batches.
            this.spxAudioTypeDownloaded = spxAudioTypeDownloaded || (selectedAudioType == audioType.spx);
            if (shouldCompress)
            {
                downloadAudioType = audioType.spx;//Even if you are selecting compression you can't download mp3 or wav compressed so download spx always
            }
            // The progress maximum is the record count at the start; records later moved to the
            // skipped list don't lower it.
            progressSummary.Maximum = this.callRecs.Items.Count;
            formatProgress(progressSummary.Value, progressSummary.Maximum, "Downloaded");
            message.Text = string.Empty;


            // Hide downloads until we're ready to allow for another download
            toggleButtonVisible(false);
            Logger.log(this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, string.Format("Starting download of {0} files", callRecs.Items.Count));

            // Only indexes below MAX_THREADS are started in this loop, e.g. with MAX_THREADS 4 and
            // 10 records only records 0 to 3 start here.
            for (int i = 0; i < MAX_THREADS; i++)
            {
                if (i < callRecs.Items.Count)
                {
                    ListViewItem crtItem = callRecs.Items[i];
                    // download file
                    try
                    {
                        string dnldSegment = Enum.GetName(typeof(audioType), downloadAudioType); // This is always ".spx" unless MP3 was checked
                        // SubItems[6] lists the record's available formats separated by commas;
                        // when the download type isn't among them, the first listed format is used
                        // instead.
                        if (!crtItem.SubItems[6].Text.Contains(dnldSegment))
                        {
                            //we need to set the audio type in use - leaving convert preamble checked we're always spx!

                            String prefAudioType = crtItem.SubItems[6].Text.Split(',')[0];
                            // The download type's name is removed from the first entry before it
                            // is compared and parsed, e.g. first entry "mp3" with dnldSegment
                            // "spx" stays "mp3".
                            string strippedPrefAudioType = prefAudioType.Replace(dnldSegment, "");
                            // The warning appears only when the fallback differs from the user's
                            // choice; the comparison ignores case.
                            if (strippedPrefAudioType.ToUpper() != Enum.GetName(typeof(audioType), selectedAudioType).ToUpper())
                            {
                                message.Text = Enum.GetName(typeof(audioType), selectedAudioType).ToUpper() + " is not an available download format for one or more records. " + strippedPrefAudioType.ToUpper() + " will be downloaded for those records.";
                            }
                            // Enum.Parse ignores case here and throws if the first entry is
                            // not an audioType name. The catch below then moves the record to the
                            // skipped list. The new downloadAudioType also stays in force for the
                            // records that come after it in this loop.
                            downloadAudioType = (audioType)Enum.Parse(typeof(audioType), strippedPrefAudioType, true);
                            compressMP3MenuItem.Checked = false; //When we are downloading a compressed file we not allow for decompress and therefore not playable
                            audioTypeLbl.Text = Enum.GetName(typeof(audioType), selectedAudioType);
                            
                        }
                        // we know the target audio type, so build the download URL
                        string webApiUri = String.Format("{0}&username={1}&auth_key={2}&audiotype={3}", crtItem.SubItems[3].Text, username, password, Enum.GetName(typeof(audioType), downloadAudioType));
                        // SubItems[3] holds the record's download URL, which must already carry a
                        // query string since parameters are appended with &.
                        WebClient wc = new WebClient();
                        useDefaultProxy(ref wc, crtItem.SubItems[3].Text);
                        // SubItems[4] names the saved file, with the download type's name as
                        // extension.
                        string saveName = crtItem.SubItems[4].Text + "." + Enum.GetName(typeof(audioType), downloadAudioType);
                        wc.Headers.Add("user-agent", Application.ProductName + " v" + Application.ProductVersion + " (ISOBurnerForm.startButton_Click)");
                        wc.Headers["X-Requested-With"] = "XMLHttpRequest";
                        // && binds before ||, so each type is tested against its own compress
                        // menu; gzip is requested only then, and the file gets a .gz suffix, e.g.
                        // "rec.mp3.gz".
                        if (downloadAudioType == audioType.mp3 && compressMP3MenuItem.Checked || downloadAudioType == audioType.wav && compressWAVMenuItem.Checked)
                        {
                            wc.Headers.Add("Accept-Encoding", "gzip");
                            wc.Headers["X-Requested-With"] = "XMLHttpRequest";
                            saveName += ".gz";
                        }
                        wc.QueryString.Add("name", crtItem.Text);
                        wc.QueryString.Add("dlname", saveName);
                        // typerequested carries the user's selected type, even when
                        // downloadAudioType fell back to another format.
                        wc.QueryString.Add("typerequested", selectedAudioType.ToString());
                        wc.DownloadProgressChanged += new DownloadProgressChangedEventHandler(client_DownloadProgressChanged);
                        wc.DownloadFileCompleted += new AsyncCompletedEventHandler(webClient_downloadFileCompleted);

                        Uri dnldUrl = new Uri(webApiUri);
                        Logger.log(this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, crtItem.SubItems[3].Text + " :: Starting Download of " + saveName + " at " + DateTime.Now.ToString());
                        // Each download writes into the working folder and passes its record as
                        // user state so webClient_downloadFileCompleted can update that row.
                        wc.DownloadFileAsync(dnldUrl, GlobalVariables.workingFolder + Path.DirectorySeparatorChar + saveName, crtItem);

                        if (downloadAnnotation && !crtItem.SubItems[6].Text.Contains("spx"))// Don't bother downloading if they are using SPX and already have the files!
                        {
                                downloadAnnotationFile(crtItem);
                        }
                        // counter counts only downloads actually started; a record that throws
                        // above is not counted.
                        counter++;
                    
                    }
                    catch (Exception exc)
                    {
                        // A record that fails before its download starts is marked SKIP, gets the
                        // error text in column 1 and moves to skippedRecs.
                        crtItem.ForeColor = GlobalVariables.SKIP;
                        crtItem.SubItems[1].Text = exc.Message;
                        // remove item from list
                        callRecs.Items.Remove(crtItem);

                        // add item to skipped list and show it
                        skippedRecs.Items.Add(crtItem);

                        Logger.log(this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, "Skipped " + crtItem.SubItems[4].Text + " error: " + exc.Message);
                        // The skipped panel is shown only while it has at least one entry.
                        splitContainer1.Panel2Collapsed = (skippedRecs.Items.Count <= 0);
                        // The record was never started: it leaves the batch, and the next one
                        // takes its place at this index.
                        totalDownloads--;
                        i--;
                    }
                }
            }
            
        }

        /// <summary>
        /// Unpacks the gzip file gz into dest in 4 KB chunks, overwriting dest if it exists, and
        /// deletes gz only after the unpack succeeded.
        /// </summary>
        public void decompress(String gz, String dest)
        {
            try
            {
                using (System.IO.FileStream f = new System.IO.FileStream(gz, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    using (System.IO.Compression.GZipStream gZipStream = new System.IO.Compression.GZipStream(f, System.IO.Compression.CompressionMode.Decompress))
                    {
                        using (System.IO.FileStream destStream = new System.IO.FileStream(dest, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                        {
                            byte[] bytes = new byte[4096];
                            int theRead;

                            // Read returns 0 only at the end of the stream, and each write uses
                            // just theRead bytes, so a short final read such as 1000 bytes isn't
                            // padded to 4096.
                            while ((theRead = gZipStream.Read(bytes, 0, bytes.Length)) != 0)
                            {
                                destStream.Write(bytes, 0, theRead);
                            }
                            f.Close();
                            gZipStream.Close();
                            destStream.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.log(this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, "Error " + ex.ToString());
                return; // the .gz file is kept when it could not be unpacked
            }
            //delete old file
            Logger.log(this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, "deleting " + gz);
            // Reached only after a successful unpack, so the compressed copy is removed once dest
            // holds its contents.
            System.IO.File.Delete(gz);
        }

        /// <summary>
        /// Subscribes to availability changes, then sets the initial status at once, since the
        /// event fires only on later changes.
        /// </summary>
        void initNetStatus()
        {
            NetworkChange.NetworkAvailabilityChanged += new NetworkAvailabilityChangedEventHandler(NetChangeCallback);
            SetState();
            Logger.log(this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, "Initialize Network Status Check");

        }

        private void NetChangeCallback(object sender, EventArgs e)
        {
            // Raised on a background thread: the controls are set on the UI thread, while the form has one.
            if (IsHandleCreated)
                BeginInvoke((MethodInvoker)SetState);
        }
        /// <summary>
        /// Updates the status label from IsNetworkAvailable; a working connection also enables the
        /// audio-type button and shows the progress bar, while a lost one sets networkOutage, which
        /// nothing here resets to false.
        /// </summary>
        void SetState()
        {
            if (IsNetworkAvailable())
            {
                Logger.log(this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, "Successful Network Connection");
                lbl_netstatus.Text = "Ready";
                changeAudioTypeBtn.Enabled = true;
                showProgressBar(true);
            }
            else
            {
                Logger.log(this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, "Network Connection Lost");
                lbl_netstatus.Text = "Please connect to the internet to download files.";
                networkOutage = true;
            }
        }
        /// <summary>
        /// Overload with no speed floor, so any interface passing the other filters counts.
        /// </summary>
        public static bool IsNetworkAvailable()
        {
            return IsNetworkAvailable(0);
        }

        /// <summary>
        /// Returns true as soon as one interface is up, isn't loopback or tunnel, reaches
        /// minimumSpeed bits per second and isn't virtual by name or description; the system-wide
        /// check runs first as a quick exit.
        /// </summary>
        public static bool IsNetworkAvailable(long minimumSpeed)
        {
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                return false;
            }

            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                // discard because of standard reasons
                if ((ni.OperationalStatus != OperationalStatus.Up) ||
                    (ni.NetworkInterfaceType == NetworkInterfaceType.Loopback) ||
                    (ni.NetworkInterfaceType == NetworkInterfaceType.Tunnel) ||
                    (ni.Speed < minimumSpeed))
                {
                    continue;
                }

                // discard virtual cards (virtual box, virtual pc, etc.)
                if ((ni.Description.IndexOf("virtual", StringComparison.OrdinalIgnoreCase) >= 0) ||
                    (ni.Name.IndexOf("virtual", StringComparison.OrdinalIgnoreCase) >= 0))
                {
                    continue;
                }

                // discard "Microsoft Loopback Adapter", it will not show as NetworkInterfaceType.Loopback but as Ethernet Card.
                if (ni.Description.Equals("Microsoft Loopback Adapter", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                // The first interface passing every filter is enough; none passing gives false
                // below.
                return true;
            }
            return false;
        }

        #endregion
        #region OVERRIDES
        /// <summary>
        /// Disposes the designer's components container only on an explicit Dispose, not from a
        /// finalizer, then lets the base Form release the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        private void menuStrip1_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {

        }        
    }
}
