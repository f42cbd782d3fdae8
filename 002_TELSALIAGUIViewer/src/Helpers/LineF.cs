using System;
using System.Drawing;

namespace TELSALIA.GUI.Viewer.Helpers
{
    /// <summary>
    /// A line from Start to End. Width and Height are signed (End minus Start); a line whose ends
    /// coincide is empty.
    /// </summary>
    public struct LineF
    {
        public static readonly LineF Empty = new LineF();

        public LineF(float x1, float y1, float x2, float y2)
            : this(new PointF(x1, y1), new PointF(x2, y2))
        {
        }

        public LineF(PointF start, PointF end)
        {
            Start = start;
            End = end;
        }

        public PointF Start { get; }

        public PointF End { get; }

        public float Width => End.X - Start.X;

        public float Height => End.Y - Start.Y;

        public float Length => (float)Math.Sqrt((Width * Width) + (Height * Height));

        /// <summary>
        /// Direction from Start to End in radians, in (-π, π], measured from the x axis towards y.
        /// </summary>
        public double Angle => Math.Atan2(Height, Width);

        public bool IsEmpty => Start == End;

        public static LineF operator +(LineF line, SizeF offset)
        {
            return new LineF(line.Start + offset, line.End + offset);
        }
    }
}
