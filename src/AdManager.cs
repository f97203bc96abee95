/// <summary>
/// Gates ads on one static flag: content shows only while AdsRemoved is false, but hiding the
/// banner ignores the flag.
/// </summary>
public class AdManager
{
    public static bool AdsRemoved = false;

    public static void hideAdmob()
    {
        AdMob.hideBanner();
    }

    public static void ShowPHContent(string placement)
    {
        if (!AdsRemoved)
        {
            PlayHaven.showContent(placement);
        }
    }
}
