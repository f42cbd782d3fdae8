using System;
using System.Drawing;
using TELSALIA.Logic.TaskWrapper.Memory;

namespace TELSALIA.GUI.Viewer
{
    /// <summary>
    /// The state the viewer and its tools share: the engine's viewer chain, the sizes, the view
    /// filters, the mouse and the colours.
    /// </summary>
    public class Setup
    {
        /// <summary>
        /// A field, so the chain's functions and callbacks can be set in place.
        /// </summary>
        public ViewerChainOptions ViewerOptions;

        public ViewerSizes Sizes { get; } = new ViewerSizes();

        public ViewerFilters Filters { get; } = new ViewerFilters();

        public ViewerMouse Mouse { get; } = new ViewerMouse();

        public ViewerColors Colors { get; } = new ViewerColors();

        public string IccSource { get; set; } = "";
    }

    /// <summary>
    /// Window is the control's size in pixels. Image is the size of the engine's data as it is
    /// shown, i.e. after rotation. ImageSelection is the part of that data the window shows, in
    /// image coordinates; it has the window's aspect, so Window.Width / ImageSelection.Width is
    /// the zoom.
    /// </summary>
    public class ViewerSizes
    {
        public SizeF Window { get; set; }

        public SizeF Image { get; set; }

        public RectangleF ImageSelection { get; set; }
    }

    public class ViewerFilters
    {
        public float Zoom { get; set; } = 1;

        public float RotationInRadians { get; set; }

        public bool Mirror { get; set; }
    }

    public class ViewerMouse
    {
        public PointF ButtonDownLocation { get; set; }

        public PointF CurrentLocation { get; set; }

        public DateTime ButtonDownTime { get; set; }

        public bool IsButtonDown { get; set; }
    }

    public class ViewerColors
    {
        public Color Background { get; set; } = Color.Gray;
    }
}
