using System.Drawing;
using TELSALIA.GUI.Viewer.Helpers;

namespace TELSALIA.GUI.Viewer.ExtensionMethods
{
    /// <summary>
    /// Window pixels to image coordinates and back. The window shows sizes.ImageSelection, so an
    /// image point is ImageSelection.Location + window point / zoom, with zoom =
    /// Window.Width / ImageSelection.Width. Rotation and mirror are not part of it: the engine
    /// rotates and mirrors the data, and image coordinates are those of the data as shown.
    /// Sizes and offsets (drags) convert by the zoom alone.
    /// </summary>
    public static class CoordinateExtensions
    {
        private static float Zoom(ViewerSizes sizes) => sizes.Window.Width / sizes.ImageSelection.Width;

        public static PointF Window2ImageCoordinates(this PointF point, ViewerSizes sizes)
        {
            var offset = point.Window2ImageSelectionCoordinates(sizes);
            return new PointF(sizes.ImageSelection.X + offset.X, sizes.ImageSelection.Y + offset.Y);
        }

        public static SizeF Window2ImageCoordinates(this SizeF size, ViewerSizes sizes) => size.Div(Zoom(sizes));

        public static RectangleF Window2ImageCoordinates(this RectangleF rectangle, ViewerSizes sizes)
        {
            return new RectangleF(rectangle.Location.Window2ImageCoordinates(sizes), rectangle.Size.Window2ImageCoordinates(sizes));
        }

        /// <summary>
        /// A window point as an offset within the image selection: scaled, not moved.
        /// </summary>
        public static PointF Window2ImageSelectionCoordinates(this PointF point, ViewerSizes sizes)
        {
            float zoom = Zoom(sizes);
            return new PointF(point.X / zoom, point.Y / zoom);
        }

        public static RectangleF Image2WindowCoordinates(this RectangleF rectangle, ViewerSizes sizes)
        {
            float zoom = Zoom(sizes);
            return new RectangleF(Image2Window(rectangle.Location, sizes), new SizeF(rectangle.Width * zoom, rectangle.Height * zoom));
        }

        public static LineF Image2WindowCoordinates(this LineF line, ViewerSizes sizes)
        {
            return new LineF(Image2Window(line.Start, sizes), Image2Window(line.End, sizes));
        }

        private static PointF Image2Window(PointF point, ViewerSizes sizes)
        {
            float zoom = Zoom(sizes);
            return new PointF((point.X - sizes.ImageSelection.X) * zoom, (point.Y - sizes.ImageSelection.Y) * zoom);
        }
    }
}
