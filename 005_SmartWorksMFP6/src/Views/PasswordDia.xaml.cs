/*
 * Titled password prompt built on BaseDia: the constructor sets the heading and localized button
 * captions, can pre-fill the password box, and wires OK and Cancel to close with DialogResult true
 * or false.
 */
using System.Windows;
using System.Windows.Controls;
using SmartWorks_MFP6.Controls;

namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Interaction logic for PasswordDia.xaml
    /// </summary>
    public partial class PasswordDia : BaseDia
    {
        public PasswordDia(string titleStr, string passStr = null)
        {
            InitializeComponent();

            title.Text = titleStr;

            okCancelStack.okButton.title.Text = Properties.Resources.OkString;
            okCancelStack.okButton.hitButton.Click += OnOkButton;
            okCancelStack.cancelButton.title.Text = Properties.Resources.CancelString;
            okCancelStack.cancelButton.hitButton.Click += OnCancelButton;

            // A null passStr leaves the password box unchanged.
            if( passStr != null )
            {
                pass.Password = passStr;
            }
        }

        void OnCancelButton(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        void OnOkButton(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Only Left is set, which centres the window horizontally on the primary screen: a
            // 1920-wide screen and a 600-wide window give Left 660. The vertical position is left
            // as it was.
            this.Left = (System.Windows.SystemParameters.PrimaryScreenWidth / 2) - (this.Width / 2);
        }
    }
}
