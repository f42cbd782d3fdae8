using System.Drawing;
using TELSALIA.GUI.Viewer.Helpers;

namespace TELSALIA.GUI.Viewer.Tools.RectangleStyles
{
    /// <summary>
    /// The paper frame: a solid outline, black 3 px under white 1 px so it shows on light and
    /// dark images, with a shaded center square and cross-shaped guide marks.
    /// </summary>
    public class FrameRectangleStyle : IRectangleStyle
    {
        protected const float GuideSize = 10f;

        public FrameRectangleStyle(Setup setup)
        {
        }

        public virtual void Paint(Graphics g, RectangleF rectangle)
        {
            using (var outer = new Pen(Color.Black, 3))
            using (var inner = new Pen(Color.White, 1))
            {
                g.DrawRectangle(outer, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
                g.DrawRectangle(inner, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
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

        public void PaintGuidemarks(Graphics g, RectangleF rectangle)
        {
            using (var outer = new Pen(Color.Black, 3))
            using (var inner = new Pen(Color.White, 1))
            {
                Guidemarks.MarkRectangle(g, outer, rectangle, GuideSize);
                Guidemarks.MarkRectangle(g, inner, rectangle, GuideSize);
            }
        }
    }
}
