// Stand-in for the imaging server's document API, the calls that src/Api/DocumentsController.cs
// makes. Sessions, CSRF values, document types and the data folder come from appsettings.json
// (section DocumentServer). Records live in memory and are written to <data>/documents.json after
// each change; uploaded files are saved under <data>/<documentId>/<uploadpath>/<imgName>.
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;

// Each request passes the middleware, which answers 403 unless both the CSRF-Token header and the
// _csrf cookie equal the configured values, and then logs the request with its status. Most
// /api/documents routes also answer 401 when the session query value is not one of the configured
// sessions. A new record's id is one more than the highest id held, and an upload is refused when
// its patient_id or MD5 does not match.
var builder = WebApplication.CreateBuilder(args);
var app = builder.Build();
var settings = app.Configuration.GetSection("DocumentServer");
var sessions = settings.GetSection("Sessions").Get<string[]>() ?? [];
var csrfToken = settings["CsrfToken"];
var csrfCookie = settings["CsrfCookie"];
var dataFolder = Path.GetFullPath(settings["DataFolder"] ?? "data", app.Environment.ContentRootPath);
Directory.CreateDirectory(dataFolder);
var records = new Dictionary<long, JsonObject>();
var heartbeats = 0;
// Requests are handled one at a time, so the records need no other locking.
var gate = new SemaphoreSlim(1);

bool KnownSession(HttpRequest request) => sessions.Contains((string?)request.Query["session"]);

void Save()
{
    var all = new JsonArray(records.Values.Select(r => (JsonNode)r.DeepClone()).ToArray());
    File.WriteAllText(Path.Combine(dataFolder, "documents.json"), all.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
}

// Form values become booleans or numbers where they read as such; the note is JSON of its own.
JsonNode? ToJson(string name, string value)
{
    if (name == "patientDocumentNote")
        return JsonNode.Parse(value);
    if (bool.TryParse(value, out var flag))
        return flag;
    if (long.TryParse(value, out var number))
        return number;
    return value;
}

app.Use(async (context, next) =>
{
    if (context.Request.Headers["CSRF-Token"] != csrfToken || context.Request.Cookies["_csrf"] != csrfCookie)
        context.Response.StatusCode = StatusCodes.Status403Forbidden;
    else
    {
        await gate.WaitAsync();
        try { await next(context); }
        finally { gate.Release(); }
    }
    Console.WriteLine("{0} {1} {2}{3} -> {4}", DateTime.Now.ToString("HH:mm:ss"), context.Request.Method, context.Request.Path, context.Request.QueryString, context.Response.StatusCode);
});

app.MapGet("/api/documents/checkSessionValid", (HttpRequest request) =>
    Results.Json(new { Valid = sessions.Contains((string?)request.Query["sessionID"]) ? "true" : "false" }));

app.MapGet("/api/documents/documenttype", (HttpRequest request) =>
{
    if (!KnownSession(request))
        return Results.Unauthorized();
    var types = settings.GetSection("DocumentTypes:" + request.Query["company_id"]).Get<string[]>() ?? [];
    return Results.Json(new[] { new { document_types = types } });
});

app.MapGet("/session_heartbeat", () =>
{
    Console.WriteLine("heartbeat #{0}", ++heartbeats);
    return Results.Ok();
});

app.MapPost("/api/documents/documents", async (HttpRequest request) =>
{
    if (!KnownSession(request))
        return Results.Unauthorized();
    var form = await request.ReadFormAsync();
    long id = records.Count == 0 ? 1 : records.Keys.Max() + 1;
    var record = new JsonObject { ["id"] = id };
    foreach (var field in form)
        record[field.Key] = ToJson(field.Key, field.Value.ToString());
    records[id] = record;
    Save();
    return Results.Json(new { documentId = id.ToString(), result = true });
});

app.MapPost("/api/documents/uploaddocument", async (HttpRequest request) =>
{
    if (!KnownSession(request))
        return Results.Unauthorized();
    var form = await request.ReadFormAsync();
    var file = form.Files["pathName"];
    if (file == null || !long.TryParse(form["documentId"], out var id) || !records.TryGetValue(id, out var record)
        || record["patient_id"]?.ToString() != form["patient_id"].ToString())
        return Results.Json(new { result = false });
    using var content = new MemoryStream();
    await file.CopyToAsync(content);
    var md5 = Convert.ToHexString(MD5.HashData(content.ToArray())).ToLowerInvariant();
    if (md5 != form["md5_hash"].ToString())
        return Results.Json(new { result = false });
    var folder = Path.Combine(dataFolder, id.ToString(), Path.GetFileName(form["uploadpath"].ToString()));
    Directory.CreateDirectory(folder);
    File.WriteAllBytes(Path.Combine(folder, Path.GetFileName(form["imgName"].ToString())), content.ToArray());
    return Results.Json(new { result = true });
});

app.MapPut("/api/documents/documents", async (HttpRequest request) =>
{
    if (!KnownSession(request))
        return Results.Unauthorized();
    var form = await request.ReadFormAsync();
    if (!long.TryParse(form["id"], out var id) || !records.TryGetValue(id, out var record))
        return Results.Json(new { result = false });
    record["has_completed"] = ToJson("has_completed", form["has_completed"].ToString());
    record["documents_uploaded"] = ToJson("documents_uploaded", form["documents_uploaded"].ToString());
    Save();
    return Results.Json(new { result = true });
});

app.Run();
