using System.Drawing;
using System.Drawing.Drawing2D;
using TELSALIA.GUI.Viewer.Helpers;

namespace TELSALIA.GUI.Viewer.Tools.LineStyles
{
    /// <summary>
    /// A solid line, black 3 px under white 1 px so it shows on light and dark images. The line
    /// as it was before the drag is drawn thin and dashed.
    /// </summary>
    public class SolidLineStyle : ILineStyle
    {
        private const float GuideSize = 10f;

        public SolidLineStyle(Setup setup)
        {
        }

        public void Paint(Graphics g, LineF line)
        {
            using (var outer = new Pen(Color.Black, 3))
            using (var inner = new Pen(Color.White, 1))
            {
                g.DrawLine(outer, line.Start, line.End);
                g.DrawLine(inner, line.Start, line.End);
            }
        }

        public void PaintOriginal(Graphics g, LineF line)
        {
            using (var dashes = new Pen(Color.Black, 1) { DashStyle = DashStyle.Dash })
            {
                g.DrawLine(dashes, line.Start, line.End);
            }
        }

        public void PaintGuidemarks(Graphics g, LineF line)
        {
            using (var outer = new Pen(Color.Black, 3))
            using (var inner = new Pen(Color.White, 1))
            {
                foreach (var pen in new[] { outer, inner })
                {
                    Guidemarks.MarkPoint(g, pen, line.Start, GuideSize / 2);
                    Guidemarks.MarkPoint(g, pen, line.End, GuideSize / 2);
                }
            }
        }
    }
}
