// Stand-in for TextMeshPro's TMP_Text / TextMeshProUGUI (text state only).
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        /// <summary>
        /// Setting text here triggers no mesh or layout update, unlike TextMeshPro.
        /// </summary>
        public string text { get; set; } = "";
        public float fontSize { get; set; } = 36f;
        public float alpha
        {
            get => color.a;
            set => color = new UnityEngine.Color(color.r, color.g, color.b, value);
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
