/*
 * Keeps the coin and gold totals in PlayerPrefs, each defaulting to 0; an add reads the stored
 * total and writes back the sum, so adding 250 to 100 stores 350.
 */
using UnityEngine;

public class PreferenceManager
{
    public static void addGameCoins(int coins)
    {
        PlayerPrefs.SetInt("GameCoins", getGameCoins() + coins);
    }

    public static int getGameCoins()
    {
        return PlayerPrefs.GetInt("GameCoins", 0);
    }

    public static void addGameGold(int gold)
    {
        PlayerPrefs.SetInt("GameGold", getGameGold() + gold);
    }

    public static int getGameGold()
    {
        return PlayerPrefs.GetInt("GameGold", 0);
    }
}
