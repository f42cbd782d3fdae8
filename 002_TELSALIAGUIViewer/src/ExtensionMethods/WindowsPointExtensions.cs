using System.Drawing;

namespace TELSALIA.GUI.Viewer.ExtensionMethods
{
    public static class WindowsPointExtensions
    {
        public static PointF ToPointF(this System.Windows.Point point) => new PointF((float)point.X, (float)point.Y);
    }
}
