// Stand-in for the Unity UI extension's HorizontalScrollSnap: it keeps the page it was sent to.
// ColorPicker and Purchasing are named only by using directives, so they are declared empty.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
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
