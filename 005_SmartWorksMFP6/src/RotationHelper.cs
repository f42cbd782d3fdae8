using System;
using System.Drawing;

namespace SmartWorks_MFP6 {
  /// <summary>
  /// Maps points and rectangles between original image coordinates and the rotated, mirrored view.
  /// Rotation is about the origin, then shifted back into positive coordinates.
  /// </summary>
  public static class RotationHelper {

    /// <summary>
    /// Calculate an updated center point based on a new rotation angle and the original image's size
    /// </summary>
    /// <param name="currentCenter"></param>
    /// <param name="oldAngleDegrees"></param>
    /// <param name="newAngleDegrees"></param>
    /// <param name="imageSize"></param>
    /// <returns></returns>
    public static System.Drawing.PointF RecalculateCenter(PointF currentCenter,
                                                          double oldAngleDegrees, double newAngleDegrees, 
                                                          bool mirror, bool mirrorY,
                                                          Size imageSize) {
      // Undoes the old angle to reach original coordinates, then applies the new one. Both steps
      // use the same mirror flags.
      var origCoords = RotationHelper.FromRotatedCoordinates(currentCenter, oldAngleDegrees, mirror, mirrorY, imageSize);
      var newCoords = RotationHelper.ToRotatedCoordinates(origCoords, newAngleDegrees, mirror, mirrorY, imageSize);
      return newCoords;
    }

    /// <summary>
    /// Calculates the original image coordinates for a specific coordinate in the current rotation
    /// </summary>
    /// <param name="rotatedPoint"></param>
    /// <param name="angleDegrees"></param>
    /// <param name="imageSize"></param>
    /// <returns></returns>
    public static PointF FromRotatedCoordinates(PointF rotatedPoint, double angleDegrees, bool mirror, bool mirrorY, Size imageSize) {
      // Normalizing must come first because GetTranslation picks its branch from the angle's sign
      // and size.
      angleDegrees = NormalizeDegrees(angleDegrees);
      double angleRadians = Degree2Radian(angleDegrees);

      // Calculate the translation of our coordinates
      SizeF translation = GetTranslation(rotatedPoint, imageSize, angleRadians);

      // Translate back from our rotation
      PointF point = RotatePoint(new PointF(rotatedPoint.X - translation.Width, rotatedPoint.Y - translation.Height), -angleRadians);


      // Mirroring comes after un-rotating, the reverse of ToRotatedCoordinates, so the two stay
      // inverses.
      if (mirror == true) {                   // this is getting mirrored for the F4200.  We need to set the X coordinated
        point.X = imageSize.Width - point.X;    // to be mirror flipped.
      }

      if (mirrorY == true) {
        point.Y = imageSize.Height - point.Y;    
      }



      return point;
    }


    /// <summary>
    /// Calculates the rotated coordinates for the specific coordinate of the original rotation
    /// </summary>
    /// <param name="point"></param>
    /// <param name="angleDegrees"></param>
    /// <param name="imageSize"></param>
    /// <returns></returns>
    public static PointF ToRotatedCoordinates(PointF point, double angleDegrees, bool mirror, bool mirrorY, Size imageSize) {
      angleDegrees = NormalizeDegrees(angleDegrees);
      double angleRadians = Degree2Radian(angleDegrees);

      // Mirroring comes before rotating. FromRotatedCoordinates undoes these steps in the opposite
      // order.
      if (mirror == true) {                   // mirror has already been flipped.  We need to unflip it to calculate old cent
        point.X = imageSize.Width - point.X;
      }

      if (mirrorY == true) {
        point.Y = imageSize.Height - point.Y;    
      }


      // Rotate back our point
      PointF rotatedPoint = RotatePoint(point, angleRadians);

      // Calculate the translation based on our image size
      SizeF translation = GetTranslation(rotatedPoint, imageSize, angleRadians);

      // Example: at 90° on a 100x50 image, (100,0) rotates to (0,100), and the width shift of 50
      // gives (50,100).
      return new PointF(rotatedPoint.X + translation.Width, rotatedPoint.Y + translation.Height);
    }

    /// <summary>
    /// Transform a Rectangle to a new rotation w/o changing the actual rotation or underlying image
    /// </summary>
    /// <param name="rect"></param>
    /// <param name="rotationDegrees"></param>
    /// <returns></returns>
    public static RectangleF RectToRotatedCoordinates(RectangleF rect, double rotationDegrees, double alignmentDegree, 
                                                      bool mirror, bool mirrorY,
                                                      Size imageSize) {
      var c = new PointF(rect.Left + (rect.Width / 2), rect.Top + (rect.Height / 2));
      // With mirroring, an odd whole-number width moves the centre one unit right. Fractional
      // widths never match the modulo test.
      if (mirror == true && 1.0 == rect.Width % 2) {
        c.X = c.X + 1;
      }


      // The centre uses rotation plus alignment, but the width/height swap below depends on
      // rotationDegrees alone.
      c = RotationHelper.ToRotatedCoordinates(c, rotationDegrees + alignmentDegree, mirror, mirrorY, imageSize);

      var diameter = RotateDiameterIfNeeded(rect.Size, rotationDegrees);

      return CreateRectangleF(c, diameter);
    }

    /// <summary>
    /// Transforms a rectangle from a rotation (calculates original coordinates w/o changing underlying image)
    /// </summary>
    /// <param name="rect"></param>
    /// <param name="rotationDegrees"></param>
    /// <returns></returns>
    public static RectangleF RectFromRotatedCoordinates(RectangleF rect, double rotationDegrees, double alignmentDegree, 
                                                        bool useMirroring, bool mirrorY,
                                                        Size imageSize) {
      var c = new PointF(rect.Left + (rect.Width / 2), rect.Top + (rect.Height / 2));


      // Same split as in RectToRotatedCoordinates: alignment affects the centre only, not the size
      // swap.
      c = RotationHelper.FromRotatedCoordinates(c, rotationDegrees + alignmentDegree, useMirroring, mirrorY, imageSize);


      var diameter = RotateDiameterIfNeeded(rect.Size, rotationDegrees);

      return CreateRectangleF(c, diameter);
    }


    /// <summary>
    /// Formats an angle between -180° and 180°
    /// </summary>
    /// <param name="angle"></param>
    /// <returns></returns>
    public static double NormalizeDegrees(double angle) {
      // The result lies in [-180, 180]: 270 gives -90, 540 gives 180, -540 gives -180.
      while (angle > 180) { angle -= 360; }
      while (angle < -180) { angle += 360; }
      return angle;
    }

    /// <summary>
    /// Convert decimal degrees to radians
    /// </summary>
    /// <param name="angle"></param>
    /// <returns></returns>
    public static double Degree2Radian(double angle) {
      return (Math.PI * angle) / 180;
    }

    /// <summary>
    /// Rotate a point by a radian value
    /// </summary>
    /// <param name="point"></param>
    /// <param name="angleRadians"></param>
    /// <returns></returns>
    public static PointF RotatePoint(PointF point, double angleRadians) {
      // Positive angles turn +X toward +Y. With screen Y pointing down, this is clockwise.
      return new PointF((float)((point.X * Math.Cos(angleRadians)) - (point.Y * Math.Sin(angleRadians))),
          (float)((point.X * Math.Sin(angleRadians)) + (point.Y * Math.Cos(angleRadians))));
    }

    /// <summary>
    /// Calculate the translation of our coordinates based on our angle and image size
    /// </summary>
    /// <param name="point"></param>
    /// <param name="imageSize"></param>
    /// <param name="angleRadians"></param>
    /// <returns></returns>
    private static SizeF GetTranslation(PointF point, Size imageSize, double angleRadians) {
      // Offset that moves the rotated image back to start at (0,0). At 180° it is (W,H), since
      // (W,H) rotates to (-W,-H). At 90° it is (H,0), and at -90° it is (0,W).
      SizeF translation = SizeF.Empty;

      // Only angles strictly beyond ±90° use both dimensions. Exactly ±90° falls into the last
      // branch.
      if (angleRadians < -(Math.PI / 2)) {
        translation.Width = (float)(imageSize.Width * Math.Cos(Math.PI - Math.Abs(angleRadians)));
        translation.Height = (float)((imageSize.Width * Math.Sin(Math.PI - Math.Abs(angleRadians)))
            + (imageSize.Height * Math.Cos(Math.PI - Math.Abs(angleRadians))));
      } else if (angleRadians > (Math.PI / 2)) {
        translation.Width = (float)((imageSize.Width * Math.Cos(Math.PI - Math.Abs(angleRadians)))
            + (imageSize.Height * Math.Sin(Math.PI - Math.Abs(angleRadians))));
        translation.Height = (float)(imageSize.Height * Math.Cos(Math.PI - Math.Abs(angleRadians)));
      } else {
        if (angleRadians < 0) {
          translation.Height = (float)(-imageSize.Width * Math.Sin(angleRadians));
        } else {
          translation.Width = (float)(imageSize.Height * Math.Sin(angleRadians));
        }
      }

      return translation;
    }

    private static SizeF RotateDiameterIfNeeded(SizeF diameter, double rotationDegrees) {
      if (Has90DegreeRotation(rotationDegrees)) {
        var t = diameter.Width;
        diameter.Width = diameter.Height;
        diameter.Height = t;
      }

      return diameter;
    }

    private static RectangleF CreateRectangleF(PointF center, SizeF diameter) {
      float x = center.X - (diameter.Width / 2);
      float y = center.Y - (diameter.Height / 2);
      float width = diameter.Width;
      float height = diameter.Height;
      return new RectangleF(x, y, width, height);
    }

    /// <summary>
    /// True within 0.1° of ±90, so 270 (as -90) swaps width and height, while 0 and 180 keep them.
    /// </summary>
    private static bool Has90DegreeRotation(double rotationDegrees) {
      rotationDegrees = NormalizeDegrees(rotationDegrees);
      rotationDegrees = Math.Abs(rotationDegrees);
      return Math.Abs(90 - rotationDegrees) < 0.1;
    }
  }
}
