using System.Drawing;

namespace TELSALIA.GUI.Viewer.Helpers
{
    public static class RectangleFactory
    {
        public static RectangleF CreateFromCenter(PointF center, SizeF size)
        {
            return new RectangleF(center.X - (size.Width / 2), center.Y - (size.Height / 2), size.Width, size.Height);
        }
    }
}
