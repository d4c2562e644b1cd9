/*
 * Checks how launch URIs become parameters and how startup reacts to them. The private InputArgs
 * type is built by reflection from a docscan URI, and plain and encrypted queries must give the
 * same property values. OnStartup must refuse missing, non-URI or unsupported-method arguments
 * with one message box each. A last test checks that only a newer server version prompts for a
 * download.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using Microsoft.VisualBasic.ApplicationServices;
using Xunit;
using Zalviria.Exa.DocScan.WinApp;
using Zalviria.Exa.DocScan.WinApp.Services;

namespace Zalviria.Exa.DocScan.Tests
{
    public class LaunchTests
    {
        /// <summary>
        /// Keys are numbers and values are percent-encoded; the test below shows keys 2, 8, 10 and
        /// 18 landing in patName, scanMethod, target and availableAppVersion after decoding.
        /// </summary>
        private const string Query = "1=42&2=Jane%20Doe&3=1&4=0&5=upload%20host&6=7&7=tech&8=Quick&9=db&10=http%3A%2F%2F127.0.0.1%3A5080&11=9&15=s1&16=t1&17=c1&18=2.0";

        private static object Parse(string uri)
        {
            Type inputArgs = typeof(ProgramApplicationBase).GetNestedType("InputArgs", BindingFlags.NonPublic);
            return inputArgs.GetConstructor(new[] { typeof(Uri) }).Invoke(new object[] { new Uri(uri) });
        }

        private static string Describe(object args)
        {
            // Properties are sorted by name so that two instances compare as one string, whatever
            // order reflection gives.
            return string.Join(";", args.GetType().GetProperties().OrderBy(p => p.Name).Select(p => p.Name + "=" + p.GetValue(args)));
        }

        [Fact]
        public void PlainAndEncryptedQueries_GiveTheSameParameters()
        {
            object plain = Parse("docscan://scan?" + Query);
            object encrypted = Parse("docscan://scan?" + Encryption.EncryptString(Query, "ENCRYPTION_KEY_PLACEHOLDER"));

            Assert.Equal(Describe(plain), Describe(encrypted));
            Assert.Contains("patName=Jane Doe", Describe(plain));
            Assert.Contains("scanMethod=Quick", Describe(plain));
            Assert.Contains("target=http://127.0.0.1:5080", Describe(plain));
            Assert.Contains("availableAppVersion=2.0", Describe(plain));
        }

        [Fact]
        public void DocumentLevel_DefaultsFromPatientAndOrder()
        {
            // Traced from the asserts: 4=0 gives level 0, a non-zero 4 gives 1, and adding 12
            // gives 2.
            Assert.Contains("docLevel=0", Describe(Parse("docscan://scan?1=42&4=0")));
            Assert.Contains("docLevel=1", Describe(Parse("docscan://scan?1=42&4=5")));
            Assert.Contains("docLevel=2", Describe(Parse("docscan://scan?1=42&4=5&12=2")));
        }

        [Fact]
        public void Launch_RefusesMissingOrBadArguments()
        {
            var app = new ProgramApplicationBase();
            Func<string, bool> start = arg => (bool)Ui.Call(app, "OnStartup", new StartupEventArgs(new ReadOnlyCollection<string>(new[] { arg })));
            // Each flag starts opposite to the value asserted, so a passing test proves that the
            // call assigned it.
            bool initialized = true, notUri = true, badMethod = true, quick = false;

            Ui.Run(() =>
            {
                var texts = Ui.ClosingMessageBoxes(() =>
                {
                    initialized = (bool)Ui.Call(app, "OnInitialize", new ReadOnlyCollection<string>(new string[0]));
                    notUri = start("not a uri");
                    badMethod = start("docscan://scan?1=42&8=Batch");
                    quick = start("docscan://scan?1=42&8=Quick");
                });
                // The Quick launch shows no box; only the three failing calls produce one, in call
                // order.
                Assert.Equal(3, texts.Count);
                Assert.Equal("Missing command line argument", texts[0]);
                Assert.StartsWith("Unable to get parameters", texts[1]);
                Assert.Equal("Invalid scan method", texts[2]);
            });
            Assert.False(initialized);
            Assert.False(notUri);
            Assert.False(badMethod);
            Assert.True(quick);
        }

        [Fact]
        public void NewerServerVersion_OffersTheDownload()
        {
            Ui.Run(() =>
            {
                var texts = Ui.ClosingMessageBoxes(() =>
                {
                    CommonMethod.CheckNewVersion("http://127.0.0.1:9", "0.0.0.1");
                    CommonMethod.CheckNewVersion("http://127.0.0.1:9", "Not Found");
                    CommonMethod.CheckNewVersion("http://127.0.0.1:9", "999.0");
                });
                Assert.Equal(new[] { "There is a new version on the server. Would you like to download it now?" }, texts);
            });
        }
    }
}
