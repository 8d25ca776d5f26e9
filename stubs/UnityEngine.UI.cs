// Stand-in for Unity's UI components (UnityEngine.UI): only the members that the scripts call.
namespace UnityEngine.UI
{
    /// <summary>
    /// Taps reach a button's handler only while its object is active and the button enabled; the
    /// host checks both.
    /// </summary>
    public class Button : Behaviour
    {
    }

    public class Text : Behaviour
    {
        public string text { get; set; } = "";
    }

    public class Image : Behaviour
    {
        public Sprite sprite { get; set; }
    }
}
