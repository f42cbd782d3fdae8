/*
 * Book styles paint a rectangle, its center and guidemarks onto GDI+ Graphics; two of these calls
 * also take a spine.
 */
using System.Drawing;

namespace TELSALIA.GUI.Viewer.Tools.BookStyles
{
    public interface IBookStyle
    {
        void Paint(Graphics g, RectangleF rectangle, RectangleF spine);
        void PaintCenter(Graphics g, RectangleF rectangle);
        void PaintGuidemarks(Graphics g, RectangleF rectangle, RectangleF spine);
    }
}
