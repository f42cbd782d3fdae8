using System;
using System.Drawing;
using TELSALIA.GUI.Viewer.Helpers;

namespace TELSALIA.GUI.Viewer.ExtensionMethods
{
    /// <summary>
    /// Conversions and arithmetic on System.Drawing's float geometry. The Add... methods return
    /// a changed copy instead of changing the rectangle in place.
    /// </summary>
    public static class GeometryExtensions
    {
        public static RectangleF ToRectangleF(this SizeF size) => new RectangleF(PointF.Empty, size);

        public static PointF ToPointF(this SizeF size) => new PointF(size.Width, size.Height);

        public static SizeF ToSizeF(this PointF point) => new SizeF(point.X, point.Y);

        public static SizeF Div(this SizeF size, float divisor) => new SizeF(size.Width / divisor, size.Height / divisor);

        public static SizeF Div(this SizeF size, SizeF divisor) => new SizeF(size.Width / divisor.Width, size.Height / divisor.Height);

        public static PointF GetCenter(this RectangleF rectangle)
        {
            return new PointF(rectangle.Left + (rectangle.Width / 2), rectangle.Top + (rectangle.Height / 2));
        }

        /// <summary>
        /// Grows each side by the size (both sides of an axis, so the width grows by twice
        /// inflate.Width); negative values shrink.
        /// </summary>
        public static RectangleF AddInflate(this RectangleF rectangle, SizeF inflate) => RectangleF.Inflate(rectangle, inflate.Width, inflate.Height);

        public static RectangleF AddInflate(this RectangleF rectangle, float inflate) => RectangleF.Inflate(rectangle, inflate, inflate);

        /// <summary>
        /// The overlap of the two rectangles; RectangleF.Empty when they don't overlap.
        /// </summary>
        public static RectangleF AddIntersect(this RectangleF rectangle, RectangleF other) => RectangleF.Intersect(rectangle, other);

        public static RectangleF AddOffset(this RectangleF rectangle, PointF offset)
        {
            rectangle.Offset(offset);
            return rectangle;
        }

        /// <summary>
        /// Truncates location and size, so a rectangle inside [0, w] x [0, h] stays inside a w x h
        /// pixel bitmap.
        /// </summary>
        public static Rectangle ToRectangle(this RectangleF rectangle) => Rectangle.Truncate(rectangle);

        /// <summary>
        /// The same area with a non-negative width and height.
        /// </summary>
        public static RectangleF Normalize(this RectangleF rectangle)
        {
            return RectangleF.FromLTRB(
                Math.Min(rectangle.Left, rectangle.Right),
                Math.Min(rectangle.Top, rectangle.Bottom),
                Math.Max(rectangle.Left, rectangle.Right),
                Math.Max(rectangle.Top, rectangle.Bottom));
        }

        public static float Distance(this PointF point, PointF other)
        {
            float dx = other.X - point.X;
            float dy = other.Y - point.Y;
            return (float)Math.Sqrt((dx * dx) + (dy * dy));
        }

        /// <summary>
        /// Distance to the nearest point of the segment from line.Start to line.End.
        /// </summary>
        public static float Distance(this PointF point, LineF line)
        {
            float lengthSquared = (line.Width * line.Width) + (line.Height * line.Height);
            if (lengthSquared == 0)
            {
                return point.Distance(line.Start);
            }

            float t = (((point.X - line.Start.X) * line.Width) + ((point.Y - line.Start.Y) * line.Height)) / lengthSquared;
            t = Math.Max(0, Math.Min(1, t));
            return point.Distance(new PointF(line.Start.X + (t * line.Width), line.Start.Y + (t * line.Height)));
        }
    }
}
