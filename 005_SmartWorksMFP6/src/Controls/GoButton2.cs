namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// The preview's go button: the same control as GoButton (ShowBusy, ShowWait, ShowEnabled,
    /// hitButton) under the name the preview's XAML uses.
    /// </summary>
    public class GoButton2 : GoButton
    {
    }
}
