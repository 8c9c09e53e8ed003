using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using MiniJSON;

/// <summary>
/// Network client of the metrics SDK: posts each query's fields as a form to MetricsManagerScript.URL,
/// at once (SendData) or through a queue (SendQueueableData) that Update sends one query at a time: the
/// next one netQueryLimiterInFrames frames after a query went through, or netQueryErrorLimiterInFrames
/// frames after it failed, the failed query staying first in the queue. A full queue (maxQueueSize)
/// takes no more. Each query passes through PreProcessQuery before it is sent and each JSON response
/// through PostProcessQuery (MetricsCrypto encrypts both once the keys are exchanged).
/// </summary>
public class DataExchange
{
	internal MetricsCrypto crypto;

	public event Action<IDictionary<string, string>> PreProcessQuery;
	public event Func<object, object> PostProcessQuery;

	private MetricsManagerScript mOwner;
	private List<Dictionary<string, string>> mQueue = new List<Dictionary<string, string>>();
	private bool mSending;
	private int mNextSendFrame;

	public DataExchange(MetricsManagerScript owner)
	{
		mOwner = owner;
	}

	public void SendData<T>(Dictionary<string, string> data, Action<T> onSuccess, Action<string> onError)
	{
		if (PreProcessQuery != null) PreProcessQuery(data);
		var form = new WWWForm();
		foreach (var field in data) form.AddField(field.Key, field.Value);
		mOwner.StartCoroutine(Receive(new WWW(mOwner.URL, form), onSuccess, onError));
	}

	private IEnumerator Receive<T>(WWW www, Action<T> onSuccess, Action<string> onError)
	{
		yield return www;
		object response = www.error == null ? Json.Deserialize(www.text) : null;
		if (response != null && PostProcessQuery != null) response = PostProcessQuery(response);
		if (response is T) {
			if (onSuccess != null) onSuccess((T)response);
		}
		else if (onError != null) onError(www.error ?? "Unexpected response: " + www.text);
	}

	public void SendQueueableData(Dictionary<string, string> data)
	{
		if (mQueue.Count < mOwner.maxQueueSize) mQueue.Add(data);
	}

	public void Update()
	{
		if (mSending || mQueue.Count == 0 || Time.frameCount < mNextSendFrame) return;
		var query = mQueue[0];
		mQueue.RemoveAt(0);
		mSending = true;
		SendData<object>(query, response => Sent(null), error => Sent(query));
	}

	private void Sent(Dictionary<string, string> failed)
	{
		if (failed != null) mQueue.Insert(0, failed);
		mNextSendFrame = Time.frameCount + (failed == null ? mOwner.netQueryLimiterInFrames : mOwner.netQueryErrorLimiterInFrames);
		mSending = false;
	}
}
