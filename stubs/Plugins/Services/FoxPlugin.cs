// Stand-in for the F.O.X ad-tracking plug-in (FoxPlugin): this device sends no tracking.
public static class FoxPlugin
{
	public static void addParameter(string name, string value) { }

	public static void sendConversion(string url, string buid) { }

	public static void sendStartSession() { }

	public static void sendLtv(int ltvId, string buid) { }

	public static void sendEventPurchase(string eventName, string action, string label, string orderId, string sku, string itemName, double price, int quantity, string currency) { }
}
