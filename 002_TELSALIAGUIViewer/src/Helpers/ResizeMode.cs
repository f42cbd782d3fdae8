using System;
using System.Drawing;

namespace TELSALIA.GUI.Viewer.Helpers
{
    /// <summary>
    /// Finds which edge or corner of a frame a point grabs, in window coordinates: the nearest
    /// edge wins, and a point within CornerSize of two edges grabs their corner.
    /// </summary>
    public static class ResizeMode
    {
        private const float CornerSize = 25f;

        public static (MouseModeType mouseMode, ViewerCursorType cursor) CheckRectangle(PointF point, RectangleF window)
        {
            float west = Math.Abs(point.X - window.Left);
            float east = Math.Abs(point.X - window.Right);
            float north = Math.Abs(point.Y - window.Top);
            float south = Math.Abs(point.Y - window.Bottom);
            bool isWest = west < east;
            bool isNorth = north < south;
            float horizontal = Math.Min(west, east);
            float vertical = Math.Min(north, south);

            if (horizontal <= CornerSize && vertical <= CornerSize)
            {
                if (isNorth)
                {
                    return isWest ? (MouseModeType.ResizeNW, ViewerCursorType.SizeNWSE) : (MouseModeType.ResizeNE, ViewerCursorType.SizeNESW);
                }

                return isWest ? (MouseModeType.ResizeSW, ViewerCursorType.SizeNESW) : (MouseModeType.ResizeSE, ViewerCursorType.SizeNWSE);
            }

            if (horizontal < vertical)
            {
                return (isWest ? MouseModeType.ResizeW : MouseModeType.ResizeE, ViewerCursorType.SizeWE);
            }

            return (isNorth ? MouseModeType.ResizeN : MouseModeType.ResizeS, ViewerCursorType.SizeNS);
        }

        /// <summary>
        /// As CheckRectangle, with the spine's west and east edges as two more edges.
        /// </summary>
        public static (MouseModeType mouseMode, ViewerCursorType cursor) CheckBook(PointF point, RectangleF window, RectangleF spine)
        {
            float spineWest = Math.Abs(point.X - spine.Left);
            float spineEast = Math.Abs(point.X - spine.Right);
            float horizontal = Math.Min(Math.Abs(point.X - window.Left), Math.Abs(point.X - window.Right));
            float vertical = Math.Min(Math.Abs(point.Y - window.Top), Math.Abs(point.Y - window.Bottom));
            float spineDistance = Math.Min(spineWest, spineEast);

            if (spineDistance < horizontal && spineDistance < vertical)
            {
                return (spineWest < spineEast ? MouseModeType.SpineW : MouseModeType.SpineE, ViewerCursorType.SizeWE);
            }

            return CheckRectangle(point, window);
        }
    }
}
