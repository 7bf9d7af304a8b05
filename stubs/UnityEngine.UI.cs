// Stand-in for Unity's UI (UnityEngine.UI), not Unity itself: the graphics keep the colour, text,
// fill and texture that the scripts set, and a button calls its listeners when clicked.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public float fillAmount = 1;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Selectable : MonoBehaviour
    {
        public Graphic targetGraphic;

        // There is no event system to move the focus to.
        public void Select() { }
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Toggle : Selectable
    {
        public bool isOn;

        // A tab in a group that keeps one on: submitting turns it on.
        public void OnSubmit(BaseEventData eventData) { isOn = true; }
    }

    public class ScrollRect : MonoBehaviour
    {
        public float verticalNormalizedPosition = 1;
    }
}
