// Stand-in for Prime31's StoreKit (iOS in-app purchase) binding. Offline and unpaid: it offers no products and
// never completes a purchase. Each call is only recorded in `requests` (e.g. "purchaseProduct com.x.karma1 1")
// for a test to read; no callback or event ever fires.
using System.Collections.Generic;

public class StoreKitBinding
{
	public static List<string> requests = new List<string>();

	public static void requestProductData(string productIdentifiers) {
		requests.Add("requestProductData " + productIdentifiers);
	}

	public static void purchaseProduct(string productIdentifier, int quantity) {
		requests.Add("purchaseProduct " + productIdentifier + " " + quantity);
	}
}
