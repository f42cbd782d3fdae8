/*
 * A line tool that keeps its line, ImageLine, in image coordinates and edits it with the mouse.
 * The edit is a new draw, an endpoint drag or a whole-line move. In Enabled mode the edit is
 * chosen by hit-testing within MouseRadius. In the active modes it is forced by the ToolMode. The
 * line at mouse-down is kept as a snapshot, so each move is recomputed from it, and the style can
 * paint it next to the edited line. Angle and AngleChange report the line's orientation and its
 * rotation since the press. Paint maps both lines to window coordinates before the ILineStyle
 * draws them.
 */
using System;
using System.Drawing;
using TELSALIA.GUI.Viewer.Helpers;
using TELSALIA.GUI.Viewer.ExtensionMethods;
using TELSALIA.GUI.Viewer.Tools.LineStyles;

namespace TELSALIA.GUI.Viewer.Tools
{
  public class LineTool : BaseTool
  {
    public ILineStyle style;
    private LineF imageLineMouseDown;
    private LineF windowLine;
    private LineF windowLineMouseDown;
    private MouseModeType mouseMode;

    public LineTool(Setup setup)
      : base(setup)
    {
      this.style = (ILineStyle) new SolidLineStyle(setup);
      this.DefaultToolMode = ToolModeType.Hidden;
      // The hit radius is compared against window-space distances, because CheckBoundaries
      // measures from windowLine.
      this.MouseRadius = 25f;
    }

    private MouseModeType MouseMode
    {
      get => this.mouseMode;
      set
      {
        // Only Move, ResizeSE and ResizeNW are accepted. Any other value throws.
        switch (value)
        {
          case MouseModeType.Move:
          case MouseModeType.ResizeSE:
          case MouseModeType.ResizeNW:
            this.mouseMode = value;
            break;
          default:
            throw new Exception("Unsupported mode: " + this.mouseMode.ToString());
        }
      }
    }

    public LineF ImageLine { get; set; }

    public double Angle
    {
      get
      {
        LineF lineF1 = new LineF(0.0f, 0.0f, 1f, 0.0f);
        LineF lineF2 = this.ImageLine;
        double angle;
        // The loops fold the difference between the horizontal reference and the line into [−π/2,
        // π/2] by steps of π. A line and its reversed twin therefore report the same angle.
        // Example: 2.0 becomes 2.0 − π ≈ −1.14.
        for (angle = lineF1.Angle - lineF2.Angle; angle > 1.5707963267948966; angle -= Math.PI)
        { }
        for (; angle < -1.5707963267948966; angle += Math.PI)
        { }
        return angle;
      }
    }

    public double AngleInDegrees => 180.0 * this.Angle / Math.PI;
    
    public double AngleChange
    {
      get
      {
        // With no press in progress, AngleChange is 0. Otherwise one 2π correction moves the
        // change toward [−π, π]. Example: 3.5 becomes about −2.78.
        if (this.imageLineMouseDown.IsEmpty)
          return 0.0;
        double angle = this.imageLineMouseDown.Angle;
        LineF imageLine = this.ImageLine;
        double num = angle - imageLine.Angle;
        if (num > Math.PI)
          num -= 6.2831853071795862;
        if (num < -Math.PI)
          num += 6.2831853071795862;
        return num;
      }
    }

    public double AngleChangeInDegrees => 180.0 * this.AngleChange / Math.PI;

    public float Width => this.ImageLine.Width;

    public float Height => this.ImageLine.Height;

    public float Length => this.ImageLine.Length;

    public override bool WantMouse(PointF point, ref ViewerCursorType cursor)
    {
      // In the Active modes the mouse mode is forced wherever the pointer is. In ActiveResize the
      // endpoint nearest the pointer is chosen.
      switch (this.ToolMode)
      {
        case ToolModeType.Enabled:
          return this.CheckBoundaries(point, ref cursor);
        case ToolModeType.ActiveDraw:
          cursor = ViewerCursorType.Cross;
          this.MouseMode = MouseModeType.ResizeSE;
          return true;
        case ToolModeType.ActiveResize:
          cursor = ViewerCursorType.SizeNWSE;
          if (point.Distance(this.windowLine.Start) < point.Distance(this.windowLine.End))
            this.MouseMode = MouseModeType.ResizeNW;
          else
            this.MouseMode = MouseModeType.ResizeSE;
          return true;
        case ToolModeType.ActiveMove:
          cursor = ViewerCursorType.SizeAll;
          this.MouseMode = MouseModeType.Move;
          return true;
        default:
          return false;
      }
    }

    /// <summary>
    /// The start point is tested first, then the end point, then the segment itself, so near an
    /// endpoint resizing wins over moving. windowLine comes from the last Paint.
    /// </summary>
    private bool CheckBoundaries(PointF point, ref ViewerCursorType cursor)
    {
      if ((double) point.Distance(this.windowLine.Start) < (double) this.MouseRadius)
      {
        cursor = ViewerCursorType.SizeNWSE;
        this.MouseMode = MouseModeType.ResizeNW;
        return true;
      }
      if ((double) point.Distance(this.windowLine.End) < (double) this.MouseRadius)
      {
        cursor = ViewerCursorType.SizeNWSE;
        this.MouseMode = MouseModeType.ResizeSE;
        return true;
      }
      if ((double) point.Distance(this.windowLine) >= (double) this.MouseRadius)
        return false;
      cursor = ViewerCursorType.SizeAll;
      this.MouseMode = MouseModeType.Move;
      return true;
    }

    public override void MouseDown(PointF point)
    {

      // A new draw starts as a zero-length line at the pointer. Because WantMouse set ResizeSE,
      // later moves stretch its end.
      if (this.ToolMode == ToolModeType.ActiveDraw)
      {
        PointF imageCoordinates = point.Window2ImageCoordinates(this.Setup.Sizes);
        this.ImageLine = new LineF(imageCoordinates, imageCoordinates);
      }
      this.imageLineMouseDown = this.ImageLine;
    }

    public override void MouseMoved(PointF point)
    {
      // Each move restarts from the press snapshot, so the result depends only on the press point
      // and the current point.
      this.ImageLine = this.imageLineMouseDown;
      switch (this.MouseMode)
      {
        case MouseModeType.Move:
          // The pointer's window-space displacement since the press is converted to an image-space
          // offset and added to both ends.
          SizeF offset = (point - this.Setup.Mouse.ButtonDownLocation.ToSizeF()).ToSizeF().Window2ImageCoordinates(this.Setup.Sizes);
          this.ImageLine += offset;
          break;
        case MouseModeType.ResizeNW:
          this.ImageLine = new LineF(point.Window2ImageCoordinates(this.Setup.Sizes), this.ImageLine.End);
          break;
        case MouseModeType.ResizeSE:
          this.ImageLine = new LineF(this.ImageLine.Start, point.Window2ImageCoordinates(this.Setup.Sizes));
          break;
      }
    }

    protected override void PostMouseUp()
    {
      base.PostMouseUp();
      // Clearing the snapshot stops the original line from being painted and makes AngleChange 0.
      this.imageLineMouseDown = LineF.Empty;
    }

    public override void Paint(FastImage image)
    {
      if (!this.Visible)
        return;
      this.UpdateCoordinates();
      image.Graphics.RenderOptions(GraphicsExtensions.RenderOptionsType.Other);
      // The original line is only present during a drag, because PostMouseUp clears the snapshot.
      if (!this.windowLineMouseDown.IsEmpty)
        this.style.PaintOriginal(image.Graphics, this.windowLineMouseDown);
      if (!this.windowLine.IsEmpty)
        this.style.Paint(image.Graphics, this.windowLine);
      // Guide marks are drawn only while resizing.
      if (this.ToolMode != ToolModeType.ActiveResize)
        return;
      this.style.PaintGuidemarks(image.Graphics, this.windowLine);
    }

    private void UpdateCoordinates()
    {
      LineF imageLine = this.ImageLine;
      // Both lines are remapped on every paint, so they follow zoom and panning.
      this.windowLine = imageLine.Image2WindowCoordinates(this.Setup.Sizes);
      imageLine = this.imageLineMouseDown;
      this.windowLineMouseDown = imageLine.Image2WindowCoordinates(this.Setup.Sizes);
    }
  }
}
