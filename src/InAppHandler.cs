/*
 * Drives in-app billing through the GoogleIAB plugin and turns verified purchases into game
 * rewards. A persistent MonoBehaviour initializes billing once and subscribes to GoogleIABManager
 * callbacks while enabled. Purchases start through the static purchase methods, which record the
 * requested product in packageId. When the plugin reports a purchase awaiting verification, the
 * purchase data and signature are posted as JSON to a verification URL. A reply whose status_code
 * is "001" sends packageId to updateDataOnInAppSuccess, which consumes the product, credits coins
 * or gold, raises the matching static event and logs analytics; inventory queries re-grant ad
 * removal when it is found among owned purchases.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;
using System.Security.Cryptography;
using System.IO;
using System.Text;
using System.Linq;
public class InAppHandler : MonoBehaviour {

    /// <summary>
    /// Makes initialize run GoogleIAB.init once per process; being static, it survives scene loads
    /// and extra instances of this component.
    /// </summary>
    static bool initialized = false;
    public static bool areAdsDisabled = false;
    /// <summary>
    /// Product id of the purchase most recently started by Purchase_AdRemoval, purchasItem or
    /// purchaseBullets; a newer purchase call overwrites it, and WaitForRequest reads it after
    /// verification and then resets it to empty.
    /// </summary>
    public static string packageId = string.Empty;

    public static event Action<bool> AdStatusRecieved;
    /// <summary>
    /// Raised by updateDataOnInAppSuccess with the amount of coins just added, e.g. 500 for
    /// sab.500cash; InAppScreenHandler listens to refresh its top bar.
    /// </summary>
    public static event Action<int> CashPurchased;
    public static event Action<int> GoldPurchased;
    public static event Action ContinuePurchased;
    public static event Action AirstrikePurchased;
    private HUDScript mHud;


    // Use this for initialization
    void Start()
    {
        EventLogManager.logGAEvents("Level" + Constant.CURRENT_LEVEL + ":Store");
        // BGMusic is looked up by name; when no such object exists the music step is skipped, and
        // music already playing is left alone.
        if (GameObject.Find("BGMusic") != null)
        {
            if (!GameObject.Find("BGMusic").GetComponent<BGAudio>().audio.isPlaying)
            {
                GameObject.Find("BGMusic").GetComponent<BGAudio>().PlayGameMusic();
            }
        }

        //Don't Destroy this
        DontDestroyOnLoad(this);

        // Runs after DontDestroyOnLoad, so the object that initialized billing is the one kept
        // across scene loads; a second call from InAppScreenHandler only logs.
        initialize();
    }



    /// <summary>
    /// Initializes the billing plugin with the app key on the first call; later calls only log.
    /// </summary>
    public static void initialize()
    {
        if (!initialized)
        {
            var key = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
            GoogleIAB.init(key);

            initialized = true;
        }
        else
        {
            Debug.Log("InApp Already initialized.");
        }

    }

    /// <summary>
    /// OnDisable removes this same set of handlers, so the static manager events stop calling this
    /// component once it is disabled or destroyed.
    /// </summary>
    void OnEnable()
    {
        // Listen to billing events
        GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
        GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
    }


    void AdStatus(bool status)
    {
        print("Ad Status = " + status);
    }


    void OnDisable()
    {
        // Remove all event handlers
        GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
        GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
    }


    void billingSupportedEvent()
    {
        Debug.Log("billingSupportedEvent");
    }

    /// <summary>
    /// Queries the store inventory for kb.noads only; the answer arrives in
    /// queryInventorySucceededEvent, which restores ad removal if the purchase is owned.
    /// </summary>
    public static void restorePurchase()
    {
        Debug.Log("Inside restore purchase ");
        string[] skus = new string[] { "kb.noads" };
        GoogleIAB.queryInventory(skus);
    }


    void billingNotSupportedEvent(string error)
    {
        Debug.Log("billingNotSupportedEvent: " + error);
    }

    private void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        Prime31.Utils.logObject(purchases);
        Prime31.Utils.logObject(skus);

        Debug.Log("queryInventorySucceededEvent ");
        // Only kb.noads is re-granted here; null entries and other products are ignored, and
        // nothing happens when purchases is null.
        if (purchases != null && purchases.Any(p => p != null && "kb.noads".Equals(p.productId)))
        {
            updateDataOnInAppSuccess("kb.noads");
        }
    }


    /// <summary>
    /// Instead of granting directly, hands the receipt to server verification; the reward only
    /// follows in WaitForRequest after the server accepts it.
    /// </summary>
    void purchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)

    {

        Debug.Log("purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature);
        verifyReceiptForAndroid(purchaseData, signature);

    }


    /// <summary>
    /// Posts the API key, package name, MD5 of the raw purchase data, the signature and the
    /// URL-escaped purchase data to Constants.InAppVerifyURL, starts WaitForRequest for the reply
    /// and returns the in-flight request.
    /// </summary>
    public WWW verifyReceiptForAndroid(string purchaseData, string signature)
    {
        // The hash is taken over the unescaped purchase data, while signed_data below carries the
        // escaped form.
        string hashValue = CalculateMD5Hash(purchaseData);

        string encodedReceipt = WWW.EscapeURL(purchaseData);

        string jsonStringReceipt = string.Format("\"api_key\" : {0}, \"game_package\" : {1} , \"hash\" : {2} , \"signature\" : {3} , \"signed_data\" : {4}", "\"YOUR_API_KEY\"", "\"com.example.game\"", "\"" + hashValue + "\"", "\"" + signature + "\"", "\"" + encodedReceipt + "\"");
        // Doubled braces are escapes in a format string, so {{{0}}} wraps the pairs in one literal
        // pair of braces to make a JSON object.
        jsonStringReceipt = string.Format("{{{0}}}", jsonStringReceipt);

        Debug.LogError("verifyReceipt: request prepared");



        Hashtable headers = new Hashtable();
        headers.Add("Content-Type", "application/json");


        UTF8Encoding encoder = new UTF8Encoding();
        // Supplying a body makes WWW send a POST; the request starts at once and finishes
        // asynchronously.
        WWW www = new WWW(Constants.InAppVerifyURL, encoder.GetBytes(jsonStringReceipt), headers);



        // The coroutine runs on this MonoBehaviour, so it stops if this object is destroyed or
        // deactivated before the reply arrives.
        StartCoroutine(WaitForRequest(www));
        return www;
    }


    /// <summary>
    /// Returns the MD5 of the input's ASCII bytes as 32 uppercase hex characters; non-ASCII
    /// characters become '?' before hashing.
    /// </summary>
    public string CalculateMD5Hash(string input)
    {
        // step 1, calculate MD5 hash from input
        MD5 md5 = System.Security.Cryptography.MD5.Create();
        byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
        byte[] hash = md5.ComputeHash(inputBytes);

        // step 2, convert byte array to hex string
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < hash.Length; i++)
        {
            // X2 gives two uppercase digits per byte, e.g. 10 becomes "0A", so the 16 hash bytes
            // give 32 characters.
            sb.Append(hash[i].ToString("X2"));
        }
        return sb.ToString();
    }


    /// <summary>
    /// On a transport error nothing is granted; otherwise the body is decoded as JSON and packageId
    /// is granted only when status_code equals "001".
    /// </summary>
    IEnumerator WaitForRequest(WWW www)
    {
        yield return www;

        Debug.Log("++++++++***********++    " + www.error);

        if (www.error == null)
        {
            string response = www.text;
            Debug.Log("+++++++++++++++++++++++++++    " + response);

            IDictionary search = (IDictionary)MiniJSON_InAPP.jsonDecode(response);

            Debug.Log("Debugging for dictionary    " + search["status_code"]);
            string statusCode = (string)search["status_code"];
            if (statusCode.Equals("001"))
            {
                Debug.Log("Purchase successful with Product_id: " + packageId);
                updateDataOnInAppSuccess(packageId);
                // Cleared after granting so a later verification reply does not grant the same
                // product again.
                packageId = string.Empty;
            }
            else
                Debug.Log("Fake Purchase");
        }

    }


    /// <summary>
    /// Only logs; rewards come through the verification path, not from this event.
    /// </summary>
    void purchaseSucceededEvent(GooglePurchase purchase)
    {

        Debug.Log("purchaseSucceededEvent: " + purchase);

    }

    /// <summary>
    /// Maps a product id to its reward through independent checks; each id matches at most one
    /// branch and unknown ids do nothing. Consumable packs are consumed, credited to
    /// PreferenceManager, announced through the matching event, then logged with the price from the
    /// Constants tables times 100, truncated to int.
    /// </summary>
    private void updateDataOnInAppSuccess(string productID)
    {
        if (productID.Equals("sab.250cash"))
        {
            GoogleIAB.consumeProduct("sab.250cash");
            PreferenceManager.addGameCoins(250);
            CashPurchased(250);
            // The price index follows pack order, 0 for 250 up to 4 for 5000.
            EventLogManager.logGABusinessEvents("Store:IAP:Success", (int)(Constants.InAppPriceForCash[0] * 100));
            EventLogManager.logGAEvents("Level" + Constant.CURRENT_LEVEL + "Cash" + 250 + ":Success");
        }

        if (productID.Equals("sab.500cash"))
        {
            GoogleIAB.consumeProduct("sab.500cash");
            PreferenceManager.addGameCoins(500);
            CashPurchased(500);
            EventLogManager.logGABusinessEvents("Store:IAP:Success", (int)(Constants.InAppPriceForCash[1] * 100));
            EventLogManager.logGAEvents("Level" + Constant.CURRENT_LEVEL + "Cash" + 500 + ":Success");
        }

        if (productID.Equals("sab.1000cash"))
        {
            GoogleIAB.consumeProduct("sab.1000cash");
            PreferenceManager.addGameCoins(1000);
            CashPurchased(1000);
            EventLogManager.logGABusinessEvents("Store:IAP:Success", (int)(Constants.InAppPriceForCash[2] * 100));
            EventLogManager.logGAEvents("Level" + Constant.CURRENT_LEVEL + "Cash" + 1000 + ":Success");
        }

        if (productID.Equals("sab.2500cash"))
        {
            GoogleIAB.consumeProduct("sab.2500cash");
            PreferenceManager.addGameCoins(2500);
            CashPurchased(2500);
            EventLogManager.logGABusinessEvents("Store:IAP:Success", (int)(Constants.InAppPriceForCash[3] * 100));
            EventLogManager.logGAEvents("Level" + Constant.CURRENT_LEVEL + "Cash" + 2500 + ":Success");
        }

        if (productID.Equals("sab.5000cash"))
        {
            GoogleIAB.consumeProduct("sab.5000cash");
            PreferenceManager.addGameCoins(5000);
            CashPurchased(5000);
            EventLogManager.logGABusinessEvents("Store:IAP:Success", (int)(Constants.InAppPriceForCash[4] * 100));
            EventLogManager.logGAEvents("Level" + Constant.CURRENT_LEVEL + "Cash" + 5000 + ":Success");
        }
        // Reached when productID is empty: consumes the empty id, adds 0 coins, raises
        // CashPurchased(0) and logs price index 5.
        if (productID.Equals(string.Empty))
        {
            GoogleIAB.consumeProduct(string.Empty);
            PreferenceManager.addGameCoins(0);
            CashPurchased(0);
            EventLogManager.logGABusinessEvents("Store:IAP:Success", (int)(Constants.InAppPriceForCash[5] * 100));
            EventLogManager.logGAEvents("Level" + Constant.CURRENT_LEVEL + "Cash" + 0 + ":Success");
        }





        // Gold packs use the same pattern with addGameGold, GoldPurchased and InAppPriceForGold
        // indices 0 to 5.
        if (productID.Equals("kb.10bars"))
        {
            GoogleIAB.consumeProduct("kb.10bars");
            PreferenceManager.addGameGold(10);
            GoldPurchased(10);
            EventLogManager.logGABusinessEvents("Store:IAP:Success", (int)(Constants.InAppPriceForGold[0] * 100));
            EventLogManager.logGAEvents("Level" + Constant.CURRENT_LEVEL + "Gold" + 10 + ":Success");
        }

        if (productID.Equals("kb.50bars"))
        {
            GoogleIAB.consumeProduct("kb.50bars");
            PreferenceManager.addGameGold(50);
            GoldPurchased(50);
            EventLogManager.logGABusinessEvents("Store:IAP:Success", (int)(Constants.InAppPriceForGold[1] * 100));
            EventLogManager.logGAEvents("Level" + Constant.CURRENT_LEVEL + "Gold" + 50 + ":Success");
        }

        if (productID.Equals("kb.100bars"))
        {
            GoogleIAB.consumeProduct("kb.100bars");
            PreferenceManager.addGameGold(100);
            GoldPurchased(100);
            EventLogManager.logGABusinessEvents("Store:IAP:Success", (int)(Constants.InAppPriceForGold[2] * 100));
            EventLogManager.logGAEvents("Level" + Constant.CURRENT_LEVEL + "Gold" + 100 + ":Success");
        }

        if (productID.Equals("kb.200bars"))
        {
            GoogleIAB.consumeProduct("kb.200bars");
            PreferenceManager.addGameGold(200);
            GoldPurchased(200);
            EventLogManager.logGABusinessEvents("Store:IAP:Success", (int)(Constants.InAppPriceForGold[3] * 100));
            EventLogManager.logGAEvents("Level" + Constant.CURRENT_LEVEL + "Gold" + 200 + ":Success");
        }

        if (productID.Equals("kb.500bars"))
        {
            GoogleIAB.consumeProduct("kb.500bars");
            PreferenceManager.addGameGold(500);
            GoldPurchased(500);
            EventLogManager.logGABusinessEvents("Store:IAP:Success", (int)(Constants.InAppPriceForGold[4] * 100));
            EventLogManager.logGAEvents("Level" + Constant.CURRENT_LEVEL + "Gold" + 500 + ":Success");
        }

        if (productID.Equals("kb.750bars"))
        {
            GoogleIAB.consumeProduct("kb.750bars");
            PreferenceManager.addGameGold(750);
            GoldPurchased(750);
            EventLogManager.logGABusinessEvents("Store:IAP:Success", (int)(Constants.InAppPriceForGold[5] * 100));
            EventLogManager.logGAEvents("Level" + Constant.CURRENT_LEVEL + "Gold" + 750 + ":Success");
        }

        // Ad removal is not consumed, so the store keeps it owned and restorePurchase or an Item
        // Already Owned failure can find it later.
        if (productID.Equals("kb.noads"))
        {
            Debug.Log("ads removed");
            AdManager.AdsRemoved = true;
            AdManager.hideAdmob();
            EventLogManager.logGABusinessEvents("Store:IAP:Success", 99);
            EventLogManager.logGAEvents("Level" + Constant.CURRENT_LEVEL + "RemoveAds:Success");

        }

        // Skip-level is consumed, then applied through the HUD.
        if (productID.Equals("kb.skiplvl"))
        {
            GoogleIAB.consumeProduct(
                "kb.skiplvl");
            onSkipLevelSuccess();
            EventLogManager.logGABusinessEvents("Store:IAP:Success", 99);
            EventLogManager.logGAEvents("Level" + Constant.CURRENT_LEVEL + "SkipLevel:Success");

        }

        // kb.brefil is neither consumed nor logged; it only refreshes the HUD bullet status.
        if (productID.Equals("kb.brefil"))
        {
            GameObject.Find("HUD").GetComponent<HUDScript>().updateBulletStatus();
        }

    }


    void purchaseFailedEvent(string error)
    {
        EventLogManager.logGAEvents("Level" + Constant.CURRENT_LEVEL + ":IAP:Fail");
        Debug.Log("purchaseFailedEvent: " + error);
        // Any purchase failing with Item Already Owned triggers a kb.noads inventory query,
        // restoring ad removal through queryInventorySucceededEvent; other failures are only
        // logged.
        if (error.Contains("Item Already Owned"))
        {
            Debug.Log("Item Already Owned, now querying");
            GoogleIAB.queryInventory(new string[] { "kb.noads" });
        }
    }

    void onSkipLevelSuccess()
    {
        HUDScript hud = GameObject.Find("HUD").GetComponent<HUDScript>();
        // Skips the level only when the HUD object carries a HUDScript.
        if (hud != null)
        {
            hud.skipLevel();
        }
    }


    void consumePurchaseSucceededEvent(GooglePurchase purchase)
    {
        Debug.Log("consumePurchaseSucceededEvent: " + purchase);
    }


    void consumePurchaseFailedEvent(string error)
    {
        Debug.Log("consumePurchaseFailedEvent: " + error);
    }



    /// <summary>
    /// packageId is set before purchaseProduct so the later verification reply grants this product.
    /// </summary>
    public static void Purchase_AdRemoval()
    {
        cosumeAdTest();
        packageId = "kb.noads";
        GoogleIAB.purchaseProduct("kb.noads");
    }

    /// <summary>
    /// Same order as Purchase_AdRemoval, plus an analytics event before the purchase starts.
    /// </summary>
    public void purchasItem(string itemID)
    {
        cosumeAdTest();
        EventLogManager.logGAEvents("Level" + Constant.CURRENT_LEVEL + ":IAP");
        packageId = itemID;

        GoogleIAB.purchaseProduct(itemID);
    }


    public static void purchaseBullets(string itemID)
    {
        cosumeAdTest();
        EventLogManager.logGAEvents("Level" + Constant.CURRENT_LEVEL + ":IAP");
        packageId = itemID;
        GoogleIAB.purchaseProduct(itemID);
    }

    public void consumeProduct(string itemID)
    {

        GoogleIAB.consumeProduct(itemID);
    }

    /// <summary>
    /// Consumes the store's android.test.purchased test product so it can be bought again; all
    /// three purchase entry points call it first.
    /// </summary>
    public static void cosumeAdTest()
    {
        GoogleIAB.consumeProduct(
            "android.test.purchased");
    }
}
