/*
 * Finishes each recording download and packs recordings onto discs. Download completions arrive
 * one at a time. Each one counts itself, decompresses a .gz copy when compression is on, converts
 * a Speex file through WAV to MP3 with external tools when another type was requested, and then
 * starts the next download or, after the last, retries failures or finishes up. mergeAnnotation
 * runs from both completion handlers and acts only once every annotation and recording has
 * reported. Byte sizes live in each ListViewItem's Tag and each disc list's Tag;
 * assignFilesToDisc, addDisc and moveCallRec keep those and the percentages in discList in step.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;
using System.Net;
using System.Reflection;
using System.Text;
using System.Drawing;
using System.Linq;
using CommonUtils;


namespace ISOBurner
{
	public partial class ISOBurnerForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Runs its body only when every annotation request and every recording download has
		/// finished; both completion handlers call it, so whichever finishes last does the merge.
		/// For each record named in SubItems[4], an existing name-preamble.mp3 is written first and
		/// name.mp3 after it into name-combined.mp3. The two inputs are then deleted, and the
		/// combined file takes the recording's name. A failure on one record is logged, and the
		/// rest go on.
		/// </summary>
		public void mergeAnnotation()
		{
			if((this.annotationDownloads == this.annotationAttempts) && (this.totalDownloads == attemptedDownloads))
			{
				string targetFolder = GlobalVariables.workingFolder + Path.DirectorySeparatorChar;
				string suffix = "mp3";

				Logger.log(this.GetType().Name, MethodBase.GetCurrentMethod().Name,  "Merging preambles...");
				foreach (ListViewItem lvi in this.callRecs.Items)
				{
					if(File.Exists(targetFolder + lvi.SubItems[4].Text + "-preamble." + suffix))
					{
						try
						{
							// The using block closes the combined file before the deletes and the
							// move below, which rename it.
							using(FileStream combined = File.OpenWrite(Path.Combine(targetFolder, lvi.SubItems[4].Text + "-combined." + suffix)))
							{
								byte[] preamble_data = File.ReadAllBytes(Path.Combine(targetFolder, lvi.SubItems[4].Text + "-preamble." + suffix));
								combined.Write(preamble_data, 0, preamble_data.Length);
								byte[] callRec_data = File.ReadAllBytes(Path.Combine(targetFolder, lvi.SubItems[4].Text + "." + suffix));
								combined.Write(callRec_data, 0, callRec_data.Length);
								combined.Flush();
							}
							File.Delete(targetFolder + lvi.SubItems[4].Text + "." + suffix);
							File.Delete(targetFolder + lvi.SubItems[4].Text + "-preamble." + suffix);
							File.Move(targetFolder + lvi.SubItems[4].Text + "-combined." + suffix, targetFolder + lvi.SubItems[4].Text + "." + suffix);
							Logger.log(this.GetType().Name, MethodBase.GetCurrentMethod().Name,  lvi.SubItems[4].Text + "-preamble." + suffix + " prepended to " + lvi.SubItems[4].Text + "." + suffix);

						}
						catch(Exception e)
						{
							Logger.log(this.GetType().Name, MethodBase.GetCurrentMethod().Name,  "Exception:: " + e.ToString());
						}
					}
					// Every record's Tag is reset to its file's current byte size, merged or not,
					// because assignFilesToDisc packs discs by that number.
					lvi.Tag = new FileInfo(targetFolder + lvi.SubItems[4].Text + "." + suffix).Length;

				}

				Logger.log(this.GetType().Name, MethodBase.GetCurrentMethod().Name,  "Merges completed. New file size set for each file.");

			}
		}

		private void webClient_downloadAnnotationCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
		{
			// Counted whether the request succeeded or not, so a failed annotation still lets the
			// merge condition become true.
			this.annotationDownloads++;
			mergeAnnotation();
		}

		private void webClient_downloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
		{
			// Counted first and for every outcome, so the queue check below always advances;
			// actualDownloads counts only successes.
			attemptedDownloads++;
			try
			{
				// The WebClient's QueryString carries this download's details: name is the record
				// key and base file name, dlname is the file name as served, and typerequested is
				// the audio type requested.
				string orgName = ((WebClient)sender).QueryString["name"];
				string actName = ((WebClient)sender).QueryString["dlname"];
				string targetFolder = GlobalVariables.workingFolder;
				string originalFile = targetFolder + Path.DirectorySeparatorChar + orgName;
				
				// Extension of the served file without its dot, after any .gz ending is removed.
				// Example: 123.spx.gz gives spx, and 123.MP3 gives mp3.
				string actualExtension = Path.GetExtension(actName.EndsWith(".gz") ? actName.Substring(0, actName.Length - 3) : actName).Substring(1).ToLower();
				string reqExtension = ((WebClient)sender).QueryString["typerequested"].ToLower();
				Logger.log(this.GetType().Name, MethodBase.GetCurrentMethod().Name,  attemptedDownloads.ToString() + " " + orgName);

				// Failed and cancelled downloads go to handleDownloadError; the conversion below
				// is skipped, but the queue check after it still runs.
				if (e.Error != null || e.Cancelled)
				{
					Logger.log(this.GetType().Name, MethodBase.GetCurrentMethod().Name,  "Got a download error " + e.Error?.Message + " or cancellation: " + e.Cancelled.ToString());

					this.handleDownloadError(orgName, (e.Error == null ? "Cancelled" : e.Error.Message) + ": " + (e.Error?.InnerException==null?"":e.Error.InnerException.ToString()));
					Logger.log(this.GetType().Name, MethodBase.GetCurrentMethod().Name,"after handle download");
				}
				else
				{
					this.progressSummary.Increment(1);
					callRecs.Items[orgName].ForeColor = GlobalVariables.DOWNLOADED;
					this.actualDownloads++;
					this.formatProgress(this.actualDownloads, this.totalDownloads, " Downloaded");

					// When compression is on for the type being downloaded, the file arrived as
					// name.type.gz and is unpacked beside it. Example: name 123 with type mp3
					// decompresses 123.mp3.gz into 123.mp3.
					if((downloadAudioType==audioType.mp3 && this.compressMP3MenuItem.Checked) || (downloadAudioType==audioType.wav && this.compressWAVMenuItem.Checked))
					{
						//append the audio extension
						originalFile += "." + Enum.GetName(typeof(audioType), downloadAudioType);
						string gzFilepath = originalFile + ".gz";

						//uncompress downloaded audio file
						Logger.log(this.GetType().Name, MethodBase.GetCurrentMethod().Name,  "decompressing " + gzFilepath + " to " + originalFile);
						this.decompress(gzFilepath, originalFile);
					}

					string convertedFile = targetFolder + Path.DirectorySeparatorChar + orgName;
					
					if((downloadAudioType==audioType.mp3 && this.compressMP3MenuItem.Checked) || (downloadAudioType==audioType.wav && this.compressWAVMenuItem.Checked))
					{						
						convertedFile += "." + Enum.GetName(typeof(audioType), downloadAudioType);
					}			

					// Enum.Parse throws for an extension or requested type not in audioType; the
					// catch at the end logs it and moves on to the next download.
					audioType downloadExtension = (audioType)Enum.Parse(typeof(audioType), actualExtension);
					audioType requestExtension  = (audioType)Enum.Parse(typeof(audioType), reqExtension);
					
					audioType tempAudio = downloadExtension;
					// Conversion happens only for a Speex download whose requested type differs.
					// Each pass moves one step, spx to wav with the decoder and wav to mp3 with
					// the encoder, so a request for mp3 takes two passes and a request for wav
					// takes one.
					if (actualExtension == "spx" && (tempAudio != requestExtension))
					{
						// arguments receives the tag options made from the Speex header during the
						// WAV pass, and the MP3 pass that follows uses them.
						string arguments = String.Empty; 
						//CONVERSION ROUTINES
						while (tempAudio != requestExtension)
						{
							if (tempAudio == audioType.spx)
							{
								tempAudio = audioType.wav;
							}
							else if (tempAudio == audioType.wav)
							{
								tempAudio = audioType.mp3;
							}
							ProcessStartInfo startInfo;
							if (tempAudio == audioType.wav)								
							{
								string decodeArguments = String.Format(" --stereo \"{0}\" \"{1}\"", convertedFile + ".spx", convertedFile + ".wav");		
								Logger.log(this.GetType().Name, MethodBase.GetCurrentMethod().Name,  "Converting to WAV: \"" + advancedPlayerFolder + "speexdec.exe\" " + decodeArguments);
								startInfo = new ProcessStartInfo(advancedPlayerFolder + "speexdec.exe", decodeArguments);
								// To avoid deadlocks, always read the output stream first and then wait.
							}
							else
							{
								// The fixed options and the tag options come before the input WAV
								// and output MP3 paths, each quoted.
								string lameArguments = String.Format(" -h --tg 101 {0} \"{1}\" \"{2}\"", arguments, convertedFile + ".wav", convertedFile + ".mp3");

								
								startInfo = new ProcessStartInfo(advancedPlayerFolder + "lame.exe", lameArguments);
								Logger.log(this.GetType().Name, MethodBase.GetCurrentMethod().Name,  "Converting to MP3: \"" + advancedPlayerFolder + "lame.exe\" " + lameArguments);
							}
							// Both streams are redirected and read through events, which requires
							// UseShellExecute to be false; no console window appears.
							startInfo.RedirectStandardOutput=true;
							startInfo.RedirectStandardError=true;
							startInfo.UseShellExecute = false;
							startInfo.CreateNoWindow = true;
							using Process process = new Process();
							process.StartInfo = startInfo;
							StringBuilder output = new StringBuilder();
							StringBuilder error = new StringBuilder();
							using (AutoResetEvent outputWaitHandle = new AutoResetEvent(false))
							using (AutoResetEvent errorWaitHandle = new AutoResetEvent(false))
							{
								// A null line marks the end of that stream. Its handle is set
								// then, so the waits below know all output has arrived.
								process.OutputDataReceived += (esender, ee) => 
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
								process.ErrorDataReceived += (esender, ee) =>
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
								
								process.Start();
								process.BeginOutputReadLine();
								process.BeginErrorReadLine();

								// Success needs the process to exit and both streams to close,
								// each within TIMEOUT, so the worst case waits three TIMEOUT
								// periods. If any of the three fails, the kill path runs.
								if (process.WaitForExit(TIMEOUT) && outputWaitHandle.WaitOne(TIMEOUT) && errorWaitHandle.WaitOne(TIMEOUT))
								{
									if (tempAudio == audioType.wav) {
										Logger.log(GetType().Name, MethodBase.GetCurrentMethod().Name, "wav conversion completed");
										// Tags are read from the .spx file before the next line
										// deletes it, and only when MP3 is the selected type.
										if (selectedAudioType == audioType.mp3) {
											arguments = encodeArgs(convertedFile + ".spx");
										}
										File.Delete(convertedFile + ".spx");

									}
									else
									{
										Logger.log(GetType().Name, MethodBase.GetCurrentMethod().Name, "mp3 conversion completed"); 
										// The intermediate WAV is removed once the MP3 exists.
										File.Delete(convertedFile + ".wav");
									}
								}
								else
								{
									Logger.log(GetType().Name, MethodBase.GetCurrentMethod().Name, "Conversion process timed out.  Increate the timeout value in the config file.");
									//Kill the process, drop its partial output and keep its input
									process.Kill();
									if (tempAudio == audioType.wav) {
										Logger.log(GetType().Name, MethodBase.GetCurrentMethod().Name, "wav conversion timed out.  Increate the timeout value in the config file.");
										File.Delete(convertedFile + ".wav");
									}
									else
									{
										Logger.log(GetType().Name, MethodBase.GetCurrentMethod().Name, "mp3 conversion timed out.  Increate the timeout value in the config file.");	
										File.Delete(convertedFile + ".mp3");
									}
									// Leaves the conversion loop, so no later step runs on a file
									// whose previous step failed.
									break;
								}

								// The loop also stops here once the requested type is reached.
								if (tempAudio == requestExtension)
								{
									break;
								}
							}

						}
					}
				}
				
				// Downloads run one after another: each completion starts the next until
				// attemptedDownloads reaches totalDownloads.
				if(attemptedDownloads < this.totalDownloads)
				{
					Logger.log(this.GetType().Name, MethodBase.GetCurrentMethod().Name, "before start next download");
					this.startNextDownload();
					Logger.log(this.GetType().Name, MethodBase.GetCurrentMethod().Name, "after start next download");
				}
				else
				{
					// After the last attempt, everything is selected and a retry runs in three
					// cases: any record is in the failed list, fewer downloads succeeded than
					// planned while the network is up, or a network outage was flagged.
					if((this.failedRecs.Items.Count > 0
						|| (this.actualDownloads < this.totalDownloads && IsNetworkAvailable()))
						|| networkOutage)
					{
						Logger.log(this.GetType().Name, MethodBase.GetCurrentMethod().Name, "Fallback invoked -> attempting a retry");
						selectAll_Click(this, new EventArgs());
						this.retryBtn_Click(this, new EventArgs());
						networkOutage = false;
					}
					else
					{
						lbl_netstatus.Text = "Ready";
						if (!IsNetworkAvailable())
						{
							lbl_netstatus.Text = "Please connect to the internet to retry file download(s).";
						}
					}
					this.progressFileActivity.Style = System.Windows.Forms.ProgressBarStyle.Blocks;
					this.progressFileActivity.Value = 100;
					
					string completeMessage = "Download Complete.";
					// downloadAudioType differs from the selected type when a fallback type was
					// fetched; the message then says so, except when the fallback was Speex.
					if ((downloadAudioType.ToString().ToLower() != "spx") && (downloadAudioType != selectedAudioType)) 
						completeMessage += ".." + selectedAudioType.ToString().ToUpper() + " was not available for all records. " + downloadAudioType.ToString().ToUpper() + " was downloaded for those records.";
					this.SetControlPropertyThreadSafe(completeMessage);
					this.enableDetect(true);
					this.changeAudioTypeBtn.Enabled = true;
					this.startButton.Text = "Save Locally";
					
					// If any record is still missing, the failed list is shown and burning waits.
					// Otherwise Express Burn starts burning at once, or the burn buttons are
					// enabled.
					if(this.actualDownloads < this.totalDownloads || networkOutage)
					{
						this.showFailedRecs(true);
						this.SetControlPropertyThreadSafe("Some Call Records failed to download.  You must RETRY or SKIP those call records before proceeding to burn.");
					}
					else
					{
						if(this.expressBurnMenuItem.Checked)
						{
							Logger.log(this.GetType().Name, MethodBase.GetCurrentMethod().Name,  "Starting Express Burn");
							this.doBurn();
						}	
						else
						{
							this.toggleButtonVisible(true);
							this.toggleButtonEnabled(true);
						}
						this.SetControlPropertyThreadSafe(completeMessage);
					}

					// Now determine the size of any compressed file for burning, in case it is different
					targetFolder = GlobalVariables.workingFolder + Path.DirectorySeparatorChar;

					// Sizes for burning come from the file with the requested extension, which may
					// differ from the downloaded size after decompression or conversion.
					foreach (ListViewItem lvi in this.callRecs.Items)
					{
						lvi.Tag = new FileInfo(targetFolder + lvi.SubItems[4].Text + "." + reqExtension).Length;

					}

					// Called here too, so the merge runs if all annotations had already arrived
					// before this last recording.
					mergeAnnotation();
				}
			}
			catch (Exception exc)
			{
				// Any exception while handling one download is logged and the queue still moves
				// on, so one bad file does not stop the rest.
				Logger.log(this.GetType().Name, MethodBase.GetCurrentMethod().Name,  "Exception: " + exc.ToString());
				if (attemptedDownloads < this.totalDownloads)
					this.startNextDownload();
			}
		}

		/// <summary>
		/// Builds the MP3 encoder's tag options from the text header at the start of a Speex file.
		/// The file is read one byte at a time, each byte decoded on its own, until the text ends
		/// with speex_params= or the file ends. Each other field's value runs from its name to the
		/// next field's name, with trailing characters that are not letters or digits removed.
		/// offhook instead takes a fixed 27 characters counted from the start of offhook=, leaving
		/// at most 19 for the value.
		/// </summary>
		private string encodeArgs(string fname)
		{
			string[] metaDataField = {"csn=", "offhook=", "inmate_id=", "inmate_name=", "dialed_number=", "station_id=", "speex_params="};
			string encodeArguments = string.Empty;
			Encoding enc8 = Encoding.UTF8;
			
			BinaryReader br = new BinaryReader(new FileStream(fname, FileMode.Open));
			StringBuilder sb = new StringBuilder();
			byte[] bytes = new byte[1];
			
			while ((bytes = br.ReadBytes(1)) != null && bytes.Length > 0)
			{
				try
				{
					sb.Append(enc8.GetString(bytes));
					if (sb.ToString().EndsWith(metaDataField[metaDataField.Length - 1]))
					{
						break;
					}
				}
				catch(Exception exc)
				{
					Logger.log(this.GetType().Name, MethodBase.GetCurrentMethod().Name,  "Exception : " + exc.ToString());
				}
				
			}
			
			br.Close();
			
			string inmateName = string.Empty, dialedNumber=string.Empty;
			
			for (int i = 0; i < metaDataField.Length - 1; i++)
			{
				// start is the field's last occurrence, and end becomes its length up to the next
				// field name. Example: csn=1234;offhook= gives csn=1234;, then 1234 once the name
				// and the trailing ; are removed.
				int start = sb.ToString().LastIndexOf(metaDataField[i]);
				if (start < 0 || sb.ToString().IndexOf(metaDataField[i + 1], start) < 0)
					continue;	// a field missing from the header is left out
				int end = sb.ToString().IndexOf(metaDataField[i + 1], start) - start;
				if (metaDataField[i] == "offhook=") 
				{
					end = 27;
				}
				string data = sb.ToString().Substring(start, end);
				data = data.Replace(metaDataField[i], "");
				for (int j = data.Length - 1; j >= 0; j--)
				{
					if (Char.IsLetterOrDigit(data[j]))
						break;
					else
						data = data.Remove(j);
				}
				// Fields come in header order, so offhook is seen before dialed_number and the
				// dialed text reads [offhook] number. inmate_id and inmate_name join as id, name.
				switch (metaDataField[i])
				{
					case "csn=":
						encodeArguments += "--tt " + quoteArgument("CSN: " + data);
						break;
					case "inmate_id=":
						inmateName += data;
						break;
					case "inmate_name=":
						inmateName += ", " + data;
						break;
					case "dialed_number=":
						dialedNumber += data;
						break;
					case "offhook=":
						dialedNumber +=  "[" + data + "] ";
						break;
					case "station_id=":
						encodeArguments += " --tl " + quoteArgument("ORBITEL " + data);
						break;
				}
			}

			// With neither csn nor station_id found, the title is built from the file name
			// instead, and the artist and comment options are left out.
			if (encodeArguments == string.Empty)
                encodeArguments = "--tt " + quoteArgument(this.getMetaDataFromFile(fname));
			else
            {
				encodeArguments += " --ta " + quoteArgument("Inmate: " + inmateName);
				encodeArguments += " --tc " + quoteArgument("Dialed: " + dialedNumber);

			}				
			return encodeArguments;
		}

		/// <summary>
		/// Quotes one value for a Windows command line. Backslashes stay as they are except before
		/// a quote, where they are doubled and the quote is escaped; trailing backslashes are
		/// doubled because the closing quote follows. Example: a\"b becomes "a\\\"b" and c:\x\
		/// becomes "c:\x\\".
		/// </summary>
		private static string quoteArgument(string value)
		{
			StringBuilder quoted = new StringBuilder("\"");
			int backslashes = 0;
			foreach (char c in value)
			{
				// Backslashes are held back until the next character shows whether they come
				// before a quote.
				if (c == '\\')
				{
					backslashes++;
					continue;
				}
				if (c == '"')
					quoted.Append('\\', backslashes * 2 + 1);
				else
					quoted.Append('\\', backslashes);
				backslashes = 0;
				quoted.Append(c);
			}
			quoted.Append('\\', backslashes * 2);
			quoted.Append('"');
			return quoted.ToString();
		}

		/// <summary>
		/// Reads the same Speex header as encodeArgs but returns one display string, with each
		/// value after its label from mp3TagField and the offhook value closed with ]. Example: csn
		/// 1234, offhook X and inmate_id 55 start the result as CSN: 1234 [X] ID: 55.
		/// </summary>
		private string getMetaData(string fname)
		{
			string[] metaDataField = {"csn=", "offhook=", "inmate_id=", "inmate_name=", "dialed_number=", "station_id=", "speex_params="};
			string[] mp3TagField = {"CSN: ", " [", " ID: ", " Inmate: ", " Called: ", " Station: "};
			string retVal = string.Empty;
			Encoding enc8 = Encoding.UTF8;

			BinaryReader br = new BinaryReader(new FileStream(fname, FileMode.Open));
			StringBuilder sb = new StringBuilder();
			byte[] bytes = new byte[1];
			while ((bytes = br.ReadBytes(1)) != null && bytes.Length > 0)
			{
				try
				{
					sb.Append(enc8.GetString(bytes));
					if (sb.ToString().EndsWith(metaDataField[metaDataField.Length - 1]))
					{
						break;
					}
				}
				catch(Exception exc)
				{
					Logger.log(this.GetType().Name, MethodBase.GetCurrentMethod().Name,  "Exception : " + exc.ToString());
				}
				
			}
			
			br.Close();
			
			for (int i = 0; i < metaDataField.Length - 1; i++)
			{
				int start = sb.ToString().LastIndexOf(metaDataField[i]);
				Logger.log(this.GetType().Name, MethodBase.GetCurrentMethod().Name,  "Found start=" + start);
				// end is where the next field name begins, searched from this field's start.
				int end = sb.ToString().IndexOf(metaDataField[i + 1], start);
				Logger.log(this.GetType().Name, MethodBase.GetCurrentMethod().Name,  "Found end=" + end);
				int length = end - start;
				if (metaDataField[i] == "offhook=") 
				{
					length = 27;
				}
				string data = sb.ToString().Substring(start, length);
				data = data.Replace(metaDataField[i], "");
				for (int j = data.Length - 1; j >= 0; j--)
				{
					if (Char.IsLetterOrDigit(data[j]))
						break;
					else
						data = data.Remove(j);
				}
				retVal += mp3TagField[i] + data;
				if (metaDataField[i] == "offhook=") 
				{
					retVal += "]";
				}
				
			}

            if (retVal == string.Empty)
                retVal = this.getMetaDataFromFile(fname);

            return retVal;			
		}		

        /// <summary>
        /// Builds the same kind of description from the file name alone, split on underscores.
        /// Piece 0 is the CSN, 1 the ID, 2 and 3 are joined in brackets, 4 is the called number and
        /// 5 the station; missing or empty pieces are left out. Example: 1234_55_a_b_5551234_7.spx
        /// gives CSN: 1234 ID: 55 [a_b] Called: 5551234 Station: 7.spx, with the extension staying
        /// on the last piece.
        /// </summary>
        private string getMetaDataFromFile(string fname)
        {
            string metaData = string.Empty;
            char[] sep = {'_'};

            fname = Path.GetFileName(fname);

            ArrayList data = new ArrayList(fname.Split(sep));

            try
            {
                if (data.Count > 0)
                    if (data[0].ToString() != string.Empty)
                        metaData += "CSN: " + data[0].ToString();

                if (data.Count > 1)
                    if (data[1].ToString() != string.Empty)
                        metaData += " ID: " + data[1].ToString();

                if (data.Count > 3)
                    if (data[2].ToString() != string.Empty && data[3].ToString() != string.Empty)
                        metaData += " [" + data[2].ToString() + "_" + data[3].ToString() + "]";

                if (data.Count > 4)
                    if (data[4].ToString() != string.Empty)
                        metaData += " Called: " + data[4].ToString();

                if (data.Count > 5)
                    if (data[5].ToString() != string.Empty)
                        metaData += " Station: " + data[5].ToString();
                  
            }
            catch (Exception exc)
            {
				Logger.log(this.GetType().Name, MethodBase.GetCurrentMethod().Name,  "Exception: " + exc.ToString());
            }

            return metaData;
        }

		/// <summary>
		/// Creates the list for disc discNumber and its row in discList. Disc 1 is always callRecs,
		/// renamed 1 and wired for drag and drop. Every later disc gets a bold label and a new list
		/// docked at the bottom of Panel2, whose old contents are cleared when disc 2 is added.
		/// Each list's Name is its disc number, which moveCallRec parses back.
		/// </summary>
		protected ListView addDisc(int discNumber, long staticDiscSize)
		{
            if (discNumber == 2) 
                this.splitContainer1.Panel2.Controls.Clear();
            
            ListView newListView;
            if (discNumber == 1) {
                newListView = this.callRecs;
                newListView.Name = discNumber.ToString();
                discs.Add(discNumber, this.callRecs);
                this.crLabel.Text = this.volumeLabelName + "_" + discNumber.ToString();
                this.crLabel.Name = this.crLabel.Text;
                newListView.AllowDrop = true;
                newListView.DragDrop += new DragEventHandler(listView_DragDrop);
                newListView.DragEnter += new DragEventHandler(listView_DragEnter);
                newListView.DragOver += new DragEventHandler(listView_DragOver);
                newListView.ItemDrag += new ItemDragEventHandler(listView_ItemDrag);
            } else {
                Label label = new Label();
                label.Text = this.volumeLabelName + "_" + discNumber.ToString();
                label.Font = new Font(this.crLabel.Font , FontStyle.Bold);
                label.ForeColor = this.crLabel.ForeColor;
                label.Dock = DockStyle.Bottom;
                this.splitContainer1.Panel2.Controls.Add(label);
                
                newListView = new ListView();
                newListView.Name = discNumber.ToString();
                newListView.Tag = "0";
                newListView.View = View.List;
                newListView.DragDrop += new DragEventHandler(listView_DragDrop);
                newListView.DragEnter += new DragEventHandler(listView_DragEnter);
                newListView.DragOver += new DragEventHandler(listView_DragOver);
                newListView.ItemDrag += new ItemDragEventHandler(listView_ItemDrag);
                newListView.Click+= new EventHandler(listView_Click);
                newListView.Scrollable = true;
                newListView.AllowDrop = true;
                newListView.Dock = DockStyle.Bottom;
                this.splitContainer1.Panel2.Controls.Add(newListView);
                this.discs.Add(discNumber, newListView);
                this.splitContainer1.Panel2Collapsed = false;
                this.resizePanel2();
            }
            
            
            
            ListViewItem lvi = new ListViewItem(this.volumeLabelName + "_" + discNumber.ToString());
            // Every disc starts with the supplemental and player files on it, so its Tag begins at
            // their combined size.
            long initialFilesSize = ISOBurnerForm.supplementalFilesSize + ISOBurnerForm.advancedPlayerFilesSize;
            discs[discNumber].Tag = initialFilesSize;
            if (staticDiscSize == 0)
                lvi.SubItems.Add("No Disc");
            else
            {
                // Whole percent of the disc already used, rounded down. Example: 50,000,000 bytes
                // of fixed files on a 700,000,000-byte disc gives 7.
                long pctUsed = (initialFilesSize * 100) / staticDiscSize;      
                lvi.SubItems.Add(pctUsed.ToString());
            }
            this.discList.Items.Add(lvi);
            
            return newListView;
		}

        /// <summary>
        /// Panel2 holds a label and a list for each extra disc, so half its control count is the
        /// number of discs there. The second-to-last control's height is used as a label's height,
        /// and the rest of the panel is shared among the discs, with every list in discs set to
        /// that height. Example: 600 pixels, two discs and 20-pixel labels give (600 - 40) / 2 =
        /// 280 each.
        /// </summary>
        protected void resizePanel2()
        {            
            int numberOfListViews = this.splitContainer1.Panel2.Controls.Count;
            int numberOfDiscs = numberOfListViews / 2;
            
            if (numberOfListViews > 0)
            {
                this.splitContainer1.Panel2Collapsed = false;
                int discLabelHeight = this.splitContainer1.Panel2.Controls[this.splitContainer1.Panel2.Controls.Count - 2].Height;
                int newDiscHeight = (this.splitContainer1.Height - (discLabelHeight * numberOfDiscs))/ numberOfDiscs;

                    foreach (KeyValuePair<int,ListView> kvp in discs) {
                    kvp.Value.Height = newDiscHeight;
                }
            }
            else
                this.splitContainer1.Panel2Collapsed = true;
        }

		/// <summary>
		/// Sums the sizes of the player files only while the cached advancedPlayerFilesSize is
		/// still 0; when it is already set, the method returns 0. A missing file is reported and
		/// the result is 0.
		/// </summary>
		protected static long getAdvancedPlayerFilesInfo()
		{
			long fileSize = 0;
			if(ISOBurnerForm.advancedPlayerFilesSize == 0)
			{
				FileInfo fileInfo = null;
				foreach(string fn in ISOBurnerForm.advancedPlayerFiles)
				{
					fileInfo = new FileInfo(ISOBurnerForm.advancedPlayerFolder + Path.DirectorySeparatorChar + fn);
					if(fileInfo.Exists)
						fileSize += fileInfo.Length;
					else
					{
						string missingMessage = string.Format("Orbitel Advanced Player files are missing ({0}).  Cannot burn a disc without them.  Please contact Orbitel.", fileInfo.Name);
						MessageBox.Show(missingMessage, "Error", 	MessageBoxButtons.OK, MessageBoxIcon.Error);
						Logger.log("ISOBurnerForm", ".getAdvancedPlayerFilesInfo", missingMessage);
						fileSize = 0;
						break;
					}
				}
			}
			return fileSize;
		}

		/// <summary>
		/// Same as getAdvancedPlayerFilesInfo for the supplemental files, except that its message
		/// box shows the missing file's full path.
		/// </summary>
		protected static long getSupplementalFilesInfo()
		{
			long fileSize = 0;
			if(ISOBurnerForm.supplementalFilesSize == 0)
			{
				FileInfo fileInfo = null;
				foreach(string fn in ISOBurnerForm.supplementalFiles)
				{
					fileInfo = new FileInfo(ISOBurnerForm.supplementalFilesFolder + Path.DirectorySeparatorChar + fn);
					if(fileInfo.Exists)
						fileSize += fileInfo.Length;
					else
					{
						string missingMessage = string.Format("Supplemental files are missing ({0}).  Cannot burn a disc without them.  Please contact Orbitel.", fileInfo.Name);
						MessageBox.Show(ISOBurnerForm.supplementalFilesFolder + Path.DirectorySeparatorChar + fn, "File Not Found", 	MessageBoxButtons.OK, MessageBoxIcon.Error);
						Logger.log("ISOBurnerForm", ".getSupplementalFilesInfo", missingMessage);
						fileSize = 0;
						break;
					}
				}
			}
			return fileSize;
		}

		/// <summary>
		/// Adds two byte counts given as text and returns the total in 2048-byte units, rounded
		/// down. If either is not a whole number, the result is empty. Example: 3000 and 2000 give
		/// 5000 / 2048 = 2.
		/// </summary>
		protected string add(string leftBytes, string rightBytes)
		{
			long a = 0L, b = 0L;
			if(long.TryParse(leftBytes, out a) && long.TryParse(rightBytes, out b))
				return ((a + b)/2048).ToString();
			else
				return string.Empty;
		}

		/// <summary>
		/// Rebuilds the disc split from scratch. Every record goes back to callRecs, and discs and
		/// discList start over at disc 1. Records are then taken in list order, staying on the
		/// current disc while they fit and opening the next disc when one does not. A disc that
		/// filled up is not revisited, even if a later, smaller record would fit. With discSize 0
		/// no record moves, and the method always returns true.
		/// </summary>
		protected bool assignFilesToDisc()
		{
			Logger.log(this.GetType().Name, MethodBase.GetCurrentMethod().Name, "Start Assigning files....");
			bool hasDisc = false;

			long maxDiscSize = this.discSize;
            
            hasDisc = true;


			//clear previous disc assignments: the records of discs 2 and up go back to disc 1 (callRecs)
            for(int i = 2; i <= discs.Count; i++)
            {
                ListViewItem[] items = new ListViewItem[discs[i].Items.Count];
                discs[i].Items.CopyTo(items, 0);
                discs[i].Items.Clear();
                this.callRecs.Items.AddRange(items);
            }
            
            int discNumber = 1;
			long currentDiscSize = 0L;
            // addDisc adds key 1 and a discList row again, so the old disc entries and rows are
            // cleared first.
            discs.Clear();
            discList.Items.Clear();
            addDisc(discNumber, maxDiscSize);
			currentDiscSize = long.Parse(discs[discNumber].Tag.ToString());
			Logger.log(this.GetType().Name, MethodBase.GetCurrentMethod().Name, "Working on disc# " + discNumber.ToString() + " Start Size: " + currentDiscSize.ToString() + " Total Disc Size: " + maxDiscSize.ToString());

			foreach (ListViewItem lvi in new ArrayList(this.callRecs.Items)) // a copy: records move off callRecs in the loop
			{
				long bytesUsed = long.Parse(lvi.Tag.ToString());
                if (maxDiscSize > 0)
                {
                    string message = string.Format("Call Record {0} filesize={1}, Total disc size={2} disc bytes filled={3}).", lvi.SubItems[0].Text, bytesUsed, maxDiscSize, currentDiscSize);
                    Logger.log(this.GetType().Name, MethodBase.GetCurrentMethod().Name, message);
                    // A record bigger than the whole disc can never be placed; it is taken off the
                    // list and counter is lowered by one.
                    if ((maxDiscSize - bytesUsed) < 0)
                    {
                        string message1 = string.Format("Call Record {0} is too large for the disc (file size={1}, disc size={2} disc bytes filled={3}).  It will be ignored.", lvi.SubItems[0].Text, bytesUsed, maxDiscSize, currentDiscSize);
                        MessageBox.Show(message1, "Call Record Too Large", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        Logger.log(this.GetType().Name, MethodBase.GetCurrentMethod().Name, message1);

                        this.callRecs.Items.Remove(lvi);
                        counter--;
                    }
                    else if ((currentDiscSize + bytesUsed) <= maxDiscSize)
                    {
                        currentDiscSize = currentDiscSize + bytesUsed;
                        if (discNumber > 1)
                        {
                            Logger.log(this.GetType().Name, MethodBase.GetCurrentMethod().Name, "Moving file to disc# " + discNumber.ToString() + " Disc size will be " + currentDiscSize.ToString());
                            this.moveCallRec(lvi, this.callRecs, this.discs[discNumber], false, maxDiscSize);
                        }
                        else
                        {
                            Logger.log(this.GetType().Name, MethodBase.GetCurrentMethod().Name, "File remains on disc# " + discNumber.ToString() + " Disc size will be " + currentDiscSize.ToString());
                            discs[discNumber].Tag = currentDiscSize;
                            if (maxDiscSize > 0)
                                discList.Items[discNumber - 1].SubItems[1].Text = ((double)currentDiscSize / maxDiscSize).ToString("P2");
                            else
                                discList.Items[discNumber - 1].SubItems[1].Text = "No Disc";
                            discList.Items[discNumber - 1].UseItemStyleForSubItems = false;
                            discList.Items[discNumber - 1].SubItems[1].BackColor = currentDiscSize > maxDiscSize ? Color.Yellow : Color.White;
                        }
                    }
                    else
                    {
                        // The record opens a new disc, and the running size is read back from that
                        // disc's Tag after the move, which holds the fixed files plus this record.
                        // Example: 50,000,000 plus a 30,000,000-byte record gives 80,000,000.
                        Logger.log(this.GetType().Name, MethodBase.GetCurrentMethod().Name, "Need new disc.  Current disc# " + discNumber.ToString() + " size is " + currentDiscSize.ToString());
                        discNumber++;
                        this.addDisc(discNumber, maxDiscSize);
                        moveCallRec(lvi, this.callRecs, this.discs[discNumber], false, maxDiscSize);
                        long current = 0;
                        currentDiscSize = long.TryParse(discs[discNumber].Tag.ToString(), out current) ? current : 0;
                        Logger.log(this.GetType().Name, MethodBase.GetCurrentMethod().Name, "Current disc# " + discNumber.ToString() + " size is " + currentDiscSize.ToString());
                    }
				}
			}
			// One disc needs no lower panel; with two, the one list there fills it; with more, the
			// height left after the labels is shared. Example: a 600-pixel panel, three discs and
			// 20-pixel labels give (600 - 60) / 2 = 270, set on every list in discs.
			if(discNumber == 1)
				this.splitContainer1.Panel2Collapsed = true;
			else if (discNumber == 2)
			{
				this.splitContainer1.Panel2Collapsed = false;
				this.discs[discNumber].Dock = DockStyle.Fill;
			}
			else
			{
				this.splitContainer1.Panel2Collapsed = false;
				int discLabelHeight = this.splitContainer1.Panel2.Controls[this.splitContainer1.Panel2.Controls.Count - 2].Height;
				int newDiscHeight = (this.splitContainer1.Height - (discLabelHeight * discNumber))/ (discNumber - 1);
				
				foreach (KeyValuePair<int,ListView> kvp in discs) {
					this.discs[kvp.Key].Height = newDiscHeight;
				}
			}
			
            this.enableCallRecs = true;
            this.showDiscListArea(true);
            Logger.log(this.GetType().Name, MethodBase.GetCurrentMethod().Name, "Done Assigning files....");
            return hasDisc;
		}

        /// <summary>
        /// Moves one record between two disc lists and keeps three things in step: their byte
        /// totals (Tag, stored as text), their percentage rows in discList and the record's disc
        /// column in SubItems[5]. Lists are matched to disc numbers through their Name, and
        /// discList row n-1 belongs to disc n. decrementSource is false when the source total never
        /// included the record. Moving a record onto its own list does nothing.
        /// </summary>
        private void moveCallRec(ListViewItem lvi, ListView from, ListView to, bool decrementSource, long staticDiscSize)
        {
            int fromNumber = int.Parse(from.Name);
            int toNumber = int.Parse(to.Name);
            if (fromNumber == toNumber)
                return;

            long fromSize = long.Parse(from.Tag.ToString());
            long toSize = long.Parse(to.Tag.ToString());
            long lviSize = long.Parse(lvi.Tag.ToString());
            if (decrementSource)
                fromSize -= lviSize;

            toSize += lviSize;
            from.Tag = fromSize.ToString();
            to.Tag = toSize.ToString();
            from.Items.Remove(lvi);
            to.Items.Add(lvi);

            ListViewItem.ListViewSubItem fromPctUsed = discList.Items[fromNumber - 1].SubItems[1];
            ListViewItem.ListViewSubItem toPctUsed = discList.Items[toNumber - 1].SubItems[1];
            if (staticDiscSize > 0)
            {
                double fromPct = (double)fromSize / staticDiscSize;
                fromPctUsed.Text = fromPct.ToString("P2");
                // A disc at or over its size is highlighted in yellow.
                fromPctUsed.BackColor = fromSize >= staticDiscSize ? Color.Yellow : Color.White;
                discList.Items[fromNumber - 1].UseItemStyleForSubItems = false;

                double toPct = (double)toSize / staticDiscSize;
                toPctUsed.Text = toPct.ToString("P2");
                toPctUsed.BackColor = toSize >= staticDiscSize ? Color.Yellow : Color.White;
                discList.Items[toNumber - 1].UseItemStyleForSubItems = false;
                Logger.log(this.GetType().Name, MethodBase.GetCurrentMethod().Name, string.Format("Moving {0} from disc {1} ({2}% full) to disc {3} ({4}% full) ", lvi.Name, fromNumber, fromPct, toNumber, toPct));
            }
            else
            {
                // With no disc size known, both percentages are replaced by No Disc.
                discList.Items[fromNumber - 1].SubItems[1].Text = "No Disc";
                discList.Items[toNumber - 1].SubItems[1].Text = "No Disc";
                fromPctUsed.BackColor = Color.White;
                toPctUsed.BackColor = Color.White;
            }
            lvi.SubItems[5].Text = to.Name;
        }
	}
}
