using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One stage page of the Home screen: its ten level dots, its level text and its play button. The
/// page also holds the Animation that GameManager plays when it scrolls there.
/// </summary>
public class StageRefs : MonoBehaviour
{
    public Transform dotsParent;
    public Text levelText;
    public Button playButton;
}
