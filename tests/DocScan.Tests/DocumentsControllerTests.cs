/*
 * Drives DocumentsController against the document server fixture and checks what the server
 * stores: session checks, a company's document types, a new record's fields, refused uploads with
 * a wrong MD5 or patient id, the final count update, and log lines that hide the session and CSRF
 * values. Records are read back through server.LastRecord, so each test looks at the record it
 * just made.
 */
using System;
using System.IO;
using System.Linq;
using NLog;
using NLog.Config;
using NLog.Targets;
using Xunit;
using Zalviria.Exa.DocScan.WinApp.Api;

namespace Zalviria.Exa.DocScan.Tests
{
    /// <summary>
    /// Sharing the "server" collection with ScanJobTests keeps xUnit from running these tests in
    /// parallel with those, so LastRecord is the running test's record.
    /// </summary>
    [Collection("server")]
    public class DocumentsControllerTests
    {
        private readonly DocumentServer server;
        /// <summary>
        /// Without these values the stub server's middleware answers every request with 403.
        /// </summary>
        private readonly DocumentsController controller = new DocumentsController { csrfToken = DocumentServer.Token, csrfCookie = DocumentServer.Cookie };

        public DocumentsControllerTests(DocumentServer server)
        {
            this.server = server;
        }

        private long CreateRecord(string docLevel)
        {
            // The note holds a quote and a CRLF, so the test below shows that the controller
            // escapes it into JSON that the server parses and gives back unchanged under "note".
            return controller.UploadDocuments(42, 1, 3, docLevel, "Referral", "line \"one\"\r\ntwo", "", "", 7, "tech", 1, "", server.Target, 5, "Quick", false, DocumentServer.Session);
        }

        [Fact]
        public void Session_IsAcceptedOnlyWhenTheServerKnowsIt()
        {
            Assert.True(controller.checkSessionValid(server.Target, DocumentServer.Session));
            Assert.False(controller.checkSessionValid(server.Target, "unknown-session"));
        }

        [Fact]
        public void DocumentTypes_AreThoseOfTheCompany()
        {
            Assert.Equal(new[] { "Referral~7", "Insurance Card~8", "Consent Form~9" }, controller.GetDocumentTypes(server.Target, 1, DocumentServer.Session));
            Assert.Empty(controller.GetDocumentTypes(server.Target, 2, DocumentServer.Session));
            Assert.ThrowsAny<Exception>(() => controller.GetDocumentTypes(server.Target, 1, "unknown-session"));
        }

        [Fact]
        public void Record_TakesItsLevelFromTheLevelName_AndTheNoteAsJson()
        {
            CreateRecord("OrderLevel");
            var record = server.LastRecord();
            Assert.Equal(2, record["doc_level"]);
            Assert.Equal(false, record["has_completed"]);
            Assert.Equal("line \"one\"\r\ntwo", ((System.Collections.Generic.Dictionary<string, object>)record["patientDocumentNote"])["note"]);

            // A level name the controller does not know is sent as -1 rather than refused.
            CreateRecord("NoSuchLevel");
            Assert.Equal(-1, server.LastRecord()["doc_level"]);
        }

        [Fact]
        public void Upload_WithAWrongMd5_IsRefused_AndTheRecordStaysOpen()
        {
            long id = CreateRecord("PatientLevel");
            string file = Path.Combine(Scratch.NewFolder(), "page.jpg");
            File.WriteAllBytes(file, new byte[] { 1, 2, 3 });

            Assert.False(controller.MoveDocumentstoServer(file, id + "_1.jpg", "", server.Target, 42, id, "0123456789abcdef0123456789abcdef", DocumentServer.Session));
            // The hash is right but the patient is 43 where the record holds 42, so the server
            // still refuses; the accepted call below uses this same hash.
            Assert.False(controller.MoveDocumentstoServer(file, id + "_1.jpg", "", server.Target, 43, id, "5289df737df57326fcdd22597afb1fac", DocumentServer.Session));
            Assert.False(File.Exists(Path.Combine(server.DataFolder, id.ToString(), id + "_1.jpg")));
            Assert.Equal(false, server.LastRecord()["has_completed"]);
            Assert.Equal(0, server.LastRecord()["documents_uploaded"]);

            Assert.True(controller.MoveDocumentstoServer(file, id + "_1.jpg", "", server.Target, 42, id, "5289df737df57326fcdd22597afb1fac", DocumentServer.Session));
            Assert.True(controller.UpdatePatientDocumentsCount(id, 1, server.Target, DocumentServer.Session));
            // No record has this id, so the server answers result false.
            Assert.False(controller.UpdatePatientDocumentsCount(id + 1000, 1, server.Target, DocumentServer.Session));
            Assert.Equal(true, server.LastRecord()["has_completed"]);
        }

        [Fact]
        public void LogLines_MaskTheSessionAndCsrfValues()
        {
            var memory = new MemoryTarget { Layout = "${message}" };
            // The previous NLog configuration is put back in the finally block so that the memory
            // target does not capture logging from other tests.
            var previous = LogManager.Configuration;
            var config = new LoggingConfiguration();
            config.AddRuleForAllLevels(memory);
            LogManager.Configuration = config;
            try
            {
                controller.checkSessionValid(server.Target, DocumentServer.Session);
                CreateRecord("PatientLevel");
            }
            finally
            {
                LogManager.Configuration = previous;
            }

            Assert.Contains(memory.Logs, line => line.StartsWith("Checking session") && line.Contains("session=***"));
            Assert.Contains(memory.Logs, line => line.StartsWith("Request :") && line.Contains("***"));
            Assert.DoesNotContain(memory.Logs, line => line.Contains(DocumentServer.Session) || line.Contains(DocumentServer.Token) || line.Contains(DocumentServer.Cookie));
        }
    }
}
