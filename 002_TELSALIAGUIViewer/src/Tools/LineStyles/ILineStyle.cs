/*
 * Line styles draw a LineF on GDI+ Graphics normally, as its original, or as guidemarks.
 */
using System.Drawing;
using TELSALIA.GUI.Viewer.Helpers;

namespace TELSALIA.GUI.Viewer.Tools.LineStyles
{
    public interface ILineStyle
    {
        void Paint(Graphics g, LineF line);
        void PaintOriginal(Graphics g, LineF line);
        void PaintGuidemarks(Graphics g, LineF line);
    }
}
