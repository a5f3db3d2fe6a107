// Stand-in for the Unity UI extension's HorizontalScrollSnap: it keeps the page it was sent to.
// ColorPicker and Purchasing are named only by using directives, so they are declared empty.
namespace UnityEngine.UI.Extensions
{
    public class HorizontalScrollSnap : MonoBehaviour
    {
        public int CurrentPage { get; private set; }

        public void GoToScreen(int screenIndex)
        {
            CurrentPage = screenIndex;
        }
    }
}

namespace UnityEngine.UI.Extensions.ColorPicker { }

namespace UnityEngine.Purchasing { }
