/*
 * Tests the store scene apart from purchases: launch effects, the opened store's layout and
 * totals, panel swaps, and leaving through Back; PurchaseTests opens its stores through openStore
 * here as well.
 */
using UnityEngine;
using Xunit;

// The game's state is static: the tests run one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StoreTests
{
    // The handler of an earlier scene is kept across loads; turning it off is what unhooks it from billing
    public static StoreScene openStore()
    {
        // Find returns only active objects, so switching each kept handler off lets the loop reach
        // the next one until none is left.
        while (GameObject.Find("InAppHandler") is GameObject kept)
        {
            kept.SetActive(false);
        }
        // The new scene loads Store, which unloads every object that was not kept.
        return new StoreScene();
    }

    [Fact]
    public void LaunchPlaysMusicStartsBillingOnceAndKeepsTheHandler()
    {
        StoreScene scene = openStore();
        // GoogleIAB.initCount is never reset, so this test and the store-opening test see 1 only
        // if billing starts once in the whole run, however many stores open or initialize is
        // called.
        InAppHandler.initialize();
        Assert.True(GameObject.Find("BGMusic").GetComponent<AudioSource>().isPlaying);
        Assert.Equal(1, GoogleIAB.initCount);
        Application.LoadLevel(Constant.SceneNames.Level_Select);
        // Leaving the level unloads every object not kept, yet the same handler is still found, so
        // it survives the load.
        Assert.Same(scene.Handler, GameObject.Find("InAppHandler").GetComponent<InAppHandler>());
    }

    [Fact]
    public void OpeningTheStoreSlidesInAndShowsSavedCashAndGold()
    {
        // These flags are static, and purchase tests may have set AdsRemoved, which would suppress
        // the store_open content.
        AdManager.AdsRemoved = false;
        PlayHaven.content = null;
        StoreScene scene = openStore();
        Assert.Equal(Constant.Scenes.Store, Constant.Current_Scene);
        Assert.True(scene.MainContainer.activeSelf);
        // MainContainer is built at 850 along x, so reading 0 here means the slide-in has
        // finished; the iTween stub makes that immediate.
        Assert.Equal(0, scene.MainContainer.transform.position.x);
        Assert.False(scene.CashPanel.activeSelf || scene.GoldPanel.activeSelf);
        Assert.Equal(PreferenceManager.getGameCoins().ToString(), scene.CashText.text);
        Assert.Equal(PreferenceManager.getGameGold().ToString(), scene.GoldText.text);
        Assert.Equal(1, GoogleIAB.initCount);
        Assert.Equal("store_open", PlayHaven.content);
    }

    [Theory]
    [InlineData("showCashPanel", "hideCashPanel", Constant.Scenes.BuyCash)]
    [InlineData("showGoldPanel", "hideGoldPanel", Constant.Scenes.BuyGold)]
    public void PanelSwapsInAndBack(string show, string hide, Constant.Scenes state)
    {
        StoreScene scene = openStore();
        // The expected state picks which panel this case swaps in.
        GameObject panel = state == Constant.Scenes.BuyCash ? scene.CashPanel : scene.GoldPanel;
        scene.Press(show);
        Assert.Equal(state, Constant.Current_Scene);
        Assert.True(panel.activeSelf);
        Assert.False(scene.MainContainer.activeSelf);
        Assert.Equal(0, panel.transform.position.x);
        scene.Press(hide);
        Assert.Equal(Constant.Scenes.Store, Constant.Current_Scene);
        Assert.False(panel.activeSelf);
        Assert.True(scene.MainContainer.activeSelf);
        Assert.Equal(0, scene.MainContainer.transform.position.x);
    }

    [Fact]
    public void BackLoadsLevelSelectAndUnloadsTheStore()
    {
        StoreScene scene = openStore();
        scene.Press("BackButtonPressed");
        Assert.Equal(Constant.Scenes.LevelSelect, Constant.Current_Scene);
        Assert.Equal(Constant.SceneNames.Level_Select, Application.loadedLevelName);
        // LoadLevel removed the unkept TopBar from the scene list, so Find returns null.
        Assert.Null(GameObject.Find("TopBar"));
    }
}
