// Stand-in for XFShapeView: a view that holds the shape it would draw.
using Xamarin.Forms;

namespace XFShapeView
{
    public enum ShapeType
    {
        Box,
        Circle,
    }

    public class ShapeView : BoxView
    {
        public ShapeType ShapeType { get; set; }
        public Color BorderColor { get; set; }
        public float BorderWidth { get; set; }
    }
}
