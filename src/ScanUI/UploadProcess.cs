/*
 * Shows a small status window that prepares scanned pages on a background thread and uploads them
 * to the server. For each listed source file it writes a full JPEG-named image and a 64x64 preview
 * into the pending-upload folder. It then sends every preview to one server folder and every full
 * image to another, and finally reports the uploaded image count. Both phases name files
 * DocID_n.jpg, where n is the 1-based position in the list, so the upload loops find exactly what
 * the first phase wrote. The window refuses to close until the worker sets UpStatus, and the
 * worker's outcome becomes the dialog result.
 */
namespace Zalviria.Exa.DocScan.WinApp.ScanUI {
    using NLog;
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Security.Cryptography;
    using System.Threading;
    using System.Windows.Forms;
    using Zalviria.Exa.DocScan.WinApp.Api;
    using Zalviria.Exa.DocScan.WinApp.Services;

    public class UploadProcess : Form {
        private static readonly Logger logger =
            LogManager.GetCurrentClassLogger();

        #region Declarations

        /// <summary>
        /// Worker started from Load; it runs the whole prepare-and-upload sequence.
        /// </summary>
        Thread BackgroundThread;

        readonly string DbServerIP;

        readonly string ThumbUPFolderName;
        readonly string ImageUPFolderName;
        readonly string DocServerIp;

        readonly long DocID;
        readonly long PatientID;

        /// <summary>
        /// Stays false while the worker runs; FormClosing reads it to block closing.
        /// </summary>
        bool UpStatus;
        /// <summary>
        /// Source file paths; each entry's position fixes its page number n in DocID_n.jpg, and
        /// entries are read through ToString.
        /// </summary>
        readonly ArrayList arrFilePathObj;
        readonly string Target;
        readonly string SessionID;
        /// <summary>
        /// Performs the server calls; its csrf values are filled in by the constructor.
        /// </summary>
        readonly DocumentsController documentsControllerObj = new DocumentsController();

        private IContainer components;
        private Label lblhead;
        private Label lblStatus;
        private Label lblError;
        private PictureBox pictureBox1;
        private Panel panel1;

        #endregion

        /// <summary>
        /// Only stores the inputs; no work starts until the form's Load event.
        /// </summary>
        public UploadProcess(ArrayList array, long docID, string thumbUpfoldername, string imageUpFolderName, string dbServerIP, string docServerIp, string target, long patientID, string sessionID, string csrfToken, string csrfCookie) {
            documentsControllerObj.csrfCookie = csrfCookie;
            documentsControllerObj.csrfToken = csrfToken;
            InitializeComponent();
            arrFilePathObj = array;
            DocID = docID;
            PatientID = patientID;
            ThumbUPFolderName = thumbUpfoldername;
            ImageUPFolderName = imageUpFolderName;
            DbServerIP = dbServerIP;
            DocServerIp = docServerIp;
            SessionID = sessionID;
            Target = target;
        }

        /// <summary>
        /// Starts the worker and returns at once, so the window can paint while the files are
        /// processed; if setup throws, the dialog ends as Cancel.
        /// </summary>
        private void UploadProcess_Load(object sender, EventArgs e) {
            try {
                SetWindowPosition();
                lblError.Visible = false;
                lblStatus.Text = "Preparing Images...";

                CheckForIllegalCrossThreadCalls = false;
                BackgroundThread = new Thread(PerformImageProcess);
                BackgroundThread.Start();
            } catch (Exception exp) {
                logger.Error(exp, "UploadProcess failed! Setting dialog result to Cancel...");

                this.DialogResult = DialogResult.Cancel;
            }
        }

        private void PerformImageProcess() {
            Image img = null;
            try {
                for (int i = 0; i < arrFilePathObj.Count; i++) {
                    // For example, with DocID 42 the third path becomes "42_3.jpg", both in the
                    // Preview subfolder and in the pending folder itself.
                    string fileName = Convert.ToString(DocID) + "_" + Convert.ToString(i + 1) + ".jpg";

                    // A missing source is skipped but the index still advances, so numbering keeps
                    // the gap: if path 2 is missing, only 42_1 and 42_3 are written.
                    if (!File.Exists(arrFilePathObj[i].ToString()))
                        continue;

                    try {
                        img = Image.FromFile(arrFilePathObj[i].ToString());

                        // The preview is written before the full image; both go under
                        // CommonMethod.UploadPendingPath.
                        img.GetThumbnailImage(64, 64, new Image.GetThumbnailImageAbort(ThumbnailCallback), IntPtr.Zero).Save(CommonMethod.UploadPendingPath + Path.DirectorySeparatorChar + "Preview" + Path.DirectorySeparatorChar + fileName);
                        img.Save(CommonMethod.UploadPendingPath + Path.DirectorySeparatorChar + fileName);
                        img.Dispose();
                        img = null;
                    } catch {
                        if (null != img)
                            img.Dispose();
                        img = null;
                    }
                }

                // The upload phase runs on this same worker thread, only after every page has been
                // written.
                bool uploaded = UploadThumbsAndImages();

                // This is set once UploadThumbsAndImages returns, including after an early return on
                // a failed upload, so the window can then close; a failure closes it as Cancel.
                UpStatus = true;

                // Setting DialogResult ends the dialog, which is why UpStatus must already be true
                // here; otherwise FormClosing would cancel the close.
                this.DialogResult = uploaded ? DialogResult.OK : DialogResult.Cancel;
            } catch (Exception exp) {
                logger.Error(exp, "Error while performing image processing!");

                UpStatus = true;
                this.DialogResult = DialogResult.Cancel;
            } finally {
                if (null != img)
                    img.Dispose();
            }
        }

        /// <summary>
        /// Every thumbnail is uploaded before any full image. The first failure stops both loops,
        /// and the count is only sent to the server when no image upload failed. The "of" total
        /// counts skipped pages too. Returns false when an upload or the count update failed.
        /// </summary>
        private bool UploadThumbsAndImages() {
            try {
                for (int i = 0; i < arrFilePathObj.Count; i++) {
                    string fileName = DocID.ToString() + "_" + Convert.ToString(i + 1) + ".jpg";

                    // Existence in Preview decides which pages to send, so pages skipped while
                    // preparing are skipped here too.
                    if (!File.Exists(CommonMethod.UploadPendingPath + Path.DirectorySeparatorChar + "Preview" + Path.DirectorySeparatorChar + fileName))
                        continue;

                    logger.Debug("Uploading thumbnail #{0}...", (i + 1));

                    bool uploaded = UploadThisImage(CommonMethod.UploadPendingPath + Path.DirectorySeparatorChar + "Preview" + Path.DirectorySeparatorChar + fileName, fileName, DbServerIP, ThumbUPFolderName);
                    // The status is set after the upload call returns, so it names the page just
                    // sent.
                    SetStatusValue("Uploading Thumbnails " + Convert.ToString(i + 1) + " of " + Convert.ToString(arrFilePathObj.Count));

                    if (!uploaded) {
                        logger.Error("Thumbnail #{0}, upload failed! Abandoning further uploads...", (i + 1));
                        return false;
                    }
                }

                // Because any failure returns early, this ends up equal to the number of full
                // images present; for example, with 5 paths and page 2 missing it reaches 4.
                int imagesUploadCount = 0;
                for (int i = 0; i < arrFilePathObj.Count; i++) {
                    string fileName = DocID.ToString() + "_" + Convert.ToString(i + 1) + ".jpg";

                    if (!File.Exists(CommonMethod.UploadPendingPath + Path.DirectorySeparatorChar + fileName))
                        continue;

                    logger.Debug("Uploading image #{0}...", (i + 1));

                    bool uploaded = UploadThisImage(CommonMethod.UploadPendingPath + Path.DirectorySeparatorChar + fileName, fileName, DocServerIp, ImageUPFolderName);
                    SetStatusValue("Uploading Image " + Convert.ToString(i + 1) + " of " + Convert.ToString(arrFilePathObj.Count));

                    if (uploaded) {
                        imagesUploadCount++;
                    } else {
                        logger.Error("Image #{0}, upload failed! Abandoning further uploads...", (i + 1));
                        return false;
                    }
                }

                // A failure here shows a message box and returns false, which the caller turns
                // into a Cancel result.
                if (!documentsControllerObj.UpdatePatientDocumentsCount(DocID, imagesUploadCount, Target, SessionID)) {
                    logger.Error("Failed to update server with final image upload count!");

                    MessageBox.Show("Failed to update server with final image upload count! Please try again...", "Upload Failed!", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return false;
                }
                return true;
            } catch (Exception exp) {
                logger.Error(exp, "Error while uploading!");

                // Marks the result as Cancel and rethrows; PerformImageProcess then logs the
                // error, sets UpStatus and sets Cancel again.
                this.DialogResult = DialogResult.Cancel;

                throw;
            }
        }

        /// <summary>
        /// Returns false, so thumbnail creation is never asked to abort.
        /// </summary>
        private bool ThumbnailCallback() {
            return false;
        }

        /// <summary>
        /// Any error from updating the label is ignored so the upload continues.
        /// </summary>
        private void SetStatusValue(string str) {
            try {
                lblStatus.Text = str;
            } catch { }
        }

        /// <summary>
        /// Hashes the file with MD5 as lowercase hex without dashes (for example, bytes AB 01 give
        /// "ab01") and passes the hash with the upload call while the read stream is still open. On
        /// success the local file is deleted; a failed delete is logged but still counts as
        /// uploaded. A false result shows a message box. An exception shows two message boxes,
        /// hides the window and returns whatever uploaded held at that point.
        /// </summary>
        private bool UploadThisImage(string localfileName, string imgName, string ip, string uploadFolder) {
            bool uploaded = false;
            try {
                string MD5Sum;
                using (var md5 = MD5.Create()) {
                    using (Stream stream = File.OpenRead(localfileName)) {
                        MD5Sum = BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty).ToLower();
                        uploaded = documentsControllerObj.MoveDocumentstoServer(localfileName, imgName, uploadFolder, Target, PatientID, DocID, MD5Sum, SessionID);
                    }
                }

                if (uploaded) {
                    logger.Info("File \"{0}\" was processed by server, MD5 Hash: \"{1}\"", localfileName, MD5Sum);

                    try {
                        File.Delete(localfileName);
                    }
                    catch (Exception exp) {
                        logger.Error(exp, "Error while deleting file after upload! File: \"{0}\"", localfileName);
                    }
                }
                else {
                    logger.Error("File \"{0}\" was ***not*** processed by server, MD5 Hash: \"{1}\"", localfileName, MD5Sum);

                    MessageBox.Show("One or more images failed to upload! Please try again...", "Upload Failed!", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }
            } catch (Exception exp) {
                logger.Error(exp, "Error during file upload! File: \"{0}\"", localfileName);

                MessageBox.Show("Server Connection Failed.");
                MessageBox.Show(exp.Message);

                this.Hide();
            }

            return uploaded;
        }

        /// <summary>
        /// Reads the whole file into a new array; it returns null if opening or reading throws.
        /// </summary>
        private byte[] GetByteContent(string localfileName) {
            byte[] byteContent = null;
            try {
                FileStream fsSource = new FileStream(localfileName, FileMode.Open, FileAccess.Read);
                byteContent = new byte[fsSource.Length];
                fsSource.Read(byteContent, 0, (int)fsSource.Length);
                fsSource.Flush();
                fsSource.Close();
            } catch (Exception exp) {
                logger.Error(exp, "Error While Reading the Image! File: \"{0}\"", localfileName);
            }

            return byteContent;
        }

        /// <summary>
        /// Places the window at the bottom-right of the primary screen with a 3-pixel margin; for
        /// example, a 1920-wide working area and a 352-wide form give Left 1565. When the screen
        /// bounds and the working area have the same height, the window is lifted a further 28
        /// pixels. Errors are ignored.
        /// </summary>
        private void SetWindowPosition() {
            try {
                this.Left = Screen.PrimaryScreen.WorkingArea.Width - (this.Width + 3);
                if ((Screen.PrimaryScreen.Bounds.Height) != (Screen.PrimaryScreen.WorkingArea.Height)) {
                    this.Top = Screen.PrimaryScreen.WorkingArea.Height - (this.Height + 3);
                } else {
                    this.Top = (Screen.PrimaryScreen.WorkingArea.Height) - (this.Height + 3 + 28);
                }
                WindowState = FormWindowState.Normal;
            } catch { }
        }

        /// <summary>
        /// Cancels every close request, including the title-bar button, until the worker has set
        /// UpStatus.
        /// </summary>
        private void UploadProcess_FormClosing(object sender, FormClosingEventArgs e) {
            e.Cancel = !UpStatus;
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout; it also attaches the Load and FormClosing handlers that drive the
        /// upload.
        /// </summary>
        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(UploadProcess));
            this.lblhead = new Label();
            this.lblStatus = new Label();
            this.lblError = new Label();
            this.pictureBox1 = new PictureBox();
            this.panel1 = new Panel();
            ((ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblhead
            // 
            this.lblhead.AutoSize = true;
            this.lblhead.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblhead.Location = new Point(85, 13);
            this.lblhead.Name = "lblhead";
            this.lblhead.Size = new Size(252, 15);
            this.lblhead.TabIndex = 0;
            this.lblhead.Text = "Please Wait..Dont Close this window...";
            // 
            // lblStatus
            // 
            this.lblStatus.AutoSize = true;
            this.lblStatus.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblStatus.Location = new Point(113, 41);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new Size(157, 15);
            this.lblStatus.TabIndex = 1;
            this.lblStatus.Text = "Uploading Image 0 of 0";
            // 
            // lblError
            // 
            this.lblError.AutoSize = true;
            this.lblError.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblError.ForeColor = Color.Red;
            this.lblError.Location = new Point(167, 65);
            this.lblError.Name = "lblError";
            this.lblError.Size = new Size(39, 15);
            this.lblError.TabIndex = 2;
            this.lblError.Text = "Error";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new Point(18, 13);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(43, 43);
            this.pictureBox1.TabIndex = 3;
            this.pictureBox1.TabStop = false;
            // 
            // panel1
            // 
            this.panel1.BackColor = Color.WhiteSmoke;
            this.panel1.BorderStyle = BorderStyle.Fixed3D;
            this.panel1.Controls.Add(this.pictureBox1);
            this.panel1.Controls.Add(this.lblError);
            this.panel1.Controls.Add(this.lblhead);
            this.panel1.Controls.Add(this.lblStatus);
            this.panel1.Location = new Point(2, 1);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(348, 88);
            this.panel1.TabIndex = 4;
            // 
            // UploadProcess
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.LightGray;
            this.ClientSize = new Size(352, 88);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "UploadProcess";
            this.Text = "Image Process Going on..";
            this.FormClosing += new FormClosingEventHandler(this.UploadProcess_FormClosing);
            this.Load += new EventHandler(this.UploadProcess_Load);
            ((ISupportInitialize)(this.pictureBox1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }

    }
}
