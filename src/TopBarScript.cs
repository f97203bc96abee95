/*
 * Copies the saved coin and gold totals from PreferenceManager into the two text meshes each time
 * setGameData is sent.
 */
using UnityEngine;

public class TopBarScript : MonoBehaviour
{
    [SerializeField]
    private TextMesh CashText;

    [SerializeField]
    private TextMesh GoldText;

    public void setGameData()
    {
        CashText.text = PreferenceManager.getGameCoins().ToString();
        GoldText.text = PreferenceManager.getGameGold().ToString();
    }
}
