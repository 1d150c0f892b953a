// Stand-in for the app's back end: an HTTP service on 127.0.0.1 answering the endpoints the app calls, from
// catalog.json and the templates beside it. Billing keeps every invoice unpaid; POST /Test/MarkPaid.php
// (invoiceId) exists for tests only and marks one paid.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

/// <summary>
/// Serves one request at a time from a single loop. Handle collapses repeated slashes in the path
/// and sends .php requests with their form-decoded body to Api, where a thrown Fail becomes an
/// error answer. Other paths give a template folder zipped on the fly, a PNG file or a plain
/// payment page. Api requires version on every call except MarkPaid, and userId on every call
/// except MarkPaid and CheckUser; CheckUser gives each new device the next id from 1001. Users and
/// invoices live only in memory, so they are lost when the process restarts, and any unmatched
/// request ends as a 404 JSON error.
/// </summary>
class Server {
    class Fail : Exception { public readonly string Code; public Fail(string code, string msg) : base(msg) { Code = code; } }
    const int Price = 150000, Days = 30;
    static readonly string Dir = AppContext.BaseDirectory;
    static JsonNode catalog;
    static readonly Dictionary<string, string> users = new();
    static readonly List<(string user, JsonObject invoice)> invoices = new();

    static void Main(string[] args) {
        string Arg(string name, string value) { int i = Array.IndexOf(args, name); return i >= 0 ? args[i + 1] : value; }
        catalog = JsonNode.Parse(File.ReadAllText(Arg("--catalog", Dir + "catalog.json")));
        string port = Arg("--port", "8080");
        var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        Console.WriteLine($"listening http://127.0.0.1:{port}");
        while (true) {
            var c = listener.GetContext();
            try { Handle(c); } catch (Exception e) { Console.Error.WriteLine(e.Message); }
            try { c.Response.Close(); } catch { }
        }
    }

    static void Handle(HttpListenerContext c) {
        // The app joins its root and the path, so "//x" comes as well as "/x".
        string path = "/" + string.Join('/', c.Request.RawUrl.Split('?')[0].Split('/', StringSplitOptions.RemoveEmptyEntries));
        string host = "http://" + c.Request.Headers["Host"], type = "application/json";
        byte[] body = null;
        if (path.EndsWith(".php")) {
            var form = new Dictionary<string, string>();
            foreach (var pair in new StreamReader(c.Request.InputStream).ReadToEnd().Split('&', StringSplitOptions.RemoveEmptyEntries)) {
                var kv = pair.Split('=', 2);
                form.TryAdd(Decode(kv[0]), kv.Length > 1 ? Decode(kv[1]) : "");
            }
            JsonObject answer;
            try { answer = Api(path, form, host); }
            catch (Fail f) { answer = new JsonObject { ["status"] = "error", ["error"] = new JsonObject { ["code"] = f.Code, ["msg"] = f.Message } }; }
            if (answer != null) body = Encoding.UTF8.GetBytes(answer.ToJsonString());
        } else {
            string file = Path.GetFullPath(Dir + Uri.UnescapeDataString(path).TrimStart('/'));
            if (!file.StartsWith(Dir)) file = Dir;
            if (path.StartsWith("/Templates/") && path.EndsWith(".zip") && Directory.Exists(file[..^4])) {
                var zip = new MemoryStream();
                ZipFile.CreateFromDirectory(file[..^4], zip);
                (body, type) = (zip.ToArray(), "application/zip");
            } else if (path.EndsWith(".png") && File.Exists(file)) {
                (body, type) = (File.ReadAllBytes(file), "image/png");
            } else if (path.StartsWith("/Pay/")) {
                (body, type) = (Encoding.UTF8.GetBytes($"Invoice {path[5..]}: payment page of the billing stand-in.\n"), "text/plain");
            }
        }
        if (body == null) {
            c.Response.StatusCode = 404;
            body = Encoding.UTF8.GetBytes("{\"status\":\"error\",\"error\":{\"code\":\"SRV-404\",\"msg\":\"not found\"}}");
        }
        c.Response.ContentType = type;
        c.Response.ContentLength64 = body.Length;
        c.Response.OutputStream.Write(body);
    }

    static string Decode(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));

    static JsonObject Api(string path, Dictionary<string, string> form, string host) {
        string F(string key) => form.TryGetValue(key, out var v) && v.Length > 0 ? v : throw new Fail("SRV-01", "missing " + key);
        if (path == "/Test/MarkPaid.php") {
            Invoice(F("invoiceId"), null)["status"] = "paid";
            return Ok();
        }
        F("version");
        if (path == "/Main/Managers/UserManager/CheckUser.php") {
            F("platform");
            if (!users.TryGetValue(F("device"), out var id)) users[F("device")] = id = (1001 + users.Count).ToString();
            return Ok("userId", id);
        }
        string user = F("userId");
        switch (path) {
            case "/Components/Home/HomeData.php":
                var rows = catalog["rows"].AsArray().Select(r => {
                    var row = r.DeepClone();
                    row["items"] = Items((string)r["categoryId"], 0, (int)catalog["rowSize"], host);
                    return row;
                });
                var slides = catalog["slideshows"].AsArray().Select(s => Absolute(s, host));
                return Ok("home", new JsonObject { ["slideshows"] = new JsonArray(slides.ToArray()), ["rows"] = new JsonArray(rows.ToArray()) });
            case "/Components/MorePlugins/MoreData.php":
                int index = int.TryParse(F("index"), out var i) && i >= 0 ? i : throw new Fail("SRV-02", "bad index");
                return Ok("morePlugins", Items(F("categoryId"), index, (int)catalog["pageSize"], host));
            case "/Main/Managers/UserManager/SubscribePrice.php":
                return Ok("price", Price);
            case "/Main/Managers/UserManager/CheckSubscribe.php":
                return Ok("days", invoices.Any(v => v.user == user && Paid(v.invoice)) ? Days : 0);
            case "/Main/Managers/PaymentManager/NewInvoice.php":
                string method = F("method");
                if (method != "CASH" && method != "CREDIT") throw new Fail("PAY-01", "unknown method " + method);
                var invoice = new JsonObject { ["id"] = (invoices.Count + 1).ToString(), ["amount"] = Price, ["num"] = (100001 + invoices.Count).ToString(),
                    ["status"] = "unpaid", ["description"] = $"Appche subscription, {Days} days", ["method"] = method };
                invoices.Add((user, invoice));
                return Ok("invoice", invoice.DeepClone());
            case "/Main/Managers/PaymentManager/PayInvoice.php":
                var toPay = Invoice(F("invoiceId"), user);
                if ((string)toPay["method"] == "CASH") return Ok("link", host + "/Pay/" + toPay["id"]);
                return Paid(toPay) ? Ok() : throw new Fail("PAY-03", "the invoice is not paid");
            case "/Main/Managers/PaymentManager/CheckPayment.php":
                return Paid(Invoice(F("invoiceId"), user)) ? Ok() : throw new Fail("PAY-03", "the invoice is not paid");
        }
        return null;
    }

    static JsonObject Ok(string key = null, JsonNode value = null) {
        var answer = new JsonObject { ["status"] = "success" };
        if (key != null) answer[key] = value;
        return answer;
    }

    static bool Paid(JsonObject invoice) => (string)invoice["status"] == "paid";

    static JsonObject Invoice(string id, string user) =>
        invoices.FirstOrDefault(v => (string)v.invoice["id"] == id && (user == null || v.user == user)).invoice ?? throw new Fail("PAY-02", "no invoice " + id);

    // One page of a category's items from index on; an unknown category (DOWNLOAD included) has none.
    static JsonArray Items(string categoryId, int index, int count, string host) =>
        new JsonArray((catalog["categories"][categoryId]?.AsArray() ?? new JsonArray()).Skip(index).Take(count).Select(v => Absolute(v, host)).ToArray());

    // The catalog's own URLs are paths on this server; the answer makes them whole from the request's Host.
    static JsonNode Absolute(JsonNode node, string host) {
        var copy = node.DeepClone().AsObject();
        foreach (var key in new[] { "pic", "thumb", "shot", "download" })
            if (copy[key] is JsonValue v && ((string)v).StartsWith("/")) copy[key] = host + (string)v;
        return copy;
    }
}
