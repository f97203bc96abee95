/*
 * Buys each kind of product through the store scene and checks what the game keeps: the saved coin
 * and gold totals, the top bar and HUD text, the last GA event, the ad flags, the level, and the
 * fields of the verify request. The static constructor starts the verify listener once for the
 * whole run. Each test instance resets the reply status to "001" and opens a fresh store. The
 * request field holds the last body received.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

// Each purchase starts behind the purchase check: the test pays the billing stand-in itself, and its own
// listener on this machine plays the game's server that verifies the receipt.
public class PurchaseTests
{
    static HttpListener server = new HttpListener();
    static string status;
    static Dictionary<string, string> request;
    StoreScene scene;

    static PurchaseTests()
    {
        // Port 0 asks the system for a free port; the port is read and released so the
        // HttpListener can take it.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Constants.InAppVerifyURL = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/verify/";
        probe.Stop();
        // HttpListener prefixes must end in a slash, which is why the URL ends with one.
        server.Prefixes.Add(Constants.InAppVerifyURL);
        server.Start();
        Task.Run(async () =>
        {
            while (true)
            {
                HttpListenerContext context = await server.GetContextAsync();
                // The body is read as a JSON object of strings; a body that is not one throws
                // inside this task, and the loop stops answering.
                request = JsonConvert.DeserializeObject<Dictionary<string, string>>(new StreamReader(context.Request.InputStream).ReadToEnd());
                // The reply is {"status_code":"<status>"}; with 001 the tests expect credit, and
                // with 002 they expect none.
                context.Response.OutputStream.Write(Encoding.UTF8.GetBytes("{\"status_code\":\"" + status + "\"}"));
                context.Response.Close();
            }
        });
    }

    public PurchaseTests()
    {
        // The status is static and a test may change it, so each new instance sets it back before
        // its test runs.
        status = "001";
        scene = StoreTests.openStore();
    }

    void buyAdRemoval()
    {
        // The product is consumed first, because the billing stub fails a purchase of an id it
        // already owns, and an earlier test may have bought it.
        scene.Handler.consumeProduct("kb.noads");
        GoogleIAB.pay();
        scene.Press("removeADs");
    }

    [Fact]
    public void BuyingCashSendsTheReceiptHashAndAddsCoinsEachTime()
    {
        string purchaseData = null, signature = null;
        Action<string, string> receipt = (data, sign) => { purchaseData = data; signature = sign; };
        // The handler is removed again below, so later purchases cannot overwrite these locals
        // through the static event.
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += receipt;
        int coins = PreferenceManager.getGameCoins();
        GoogleIAB.pay();
        scene.Press("purchasItem", "sab.250cash");
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= receipt;
        Assert.Equal(coins + 250, PreferenceManager.getGameCoins());
        Assert.Equal((coins + 250).ToString(), scene.CashText.text);
        // The last GA event must name the level and the pack; at level 1 it reads
        // Level1Cash250:Success.
        Assert.Equal("Level" + Constant.CURRENT_LEVEL + "Cash250:Success", GA.events[GA.events.Count - 1]);
        // The verify body carries the MD5 of the purchase data, the signature unchanged, and the
        // purchase data URL-escaped.
        Assert.Equal(scene.Handler.CalculateMD5Hash(purchaseData), request["hash"]);
        // This is the standard MD5 digest of "abc", which fixes the output format as uppercase
        // hex.
        Assert.Equal("900150983CD24FB0D6963F7D28E17F72", scene.Handler.CalculateMD5Hash("abc"));
        Assert.Equal(signature, request["signature"]);
        Assert.Equal(WWW.EscapeURL(purchaseData), request["signed_data"]);
        // The stub refuses an owned id, so this second credit of 250 (500 in all) comes through
        // only if the first purchase was consumed.
        GoogleIAB.pay();
        scene.Press("purchasItem", "sab.250cash");
        Assert.Equal(coins + 500, PreferenceManager.getGameCoins());
    }

    [Fact]
    public void BuyingGoldAddsGold()
    {
        int gold = PreferenceManager.getGameGold();
        GoogleIAB.pay();
        scene.Press("purchasItem", "kb.50bars");
        Assert.Equal(gold + 50, PreferenceManager.getGameGold());
        Assert.Equal((gold + 50).ToString(), scene.GoldText.text);
    }

    [Fact]
    public void RemovingAdsHidesTheBannerAndStoreContent()
    {
        // These flags are static, and other tests leave them changed.
        AdManager.AdsRemoved = false;
        AdMob.bannerShown = true;
        buyAdRemoval();
        Assert.True(AdManager.AdsRemoved);
        Assert.False(AdMob.bannerShown);
        PlayHaven.content = null;
        StoreTests.openStore();
        // ShowPHContent skips the placement once AdsRemoved is set, so reopening the store shows
        // nothing.
        Assert.Null(PlayHaven.content);
    }

    [Fact]
    public void SkippingALevelLoadsTheNextOne()
    {
        int level = Constant.CURRENT_LEVEL;
        GoogleIAB.pay();
        scene.Press("purchasItem", "kb.skiplvl");
        // A skip purchase is expected to match HUDScript.skipLevel: the level rises by one and
        // GamePlay loads.
        Assert.Equal(level + 1, Constant.CURRENT_LEVEL);
        Assert.Equal(Constant.SceneNames.Game_Play, Application.loadedLevelName);
    }

    [Fact]
    public void BulletRefillFillsTheHudEachTime()
    {
        // The second pass buys the same id again, which the stub allows only if the refill
        // consumed the first purchase.
        for (int i = 0; i < 2; i++)
        {
            HUDScript.bullets = 0;
            GoogleIAB.pay();
            InAppHandler.purchaseBullets("kb.brefil");
            Assert.Equal(HUDScript.MAX_BULLETS, HUDScript.bullets);
            Assert.Equal(HUDScript.MAX_BULLETS.ToString(), scene.BulletText.text);
        }
    }

    [Fact]
    public void RestoreGivesBackOwnedAdRemovalAndNothingOnceConsumed()
    {
        buyAdRemoval();
        AdManager.AdsRemoved = false;
        // The stub's inventory query returns only ids it still owns, so the restore finds kb.noads
        // here but not after it is consumed below.
        scene.Press("restorePurchase");
        Assert.True(AdManager.AdsRemoved);
        scene.Handler.consumeProduct("kb.noads");
        AdManager.AdsRemoved = false;
        scene.Press("restorePurchase");
        Assert.False(AdManager.AdsRemoved);
    }

    [Fact]
    public void BuyingOwnedAdRemovalAgainRestoresIt()
    {
        buyAdRemoval();
        AdManager.AdsRemoved = false;
        // The stub fails this purchase as Item Already Owned, yet the flag is still expected to be
        // set again.
        scene.Press("removeADs");
        Assert.True(AdManager.AdsRemoved);
    }

    [Fact]
    public void NothingIsCreditedWithoutVerificationOrPayment()
    {
        int coins = PreferenceManager.getGameCoins();
        status = "002";
        GoogleIAB.pay();
        // Billing succeeds and clears the paid flag, but the 002 reply must withhold the credit.
        scene.Press("purchasItem", "sab.500cash");
        Assert.Equal(coins, PreferenceManager.getGameCoins());
        status = "001";
        // pay() was not called again, so the stub answers User canceled and nothing is credited.
        scene.Press("purchasItem", "sab.1000cash");
        Assert.Equal(coins, PreferenceManager.getGameCoins());
    }
}
