/*
 * Rectangle styles draw a float rectangle on GDI+ Graphics whole, at its center, or as guidemarks.
 */
using System.Drawing;

namespace TELSALIA.GUI.Viewer.Tools.RectangleStyles
{
    public interface IRectangleStyle
    {
        void Paint(Graphics g, RectangleF rectangle);
        void PaintCenter(Graphics g, RectangleF rectangle);
        void PaintGuidemarks(Graphics g, RectangleF rectangle);
    }
}
