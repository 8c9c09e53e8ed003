/*
 * Unity singleton that drives the metrics client. Awake creates the GUID, DataExchange and
 * MetricsCrypto. Start may run the key exchange, then fetches the client config, falling back to
 * the copy cached in PlayerPrefs on error. FixedUpdate lets DataExchange process its queue only
 * after both steps are done. The Trigger overloads turn events into queued "event" queries,
 * filtered by the metric ids in the config, and events fired before the config arrives wait in
 * earlyMetrics. Every static member goes through _instance, so Awake must have run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

using MiniJSON;

public class MetricsManagerScript : MonoBehaviour
{
	public string	URL = "http://metrics.fentera.example/metrics.php";
	public string	FacebookAppID = string.Empty;
	
	public bool		autoPromptFacebook;
	
	public int		netQueryLimiterInFrames = 60;
	public int		netQueryErrorLimiterInFrames = 1800;
	public int		maxQueueSize = 1000;
	public int		version;
	
	public string	newsletterAppId = "Metrics";
	
	public bool		useCryptoByDefault = true;
	
	/// <summary>
	/// Raised with true when the config came from the PlayerPrefs cache rather than the server.
	/// </summary>
	public static event Action<bool> ClientConfigReceivedEvent;
	
	/// <summary>
	/// Gets or sets the version.
	/// </summary>
	/// <value>The version.</value>
	public static int Version
	{
		get
		{
			return _instance.version;
		}
		set
		{
			_instance.version = value;
		}
	}
	
	public static string NewsletterAppId
	{
		get
		{
			return _instance.newsletterAppId;
		}
		set
		{
			_instance.newsletterAppId = value;
		}
	}
	
	/// <summary>
	/// Set by Awake; the static accessors throw until then.
	/// </summary>
	static MetricsManagerScript _instance;
	MetricsGUID guid;
	DataExchange dataEx;
	MetricsCrypto crypto;
	
	/// <summary>
	/// Cleared on both success and error, so a failed handshake still lets startup continue.
	/// </summary>
	bool waitingForKeys;
	
	
	static string GUID { get { return _instance.guid.ToString(); } }
	static DataExchange DataEx { get { return _instance.dataEx; } }
	static MetricsCrypto Crypto { get { return _instance.crypto; } }
	
	public static bool IsAvailable
	{
		get { return _instance != null; }
	}
	
	public void Awake()
	{
		// A second instance only logs this error and then replaces _instance.
		if(_instance != null)
			Debug.LogError("MetricsManager already exists!");
		
		_instance = this;
		DontDestroyOnLoad(gameObject);
		
		guid = new MetricsGUID();
		dataEx = new DataExchange(this);
		crypto = new MetricsCrypto(dataEx);
	}
	
	IDictionary<string, object> config = new Dictionary<string, object>();
	/// <summary>
	/// Starts true; only a successful server reply sets it false.
	/// </summary>
	bool cachedConfig = true;
	bool gotClientConfig;
	/// <summary>
	/// Metric ids allowed by the config; ParseClientConfig only ever adds to this set.
	/// </summary>
	HashSet<int> activeMetrics = new HashSet<int>();
	/// <summary>
	/// Events triggered before the config arrived; ParseClientConfig sends or drops them.
	/// </summary>
	List<Dictionary<string, string>> earlyMetrics = new List<Dictionary<string, string>>();
	
	/// <summary>
	/// Coupon code mapped to its flag value.
	/// </summary>
	Dictionary<string, int> coupons = new Dictionary<string, int>();
	
	public IEnumerator Start()
	{
		if(useCryptoByDefault)
		{
			waitingForKeys = true;
			
			crypto.ExchangeKeys
			(
				() =>
				{
					waitingForKeys = false;
					if(Debug.isDebugBuild) Debug.Log("Keys exchanged");
				},
				error =>
				{
					if(Debug.isDebugBuild) Debug.LogWarning(error);
					waitingForKeys = false;
				}
			);
			
			// Polled once per frame until one of the two callbacks clears the flag.
			while(waitingForKeys)
				yield return new WaitForEndOfFrame();
		}
		
		GetClientConfig();
		
		while(!gotClientConfig)
			yield return new WaitForEndOfFrame();
		
		// Device info and the Facebook prompt are sent only after a live config, never a cached
		// one.
		if(!cachedConfig)
		{
			SendDeviceInfos();
			if(autoPromptFacebook)
				SendFacebookInfos();
		}
	}
	
	public void FixedUpdate()
	{
		// The queue stays frozen until the keys and the config are both settled.
		if(waitingForKeys || !gotClientConfig)
			return;
		
		DataEx.Update();
	}
	
	public static void Enable()
	{
		if(_instance != null) _instance.enabled = true;
	}
	
	public static void Disable()
	{
		if(_instance != null) _instance.enabled = false;
	}
	
	
	void GetClientConfig()
	{
		var getClientConfigData = new Dictionary<string, string>();
		getClientConfigData.Add("action", "clientConfig");
		getClientConfigData.Add("device", GUID);
		getClientConfigData.Add("group", 1.ToString());
		
		DataEx.SendData<Dictionary<string, object>>
		(
			getClientConfigData,
			response =>
			{
				cachedConfig = false;
				ParseClientConfig(response);
			},
			error =>
			{
				// Replays the last saved config; missing or unreadable JSON becomes an empty
				// dictionary, which still sets gotClientConfig so Start can continue.
				cachedConfig = true;
				var cachedConfigJson = PlayerPrefs.GetString("ClientConfig", string.Empty);
				var dict = Json.Deserialize(cachedConfigJson) as Dictionary<string, object>;
				ParseClientConfig(dict ?? new Dictionary<string, object>());
			}
		);
	}
	
	void ParseClientConfig(Dictionary<string, object> data)
	{
		if(data == null)
			return;
		
		config = new Dictionary<string, object>();
		foreach(var entry in data)
			this.config[entry.Key] = entry.Value;
		
		if(this.config.ContainsKey("metrics"))
		{
			var metrics = this.config["metrics"] as List<object>;
			if(metrics != null)
			{
				foreach(var metric in metrics)
					activeMetrics.Add((int)(long)metric);
			}
		}
		foreach(var early in earlyMetrics)
			if(activeMetrics.Contains(int.Parse(early["event"]))) DataEx.SendQueueableData(early);
		earlyMetrics.Clear();
		
		// The plain "coupons" list is used only when "couponFlags" is absent, and each code in it
		// gets flag 0.
		if(config.ContainsKey("coupons") && !config.ContainsKey("couponFlags"))
		{
			var newCoupons = config["coupons"] as List<object>;
			if(newCoupons != null)
			{
				foreach(string coupon in newCoupons)
					coupons[coupon] = 0;
			}
		}
		
		if(config.ContainsKey("couponFlags"))
		{
			var newCoupons = config["couponFlags"] as Dictionary<string, object>;
			if(newCoupons != null)
			{
				foreach(var kvp in newCoupons)
				{
					int val;
					// Flags that are not integers are skipped.
					if(int.TryParse(kvp.Value.ToString(), out val))
						coupons[kvp.Key] = val;
				}
			}
		}
		
		gotClientConfig = true;
		
		// Saved for the next start that fails to reach the server, including a cached config being
		// saved again.
		PlayerPrefs.SetString("ClientConfig", Json.Serialize(config));
		
		if(ClientConfigReceivedEvent != null) ClientConfigReceivedEvent(cachedConfig);
	}
	
	
	public static void Trigger(Metrics.Event metric)
	{
		Trigger(metric, 0);
	}
	
	public static void Trigger(Metrics.Event metric, int selector)
	{
		_instance.CreateMetricQuery((int)metric, string.Empty, selector);
	}
	
	public static void Trigger(Metrics.Integer metric, int val)
	{
		Trigger(metric, val, 0);
	}
	
	public static void Trigger(Metrics.Integer metric, int val, int selector)
	{
		_instance.CreateMetricQuery((int)metric, val.ToString(CultureInfo.InvariantCulture), selector);
	}
	
	public static void Trigger(Metrics.Float metric, float val)
	{
		Trigger(metric, val, 0);
	}
	
	public static void Trigger(Metrics.Float metric, float val, int selector)
	{
		_instance.CreateMetricQuery((int)metric, val.ToString(CultureInfo.InvariantCulture), selector);
	}
	
	public static void Trigger(Metrics.String metric, string val)
	{
		Trigger(metric, val, 0);
	}
	
	public static void Trigger(Metrics.String metric, string val, int selector)
	{
		_instance.CreateMetricQuery((int)metric, val, selector);
	}
	
	void CreateMetricQuery(int metric, string val, int selector)
	{
		// Before the config arrives, every metric is accepted and held back; after it, only listed
		// ids pass.
		if(gotClientConfig && !activeMetrics.Contains(metric))
			return;
		
		var dict = new Dictionary<string, string>();
		dict.Add("device", GUID);
		dict.Add("action", "event");
		dict.Add("event", metric.ToString(CultureInfo.InvariantCulture));
		dict.Add("value", val);
		dict.Add("timestamp", DateTime.Now.ToString(CultureInfo.InvariantCulture));
		dict.Add("frame", Time.frameCount.ToString(CultureInfo.InvariantCulture));
		dict.Add("selector", selector.ToString(CultureInfo.InvariantCulture));
		dict.Add("version", version.ToString(CultureInfo.InvariantCulture));
		
		// Queued directly once the config is known, otherwise held for ParseClientConfig to
		// release.
		if(gotClientConfig) DataEx.SendQueueableData(dict); else earlyMetrics.Add(dict);
	}
	
	public static void SendUserInfos(long facebookID, DateTime birthday, char gender)
	{
		var dict = new Dictionary<string, string>();
		dict.Add("device", GUID);
		dict.Add("action", "userData");
		dict.Add("facebookID", facebookID.ToString(CultureInfo.InvariantCulture));
		dict.Add("birthday", birthday.ToString(DateTimeFormatInfo.InvariantInfo.UniversalSortableDateTimePattern));
		dict.Add("gender", gender.ToString());
		
		DataEx.SendQueueableData(dict);
	}
	
	void SendFacebookInfos()
	{
		// Opens the dialog only when the config's "fb" entry is non-zero.
		if(config.ContainsKey("fb") && Convert.ToInt32(config["fb"]) != 0)
			Application.OpenURL("https://www.facebook.com/dialog/oauth?client_id=" + FacebookAppID + "&redirect_uri=" + URL + "%3Faction%3Duser%26device%3D" + guid + "&scope=user_birthday");
	}
	
	public static void RedeemCoupon(string code, Action<string, int> callback, Action<string> errorCallback)
	{
		var dict = new Dictionary<string, string>();
		dict.Add("action", "redeemCoupon");
		dict.Add("device", GUID);
		dict.Add("code", code);
		dict.Add("group", 1.ToString());
		
		DataEx.SendData<Dictionary<string, object>>
		(
			dict,
			response =>
			{
				if(!response.ContainsKey("coupon"))
				{
					if(errorCallback != null) errorCallback("Invalid coupon config info");
					return;
				}
				
				var coupon = (string)response["coupon"];
				if(!string.IsNullOrEmpty(coupon))
				{
					int couponFlags = 0;
					if(response.ContainsKey("couponFlag")) int.TryParse(response["couponFlag"].ToString(), out couponFlags);
					// The flag is 0 when "couponFlag" is absent or not an integer.
					_instance.coupons[coupon] = couponFlags;
					if(callback != null) callback(coupon, couponFlags);
				}
				else
				{
					if(errorCallback != null) errorCallback("Invalid coupon config info");
				}
			},
			errorCallback
		);
	}
	
	public static Dictionary<string, int> GetCoupons()
	{
		return _instance.coupons;
	}
	
	void SendDeviceInfos()
	{
		var dict = new Dictionary<string, string>();
		dict.Add("device", GUID);		
		dict.Add("action", "device");
		dict.Add("os", SystemInfo.operatingSystem);
		dict.Add("width", Screen.currentResolution.width.ToString(CultureInfo.InvariantCulture));
		dict.Add("height", Screen.currentResolution.height.ToString(CultureInfo.InvariantCulture));
		dict.Add("model", SystemInfo.deviceModel);
		
		DataEx.SendQueueableData(dict);
	}
	
	/// <summary>
	/// Empty arrays leave out "fields" or "constraints"; null arrays throw.
	/// </summary>
	public static void GetCustomTable(string tableName, string[] fields, string[] constraints, Action<List<object>> callback, Action<string> errorCallback)
	{
		var data = new Dictionary<string, string>();
		data.Add("action", "getCustomTable");
		data.Add("group", 1.ToString());
		data.Add("table", tableName);
		
		if(fields.Length > 0)
			data["fields"] = string.Join(",", fields);
		if(constraints.Length > 0)
			data["constraints"] = string.Join(",", constraints);
		
		DataEx.SendData<List<object>>
		(
			data,
			response =>
			{
				if(callback != null) callback(response);
			},
			errorCallback
		);
	}
    public static void RegisterNewsletter( string email )
    {
        var dict = new Dictionary<string, string>();
        dict.Add( "action", "newsletter" );
        dict.Add( "email", email );
        dict.Add("appid", NewsletterAppId);
        
        DataEx.SendQueueableData( dict );
    }
	
	/// <summary>
	/// Lets callers re-run the handshake on the singleton's MetricsCrypto.
	/// </summary>
	public static void ExchangeKeys(Action callback, Action<string> errorCallback)
	{
		Crypto.ExchangeKeys(callback, errorCallback);
	}
}
