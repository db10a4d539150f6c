// Stand-in for the F.O.X ad-tracking plug-in (FoxPlugin): keeps what the game sends in a local log.
using System.Collections.Generic;

public static class FoxPlugin
{
	public static readonly Dictionary<string, string> Parameters = new Dictionary<string, string>();
	public static readonly List<string> Sent = new List<string>();

	public static void addParameter(string name, string value)
	{
		Parameters[name] = value;
	}

	public static void sendConversion(string url, string buid)
	{
		Sent.Add("conversion " + url + " " + buid);
	}

	public static void sendStartSession()
	{
		Sent.Add("session");
	}

	public static void sendLtv(int ltvId, string buid)
	{
		Sent.Add("ltv " + ltvId + " " + buid + " " + string.Join(",", Parameters));
		Parameters.Clear();
	}

	public static void sendEventPurchase(string eventName, string action, string label, string orderId, string sku, string itemName, double price, int quantity, string currency)
	{
		Sent.Add("purchase " + eventName + " " + sku + " " + price + " x" + quantity);
	}
}
