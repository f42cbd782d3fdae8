/*
 * Cursor kinds the viewer can select; AppStarting comes first, so it is the default value.
 */
namespace TELSALIA.GUI.Viewer.Helpers
{
    public enum ViewerCursorType
    {
        AppStarting,
        Arrow,
        Wait,
        Cross,
        SizeAll,
        SizeNWSE,
        SizeNESW,
        SizeWE,
        SizeNS,
        Hand,
        None,
        ColorPicker
    }
}
