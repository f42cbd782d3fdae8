using System.Drawing;
using System.Drawing.Drawing2D;

namespace TELSALIA.GUI.Viewer.Tools.RectangleStyles
{
    /// <summary>
    /// A selection: as the frame, but its outline is dashed, black over white.
    /// </summary>
    public class SelectionRectangleStyle : FrameRectangleStyle
    {
        public SelectionRectangleStyle(Setup setup) : base(setup)
        {
        }

        public override void Paint(Graphics g, RectangleF rectangle)
        {
            using (var under = new Pen(Color.White, 1))
            using (var dashes = new Pen(Color.Black, 1) { DashStyle = DashStyle.Dash })
            {
                g.DrawRectangle(under, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
                g.DrawRectangle(dashes, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
            }
        }
    }
}
