// Stand-in for the iTween animation plugin: there are no frames here, so the object lands where the tween ends.
using UnityEngine;

public class iTween
{
    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        target.transform.position = position;
    }
}
