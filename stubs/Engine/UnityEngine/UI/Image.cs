// Stand-in for UnityEngine's Sprite and UnityEngine.UI.Image: keep the state that the code sets, draw nothing.
namespace UnityEngine
{
    public class Sprite : Object
    {
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color { get; set; } = Color.white;

        public Sprite sprite { get; set; }

        public void SetNativeSize()
        {
        }
    }
}
