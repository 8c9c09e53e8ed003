// Stand-in for the Unity engine (not Unity's code): WWW and WWWForm. Requests really run, on a background
// thread: http(s) GET, or POST when a form or body is given, and file:// reads. isDone turns true when
// the answer is in; error is null on success, else the HTTP status line ("404 Not Found") or the failure's
// message. Audio and textures fetched this way are blank placeholders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public sealed class WWW : IDisposable
    {
        volatile bool done;
        byte[] result = new byte[0];
        string failure;
        public string url { get; private set; }
        public Dictionary<string, string> responseHeaders { get; private set; }

        public WWW(string url) : this(url, null, (Dictionary<string, string>)null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData) : this(url, postData, (Dictionary<string, string>)null) { }
        public WWW(string url, byte[] postData, Hashtable headers)
            : this(url, postData, headers == null ? null : headers.Keys.Cast<object>().ToDictionary(k => k.ToString(), k => headers[k].ToString())) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            responseHeaders = new Dictionary<string, string>();
            new Thread(() => Fetch(postData, headers)) { IsBackground = true }.Start();
        }

        void Fetch(byte[] post, Dictionary<string, string> headers)
        {
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) { result = File.ReadAllBytes(new Uri(url).LocalPath); return; }
                var req = (HttpWebRequest)WebRequest.Create(url);
                if (headers != null)
                    foreach (var h in headers)
                        if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) req.ContentType = h.Value;
                        else if (h.Key.Equals("User-Agent", StringComparison.OrdinalIgnoreCase)) req.UserAgent = h.Value;
                        else req.Headers[h.Key] = h.Value;
                if (post != null)
                {
                    req.Method = "POST";
                    if (req.ContentType == null) req.ContentType = "application/x-www-form-urlencoded";
                    using (var s = req.GetRequestStream()) s.Write(post, 0, post.Length);
                }
                HttpWebResponse resp;
                try { resp = (HttpWebResponse)req.GetResponse(); }
                catch (WebException e) when (e.Response is HttpWebResponse)
                {
                    resp = (HttpWebResponse)e.Response;
                    failure = (int)resp.StatusCode + " " + resp.StatusDescription;
                }
                using (resp)
                using (var ms = new MemoryStream())
                {
                    foreach (string k in resp.Headers) responseHeaders[k.ToUpperInvariant()] = resp.Headers[k];
                    resp.GetResponseStream().CopyTo(ms);
                    result = ms.ToArray();
                }
            }
            catch (Exception e) { failure = e.Message; }
            finally { done = true; }
        }

        public bool isDone { get { return done; } }
        public float progress { get { return done ? 1f : 0f; } }
        public float uploadProgress { get { return done ? 1f : 0f; } }
        public string error { get { return done ? failure : null; } }
        public byte[] bytes { get { return done ? result : new byte[0]; } }
        public string text { get { return done ? new StreamReader(new MemoryStream(result), Encoding.UTF8, true).ReadToEnd() : ""; } }
        public AudioClip audioClip { get { return GetAudioClip(true); } }
        public Texture2D texture { get { return new Texture2D(2, 2); } }
        public AudioClip GetAudioClip(bool threeD) { return new AudioClip { name = Path.GetFileNameWithoutExtension(url) }; }
        public AudioClip GetAudioClip(bool threeD, bool stream) { return GetAudioClip(threeD); }
        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType) { return GetAudioClip(threeD); }
        public static string EscapeURL(string s) { return Uri.EscapeDataString(s).Replace("%20", "+"); }
        public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s.Replace("+", " ")); }
        public void Dispose() { }
    }

    // Form fields sent URL-encoded, or as multipart/form-data once binary data is added.
    public sealed class WWWForm
    {
        readonly List<KeyValuePair<string, byte[]>> fields = new List<KeyValuePair<string, byte[]>>();
        readonly List<string[]> files = new List<string[]>();
        readonly string boundary = "----StandInBoundary" + Guid.NewGuid().ToString("N");
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, byte[]>(fieldName, Encoding.UTF8.GetBytes(value ?? ""))); files.Add(null); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            fields.Add(new KeyValuePair<string, byte[]>(fieldName, contents));
            files.Add(new[] { fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream" });
        }
        bool Multipart { get { return files.Any(f => f != null); } }
        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", Multipart ? "multipart/form-data; boundary=" + boundary : "application/x-www-form-urlencoded" } }; }
        }
        public byte[] data
        {
            get
            {
                if (!Multipart)
                    return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(Encoding.UTF8.GetString(f.Value)))));
                var ms = new MemoryStream();
                Action<string> put = s => { var b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); };
                for (int i = 0; i < fields.Count; i++)
                {
                    put("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + fields[i].Key + "\"");
                    put(files[i] == null ? "\r\n\r\n" : "; filename=\"" + files[i][0] + "\"\r\nContent-Type: " + files[i][1] + "\r\n\r\n");
                    ms.Write(fields[i].Value, 0, fields[i].Value.Length);
                    put("\r\n");
                }
                put("--" + boundary + "--\r\n");
                return ms.ToArray();
            }
        }
    }
}
