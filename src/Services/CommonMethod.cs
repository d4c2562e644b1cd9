/*
 * Keeps shared scanner settings and helper routines as static members used across the forms.
 * Lookup tables feed combo boxes as two-column DataTables whose value strings match the codes
 * stored in ScanDefault.xml next to the executable. CreateSetup writes that file with UsedSetting,
 * Default and Custom blocks; GetSettings loads one block into the static properties, and the
 * UpdateSetup methods rewrite it. Path helpers share DriveName, filled lazily from the Program
 * Files drive, to place scanned images and the upload folders. Version checking compares the
 * running file version with one supplied by the server and can offer a download.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.ServiceModel;
using System.Web;
using System.Windows.Forms;
using System.Xml;

namespace Zalviria.Exa.DocScan.WinApp.Services
{
  /// <summary>
  /// All state is static, so every caller shares one set of settings and one DriveName.
  /// </summary>
  public class CommonMethod
  {
    /// <summary>
    /// Built from Application.StartupPath, so it points at the executable's folder regardless of
    /// the current directory.
    /// </summary>
    static readonly string DefaultSetUpPath = Application.StartupPath + Path.DirectorySeparatorChar + "ScanDefault.xml";

    /// <summary>
    /// Drive prefix such as "C:" that roots ScannedImages and RIS; the path helpers set it only
    /// when it is empty and keep it once set.
    /// </summary>
    public static string DriveName { get; set; }
    /// <summary>
    /// Last timestamp name made by GetImagePath_FileName, without an extension.
    /// </summary>
    public static string FileName { get; set; }
    public static int Resolution { get; set; }
    public static int ScanType { get; set; }
    public static int ScanSize { get; set; }
    public static string UploadPendingPath { get; set; }
    public static bool DualScan { get; set; }
    /// <summary>
    /// Mirrors the ScanWith entry of UsedSetting; GetSettings reads it and UpdateSetup_ScanWith
    /// writes it.
    /// </summary>
    public static bool ScannedWith { get; set; }
    /// <summary>
    /// True when UsedSetting's first child reads "Default"; set only by GetSettings("LastUsed").
    /// </summary>
    public static bool LastUsed { get; set; }

    public static DataTable GetAllResolutions()
    {
      // Text and value are the same dpi string, so the value column can be parsed straight to an
      // int.
      string[] scanResText = { "50", "100", "150", "200", "250", "300" };
      DataTable table = new DataTable();
      DataColumn dtcol_text = new DataColumn("scanResText");
      DataColumn dtcol_val = new DataColumn("scanResValue");
      table.Columns.Add(dtcol_text);
      table.Columns.Add(dtcol_val);
      foreach (string res in scanResText)
      {
        DataRow row = table.NewRow();
        row["scanResText"] = res;
        row["scanResValue"] = res;
        table.Rows.Add(row);
      }
      return table;
    }

    public static string GetScanTypeName(string scanTypeVal)
    {
      string scanTypeName = string.Empty;
      // These arrays run in parallel and must keep the same order as in GetAllScanTypes. For
      // example, "0" maps to "Black And White", and an unknown value returns an empty string.
      string[] scanTypeTexts = { "Gray Scale", "Color Scan", "Black And White" };
      string[] scanTypeValues = { "1", "2", "0" };
      for (int i = 0; i < scanTypeValues.Length; i++)
      {
        if (scanTypeValues[i] == scanTypeVal)
        {
          scanTypeName = scanTypeTexts[i];
          break;
        }
      }
      return scanTypeName;
    }

    public static DataTable GetAllScanTypes()
    {
      string[] scanTypeTexts = { "Gray Scale", "Color Scan", "Black And White" };
      string[] scanTypeValues = { "1", "2", "0" };
      DataTable table = new DataTable();
      DataColumn dtcol_text = new DataColumn("scanTypeText");
      DataColumn dtcol_val = new DataColumn("scanTypeValue");
      table.Columns.Add(dtcol_text);
      table.Columns.Add(dtcol_val);
      for (int i = 0; i < scanTypeTexts.Length; i++)
      {
        DataRow row = table.NewRow();
        row["scanTypeText"] = scanTypeTexts[i];
        row["scanTypeValue"] = scanTypeValues[i];
        table.Rows.Add(row);
      }
      return table;
    }

    public static string GetPageTypeName(string pageTypeVal)
    {
      string pageTypeName = string.Empty;
      string[] pageTypeTexts = { 
        "A4 (8.27*11.69 inches)", "B5 (7.17*10.12 inches)", "US Letter (8.5*11 inches)", "US Legal (8.5*14 inches)",
        "A5 (5.83*8.27 inches)", "B6 (4.92*6.93 inches)", "A6 (4.13*5.83 inches)", "C5 (6.38*9.02 inches)", "C6 (4.49*6.38 inches)"};
      // The codes are not consecutive: "7" maps to B6 and "13" to A6. Any other string, including
      // null, returns an empty name.
      string[] pageTypeValues = { "1", "2", "3", "4", "5", "7", "13", "15", "16" };
      for (int i = 0; i < pageTypeValues.Length; i++)
      {
        if (pageTypeValues[i] == pageTypeVal)
        {
          pageTypeName = pageTypeTexts[i];
          break;
        }
      }
      return pageTypeName;
    }

    public static DataTable GetAllPageTypes()
    {
      string[] pageTypeTexts = { 
        "A4 (8.27*11.69 inches)", "B5 (7.17*10.12 inches)", "US Letter (8.5*11 inches)", "US Legal (8.5*14 inches)",
        "A5 (5.83*8.27 inches)", "B6 (4.92*6.93 inches)", "A6 (4.13*5.83 inches)", "C5 (6.38*9.02 inches)", "C6 (4.49*6.38 inches)"};
      string[] pageTypeValues = { "1", "2", "3", "4", "5", "7", "13", "15", "16" };
      DataTable table = new DataTable();
      DataColumn dtcol_text = new DataColumn("pagesizeText");
      DataColumn dtcol_val = new DataColumn("pagesizeValue");
      table.Columns.Add(dtcol_text);
      table.Columns.Add(dtcol_val);
      for (int i = 0; i < pageTypeTexts.Length; i++)
      {
        DataRow row = table.NewRow();
        row["pagesizeText"] = pageTypeTexts[i];
        row["pagesizeValue"] = pageTypeValues[i];
        table.Rows.Add(row);
      }
      return table;
    }

    /// <summary>
    /// Loads one settings block into the static properties and returns true, or returns false
    /// without touching them when the file is absent. Pass "Default", "Custom" or "LastUsed";
    /// "LastUsed" resolves to whichever block UsedSetting names.
    /// </summary>
    public static bool GetSettings(string settingType)
    {
      //string settingType = "Custom" or "Default" or "LastUsed"
      //if settingType == LastUsed then it represents the last used config setting whether it was set to "Custom" or "Default"
      if (System.IO.File.Exists(DefaultSetUpPath))
      {
        XmlDocument doc = new XmlDocument();
        doc.Load(DefaultSetUpPath);
        string elementTypeToQuery;
        if (settingType == "LastUsed")
        {
          // With no UsedSetting element, the null-conditional makes the comparison false, so
          // LastUsed becomes false and the Custom block is read.
          LastUsed = doc.GetElementsByTagName("UsedSetting").Item(0)?.ChildNodes[0].InnerText == "Default";
          elementTypeToQuery = LastUsed ? "Default" : "Custom";
        }
        else
        {
          elementTypeToQuery = settingType;
        }

        // Only the first element with this tag is read. Unknown child names are ignored, and a
        // value missing from the block leaves its property at the previous value.
        XmlNodeList nodeList = doc.GetElementsByTagName(elementTypeToQuery)[0].ChildNodes;
        foreach (XmlNode xn in nodeList)
        {
          switch (xn.LocalName)
          {
            case "Resolution":
              // Values must parse as 16-bit integers; " 200 " trims to 200.
              Resolution = Convert.ToInt16(xn.InnerText.Trim());
              break;
            case "ScanType":
              ScanType = Convert.ToInt16(xn.InnerText.Trim());
              break;
            case "ScanSize":
              ScanSize = Convert.ToInt16(xn.InnerText.Trim());
              break;
            case "DualScan":
              // Any non-zero number turns dual scan on, so "2" counts as true just like "1".
              DualScan = Convert.ToInt16(xn.InnerText.Trim()) != 0;
              break;
          }
        }
        // Relies on ScanWith being the second child of UsedSetting, the order CreateSetup writes.
        // Convert.ToBoolean accepts both "true" and "True", so values written by CreateSetup and
        // by UpdateSetup_ScanWith both parse.
        ScannedWith = Convert.ToBoolean(doc.GetElementsByTagName("UsedSetting")[0].ChildNodes[1].InnerText);
        return true;
      }
      return false;
    }

    /// <summary>
    /// Writes ScanDefault.xml only if it does not exist yet, so saved settings are never
    /// overwritten. Read through the lookup tables, the Default block means 100 dpi Gray Scale on
    /// A4 and the Custom block means 200 dpi Color Scan on A4, both without dual scan.
    /// </summary>
    public static void CreateSetup()
    {
      string res = "100", sType = "1", sSize = "1", dScan = "0", scanWith = "true";
      if (!System.IO.File.Exists(DefaultSetUpPath))
      {
        XmlTextWriter textWriter = new XmlTextWriter(DefaultSetUpPath, System.Text.Encoding.UTF8);
        textWriter.Formatting = Formatting.Indented;
        textWriter.WriteStartDocument();
        textWriter.WriteStartElement("ScannerSettings");
        //... User last used setting info           
        textWriter.WriteStartElement("UsedSetting");
        // Child order matters: LastUsed comes first and ScanWith second, because the readers index
        // ChildNodes[0] and [1].
        textWriter.WriteElementString("LastUsed", "Default");
        textWriter.WriteElementString("ScanWith", scanWith);
        textWriter.WriteEndElement();

        //... Default setting
        textWriter.WriteStartElement("Default");
        textWriter.WriteElementString("Resolution", res);
        textWriter.WriteElementString("ScanType", sType);
        textWriter.WriteElementString("ScanSize", sSize);
        textWriter.WriteElementString("DualScan", dScan);
        textWriter.WriteEndElement();

        //... Custom setting
        textWriter.WriteStartElement("Custom");
        textWriter.WriteElementString("Resolution", "200");
        textWriter.WriteElementString("ScanType", "2");
        textWriter.WriteElementString("ScanSize", "1");
        textWriter.WriteElementString("DualScan", "0");
        textWriter.WriteEndElement();
        
        textWriter.WriteEndElement();
        
        textWriter.WriteEndDocument();
        textWriter.Flush();
        textWriter.Close();
      }
    }

    /// <summary>
    /// Overwrites every element named settingType, then records settingType as the last used block,
    /// so a later GetSettings("LastUsed") loads it. Does nothing if the file is missing, and stores
    /// the values as given without checking them.
    /// </summary>
    public static void UpdateSetup(string res, string scanTypes, string scanSizes, string dualScan, string settingType)
    {
      //string settingType = "Custom" or "Default"
      if (System.IO.File.Exists(DefaultSetUpPath))
      {
        XmlDocument doc = new XmlDocument();
        doc.Load(DefaultSetUpPath);
        foreach (XmlNode xNode in doc.GetElementsByTagName(settingType))
        {
          XmlNodeList nodeList = xNode.ChildNodes;
          foreach (XmlNode xn in nodeList)
          {
            switch (xn.LocalName)
            {
              case "Resolution":
                xn.InnerText = res;
                break;
              case "ScanType":
                xn.InnerText = scanTypes;
                break;
              case "ScanSize":
                xn.InnerText = scanSizes;
                break;
              case "DualScan":
                xn.InnerText = dualScan;
                break;
            }
          }
        }
        // Writing "Custom" here makes LastUsed read false next time, since only "Default" counts
        // as true.
        doc.GetElementsByTagName("UsedSetting")[0].ChildNodes[0].InnerText = settingType;
        doc.Save(DefaultSetUpPath);
      }
    }

    public static void UpdateSetup_ScanWith(bool scanWith)
    {
      if (System.IO.File.Exists(DefaultSetUpPath))
      {
        XmlDocument doc = new XmlDocument();
        doc.Load(DefaultSetUpPath);
        // Convert.ToString writes "True" or "False". The static property changes only after the
        // save, keeping memory in step with the file.
        doc.GetElementsByTagName("UsedSetting")[0].ChildNodes[1].InnerText = Convert.ToString(scanWith);
        doc.Save(DefaultSetUpPath);
        ScannedWith = scanWith;
      }
    }

    /// <summary>
    /// Changes which block GetSettings("LastUsed") loads, without touching the stored values.
    /// </summary>
    public static void UpdateSetup_LastUsed(string settingType)
    {
      if (System.IO.File.Exists(DefaultSetUpPath))
      {
        XmlDocument doc = new XmlDocument();
        doc.Load(DefaultSetUpPath);
        doc.GetElementsByTagName("UsedSetting")[0].ChildNodes[0].InnerText = settingType;
        doc.Save(DefaultSetUpPath);
      }
    }


    /// <summary>
    /// Builds the full path for a new scan image. As side effects it creates the day's folder under
    /// the drive's ScannedImages, patient and docLevel folders, and it sets FileName.
    /// </summary>
    public static string GetImagePath_FileName(string patientID, int scanType, string docLevel)
    {
      string imagePath = string.Empty;
      string fileExt = string.Empty;
      try
      {
        // Black and white prefers PNG and falls back to BMP. Other types prefer JPEG, then PNG,
        // then GIF, depending on which formats eztwain reports as available.
        if (scanType == 0) //Black and White
        {
          fileExt = eztwain.IsPngAvailable() ? ".png" : ".bmp";
        }
        else
        {
          if (eztwain.IsJpegAvailable())
          {
            fileExt = ".jpg";
          }
          else if (eztwain.IsPngAvailable())
          {
            fileExt = ".png";
          }
          else
          {
            fileExt = ".gif";
          }
        }
        // The first segment of the Program Files path is its drive, so "C:\Program Files" splits
        // to "C:".
        string[] path = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles).Split('\\');
        if (string.IsNullOrEmpty(DriveName))
          DriveName = path[0];
        // ToShortDateString follows the current culture, and each slash becomes a dash so the date
        // forms a single folder name.
        imagePath = DriveName + Path.DirectorySeparatorChar + "ScannedImages" + Path.DirectorySeparatorChar + patientID + Path.DirectorySeparatorChar + docLevel + Path.DirectorySeparatorChar + DateTime.Today.ToShortDateString().Replace('/', '-');
        if (!System.IO.Directory.Exists(imagePath))
          System.IO.Directory.CreateDirectory(imagePath);

        // Millisecond timestamp of 17 digits, so two scans get different names unless they are
        // taken within the same millisecond.
        FileName = DateTime.Now.ToString("ddMMyyyyHHmmssfff", System.Globalization.CultureInfo.InvariantCulture);
      }
      catch
      {
        // On any failure the path is still returned, built from whatever imagePath and FileName
        // hold at that point.
        MessageBox.Show("Failed to create or Access Directory !.\nUnauthorized Access or Disk Full", "Directory", MessageBoxButtons.OK, MessageBoxIcon.Information);
      }
      return imagePath + Path.DirectorySeparatorChar + FileName + fileExt;
    }

    public static void SetUploadServerIPXML(string ip)
    {
      string filePath = "upload.xml";
      string[] path = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles).Split('\\');
      if (string.IsNullOrEmpty(DriveName))
        DriveName = path[0];
      string fullPath = DriveName + Path.DirectorySeparatorChar + "RIS" + Path.DirectorySeparatorChar + filePath;
      UploadPendingPath = DriveName + Path.DirectorySeparatorChar + "RIS" + Path.DirectorySeparatorChar + "Pending";
      if (!System.IO.Directory.Exists(DriveName + Path.DirectorySeparatorChar + "RIS" + Path.DirectorySeparatorChar + "Pending" + Path.DirectorySeparatorChar + "Preview"))
      {
        // CreateDirectory also creates RIS and Pending if they are missing.
        System.IO.Directory.CreateDirectory(DriveName + Path.DirectorySeparatorChar + "RIS" + Path.DirectorySeparatorChar + "Pending" + Path.DirectorySeparatorChar + "Preview");
      }
      if (!System.IO.File.Exists(fullPath))
      {
        //Create file and set default server IP
        XmlTextWriter textWriter = new XmlTextWriter(fullPath, System.Text.Encoding.UTF8);
        textWriter.Formatting = Formatting.Indented;
        textWriter.WriteStartDocument();
        textWriter.WriteStartElement("UploadSettings");
        textWriter.WriteStartElement("DBServer");
        // Encoded here and decoded by WebServiceURL, so the two must change together.
        textWriter.WriteElementString("IP", HttpUtility.UrlEncode(ip)); //Encoded
        textWriter.WriteEndElement();
        textWriter.WriteEndElement();
        textWriter.WriteEndDocument();
        textWriter.Flush();
        textWriter.Close();
      }
      else
      {
        XmlDocument doc = new XmlDocument();
        doc.Load(fullPath);
        // Updates every IP child under any DBServer element; if none exists, the file is saved
        // unchanged.
        foreach (XmlNode xNode in doc.GetElementsByTagName("DBServer"))
        {
          XmlNodeList nodeList = xNode.ChildNodes;
          foreach (XmlNode xn in nodeList)
          {
            if (xn.LocalName == "IP")
              xn.InnerText = HttpUtility.UrlEncode(ip); //Encoded
          }
        }
        doc.Save(fullPath);
      }
    }

    /// <summary>
    /// Deletes the patient's whole image tree, covering all document levels and dates, and ignores
    /// any error.
    /// </summary>
    public static void DeleteMainFolder(string patientID)
    {
      try
      {
        string[] path = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles).Split('\\');
        if (string.IsNullOrEmpty(DriveName))
          DriveName = path[0];
        string folderPath = DriveName + Path.DirectorySeparatorChar + "ScannedImages" + Path.DirectorySeparatorChar + patientID;
        if (System.IO.Directory.Exists(folderPath))
          System.IO.Directory.Delete(folderPath, true);
      }
      catch { }
    }

    public static Image SetImage(string resourcePath)
    {
      try
      {
        var assembly = Assembly.GetExecutingAssembly();
        // The name must be the full manifest resource name. A missing resource returns null, and
        // so does any load error.
        var imgStream = assembly.GetManifestResourceStream(resourcePath);
        if (imgStream != null)
        {
          imgStream.Position = 0;
          return Image.FromStream(imgStream);
        }
        return null;
      }
      catch
      {
        return null;
      }
    }

    /// <summary>
    /// Builds the web service endpoint address from a URL-encoded address
    /// </summary>
    /// <returns>returns the web service endpoint address</returns>
    public static EndpointAddress WebServiceURL(string ip)
    {
      // Reverses the encoding that SetUploadServerIPXML applies, so "%3a" becomes ":".
      ip = HttpUtility.UrlDecode(ip); //Decode URL
      return new EndpointAddress(ip);
    }

    /// <summary>
    /// Offers the installer under /web_tools on the given server root. Returns silently when the
    /// combined string is not an absolute http or https URI.
    /// </summary>
    private static void ShowUpdateDialog(string serverRootUrl)
    {
      string updateUrl = serverRootUrl + "/web_tools/exa_docscan_setup.msi";

      if (!Uri.IsWellFormedUriString(updateUrl, UriKind.Absolute))
        return;

      Uri updateUri;
      if (!Uri.TryCreate(updateUrl, UriKind.Absolute, out updateUri))
        return;

      if ((updateUri.Scheme == Uri.UriSchemeHttp || updateUri.Scheme == Uri.UriSchemeHttps))
      {
        // Process.Start hands the URL to the shell's default handler.
        if (MessageBox.Show("There is a new version on the server. Would you like to download it now?", "Question", MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
          System.Diagnostics.Process.Start(updateUrl);
      }
    }

    private static Version NormalizeVersion(Version value)
    {
      if (value.Major >= 0 && value.Minor >= 0 && value.Build >= 0 && value.Revision >= 0)
        return value;
      return new Version(Math.Max(0, value.Major), Math.Max(0, value.Minor), Math.Max(0, value.Build),
        Math.Max(0, value.Revision));
    }

    /// <summary>
    /// Prompts for an update only when the server version is strictly newer than this executable's
    /// file version. An empty or "Not Found" server version, or an unparseable version on either
    /// side, skips the check.
    /// </summary>
    public static void CheckNewVersion(string serverRootUrl, string availableAppVersion)
    {
      string localFileVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;

      Version serverVersion, localVersion;
      if (!string.IsNullOrEmpty(availableAppVersion) && availableAppVersion != "Not Found" &&
          Version.TryParse(availableAppVersion, out serverVersion) && Version.TryParse(localFileVersion, out localVersion))
      {
        serverVersion = NormalizeVersion(serverVersion);
        localVersion = NormalizeVersion(localVersion);

        // The server version is newer
        if (localVersion < serverVersion)
        {
          ShowUpdateDialog(serverRootUrl);
        }
      }
    }
  }
}
