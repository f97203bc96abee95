// Stand-in for the PlayHaven content plugin: no content is fetched; it prints and keeps the placement that would be on screen.
using UnityEngine;

public class PlayHaven
{
    public static string content;

    public static void showContent(string placement)
    {
        content = placement;
        Debug.Log("PlayHaven: content " + placement);
    }
}
