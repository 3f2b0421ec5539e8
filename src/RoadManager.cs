using UnityEngine;

/// <summary>
/// Shows one road theme at a time; each theme is one GameObject.
/// </summary>
public class RoadManager : MonoBehaviour
{
    public GameObject[] themes;

    static RoadManager instance;

    void Awake()
    {
        instance = this;
    }

    public static void ChangeTheme(bool fade, int theme)
    {
        for (int i = 0; i < instance.themes.Length; i++)
        {
            instance.themes[i].SetActive(i == theme);
        }

        if (fade)
        {
            // Fades in from transparent, behind the white flash of the crash.
            TweenAlpha.Begin(instance.themes[theme], 0.0f, 0.0f);
            TweenAlpha.Begin(instance.themes[theme], 1.0f, 1.0f);
        }
    }
}
