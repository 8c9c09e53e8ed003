// Stand-in for the studio's metrics server (not its code): a small working replacement written from the
// game's side of the protocol (MetricsManagerScript, MetricsCrypto, DataExchange). It listens on
// http://127.0.0.1:<port>/ (any path); each request is a form post (or a query string) of flat fields:
//   crypto=1 crypto_action=pub key      opens a session: answers SID, PKE and PKN (the server's RSA-384 public
//                                       key) and SYM (the server's 3DES IV and key, RSA-encrypted with the
//                                       client's key; key = base64 of [exponent length][exponent][modulus])
//   crypto=1 crypto_action=sym key sid  the client's 3DES IV and key, RSA-encrypted with the server's key; the
//                                       session's key and IV are the XOR of both sides'
//   crypto=1 sid data                   a query 3DES-encrypted in that session, answered the same way
//   action=clientConfig device          config.json's "clientConfig", its couponFlags joined by the coupons
//                                       this device redeemed
//   action=getCustomTable table fields  the rows of config.json's "tables"[table], with those fields
//   action=redeemCoupon code device     config.json's "coupons"[code] ({coupon, couponFlag}), else {}
//   action=event|device|userData|newsletter|redeemCoupon   kept as one JSON line in received.jsonl in the
//                                       data folder: the fields, plus "sid" when they came encrypted
// config.json is read from the data folder, else the one beside this program.
// Start: MetricsServer.exe [--port N] [--data DIR]; in-process: new MetricsServer(dir).Start(port).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class MetricsServer
{
    class Session
    {
        public readonly RSACryptoServiceProvider Rsa = new RSACryptoServiceProvider(384);
        public readonly TripleDES Des = TripleDES.Create();
        public byte[] Key, IV;
    }

    static readonly string[] Intake = { "event", "device", "userData", "newsletter", "redeemCoupon" };
    static readonly JsonSerializerSettings AsciiJson = new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.EscapeNonAscii };
    readonly Dictionary<long, Session> sessions = new Dictionary<long, Session>();
    readonly Random random = new Random();
    readonly object fileLock = new object();
    HttpListener listener;

    public string DataFolder { get; private set; }
    public string ReceivedFile { get { return Path.Combine(DataFolder, "received.jsonl"); } }
    public int Port { get; private set; }
    public string Url { get { return "http://127.0.0.1:" + Port + "/"; } }

    string ConfigFile
    {
        get
        {
            var own = Path.Combine(DataFolder, "config.json");
            return File.Exists(own) ? own : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.json");
        }
    }

    public MetricsServer(string dataFolder)
    {
        DataFolder = dataFolder;
        Directory.CreateDirectory(dataFolder);
    }

    public static void Main(string[] args)
    {
        int port = 0;
        string data = "metrics-data";
        for (int i = 0; i + 1 < args.Length; i += 2)
            if (args[i] == "--port") port = int.Parse(args[i + 1]);
            else if (args[i] == "--data") data = args[i + 1];
        var server = new MetricsServer(data).Start(port);
        Console.WriteLine("Metrics server at " + server.Url + ", data in " + Path.GetFullPath(data));
        Thread.Sleep(Timeout.Infinite);
    }

    // Listens on the port (a free one when 0) until Stop. Sessions outlive a Stop and a new Start.
    public MetricsServer Start(int port = 0)
    {
        if (port == 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        Port = port;
        var http = listener = new HttpListener();
        http.Prefixes.Add(Url);
        http.Start();
        new Thread(() => Serve(http)) { IsBackground = true }.Start();
        return this;
    }

    public void Stop()
    {
        listener.Close();
    }

    // The fields of every kept query with this action, in the order they came.
    public List<Dictionary<string, string>> Received(string action)
    {
        lock (fileLock)
            return !File.Exists(ReceivedFile) ? new List<Dictionary<string, string>>() : File.ReadAllLines(ReceivedFile)
                .Select(JsonConvert.DeserializeObject<Dictionary<string, string>>).Where(r => r["action"] == action).ToList();
    }

    void Serve(HttpListener http)
    {
        while (true)
        {
            HttpListenerContext context;
            try { context = http.GetContext(); }
            catch (Exception) { return; } // stopped
            int status = 200;
            string answer;
            try { answer = Answer(Fields(context.Request)); }
            catch (Exception e) { status = 400; answer = Json(new { error = e.Message }); }
            var bytes = Encoding.ASCII.GetBytes(answer);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }

    static Dictionary<string, string> Fields(HttpListenerRequest request)
    {
        var fields = new Dictionary<string, string>();
        var body = new StreamReader(request.InputStream).ReadToEnd();
        foreach (var pair in (request.Url.Query.TrimStart('?') + "&" + body).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
        {
            var kv = pair.Split(new[] { '=' }, 2);
            fields[Unescape(kv[0])] = kv.Length > 1 ? Unescape(kv[1]) : "";
        }
        return fields;
    }

    static string Unescape(string s)
    {
        return Uri.UnescapeDataString(s.Replace("+", " "));
    }

    static string Json(object value)
    {
        return JsonConvert.SerializeObject(value, AsciiJson);
    }

    string Answer(Dictionary<string, string> fields)
    {
        if (!fields.ContainsKey("crypto")) return Json(Handle(fields, null));
        string step;
        fields.TryGetValue("crypto_action", out step);
        if (step == "pub") return Json(Open(Convert.FromBase64String(fields["key"])));
        var session = sessions[long.Parse(fields["sid"])];
        if (step == "sym")
        {
            var theirs = session.Rsa.DecryptValue(Convert.FromBase64String(fields["key"]));
            session.IV = Xor(session.Des.IV, theirs, 2, theirs[0]);
            session.Key = Xor(session.Des.Key, theirs, 2 + theirs[0], theirs[1]);
            return Json(new { ok = true });
        }
        var query = JsonConvert.DeserializeObject<Dictionary<string, string>>(Encoding.ASCII.GetString(Crypt(session, Convert.FromBase64String(fields["data"]), false)));
        var answer = Encoding.ASCII.GetBytes(Json(Handle(query, fields["sid"])));
        return Json(new { crypto = true, data = Convert.ToBase64String(Crypt(session, answer, true)) });
    }

    object Open(byte[] clientKey)
    {
        var client = new RSACryptoServiceProvider();
        var modulus = clientKey.Skip(1 + clientKey[0]).ToArray();
        client.ImportParameters(new RSAParameters { Exponent = clientKey.Skip(1).Take(clientKey[0]).ToArray(), Modulus = modulus });
        var session = new Session();
        long sid = random.Next(1, int.MaxValue);
        sessions[sid] = session;
        // [ivLen][keyLen][iv][key], zero-padded to the client's key size
        var mine = new byte[modulus.Length];
        mine[0] = (byte)session.Des.IV.Length;
        mine[1] = (byte)session.Des.Key.Length;
        session.Des.IV.CopyTo(mine, 2);
        session.Des.Key.CopyTo(mine, 2 + session.Des.IV.Length);
        var key = session.Rsa.ExportParameters(false);
        return new { SID = sid.ToString(), PKE = Convert.ToBase64String(key.Exponent), PKN = Convert.ToBase64String(key.Modulus), SYM = Convert.ToBase64String(client.EncryptValue(mine)) };
    }

    static byte[] Xor(byte[] mine, byte[] theirs, int offset, int length)
    {
        return Enumerable.Range(0, length).Select(i => (byte)(mine[i] ^ theirs[offset + i])).ToArray();
    }

    static byte[] Crypt(Session session, byte[] input, bool encrypt)
    {
        var des = TripleDES.Create(); // CBC, PKCS7
        var transform = encrypt ? des.CreateEncryptor(session.Key, session.IV) : des.CreateDecryptor(session.Key, session.IV);
        return transform.TransformFinalBlock(input, 0, input.Length);
    }

    object Handle(Dictionary<string, string> query, string sid)
    {
        var config = JObject.Parse(File.ReadAllText(ConfigFile));
        var action = query["action"];
        if (action == "clientConfig")
        {
            var answer = (JObject)config["clientConfig"];
            var flags = answer["couponFlags"] as JObject ?? new JObject();
            foreach (var redeemed in Received("redeemCoupon").Where(r => r["device"] == query["device"]))
            {
                var coupon = config["coupons"][redeemed["code"]];
                if (coupon != null) flags[(string)coupon["coupon"]] = coupon["couponFlag"];
            }
            answer["couponFlags"] = flags;
            return answer;
        }
        if (action == "getCustomTable")
        {
            var rows = config["tables"][query["table"]] as JArray ?? new JArray();
            string fields;
            if (!query.TryGetValue("fields", out fields)) return rows;
            return rows.Select(row => new JObject(((JObject)row).Properties().Where(p => fields.Split(',').Contains(p.Name))));
        }
        if (!Intake.Contains(action)) throw new ArgumentException("unknown action " + action);
        var record = new Dictionary<string, string>(query);
        if (sid != null) record["sid"] = sid;
        lock (fileLock) File.AppendAllText(ReceivedFile, Json(record) + "\n");
        if (action == "redeemCoupon") return config["coupons"][query["code"]] ?? new JObject();
        return new { ok = true };
    }
}
