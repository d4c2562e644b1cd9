/*
 * Provides a scan settings dialog. It fills the resolution, scan type and page size lists from
 * CommonMethod and shows the saved "Custom" values. On save it writes the selection back as either
 * the "Custom" or the "Default" profile, depending on a check box. The owner form is disabled
 * while the dialog is open and is enabled again whenever the dialog closes. Picking a page size
 * resizes a preview box to a fixed shape for that list index. After saving, it records which
 * profile changed in ViewImage.UpdateStatus.
 */
namespace Zalviria.Exa.DocScan.WinApp.ScanUI {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using Zalviria.Exa.DocScan.WinApp.Services;
    using System.IO;
    using System.Windows.Forms;

    public class frmScanSettings : Form {
        /// <summary>
        /// Kept so the dialog can re-enable and activate the owner when it closes.
        /// </summary>
        public Form ownerForm;
        /// <summary>
        /// The settings file beside the executable; whether it exists decides between creating and
        /// updating it.
        /// </summary>
        readonly string DefaultSetUpPath = Application.StartupPath + Path.DirectorySeparatorChar + "ScanDefault.xml";
        // declarations
        #region Window Designer Variables

        private IContainer components;
        private Panel pnlDemoMain;
        private PictureBox pbSize;
        private Label lblLeftScanSize;
        private ListBox lstScanSize;
        private Button btnClose;
        private Label lblLeftResolution;
        private ComboBox cmbScanType;
        private Label lblLeftScanType;
        private ComboBox cmbResolution;
        private GroupBox frameSettings;
        private Button btnSaveSettings;
        private Label lblPageDemo;
        private CheckBox chkSetUsDefault;
        private CheckBox chkEnableDual;

        #endregion

        /// <summary>
        /// The owner is disabled immediately and stays disabled until this dialog closes.
        /// </summary>
        public frmScanSettings(Form ownerForm) {
            InitializeComponent();
            this.ownerForm = ownerForm;
            ownerForm.Enabled = false;
        }

        /// <summary>
        /// Centers the dialog on the primary working area, then binds each list to its DataSource
        /// before naming the display and value members.
        /// </summary>
        private void frmScanSettings_Load(object sender, EventArgs e) {
            try {
                this.Left = (Screen.PrimaryScreen.WorkingArea.Width - this.Width) / 2;
                this.Top = (Screen.PrimaryScreen.WorkingArea.Height - this.Height) / 2;
                this.Text = "Change Settings";
                lstScanSize.DataSource = CommonMethod.GetAllPageTypes();
                lstScanSize.DisplayMember = "pagesizeText";
                lstScanSize.ValueMember = "pagesizeValue";

                cmbScanType.DataSource = CommonMethod.GetAllScanTypes();
                cmbScanType.DisplayMember = "scanTypeText";
                cmbScanType.ValueMember = "scanTypeValue";

                cmbResolution.DataSource = CommonMethod.GetAllResolutions();
                cmbResolution.DisplayMember = "scanResText";
                cmbResolution.ValueMember = "scanResValue";

                // A missing settings file is created first so that DisplaySettings has values to
                // read; both branches then show the settings.
                if (!System.IO.File.Exists(DefaultSetUpPath)) {
                    CommonMethod.CreateSetup();
                    DisplaySettings();
                } else {
                    DisplaySettings();
                }
            } catch {
                MessageBox.Show("Unable to load settings page!.", "Save Failed", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }

        }



        private void DisplaySettings() {
            CommonMethod.GetSettings("Custom");
            // The bound values are strings, so the numbers are matched as text.
            cmbResolution.SelectedValue = Convert.ToString(CommonMethod.Resolution);
            cmbScanType.SelectedValue = Convert.ToString(CommonMethod.ScanType);
            lstScanSize.SelectedValue = Convert.ToString(CommonMethod.ScanSize);
            chkEnableDual.Checked = CommonMethod.DualScan;
            // The default box always starts unchecked, so a save goes to "Custom" unless the user
            // ticks it.
            chkSetUsDefault.Checked = false;
        }

        private void lstScanSize_SelectedIndexChanged(object sender, EventArgs e) {
            SetScanSize(lstScanSize.SelectedIndex);
        }

        private void btnSaveSettings_Click(object sender, EventArgs e) {
            try {
                string resolution = Convert.ToString(cmbResolution.SelectedValue);
                string scanType = cmbScanType.SelectedValue.ToString();
                string scanSize = lstScanSize.SelectedValue.ToString();
                // The dual-scan flag is passed on as the text "1" or "0".
                string dualScan = chkEnableDual.Checked ? "1" : "0";


                // When the settings file is missing, only CreateSetup is called, without the
                // selected values; UpdateStatus is set either way.
                if (chkSetUsDefault.Checked) {
                    if (!File.Exists(DefaultSetUpPath)) {
                        CommonMethod.CreateSetup();
                    } else {
                        CommonMethod.UpdateSetup(resolution, scanType, scanSize, dualScan, "Default");
                    }
                    ViewImage.UpdateStatus = "UpdatedDefault";
                } else {
                    if (!File.Exists(DefaultSetUpPath)) {
                        CommonMethod.CreateSetup();
                    } else {
                        CommonMethod.UpdateSetup(resolution, scanType, scanSize, dualScan, "Custom");
                    }
                    ViewImage.UpdateStatus = "UpdatedCustom";
                }

                // The owner is only activated here; Close raises FormClosing, which enables it
                // again.
                ownerForm.Activate();
                this.Close();
                this.Dispose();
            } catch {
                MessageBox.Show("Unable to Save Settings!.", "Save Failed", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

            }
        }

        /// <summary>
        /// Closes without saving; the owner is enabled first.
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e) {
            try {
                ownerForm.Enabled = true;
                this.Close();
                this.Dispose();
            } catch {

            }

        }

        /// <summary>
        /// The two arrays are parallel, with nine entries each; for example, index 4 gives a 76x124
        /// preview. An index outside them, including -1 when nothing is selected, leaves the
        /// preview size unchanged.
        /// </summary>
        private void SetScanSize(int scanSizeSelIndex) {
            int[] pageViewWidth = { 107, 93, 110, 110, 76, 64, 54, 83, 58 };
            int[] pageViewHeight = { 169, 152, 165, 180, 124, 104, 88, 135, 96 };
            if (scanSizeSelIndex < 0 || scanSizeSelIndex >= pageViewWidth.Length)
                return;
            //Size selection
            pbSize.Width = pageViewWidth[scanSizeSelIndex];
            pbSize.Height = pageViewHeight[scanSizeSelIndex];
        }

        /// <summary>
        /// Runs on every close path, including Save and the title-bar button, so the owner is never
        /// left disabled.
        /// </summary>
        private void frmScanSettings_FormClosing(object sender, FormClosingEventArgs e) {
            try {
                ownerForm.Enabled = true;
            }
            catch {

            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout; it also attaches the Load, FormClosing, list and button handlers.
        /// </summary>
        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(frmScanSettings));
            this.pnlDemoMain = new Panel();
            this.pbSize = new PictureBox();
            this.lblLeftScanSize = new Label();
            this.lstScanSize = new ListBox();
            this.btnClose = new Button();
            this.lblLeftResolution = new Label();
            this.cmbScanType = new ComboBox();
            this.lblLeftScanType = new Label();
            this.cmbResolution = new ComboBox();
            this.frameSettings = new GroupBox();
            this.chkEnableDual = new CheckBox();
            this.chkSetUsDefault = new CheckBox();
            this.lblPageDemo = new Label();
            this.btnSaveSettings = new Button();
            this.pnlDemoMain.SuspendLayout();
            ((ISupportInitialize)(this.pbSize)).BeginInit();
            this.frameSettings.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlDemoMain
            // 
            this.pnlDemoMain.BackColor = Color.FloralWhite;
            this.pnlDemoMain.BorderStyle = BorderStyle.FixedSingle;
            this.pnlDemoMain.Controls.Add(this.pbSize);
            this.pnlDemoMain.Location = new Point(354, 70);
            this.pnlDemoMain.Name = "pnlDemoMain";
            this.pnlDemoMain.Size = new Size(114, 173);
            this.pnlDemoMain.TabIndex = 8;
            // 
            // pbSize
            // 
            this.pbSize.BackColor = Color.WhiteSmoke;
            this.pbSize.BorderStyle = BorderStyle.FixedSingle;
            this.pbSize.Location = new Point(1, 1);
            this.pbSize.Name = "pbSize";
            this.pbSize.Size = new Size(76, 43);
            this.pbSize.TabIndex = 0;
            this.pbSize.TabStop = false;
            // 
            // lblLeftScanSize
            // 
            this.lblLeftScanSize.AutoSize = true;
            this.lblLeftScanSize.Location = new Point(18, 154);
            this.lblLeftScanSize.Name = "lblLeftScanSize";
            this.lblLeftScanSize.Size = new Size(67, 15);
            this.lblLeftScanSize.TabIndex = 6;
            this.lblLeftScanSize.Text = "ScanSize";
            // 
            // lstScanSize
            // 
            this.lstScanSize.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lstScanSize.FormattingEnabled = true;
            this.lstScanSize.ItemHeight = 15;
            this.lstScanSize.Location = new Point(108, 119);
            this.lstScanSize.Name = "lstScanSize";
            this.lstScanSize.Size = new Size(189, 124);
            this.lstScanSize.TabIndex = 2;
            this.lstScanSize.SelectedIndexChanged += new EventHandler(this.lstScanSize_SelectedIndexChanged);
            // 
            // btnClose
            // 
            this.btnClose.FlatAppearance.BorderSize = 0;
            this.btnClose.FlatStyle = FlatStyle.Flat;
            this.btnClose.Image = ((Image)(resources.GetObject("btnClose.Image")));
            this.btnClose.Location = new Point(297, 337);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(60, 27);
            this.btnClose.TabIndex = 5;
            this.btnClose.Text = "Cancel";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new EventHandler(this.btnClose_Click);
            // 
            // lblLeftResolution
            // 
            this.lblLeftResolution.AutoSize = true;
            this.lblLeftResolution.Location = new Point(16, 82);
            this.lblLeftResolution.Name = "lblLeftResolution";
            this.lblLeftResolution.Size = new Size(76, 15);
            this.lblLeftResolution.TabIndex = 2;
            this.lblLeftResolution.Text = "Resolution";
            // 
            // cmbScanType
            // 
            this.cmbScanType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbScanType.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.cmbScanType.FormattingEnabled = true;
            this.cmbScanType.Location = new Point(108, 38);
            this.cmbScanType.Name = "cmbScanType";
            this.cmbScanType.Size = new Size(121, 23);
            this.cmbScanType.TabIndex = 1;
            // 
            // lblLeftScanType
            // 
            this.lblLeftScanType.AutoSize = true;
            this.lblLeftScanType.Location = new Point(16, 41);
            this.lblLeftScanType.Name = "lblLeftScanType";
            this.lblLeftScanType.Size = new Size(69, 15);
            this.lblLeftScanType.TabIndex = 0;
            this.lblLeftScanType.Text = "ScanType";
            // 
            // cmbResolution
            // 
            this.cmbResolution.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbResolution.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.cmbResolution.FormattingEnabled = true;
            this.cmbResolution.Location = new Point(108, 79);
            this.cmbResolution.Name = "cmbResolution";
            this.cmbResolution.Size = new Size(121, 23);
            this.cmbResolution.TabIndex = 3;
            // 
            // frameSettings
            // 
            this.frameSettings.BackColor = Color.LightGray;
            this.frameSettings.Controls.Add(this.chkEnableDual);
            this.frameSettings.Controls.Add(this.chkSetUsDefault);
            this.frameSettings.Controls.Add(this.lblPageDemo);
            this.frameSettings.Controls.Add(this.pnlDemoMain);
            this.frameSettings.Controls.Add(this.lblLeftScanSize);
            this.frameSettings.Controls.Add(this.lstScanSize);
            this.frameSettings.Controls.Add(this.btnClose);
            this.frameSettings.Controls.Add(this.btnSaveSettings);
            this.frameSettings.Controls.Add(this.cmbResolution);
            this.frameSettings.Controls.Add(this.lblLeftResolution);
            this.frameSettings.Controls.Add(this.cmbScanType);
            this.frameSettings.Controls.Add(this.lblLeftScanType);
            this.frameSettings.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.frameSettings.Location = new Point(12, 12);
            this.frameSettings.Name = "frameSettings";
            this.frameSettings.Size = new Size(544, 376);
            this.frameSettings.TabIndex = 1;
            this.frameSettings.TabStop = false;
            this.frameSettings.Text = "Settings";
            // 
            // chkEnableDual
            // 
            this.chkEnableDual.AutoSize = true;
            this.chkEnableDual.Location = new Point(108, 269);
            this.chkEnableDual.Name = "chkEnableDual";
            this.chkEnableDual.Size = new Size(428, 19);
            this.chkEnableDual.TabIndex = 11;
            this.chkEnableDual.Text = "Enable Dual(Front and Back of page)Scan-For AutoFeeder only";
            this.chkEnableDual.UseVisualStyleBackColor = true;
            // 
            // chkSetUsDefault
            // 
            this.chkSetUsDefault.AutoSize = true;
            this.chkSetUsDefault.Location = new Point(108, 303);
            this.chkSetUsDefault.Name = "chkSetUsDefault";
            this.chkSetUsDefault.Size = new Size(116, 19);
            this.chkSetUsDefault.TabIndex = 10;
            this.chkSetUsDefault.Text = "Set as Default";
            this.chkSetUsDefault.UseVisualStyleBackColor = true;
            // 
            // lblPageDemo
            // 
            this.lblPageDemo.AutoSize = true;
            this.lblPageDemo.Location = new Point(370, 41);
            this.lblPageDemo.Name = "lblPageDemo";
            this.lblPageDemo.Size = new Size(57, 15);
            this.lblPageDemo.TabIndex = 9;
            this.lblPageDemo.Text = "Preview";
            // 
            // btnSaveSettings
            // 
            this.btnSaveSettings.FlatAppearance.BorderSize = 0;
            this.btnSaveSettings.FlatStyle = FlatStyle.Flat;
            this.btnSaveSettings.Image = ((Image)(resources.GetObject("btnSaveSettings.Image")));
            this.btnSaveSettings.Location = new Point(158, 337);
            this.btnSaveSettings.Name = "btnSaveSettings";
            this.btnSaveSettings.Size = new Size(112, 27);
            this.btnSaveSettings.TabIndex = 4;
            this.btnSaveSettings.Text = "Save And Apply";
            this.btnSaveSettings.UseVisualStyleBackColor = true;
            this.btnSaveSettings.Click += new EventHandler(this.btnSaveSettings_Click);
            // 
            // frmScanSettings
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.LightGray;
            this.ClientSize = new Size(555, 388);
            this.Controls.Add(this.frameSettings);
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "frmScanSettings";
            this.Text = "ScanSettings";
            this.FormClosing += new FormClosingEventHandler(this.frmScanSettings_FormClosing);
            this.Load += new EventHandler(this.frmScanSettings_Load);
            this.pnlDemoMain.ResumeLayout(false);
            ((ISupportInitialize)(this.pbSize)).EndInit();
            this.frameSettings.ResumeLayout(false);
            this.frameSettings.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
