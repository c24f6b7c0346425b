namespace ISOBurner
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Threading;
    using System.Windows.Forms;
    using CELog;
	using COMMON.Config;

    public partial class ISOBurnerForm : Form
    {
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ISOBurnerForm));
            this._backgroundISOWorker = new System.ComponentModel.BackgroundWorker();
            this.burnPage = new System.Windows.Forms.TabPage();
            this._ckWorker = new System.Windows.Forms.CheckBox();
            this.btnSelectImage = new System.Windows.Forms.Button();
            this._openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this._folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this._saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.label2 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this._backgroundWorkerBurn = new System.ComponentModel.BackgroundWorker();
            this._backgroundWorkerErase = new System.ComponentModel.BackgroundWorker();
            this.helpProvider1 = new System.Windows.Forms.HelpProvider();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.progressSummary = new System.Windows.Forms.ProgressBar();
            this.progressLbl = new System.Windows.Forms.Label();
            this.startButton = new System.Windows.Forms.Button();
            this.message = new System.Windows.Forms.Label();
            this.burnerList = new System.Windows.Forms.ComboBox();
            this._lblBurner = new System.Windows.Forms.Label();
            this._lblCrtDiskType = new System.Windows.Forms.Label();
            this.discType = new System.Windows.Forms.TextBox();
            this.odGroupBox = new System.Windows.Forms.GroupBox();
            this.speedLbl = new System.Windows.Forms.Label();
            this._cbxSpeed = new System.Windows.Forms.ComboBox();
            this.btnDetectDisc = new System.Windows.Forms.Button();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.defaultAudioToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.concurrentThreadsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.burnerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ejectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.closeTrayToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.quickFormatToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.detectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.expressBurnMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fastToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cAVToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.preambleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.audioTypeDefaultedMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.spxMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addPlayerFilesMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mp3ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.locConvertMP3Menu = new System.Windows.Forms.ToolStripMenuItem();
            this.compressMP3MenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.wavMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.locConvertWAVMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.compressWAVMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.audioTypeDefaultedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.puMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ppMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.timeoutMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.playToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.proxyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.proxyEnabledMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpDocumentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.crLabel = new System.Windows.Forms.Label();
            this.progressTitleLbl = new System.Windows.Forms.Label();
            this.callRecs = new System.Windows.Forms.ListView();
            this.toolTip2 = new System.Windows.Forms.ToolTip(this.components);
            this.burnButton = new System.Windows.Forms.Button();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.retryBtn = new System.Windows.Forms.Button();
            this.failedRecs = new System.Windows.Forms.ListView();
            this.failedRec = new System.Windows.Forms.ColumnHeader();
            this.reasonFailed = new System.Windows.Forms.ColumnHeader();
            this.clearAll = new System.Windows.Forms.Button();
            this.skippedRecs = new System.Windows.Forms.ListView();
            this.callRec = new System.Windows.Forms.ColumnHeader();
            this.reason = new System.Windows.Forms.ColumnHeader();
            this.selectAll = new System.Windows.Forms.Button();
            this.skipBtn = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.progressFileActivity = new System.Windows.Forms.ProgressBar();
            this.renameButton = new System.Windows.Forms.Button();
            this.addBtn = new System.Windows.Forms.Button();
            this.discList = new System.Windows.Forms.ListView();
            this.name = new System.Windows.Forms.ColumnHeader();
            this.size = new System.Windows.Forms.ColumnHeader();
            this.discLbl = new System.Windows.Forms.Label();
            this.deleteButton = new System.Windows.Forms.Button();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.startBurnButton = new System.Windows.Forms.Button();
            this.changeAudioTypeBtn = new System.Windows.Forms.Button();
            this.audioTypeLbl = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.networkStatusStrip = new System.Windows.Forms.StatusStrip();
            this.lbl_netstatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.viewManifestToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            System.Windows.Forms.Label label5 = new System.Windows.Forms.Label();
            this.burnPage.SuspendLayout();
            this.odGroupBox.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.networkStatusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new System.Drawing.Point(109, 154);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(39, 13);
            label5.TabIndex = 26;
            label5.Text = "Image:";
            // 
            // backgroundISOWorker
            // 
            this._backgroundISOWorker.WorkerReportsProgress = true;
            this._backgroundISOWorker.WorkerSupportsCancellation = true;
            // 
            // burnPage
            // 
            this.burnPage.Controls.Add(this._ckWorker);
            this.burnPage.Controls.Add(this.btnSelectImage);
            this.burnPage.Location = new System.Drawing.Point(4, 22);
            this.burnPage.Name = "burnPage";
            this.burnPage.Padding = new System.Windows.Forms.Padding(3);
            this.burnPage.Size = new System.Drawing.Size(714, 320);
            this.burnPage.TabIndex = 1;
            this.burnPage.Text = "Burn";
            this.burnPage.UseVisualStyleBackColor = true;
            // 
            // _ckWorker
            // 
            this._ckWorker.AutoSize = true;
            this._ckWorker.Checked = true;
            this._ckWorker.CheckState = System.Windows.Forms.CheckState.Checked;
            this._ckWorker.Location = new System.Drawing.Point(337, 163);
            this._ckWorker.Name = "_ckWorker";
            this._ckWorker.Size = new System.Drawing.Size(123, 17);
            this._ckWorker.TabIndex = 30;
            this._ckWorker.Text = "User Worker Thread";
            this._ckWorker.UseVisualStyleBackColor = true;
            // 
            // btnSelectImage
            // 
            this.btnSelectImage.Location = new System.Drawing.Point(9, 149);
            this.btnSelectImage.Name = "btnSelectImage";
            this.btnSelectImage.Size = new System.Drawing.Size(82, 23);
            this.btnSelectImage.TabIndex = 25;
            this.btnSelectImage.Text = "Select &Image";
            this.btnSelectImage.UseVisualStyleBackColor = true;
            // 
            // _openFileDialog
            // 
            this._openFileDialog.Filter = "All files|*.*";
            // 
            // _saveFileDialog
            // 
            this._saveFileDialog.Filter = "iso files|*.iso";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(155, 153);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(0, 13);
            this.label2.TabIndex = 27;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(6, 15);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(41, 13);
            this.label6.TabIndex = 17;
            this.label6.Text = "Burner:";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(6, 114);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(95, 13);
            this.label7.TabIndex = 19;
            this.label7.Text = "Current Disk Type:";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(6, 64);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(74, 13);
            this.label8.TabIndex = 19;
            this.label8.Text = "Speed (KB/s):";
            // 
            // _backgroundWorkerBurn
            // 
            this._backgroundWorkerBurn.WorkerReportsProgress = true;
            this._backgroundWorkerBurn.WorkerSupportsCancellation = true;
            this._backgroundWorkerBurn.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerBurn_DoWork);
            this._backgroundWorkerBurn.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorkerBurn_ProgressChanged);
            this._backgroundWorkerBurn.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerBurn_RunWorkerCompleted);
            // 
            // _backgroundWorkerErase
            // 
            this._backgroundWorkerErase.WorkerReportsProgress = true;
            this._backgroundWorkerErase.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerErase_DoWork);
            this._backgroundWorkerErase.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorkerErase_ProgressChanged);
            this._backgroundWorkerErase.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this._backgroundWorkerErase_RunWorkerCompleted);
            // 
            // helpProvider1
            // 
            this.helpProvider1.HelpNamespace = @"\\helpserver.example\Inetpub\ICSAgent\ICSAgent\help.htm";
            // 
            // progressSummary
            // 
            this.progressSummary.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.progressSummary.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
            this.progressSummary.Location = new System.Drawing.Point(944, 280);
            this.progressSummary.Name = "progressSummary";
            this.progressSummary.Size = new System.Drawing.Size(235, 22);
            this.progressSummary.TabIndex = 7;
            this.toolTip1.SetToolTip(this.progressSummary, "Progress Bar");
            // 
            // progressLbl
            // 
            this.progressLbl.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.progressLbl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.progressLbl.AutoSize = true;
            this.progressLbl.Location = new System.Drawing.Point(939, 311);
            this.progressLbl.Name = "progressLbl";
            this.progressLbl.Size = new System.Drawing.Size(45, 13);
            this.progressLbl.TabIndex = 8;
            this.progressLbl.Text = " / 0 files";
            this.progressLbl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // startButton
            // 
            this.startButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.startButton.AutoSize = true;
            this.startButton.BackColor = System.Drawing.Color.Yellow;
            this.startButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.startButton.Location = new System.Drawing.Point(903, 602);
            this.startButton.MaximumSize = new System.Drawing.Size(109, 23);
            this.startButton.Name = "startButton";
            this.startButton.Size = new System.Drawing.Size(99, 23);
            this.startButton.TabIndex = 5;
            this.startButton.Text = "Start";
            this.startButton.UseVisualStyleBackColor = false;
            this.startButton.Visible = false;
            this.startButton.Click += new System.EventHandler(this.startButton_Click);
            // 
            // message
            // 
            this.message.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.message.BackColor = System.Drawing.Color.Transparent;
            this.message.Location = new System.Drawing.Point(14, 592);
            this.message.Name = "message";
            this.message.Size = new System.Drawing.Size(877, 39);
            this.message.TabIndex = 57;
            this.message.Text = "...";
            this.message.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // burnerList
            // 
            this.burnerList.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.burnerList.DisplayMember = "Value";
            this.burnerList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.burnerList.FormattingEnabled = true;
            this.burnerList.Location = new System.Drawing.Point(9, 42);
            this.burnerList.Name = "burnerList";
            this.burnerList.Size = new System.Drawing.Size(212, 21);
            this.burnerList.TabIndex = 59;
            this.burnerList.ValueMember = "Key";
            this.burnerList.SelectedIndexChanged += new System.EventHandler(this.burnerList_SelectedIndexChanged);
            // 
            // _lblBurner
            // 
            this._lblBurner.AutoSize = true;
            this._lblBurner.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblBurner.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this._lblBurner.Location = new System.Drawing.Point(6, 26);
            this._lblBurner.Name = "_lblBurner";
            this._lblBurner.Size = new System.Drawing.Size(62, 13);
            this._lblBurner.TabIndex = 58;
            this._lblBurner.Text = "Burner(s):";
            // 
            // _lblCrtDiskType
            // 
            this._lblCrtDiskType.AutoSize = true;
            this._lblCrtDiskType.Location = new System.Drawing.Point(6, 70);
            this._lblCrtDiskType.Name = "_lblCrtDiskType";
            this._lblCrtDiskType.Size = new System.Drawing.Size(113, 13);
            this._lblCrtDiskType.TabIndex = 61;
            this._lblCrtDiskType.Text = "Current Disc Type:";
            // 
            // discType
            // 
            this.discType.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.discType.Location = new System.Drawing.Point(9, 86);
            this.discType.Name = "discType";
            this.discType.ReadOnly = true;
            this.discType.Size = new System.Drawing.Size(212, 20);
            this.discType.TabIndex = 63;
            // 
            // odGroupBox
            // 
            this.odGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.odGroupBox.Controls.Add(this.speedLbl);
            this.odGroupBox.Controls.Add(this._cbxSpeed);
            this.odGroupBox.Controls.Add(this.btnDetectDisc);
            this.odGroupBox.Controls.Add(this.discType);
            this.odGroupBox.Controls.Add(this._lblCrtDiskType);
            this.odGroupBox.Controls.Add(this._lblBurner);
            this.odGroupBox.Controls.Add(this.burnerList);
            this.odGroupBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.odGroupBox.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.odGroupBox.Location = new System.Drawing.Point(942, 46);
            this.odGroupBox.Name = "odGroupBox";
            this.odGroupBox.Size = new System.Drawing.Size(237, 178);
            this.odGroupBox.TabIndex = 75;
            this.odGroupBox.TabStop = false;
            this.odGroupBox.Text = "Optical Disc Drive:";
            // 
            // speedLbl
            // 
            this.speedLbl.AutoSize = true;
            this.speedLbl.Enabled = false;
            this.speedLbl.Location = new System.Drawing.Point(9, 122);
            this.speedLbl.Name = "speedLbl";
            this.speedLbl.Size = new System.Drawing.Size(110, 13);
            this.speedLbl.TabIndex = 90;
            this.speedLbl.Text = "Disc Write Speed:";
            this.speedLbl.Visible = false;
            // 
            // _cbxSpeed
            // 
            this._cbxSpeed.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._cbxSpeed.DisplayMember = "Value";
            this._cbxSpeed.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._cbxSpeed.FormattingEnabled = true;
            this._cbxSpeed.Location = new System.Drawing.Point(12, 141);
            this._cbxSpeed.Name = "_cbxSpeed";
            this._cbxSpeed.Size = new System.Drawing.Size(212, 21);
            this._cbxSpeed.TabIndex = 89;
            this._cbxSpeed.ValueMember = "Key";
            this._cbxSpeed.Visible = false;
            // 
            // btnDetectDisc
            // 
            this.btnDetectDisc.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnDetectDisc.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnDetectDisc.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnDetectDisc.Location = new System.Drawing.Point(132, 112);
            this.btnDetectDisc.Name = "btnDetectDisc";
            this.btnDetectDisc.Size = new System.Drawing.Size(89, 23);
            this.btnDetectDisc.TabIndex = 88;
            this.btnDetectDisc.Text = "Detect Disc";
            this.btnDetectDisc.UseVisualStyleBackColor = true;
            this.btnDetectDisc.Click += new System.EventHandler(this.btnDetectDisc_Click);
            // 
            // menuStrip1
            // 
            this.menuStrip1.BackColor = System.Drawing.Color.Silver;
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.burnerToolStripMenuItem,
            this.audioTypeDefaultedMenuItem,
            this.playToolStripMenuItem,
            this.proxyToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(1215, 24);
            this.menuStrip1.TabIndex = 76;
            this.menuStrip1.Text = "A";
            this.menuStrip1.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.menuStrip1_ItemClicked);
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.defaultAudioToolStripMenuItem,
            this.exitToolStripMenuItem,
            this.concurrentThreadsMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "&File";
            // 
            // defaultAudioToolStripMenuItem
            // 
            this.defaultAudioToolStripMenuItem.Name = "defaultAudioToolStripMenuItem";
            this.defaultAudioToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
            this.defaultAudioToolStripMenuItem.Text = "Default File Type";
            this.defaultAudioToolStripMenuItem.Visible = false;
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
            this.exitToolStripMenuItem.Text = "&Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // concurrentThreadsMenuItem
            // 
            this.concurrentThreadsMenuItem.Name = "concurrentThreadsMenuItem";
            this.concurrentThreadsMenuItem.Size = new System.Drawing.Size(178, 22);
            this.concurrentThreadsMenuItem.Text = "Concurrent Threads";
            this.concurrentThreadsMenuItem.Visible = false;
            // 
            // burnerToolStripMenuItem
            // 
            this.burnerToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ejectToolStripMenuItem,
            this.closeTrayToolStripMenuItem,
            this.quickFormatToolStripMenuItem,
            this.detectToolStripMenuItem,
            this.expressBurnMenuItem,
            this.fastToolStripMenuItem,
            this.cAVToolStripMenuItem,
            this.preambleToolStripMenuItem});
            this.burnerToolStripMenuItem.Name = "burnerToolStripMenuItem";
            this.burnerToolStripMenuItem.Size = new System.Drawing.Size(41, 20);
            this.burnerToolStripMenuItem.Text = "D&isc";
            // 
            // ejectToolStripMenuItem
            // 
            this.ejectToolStripMenuItem.Name = "ejectToolStripMenuItem";
            this.ejectToolStripMenuItem.Size = new System.Drawing.Size(141, 22);
            this.ejectToolStripMenuItem.Text = "E&ject";
            this.ejectToolStripMenuItem.Click += new System.EventHandler(this.ejectToolStripMenuItem_Click);
            // 
            // closeTrayToolStripMenuItem
            // 
            this.closeTrayToolStripMenuItem.Name = "closeTrayToolStripMenuItem";
            this.closeTrayToolStripMenuItem.Size = new System.Drawing.Size(141, 22);
            this.closeTrayToolStripMenuItem.Text = "&Close Tray";
            this.closeTrayToolStripMenuItem.Click += new System.EventHandler(this.closeTrayToolStripMenuItem_Click);
            // 
            // quickFormatToolStripMenuItem
            // 
            this.quickFormatToolStripMenuItem.Name = "quickFormatToolStripMenuItem";
            this.quickFormatToolStripMenuItem.Size = new System.Drawing.Size(141, 22);
            this.quickFormatToolStripMenuItem.Text = "&Erase";
            this.quickFormatToolStripMenuItem.Click += new System.EventHandler(this.quickFormatToolStripMenuItem_Click);
            // 
            // detectToolStripMenuItem
            // 
            this.detectToolStripMenuItem.Name = "detectToolStripMenuItem";
            this.detectToolStripMenuItem.Size = new System.Drawing.Size(141, 22);
            this.detectToolStripMenuItem.Text = "Detect";
            this.detectToolStripMenuItem.Click += new System.EventHandler(this.detectToolStripMenuItem_Click);
            // 
            // expressBurnMenuItem
            // 
            this.expressBurnMenuItem.CheckOnClick = true;
            this.expressBurnMenuItem.Name = "expressBurnMenuItem";
            this.expressBurnMenuItem.Size = new System.Drawing.Size(141, 22);
            this.expressBurnMenuItem.Text = "Express Burn";
            this.expressBurnMenuItem.ToolTipText = "Immediate burn calls after download complete.";
            // 
            // fastToolStripMenuItem
            // 
            this.fastToolStripMenuItem.CheckOnClick = true;
            this.fastToolStripMenuItem.Name = "fastToolStripMenuItem";
            this.fastToolStripMenuItem.Size = new System.Drawing.Size(141, 22);
            this.fastToolStripMenuItem.Text = "Fast";
            this.fastToolStripMenuItem.Visible = false;
            // 
            // cAVToolStripMenuItem
            // 
            this.cAVToolStripMenuItem.Checked = true;
            this.cAVToolStripMenuItem.CheckOnClick = true;
            this.cAVToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cAVToolStripMenuItem.Name = "cAVToolStripMenuItem";
            this.cAVToolStripMenuItem.Size = new System.Drawing.Size(141, 22);
            this.cAVToolStripMenuItem.Text = "CAV";
            this.cAVToolStripMenuItem.Visible = false;
            // 
            // preambleToolStripMenuItem
            // 
            this.preambleToolStripMenuItem.Name = "preambleToolStripMenuItem";
            this.preambleToolStripMenuItem.Size = new System.Drawing.Size(141, 22);
            this.preambleToolStripMenuItem.Text = "Preamble";
            this.preambleToolStripMenuItem.Visible = false;
            // 
            // audioTypeDefaultedMenuItem
            // 
            this.audioTypeDefaultedMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.spxMenuItem,
            this.mp3ToolStripMenuItem,
            this.wavMenuItem,
            this.audioTypeDefaultedToolStripMenuItem,
            this.puMenuItem,
            this.ppMenuItem,
            this.timeoutMenuItem});
            this.audioTypeDefaultedMenuItem.Name = "audioTypeDefaultedMenuItem";
            this.audioTypeDefaultedMenuItem.ShowShortcutKeys = false;
            this.audioTypeDefaultedMenuItem.Size = new System.Drawing.Size(51, 20);
            this.audioTypeDefaultedMenuItem.Text = "Audio";
            this.audioTypeDefaultedMenuItem.Visible = false;
            // 
            // spxMenuItem
            // 
            this.spxMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addPlayerFilesMenuItem});
            this.spxMenuItem.Name = "spxMenuItem";
            this.spxMenuItem.Size = new System.Drawing.Size(183, 22);
            this.spxMenuItem.Text = "spx";
            // 
            // addPlayerFilesMenuItem
            // 
            this.addPlayerFilesMenuItem.Checked = true;
            this.addPlayerFilesMenuItem.CheckOnClick = true;
            this.addPlayerFilesMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.addPlayerFilesMenuItem.Name = "addPlayerFilesMenuItem";
            this.addPlayerFilesMenuItem.Size = new System.Drawing.Size(278, 22);
            this.addPlayerFilesMenuItem.Text = "Include ICS Player when Saving Locally";
            // 
            // mp3ToolStripMenuItem
            // 
            this.mp3ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.locConvertMP3Menu,
            this.compressMP3MenuItem});
            this.mp3ToolStripMenuItem.Name = "mp3ToolStripMenuItem";
            this.mp3ToolStripMenuItem.Size = new System.Drawing.Size(183, 22);
            this.mp3ToolStripMenuItem.Text = "mp3";
            // 
            // locConvertMP3Menu
            // 
            this.locConvertMP3Menu.Checked = true;
            this.locConvertMP3Menu.CheckOnClick = true;
            this.locConvertMP3Menu.CheckState = System.Windows.Forms.CheckState.Checked;
            this.locConvertMP3Menu.Name = "locConvertMP3Menu";
            this.locConvertMP3Menu.Size = new System.Drawing.Size(196, 22);
            this.locConvertMP3Menu.Text = "Convert Locally (faster)";
            // 
            // compressMP3MenuItem
            // 
            this.compressMP3MenuItem.CheckOnClick = true;
            this.compressMP3MenuItem.Name = "compressMP3MenuItem";
            this.compressMP3MenuItem.Size = new System.Drawing.Size(196, 22);
            this.compressMP3MenuItem.Text = "Compress";
            this.compressMP3MenuItem.Visible = false;
            // 
            // wavMenuItem
            // 
            this.wavMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.locConvertWAVMenu,
            this.compressWAVMenuItem});
            this.wavMenuItem.Name = "wavMenuItem";
            this.wavMenuItem.Size = new System.Drawing.Size(183, 22);
            this.wavMenuItem.Text = "wav";
            // 
            // locConvertWAVMenu
            // 
            this.locConvertWAVMenu.Checked = true;
            this.locConvertWAVMenu.CheckOnClick = true;
            this.locConvertWAVMenu.CheckState = System.Windows.Forms.CheckState.Checked;
            this.locConvertWAVMenu.Name = "locConvertWAVMenu";
            this.locConvertWAVMenu.Size = new System.Drawing.Size(196, 22);
            this.locConvertWAVMenu.Text = "Convert Locally (faster)";
            // 
            // compressWAVMenuItem
            // 
            this.compressWAVMenuItem.CheckOnClick = true;
            this.compressWAVMenuItem.Name = "compressWAVMenuItem";
            this.compressWAVMenuItem.Size = new System.Drawing.Size(196, 22);
            this.compressWAVMenuItem.Text = "Compress";
            this.compressWAVMenuItem.Visible = false;
            // 
            // audioTypeDefaultedToolStripMenuItem
            // 
            this.audioTypeDefaultedToolStripMenuItem.Name = "audioTypeDefaultedToolStripMenuItem";
            this.audioTypeDefaultedToolStripMenuItem.Size = new System.Drawing.Size(183, 22);
            this.audioTypeDefaultedToolStripMenuItem.Text = "audio type defaulted";
            this.audioTypeDefaultedToolStripMenuItem.Visible = false;
            // 
            // puMenuItem
            // 
            this.puMenuItem.Name = "puMenuItem";
            this.puMenuItem.Size = new System.Drawing.Size(183, 22);
            this.puMenuItem.Text = "pu";
            this.puMenuItem.Visible = false;
            // 
            // ppMenuItem
            // 
            this.ppMenuItem.Name = "ppMenuItem";
            this.ppMenuItem.Size = new System.Drawing.Size(183, 22);
            this.ppMenuItem.Text = "pp";
            this.ppMenuItem.Visible = false;
            // 
            // timeoutMenuItem
            // 
            this.timeoutMenuItem.Name = "timeoutMenuItem";
            this.timeoutMenuItem.Size = new System.Drawing.Size(183, 22);
            this.timeoutMenuItem.Text = "timeout";
            this.timeoutMenuItem.Visible = false;
            // 
            // playToolStripMenuItem
            // 
            this.playToolStripMenuItem.Name = "playToolStripMenuItem";
            this.playToolStripMenuItem.Size = new System.Drawing.Size(67, 20);
            this.playToolStripMenuItem.Text = "&Play Files";
            this.playToolStripMenuItem.Click += new System.EventHandler(this.playToolStripMenuItem_Click);
            // 
            // proxyToolStripMenuItem
            // 
            this.proxyToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.proxyEnabledMenuItem});
            this.proxyToolStripMenuItem.Name = "proxyToolStripMenuItem";
            this.proxyToolStripMenuItem.Size = new System.Drawing.Size(49, 20);
            this.proxyToolStripMenuItem.Text = "Proxy";
            this.proxyToolStripMenuItem.Visible = false;
            // 
            // proxyEnabledMenuItem
            // 
            this.proxyEnabledMenuItem.CheckOnClick = true;
            this.proxyEnabledMenuItem.Name = "proxyEnabledMenuItem";
            this.proxyEnabledMenuItem.Size = new System.Drawing.Size(116, 22);
            this.proxyEnabledMenuItem.Text = "Enabled";
            this.proxyEnabledMenuItem.Visible = false;
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboutToolStripMenuItem,
            this.helpDocumentToolStripMenuItem,
            this.viewLogToolStripMenuItem,
            this.viewManifestToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.helpToolStripMenuItem.Text = "&Help";
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.aboutToolStripMenuItem.Text = "About";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // helpDocumentToolStripMenuItem
            // 
            this.helpDocumentToolStripMenuItem.Name = "helpDocumentToolStripMenuItem";
            this.helpDocumentToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.helpDocumentToolStripMenuItem.Text = "Help Document";
            this.helpDocumentToolStripMenuItem.Click += new System.EventHandler(this.helpDocumentToolStripMenuItem_Click);
            // 
            // viewLogToolStripMenuItem
            // 
            this.viewLogToolStripMenuItem.Name = "viewLogToolStripMenuItem";
            this.viewLogToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.viewLogToolStripMenuItem.Text = "View Log";
            this.viewLogToolStripMenuItem.Click += new System.EventHandler(this.viewLogToolStripMenuItem_Click);
            // 
            // crLabel
            // 
            this.crLabel.AutoSize = true;
            this.crLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.crLabel.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.crLabel.Location = new System.Drawing.Point(9, 30);
            this.crLabel.Name = "crLabel";
            this.crLabel.Size = new System.Drawing.Size(83, 13);
            this.crLabel.TabIndex = 77;
            this.crLabel.Text = "Call Records:";
            // 
            // progressTitleLbl
            // 
            this.progressTitleLbl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.progressTitleLbl.AutoSize = true;
            this.progressTitleLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.progressTitleLbl.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.progressTitleLbl.Location = new System.Drawing.Point(943, 235);
            this.progressTitleLbl.Name = "progressTitleLbl";
            this.progressTitleLbl.Size = new System.Drawing.Size(60, 13);
            this.progressTitleLbl.TabIndex = 78;
            this.progressTitleLbl.Text = "Progress:";
            // callRecs
            //
            this.callRecs.Dock = DockStyle.Top;

            ListViewGroup _successGroup = new ListViewGroup("ListViewGroup", HorizontalAlignment.Left);
            _successGroup.Header = "ListViewGroup";
            _successGroup.Name = "Files Downloaded";
            _successGroup.Tag = "success";

            ListViewGroup _failGroup = new ListViewGroup("ListViewGroup", HorizontalAlignment.Left);
            _failGroup.Header = "ListViewGroup";
            _failGroup.Name = "Failures";
            _failGroup.Tag = "failures";
            
            this.callRecs.Groups.AddRange(new ListViewGroup[] { _successGroup, _failGroup });

            this.callRecs.HideSelection = false;
            this.callRecs.Location = new System.Drawing.Point(0, 0);
            this.callRecs.Name = "callRecs";
            this.callRecs.ShowGroups = false;
            this.callRecs.Size = new System.Drawing.Size(574, 542);
            this.callRecs.TabIndex = 79;
            this.callRecs.UseCompatibleStateImageBehavior = false;
            this.callRecs.View = System.Windows.Forms.View.List;
            this.callRecs.Click += new System.EventHandler(this.listView_Click);
            this.callRecs.DragOver += new System.Windows.Forms.DragEventHandler(this.callRecs_DragOver);
            // 
            // burnButton
            // 
            this.burnButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.burnButton.BackColor = System.Drawing.Color.Yellow;
            this.burnButton.Location = new System.Drawing.Point(1130, 562);
            this.burnButton.Name = "burnButton";
            this.burnButton.Size = new System.Drawing.Size(50, 23);
            this.burnButton.TabIndex = 80;
            this.burnButton.Text = "Burn";
            this.burnButton.UseVisualStyleBackColor = false;
            this.burnButton.Visible = false;
            this.burnButton.Click += new System.EventHandler(this.burnButton_Click);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = (((AnchorStyles.Top | AnchorStyles.Bottom)
            | AnchorStyles.Left)
            | AnchorStyles.Right);
            this.splitContainer1.Location = new System.Drawing.Point(12, 46);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.callRecs);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.retryBtn);
            this.splitContainer1.Panel2.Controls.Add(this.failedRecs);
            this.splitContainer1.Panel2.Controls.Add(this.clearAll);
            this.splitContainer1.Panel2.Controls.Add(this.skippedRecs);
            this.splitContainer1.Panel2.Controls.Add(this.selectAll);
            this.splitContainer1.Panel2.Controls.Add(this.skipBtn);
            this.splitContainer1.Size = new System.Drawing.Size(917, 542);
            this.splitContainer1.SplitterDistance = 574;
            this.splitContainer1.TabIndex = 86;
            // 
            // retryBtn
            // 
            this.retryBtn.Location = new System.Drawing.Point(237, 502);
            this.retryBtn.Name = "retryBtn";
            this.retryBtn.Size = new System.Drawing.Size(70, 23);
            this.retryBtn.TabIndex = 84;
            this.retryBtn.Text = "Retry";
            this.retryBtn.UseVisualStyleBackColor = true;
            this.retryBtn.Click += new System.EventHandler(this.retryBtn_Click);
            // 
            // failedRecs
            // 
            this.failedRecs.AllowDrop = true;
            this.failedRecs.CheckBoxes = true;
            this.failedRecs.Columns.AddRange(new ColumnHeader[] { failedRec, reasonFailed });
            this.failedRecs.Dock = System.Windows.Forms.DockStyle.Top;

            ListViewGroup _successGroup2 = new ListViewGroup("ListViewGroup", HorizontalAlignment.Left);
            _successGroup2.Header = "ListViewGroup";
            _successGroup2.Name = "Files Downloaded";
            _successGroup2.Tag = "success";

            ListViewGroup _failGroup2 = new ListViewGroup("ListViewGroup", HorizontalAlignment.Left);
            _failGroup2.Header = "ListViewGroup";
            _failGroup2.Name = "Failures";
            _failGroup2.Tag = "failures";

            this.failedRecs.Groups.AddRange(new ListViewGroup[] { _successGroup2, _failGroup2 });

            this.failedRecs.HideSelection = false;
            this.failedRecs.Location = new System.Drawing.Point(0, 234);
            this.failedRecs.Name = "failedRecs";
            this.failedRecs.ShowGroups = false;
            this.failedRecs.Size = new System.Drawing.Size(339, 244);
            this.failedRecs.TabIndex = 81;
            this.failedRecs.UseCompatibleStateImageBehavior = false;
            this.failedRecs.View = System.Windows.Forms.View.Details;
            this.failedRecs.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.failedRecs_ItemDrag);
            this.failedRecs.DragDrop += new System.Windows.Forms.DragEventHandler(this.failedRecs_DragDrop);
            this.failedRecs.DragEnter += new System.Windows.Forms.DragEventHandler(this.failedRecs_DragEnter);
            this.failedRecs.MouseMove += new System.Windows.Forms.MouseEventHandler(this.failedRecs_MouseMove);

            this.failedRec.Text = "Failed Call Record";
            this.failedRec.Width = 150;

            this.reasonFailed.Text = "Reason Failed";
            this.reasonFailed.Width = 400;

            // 
            // clearAll
            // 
            this.clearAll.Location = new System.Drawing.Point(85, 502);
            this.clearAll.Name = "clearAll";
            this.clearAll.Size = new System.Drawing.Size(70, 23);
            this.clearAll.TabIndex = 85;
            this.clearAll.Text = "Clear All";
            this.clearAll.UseVisualStyleBackColor = true;
            this.clearAll.Click += new System.EventHandler(this.clearAll_Click);
            // 
            // skippedRecs
            // 
            this.skippedRecs.AllowDrop = true;
            this.skippedRecs.Columns.AddRange(new ColumnHeader[] { callRec, reason });
            this.skippedRecs.Dock = System.Windows.Forms.DockStyle.Top;

            ListViewGroup _successGroup3 = new ListViewGroup("ListViewGroup", HorizontalAlignment.Left);
            _successGroup3.Header = "ListViewGroup";
            _successGroup3.Name = "Files Downloaded";
            _successGroup3.Tag = "success";

            ListViewGroup _failGroup3 = new ListViewGroup("ListViewGroup", HorizontalAlignment.Left);
            _failGroup3.Header = "ListViewGroup";
            _failGroup3.Name = "Failures";
            _failGroup3.Tag = "failures";

            this.skippedRecs.Groups.AddRange(new ListViewGroup[] { _successGroup3, _failGroup3 });

            this.skippedRecs.HideSelection = false;
            this.skippedRecs.Location = new System.Drawing.Point(0, 0);
            this.skippedRecs.Name = "skippedRecs";
            this.skippedRecs.ShowGroups = false;
            this.skippedRecs.Size = new System.Drawing.Size(339, 234);
            this.skippedRecs.TabIndex = 80;
            this.skippedRecs.UseCompatibleStateImageBehavior = false;
            this.skippedRecs.View = System.Windows.Forms.View.Details;
            this.skippedRecs.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.skippedRecs_ItemDrag);
            this.skippedRecs.SelectedIndexChanged += new System.EventHandler(this.skippedRecs_SelectedIndexChanged);
            this.skippedRecs.DragDrop += new System.Windows.Forms.DragEventHandler(this.skippedRecs_DragDrop);
            this.skippedRecs.DragEnter += new System.Windows.Forms.DragEventHandler(this.skippedRecs_DragEnter);

            this.callRec.Text = "Call Record Skipped";
            this.callRec.Width = 150;

            this.reason.Text = "Reason Skipped";
            this.reason.Width = 400;

            // 
            // selectAll
            // 
            this.selectAll.Location = new System.Drawing.Point(9, 502);
            this.selectAll.Name = "selectAll";
            this.selectAll.Size = new System.Drawing.Size(70, 23);
            this.selectAll.TabIndex = 82;
            this.selectAll.Text = "Select All";
            this.selectAll.UseVisualStyleBackColor = true;
            this.selectAll.Click += new System.EventHandler(this.selectAll_Click);
            // 
            // skipBtn
            // 
            this.skipBtn.Location = new System.Drawing.Point(161, 502);
            this.skipBtn.Name = "skipBtn";
            this.skipBtn.Size = new System.Drawing.Size(70, 23);
            this.skipBtn.TabIndex = 83;
            this.skipBtn.Text = "Skip";
            this.skipBtn.UseVisualStyleBackColor = true;
            this.skipBtn.Click += new System.EventHandler(this.skipBtn_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(1112, 602);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 87;
            this.cancelButton.Text = "Exit";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // progressFileActivity
            // 
            this.progressFileActivity.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.progressFileActivity.Location = new System.Drawing.Point(944, 252);
            this.progressFileActivity.Name = "progressFileActivity";
            this.progressFileActivity.Size = new System.Drawing.Size(235, 22);
            this.progressFileActivity.TabIndex = 88;
            // 
            // renameButton
            // 
            this.renameButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.renameButton.Location = new System.Drawing.Point(1074, 562);
            this.renameButton.Name = "renameButton";
            this.renameButton.Size = new System.Drawing.Size(55, 23);
            this.renameButton.TabIndex = 91;
            this.renameButton.Text = "Rename";
            this.renameButton.UseVisualStyleBackColor = true;
            this.renameButton.Click += new System.EventHandler(this.renameButton_Click);
            // 
            // addBtn
            // 
            this.addBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.addBtn.Location = new System.Drawing.Point(1021, 562);
            this.addBtn.Name = "addBtn";
            this.addBtn.Size = new System.Drawing.Size(50, 23);
            this.addBtn.TabIndex = 92;
            this.addBtn.Text = "Add";
            this.addBtn.UseVisualStyleBackColor = true;
            this.addBtn.Click += new System.EventHandler(this.addBtn_Click);
            // 
            // discList
            // 
            this.discList.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.discList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.name,
            this.size});
            this.discList.FullRowSelect = true;
            this.discList.HideSelection = false;
            this.discList.HoverSelection = true;
            this.discList.Location = new System.Drawing.Point(942, 438);
            this.discList.Margin = new System.Windows.Forms.Padding(2);
            this.discList.MultiSelect = false;
            this.discList.Name = "discList";
            this.discList.Size = new System.Drawing.Size(242, 117);
            this.discList.TabIndex = 93;
            this.discList.UseCompatibleStateImageBehavior = false;
            this.discList.View = System.Windows.Forms.View.Details;
            // 
            // name
            // 
            this.name.Text = "Name";
            this.name.Width = 141;
            // 
            // size
            // 
            this.size.Text = "% Full";
            this.size.Width = 102;
            // 
            // discLbl
            // 
            this.discLbl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.discLbl.AutoSize = true;
            this.discLbl.Location = new System.Drawing.Point(942, 424);
            this.discLbl.Name = "discLbl";
            this.discLbl.Size = new System.Drawing.Size(42, 13);
            this.discLbl.TabIndex = 94;
            this.discLbl.Text = "Disc(s):";
            // 
            // deleteButton
            // 
            this.deleteButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.deleteButton.Location = new System.Drawing.Point(968, 562);
            this.deleteButton.Name = "deleteButton";
            this.deleteButton.Size = new System.Drawing.Size(50, 23);
            this.deleteButton.TabIndex = 95;
            this.deleteButton.Text = "Delete";
            this.deleteButton.UseVisualStyleBackColor = true;
            this.deleteButton.Visible = false;
            this.deleteButton.Click += new System.EventHandler(this.deleteButton_Click);
            // 
            // folderBrowserDialog1
            // 
            this.folderBrowserDialog1.Description = "Select or add the folder where Call Records are to be stored.";
            this.folderBrowserDialog1.RootFolder = System.Environment.SpecialFolder.DesktopDirectory;
            // 
            // startBurnButton
            // 
            this.startBurnButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.startBurnButton.AutoSize = true;
            this.startBurnButton.BackColor = System.Drawing.Color.Yellow;
            this.startBurnButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.startBurnButton.Location = new System.Drawing.Point(1007, 602);
            this.startBurnButton.MaximumSize = new System.Drawing.Size(109, 23);
            this.startBurnButton.Name = "startBurnButton";
            this.startBurnButton.Size = new System.Drawing.Size(99, 23);
            this.startBurnButton.TabIndex = 97;
            this.startBurnButton.Text = "Burn";
            this.startBurnButton.UseVisualStyleBackColor = false;
            this.startBurnButton.Visible = false;
            this.startBurnButton.Click += new System.EventHandler(this.startBurnButton_Click);
            // 
            // changeAudioTypeBtn
            // 
            this.changeAudioTypeBtn.Location = new System.Drawing.Point(146, 43);
            this.changeAudioTypeBtn.Name = "changeAudioTypeBtn";
            this.changeAudioTypeBtn.Size = new System.Drawing.Size(75, 23);
            this.changeAudioTypeBtn.TabIndex = 99;
            this.changeAudioTypeBtn.Text = "Change";
            this.changeAudioTypeBtn.UseVisualStyleBackColor = true;
            this.changeAudioTypeBtn.Click += new System.EventHandler(this.changeAudioTypeBtn_Click);
            // 
            // audioTypeLbl
            // 
            this.audioTypeLbl.AutoSize = true;
            this.audioTypeLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.audioTypeLbl.Location = new System.Drawing.Point(16, 23);
            this.audioTypeLbl.Name = "audioTypeLbl";
            this.audioTypeLbl.Size = new System.Drawing.Size(113, 18);
            this.audioTypeLbl.TabIndex = 100;
            this.audioTypeLbl.Text = "none selected";
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.audioTypeLbl);
            this.groupBox1.Controls.Add(this.changeAudioTypeBtn);
            this.groupBox1.Location = new System.Drawing.Point(945, 341);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(235, 75);
            this.groupBox1.TabIndex = 101;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Download Audio File Type";
            this.groupBox1.Visible = false;
            // 
            // networkStatusStrip
            // 
            this.networkStatusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lbl_netstatus});
            this.networkStatusStrip.Location = new System.Drawing.Point(0, 635);
            this.networkStatusStrip.Name = "networkStatusStrip";
            this.networkStatusStrip.Size = new System.Drawing.Size(1215, 22);
            this.networkStatusStrip.TabIndex = 102;
            // 
            // lbl_netstatus
            // 
            this.lbl_netstatus.Name = "lbl_netstatus";
            this.lbl_netstatus.Size = new System.Drawing.Size(76, 17);
            this.lbl_netstatus.Text = "connecting...";
            // 
            // viewManifestToolStripMenuItem
            //
            this.viewManifestToolStripMenuItem.Name = "viewManifestToolStripMenuItem";
            this.viewManifestToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.viewManifestToolStripMenuItem.Text = "View Manifest";
            this.viewManifestToolStripMenuItem.Click += new System.EventHandler(this.viewManifestToolStripMenuItem_Click);
            // 
            // ISOBurnerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(1215, 657);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.networkStatusStrip);
            this.Controls.Add(this.startBurnButton);
            this.Controls.Add(this.deleteButton);
            this.Controls.Add(this.discLbl);
            this.Controls.Add(this.discList);
            this.Controls.Add(this.addBtn);
            this.Controls.Add(this.renameButton);
            this.Controls.Add(this.odGroupBox);
            this.Controls.Add(this.progressFileActivity);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.progressTitleLbl);
            this.Controls.Add(this.crLabel);
            this.Controls.Add(this.message);
            this.Controls.Add(this.progressLbl);
            this.Controls.Add(this.startButton);
            this.Controls.Add(this.menuStrip1);
            this.Controls.Add(this.burnButton);
            this.Controls.Add(this.progressSummary);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "ISOBurnerForm";
            this.Text = "Firecracker";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ISOBurnerForm_FormClosed);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.burnPage.ResumeLayout(false);
            this.burnPage.PerformLayout();
            this.odGroupBox.ResumeLayout(false);
            this.odGroupBox.PerformLayout();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.networkStatusStrip.ResumeLayout(false);
            this.networkStatusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.ComponentModel.IContainer components = null;
        private System.ComponentModel.BackgroundWorker _backgroundISOWorker;
        private System.Windows.Forms.TabPage burnPage;
        private System.Windows.Forms.CheckBox _ckWorker;
        private System.Windows.Forms.Button btnSelectImage;
        private System.Windows.Forms.OpenFileDialog _openFileDialog;
        private System.Windows.Forms.FolderBrowserDialog _folderBrowserDialog;
        private System.Windows.Forms.SaveFileDialog _saveFileDialog;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private System.ComponentModel.BackgroundWorker _backgroundWorkerBurn;
        private System.ComponentModel.BackgroundWorker _backgroundWorkerErase;
        private System.Windows.Forms.HelpProvider helpProvider1;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.ProgressBar progressSummary;
        private System.Windows.Forms.Label progressLbl;
        private System.Windows.Forms.Button startButton;
        private System.Windows.Forms.Label message;
        private System.Windows.Forms.ComboBox burnerList;
        private System.Windows.Forms.Label _lblBurner;
        private System.Windows.Forms.Label _lblCrtDiskType;
        private System.Windows.Forms.TextBox discType;
        private System.Windows.Forms.GroupBox odGroupBox;
        private System.Windows.Forms.Label speedLbl;
        private System.Windows.Forms.ComboBox _cbxSpeed;
        private System.Windows.Forms.Button btnDetectDisc;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem defaultAudioToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem concurrentThreadsMenuItem;
        private System.Windows.Forms.ToolStripMenuItem burnerToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ejectToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem closeTrayToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem quickFormatToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem detectToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem expressBurnMenuItem;
        private System.Windows.Forms.ToolStripMenuItem fastToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cAVToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem preambleToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem audioTypeDefaultedMenuItem;
        private System.Windows.Forms.ToolStripMenuItem spxMenuItem;
        private System.Windows.Forms.ToolStripMenuItem addPlayerFilesMenuItem;
        private System.Windows.Forms.ToolStripMenuItem mp3ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem locConvertMP3Menu;
        private System.Windows.Forms.ToolStripMenuItem compressMP3MenuItem;
        private System.Windows.Forms.ToolStripMenuItem wavMenuItem;
        private System.Windows.Forms.ToolStripMenuItem locConvertWAVMenu;
        private System.Windows.Forms.ToolStripMenuItem compressWAVMenuItem;
        private System.Windows.Forms.ToolStripMenuItem audioTypeDefaultedToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem puMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ppMenuItem;
        private System.Windows.Forms.ToolStripMenuItem timeoutMenuItem;
        private System.Windows.Forms.ToolStripMenuItem playToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem proxyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem proxyEnabledMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpDocumentToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewLogToolStripMenuItem;
        private System.Windows.Forms.Label crLabel;
        private System.Windows.Forms.Label progressTitleLbl;
        private System.Windows.Forms.ListView callRecs;
        private System.Windows.Forms.ToolTip toolTip2;
        private System.Windows.Forms.Button burnButton;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.Button retryBtn;
        private System.Windows.Forms.ListView failedRecs;
        private System.Windows.Forms.ColumnHeader failedRec;
        private System.Windows.Forms.ColumnHeader reasonFailed;
        private System.Windows.Forms.Button clearAll;
        private System.Windows.Forms.ListView skippedRecs;
        private System.Windows.Forms.ColumnHeader callRec;
        private System.Windows.Forms.ColumnHeader reason;
        private System.Windows.Forms.Button selectAll;
        private System.Windows.Forms.Button skipBtn;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.ProgressBar progressFileActivity;
        private System.Windows.Forms.Button renameButton;
        private System.Windows.Forms.Button addBtn;
        private System.Windows.Forms.ListView discList;
        private System.Windows.Forms.ColumnHeader name;
        private System.Windows.Forms.ColumnHeader size;
        private System.Windows.Forms.Label discLbl;
        private System.Windows.Forms.Button deleteButton;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        private System.Windows.Forms.Button startBurnButton;
        private System.Windows.Forms.Button changeAudioTypeBtn;
        private System.Windows.Forms.Label audioTypeLbl;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.StatusStrip networkStatusStrip;
        private System.Windows.Forms.ToolStripStatusLabel lbl_netstatus;
        private System.Windows.Forms.ToolStripMenuItem viewManifestToolStripMenuItem;
    }
}
