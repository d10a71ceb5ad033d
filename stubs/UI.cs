// Stand-in for Unity's UI package (UnityEngine.UI): Image, Button, ColorBlock, ScrollRect and
// HorizontalLayoutGroup, holding the state the game sets and reads.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public float fillAmount = 1f;
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public bool interactable = true;
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public ColorBlock colors = ColorBlock.defaultColorBlock;

        // The button's target graphic: the Image on the same object.
        public Image image => GetComponent<Image>();
    }

    public struct ColorBlock
    {
        public Color disabledColor;

        // Unity's default: translucent light grey when disabled.
        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f),
        };
    }

    public class ScrollRect : Behaviour
    {
        public bool vertical = true;
        public Vector2 normalizedPosition;
    }

    public class HorizontalLayoutGroup : Behaviour
    {
        public float spacing;
    }
}
