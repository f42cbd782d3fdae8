using System.Drawing;
using System.Drawing.Drawing2D;
using TELSALIA.GUI.Viewer.Helpers;

namespace TELSALIA.GUI.Viewer.Tools.BookStyles
{
    /// <summary>
    /// The book frame: a solid outline, black 3 px under white 1 px, with the spine's edges as
    /// dashed lines, a shaded center square and cross-shaped guide marks.
    /// </summary>
    public class FrameBookStyle : IBookStyle
    {
        private const float GuideSize = 10f;

        public FrameBookStyle(Setup setup)
        {
        }

        public void Paint(Graphics g, RectangleF rectangle, RectangleF spine)
        {
            using (var outer = new Pen(Color.Black, 3))
            using (var inner = new Pen(Color.White, 1))
            using (var dashes = new Pen(Color.Black, 1) { DashStyle = DashStyle.Dash })
            {
                g.DrawRectangle(outer, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
                g.DrawRectangle(inner, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
                foreach (var x in new[] { spine.Left, spine.Right })
                {
                    g.DrawLine(inner, x, spine.Top, x, spine.Bottom);
                    g.DrawLine(dashes, x, spine.Top, x, spine.Bottom);
                }
            }
        }

        public void PaintCenter(Graphics g, RectangleF rectangle)
        {
            using (var brush = new SolidBrush(Color.FromArgb(96, Color.Black)))
            using (var pen = new Pen(Color.White, 1))
            {
                g.FillRectangle(brush, rectangle);
                g.DrawRectangle(pen, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
            }
        }

        public void PaintGuidemarks(Graphics g, RectangleF rectangle, RectangleF spine)
        {
            float middle = spine.Top + (spine.Height / 2);
            using (var outer = new Pen(Color.Black, 3))
            using (var inner = new Pen(Color.White, 1))
            {
                foreach (var pen in new[] { outer, inner })
                {
                    Guidemarks.MarkRectangle(g, pen, rectangle, GuideSize);
                    Guidemarks.MarkPoint(g, pen, new PointF(spine.Left, middle), GuideSize / 2);
                    Guidemarks.MarkPoint(g, pen, new PointF(spine.Right, middle), GuideSize / 2);
                }
            }
        }
    }
}
