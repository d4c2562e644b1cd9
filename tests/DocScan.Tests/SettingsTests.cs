/*
 * Checks the settings file and local folders that CommonMethod keeps: the LastUsed, Default and
 * Custom profiles and how updates move between them, image paths and their extensions, the encoded
 * upload server and the pending folders. It also checks that the settings dialog opened from
 * ViewImage writes the profile that the preview then shows. Each test starts from reset program
 * folders, so no settings file exists at first.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Xunit;
using Zalviria.Exa.DocScan.WinApp.ScanUI;
using Zalviria.Exa.DocScan.WinApp.Services;

namespace Zalviria.Exa.DocScan.Tests
{
    public class SettingsTests
    {
        public SettingsTests()
        {
            Scratch.ResetProgramFolders();
        }

        [Fact]
        public void SettingsFile_KeepsDefaultAndCustomProfiles()
        {
            // Before CreateSetup there is no settings file to read, so GetSettings answers false.
            Assert.False(CommonMethod.GetSettings("LastUsed"));
            CommonMethod.CreateSetup();

            Assert.True(CommonMethod.GetSettings("LastUsed"));
            Assert.True(CommonMethod.LastUsed);
            Assert.True(CommonMethod.ScannedWith);
            // Traced from the asserts: CreateSetup writes the default profile as resolution 100,
            // scan type 1, size 1, no duplex, and Custom as 200, 2, 1, no duplex.
            Assert.Equal(new object[] { 100, 1, 1, false }, new object[] { CommonMethod.Resolution, CommonMethod.ScanType, CommonMethod.ScanSize, CommonMethod.DualScan });
            CommonMethod.GetSettings("Custom");
            Assert.Equal(new object[] { 200, 2, 1, false }, new object[] { CommonMethod.Resolution, CommonMethod.ScanType, CommonMethod.ScanSize, CommonMethod.DualScan });

            // Updating a profile makes it the last used one and leaves the other as it was.
            CommonMethod.UpdateSetup("300", "0", "3", "1", "Custom");
            // LastUsed turns false once Custom was updated and true again after
            // UpdateSetup_LastUsed("Default"), so the flag marks whether Default is the profile in
            // use; the fourth argument "1" became DualScan true.
            CommonMethod.GetSettings("LastUsed");
            Assert.False(CommonMethod.LastUsed);
            Assert.Equal(new object[] { 300, 0, 3, true }, new object[] { CommonMethod.Resolution, CommonMethod.ScanType, CommonMethod.ScanSize, CommonMethod.DualScan });
            CommonMethod.GetSettings("Default");
            Assert.Equal(100, CommonMethod.Resolution);

            CommonMethod.UpdateSetup_LastUsed("Default");
            CommonMethod.UpdateSetup_ScanWith(false);
            CommonMethod.GetSettings("LastUsed");
            Assert.True(CommonMethod.LastUsed);
            Assert.False(CommonMethod.ScannedWith);
            Assert.Equal(100, CommonMethod.Resolution);
        }

        [Fact]
        public void ImagePath_LiesUnderThePatientsFolder_WithTheScanTypesExtension()
        {
            // Scan type 2 gives a .jpg and 0 a .png, and the call creates the folder as well as
            // naming the file.
            string colour = CommonMethod.GetImagePath_FileName("42", 2, "StudyLevel");
            string blackAndWhite = CommonMethod.GetImagePath_FileName("42", 0, "StudyLevel");

            Assert.Equal(".jpg", Path.GetExtension(colour));
            Assert.Equal(".png", Path.GetExtension(blackAndWhite));
            string folder = Path.GetDirectoryName(colour);
            Assert.StartsWith(Path.Combine(CommonMethod.DriveName, "ScannedImages", "42", "StudyLevel"), folder);
            Assert.True(Directory.Exists(folder));

            // Deleting the patient's main folder removes its level subfolders with it.
            CommonMethod.DeleteMainFolder("42");
            Assert.False(Directory.Exists(Path.Combine(CommonMethod.DriveName, "ScannedImages", "42")));
        }

        [Fact]
        public void UploadSettings_StoreTheServerEncoded_AndMakeThePendingFolders()
        {
            CommonMethod.SetUploadServerIPXML("http://first host");
            // The second call replaces the first, and the IP is stored URL-encoded, with ':' and
            // '/' as %3a and %2f and the space as '+'.
            CommonMethod.SetUploadServerIPXML("http://second host");

            string ris = Path.Combine(CommonMethod.DriveName, "RIS");
            Assert.Equal(Path.Combine(ris, "Pending"), CommonMethod.UploadPendingPath);
            Assert.True(Directory.Exists(Path.Combine(ris, "Pending", "Preview")));
            var doc = new XmlDocument();
            doc.Load(Path.Combine(ris, "upload.xml"));
            Assert.Equal("http%3a%2f%2fsecond+host", doc.GetElementsByTagName("IP")[0].InnerText);
        }

        private static frmScanSettings OpenSettings(ViewImage preview)
        {
            Ui.Click(preview, "btnSettings_Click");
            // The dialog is found among the open forms; Single fails if none or more than one is
            // open.
            return Application.OpenForms.OfType<frmScanSettings>().Single();
        }

        [Fact]
        public void SettingsDialog_SavesTheProfile_AndThePreviewWindowUsesIt()
        {
            Ui.Run(() =>
            {
                var preview = new ViewImage(42, "Jane Doe", 1, 0, "", 7, "tech", "", "http://127.0.0.1:9", 0, "Preview", 0, "s", "", "t", "c");
                preview.Show();
                Assert.True(Ui.Field<RadioButton>(preview, "rbDefault").Checked);

                var dialog = OpenSettings(preview);
                // The preview stays disabled while the dialog is open and is enabled again once
                // the dialog closes.
                Assert.False(preview.Enabled);
                // The dialog opens on the Custom profile's values.
                Assert.Equal("200", Ui.Field<ComboBox>(dialog, "cmbResolution").SelectedValue);
                Assert.Equal("2", Ui.Field<ComboBox>(dialog, "cmbScanType").SelectedValue);
                Ui.Field<ComboBox>(dialog, "cmbResolution").SelectedValue = "300";
                Ui.Field<CheckBox>(dialog, "chkEnableDual").Checked = true;
                Ui.Click(dialog, "btnSaveSettings_Click");

                Assert.True(dialog.IsDisposed);
                Assert.Null(ViewImage.UpdateStatus);
                Assert.True(preview.Enabled);
                // Saving the Custom profile switches the preview to it and rewrites the settings
                // label from the saved values.
                Assert.True(Ui.Field<RadioButton>(preview, "rbCustom").Checked);
                Assert.Equal("Resolution: 300   Type: Color Scan\nSize: A4 (8.27*11.69 inches)   Dual: Yes", Ui.Field<Label>(preview, "lblSettings").Text);
                Assert.Equal(300, CommonMethod.Resolution);
                Assert.True(CommonMethod.DualScan);

                dialog = OpenSettings(preview);
                Ui.Field<ComboBox>(dialog, "cmbResolution").SelectedValue = "150";
                // With this box ticked, the values are saved into the Default profile, so the
                // preview switches to Default and Custom keeps 300.
                Ui.Field<CheckBox>(dialog, "chkSetUsDefault").Checked = true;
                Ui.Click(dialog, "btnSaveSettings_Click");

                Assert.True(Ui.Field<RadioButton>(preview, "rbDefault").Checked);
                Assert.Equal(150, CommonMethod.Resolution);
                CommonMethod.GetSettings("Custom");
                Assert.Equal(300, CommonMethod.Resolution);
                preview.Dispose();
            });
        }
    }
}
