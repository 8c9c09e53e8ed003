using System;
using System.Collections.Generic;

/// <summary>
/// Network client of the metrics SDK: sends queries to MetricsManagerScript.URL, immediately
/// (SendData) or through a queue pumped by Update (SendQueueableData), and passes each query and
/// response through the crypto hooks. Declared from its callers; no behaviour yet.
/// </summary>
public class DataExchange
{
	internal MetricsCrypto crypto;

	public event Action<IDictionary<string, string>> PreProcessQuery;
	public event Func<object, object> PostProcessQuery;

	private MetricsManagerScript mOwner;

	public DataExchange(MetricsManagerScript owner)
	{
		mOwner = owner;
	}

	public void SendData<T>(Dictionary<string, string> data, Action<T> onSuccess, Action<string> onError)
	{
	}

	public void SendQueueableData(Dictionary<string, string> data)
	{
	}

	public void Update()
	{
	}
}
