using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using Xunit;
using Zalviria.Exa.DocScan.WinApp.Services;

// The program keeps its settings and the scanner's state in statics, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zalviria.Exa.DocScan.Tests
{
    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<DocumentServer>
    {
    }

    /// <summary>
    /// Runs the document server stand-in (stubs/DocumentServer, built with the solution) on a free
    /// loopback port with its own data folder.
    /// </summary>
    public sealed class DocumentServer : IDisposable
    {
        // The values in the stand-in's appsettings.json.
        public const string Session = "session-1";
        public const string Token = "csrf-token-1";
        public const string Cookie = "csrf-cookie-1";

        private readonly Process process;
        private readonly StringBuilder output = new StringBuilder();

        public string Target { get; }
        public string DataFolder { get; } = Scratch.NewFolder();

        public DocumentServer()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Target = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string bin = Path.Combine(Scratch.RepoRoot, "stubs", "DocumentServer", "bin", "Debug", "net10.0");
            process = Process.Start(new ProcessStartInfo("dotnet", "DocumentServer.dll --urls " + Target + " --DocumentServer:DataFolder=" + DataFolder)
            {
                WorkingDirectory = bin,
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            for (int i = 0; i < 300 && !Output.Contains("Now listening"); i++)
                Thread.Sleep(100);
            Assert.Contains("Now listening", Output);
        }

        public string Output
        {
            get { lock (output) return output.ToString(); }
        }

        /// <summary>
        /// How often text appears in what the stand-in printed, waiting a little for at least
        /// atLeast, since its lines arrive after the answers.
        /// </summary>
        public int Printed(string text, int atLeast = 0)
        {
            int count = 0;
            for (int i = 0; i < 50 && (count = Regex.Matches(Output, Regex.Escape(text)).Count) < atLeast; i++)
                Thread.Sleep(100);
            return count;
        }

        public object[] Records()
        {
            string file = Path.Combine(DataFolder, "documents.json");
            return File.Exists(file) ? (object[])new JavaScriptSerializer().DeserializeObject(File.ReadAllText(file)) : new object[0];
        }

        public Dictionary<string, object> LastRecord()
        {
            return (Dictionary<string, object>)Records().Last();
        }

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
        }
    }

    public static class Scratch
    {
        public static string RepoRoot
        {
            get
            {
                var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (!File.Exists(Path.Combine(dir.FullName, "DocScan.sln")))
                    dir = dir.Parent;
                return dir.FullName;
            }
        }

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "docscan-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// A fresh drive for the program's folders and no ScanDefault.xml beside it.
        /// </summary>
        public static void ResetProgramFolders()
        {
            CommonMethod.DriveName = NewFolder();
            CommonMethod.UploadPendingPath = null;
            File.Delete(Path.Combine(Application.StartupPath, "ScanDefault.xml"));
        }

        /// <summary>
        /// Points the scanner stand-in at a folder of pages, each written or blank as given.
        /// </summary>
        public static void LoadScanner(params bool[] written)
        {
            string folder = NewFolder();
            for (int i = 0; i < written.Length; i++)
            {
                using (var page = new Bitmap(120, 160))
                {
                    using (var g = Graphics.FromImage(page))
                    {
                        g.Clear(Color.White);
                        if (written[i])
                            g.FillRectangle(Brushes.Black, 10, 10 + 10 * i, 100, 40);
                    }
                    page.Save(Path.Combine(folder, "page" + (i + 1) + ".png"), ImageFormat.Png);
                }
            }
            Environment.SetEnvironmentVariable("SCANNER_PAGES", folder);
        }
    }

    public static class Ui
    {
        /// <summary>
        /// Runs a window's work on a thread of its own, so Application.Exit from the program ends
        /// only that thread's message loop; a window that can't be closed fails the test.
        /// </summary>
        public static void Run(Action action)
        {
            Exception error = null;
            var thread = new Thread(() =>
            {
                try { action(); }
                catch (Exception e) { error = e; }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            Assert.True(thread.Join(TimeSpan.FromMinutes(1)), "A window did not close.");
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>
        /// Runs action and closes every message box it opens, returning their texts.
        /// </summary>
        public static List<string> ClosingMessageBoxes(Action action)
        {
            var texts = new List<string>();
            using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                    {
                        texts.Add(Field<string>(box, "msgbox_text"));
                        box.Close();
                    }
                };
                timer.Start();
                action();
            }
            return texts;
        }

        public static object Call(object target, string method, params object[] args)
        {
            try
            {
                return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        /// <summary>
        /// Raises a designer-wired handler such as btnScan_Click on its form.
        /// </summary>
        public static void Click(object form, string handler)
        {
            Call(form, handler, form, EventArgs.Empty);
        }

        public static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
        }
    }
}
