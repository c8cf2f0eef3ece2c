// Stand-in for the UILineRenderer of the "Unity UI Extensions" library: a Graphic that keeps the points
// of the line it would draw. Here it sits in UnityEngine.UI, where the code that uses it looks.
namespace UnityEngine.UI
{
    public class UILineRenderer : MaskableGraphic
    {
        public Vector2[] Points { get; set; } = new Vector2[0];
    }
}
