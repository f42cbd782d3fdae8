namespace TELSALIA.GUI.Viewer.Tools
{
    using System;
    using System.Drawing;

    using TELSALIA.GUI.Viewer.ExtensionMethods;
    using TELSALIA.GUI.Viewer.Helpers;

    /// <summary>
    /// A rectangle in image coordinates (paper frame, selection). It is drawn with a drag in
    /// ActiveDraw, moved by its center square or resized by its edges and corners when Enabled,
    /// and follows any drag in ActiveMove or ActiveResize.
    /// </summary>
    public class RectangleTool : BaseTool
    {
        #region Initialization

        public RectangleTool(Setup setup) : base(setup)
        {
            this.DefaultToolMode = ToolModeType.Hidden;
            // The grab distance is measured in window pixels.
            this.MouseRadius = 25f;
        }

        #endregion

        #region Public properties

        private RectangleF windowCoordinates;
        private RectangleF imageCoordinates;
        private RectangleF imageCoordinatesMouseDown;
        private RectangleF centerWindowCoordinates;
        private MouseModeType mouseMode;

        public RectangleF ImageCoordinates
        {
            get => this.imageCoordinates;
            // Stored normalized, so width and height are non-negative.
            set => this.imageCoordinates = value.Normalize();
        }

        public RectangleStyles.IRectangleStyle Style { get; set; }

        #endregion

        #region BaseTool overrides

        /// <summary>
        /// Besides answering, this sets the mouse mode the following drag uses.
        /// </summary>
        public override bool WantMouse(PointF point, ref ViewerCursorType cursor)
        {
            switch (this.ToolMode)
            {
                case ToolModeType.Enabled:
                    return this.CheckBoundaries(point, ref cursor);

                case ToolModeType.ActiveDraw:
                    cursor = ViewerCursorType.Cross;
                    this.mouseMode = MouseModeType.ResizeSE;
                    return true;

                case ToolModeType.ActiveResize:
                    this.UpdateWindowCoordinates();
                    cursor = this.DetermineResizeMode(point);
                    return true;

                case ToolModeType.ActiveMove:
                    cursor = ViewerCursorType.SizeAll;
                    this.mouseMode = MouseModeType.Move;
                    return true;

                default:
                    return false;
            }
        }

        private bool CheckBoundaries(PointF point, ref ViewerCursorType cursor)
        {
            // An empty rectangle means none is set, so there is nothing to hit.
            if (this.imageCoordinates.IsEmpty)
            {
                return false;
            }

            this.UpdateWindowCoordinates();

            if (this.centerWindowCoordinates.Contains(point))
            {
                cursor = ViewerCursorType.SizeAll;
                this.mouseMode = MouseModeType.Move;
                return true;
            }

            // Within MouseRadius of an edge, inside or outside.
            if (this.windowCoordinates.AddInflate(this.MouseRadius).Contains(point)
                && !this.windowCoordinates.AddInflate(-this.MouseRadius).Contains(point))
            {
                cursor = this.DetermineResizeMode(point);
                return true;
            }

            return false;
        }

        private ViewerCursorType DetermineResizeMode(PointF point)
        {
            var resultTuple = ResizeMode.CheckRectangle(point, this.windowCoordinates);
            this.mouseMode = resultTuple.mouseMode;
            return resultTuple.cursor;
        }

        public override void MouseDown(PointF point)
        {
            // Drawing starts as an empty rectangle at the press point.
            if (this.ToolMode == ToolModeType.ActiveDraw)
            {
                this.imageCoordinates = new RectangleF(point, SizeF.Empty).Window2ImageCoordinates(this.Setup.Sizes);
            }

            this.imageCoordinatesMouseDown = this.imageCoordinates;
        }

        public override void MouseMoved(PointF point)
        {
            // Each move rebuilds from the snapshot taken at the press, so movements never
            // accumulate.
            var diff = (point - this.Setup.Mouse.ButtonDownLocation.ToSizeF()).ToSizeF()
                       .Window2ImageCoordinates(this.Setup.Sizes);
            var rectangle = this.imageCoordinatesMouseDown;

            switch (this.mouseMode)
            {
                case MouseModeType.Move:
                    rectangle = rectangle.AddOffset(diff.ToPointF());
                    break;

                case MouseModeType.ResizeN:
                case MouseModeType.ResizeNE:
                case MouseModeType.ResizeNW:
                    rectangle.Y += diff.Height;
                    rectangle.Height -= diff.Height;
                    break;

                case MouseModeType.ResizeS:
                case MouseModeType.ResizeSE:
                case MouseModeType.ResizeSW:
                    rectangle.Height += diff.Height;
                    break;
            }

            switch (this.mouseMode)
            {
                case MouseModeType.ResizeW:
                case MouseModeType.ResizeNW:
                case MouseModeType.ResizeSW:
                    rectangle.X += diff.Width;
                    rectangle.Width -= diff.Width;
                    break;

                case MouseModeType.ResizeE:
                case MouseModeType.ResizeNE:
                case MouseModeType.ResizeSE:
                    rectangle.Width += diff.Width;
                    break;
            }

            // An edge dragged past the opposite one turns the rectangle over.
            this.ImageCoordinates = rectangle;
        }

        private void UpdateWindowCoordinates()
        {
            this.windowCoordinates = this.imageCoordinates.Image2WindowCoordinates(this.Setup.Sizes);
            // Center square side is the smallest of 25, width/6 and height/6 in window units.
            float side = Math.Min(Math.Min(25, this.windowCoordinates.Width / 6f), this.windowCoordinates.Height / 6f);
            this.centerWindowCoordinates = RectangleFactory.CreateFromCenter(this.windowCoordinates.GetCenter(), new SizeF(side, side));
        }

        public override void Paint(FastImage image)
        {
            if (!this.Visible)
            {
                return;
            }

            this.UpdateWindowCoordinates();

            if (this.windowCoordinates.IsEmpty)
            {
                return;
            }

            image.Graphics.RenderOptions(GraphicsExtensions.RenderOptionsType.Other);

            this.Style.Paint(image.Graphics, this.windowCoordinates);
            // The center square is drawn only when Enabled, and guide marks only during a resize.
            switch (this.ToolMode)
            {
                case ToolModeType.Enabled:
                    this.Style.PaintCenter(image.Graphics, this.centerWindowCoordinates);
                    break;

                case ToolModeType.ActiveResize:
                    this.Style.PaintGuidemarks(image.Graphics, this.windowCoordinates);
                    break;
            }
        }

        #endregion
    }
}
