// Stand-in for TextMesh Pro (TMPro), not the package itself: a text label and an input field whose
// submit event the host raises.
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : Graphic
    {
        public string text = "";
    }

    public class TMP_InputField : Selectable
    {
        public string text = "";
        public UnityEvent<string> onSubmit = new UnityEvent<string>();
    }
}
