/*
 * Plays the AudioSource on the same object when PlayGameMusic is sent.
 */
using UnityEngine;

public class BGAudio : MonoBehaviour
{
    public void PlayGameMusic()
    {
        audio.Play();
    }
}
