namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// A text button of the hardware bar (such as Update): a DialogButton (title, hitButton) under
    /// the name the bar uses.
    /// </summary>
    public class HardwareButton : DialogButton
    {
    }
}
