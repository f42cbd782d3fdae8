/*
 * Asks for a folder alias, prefilled with the given name when it is not null and capped at 20
 * typed characters. Pressing OK copies the box text into the public name field and closes with
 * DialogResult true.
 */
using SmartWorks_MFP6.Controls;
using SmartWorks_MFP6.Properties;
using System.Windows;

namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Interaction logic for FolderAliasDia.xaml
    /// </summary>
    public partial class FolderAliasDia : Window
    {
        public string name = "";
        public FolderAliasDia(string startName)
        {
            InitializeComponent();

            title.Text                                      =   Properties.Resources.FolderAliasString;

            AliasControl.title.Text                         =   Properties.Resources.FolderAliasString;

            if ( startName != null)
            {
                AliasControl.tBox.Text                      =   startName;
            }
            // MaxLength limits only what the user types, so a startName longer than 20 characters
            // set above is kept whole.
            AliasControl.tBox.MaxLength                     =   20;

            okStack.okButton.hitButton.Click                +=  OnOkButton;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
           this.Left                                        =   (SystemParameters.PrimaryScreenWidth / 2) - (this.Width / 2);
        }

        private void OnOkButton(object sender, RoutedEventArgs e)
        {
            // The text is taken as is, so name may be empty.
            name                                            =   AliasControl.tBox.Text;

            DialogResult                                    =   true;
            Close();
        }
    }
}
