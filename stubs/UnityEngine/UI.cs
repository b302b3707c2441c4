// A stand-in for the Unity engine: the UI and TextMeshPro parts the scripts set. Nothing is drawn;
// each keeps what was set so the host can show it.
namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public float fillAmount = 1f;
    }

    public class RawImage : Behaviour { }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text = "";
    }
}
