// Stand-in for Unity UI (UnityEngine.UI): Text, Image, Button and ScrollRect keep their state and
// draw nothing. The namespaces the game only names in a using (UnityEngine.UI.Extensions,
// UnityEngine.SocialPlatforms) hold one empty type each so the using resolves.
namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
    }

    public class ScrollRect : Behaviour
    {
        public float verticalNormalizedPosition = 1f;
    }
}

namespace UnityEngine.UI.Extensions
{
    internal static class Placeholder
    {
    }
}

namespace UnityEngine.SocialPlatforms
{
    internal static class Placeholder
    {
    }
}
