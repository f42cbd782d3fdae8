using System.Drawing;

namespace TELSALIA.GUI.Viewer.Helpers
{
    /// <summary>
    /// The handles drawn on a tool while it is edited.
    /// </summary>
    public static class Guidemarks
    {
        /// <summary>
        /// A cross through the point, reaching radius to each side.
        /// </summary>
        public static void MarkPoint(Graphics g, Pen pen, PointF point, float radius)
        {
            g.DrawLine(pen, point.X - radius, point.Y, point.X + radius, point.Y);
            g.DrawLine(pen, point.X, point.Y - radius, point.X, point.Y + radius);
        }

        /// <summary>
        /// Marks of the given size on the four corners and the four edge centres, the points a
        /// resize grabs.
        /// </summary>
        public static void MarkRectangle(Graphics g, Pen pen, RectangleF rectangle, float size)
        {
            float[] xs = { rectangle.Left, rectangle.Left + (rectangle.Width / 2), rectangle.Right };
            float[] ys = { rectangle.Top, rectangle.Top + (rectangle.Height / 2), rectangle.Bottom };
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    if (i != 1 || j != 1)
                    {
                        MarkPoint(g, pen, new PointF(xs[i], ys[j]), size / 2);
                    }
                }
            }
        }
    }
}
