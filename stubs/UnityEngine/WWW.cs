// Stand-in for the Unity engine (not Unity's code): WWW and WWWForm. Requests really run, on a background
// thread: http(s) GET, or POST when a form or body is given, and file:// reads. isDone turns true when
// the answer is in; error is null on success, else the HTTP status line ("404 Not Found") or the failure's
// message. Audio fetched this way is a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// GetAudioClip ignores threeD here; Unity's own method uses it to choose whether the clip is
    /// 2D or 3D.
    /// </summary>
    public sealed class WWW
    {
        volatile bool done;
        byte[] result = new byte[0];
        string failure;
        public string url { get; private set; }

        public WWW(string url) : this(url, null, (Dictionary<string, string>)null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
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
                    resp.GetResponseStream().CopyTo(ms);
                    result = ms.ToArray();
                }
            }
            catch (Exception e) { failure = e.Message; }
            finally { done = true; }
        }

        public bool isDone { get { return done; } }
        public string error { get { return done ? failure : null; } }
        public string text { get { return done ? new StreamReader(new MemoryStream(result), Encoding.UTF8, true).ReadToEnd() : ""; } }
        public AudioClip GetAudioClip(bool threeD) { return new AudioClip { name = Path.GetFileNameWithoutExtension(url) }; }
        public static string EscapeURL(string s) { return Uri.EscapeDataString(s).Replace("%20", "+"); }
    }

    // Form fields, sent URL-encoded.
    public sealed class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }
        public byte[] data
        {
            get { return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value)))); }
        }
    }
}
