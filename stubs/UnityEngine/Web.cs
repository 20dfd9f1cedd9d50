// Stand-in for the Unity engine: WWW and WWWForm over System.Net.Http (real requests on a background task).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public byte[] data => new FormUrlEncodedContent(fields).ReadAsByteArrayAsync().Result;
    }

    public sealed class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
        static readonly List<Task> inflight = new List<Task>();

        volatile bool done;
        volatile float _progress;
        long _downloaded;
        byte[] _bytes = new byte[0];
        string _error;

        public WWW(string url) : this(url, (WWWForm)null) { }
        public WWW(string url, WWWForm form)
        {
            // Hosts found in EngineHost.HostMap are rewritten to a local plain-HTTP address before
            // the request is made, and url reports the rewritten address; Unity's WWW requests the
            // host it is given.
            this.url = MapHost(url);
            var req = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, this.url);
            if (form != null) req.Content = new FormUrlEncodedContent(form.fields);
            var task = Task.Run(() => Run(req));
            lock (inflight) inflight.Add(task);
        }

        public string url { get; }
        public bool isDone => done;
        public float progress => done ? 1f : _progress;
        public int bytesDownloaded => (int)System.Threading.Interlocked.Read(ref _downloaded);
        public byte[] bytes => done ? _bytes : new byte[0];
        public string text => done ? Encoding.UTF8.GetString(_bytes) : "";
        public string error => done ? _error : null;
        public void Dispose() { }

        async Task Run(HttpRequestMessage req)
        {
            try
            {
                using var resp = await client.SendAsync(req, HttpCompletionOption.ResponseHeadersRead);
                long? length = resp.Content.Headers.ContentLength;
                using var stream = await resp.Content.ReadAsStreamAsync();
                var ms = new MemoryStream();
                var buf = new byte[16384];
                int n;
                while ((n = await stream.ReadAsync(buf, 0, buf.Length)) > 0)
                {
                    ms.Write(buf, 0, n);
                    System.Threading.Interlocked.Exchange(ref _downloaded, ms.Length);
                    if (length > 0) _progress = Math.Min(1f, (float)ms.Length / length.Value);
                }
                _bytes = ms.ToArray();
                if (!resp.IsSuccessStatusCode) _error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
            }
            catch (Exception e)
            {
                _error = e.InnerException?.Message ?? e.Message;
            }
            finally
            {
                _progress = 1f;
                done = true;
            }
        }

        // scheme://host[:port] -> http://127.0.0.1:PORT when host is a key of EngineHost.HostMap (the stand-ins here speak plain HTTP).
        static string MapHost(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri)) return url;
            string target = EngineHost.HostMap?.FirstOrDefault(kv => string.Equals(kv.Key, uri.Host, StringComparison.OrdinalIgnoreCase)).Value;
            if (target == null) return url;
            int start = url.IndexOf("://", StringComparison.Ordinal) + 3;
            int end = url.IndexOfAny(new[] { '/', '?', '#' }, start);
            if (end < 0) end = url.Length;
            return "http://" + target + url.Substring(end);
        }

        // While requests are in flight, a frame waits (up to its length in real time) for one to finish.
        internal static void PaceFrame()
        {
            Task[] tasks;
            lock (inflight)
            {
                inflight.RemoveAll(t => t.IsCompleted);
                tasks = inflight.ToArray();
            }
            if (tasks.Length > 0) Task.WaitAny(tasks, (int)Math.Ceiling(EngineHost.FrameLength * 1000));
        }
    }
}
