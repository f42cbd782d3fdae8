/*
 * Finds the upright size of a rectangle that sits tilted by a given angle inside a bounding
 * rectangle, with one corner on each of the four edges. FindDeskewRectPoints solves where those
 * corners meet the edges, as offsets along the width and height. FindAutoDeskewRect places the
 * four corner points from those offsets, and DeRotateDeskewRect turns them back about the bounds'
 * centre to read off width and height. The result is centred on the same centre as the bounds, and
 * FindDeskewTest runs the same steps on fixed numbers.
 */
using System;
using System.Drawing;

namespace SmartWorks_MFP6
{
    class DeskewHelper
    {
        public static RectangleF FindAutoDeskewRect(RectangleF boundsRect, double angleDegrees)
        {
            double w1, w2, h1, h2;
            // The bool result is not read here; when the angle is past the limit in
            // FindDeskewRectPoints all four offsets come back zero, so the corners below land on
            // the bounds' own corners.
            FindDeskewRectPoints(out w1, out w2, out h1, out h2, angleDegrees, boundsRect.Width, boundsRect.Height);

            PointF tl = new PointF(), tr = new PointF(), bl = new PointF(), br = new PointF();

            // The corner layout depends on the sign of the angle. For a negative angle, tl sits h2
            // down the left edge and tr sits w1 along the top edge. For zero or positive, tl sits
            // w1 along the top edge and tr sits h1 down the right edge. In both cases the other
            // two corners mirror them through the centre.
            if (angleDegrees < 0 )
            {
                tl.X = boundsRect.X;
                tl.Y = (float)(boundsRect.Y + h2);

                tr.X = (float)(boundsRect.Left + w1);
                tr.Y = boundsRect.Y;

                br.X = boundsRect.Right;
                br.Y = (float)(boundsRect.Bottom - h2);

                bl.X = (float)(boundsRect.Right - w1);
                bl.Y = boundsRect.Bottom;
            }
            else
            {
                tl.X = (float)(boundsRect.X + w1);
                tl.Y = boundsRect.Y;

                tr.X = boundsRect.Right;
                tr.Y = (float)(boundsRect.Y + h1);

                br.X = (float)(boundsRect.Right - w1);
                br.Y = boundsRect.Bottom;

                bl.X = boundsRect.X;
                bl.Y = (float)(boundsRect.Bottom - h1);
            }

            PointF centre = new PointF();
            centre.X = boundsRect.X + boundsRect.Width / 2;
            centre.Y = boundsRect.Y + boundsRect.Height / 2;

            // Rotating by the negated angle undoes the tilt, so the corners line up with the axes
            // before width and height are measured.
            return DeRotateDeskewRect(RotationHelper.Degree2Radian(-angleDegrees), centre, tl, tr, bl, br);
        }

        /// <summary>
        /// Moves the corners so the centre is the origin and rotates each one with
        /// RotationHelper.RotatePoint. Width is then the X gap from tl to tr, and height is the Y
        /// gap from tl to bl, so only those three corners set the size. The rectangle is finally
        /// placed so that its middle is the given centre.
        /// </summary>
        private static RectangleF DeRotateDeskewRect(double angleRadians, PointF centre, PointF tl, PointF tr, PointF bl, PointF br)
        {
            RectangleF rect = new RectangleF(0, 0, 0, 0);

            PointF tl_r = TranslatePointAroundOrigin(tl, centre);
            PointF tr_r = TranslatePointAroundOrigin(tr, centre);
            PointF bl_r = TranslatePointAroundOrigin(bl, centre);
            PointF br_r = TranslatePointAroundOrigin(br, centre);

            tl_r = RotationHelper.RotatePoint(tl_r, angleRadians);
            tr_r = RotationHelper.RotatePoint(tr_r, angleRadians);
            bl_r = RotationHelper.RotatePoint(bl_r, angleRadians);
            br_r = RotationHelper.RotatePoint(br_r, angleRadians);

            rect.Width = tr_r.X - tl_r.X;
            rect.Height = bl_r.Y - tl_r.Y;

            rect.X = centre.X - rect.Width / 2;
            rect.Y = centre.Y - rect.Height / 2;

            return rect;
        }

        private static PointF TranslatePointAroundOrigin(PointF pt, PointF centre)
        {
            PointF point = new PointF();
            point.X = pt.X - centre.X;
            point.Y = pt.Y - centre.Y;
            return point;
        }

        public static bool FindDeskewRectPoints(out double w1, out double w2, out double h1, out double h2, double angleDegrees, double rectWidth, double rectHeight)
        {
            w1 = w2 = h1 = h2 = 0;
            double angle = angleDegrees;

            double maxDegrees;
            // The limit angle is atan(width/height), about 36.2 degrees for the 2583 by 3528 test
            // page. Past it the method returns false with every output left at zero.
            maxDegrees = Math.Atan(rectWidth / rectHeight) * 180.0 / Math.PI;

            double degrees = Math.Abs(angleDegrees);

            if (maxDegrees < degrees)
            {
                // These points will place the corners of the rectangle outside the rectangle
                // like a vice. after trying several methods (including rotating rect, this 
                // appears to be the best way.
                // Values should not be negative so not found.
                return false;
            }

            if (angle < 0)
            {
                // A negative tilt is solved as its complement, so -1.6 becomes 88.4 degrees and
                // the same formulas serve both directions.
                angle = 90.0 + angle;
            }

            double tmp = Math.Tan(angle * Math.PI / 180.0);

            double btmp = tmp * tmp;

            // With t = tan(angle), the offsets satisfy h1 = w2·t and w1 = h2·t, together with w1 +
            // w2 = width and h1 + h2 = height. For example, 1.6 degrees on 2583 by 3528 gives t ≈
            // 0.02793, h2 ≈ 3458.6, h1 ≈ 69.4, w2 ≈ 2486.4 and w1 ≈ 96.6. At exactly 45 degrees t²
            // - 1 is zero, so the division gives infinity or NaN.
            h2 = (rectWidth * tmp - rectHeight) / (btmp - 1);
            h1 = rectHeight - h2;

            w2 = (rectHeight * tmp - rectWidth) / (btmp - 1);
            w1 = rectWidth - w2;

            return true;
        }

        /// <summary>
        /// Runs the positive-angle path on a fixed 2583 by 3528 rectangle moved to X 2649 at 1.6
        /// degrees. The resulting rectangle is discarded, so this only exercises the calculation.
        /// </summary>
        public static void FindDeskewTest()
        {
            double w1, w2, h1, h2;

            double width = 2583, height = 3528;
            double deskew = 1.6;

            FindDeskewRectPoints(out w1, out w2, out h1, out h2, deskew, width, height);

            RectangleF rect = new RectangleF(0, 0, (float)width, (float)height);
            rect.X = 2649;
            rect.Y = 0;

            PointF tl = new PointF(), tr = new PointF(), bl = new PointF(), br = new PointF();

            tl.X = (float)(rect.X + w1);
            tl.Y = rect.Y;

            tr.X = rect.Right;
            tr.Y = (float)(rect.Y + h1);

            br.X = (float)(rect.Right - w1);
            br.Y = rect.Bottom;

            bl.X = rect.X;
            bl.Y = (float)(rect.Bottom - h1);

            PointF centre = new PointF();
            centre.X = rect.X + rect.Width / 2;
            centre.Y = rect.Y + rect.Height / 2;

            DeRotateDeskewRect(RotationHelper.Degree2Radian(-deskew), centre, tl, tr, bl, br);
        }
    }
}
