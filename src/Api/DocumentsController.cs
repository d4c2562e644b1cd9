/*
 * Wraps the document-scan REST API. Each method creates a new RestClient for the given target URL
 * and attaches the CSRF header and cookie from the two public fields. It then logs the request URL
 * with secrets masked, runs the request synchronously and reads the JSON reply. Callers set
 * csrfToken and csrfCookie before any call, because every request sends them. UploadDocuments
 * creates a document record and returns its ID, MoveDocumentstoServer sends files with that ID,
 * and UpdatePatientDocumentsCount marks the record completed with its count. checkSessionValid,
 * GetDocumentTypes and Heartbeat are standalone GET calls.
 */
namespace Zalviria.Exa.DocScan.WinApp.Api
{
    using NLog;
    using RestSharp;
    using System;
    using System.Collections.Generic;
    using System.Web.Script.Serialization;

    public class DocumentsController
    {
        /// <summary>
        /// Sent as the CSRF-Token header on every request and masked in logs by Redact unless it is
        /// null or empty.
        /// </summary>
        public string csrfToken;
        /// <summary>
        /// Sent as the _csrf cookie on every request and masked in logs by Redact in the same way.
        /// </summary>
        public string csrfCookie;
        /// <summary>
        /// Sends the session ID under both the session and sessionID query parameters. Returns true
        /// only when the reply's Valid string is exactly "1", "True" or "true", so "TRUE" or "0"
        /// give false.
        /// </summary>
        public bool checkSessionValid(string target, string sessionID)
        {
            RestClient client = new RestClient(target);
            RestRequest request = new RestRequest(Method.GET);
            request.AddHeader("CSRF-Token" ,csrfToken);
            request.AddCookie("_csrf", csrfCookie);
            request.Resource = "/api/documents/checkSessionValid";
            request.AddParameter("session", sessionID);
            request.AddParameter("sessionID",sessionID);
            // Built only for logging. BuildUri includes the GET query string, so the URL carries
            // the session ID and must pass through Redact.
            var fullUrl = String.Format("{0} {1}", request.Method, client.BuildUri(request));

            logger.Debug("Checking session, URL: \"{0}\"", Redact(fullUrl, sessionID));

            var response = client.Execute(request);
            var valid = new JavaScriptSerializer().Deserialize<SerializeValue>(response.Content).Valid;

            return valid.Equals("1") || valid.Equals("True") || valid.Equals("true");
        }
        /// <summary>
        /// Expects the reply to deserialize as a JSON array and returns the document_types list of
        /// its first element only.
        /// </summary>
        public List<string> GetDocumentTypes(string target, long company_id, string sessionID)
        {
            RestClient client = new RestClient(target);
            RestRequest request = new RestRequest(Method.GET);
            request.AddHeader("CSRF-Token", csrfToken);
            request.AddCookie("_csrf", csrfCookie);
            request.Resource = "/api/documents/documenttype";
            request.AddParameter("company_id", company_id);
            request.AddParameter("session", sessionID);
            var fullUrl = String.Format("{0} {1}", request.Method, client.BuildUri(request));

            logger.Debug("Getting document types, URL: \"{0}\"", Redact(fullUrl, sessionID));

            IRestResponse<List<DocumentType>> response = client.Execute<List<DocumentType>>(request);

            return response.Data[0].document_types;
        }

        /// <summary>
        /// Sends no session parameter and discards the response, so the caller learns nothing about
        /// the outcome.
        /// </summary>
        public void Heartbeat(string target)
        {
            RestClient client = new RestClient(target);
            RestRequest request = new RestRequest(Method.GET);
            request.AddHeader("CSRF-Token", csrfToken);
            request.AddCookie("_csrf", csrfCookie);
            request.Resource = "/session_heartbeat";
            var fullUrl = String.Format("{0} {1}", request.Method, client.BuildUri(request));

            // Logged without Redact because this request has no query parameters, and the CSRF
            // values travel in a header and a cookie rather than in the URL.
            logger.Debug("Getting heartbeat, URL: \"{0}\"", fullUrl);
            client.Execute(request);
        }


        public long UploadDocuments(long PatientID, long OfficeID, long ScheduleID, string DocLevel, string docType, string Notes,
                       string SystemIP, string SystemName, long ScannedByID, string ScannedByName, int Count,
                       string DocServerIP, string target, long studyID, string scanMethod, bool needReview, string sessionID)
        {
            RestClient client = new RestClient(target);
            RestRequest request = new RestRequest(Method.POST);
            // Maps the level name to its key in DocumentLevels. For example, "OrderLevel" gives 2,
            // while an unknown or differently cased name gives -1, which is sent as doc_level
            // unchanged.
            long level_id  = GetDocumentLevelId(DocLevel);
            var currentDate = DateTime.Now;
            var curr_date = currentDate.ToString("yyyy-MM-dd");
            // The colons are escaped so they stay literal whatever the culture's time separator
            // is. zzz appends the local UTC offset, such as +05:30.
            var curr_datetime = currentDate.ToString("yyyy-MM-ddTHH\\:mm\\:sszzz");
            request.AddHeader("CSRF-Token", csrfToken);
            request.AddCookie("_csrf", csrfCookie);
            // The session goes in the resource's query string as well as in the parameter list.
            // With POST, the other parameters are sent as a form body.
            request.Resource = "/api/documents/documents?session=" + sessionID;  
            request.AddParameter("patient_id", PatientID);
            request.AddParameter("document_type", docType);
            request.AddParameter("created_dt", curr_date);
            request.AddParameter("created_dt_display", curr_date);
            request.AddParameter("created_by", ScannedByID);
            request.AddParameter("document_count", Count);
            request.AddParameter("order_id", ScheduleID);
            request.AddParameter("doc_level", level_id);
            request.AddParameter("has_deleted", false);
            request.AddParameter("document_source", "SD");
            // A new record starts with has_completed false and documents_uploaded 0, and
            // UpdatePatientDocumentsCount later sets both.
            request.AddParameter("has_completed", false);
            // The note is JSON built by hand; the serializer quotes the note and escapes its quotes,
            // backslashes, line breaks and other control characters.
            request.AddParameter("patientDocumentNote","{\"note\":" + new JavaScriptSerializer().Serialize(Notes) + ",\"createdBy\":\"" + ScannedByID.ToString() + "\",\"createddt\":\"" + curr_datetime + "\"}");
            request.AddParameter("documents_uploaded", 0);
            request.AddParameter("isfromScan", true);
            request.AddParameter("study_id", studyID);
            request.AddParameter("scan_method", scanMethod);
            request.AddParameter("isReviewDocument", needReview);
            request.AddParameter("session", sessionID);
            request.AddParameter("company_id", OfficeID);

            var fullUrl = String.Format("{0} {1}", request.Method, client.BuildUri(request));

            logger.Debug("Upload documents, Study ID: {0}, Order ID: {1}, Patient ID: {2}, URL: \"{3}\"", studyID, ScheduleID, PatientID, Redact(fullUrl, sessionID));
            // The parameters are serialized to JSON only for trace logging and are redacted
            // because they include the session ID.
            logger.Trace("Request : \"{0}\", Parameters: {1}", Redact(fullUrl, sessionID), Redact(new JavaScriptSerializer().Serialize(request.Parameters), sessionID));

            IRestResponse response = client.Execute(request);

            logger.Trace("Response: \"{0}\"", response.Content);

            // documentId arrives as a string and Convert.ToInt64 parses it; a null documentId
            // yields 0.
            var result = new JavaScriptSerializer().Deserialize<SerializeClass>(response.Content);
            return Convert.ToInt64(result.documentId);
        }




        /// <summary>
        /// Posts one local file as multipart form data under the field pathName. The file goes with
        /// the document ID returned by UploadDocuments, the upload folder, the image name and the
        /// MD5 hash. Returns the reply's result flag.
        /// </summary>
        public bool MoveDocumentstoServer(string localfileName, string imgName, string uploadFolderName, string target,
                                            long patientID, long documentId, string md5Hash, string sessionID)
        {
            RestClient client = new RestClient(target);
            RestRequest request = new RestRequest(Method.POST);
            request.AddHeader("CSRF-Token", csrfToken);
            request.AddCookie("_csrf", csrfCookie);
            request.Resource = "/api/documents/uploaddocument?session=" + sessionID;
            request.AddFile("pathName", localfileName);
            request.AddParameter("uploadpath", uploadFolderName);
            request.AddParameter("imgName", imgName);
            request.AddParameter("target", target);
            request.AddParameter("patient_id", patientID);
            request.AddParameter("documentId", documentId);
            request.AddParameter("md5_hash", md5Hash);
            request.AddParameter("session", sessionID);

            var fullUrl = String.Format("{0} {1}", request.Method, client.BuildUri(request));

            logger.Debug("Moving documents to server, Document ID: {0}, Patient ID: {1}, URL: \"{2}\"", documentId, patientID, Redact(fullUrl, sessionID));
            logger.Trace("Request : \"{0}\", Parameters: {1}", Redact(fullUrl, sessionID), Redact(new JavaScriptSerializer().Serialize(request.Parameters), sessionID));

            // execute the request
            IRestResponse response = client.Execute(request);

            logger.Trace("Response: \"{0}\"", response.Content);

            var result = new JavaScriptSerializer().Deserialize<SerializeClass>(response.Content);

            return result.result;
        }

        /// <summary>
        /// Uses PUT on the same resource that UploadDocuments posts to and identifies the record by
        /// id. It sets has_completed to true and records the uploaded count.
        /// </summary>
        public bool UpdatePatientDocumentsCount(long docID, int documentsuploaded, string target, string sessionID)
        {
            RestClient client = new RestClient(target);
            var request = new RestRequest(Method.PUT);
            request.AddHeader("CSRF-Token", csrfToken);
            request.AddCookie("_csrf", csrfCookie);
            request.Resource = "/api/documents/documents?session=" + sessionID;            
            request.AddParameter("id", docID);
            request.AddParameter("has_completed", true);
            request.AddParameter("documents_uploaded", documentsuploaded);
            request.AddParameter("session", sessionID);

            var fullUrl = String.Format("{0} {1}", request.Method, client.BuildUri(request));

            logger.Debug("Updating patient document count, Document ID: {0}, Count: {1}, URL: \"{2}\"", docID, documentsuploaded, Redact(fullUrl, sessionID));
            logger.Trace("Request : \"{0}\", Parameters: {1}", Redact(fullUrl, sessionID), Redact(new JavaScriptSerializer().Serialize(request.Parameters), sessionID));

            IRestResponse response = client.Execute(request);

            logger.Trace("Response: \"{0}\"", response.Content);

            var result = new JavaScriptSerializer().Deserialize<SerializeClass>(response.Content);

            return result.result;
        }

        /// <summary>
        /// Replaces the session ID, CSRF token and CSRF cookie with *** in the text. Null or empty
        /// secrets are skipped because String.Replace rejects an empty search string, and a null
        /// text is returned unchanged. For example, with session abc,
        /// "?session=abc&amp;sessionID=abc" becomes "?session=***&amp;sessionID=***".
        /// </summary>
        private string Redact(string text, string sessionID)
        {
            foreach (var secret in new[] { sessionID, csrfToken, csrfCookie })
            {
                if (text != null && !String.IsNullOrEmpty(secret))
                {
                    text = text.Replace(secret, "***");
                }
            }
            return text;
        }

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Maps the numeric doc_level sent to the server to its level name, and GetDocumentLevelId
        /// searches it by name.
        /// </summary>
        public static readonly IDictionary<long, string> DocumentLevels = new Dictionary<long, string>()
        {
            {   0L, "PatientLevel" },
            {   1L, "StudyLevel" },
            {   2L, "OrderLevel" },
        };

        /// <summary>
        /// Does a linear search by value using case-sensitive ordinal Equals and returns -1 when
        /// nothing matches, including for a null name.
        /// </summary>
        private static long GetDocumentLevelId(string docLevel) {
            foreach (var level in DocumentLevels)
            {
                if (level.Value.Equals(docLevel))
                {                    
                    return level.Key;
                }
            }
            return -1;
        }
    }
}
