using UnityEngine;

/// <summary>
/// Plays the game's sounds from its children, one AudioSource a sound, each named by its sound.
/// </summary>
public class SoundManager : MonoBehaviour
{
    static SoundManager instance;

    void Awake()
    {
        instance = this;
    }

    static AudioSource Source(string sound)
    {
        return instance.transform.Find(sound).GetComponent<AudioSource>();
    }

    public static void PlaySound(string sound, float volume)
    {
        AudioSource source = Source(sound);
        source.volume = volume;
        source.Play();
    }

    public static void SetPitch(string sound, float pitch)
    {
        Source(sound).pitch = pitch;
    }

    public static void StopSound(string sound)
    {
        Source(sound).Stop();
    }

    public static void PowerUpSound()
    {
        PlaySound("powerup", 1.0f);
    }
}
