// The start plays the engine's part: it builds the store scene's objects as the scene file would,
// starts them, and passes each button press on as a message to the scene's objects.
using System.Reflection;
using UnityEngine;

public class StoreScene
{
    public GameObject MainContainer, CashPanel, GoldPanel;
    public TextMesh CashText, GoldText, BulletText;
    public InAppHandler Handler;
    GameObject[] objects;

    public StoreScene()
    {
        // The level loads first because it unloads every object of the earlier scene that is not
        // kept, so the objects made below survive it.
        Application.LoadLevel("Store");
        MainContainer = new GameObject("MainContainer");
        CashPanel = new GameObject("CashPanel");
        GoldPanel = new GameObject("GoldPanel");
        CashText = new GameObject("CashText").AddComponent<TextMesh>();
        GoldText = new GameObject("GoldText").AddComponent<TextMesh>();
        BulletText = new GameObject("BulletText").AddComponent<TextMesh>();
        GameObject music = new GameObject("BGMusic");
        music.AddComponent<AudioSource>();
        music.AddComponent<BGAudio>();
        GameObject topBar = new GameObject("TopBar");
        TopBarScript bar = topBar.AddComponent<TopBarScript>();
        // These fields are private and marked SerializeField, so reflection sets them the way the
        // scene file would fill them.
        setField(bar, "CashText", CashText);
        setField(bar, "GoldText", GoldText);
        GameObject hud = new GameObject("HUD");
        setField(hud.AddComponent<HUDScript>(), "BulletText", BulletText);
        GameObject screen = new GameObject("InAppScreen");
        InAppScreenHandler store = screen.AddComponent<InAppScreenHandler>();
        setField(store, "MainContainer", MainContainer);
        setField(store, "CashPanel", CashPanel);
        setField(store, "GoldPanel", GoldPanel);
        setField(store, "TopBar", topBar);
        // MainContainer starts 850 along x; StoreTests expects x to read 0 once Start has run.
        MainContainer.transform.position = new Vector3(850, 0, 0);
        // HUDScript finds this object by the name InAppHandler, so that name must stay as it is.
        Handler = new GameObject("InAppHandler").AddComponent<InAppHandler>();
        // Every press reaches these objects in this order; the text mesh objects are not listed,
        // so they get no presses.
        objects = new[] { music, Handler.gameObject, topBar, hud, screen, MainContainer, CashPanel, GoldPanel };
        // This stands in for the engine's Start call; AddComponent has already sent OnEnable.
        Press("Start");
    }

    public void Press(string message, object value = null)
    {
        foreach (GameObject o in objects)
        {
            o.SendMessage(message, value);
        }
    }

    static void setField(object target, string name, object value)
    {
        // A wrong name makes GetField return null, and SetValue then throws a
        // NullReferenceException.
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
