// Stand-in for Unity's UI widgets (UnityEngine.UI: Text, Slider, Button, Image). Unity is not served by
// any registry; nothing is drawn, each widget keeps what the game sets on it.
namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text;
    }

    public class Slider : MonoBehaviour
    {
        public float value;
    }

    public class Button : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
    }
}
