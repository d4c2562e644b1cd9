/*
 * Thumbnail tile. The constructor keeps the full path in Tag and shows imageNo in the label. On
 * Load, the file at Tag is read and scaled to the button's size to become its background.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Zalviria.Exa.DocScan.WinApp.Components
{
    public partial class UCThumb : UserControl
    {
        public UCThumb(string filePath, string imageNo)
        {
            InitializeComponent();
            Tag = filePath;
            var fileName = Path.GetFileName(filePath);
            btnThumb.Tag = fileName;
            Name = fileName;
            lblImageNo.Text = imageNo;
        }
        private void UCThumb_Load(object sender, EventArgs e)
        {
            var image = Image.FromFile(Tag.ToString());
            btnThumb.BackgroundImage = image.GetThumbnailImage(btnThumb.Width, btnThumb.Height,
            new Image.GetThumbnailImageAbort(ThumbnailCallback), IntPtr.Zero);
            // The thumbnail is a separate image, so the full-size source can be released once it
            // exists.
            image.Dispose();
        }
        private bool ThumbnailCallback()
        {
            return false;
        }
    }
}
