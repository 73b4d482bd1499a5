/*
 * Wraps the in-app purchase plugin behind one lazily created instance. PurchaseItem builds the
 * product id from a fixed prefix and the item name, requests product data, then buys it as
 * consumable or not; success, or an error saying the item is already owned, runs the caller's
 * action. isWaitResult is raised while a purchase is pending and cleared on every outcome;
 * BuyingProgress also clears it after about three seconds, and the ad flow sets it too.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class IAPManager
{
	public static IAPManager Instance;
	public Dictionary<string, string> prices;
	public bool isWaitResult;
	private string packetNameAndroid = "net.dalrivex.tapthecookie.";
	private string packetNameIos = "net.dalrivex.tapthecookie.";

	public static void Init()
	{
		if (IAPManager.Instance != null)
		{
			return;
		}
		IAPManager.Instance = new IAPManager();
		IAPManager.Instance.InitShop();
	}

	private void InitShop()
	{
		string googlePlayPublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
		IAP.init(googlePlayPublicKey);
		isWaitResult = false;
	}

	public void TryToRestore()
	{
	}

	private void RestoreTransaction(string name)
	{
		// Only the full product restores, and only while the banner is still shown; isWaitResult
		// is cleared either way.
		if (name == (packetNameIos + "full") && !Settings.Instance.HideBanner)
		{
			MainMenu.messageText = L._("full_restored");
			Settings.Instance.RemoveBanner();
		}
		isWaitResult = false;
	}

	public void PurchaseItem(string name, bool consum, Action successAction)
	{
		string _productId = packetNameAndroid + name;
		isWaitResult = true;

		string[] _requestSkus = new[] { _productId };
		IAP.requestProductData(_requestSkus, _requestSkus,
			(result) => {
				ApplyItem(_productId,consum,successAction);
			}
		);
	}

    private void ApplyItem(string productId, bool consum, Action successAction)
    {
        Action<bool,string> callback = (result, error) => {
        	UnityEngine.Debug.Log("buy " + productId + " " + result );
        if (result) {
            successAction();
            isWaitResult = false;
        }
        else if (error.IndexOf("Item Already Owned") >= 0) {
            successAction();
            isWaitResult = false;
        }
        else {
            isWaitResult = false;
        }
    };
		if (consum)
		{
			IAP.purchaseConsumableProduct(productId, (result, error) => {
				callback(result, error );
			});
		}
		else
		{
			IAP.purchaseNonconsumableProduct(productId, (result, error) => {
				callback(result, error );
			});
		}
    }

    public IEnumerator BuyingProgress()
    {
        float startTime = UnityEngine.Time.realtimeSinceStartup;
        // Checks every half second; e.g. started at t=10, it stops once the flag drops or
        // realtimeSinceStartup passes 13.
        while (isWaitResult && startTime + 3f > UnityEngine.Time.realtimeSinceStartup)
        {
            yield return new UnityEngine.WaitForSeconds(0.5f);
        }
        isWaitResult = false;
    }
}
