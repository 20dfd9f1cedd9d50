// Stand-in for the analytics web service and the firmware server: a small HTTP server on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace WebServer
{
    /// <summary>
    /// POST orientdb/analytics/insert (user, game, type, value, total) appends the record as a JSON
    /// line to records.jsonl in the data folder; orientdb/analytics/show answers the stored records
    /// matching the given fields; POST test/dnx1.php (version, filename) answers where the firmware
    /// is; GET firmware/NAME serves the placeholder firmware.bin.
    /// </summary>
    public class Server
    {
        public static readonly string[] RecordFields = { "user", "game", "type", "value", "total" };
        public const int FirmwareVersion = 5;

        HttpListener listener;
        Thread thread;
        readonly object fileLock = new object();

        public int Port { get; private set; }
        public string DataDir { get; private set; }
        public string RecordsFile { get { return Path.Combine(DataDir, "records.jsonl"); } }

        /// <summary>The placeholder firmware file shipped beside the program.</summary>
        public static string FirmwareFile { get { return Path.Combine(AppContext.BaseDirectory, "firmware.bin"); } }

        public void Start(int port, string dataDir)
        {
            Port = port;
            DataDir = dataDir ?? Path.Combine(AppContext.BaseDirectory, "data");
            Directory.CreateDirectory(DataDir);
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            thread = new Thread(Loop) { IsBackground = true, Name = "WebServer" };
            thread.Start();
        }

        public void Stop()
        {
            if (listener == null) return;
            try { listener.Stop(); listener.Close(); } catch (Exception) { }
            listener = null;
        }

        void Loop()
        {
            HttpListener l = listener;
            while (l != null && l.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = l.GetContext(); }
                catch (Exception) { break; }
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath.Trim('/');
            string note;
            try
            {
                Dictionary<string, string> fields = ReadFields(ctx.Request);
                note = string.Join(" ", fields.Select(f => f.Key + "=" + f.Value));
                if (path == "orientdb/analytics/insert")
                    WriteJson(ctx, Insert(fields));
                else if (path == "orientdb/analytics/show")
                    WriteJson(ctx, Show(fields));
                else if (path == "test/dnx1.php")
                    WriteJson(ctx, Firmware(fields));
                else if (path.StartsWith("firmware/") && File.Exists(FirmwareFile))
                {
                    byte[] bytes = File.ReadAllBytes(FirmwareFile);
                    ctx.Response.ContentType = "application/octet-stream";
                    ctx.Response.ContentLength64 = bytes.Length;
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    note += " (" + bytes.Length + " bytes)";
                }
                else
                {
                    ctx.Response.StatusCode = 404;
                    WriteJson(ctx, Error("not found: /" + path));
                }
            }
            catch (Exception e)
            {
                note = e.Message;
                try { ctx.Response.StatusCode = 500; WriteJson(ctx, Error(e.Message)); } catch (Exception) { }
            }
            Console.Error.WriteLine("webserver: " + ctx.Request.HttpMethod + " /" + path + " " + note + " -> " + ctx.Response.StatusCode);
            try { ctx.Response.Close(); } catch (Exception) { }
        }

        JsonObject Insert(Dictionary<string, string> fields)
        {
            string missing = RecordFields.FirstOrDefault(f => !fields.ContainsKey(f));
            if (missing != null)
                return Error("missing field: " + missing);
            JsonObject record = new JsonObject();
            foreach (string f in RecordFields)
                record[f] = fields[f];
            record["time"] = DateTime.UtcNow.ToString("o");
            lock (fileLock)
                File.AppendAllText(RecordsFile, record.ToJsonString() + "\n");
            return new JsonObject { ["status"] = "success", ["message"] = "record inserted", ["data"] = record };
        }

        JsonObject Show(Dictionary<string, string> fields)
        {
            JsonArray found = new JsonArray();
            foreach (JsonObject record in Records())
            {
                bool match = fields.All(f => !RecordFields.Contains(f.Key) || (string)record[f.Key] == f.Value);
                if (match) found.Add(record);
            }
            return new JsonObject { ["status"] = "success", ["data"] = found };
        }

        JsonObject Firmware(Dictionary<string, string> fields)
        {
            if (!fields.TryGetValue("filename", out string name) || name == "")
                return Error("missing field: filename");
            byte[] hash = MD5.HashData(File.Exists(FirmwareFile) ? File.ReadAllBytes(FirmwareFile) : new byte[0]);
            return new JsonObject
            {
                ["response"] = "http://127.0.0.1:" + Port + "/firmware/" + Uri.EscapeDataString(name),
                ["current_version"] = FirmwareVersion,
                ["hash_code"] = BitConverter.ToInt32(hash, 0) & int.MaxValue,
                ["down_file"] = name,
            };
        }

        /// <summary>The stored records, oldest first.</summary>
        public List<JsonObject> Records()
        {
            List<JsonObject> list = new List<JsonObject>();
            lock (fileLock)
            {
                if (!File.Exists(RecordsFile)) return list;
                foreach (string line in File.ReadAllLines(RecordsFile))
                    if (line.Trim() != "") list.Add(JsonNode.Parse(line).AsObject());
            }
            return list;
        }

        static JsonObject Error(string message)
        {
            return new JsonObject { ["status"] = "error", ["message"] = message };
        }

        static void WriteJson(HttpListenerContext ctx, JsonObject json)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(json.ToJsonString());
            ctx.Response.ContentType = "application/json";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>Query string and form fields (url-encoded or multipart), keys in lower case.</summary>
        static Dictionary<string, string> ReadFields(HttpListenerRequest request)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            AddUrlEncoded(fields, request.Url.Query.TrimStart('?'));
            if (!request.HasEntityBody) return fields;
            string body;
            using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            string type = request.ContentType ?? "";
            int b = type.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (type.StartsWith("multipart/form-data") && b >= 0)
            {
                string boundary = "--" + type.Substring(b + 9).Trim('"');
                foreach (string part in body.Split(boundary))
                {
                    int end = part.IndexOf("\r\n\r\n");
                    int n = part.IndexOf("name=\"");
                    if (end < 0 || n < 0 || n > end) continue;
                    string name = part.Substring(n + 6, part.IndexOf('"', n + 6) - n - 6);
                    string value = part.Substring(end + 4);
                    if (value.EndsWith("\r\n")) value = value.Substring(0, value.Length - 2);
                    fields[name.ToLowerInvariant()] = value;
                }
            }
            else
                AddUrlEncoded(fields, body);
            return fields;
        }

        static void AddUrlEncoded(Dictionary<string, string> fields, string text)
        {
            foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                string value = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
                fields[key.ToLowerInvariant()] = value;
            }
        }
    }
}
