/*
 * Scans pages through the eztwain TWAIN wrapper, saves each non-blank page to a local file, and
 * hands those files to an upload dialog after asking the server for a document ID. The constructor
 * takes patient, office, session and CSRF values and passes the token and cookie on to the shared
 * DocumentsController. On load the window is placed, local settings are read and tmrServer is
 * started. Its single tick checks for a scanner, closes it again and fills the document-type list
 * from the server, while tmrHeartbeat calls Heartbeat every five minutes. A successful upload ends
 * the application through btnExit, which, like closing the form, closes the source and deletes the
 * patient's scan folder.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net;
using System.Web;
using System.Windows.Forms;
using Zalviria.Exa.DocScan.WinApp.Api;
using Zalviria.Exa.DocScan.WinApp.Services;

namespace Zalviria.Exa.DocScan.WinApp.ScanUI
{
    public class QuickScan : Form
    {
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
        public int ImagesScanned { get; set; }
        public string DocLevel { get; set; }
        public string SourceName { get; set; }
        public string DBServerIP { get; set; }
        public string Target { get; set; }
        public string SessionID { get; set; }
        /// <summary>
        /// Set in the constructor and passed on to UploadProcess together with csrfCookie.
        /// </summary>
        public string csrfToken { get; set; }
        public string csrfCookie { get; set; }
        public string ScanMethod { get; set; }
        /// <summary>
        /// Load calls CommonMethod.CreateSetup whenever no file exists at this path in the
        /// application's startup folder.
        /// </summary>
        private readonly string DefaultSetUpPath = Application.StartupPath + Path.DirectorySeparatorChar + "ScanDefault.xml";
        /// <summary>
        /// Handle of the page image returned by the current Acquire call. It is kept as a field so
        /// the outer catch in btnScan_Click can free it, and it is reset to IntPtr.Zero after each
        /// free.
        /// </summary>
        private IntPtr hdib;
        private readonly Api.DocumentsController documentsController = new Api.DocumentsController();
        /// <summary>
        /// Paths of the non-blank pages saved during the current scan. It is cleared at the start
        /// of each scan and after a successful upload, and its Count is sent to UploadDocuments as
        /// the page count.
        /// </summary>
        private readonly ArrayList arrFilePathObj = new ArrayList();
        /// <summary>
        /// The three address strings arrive URL-encoded and are decoded before use. docLevel is
        /// looked up in DocumentsController.DocumentLevels, and the resulting string is used both
        /// for naming image files and for the upload.
        /// </summary>
        public QuickScan(long patID, string patName, long offID, long schID, string uploadIP, long scanByID, string scanByName, string dbServerIP, string targetSource, long studID, string scanMethod, long docLevel, string sessionID, string availableAppVersion, string token, string cookie)
        {
            this.csrfToken = this.documentsController.csrfToken = token;
            this.csrfCookie = this.documentsController.csrfCookie = cookie;

            this.InitializeComponent();
            this.PatientID = patID;
            this.PatientName = patName;
            this.OfficeID = offID;
            this.ScheduleID = schID;
            this.DocServerIP = HttpUtility.UrlDecode(uploadIP);
            this.ScannedByID = scanByID;
            this.ScannedByName = scanByName;
            this.StudyID = studID;
            this.ScanMethod = scanMethod;
            this.DBServerIP = HttpUtility.UrlDecode(dbServerIP);
            this.Target = HttpUtility.UrlDecode(targetSource);
            this.DocLevel = Api.DocumentsController.DocumentLevels[docLevel];
            this.SessionID = sessionID;
           
            CommonMethod.CheckNewVersion(Target, availableAppVersion);
        }

        private void QuickScan_Load(object sender, EventArgs e)
        {
            try
            {
                SetWindowPosition();
                lblError.Visible = false;
                ImagesScanned = 0;
                SetSystemDetails();
                // Skipped when DBServerIP is the empty string.
                if (DBServerIP != "")
                    CommonMethod.SetUploadServerIPXML(DBServerIP);
                if (!File.Exists(DefaultSetUpPath))
                    CommonMethod.CreateSetup();
                // Must run before Display, which reads CommonMethod.ScannedWith to choose the
                // radio button.
                CommonMethod.GetSettings("LastUsed");
                this.Display();
                // The timer is only started when every step above succeeds. If anything throws,
                // the catch shows a message and the document-type list is never loaded.
                this.tmrServer.Enabled = true;
                this.tmrServer.Start();
            }
            catch
            {
                eztwain.CloseSource();
                MessageBox.Show("Unable to load the Application", "Document Scan", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
           
            
        }

        /// <summary>
        /// The designer enables this timer with an interval of 300000 ms, so the heartbeat is sent
        /// every five minutes for as long as the form exists.
        /// </summary>
        private void tmrHeartbeat_Tick(object sender, EventArgs e)
        {
            this.documentsController.Heartbeat(Target);
        }
        /// <summary>
        /// Runs once. The timer is stopped first so later ticks cannot re-enter while the scanner
        /// dialog or the server call is still running. Because ticks only arrive after Load
        /// returns, the form is already visible by then.
        /// </summary>
        private void tmrServer_Tick(object sender, EventArgs e)
        {
            this.tmrServer.Enabled = false;
            this.tmrServer.Stop();
            CheckDefaultScanner();
            // CheckDefaultScanner can leave the source open, so it is closed here; btnScan_Click
            // opens it again for each scan.
            eztwain.CloseSource();
            GetDocTypeFromDB();
        }

        private void btnScan_Click(object sender, EventArgs e)
        {
            try
            {
                // Validate session
                if (!documentsController.checkSessionValid(this.Target, this.SessionID))
                {
                    MessageBox.Show("Session is Invalid", "Document Scan", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    eztwain.CloseSource();
                    // An invalid session discards the local scan folder and ends the application
                    // instead of scanning.
                    CommonMethod.DeleteMainFolder(Convert.ToString(PatientID));
                    Application.Exit();
                    return;
                }

                lblError.Visible = false;
                this.arrFilePathObj.Clear();
                ImagesScanned = 0;
                // "select" is the placeholder that GetDocTypeFromDB puts at index 0, so a real
                // document type must be chosen before scanning.
                if (this.cmbDocType.SelectedItem != null && this.cmbDocType.SelectedItem.ToString() != "select")
                {
                    // true means the Auto Feeder path. The choice is saved through
                    // UpdateSetup_ScanWith before scanning starts.
                    bool scanWith = this.rbAutoFeeder.Checked;
                    CommonMethod.UpdateSetup_ScanWith(scanWith);
                    eztwain.SetHideUI(true);
                    eztwain.SetIndicators(true);
                    if (eztwain.OpenDefaultSource() == false)
                    {
                        MessageBox.Show("Unable to find/connect Scanner", "Document Scan", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }
                    string imagePath;
                    if (scanWith)
                    {
                        bool hasAutoFeeder = eztwain.HasFeeder();
                        if (!hasAutoFeeder)
                        {
                            MessageBox.Show("Your scanner do not have Auto Feed facility.\nPlease select Flat Bed and click ScanNow.", "Document Scan", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            eztwain.CloseSource();
                            return;
                        }
                        eztwain.SetMultiTransfer(true);
                        eztwain.SelectFeeder(true);
                        eztwain.SetAutoFeed(true);
                        eztwain.SetAutoScan(true);
                        // In TWAIN a transfer count of -1 accepts any number of pages, so the loop
                        // below keeps going until the feeder stops offering images.
                        eztwain.SetXferCount(-1);
                        eztwain.SetAutoDeskew(1);
                        eztwain.SetPixelType(CommonMethod.ScanType);
                        eztwain.SetUnits(0);  //Inches
                        eztwain.SetResolutionInt(CommonMethod.Resolution);
                        eztwain.SetPaperSize(CommonMethod.ScanSize);
                        // Duplex is only enabled when the saved setting asks for it and the source
                        // reports support (a nonzero value).
                        if (CommonMethod.DualScan && eztwain.GetDuplexSupport() != 0)
                        {
                            eztwain.EnableDuplex(true);
                        }
                        //	1.Check wether Feeder is Loaded, before start scanning  

                        bool isLoaded = eztwain.IsFeederLoaded();
                        // Checking the tray first stops Acquire from starting on an empty feeder.
                        if (isLoaded == false)
                        {
                            MessageBox.Show("Auto Document Feeder is empty!.\nPlease feed the document to scan.", "Document Scan", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            eztwain.CloseSource();
                            return;
                        }

                        // Each pass acquires one page. The loop repeats while eztwain.State() is
                        // above 5, that is, while the source still has a transfer pending (TWAIN
                        // state 6 or 7). For example, three sheets with one blank give three
                        // passes, two saved files and ImagesScanned = 2.
                        do
                        {
                            // A new file name is made before every Acquire. It is left unused when
                            // the page turns out blank.
                            imagePath = CommonMethod.GetImagePath_FileName(Convert.ToString(PatientID), CommonMethod.ScanType, this.DocLevel);
                            hdib = eztwain.Acquire(this.Handle);
                            // A zero handle ends the whole click. Because the method returns
                            // before the upload step, pages saved earlier in this loop are not
                            // uploaded on this click.
                            if (hdib == IntPtr.Zero)
                            {
                                eztwain.DIB_Free(hdib);
                                eztwain.CloseSource();
                                MessageBox.Show("Scan failed ! \t Reasons may be, \n 1.Cancelled by user !. OR \n 2.Your Scanner driver(If it is WIA) cannot proceed with AutoFeed", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return;
                            }
                            // Pages judged blank are neither written nor counted, but the handle
                            // is still freed below.
                            bool empty = eztwain.DIB_IsBlank(hdib, 0.001);
                            if (empty == false)
                            {
                                eztwain.WriteNativeToFilename(hdib, imagePath);
                                this.arrFilePathObj.Add(imagePath);
                                this.ImagesScanned++;
                            }
                            eztwain.DIB_Free(hdib);
                            hdib = IntPtr.Zero;
                        } while (eztwain.State() > 5);
                    }
                    else
                    {
                        // Flat Bed takes a single Acquire and, unlike the feeder path, tells the
                        // user when the page is blank.
                        eztwain.SelectFeeder(false);
                        eztwain.SetAutoDeskew(1);
                        eztwain.SetPixelType(CommonMethod.ScanType);
                        eztwain.SetUnits(0);//Inches
                        eztwain.SetResolutionInt(CommonMethod.Resolution);
                        eztwain.SetPaperSize(CommonMethod.ScanSize);
                        imagePath = CommonMethod.GetImagePath_FileName(Convert.ToString(PatientID), CommonMethod.ScanType, this.DocLevel);
                        hdib = eztwain.Acquire(this.Handle);
                        if (hdib == IntPtr.Zero)
                        {
                            eztwain.DIB_Free(hdib);
                            eztwain.CloseSource();
                            MessageBox.Show("Scan failed OR Cancelled by user.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        else
                        {
                            bool empty = eztwain.DIB_IsBlank(hdib, 0.001);
                            if (empty == false)
                            {
                                eztwain.WriteNativeToFilename(hdib, imagePath);
                                this.arrFilePathObj.Add(imagePath);
                                this.ImagesScanned++;
                            }
                            else
                            {
                                MessageBox.Show("Scanned document is empty!.", "Document Scan", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                        }
                        // Freed on every branch of the flat-bed path, then cleared so the outer
                        // catch does not reuse a freed handle.
                        eztwain.DIB_Free(hdib);
                        hdib = IntPtr.Zero;
                    }
                    // The scanner is released before the upload dialog opens.
                    eztwain.CloseSource();
                    this.Cursor = Cursors.WaitCursor;
                    // When every page was blank or nothing was acquired, nothing is sent to the
                    // server and only the cursor is reset.
                    if (this.arrFilePathObj.Count > 0)
                    {
                        // The combo holds ListItem objects whose ToString gives Text, so this is
                        // the part of the server string before the first '~', not the full Value.
                        string strDocType = this.cmbDocType.Text;
                        try
                        {
                            // insert a record in database with the following details.
                            long DocumentID = this.documentsController.UploadDocuments(this.PatientID, this.OfficeID, this.ScheduleID, this.DocLevel, strDocType, this.txtNotes.Text, SystemIP, SystemName, this.ScannedByID, this.ScannedByName, this.arrFilePathObj.Count, DocServerIP,
                                                    Target, this.StudyID, this.ScanMethod, false, this.SessionID);
                            // Thumbnails go to the "Preview" folder. The empty image folder name
                            // is passed through to UploadProcess as is.
                            string thumbUploadFolder = "Preview";
                            string imageUploadFolder = "";
                            //Uploading Processbar	
                            Form uploadProcess = new UploadProcess(this.arrFilePathObj, DocumentID, thumbUploadFolder, imageUploadFolder, DBServerIP, DocServerIP, Target, this.PatientID, this.SessionID, csrfToken, csrfCookie);
                            uploadProcess.ShowInTaskbar = false;
                            if (uploadProcess.ShowDialog() == DialogResult.OK)
                            {
                                ImagesScanned = 0;
                                this.arrFilePathObj.Clear();
                                this.btnExit.Enabled = true;
                                Cursor = Cursors.Default;
                                // Exit closes the source, deletes the patient folder and ends the
                                // application, so a successful upload also closes the scanner
                                // window.
                                this.btnExit.PerformClick();
                            }
                            else
                            {
                                Cursor = Cursors.Default;
                                MessageBox.Show("Cancelled/Failed. Try again!", "Document Scan", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                            uploadProcess.Dispose();
                        }
                        catch
                        {
                            Cursor = Cursors.Default;
                            MessageBox.Show("Server Connection failed", "Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }
                    }
                    Cursor = Cursors.Default;
                }
                else
                {
                    Cursor = Cursors.Default;
                    MessageBox.Show("Please select the Document Type", "Document Scan", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                Cursor = Cursors.Default;
                eztwain.DIB_Free(hdib);
                eztwain.CloseSource();
                throw new Exception("An error is occuried during the scan", ex);
            }
        }

        /// <summary>
        /// Closes the scanner source and removes the patient's scan folder.
        /// </summary>
        private void QuickScan_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Failures are swallowed so that closing the form is never blocked.
            try
            {
                eztwain.CloseSource();
                CommonMethod.DeleteMainFolder(Convert.ToString(this.PatientID));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Application.Exit raises FormClosing, so QuickScan_FormClosing repeats this same cleanup,
        /// and its empty catch absorbs any failure the second time.
        /// </summary>
        private void btnExit_Click(object sender, EventArgs e)
        {
            try
            {
                eztwain.CloseSource();
                CommonMethod.DeleteMainFolder(Convert.ToString(this.PatientID));
                Application.Exit();
            }
            catch
            {
                Application.Exit();
            }
        }
        private void Display()
        {
            this.lblPatientName.Text = PatientName;
            if (CommonMethod.ScannedWith) rbAutoFeeder.Checked = true;
            else rbFlatBed.Checked = true;
        }
        private void SetSystemDetails()
        {
            try
            {
                //Get the IP address and system name
                string strHostName = Dns.GetHostName();
                SystemName = strHostName;
                IPHostEntry ip = Dns.GetHostEntry(strHostName);
                foreach (IPAddress ipaddress in ip.AddressList)
                {
                    SystemIP = ipaddress.ToString();
                    if (SystemIP.Length >= 10) break;
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// When the default source cannot be opened but a source list exists, the TWAIN selection
        /// dialog is shown. If the user cancels it, SourceName stays unset and no error is shown.
        /// </summary>
        private void CheckDefaultScanner()
        {
            if (eztwain.OpenDefaultSource())
            {
                SourceName = eztwain.DefaultSourceName();
            }
            else if (eztwain.GetSourceList())
            {
                if (eztwain.SelectImageSource(Handle))
                {
                    SourceName = eztwain.DefaultSourceName();
                }
            }
            else
            {
                this.lblError.Text = "No TWAIN devices found!";
                this.lblError.Visible = true;
            }
        }
        /// <summary>
        /// GetDocumentTypes is called before the list is cleared. If it throws, the combo keeps its
        /// earlier items, which are none on the first run, and scanning stays blocked because
        /// nothing is selected.
        /// </summary>
        private void GetDocTypeFromDB()
        {
            // The System.Web ListItem is used because its ToString returns Text, which
            // btnScan_Click compares with "select" and reads through cmbDocType.Text.
            System.Web.UI.WebControls.ListItem item = new System.Web.UI.WebControls.ListItem() { Text = "select", Value = "select" };
            try
            {
                var docTypeList = this.documentsController.GetDocumentTypes(Target, OfficeID, this.SessionID);
                this.cmbDocType.Items.Clear();
                this.cmbDocType.Items.Add(item);
                foreach(var docType in docTypeList)
                {
                    // Text is everything before the first '~' and Value keeps the whole string.
                    // For example, "Consent~7" shows as "Consent".
                    var text = docType.Split('~')[0];
                    var value = docType;
                    var docTypeListItem = new System.Web.UI.WebControls.ListItem();
                    docTypeListItem.Text = text;
                    docTypeListItem.Value = value;
                    this.cmbDocType.Items.Add(docTypeListItem);
                }
                this.cmbDocType.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to connect server.\n Connection problem OR Service not available in server.\nPlease try again.", "Document Scan", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
        /// <summary>
        /// Puts the form 3 px from the right and bottom edges of the primary working area. With a
        /// working area 1040 high and Height 230, Top = 1040 - 233 = 807. When the working area
        /// equals the full screen height, a 28 px taskbar is assumed: 1080 - (230 + 3 + 28) = 819.
        /// </summary>
        private void SetWindowPosition()
        {
            try
            {
                Left = Screen.PrimaryScreen.WorkingArea.Width - (Width + 3);
                if (Screen.PrimaryScreen.Bounds.Height != Screen.PrimaryScreen.WorkingArea.Height)
                {
                    Top = Screen.PrimaryScreen.WorkingArea.Height - (Height + 3);
                }
                else
                {
                    int TaskBarHeight = 28;
                    Top = Screen.PrimaryScreen.WorkingArea.Height - (Height + 3 + TaskBarHeight);
                }
                WindowState = FormWindowState.Normal;
            }
            catch
            {
                // A failure here leaves the window wherever the form placed it, and loading
                // continues.
                return;
            }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QuickScan));
            this.gpScanner = new System.Windows.Forms.GroupBox();
            this.panel3 = new System.Windows.Forms.Panel();
            this.lblPatientName = new System.Windows.Forms.Label();
            this.lblPatient = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.txtNotes = new System.Windows.Forms.TextBox();
            this.lblError = new System.Windows.Forms.Label();
            this.btnExit = new System.Windows.Forms.Button();
            this.lblDocumentType = new System.Windows.Forms.Label();
            this.cmbDocType = new System.Windows.Forms.ComboBox();
            this.rbFlatBed = new System.Windows.Forms.RadioButton();
            this.rbAutoFeeder = new System.Windows.Forms.RadioButton();
            this.btnScan = new System.Windows.Forms.Button();
            this.tmrServer = new System.Windows.Forms.Timer(this.components);
            this.tmrHeartbeat = new System.Windows.Forms.Timer(this.components);
            this.gpScanner.SuspendLayout();
            this.panel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // gpScanner
            // 
            this.gpScanner.Controls.Add(this.panel3);
            this.gpScanner.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gpScanner.Location = new System.Drawing.Point(2, 4);
            this.gpScanner.Name = "gpScanner";
            this.gpScanner.Size = new System.Drawing.Size(375, 179);
            this.gpScanner.TabIndex = 32;
            this.gpScanner.TabStop = false;
            this.gpScanner.Text = "Quick Scan";
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.lblPatientName);
            this.panel3.Controls.Add(this.lblPatient);
            this.panel3.Controls.Add(this.label1);
            this.panel3.Controls.Add(this.txtNotes);
            this.panel3.Controls.Add(this.lblError);
            this.panel3.Controls.Add(this.btnExit);
            this.panel3.Controls.Add(this.lblDocumentType);
            this.panel3.Controls.Add(this.cmbDocType);
            this.panel3.Controls.Add(this.rbFlatBed);
            this.panel3.Controls.Add(this.rbAutoFeeder);
            this.panel3.Controls.Add(this.btnScan);
            this.panel3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.panel3.Location = new System.Drawing.Point(6, 20);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(364, 159);
            this.panel3.TabIndex = 26;
            // 
            // lblPatientName
            // 
            this.lblPatientName.AutoSize = true;
            this.lblPatientName.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPatientName.ForeColor = System.Drawing.Color.Blue;
            this.lblPatientName.Location = new System.Drawing.Point(100, 19);
            this.lblPatientName.Name = "lblPatientName";
            this.lblPatientName.Size = new System.Drawing.Size(187, 24);
            this.lblPatientName.TabIndex = 45;
            this.lblPatientName.Text = "{patient_full_name}";
            // 
            // lblPatient
            // 
            this.lblPatient.AutoSize = true;
            this.lblPatient.Location = new System.Drawing.Point(16, 25);
            this.lblPatient.Name = "lblPatient";
            this.lblPatient.Size = new System.Drawing.Size(47, 13);
            this.lblPatient.TabIndex = 44;
            this.lblPatient.Text = "Patient";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(16, 82);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(40, 13);
            this.label1.TabIndex = 43;
            this.label1.Text = "Notes";
            // 
            // txtNotes
            // 
            this.txtNotes.Location = new System.Drawing.Point(100, 79);
            this.txtNotes.MaxLength = 2000;
            this.txtNotes.Multiline = true;
            this.txtNotes.Name = "txtNotes";
            this.txtNotes.Size = new System.Drawing.Size(253, 34);
            this.txtNotes.TabIndex = 42;
            // 
            // lblError
            // 
            this.lblError.AutoSize = true;
            this.lblError.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lblError.ForeColor = System.Drawing.Color.Red;
            this.lblError.Location = new System.Drawing.Point(97, 6);
            this.lblError.Name = "lblError";
            this.lblError.Size = new System.Drawing.Size(34, 13);
            this.lblError.TabIndex = 38;
            this.lblError.Text = "Error";
            // 
            // btnExit
            // 
            this.btnExit.FlatAppearance.BorderSize = 0;
            this.btnExit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnExit.Image = ((System.Drawing.Image)(resources.GetObject("btnExit.Image")));
            this.btnExit.Location = new System.Drawing.Point(293, 119);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(60, 27);
            this.btnExit.TabIndex = 37;
            this.btnExit.Text = "EXIT";
            this.btnExit.UseVisualStyleBackColor = true;
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // lblDocumentType
            // 
            this.lblDocumentType.AutoSize = true;
            this.lblDocumentType.Location = new System.Drawing.Point(16, 53);
            this.lblDocumentType.Name = "lblDocumentType";
            this.lblDocumentType.Size = new System.Drawing.Size(66, 13);
            this.lblDocumentType.TabIndex = 36;
            this.lblDocumentType.Text = "Doc. Type";
            // 
            // cmbDocType
            // 
            this.cmbDocType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbDocType.FormattingEnabled = true;
            this.cmbDocType.Location = new System.Drawing.Point(100, 52);
            this.cmbDocType.Name = "cmbDocType";
            this.cmbDocType.Size = new System.Drawing.Size(253, 21);
            this.cmbDocType.TabIndex = 35;
            // 
            // rbFlatBed
            // 
            this.rbFlatBed.AutoSize = true;
            this.rbFlatBed.Location = new System.Drawing.Point(119, 125);
            this.rbFlatBed.Name = "rbFlatBed";
            this.rbFlatBed.Size = new System.Drawing.Size(72, 17);
            this.rbFlatBed.TabIndex = 34;
            this.rbFlatBed.TabStop = true;
            this.rbFlatBed.Text = "Flat Bed";
            this.rbFlatBed.UseVisualStyleBackColor = true;
            // 
            // rbAutoFeeder
            // 
            this.rbAutoFeeder.AutoSize = true;
            this.rbAutoFeeder.Location = new System.Drawing.Point(19, 124);
            this.rbAutoFeeder.Name = "rbAutoFeeder";
            this.rbAutoFeeder.Size = new System.Drawing.Size(94, 17);
            this.rbAutoFeeder.TabIndex = 33;
            this.rbAutoFeeder.TabStop = true;
            this.rbAutoFeeder.Text = "Auto Feeder";
            this.rbAutoFeeder.UseVisualStyleBackColor = true;
            // 
            // btnScan
            // 
            this.btnScan.FlatAppearance.BorderSize = 0;
            this.btnScan.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnScan.Image = ((System.Drawing.Image)(resources.GetObject("btnScan.Image")));
            this.btnScan.Location = new System.Drawing.Point(197, 119);
            this.btnScan.Name = "btnScan";
            this.btnScan.Size = new System.Drawing.Size(85, 27);
            this.btnScan.TabIndex = 9;
            this.btnScan.Text = "Scan Now";
            this.btnScan.UseVisualStyleBackColor = true;
            this.btnScan.Click += new System.EventHandler(this.btnScan_Click);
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
            // QuickScan
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.LightGray;
            this.ClientSize = new System.Drawing.Size(386, 195);
            this.Controls.Add(this.gpScanner);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "QuickScan";
            this.Text = "Quick Scan";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.QuickScan_FormClosing);
            this.Load += new System.EventHandler(this.QuickScan_Load);
            this.gpScanner.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
        /// <summary>
        /// Enabled in the designer, so the heartbeat runs independently of tmrServer.
        /// </summary>
        private Timer tmrHeartbeat;
        private IContainer components;
        private GroupBox gpScanner;
        private Panel panel3;
        private RadioButton rbFlatBed;
        private RadioButton rbAutoFeeder;
        private Button btnScan;
        private Label lblDocumentType;
        /// <summary>
        /// Filled with System.Web ListItem objects, never plain strings.
        /// </summary>
        private ComboBox cmbDocType;
        private Button btnExit;
        private Label lblError;
        /// <summary>
        /// Started in QuickScan_Load and stopped by its own first tick, so it fires exactly once
        /// per load.
        /// </summary>
        private Timer tmrServer;
        private Label label1;
        private TextBox txtNotes;
        private Label lblPatient;
        private Label lblPatientName;

    }
}
