// Stand-in for TextMesh Pro's text component (namespace TMPro): a UI graphic holding its text.
namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text { get; set; } = "";
    }
}
