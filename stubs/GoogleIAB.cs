// Stand-in for the Google Play billing plugin: no store is reached and nothing is charged. It answers
// unpaid: a purchase fails unless a test's own call to pay() lets the next one through.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

public class GoogleIAB
{
    public static int initCount;
    static bool paid;
    static List<string> owned = new List<string>();
    /// <summary>
    /// The stub signs with a key made afresh on each run, not with the key Google Play uses to sign
    /// real receipts.
    /// </summary>
    static RSA signer = RSA.Create(2048);

    public static void pay()
    {
        paid = true;
    }

    public static void init(string publicKey)
    {
        initCount++;
        // The event fires inside this call, so listeners run before init returns; with the real
        // plugin, the billing service answers later.
        GoogleIABManager.billingSupportedEvent?.Invoke();
    }

    public static void queryInventory(string[] skus)
    {
        GoogleIABManager.queryInventorySucceededEvent?.Invoke(
            skus.Where(owned.Contains).Select(sku => new GooglePurchase { productId = sku }).ToList(),
            skus.Select(sku => new GoogleSkuInfo { productId = sku }).ToList());
    }

    public static void purchaseProduct(string sku)
    {
        if (owned.Contains(sku))
        {
            GoogleIABManager.purchaseFailedEvent?.Invoke("Unable to buy item (response: 7:Item Already Owned)");
        }
        else if (!paid)
        {
            GoogleIABManager.purchaseFailedEvent?.Invoke("Unable to buy item (response: 1:User canceled)");
        }
        else
        {
            paid = false;
            owned.Add(sku);
            string purchaseData = JsonConvert.SerializeObject(new { productId = sku, purchaseToken = Guid.NewGuid().ToString() });
            string signature = Convert.ToBase64String(signer.SignData(Encoding.UTF8.GetBytes(purchaseData), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1));
            GoogleIABManager.purchaseCompleteAwaitingVerificationEvent?.Invoke(purchaseData, signature);
            GoogleIABManager.purchaseSucceededEvent?.Invoke(new GooglePurchase { productId = sku });
        }
    }

    public static void consumeProduct(string sku)
    {
        if (owned.Remove(sku))
        {
            GoogleIABManager.consumePurchaseSucceededEvent?.Invoke(new GooglePurchase { productId = sku });
        }
        else
        {
            GoogleIABManager.consumePurchaseFailedEvent?.Invoke("Item not owned: " + sku);
        }
    }
}

public class GoogleIABManager
{
    public static Action billingSupportedEvent;
    public static Action<string> billingNotSupportedEvent;
    public static Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
    public static Action<string, string> purchaseCompleteAwaitingVerificationEvent;
    public static Action<GooglePurchase> purchaseSucceededEvent;
    public static Action<string> purchaseFailedEvent;
    public static Action<GooglePurchase> consumePurchaseSucceededEvent;
    public static Action<string> consumePurchaseFailedEvent;
}

public class GooglePurchase
{
    public string productId;
}

public class GoogleSkuInfo
{
    public string productId;
}
