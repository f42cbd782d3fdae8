/*
 * Lets the user place and adjust a book outline on the image: an outer rectangle plus a centred
 * spine band whose half-width is SpineRadius, both kept in image coordinates. On each mouse query
 * and paint it converts them to window coordinates. WantMouse picks a mouse mode from where the
 * pointer is, whether that is the centre handle, the outer edge or the spine edge. MouseDown
 * stores a snapshot of the geometry. MouseMoved then rebuilds the geometry from that snapshot,
 * either from the drag offset or, in ActiveResize, from the pointer's absolute position, and
 * finally normalizes it so the spine never exceeds the book width.
 */
namespace TELSALIA.GUI.Viewer.Tools
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;

    using TELSALIA.GUI.Viewer.ExtensionMethods;
    using TELSALIA.GUI.Viewer.Helpers;

    public class BookTool : BaseTool
    {
        #region Initialization

        /// <summary>
        /// The tool starts hidden, and it can only be put into the move or draw modes that remain
        /// in ValidToolModes, which excludes ActiveMove and ActiveDraw.
        /// </summary>
        public BookTool(Setup setup) : base(setup)
        {
            this.DefaultToolMode = ToolModeType.Hidden;
            this.ValidToolModes.Remove(ToolModeType.ActiveMove);
            this.ValidToolModes.Remove(ToolModeType.ActiveDraw);
        }

        #endregion

        #region Public properties

        /// <summary>
        /// The window-space rectangles below are caches that UpdateWindowCoordinates recomputes
        /// from imageCoordinates and SpineRadius on every hit test and paint.
        /// </summary>
        private RectangleF windowCoordinates;
        private RectangleF imageCoordinates;
        /// <summary>
        /// Snapshots taken in MouseDown; each drag step starts again from them, so offsets are
        /// measured from the button-down point and errors do not add up across steps.
        /// </summary>
        private RectangleF imageCoordinatesMouseDown;
        private RectangleF centerWindowCoordinates;
        private float spineRadiusMouseDown;
        private RectangleF spineWindowCoordinates;
        private MouseModeType mouseMode;

        private readonly bool allowCenterMove = true;

        public RectangleF ImageCoordinates
        {
            get => this.imageCoordinates;
            set => this.imageCoordinates = value.Normalize();
        }

        public float SpineRadius { get; set; }

        public BookStyles.IBookStyle Style { get; set; }

        /// <summary>
        /// Records which edge, spine side or centre the pointer hit, so that MouseMoved and
        /// TouchResize know what to change.
        /// </summary>
        private MouseModeType MouseMode
        {
            get => this.mouseMode;
            set
            {
                if (value == MouseModeType.Move && !this.allowCenterMove)
                {
                    throw new Exception("Unsupported mode: " + mouseMode);
                }

                this.mouseMode = value;
            }
        }

        #endregion

        #region BassTool overrides

        /// <summary>
        /// This is not a pure query, because hit testing also sets MouseMode as a side effect. In
        /// ActiveResize the tool claims every point.
        /// </summary>
        public override bool WantMouse(PointF point, ref ViewerCursorType cursor)
        {
            switch (ToolMode)
            {
                case ToolModeType.Enabled:
                    return this.CheckBoundaries(ref point, ref cursor);

                case ToolModeType.ActiveResize:
                    cursor = DetermineResizeMode(point);
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// The centre handle is tested before the edges, so a small book whose centre square
        /// overlaps an edge band is moved rather than resized.
        /// </summary>
        private bool CheckBoundaries(ref PointF point, ref ViewerCursorType cursor)
        {
            // no image loaded?
            if (this.imageCoordinates.IsEmpty)
            {
                return false;
            }

            this.UpdateWindowCoordinates();

            // click on center of book
            if (allowCenterMove && this.centerWindowCoordinates.Contains(point))
            {
                cursor = ViewerCursorType.SizeAll;
                this.MouseMode = MouseModeType.Move;
                return true;
            }

            // click on exterior/spine/window edge of book
            if (this.NearRectangleEdge(point, this.windowCoordinates) || this.NearRectangleEdge(point, this.spineWindowCoordinates))
            {
                cursor = DetermineResizeMode(point);
                return true;
            }

            return false;
        }

        /// <summary>
        /// True only inside the band between the rectangle grown by MouseRadius and the same
        /// rectangle shrunk by MouseRadius.
        /// </summary>
        private bool NearRectangleEdge(PointF point, RectangleF rect)
        {
            // inside total area
            if (rect.AddInflate(this.MouseRadius).Contains(point))
            {
                // but not too deep
                return !rect.AddInflate(-MouseRadius).Contains(point);
            }
            return false;
        }

        private ViewerCursorType DetermineResizeMode(PointF point)
        {
            var resultTuple = ResizeMode.CheckBook(point, this.windowCoordinates, this.spineWindowCoordinates);
            this.MouseMode = resultTuple.mouseMode;
            return resultTuple.cursor;
        }

        /// <summary>
        /// The snapshot is taken even when the tool is not drawing, because MouseMoved always
        /// starts again from it.
        /// </summary>
        public override void MouseDown(PointF point)
        {
            // start drawing
            if (ToolMode == ToolModeType.ActiveDraw)
            {
                this.imageCoordinates = new RectangleF(point, SizeF.Empty).Window2ImageCoordinates(this.Setup.Sizes);
            }

            this.imageCoordinatesMouseDown = this.imageCoordinates;
            this.spineRadiusMouseDown = this.SpineRadius;
        }

        public override void MouseMoved(PointF point)
        {
            if (ToolMode == ToolModeType.ActiveResize)
            {
                this.TouchResize(point);
                return;
            }

            // inverted y direction
            var diff = (point - this.Setup.Mouse.ButtonDownLocation.ToSizeF()).ToSizeF()
                       .Window2ImageCoordinates(this.Setup.Sizes);

            // begin with previous coordinates
            this.imageCoordinates = this.imageCoordinatesMouseDown;
            this.SpineRadius = this.spineRadiusMouseDown;

            // initial height modification because of inverted top-bottom coordinates
            switch (this.MouseMode)
            {
                case MouseModeType.Move:
                    this.imageCoordinates = this.imageCoordinatesMouseDown.AddOffset(diff.ToPointF());
                    break;

                // North handles move the top edge, so Y moves by the offset and height shrinks by
                // the same amount, which keeps the bottom edge fixed.
                case MouseModeType.ResizeN:
                case MouseModeType.ResizeNE:
                case MouseModeType.ResizeNW:   // inverted: move down (i.e. top) and make smaller
                    this.imageCoordinates.Y += diff.Height;
                    this.imageCoordinates.Height -= diff.Height;
                    break;

                case MouseModeType.ResizeSE:
                case MouseModeType.ResizeS:
                case MouseModeType.ResizeSW:   // inverted: make higher (i.e. bigger)
                    this.imageCoordinates.Height += diff.Height;
                    break;
            }

            switch (this.MouseMode)
            {
                case MouseModeType.ResizeNE:
                // Inflate widens both sides by the offset, so the book stays centred horizontally.
                // For example, width 200 dragged 10 to the right becomes width 220 with X moved 10
                // to the left.
                case MouseModeType.ResizeE:
                case MouseModeType.ResizeSE:
                    this.imageCoordinates.Inflate(diff.Width, 0);
                    break;

                case MouseModeType.ResizeSW:
                case MouseModeType.ResizeW:
                case MouseModeType.ResizeNW:
                    this.imageCoordinates.Inflate(-diff.Width, 0);
                    break;

                // Spine drags change the radius, which is the same on both sides of the centre
                // line; the west handle uses the negated offset.
                case MouseModeType.SpineE:
                    this.SpineRadius += diff.Width;
                    break;

                case MouseModeType.SpineW:
                    this.SpineRadius -= diff.Width;
                    break;
            }

            this.NormalizeCoordinates();
        }

        /// <summary>
        /// Works from absolute positions rather than offsets. It writes into the snapshot fields,
        /// so each call builds on the previous one, and then copies the result into the live
        /// geometry.
        /// </summary>
        private void TouchResize(PointF location)
        {
            location = location.Window2ImageCoordinates(this.Setup.Sizes);

            switch (this.MouseMode)
            {
                case MouseModeType.ResizeN:
                case MouseModeType.ResizeNE:
                case MouseModeType.ResizeNW:
                    // This moves the rectangle so its top sits at the pointer's Y; the stored
                    // height is not changed.
                    this.imageCoordinatesMouseDown.Y = location.Y;
                    break;

                case MouseModeType.ResizeSE:
                case MouseModeType.ResizeS:
                case MouseModeType.ResizeSW:   // inverted: make higher (i.e. bigger)
                    this.imageCoordinatesMouseDown.Height = location.Y - this.imageCoordinatesMouseDown.Top;
                    break;
            }

            switch (this.MouseMode)
            {
                case MouseModeType.ResizeSW:
                case MouseModeType.ResizeW:
                case MouseModeType.ResizeNW:
                    // Inflating by Left minus the pointer X puts the left edge on the pointer and
                    // mirrors the right edge. For example, with Left 100, Right 300 and pointer X
                    // 80, the inflate is 20, giving Left 80 and Right 320.
                    this.imageCoordinatesMouseDown.Inflate(this.imageCoordinatesMouseDown.Left - location.X, 0);
                    break;

                case MouseModeType.ResizeNE:
                case MouseModeType.ResizeE:
                case MouseModeType.ResizeSE:
                    this.imageCoordinatesMouseDown.Inflate(location.X - this.imageCoordinatesMouseDown.Right, 0);
                    break;

                case MouseModeType.SpineW:
                case MouseModeType.SpineE:
                    // The radius is the horizontal distance from the book centre to the pointer,
                    // so either spine handle works the same way.
                    this.spineRadiusMouseDown = Math.Abs(this.imageCoordinatesMouseDown.GetCenter().X - location.X);
                    break;
            }

            this.imageCoordinates = this.imageCoordinatesMouseDown;
            this.SpineRadius = this.spineRadiusMouseDown;
            this.NormalizeCoordinates();
        }

        /// <summary>
        /// Called after every change, so the rules below hold whenever the user edits the book.
        /// </summary>
        private void NormalizeCoordinates()
        {
            // ensure that imageCoordinates has positive h/v values
            this.imageCoordinates = this.imageCoordinates.Normalize();
            this.SpineRadius = Math.Abs(this.SpineRadius);

            // prevent too small book size
            float xdiff = this.SpineRadius - (this.imageCoordinates.Width / 2f);
            if (xdiff > 0)
            {
                this.imageCoordinates.Inflate(xdiff, 0);
                this.SpineRadius -= xdiff;
            }
        }

        private void UpdateWindowCoordinates()
        {
            this.windowCoordinates = this.imageCoordinates.Image2WindowCoordinates(this.Setup.Sizes);
            // The centre handle is a square of at most 25 pixels per side, and at most a sixth of
            // the window width and height. For example, a 300×120 window gives min(25, 50, 20),
            // which is 20.
            float windowRatio = Math.Min(Math.Min(25, this.windowCoordinates.Width / 6f), this.windowCoordinates.Height / 6f);
            this.centerWindowCoordinates = RectangleFactory.CreateFromCenter(this.windowCoordinates.GetCenter(), new SizeF(windowRatio, windowRatio));

            float center = this.imageCoordinates.GetCenter().X;
            // The spine band spans the full book height and is centred on the book's horizontal
            // centre.
            var spine = new RectangleF(center - this.SpineRadius, this.imageCoordinates.Y, this.SpineRadius * 2, this.imageCoordinates.Height);
            this.spineWindowCoordinates = spine.Image2WindowCoordinates(this.Setup.Sizes);
        }

        public override void Paint(FastImage image)
        {
            // painting condition
            if (!this.Visible)
            {
                return;
            }

            this.UpdateWindowCoordinates();

            // This skips painting when no book has been placed yet. Style must be assigned before
            // this point; Toolbox does this when it creates the tool.
            if (this.windowCoordinates.IsEmpty)
            {
                return;
            }

            image.Graphics.RenderOptions(GraphicsExtensions.RenderOptionsType.Other);

            this.Style.Paint(image.Graphics, this.windowCoordinates, this.spineWindowCoordinates);
            // The centre handle is shown only while the tool is merely enabled, and the guide
            // marks only during an active resize.
            switch (ToolMode)
            {
                case ToolModeType.Enabled:
                    if (this.allowCenterMove)
                    {
                        this.Style.PaintCenter(image.Graphics, centerWindowCoordinates);
                    }

                    break;

                case ToolModeType.ActiveResize:
                    this.Style.PaintGuidemarks(image.Graphics, this.windowCoordinates, this.spineWindowCoordinates);
                    break;
            }
        }

        #endregion
    }
}
