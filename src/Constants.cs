public class Constants
{
    // USD prices of the packs, in the order of their product ids
    public static float[] InAppPriceForCash = { 0.99f, 1.99f, 2.99f, 4.99f, 9.99f, 19.99f };
    public static float[] InAppPriceForGold = { 0.99f, 2.99f, 4.99f, 9.99f, 19.99f, 29.99f };

    public static string InAppVerifyURL = "http://203.0.113.10/inapp/index.php/api/inapp/verify";
}
