namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// Asks the operator to confirm a language change, which ends the program: a MessageDialog
    /// with OK and Cancel; OK gives a true result.
    /// </summary>
    public class ChangeLanguageOKDialog : MessageDialog
    {
        public ChangeLanguageOKDialog() : base(Properties.Resources.ChangeLanguageString)
        {
            message.Text = Properties.Resources.SystemRestartString;
        }
    }
}
