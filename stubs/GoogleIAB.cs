// Stand-in for Prime31's Google in-app billing binding. Offline and unpaid: it offers no products and never
// completes a purchase. Each call is only recorded in `requests` (e.g. "purchaseProduct com.x.karma1")
// for a test to read; no callback or event ever fires.
using System.Collections.Generic;

public class GoogleIAB
{
	public static List<string> requests = new List<string>();

	public static void queryInventory(string[] skus) {
		requests.Add("queryInventory " + string.Join(",", skus));
	}

	public static void purchaseProduct(string sku) {
		requests.Add("purchaseProduct " + sku);
	}
}
