/*
 * Starts the scanner application as a single-instance Windows Forms app and picks its main window
 * from a launch URI. The framework calls OnInitialize, then OnStartup, then OnCreateMainForm.
 * OnStartup parses the first command-line argument into InputArgs and stores it in _args, which
 * OnCreateMainForm then reads, so no form can be created until startup has succeeded. Either
 * startup hook that fails shows a message box, logs a fatal entry and returns false, which ends
 * the run before any form appears. A second launch only shows a warning inside the instance that
 * is already running.
 */
using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.VisualBasic.ApplicationServices;
using NLog;
using Zalviria.Exa.DocScan.WinApp.ScanUI;
using Zalviria.Exa.DocScan.WinApp.Services;

namespace Zalviria.Exa.DocScan.WinApp
{
  public static class Program
  {
    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    [STAThread]
    public static void Main(string[] args)
    {
      // Run drives the whole lifecycle below, and Main returns only once the application exits or
      // a startup hook refuses to continue.
      var app = new ProgramApplicationBase();
      app.Run(args);
    }
  }

  public class ProgramApplicationBase : WindowsFormsApplicationBase
  {
    private static readonly Logger logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Filled only in OnStartup and null until then; OnCreateMainForm depends on it being set.
    /// </summary>
    private InputArgs _args;

    public ProgramApplicationBase()
    {
      this.EnableVisualStyles = true;
      // With single instance on, a second launch is forwarded to the running process, which
      // receives OnStartupNextInstance instead of starting again.
      this.IsSingleInstance = true;
    }

    protected override void OnCreateMainForm()
    {
      // Both preview methods open ViewImage and the other methods open QuickScan. OnStartup has
      // already rejected any other value, so the else branch only sees Quick or Quick_DICOM. Both
      // forms take the same sixteen arguments in the same order.
      if (_args.scanMethod == "Preview" || _args.scanMethod == "Preview_DICOM")
      {
        this.MainForm = new ViewImage(_args.patID, _args.patName, _args.offID, _args.schID, _args.uploadIP, _args.scanByID, _args.scanByName, _args.dbServerIP, _args.target, _args.studyID, _args.scanMethod, _args.docLevel, _args.sessionID, _args.availableAppVersion, _args.csrfToken, _args.csrfCookie);
      }
      else
      {
        this.MainForm = new QuickScan(_args.patID, _args.patName, _args.offID, _args.schID, _args.uploadIP, _args.scanByID, _args.scanByName, _args.dbServerIP, _args.target, _args.studyID, _args.scanMethod, _args.docLevel, _args.sessionID, _args.availableAppVersion, _args.csrfToken, _args.csrfCookie);
      }
    }

    protected override bool OnInitialize(ReadOnlyCollection<string> commandLineArgs)
    {
      logger.Info("--- Starting document scan ---");
      // Adds a certificate check for the whole process that accepts a server certificate only when
      // validation reported no policy errors.
      System.Net.ServicePointManager.ServerCertificateValidationCallback += (o, certificate, chain, errors) => errors == System.Net.Security.SslPolicyErrors.None;
      // OnStartup reads CommandLine[0] without checking the count, so an empty command line has to
      // be stopped here.
      if (commandLineArgs.Count == 0)
      {
        MessageBox.Show("Missing command line argument", "Document Scan", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        logger.Fatal("Missing command line argument!");
        return false;
      }
      logger.Debug("Setting current directory to: \"{0}\"", Application.StartupPath);
      // Makes relative file paths resolve against the executable's folder rather than the
      // directory the launcher used.
      System.IO.Directory.SetCurrentDirectory(Application.StartupPath);
      return base.OnInitialize(commandLineArgs);
    }

    protected override bool OnStartup(StartupEventArgs eventArgs)
    {
      // Init EZTwain
      try
      {
        logger.Info("Initializing EZtwain DLLs...");
        eztwain.ApplicationLicense("LICENSE_NAME_PLACEHOLDER", 0); // licence name and key placeholders
      }
      catch (Exception exp)
      {
        MessageBox.Show("Required assembly not found. Application is closing now." + exp.Message + " - " + exp.StackTrace, "Document Scan", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        logger.Fatal(exp, "Unable to initialize eztwain DLLs!");
        return false;
      }

      // Check for command line arg
      Uri uri;
      // The first argument must be an absolute URI, and its query string carries every scan
      // parameter.
      if (!Uri.TryCreate(eventArgs.CommandLine[0], UriKind.Absolute, out uri))
      {
        MessageBox.Show("Unable to get parameters. Application is closing now.", "Document Scan Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        logger.Fatal("Unable to get parameters! Exiting...");
        return false;
      }
      logger.Debug("Parsing args[0]: \"{0}\"", eventArgs.CommandLine[0]);
      _args = new InputArgs(uri);
      logger.Info("Scan Method: {0}, Doc Level: {1}, Study ID: {2}, Order ID: {3}, Patient ID: {4}, Patient Name: {5}", _args.scanMethod, _args.docLevel, _args.studyID, _args.schID, _args.patID, _args.patName);

      // Check scan method
      if (_args.scanMethod != "Preview" && _args.scanMethod != "Preview_DICOM" && _args.scanMethod != "Quick" && _args.scanMethod != "Quick_DICOM")
      {
        MessageBox.Show("Invalid scan method", "Document Scan", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        logger.Fatal("Invalid scan method!");
        return false;
      }

      // Reached only with one of the four recognised scan methods, which OnCreateMainForm relies
      // on.
      return base.OnStartup(eventArgs);
    }

    protected override void OnStartupNextInstance(StartupNextInstanceEventArgs eventArgs)
    {
      // Runs in the first instance, and the second launch's arguments are not used, so the running
      // scan keeps its patient and settings.
      MessageBox.Show("Document Scan is already running.\nPlease finish the current scan and close the window to open another scan.", "Document Scan Already Running", MessageBoxButtons.OK, MessageBoxIcon.Warning);
      base.OnStartupNextInstance(eventArgs);
    }

    protected override bool OnUnhandledException(Microsoft.VisualBasic.ApplicationServices.UnhandledExceptionEventArgs e)
    {
      // The message and stack trace are shown and logged before the base handling runs.
      MessageBox.Show("Error while scanning!\nMessage: " + e.Exception.Message + "\nStack Trace:" + e.Exception.StackTrace, "Document Scan", MessageBoxButtons.OK, MessageBoxIcon.Hand);
      logger.Fatal(e.Exception, "Error during scanning operation!");
      return base.OnUnhandledException(e);
    }

    /// <summary>
    /// Read-only view of the launch URI's query, keyed by numeric strings; integer fields fall back
    /// to 0 and text fields to an empty string when missing.
    /// </summary>
    private class InputArgs
    {
      public long patID { get; }
      public long offID { get; }
      public long schID { get; }
      public long scanByID { get; }
      public long studyID { get; }
      public long docLevel { get; }

      public string patName { get; }
      public string uploadIP { get; }
      public string scanByName { get; }
      public string scanMethod { get; }
      public string dbServerIP { get; }
      public string target { get; }
      public string sessionID { get; }
      public string availableAppVersion { get; }
      public string csrfToken { get; }
      public string csrfCookie { get; }

      public InputArgs(Uri uri)
      {
        String query = uri.Query;

        // Decrypt query string parameters
        if (!query.StartsWith("?1="))
        {
          // A query that does not begin with "?1=" is treated as encrypted: the leading "?" is
          // dropped, the rest goes to Encryption.DecryptString as Base64, and the result is parsed
          // as a plain query.
          query = Encryption.DecryptString(query.Substring(1), "ENCRYPTION_KEY_PLACEHOLDER");
        }

        var args = System.Web.HttpUtility.ParseQueryString(query);

        Int64 temp;
        // TryParse leaves missing or non-numeric values at 0, so "?1=abc" gives patID 0.
        patID = Int64.TryParse(args["1"], out temp) ? temp : 0;
        patName = args["2"] ?? String.Empty;
        offID = Int64.TryParse(args["3"], out temp) ? temp : 0;
        schID = Int64.TryParse(args["4"], out temp) ? temp : 0;
        uploadIP = args["5"] ?? String.Empty;
        scanByID = Int64.TryParse(args["6"], out temp) ? temp : 0;
        scanByName = args["7"] ?? String.Empty;
        scanMethod = args["8"] ?? String.Empty;
        dbServerIP = args["9"] ?? String.Empty;
        target = args["10"] ?? String.Empty;
        studyID = Int64.TryParse(args["11"], out temp) ? temp : 0;
        // When key 12 is missing or not a number, docLevel is derived: a patient with no order
        // gives 0, and anything else gives 1. For patID 42 and schID 0 it is 0; for patID 42 and
        // schID 7, or for patID 0, it is 1.
        docLevel = Int64.TryParse(args["12"], out temp) ? temp : patID != 0 && schID == 0 ? 0 : 1;
        sessionID = args["15"] ?? String.Empty;
        csrfToken = args["16"] ?? String.Empty;
        csrfCookie= args["17"] ?? String.Empty;
        availableAppVersion = args["18"] ?? String.Empty;
      }
    }
  }
}
