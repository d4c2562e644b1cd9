/*
 * Runs the scan windows end to end against the folder scanner stub and the document server
 * fixture. QuickScan and ViewImage are shown and driven through their private handlers by Ui.Click
 * and Ui.Field. Afterwards the test checks the stored record, the files under the server's data
 * folder and the local folders. UploadProcess is also tested on its own for its file names,
 * thumbnail size, request count and failure messages, and the heartbeat timer for its interval and
 * server call. The constructor resets the program folders, and xUnit builds a new instance for
 * each test.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Zalviria.Exa.DocScan.WinApp.Api;
using Zalviria.Exa.DocScan.WinApp.Components;
using Zalviria.Exa.DocScan.WinApp.ScanUI;
using Zalviria.Exa.DocScan.WinApp.Services;

namespace Zalviria.Exa.DocScan.Tests
{
    /// <summary>
    /// Shares the "server" collection with DocumentsControllerTests, so the two never run in
    /// parallel and LastRecord stays this test's record.
    /// </summary>
    [Collection("server")]
    public class ScanJobTests
    {
        private readonly DocumentServer server;

        public ScanJobTests(DocumentServer server)
        {
            this.server = server;
            Scratch.ResetProgramFolders();
        }

        private QuickScan OpenQuickScan(string session = DocumentServer.Session)
        {
            var form = new QuickScan(42, "Jane Doe", 1, 0, "", 7, "tech", "127.0.0.1", server.Target, 0, "Quick", 0, session, "", DocumentServer.Token, DocumentServer.Cookie);
            form.Show();
            // The scanner check and the document types, which the timer does once after showing.
            Ui.Click(form, "tmrServer_Tick");
            return form;
        }

        private string StoredFile(object documentId, string name)
        {
            return Path.Combine(server.DataFolder, documentId.ToString(), name);
        }

        [Fact]
        public void QuickScan_AutoFeeder_UploadsTheWrittenPages_AndExits()
        {
            Scratch.LoadScanner(true, false, true);
            Ui.Run(() =>
            {
                var form = OpenQuickScan();
                var docTypes = Ui.Field<ComboBox>(form, "cmbDocType");
                // The first item is the "select" prompt, and the names lose the "~id" suffix that
                // the server sends, such as "Referral~7" in DocumentsControllerTests.
                Assert.Equal(new[] { "select", "Referral", "Insurance Card", "Consent Form" }, docTypes.Items.Cast<object>().Select(i => i.ToString()));
                Assert.True(Ui.Field<RadioButton>(form, "rbAutoFeeder").Checked);
                docTypes.SelectedIndex = 1;
                Ui.Click(form, "btnScan_Click");
                // The click runs the whole scan and upload before returning, so the window is
                // already closed here.
                Assert.True(form.IsDisposed);
            });

            var record = server.LastRecord();
            Assert.Equal("Referral", record["document_type"]);
            Assert.Equal(2, record["document_count"]);
            Assert.Equal(true, record["has_completed"]);
            Assert.Equal(2, record["documents_uploaded"]);
            // Thumbnails go to the Preview subfolder and full images straight under the record's
            // folder, each named <id>_<page>.jpg.
            foreach (string name in new[] { "Preview/{0}_1.jpg", "Preview/{0}_2.jpg", "{0}_1.jpg", "{0}_2.jpg" })
                Assert.True(File.Exists(StoredFile(record["id"], string.Format(name, record["id"]))), name);
            // After a successful upload, the patient's local scan folder is deleted and nothing is
            // left pending.
            Assert.False(Directory.Exists(Path.Combine(CommonMethod.DriveName, "ScannedImages", "42")));
            Assert.Empty(Directory.GetFiles(CommonMethod.UploadPendingPath));
        }

        [Fact]
        public void QuickScan_FlatBed_TakesOnePage()
        {
            Scratch.LoadScanner(true, true);
            Ui.Run(() =>
            {
                var form = OpenQuickScan();
                Ui.Field<RadioButton>(form, "rbFlatBed").Checked = true;
                Ui.Field<ComboBox>(form, "cmbDocType").SelectedIndex = 2;
                Ui.Click(form, "btnScan_Click");
            });

            var record = server.LastRecord();
            Assert.Equal("Insurance Card", record["document_type"]);
            Assert.Equal(1, record["documents_uploaded"]);
            // Reloads the stored profile to read back the scanner choice, which a flatbed scan
            // saves as false.
            CommonMethod.GetSettings("LastUsed");
            Assert.False(CommonMethod.ScannedWith);
        }

        [Fact]
        public void QuickScan_WantsADocumentType_AndEndsAnInvalidSession()
        {
            Scratch.LoadScanner(true);
            // Neither the missing document type nor the unknown session may create a record, which
            // the count compared at the end shows.
            int records = server.Records().Length;
            Ui.Run(() =>
            {
                QuickScan form = null;
                var texts = Ui.ClosingMessageBoxes(() =>
                {
                    form = OpenQuickScan();
                    Ui.Click(form, "btnScan_Click");
                    Assert.False(form.IsDisposed);
                    form.Dispose();
                    // With an unknown session, the timer tick's document-type request is refused,
                    // which gives the connection message asserted below.
                    form = OpenQuickScan("unknown-session");
                });
                Assert.Equal(new[] { "Please select the Document Type", "Unable to connect server.\n Connection problem OR Service not available in server.\nPlease try again." }, texts);

                // A scan on that window reports the invalid session and closes the window.
                texts = Ui.ClosingMessageBoxes(() => Ui.Click(form, "btnScan_Click"));
                Assert.Equal(new[] { "Session is Invalid" }, texts);
                Assert.True(form.IsDisposed);
            });
            Assert.Equal(records, server.Records().Length);
        }

        [Fact]
        public void QuickScan_WithoutScanner_SaysSo()
        {
            // A folder that does not exist makes the stub report no source, which the window shows
            // in lblError.
            Environment.SetEnvironmentVariable("SCANNER_PAGES", Path.Combine(Scratch.NewFolder(), "missing"));
            Ui.Run(() =>
            {
                var form = OpenQuickScan();
                Assert.Equal("No TWAIN devices found!", Ui.Field<Label>(form, "lblError").Text);
                form.Dispose();
            });
        }

        [Fact]
        public void ViewImage_ScansThumbnails_ShowsOne_AndUploadsForReview()
        {
            Scratch.LoadScanner(true, false, true);
            Ui.Run(() =>
            {
                var form = new ViewImage(42, "Jane Doe", 1, 0, "", 7, "tech", "127.0.0.1", server.Target, 0, "Preview", 0, DocumentServer.Session, "", DocumentServer.Token, DocumentServer.Cookie);
                form.Show();
                Ui.Click(form, "tmrServer_Tick");
                var thumbs = Ui.Field<FlowLayoutPanel>(form, "flpThumbs");

                var texts = Ui.ClosingMessageBoxes(() =>
                {
                    Ui.Field<ComboBox>(form, "cmbDocType").SelectedIndex = 3;
                    // An upload before any scan only warns; the two scans then add their pages to
                    // the same thumbnail list, numbered on from the first.
                    Ui.Click(form, "btnUpload_Click");
                    Ui.Click(form, "btnScan_Click");
                    Ui.Click(form, "btnScan_Click");
                });
                Assert.Equal(new[] { "Please scan the document before upload" }, texts);
                Assert.Equal(new[] { "1", "2", "3", "4" }, thumbs.Controls.Cast<UCThumb>().Select(t => t.Controls["lblImageNo"].Text));

                var page = (UCThumb)thumbs.Controls[1];
                // The handler gets the second thumbnail's button as sender, as a real click would
                // give it.
                Ui.Call(form, "btnThumb_Click", page.Controls["btnThumb"], EventArgs.Empty);
                Assert.NotNull(Ui.Field<PictureBox>(form, "pbImage").Image);

                // Ticking review makes the record's isReviewDocument true, as asserted after the
                // window closes.
                Ui.Field<CheckBox>(form, "chkReview").Checked = true;
                Ui.Click(form, "btnUpload_Click");
                Assert.True(form.IsDisposed);
            });

            var record = server.LastRecord();
            Assert.Equal("Consent Form", record["document_type"]);
            Assert.Equal("Preview", record["scan_method"]);
            Assert.Equal(true, record["isReviewDocument"]);
            Assert.Equal(4, record["documents_uploaded"]);
            Assert.Equal(true, record["has_completed"]);
        }

        [Fact]
        public void UploadProcess_SendsThumbnailsAndImages_NamedByDocumentAndPage()
        {
            Scratch.LoadScanner(true, true);
            CommonMethod.SetUploadServerIPXML("127.0.0.1");
            var controller = new DocumentsController { csrfToken = DocumentServer.Token, csrfCookie = DocumentServer.Cookie };
            // The record is created first so that the server holds the id the uploads refer to;
            // otherwise it refuses them, as the next test shows.
            long id = controller.UploadDocuments(42, 1, 0, "PatientLevel", "Referral", "", "", "", 7, "tech", 2, "", server.Target, 0, "Quick", false, DocumentServer.Session);
            var pages = new ArrayList(Directory.GetFiles(Environment.GetEnvironmentVariable("SCANNER_PAGES")));
            // The upload request count before the upload, so that the assert below can require
            // four new ones: a thumbnail and an image for each of the two pages.
            int uploads = server.Printed("POST /api/documents/uploaddocument");

            Ui.Run(() =>
            {
                var upload = new UploadProcess(pages, id, "Preview", "", "127.0.0.1", "", server.Target, 42, DocumentServer.Session, DocumentServer.Token, DocumentServer.Cookie);
                Assert.Equal(DialogResult.OK, upload.ShowDialog());
            });

            string thumb = StoredFile(id, "Preview/" + id + "_2.jpg");
            // The thumbnail stored for page 2 is 64 by 64 pixels.
            using (var image = System.Drawing.Image.FromFile(thumb))
                Assert.Equal(new System.Drawing.Size(64, 64), image.Size);
            Assert.True(File.Exists(StoredFile(id, id + "_1.jpg")));
            Assert.Equal(2, server.LastRecord()["documents_uploaded"]);
            Assert.Equal(uploads + 4, server.Printed("POST /api/documents/uploaddocument", uploads + 4));
            Assert.Empty(Directory.GetFiles(CommonMethod.UploadPendingPath));
        }

        [Fact]
        public void UploadProcess_ReportsAFailedUploadOrCount_AsCancelled()
        {
            Scratch.LoadScanner(true);
            CommonMethod.SetUploadServerIPXML("127.0.0.1");
            var pages = new ArrayList(Directory.GetFiles(Environment.GetEnvironmentVariable("SCANNER_PAGES")));

            Ui.Run(() =>
            {
                // The server refuses the pages of a document it doesn't hold.
                var texts = Ui.ClosingMessageBoxes(() =>
                    Assert.Equal(DialogResult.Cancel, new UploadProcess(pages, 999999, "Preview", "", "127.0.0.1", "", server.Target, 42, DocumentServer.Session, DocumentServer.Token, DocumentServer.Cookie).ShowDialog()));
                Assert.Equal(new[] { "One or more images failed to upload! Please try again..." }, texts);

                // With no pages nothing fails to upload, but the count update for the unknown id
                // is refused, giving the second message.
                texts = Ui.ClosingMessageBoxes(() =>
                    Assert.Equal(DialogResult.Cancel, new UploadProcess(new ArrayList(), 999999, "Preview", "", "127.0.0.1", "", server.Target, 42, DocumentServer.Session, DocumentServer.Token, DocumentServer.Cookie).ShowDialog()));
                Assert.Equal(new[] { "Failed to update server with final image upload count! Please try again..." }, texts);

                // With the session gone the final count call throws, and the window still closes.
                Assert.Equal(DialogResult.Cancel, new UploadProcess(new ArrayList(), 1, "Preview", "", "127.0.0.1", "", server.Target, 42, "ended-session", DocumentServer.Token, DocumentServer.Cookie).ShowDialog());
            });
        }

        [Fact]
        public void Heartbeat_EveryFiveMinutes_WhileTheWindowIsOpen()
        {
            Ui.Run(() =>
            {
                var form = OpenQuickScan();
                var timer = Ui.Field<Timer>(form, "tmrHeartbeat");
                Assert.True(timer.Enabled);
                // 300000 ms is the five minutes of the test's name.
                Assert.Equal(300000, timer.Interval);
                int before = server.Printed("heartbeat #");
                // Firing the tick by hand sends one heartbeat, which the stub prints with its
                // running number.
                Ui.Click(form, "tmrHeartbeat_Tick");
                Assert.Equal(before + 1, server.Printed("heartbeat #", before + 1));
                form.Dispose();
            });
        }
    }
}
