namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// The home page's USB stick button: a GraphicButton that shows the USB stick graphic.
    /// </summary>
    public class UsbStickButton : GraphicButton
    {
        public UsbStickButton()
        {
            contentControl1.Content = "USB_STICK";
        }
    }
}
