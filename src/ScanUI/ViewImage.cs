/*
 * Collects one patient's scanned pages, previews them and hands them to upload. Load records the
 * host name and address, reads the LastUsed settings and checks the feeder and profile buttons,
 * which loads that profile's values into CommonMethod's static fields. It then starts tmrServer,
 * which probes the TWAIN source and fills the document types from the server. Each scan appends
 * UCThumb controls to flpThumbs, whose Tag is read as the page file path by the preview and by
 * Upload. Upload registers the document, then passes those paths and the returned ID to
 * UploadProcess. Exit and closing both close the source and delete the patient's folder.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net;
using System.Web;
using System.Windows.Forms;
using Zalviria.Exa.DocScan.WinApp.Components;
using Zalviria.Exa.DocScan.WinApp.Services;

namespace Zalviria.Exa.DocScan.WinApp.ScanUI
{
    /// <summary>
    /// Preview scan form for one patient. Pages are acquired as in QuickScan and shown as
    /// thumbnails, one of which can be viewed large, before Upload hands them all to
    /// UploadProcess. The Default or Custom profile applies, and frmScanSettings changes it.
    /// </summary>
    public class ViewImage : Form
    {
        /// <summary>
        /// Set by frmScanSettings to "UpdatedDefault" or "UpdatedCustom" after it saved that
        /// profile. Activated picks it up and clears it.
        /// </summary>
        public static string UpdateStatus;

        /// <summary>
        /// Values passed to the constructor; SystemIP and SystemName are filled on Load, and
        /// SourceName by the server tick.
        /// </summary>
        public long PatientID { get; set; }
        public long StudyID { get; set; }
        public string PatientName { get; set; }
        public long OfficeID { get; set; }
        public long ScheduleID { get; set; }
        public long ScannedByID { get; set; }
        public string ScannedByName { get; set; }
        public string DocServerIP { get; set; }
        public string SystemIP { get; set; }
        public string SystemName { get; set; }
        public string DocLevel { get; set; }
        public string SourceName { get; set; }
        public string DBServerIP { get; set; }
        public string Target { get; set; }
        public string SessionID { get; set; }
        /// <summary>
        /// Also copied into documentsController by the constructor, and passed on to UploadProcess.
        /// </summary>
        public string csrfToken { get; set; }
        public string csrfCookie { get; set; }
        public string ScanMethod { get; set; }
        /// <summary>
        /// On Load, only whether this file exists is checked; if it is missing,
        /// CommonMethod.CreateSetup is called before any settings are read.
        /// </summary>
        private readonly string DefaultSetUpPath = Application.StartupPath + Path.DirectorySeparatorChar + "ScanDefault.xml";
        /// <summary>
        /// Handle of the page being acquired; it is freed after each page and reset to zero, and
        /// the catch frees it if a page throws.
        /// </summary>
        private IntPtr hdib;
        private readonly Api.DocumentsController documentsController = new Api.DocumentsController();

        public ViewImage(long patID, string patName, long offID, long schID, string uploadIP, long scanByID, string scanByName, string dbServerIP, string targetSource, long studID, string scanMethod, long docLevel, string sessionID, string availableAppVersion, string token, string cookie)
        {
            // Each value goes to both this form and the controller, so the controller's server
            // calls carry the same token and cookie as UploadProcess later gets.
            this.csrfToken = this.documentsController.csrfToken = token;
            this.csrfCookie = this.documentsController.csrfCookie = cookie;

            this.InitializeComponent();
            this.PatientID = patID;
            this.PatientName = patName;
            this.OfficeID = offID;
            this.ScheduleID = schID;
            // The three address values are URL-decoded here, e.g. "%3A" becomes ":"; the other
            // strings are kept as given.
            this.DocServerIP = HttpUtility.UrlDecode(uploadIP);
            this.ScannedByID = scanByID;
            this.ScannedByName = scanByName;
            this.StudyID = studID;
            this.ScanMethod = scanMethod;
            this.DBServerIP = HttpUtility.UrlDecode(dbServerIP);
            this.Target = HttpUtility.UrlDecode(targetSource);
            // The numeric level is looked up in DocumentLevels; the string found goes into every
            // image path and into the upload call.
            this.DocLevel = Api.DocumentsController.DocumentLevels[docLevel];
            this.SessionID = sessionID;

            // Runs last because it reads Target, which is set just above.
            CommonMethod.CheckNewVersion(Target, availableAppVersion);
        }

        private void ViewImage_Load(object sender, EventArgs e)
        {
            try
            {
                lblError.Visible = false;
                SystemName = Dns.GetHostName();
                foreach (IPAddress ipaddress in Dns.GetHostEntry(SystemName).AddressList)
                {
                    SystemIP = ipaddress.ToString();
                    if (SystemIP.Length >= 10) break;
                }
                if (DBServerIP != "")
                    CommonMethod.SetUploadServerIPXML(DBServerIP);
                if (!File.Exists(DefaultSetUpPath))
                    CommonMethod.CreateSetup();
                // Read before the radio buttons are set, since ScannedWith and LastUsed choose
                // which buttons get checked.
                CommonMethod.GetSettings("LastUsed");
                this.lblPatientName.Text = PatientName;
                if (CommonMethod.ScannedWith) rbAutoFeeder.Checked = true;
                else rbFlatBed.Checked = true;
                // Checking the profile's button loads that profile and shows its values.
                (CommonMethod.LastUsed ? rbDefault : rbCustom).Checked = true;
                // The first tick comes from the message loop after Load returns, so the device
                // probe and server call run once the form is up.
                this.tmrServer.Enabled = true;
                this.tmrServer.Start();
            }
            catch
            {
                // Releases the source in case the failure came after it was opened.
                eztwain.CloseSource();
                MessageBox.Show("Unable to load the Application", "Document Scan", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void tmrHeartbeat_Tick(object sender, EventArgs e)
        {
            // tmrHeartbeat is enabled in InitializeComponent with a 300000 ms interval, so this
            // runs every 5 minutes from construction on.
            this.documentsController.Heartbeat(Target);
        }

        private void tmrServer_Tick(object sender, EventArgs e)
        {
            // Stopped first so the tick runs only once; the source-selection dialog and message
            // boxes below pump messages and could otherwise let it fire again.
            this.tmrServer.Enabled = false;
            this.tmrServer.Stop();
            // Tries the default source, then lets the user pick from the list, then shows the
            // error. If the user cancels the pick, SourceName keeps its previous value.
            if (eztwain.OpenDefaultSource())
            {
                SourceName = eztwain.DefaultSourceName();
            }
            else if (eztwain.GetSourceList())
            {
                if (eztwain.SelectImageSource(Handle))
                    SourceName = eztwain.DefaultSourceName();
            }
            else
            {
                this.lblError.Text = "No TWAIN devices found!";
                this.lblError.Visible = true;
            }
            // Closed on every path; btnScan_Click opens the source again itself.
            eztwain.CloseSource();
            try
            {
                var docTypeList = this.documentsController.GetDocumentTypes(Target, OfficeID, this.SessionID);
                this.cmbDocType.Items.Clear();
                // Index 0 is a "select" placeholder that btnUpload_Click rejects.
                this.cmbDocType.Items.Add(new System.Web.UI.WebControls.ListItem("select", "select"));
                foreach (var docType in docTypeList)
                {
                    // Shows the text before the first '~' and keeps the whole string as the value,
                    // e.g. "Referral~12" shows "Referral". Upload sends cmbDocType.Text, which is
                    // the shown part.
                    this.cmbDocType.Items.Add(new System.Web.UI.WebControls.ListItem(docType.Split('~')[0], docType));
                }
                this.cmbDocType.SelectedIndex = 0;
            }
            catch
            {
                MessageBox.Show("Unable to connect server.\n Connection problem OR Service not available in server.\nPlease try again.", "Document Scan", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void rbProfile_CheckedChanged(object sender, EventArgs e)
        {
            // Both buttons raise CheckedChanged on a switch, one unchecking and one checking; only
            // the checked one loads, so each switch loads once.
            if (((RadioButton)sender).Checked)
                LoadProfile();
        }

        private void LoadProfile()
        {
            // The choice is saved as LastUsed before its values are read, so the next Load reopens
            // the same profile.
            string profile = rbDefault.Checked ? "Default" : "Custom";
            CommonMethod.UpdateSetup_LastUsed(profile);
            CommonMethod.GetSettings(profile);
            lblSettings.Text = "Resolution: " + CommonMethod.Resolution + "   Type: " + CommonMethod.GetScanTypeName(Convert.ToString(CommonMethod.ScanType))
                + "\nSize: " + CommonMethod.GetPageTypeName(Convert.ToString(CommonMethod.ScanSize)) + "   Dual: " + (CommonMethod.DualScan ? "Yes" : "No");
        }

        private void btnSettings_Click(object sender, EventArgs e)
        {
            // Shown modeless, so this form stays usable while the dialog is open.
            frmScanSettings settings = new frmScanSettings(this);
            // Mono raises no Activated for the disabled form that the save path activates, so
            // the saved profile is also picked up when the dialog is disposed.
            settings.Disposed += new EventHandler(this.ViewImage_Activated);
            settings.Show();
        }

        /// <summary>
        /// frmScanSettings activates this form after a save; the saved profile is selected and
        /// reloaded.
        /// </summary>
        private void ViewImage_Activated(object sender, EventArgs e)
        {
            // Activated fires on every focus change; nothing happens unless a save has set the
            // flag.
            if (string.IsNullOrEmpty(UpdateStatus))
                return;
            // Any value other than "UpdatedDefault" selects Custom.
            RadioButton profile = UpdateStatus == "UpdatedDefault" ? rbDefault : rbCustom;
            // Cleared before reloading, so a later activation or the Disposed call does not reload
            // again.
            UpdateStatus = null;
            // Setting Checked on a button that is already checked raises no CheckedChanged, so
            // that case calls LoadProfile directly.
            if (profile.Checked) LoadProfile();
            else profile.Checked = true;
        }

        /// <summary>
        /// QuickScan's scan sequence. Each kept page is added as a thumbnail, so pages add up over
        /// several scans until they are uploaded.
        /// </summary>
        private void btnScan_Click(object sender, EventArgs e)
        {
            lblError.Visible = false;
            bool scanWith = this.rbAutoFeeder.Checked;
            // Saves the feeder or flatbed choice so Load restores it next time.
            CommonMethod.UpdateSetup_ScanWith(scanWith);
            eztwain.SetHideUI(true);
            eztwain.SetIndicators(true);
            if (eztwain.OpenDefaultSource() == false)
            {
                MessageBox.Show("Unable to find/connect Scanner", "Document Scan", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // Feeder mode needs a feeder and asks for continuous transfers; -1 is the TWAIN
            // transfer count meaning no fixed limit.
            if (scanWith)
            {
                if (!eztwain.HasFeeder())
                {
                    MessageBox.Show("Your scanner do not have Auto Feed facility.\nPlease select Flat Bed and click ScanNow.", "Document Scan", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    eztwain.CloseSource();
                    return;
                }
                eztwain.SetMultiTransfer(true);
                eztwain.SelectFeeder(true);
                eztwain.SetAutoFeed(true);
                eztwain.SetAutoScan(true);
                eztwain.SetXferCount(-1);
            }
            else
            {
                eztwain.SelectFeeder(false);
            }
            eztwain.SetAutoDeskew(1);
            eztwain.SetPixelType(CommonMethod.ScanType);
            eztwain.SetUnits(0);  //Inches
            eztwain.SetResolutionInt(CommonMethod.Resolution);
            eztwain.SetPaperSize(CommonMethod.ScanSize);
            if (scanWith)
            {
                // Duplex is turned on only if the profile asks for it and the device reports
                // support.
                if (CommonMethod.DualScan && eztwain.GetDuplexSupport() != 0)
                {
                    eztwain.EnableDuplex(true);
                }
                // Checked after all settings are applied; an empty feeder ends the scan before any
                // acquire.
                if (eztwain.IsFeederLoaded() == false)
                {
                    MessageBox.Show("Auto Document Feeder is empty!.\nPlease feed the document to scan.", "Document Scan", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    eztwain.CloseSource();
                    return;
                }
            }
            try
            {
                do
                {
                    // A new path is made for each page, before the page is acquired.
                    string imagePath = CommonMethod.GetImagePath_FileName(Convert.ToString(PatientID), CommonMethod.ScanType, this.DocLevel);
                    hdib = eztwain.Acquire(this.Handle);
                    // A zero handle ends the whole scan; pages kept earlier in this pass stay in
                    // the list.
                    if (hdib == IntPtr.Zero)
                    {
                        MessageBox.Show(scanWith ? "Scan failed ! \t Reasons may be, \n 1.Cancelled by user !. OR \n 2.Your Scanner driver(If it is WIA) cannot proceed with AutoFeed" : "Scan failed OR Cancelled by user.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    // Pages that DIB_IsBlank reports are not written. With the feeder they are
                    // skipped silently; on the flatbed the user is told.
                    if (eztwain.DIB_IsBlank(hdib, 0.001) == false)
                    {
                        eztwain.WriteNativeToFilename(hdib, imagePath);
                        // Numbering continues across scans: after 3 kept pages, a new scan's pages
                        // are numbered 4 and 5.
                        var thumb = new UCThumb(imagePath, Convert.ToString(this.flpThumbs.Controls.Count + 1));
                        // The click is wired to the child control named "btnThumb", whose Parent
                        // is the UCThumb holding the path in its Tag.
                        thumb.Controls["btnThumb"].Click += new EventHandler(this.btnThumb_Click);
                        this.flpThumbs.Controls.Add(thumb);
                    }
                    else if (!scanWith)
                    {
                        MessageBox.Show("Scanned document is empty!.", "Document Scan", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    eztwain.DIB_Free(hdib);
                    hdib = IntPtr.Zero;
                } while (scanWith && eztwain.State() > 5);
            }
            catch
            {
                // The handle is freed and the error rethrown; finally still closes the source.
                eztwain.DIB_Free(hdib);
                throw;
            }
            finally
            {
                eztwain.CloseSource();
            }
        }

        /// <summary>
        /// Shows the page large from a copy, so the file stays free for the upload.
        /// </summary>
        private void btnThumb_Click(object sender, EventArgs e)
        {
            // The previous preview bitmap is released before it is replaced.
            if (this.pbImage.Image != null)
                this.pbImage.Image.Dispose();
            using (Image page = Image.FromFile(((Control)sender).Parent.Tag.ToString()))
                this.pbImage.Image = new Bitmap(page);
        }

        private void btnUpload_Click(object sender, EventArgs e)
        {
            // The checks run in order: document type, then pages, then session. Only the session
            // check deletes files and exits.
            if (this.cmbDocType.SelectedItem == null || this.cmbDocType.SelectedItem.ToString() == "select")
            {
                MessageBox.Show("Please select the Document Type", "Document Scan", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (this.flpThumbs.Controls.Count == 0)
            {
                MessageBox.Show("Please scan the document before upload", "Document Scan", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (!documentsController.checkSessionValid(this.Target, this.SessionID))
            {
                MessageBox.Show("Session is Invalid", "Document Scan", MessageBoxButtons.OK, MessageBoxIcon.Information);
                eztwain.CloseSource();
                // The patient's scanned files are removed before the application exits.
                CommonMethod.DeleteMainFolder(Convert.ToString(PatientID));
                Application.Exit();
                return;
            }
            ArrayList arrFilePathObj = new ArrayList();
            // The upload order is flpThumbs' control order, which is the order the pages were
            // scanned.
            foreach (Control thumb in this.flpThumbs.Controls)
                arrFilePathObj.Add(thumb.Tag.ToString());
            this.Cursor = Cursors.WaitCursor;
            try
            {
                // The page count is sent with the document data; the returned ID ties the later
                // file transfers in UploadProcess to this document.
                long DocumentID = this.documentsController.UploadDocuments(this.PatientID, this.OfficeID, this.ScheduleID, this.DocLevel, this.cmbDocType.Text, this.txtNotes.Text, SystemIP, SystemName, this.ScannedByID, this.ScannedByName, arrFilePathObj.Count, DocServerIP,
                                        Target, this.StudyID, this.ScanMethod, this.chkReview.Checked, this.SessionID);
                Form uploadProcess = new UploadProcess(arrFilePathObj, DocumentID, "Preview", "", DBServerIP, DocServerIP, Target, this.PatientID, this.SessionID, csrfToken, csrfCookie);
                uploadProcess.ShowInTaskbar = false;
                DialogResult result = uploadProcess.ShowDialog();
                uploadProcess.Dispose();
                Cursor = Cursors.Default;
                // On OK, btnExit deletes the folder and exits. Otherwise the thumbnails and files
                // stay, so the user can try the upload again.
                if (result == DialogResult.OK)
                {
                    this.btnExit.PerformClick();
                }
                else
                {
                    MessageBox.Show("Cancelled/Failed. Try again!", "Document Scan", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch
            {
                Cursor = Cursors.Default;
                // The pages are kept here as well, so the upload can be retried.
                MessageBox.Show("Server Connection failed", "Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Closes the scanner source and removes the patient's scan folder.
        /// </summary>
        private void ViewImage_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Errors are swallowed so closing still goes ahead. Application.Exit from btnExit also
            // raises this event, so the same cleanup runs a second time.
            try
            {
                eztwain.CloseSource();
                CommonMethod.DeleteMainFolder(Convert.ToString(this.PatientID));
            }
            catch
            {
            }
        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            try
            {
                eztwain.CloseSource();
                CommonMethod.DeleteMainFolder(Convert.ToString(this.PatientID));
            }
            finally
            {
                // Exit is called even if the cleanup throws.
                Application.Exit();
            }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Both timers were created with this.components, so disposing it stops and releases
            // them.
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.gpScanner = new System.Windows.Forms.GroupBox();
            this.lblPatientName = new System.Windows.Forms.Label();
            this.lblPatient = new System.Windows.Forms.Label();
            this.lblError = new System.Windows.Forms.Label();
            this.lblDocumentType = new System.Windows.Forms.Label();
            this.cmbDocType = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.txtNotes = new System.Windows.Forms.TextBox();
            this.chkReview = new System.Windows.Forms.CheckBox();
            this.pnlScanWith = new System.Windows.Forms.Panel();
            this.rbAutoFeeder = new System.Windows.Forms.RadioButton();
            this.rbFlatBed = new System.Windows.Forms.RadioButton();
            this.gpProfile = new System.Windows.Forms.GroupBox();
            this.rbDefault = new System.Windows.Forms.RadioButton();
            this.rbCustom = new System.Windows.Forms.RadioButton();
            this.lblSettings = new System.Windows.Forms.Label();
            this.btnSettings = new System.Windows.Forms.Button();
            this.btnScan = new System.Windows.Forms.Button();
            this.btnUpload = new System.Windows.Forms.Button();
            this.btnExit = new System.Windows.Forms.Button();
            this.flpThumbs = new System.Windows.Forms.FlowLayoutPanel();
            this.pbImage = new System.Windows.Forms.PictureBox();
            this.tmrServer = new System.Windows.Forms.Timer(this.components);
            this.tmrHeartbeat = new System.Windows.Forms.Timer(this.components);
            this.gpScanner.SuspendLayout();
            this.pnlScanWith.SuspendLayout();
            this.gpProfile.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbImage)).BeginInit();
            this.SuspendLayout();
            // 
            // gpScanner
            // 
            this.gpScanner.Controls.Add(this.lblPatientName);
            this.gpScanner.Controls.Add(this.lblPatient);
            this.gpScanner.Controls.Add(this.lblError);
            this.gpScanner.Controls.Add(this.lblDocumentType);
            this.gpScanner.Controls.Add(this.cmbDocType);
            this.gpScanner.Controls.Add(this.label1);
            this.gpScanner.Controls.Add(this.txtNotes);
            this.gpScanner.Controls.Add(this.chkReview);
            this.gpScanner.Controls.Add(this.pnlScanWith);
            this.gpScanner.Controls.Add(this.gpProfile);
            this.gpScanner.Controls.Add(this.btnScan);
            this.gpScanner.Controls.Add(this.btnUpload);
            this.gpScanner.Controls.Add(this.btnExit);
            this.gpScanner.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gpScanner.Location = new System.Drawing.Point(2, 4);
            this.gpScanner.Name = "gpScanner";
            this.gpScanner.Size = new System.Drawing.Size(375, 355);
            this.gpScanner.TabIndex = 0;
            this.gpScanner.TabStop = false;
            this.gpScanner.Text = "Preview Scan";
            // 
            // lblPatientName
            // 
            this.lblPatientName.AutoSize = true;
            this.lblPatientName.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPatientName.ForeColor = System.Drawing.Color.Blue;
            this.lblPatientName.Location = new System.Drawing.Point(100, 36);
            this.lblPatientName.Name = "lblPatientName";
            this.lblPatientName.Size = new System.Drawing.Size(187, 24);
            this.lblPatientName.Text = "{patient_full_name}";
            // 
            // lblPatient
            // 
            this.lblPatient.AutoSize = true;
            this.lblPatient.Location = new System.Drawing.Point(16, 42);
            this.lblPatient.Name = "lblPatient";
            this.lblPatient.Size = new System.Drawing.Size(47, 13);
            this.lblPatient.Text = "Patient";
            // 
            // lblError
            // 
            this.lblError.AutoSize = true;
            this.lblError.ForeColor = System.Drawing.Color.Red;
            this.lblError.Location = new System.Drawing.Point(97, 18);
            this.lblError.Name = "lblError";
            this.lblError.Size = new System.Drawing.Size(34, 13);
            this.lblError.Text = "Error";
            // 
            // lblDocumentType
            // 
            this.lblDocumentType.AutoSize = true;
            this.lblDocumentType.Location = new System.Drawing.Point(16, 73);
            this.lblDocumentType.Name = "lblDocumentType";
            this.lblDocumentType.Size = new System.Drawing.Size(66, 13);
            this.lblDocumentType.Text = "Doc. Type";
            // 
            // cmbDocType
            // 
            this.cmbDocType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbDocType.FormattingEnabled = true;
            this.cmbDocType.Location = new System.Drawing.Point(100, 70);
            this.cmbDocType.Name = "cmbDocType";
            this.cmbDocType.Size = new System.Drawing.Size(253, 21);
            this.cmbDocType.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(16, 103);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(40, 13);
            this.label1.Text = "Notes";
            // 
            // txtNotes
            // 
            this.txtNotes.Location = new System.Drawing.Point(100, 100);
            this.txtNotes.MaxLength = 2000;
            this.txtNotes.Multiline = true;
            this.txtNotes.Name = "txtNotes";
            this.txtNotes.Size = new System.Drawing.Size(253, 34);
            this.txtNotes.TabIndex = 2;
            // 
            // chkReview
            // 
            this.chkReview.AutoSize = true;
            this.chkReview.Location = new System.Drawing.Point(100, 140);
            this.chkReview.Name = "chkReview";
            this.chkReview.Size = new System.Drawing.Size(66, 17);
            this.chkReview.TabIndex = 3;
            this.chkReview.Text = "review";
            this.chkReview.UseVisualStyleBackColor = true;
            // 
            // pnlScanWith
            // 
            this.pnlScanWith.Controls.Add(this.rbAutoFeeder);
            this.pnlScanWith.Controls.Add(this.rbFlatBed);
            this.pnlScanWith.Location = new System.Drawing.Point(16, 163);
            this.pnlScanWith.Name = "pnlScanWith";
            this.pnlScanWith.Size = new System.Drawing.Size(337, 24);
            this.pnlScanWith.TabIndex = 4;
            // 
            // rbAutoFeeder
            // 
            this.rbAutoFeeder.AutoSize = true;
            this.rbAutoFeeder.Location = new System.Drawing.Point(3, 3);
            this.rbAutoFeeder.Name = "rbAutoFeeder";
            this.rbAutoFeeder.Size = new System.Drawing.Size(94, 17);
            this.rbAutoFeeder.TabIndex = 0;
            this.rbAutoFeeder.TabStop = true;
            this.rbAutoFeeder.Text = "Auto Feeder";
            this.rbAutoFeeder.UseVisualStyleBackColor = true;
            // 
            // rbFlatBed
            // 
            this.rbFlatBed.AutoSize = true;
            this.rbFlatBed.Location = new System.Drawing.Point(103, 3);
            this.rbFlatBed.Name = "rbFlatBed";
            this.rbFlatBed.Size = new System.Drawing.Size(72, 17);
            this.rbFlatBed.TabIndex = 1;
            this.rbFlatBed.TabStop = true;
            this.rbFlatBed.Text = "Flat Bed";
            this.rbFlatBed.UseVisualStyleBackColor = true;
            // 
            // gpProfile
            // 
            this.gpProfile.Controls.Add(this.rbDefault);
            this.gpProfile.Controls.Add(this.rbCustom);
            this.gpProfile.Controls.Add(this.lblSettings);
            this.gpProfile.Controls.Add(this.btnSettings);
            this.gpProfile.Location = new System.Drawing.Point(16, 193);
            this.gpProfile.Name = "gpProfile";
            this.gpProfile.Size = new System.Drawing.Size(337, 110);
            this.gpProfile.TabIndex = 5;
            this.gpProfile.TabStop = false;
            this.gpProfile.Text = "Profile";
            // 
            // rbDefault
            // 
            this.rbDefault.AutoSize = true;
            this.rbDefault.Location = new System.Drawing.Point(10, 20);
            this.rbDefault.Name = "rbDefault";
            this.rbDefault.Size = new System.Drawing.Size(66, 17);
            this.rbDefault.TabIndex = 0;
            this.rbDefault.TabStop = true;
            this.rbDefault.Text = "Default";
            this.rbDefault.UseVisualStyleBackColor = true;
            this.rbDefault.CheckedChanged += new System.EventHandler(this.rbProfile_CheckedChanged);
            // 
            // rbCustom
            // 
            this.rbCustom.AutoSize = true;
            this.rbCustom.Location = new System.Drawing.Point(90, 20);
            this.rbCustom.Name = "rbCustom";
            this.rbCustom.Size = new System.Drawing.Size(66, 17);
            this.rbCustom.TabIndex = 1;
            this.rbCustom.TabStop = true;
            this.rbCustom.Text = "Custom";
            this.rbCustom.UseVisualStyleBackColor = true;
            this.rbCustom.CheckedChanged += new System.EventHandler(this.rbProfile_CheckedChanged);
            // 
            // lblSettings
            // 
            this.lblSettings.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSettings.Location = new System.Drawing.Point(10, 44);
            this.lblSettings.Name = "lblSettings";
            this.lblSettings.Size = new System.Drawing.Size(317, 30);
            // 
            // btnSettings
            // 
            this.btnSettings.Location = new System.Drawing.Point(247, 76);
            this.btnSettings.Name = "btnSettings";
            this.btnSettings.Size = new System.Drawing.Size(80, 27);
            this.btnSettings.TabIndex = 2;
            this.btnSettings.Text = "Settings";
            this.btnSettings.UseVisualStyleBackColor = true;
            this.btnSettings.Click += new System.EventHandler(this.btnSettings_Click);
            // 
            // btnScan
            // 
            this.btnScan.Location = new System.Drawing.Point(100, 315);
            this.btnScan.Name = "btnScan";
            this.btnScan.Size = new System.Drawing.Size(85, 27);
            this.btnScan.TabIndex = 6;
            this.btnScan.Text = "Scan";
            this.btnScan.UseVisualStyleBackColor = true;
            this.btnScan.Click += new System.EventHandler(this.btnScan_Click);
            // 
            // btnUpload
            // 
            this.btnUpload.Location = new System.Drawing.Point(191, 315);
            this.btnUpload.Name = "btnUpload";
            this.btnUpload.Size = new System.Drawing.Size(85, 27);
            this.btnUpload.TabIndex = 7;
            this.btnUpload.Text = "Upload";
            this.btnUpload.UseVisualStyleBackColor = true;
            this.btnUpload.Click += new System.EventHandler(this.btnUpload_Click);
            // 
            // btnExit
            // 
            this.btnExit.Location = new System.Drawing.Point(293, 315);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(60, 27);
            this.btnExit.TabIndex = 8;
            this.btnExit.Text = "EXIT";
            this.btnExit.UseVisualStyleBackColor = true;
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // flpThumbs
            // 
            this.flpThumbs.AutoScroll = true;
            this.flpThumbs.BackColor = System.Drawing.Color.WhiteSmoke;
            this.flpThumbs.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flpThumbs.Location = new System.Drawing.Point(383, 10);
            this.flpThumbs.Name = "flpThumbs";
            this.flpThumbs.Size = new System.Drawing.Size(135, 349);
            this.flpThumbs.TabIndex = 1;
            this.flpThumbs.WrapContents = false;
            // 
            // pbImage
            // 
            this.pbImage.BackColor = System.Drawing.Color.White;
            this.pbImage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pbImage.Location = new System.Drawing.Point(524, 10);
            this.pbImage.Name = "pbImage";
            this.pbImage.Size = new System.Drawing.Size(300, 349);
            this.pbImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pbImage.TabStop = false;
            // 
            // tmrServer
            // 
            this.tmrServer.Tick += new System.EventHandler(this.tmrServer_Tick);
            // 
            // tmrHeartbeat
            // 
            this.tmrHeartbeat.Enabled = true;
            this.tmrHeartbeat.Interval = 300000;
            this.tmrHeartbeat.Tick += new System.EventHandler(this.tmrHeartbeat_Tick);
            // 
            // ViewImage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.LightGray;
            this.ClientSize = new System.Drawing.Size(832, 363);
            this.Controls.Add(this.gpScanner);
            this.Controls.Add(this.flpThumbs);
            this.Controls.Add(this.pbImage);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "ViewImage";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Preview Scan";
            this.Activated += new System.EventHandler(this.ViewImage_Activated);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ViewImage_FormClosing);
            this.Load += new System.EventHandler(this.ViewImage_Load);
            this.gpScanner.ResumeLayout(false);
            this.gpScanner.PerformLayout();
            this.pnlScanWith.ResumeLayout(false);
            this.pnlScanWith.PerformLayout();
            this.gpProfile.ResumeLayout(false);
            this.gpProfile.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbImage)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
        private Timer tmrHeartbeat;
        private IContainer components;
        private GroupBox gpScanner;
        private Label lblPatientName;
        private Label lblPatient;
        private Label lblError;
        private Label lblDocumentType;
        private ComboBox cmbDocType;
        private Label label1;
        private TextBox txtNotes;
        private CheckBox chkReview;
        private Panel pnlScanWith;
        private RadioButton rbAutoFeeder;
        private RadioButton rbFlatBed;
        private GroupBox gpProfile;
        private RadioButton rbDefault;
        private RadioButton rbCustom;
        private Label lblSettings;
        private Button btnSettings;
        private Button btnScan;
        private Button btnUpload;
        private Button btnExit;
        /// <summary>
        /// Its child controls are the page list itself: scan adds to it, and upload reads each
        /// child's Tag as a file path.
        /// </summary>
        private FlowLayoutPanel flpThumbs;
        private PictureBox pbImage;
        /// <summary>
        /// Runs one tick after Load, then stops itself.
        /// </summary>
        private Timer tmrServer;

    }
}
