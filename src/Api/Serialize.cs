/*
 * Plain classes that JavaScriptSerializer and RestSharp fill from the server's JSON replies, with
 * property names matching the JSON keys.
 */
namespace Zalviria.Exa.DocScan.WinApp.Api
{
    using System;
    using System.Collections.Generic;

    public class SerializeClass
    {
        public String documentId { get; set; }
        public bool result { get; set; }
    }

    public class SerializeValue
    {
        public String Valid { get; set; }
        public bool result { get; set; }
        public string token { get; set; }
    }

    public class DocumentType
    {
        public List<string> document_types { get; set; }
    }
}
