// Stand-in for TextMesh Pro's text component: keeps its text and color, draws nothing.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : Behaviour
    {
        public string text { get; set; } = "";

        public Color color { get; set; } = Color.white;
    }
}
