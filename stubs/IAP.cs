// Stand-in for the billing plug-in (in-app purchases): every purchase answers unpaid, at the end of
// the next frame; only a test's own call to PayForTest makes it pay.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class IAP
{
	static bool pays;

	/// <summary>
	/// For a test only: purchases then pay.
	/// </summary>
	public static void PayForTest(bool paid)
	{
		pays = paid;
	}

	public static void init(string androidPublicKey)
	{
	}

	/// <summary>
	/// Answers with the products asked for.
	/// </summary>
	public static void requestProductData(string[] iosProductIdentifiers, string[] androidSkus, Action<List<string>> completionHandler)
	{
		completionHandler(androidSkus.ToList());
	}

	public static void purchaseConsumableProduct(string productId, Action<bool, string> completionHandler)
	{
		Purchase(productId, completionHandler);
	}

	public static void purchaseNonconsumableProduct(string productId, Action<bool, string> completionHandler)
	{
		Purchase(productId, completionHandler);
	}

	static void Purchase(string productId, Action<bool, string> completionHandler)
	{
		bool paid = pays;
		Host.nextFrame.Add(() => completionHandler(paid, paid ? string.Empty : "billing unavailable: " + productId + " not paid"));
	}
}
