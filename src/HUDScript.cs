/*
 * A refill sets the shared bullet count to MAX_BULLETS, shows it, and then consumes the refill
 * product through the InAppHandler object; a skip raises the level by one and loads gameplay.
 */
using UnityEngine;

public class HUDScript : MonoBehaviour
{
    public static int MAX_BULLETS = 30;
    public static int bullets = MAX_BULLETS;

    [SerializeField]
    private TextMesh BulletText;

    public void updateBulletStatus()
    {
        bullets = MAX_BULLETS;
        BulletText.text = bullets.ToString();
        GameObject.Find("InAppHandler").GetComponent<InAppHandler>().consumeProduct("kb.brefil");
    }

    public void skipLevel()
    {
        Constant.CURRENT_LEVEL++;
        Application.LoadLevel(Constant.SceneNames.Game_Play);
    }
}
