using System.Drawing;
using System.Drawing.Drawing2D;

namespace TELSALIA.GUI.Viewer.ExtensionMethods
{
    public static class GraphicsExtensions
    {
        public enum RenderOptionsType
        {
            /// <summary>
            /// Overlays drawn over the image: lines and frames, anti-aliased.
            /// </summary>
            Other
        }

        public static void RenderOptions(this Graphics graphics, RenderOptionsType type)
        {
            switch (type)
            {
                case RenderOptionsType.Other:
                    graphics.SmoothingMode = SmoothingMode.AntiAlias;
                    graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                    break;
            }
        }
    }
}
