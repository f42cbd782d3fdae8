/*
 * Turns the rectangle tool into a one-shot colour picker. The tool is either hidden or actively
 * drawing; while it accepts the mouse it shows the colour-picker cursor, and once the drag ends it
 * hides itself again.
 */
namespace TELSALIA.GUI.Viewer.Tools
{
    using System.Collections.Generic;
    using System.Drawing;

    using TELSALIA.GUI.Viewer.Helpers;

    public class ColorPickerTool : RectangleTool
    {
        #region Initialization

        public ColorPickerTool(Setup setup) : base(setup)
        {
            this.ValidToolModes = new List<ToolModeType> { ToolModeType.Hidden, ToolModeType.ActiveDraw };
            this.ToolMode = ToolModeType.Hidden;

            // Style is set by Toolbox
        }

        #endregion

        #region BassTool overrides

        /// <summary>
        /// The base class decides whether the point is wanted; this override only swaps the cursor
        /// that is reported.
        /// </summary>
        public override bool WantMouse(PointF point, ref ViewerCursorType cursor)
        {
            var move = base.WantMouse(point, ref cursor);
            if (move)
            {
                cursor = ViewerCursorType.ColorPicker;
            }

            return move;
        }

        /// <summary>
        /// Going back to Hidden after a draw means each activation picks exactly once.
        /// </summary>
        protected override void PostMouseUp()
        {
            if (this.ToolMode == ToolModeType.ActiveDraw)
            {
                this.ToolMode = ToolModeType.Hidden;
            }
        }

        #endregion
    }
}
