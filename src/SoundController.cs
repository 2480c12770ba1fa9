using Missiles;
using UnityEngine;

/// <summary>
/// Plays the UI and power-up sounds; silent while sound is off.
/// </summary>
public class SoundController : MonoBehaviour
{
    public static SoundController instance;

    public AudioSource audioSource;
    public AudioClip clickClip;
    public AudioClip shieldClip;
    public AudioClip boostClip;

    void Awake ()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    public void PlayClick ()
    {
        Play(clickClip);
    }

    /// <summary>
    /// The tag is "Shield" or "Boost".
    /// </summary>
    public void PlayPowerUpCollected (string tag)
    {
        Play(tag == "Shield" ? shieldClip : boostClip);
    }

    void Play (AudioClip clip)
    {
        if (Settings.instance.SoundEnabled)
        {
            audioSource.PlayOneShot(clip);
        }
    }
}
