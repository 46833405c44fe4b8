// The plain stand-in for Unity, continued: its scene manager, event system, UI slider and text.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The start registers here, by name, the code that builds each scene.
        public static System.Collections.Generic.Dictionary<string, System.Action> scenes = new();

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var load = new AsyncOperation { scene = sceneName, frame = Player.frame };
            Player.loads.Add(load);
            return load;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Component
    {
        public static EventSystem current;
        public bool pointerOverUI; // set by the start
        public EventSystem() { current = this; }
        public bool IsPointerOverGameObject() => pointerOverUI;
    }
}

namespace UnityEngine.UI
{
    public class Slider : Component { public float value; }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Component { public string text; }
}
