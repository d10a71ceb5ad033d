// Stand-in for TextMeshPro (TMPro): the UI text label, keeping its text and color.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : Behaviour
    {
        public string text { get; set; } = "";
        public Color color = Color.white;

        public void SetText(string sourceText)
        {
            text = sourceText;
        }
    }
}
