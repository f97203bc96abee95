// Stand-in for the AdMob banner plugin: no ad is shown; it prints and keeps whether the banner would be on screen.
using UnityEngine;

public class AdMob
{
    public static bool bannerShown = true;

    public static void hideBanner()
    {
        bannerShown = false;
        Debug.Log("AdMob: banner hidden");
    }
}
