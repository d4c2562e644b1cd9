// Stand-in for the EZTwain library and a TWAIN scanner, compiled into the program in their place.
// The scanner's pages are the image files in the folder named by the environment variable
// SCANNER_PAGES, taken in file-name order each time the source is opened; without that folder
// there is no scanner. Only the members the program calls are here.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using NLog;

namespace Zalviria.Exa.DocScan.WinApp
{
    public static class eztwain
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private static readonly Dictionary<IntPtr, Bitmap> dibs = new Dictionary<IntPtr, Bitmap>();
        private static int lastDib;
        // The pages still in the feeder or on the glass while the source is open; null when closed.
        private static Queue<string> pages;
        private static string licenseName;
        private static int licenseKey;
        private static bool hideUI, indicators, multiTransfer, feeder, autoFeed, autoScan, duplex;
        private static int xferCount, autoDeskew, pixelType, units, resolution, paperSize;

        private static string PagesFolder
        {
            get { return Environment.GetEnvironmentVariable("SCANNER_PAGES"); }
        }

        public static void ApplicationLicense(string name, int key)
        {
            licenseName = name;
            licenseKey = key;
        }

        public static bool GetSourceList()
        {
            return Directory.Exists(PagesFolder);
        }

        /// <summary>
        /// The window handle is ignored and no dialog appears here, unlike EZTwain, which shows the
        /// TWAIN Select Source dialog; this only opens the folder source.
        /// </summary>
        public static bool SelectImageSource(IntPtr hwnd)
        {
            return OpenDefaultSource();
        }

        public static bool OpenDefaultSource()
        {
            if (!Directory.Exists(PagesFolder))
                return false;
            pages = new Queue<string>(Directory.GetFiles(PagesFolder).Where(IsImageFile).OrderBy(f => Path.GetFileName(f), StringComparer.Ordinal));
            return true;
        }

        public static string DefaultSourceName()
        {
            return "Folder scanner: " + PagesFolder;
        }

        public static void CloseSource()
        {
            pages = null;
            duplex = false;
        }

        public static int State()
        {
            if (pages == null)
                return 3;
            return feeder && pages.Count > 0 ? 6 : 4;
        }

        /// <summary>
        /// Always true in this stub, whereas EZTwain asks the open source whether it has a document
        /// feeder.
        /// </summary>
        public static bool HasFeeder()
        {
            return true;
        }

        public static bool IsFeederLoaded()
        {
            return pages != null && pages.Count > 0;
        }

        /// <summary>
        /// A fixed value in this stub; EZTwain asks the open device which duplex it supports.
        /// </summary>
        public static int GetDuplexSupport()
        {
            return 1;
        }

        /// <summary>
        /// These setters only store the value, which Acquire at most logs, while EZTwain sets the
        /// matching capability on the open source; pages come out as their files are, whatever
        /// resolution, pixel type, paper size or duplex is set.
        /// </summary>
        public static void SetHideUI(bool value) { hideUI = value; }
        public static void SetIndicators(bool value) { indicators = value; }
        public static void SetMultiTransfer(bool value) { multiTransfer = value; }
        public static void SelectFeeder(bool value) { feeder = value; }
        public static void SetAutoFeed(bool value) { autoFeed = value; }
        public static void SetAutoScan(bool value) { autoScan = value; }
        public static void EnableDuplex(bool value) { duplex = value; }
        public static void SetXferCount(int value) { xferCount = value; }
        public static void SetAutoDeskew(int value) { autoDeskew = value; }
        public static void SetPixelType(int value) { pixelType = value; }
        public static void SetUnits(int value) { units = value; }
        public static void SetResolutionInt(int value) { resolution = value; }
        public static void SetPaperSize(int value) { paperSize = value; }

        /// <summary>
        /// Returns a handle to the next page as a bitmap, or IntPtr.Zero when the source is closed
        /// or no page remains.
        /// </summary>
        public static IntPtr Acquire(IntPtr hwnd)
        {
            if (pages == null || pages.Count == 0)
                return IntPtr.Zero;
            string file = pages.Dequeue();
            Bitmap page;
            using (var image = Image.FromFile(file))
                page = new Bitmap(image);
            logger.Info("Acquired \"{0}\": pixel type {1}, resolution {2}, units {3}, paper size {4}, duplex {5}, feeder {6}",
                file, pixelType, resolution, units, paperSize, duplex, feeder);
            IntPtr hdib = new IntPtr(++lastDib);
            dibs[hdib] = page;
            return hdib;
        }

        /// <summary>
        /// A page is blank when the share of its dark pixels is at most darkFraction.
        /// </summary>
        public static bool DIB_IsBlank(IntPtr hdib, double darkFraction)
        {
            Bitmap page = dibs[hdib];
            var area = new Rectangle(0, 0, page.Width, page.Height);
            BitmapData data = page.LockBits(area, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            var pixels = new int[page.Width * page.Height];
            Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
            page.UnlockBits(data);
            long dark = 0;
            foreach (int argb in pixels)
            {
                int luminance = (((argb >> 16) & 0xFF) * 299 + ((argb >> 8) & 0xFF) * 587 + (argb & 0xFF) * 114) / 1000;
                if (luminance < 128)
                    dark++;
            }
            return dark <= darkFraction * pixels.Length;
        }

        public static void WriteNativeToFilename(IntPtr hdib, string fileName)
        {
            ImageFormat format;
            switch (Path.GetExtension(fileName).ToLowerInvariant())
            {
                case ".jpg": format = ImageFormat.Jpeg; break;
                case ".png": format = ImageFormat.Png; break;
                case ".gif": format = ImageFormat.Gif; break;
                default: format = ImageFormat.Bmp; break;
            }
            dibs[hdib].Save(fileName, format);
        }

        public static void DIB_Free(IntPtr hdib)
        {
            Bitmap page;
            if (dibs.TryGetValue(hdib, out page))
            {
                dibs.Remove(hdib);
                page.Dispose();
            }
        }

        public static bool IsJpegAvailable()
        {
            return true;
        }

        public static bool IsPngAvailable()
        {
            return true;
        }

        private static bool IsImageFile(string file)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            return ext == ".png" || ext == ".jpg" || ext == ".jpeg" || ext == ".bmp" || ext == ".gif" || ext == ".tif" || ext == ".tiff";
        }
    }
}
