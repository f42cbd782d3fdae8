/*
 * Tool states: hidden, disabled, enabled, or actively drawing, moving or resizing.
 */
namespace TELSALIA.GUI.Viewer.Helpers
{
    public enum ToolModeType
    {
        Hidden,
        Disabled,
        Enabled,
        ActiveDraw,
        ActiveMove,
        ActiveResize
    }
}
