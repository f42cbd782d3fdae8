namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// The preview's home button: a GraphicButton (contentControl1, hitButton) under the name the
    /// preview's XAML uses.
    /// </summary>
    public class HomeButton : GraphicButton
    {
    }
}
