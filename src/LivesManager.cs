using UnityEngine;

/// <summary>
/// The lives are the "LivesLeft" pref, from 0 to the full 10; a player with no such pref has all
/// 10.
/// </summary>
public class LivesManager : MonoBehaviour
{
    const int maxLives = 10;

    int LivesLeft()
    {
        return PlayerPrefs.HasKey("LivesLeft") ? PlayerPrefs.GetInt("LivesLeft") : maxLives;
    }

    public bool canPlay()
    {
        return LivesLeft() > 0;
    }

    public bool canLooseLife()
    {
        return LivesLeft() > 0;
    }

    public void looseOneLife()
    {
        PlayerPrefs.SetInt("LivesLeft", LivesLeft() - 1);
    }

    public void refillOneLife()
    {
        PlayerPrefs.SetInt("LivesLeft", Mathf.Min(LivesLeft() + 1, maxLives));
    }

    public void refillAllLives()
    {
        PlayerPrefs.SetInt("LivesLeft", maxLives);
    }
}
