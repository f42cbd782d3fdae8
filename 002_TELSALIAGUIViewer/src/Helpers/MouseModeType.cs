/*
 * Mouse modes: one move mode, eight resize directions and two spine sides.
 */
namespace TELSALIA.GUI.Viewer.Helpers
{
    public enum MouseModeType
    {
        Move,
        ResizeN,
        ResizeNE,
        ResizeE,
        ResizeSE,
        ResizeS,
        ResizeSW,
        ResizeW,
        ResizeNW,
        SpineW,
        SpineE
    }
}
