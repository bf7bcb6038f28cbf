// Stands in for Google Analytics v4 for Unity (GoogleAnalyticsV4, AppViewHitBuilder, EventHitBuilder): builds the hits and logs them, sends nothing.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public abstract class HitBuilder<T> where T : HitBuilder<T>
{
	readonly SortedDictionary<string, string> _fields = new SortedDictionary<string, string>();

	protected T Set(string field, string value)
	{
		_fields[field] = value;
		return (T)this;
	}

	public T SetCustomDimension(int index, string value)
	{
		return Set("cd" + index, value);
	}

	public T SetCustomMetric(int index, string value)
	{
		return Set("cm" + index, value);
	}

	public override string ToString()
	{
		StringBuilder sb = new StringBuilder();
		foreach (KeyValuePair<string, string> field in _fields) sb.Append(sb.Length > 0 ? ", " : string.Empty).Append(field.Key).Append('=').Append(field.Value);
		return sb.ToString();
	}
}

public class AppViewHitBuilder : HitBuilder<AppViewHitBuilder>
{
	public AppViewHitBuilder SetScreenName(string screenName) { return Set("screen", screenName); }
}

public class EventHitBuilder : HitBuilder<EventHitBuilder>
{
	public EventHitBuilder SetEventCategory(string category) { return Set("category", category); }
	public EventHitBuilder SetEventAction(string action) { return Set("action", action); }
	public EventHitBuilder SetEventLabel(string label) { return Set("label", label); }
}

public class GoogleAnalyticsV4 : MonoBehaviour
{
	static void Log(string hit)
	{
		Debug.Log("[GoogleAnalyticsV4] " + hit);
	}

	public void StartSession() { Log("session start"); }
	public void LogScreen(string screenName) { Log("screen: " + screenName); }
	public void LogScreen(AppViewHitBuilder builder) { Log("screen: " + builder); }
	public void LogEvent(EventHitBuilder builder) { Log("event: " + builder); }

	public void LogTransaction(string transactionID, string affiliation, double revenue, double tax, double shipping)
	{
		Log("transaction: " + transactionID + ", " + affiliation + ", revenue=" + revenue + ", tax=" + tax + ", shipping=" + shipping);
	}

	public void LogItem(string transactionID, string name, string sku, string category, double price, long quantity)
	{
		Log("item: " + transactionID + ", " + name + ", " + sku + ", " + category + ", price=" + price + ", quantity=" + quantity);
	}
}
