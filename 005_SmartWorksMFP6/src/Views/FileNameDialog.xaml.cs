/*
 * Lets the user edit a file name, starting from the name passed in. The app's CheckValidFileChar
 * filters characters as they are typed, and OK rechecks the whole text before storing it in
 * filename and closing with DialogResult true. Cancel closes with DialogResult false.
 */
using System.Windows;
using System.Windows.Input;
using SmartWorks_MFP6.Controls;
using SmartWorks_MFP6.Properties;

namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Interaction logic for FileNameDialog.xaml
    /// </summary>
    public partial class FileNameDialog : BaseDia
    {
        /// <summary>
        /// The caller reads this after the dialog closes; it holds a name only when OK accepted
        /// one.
        /// </summary>
        public string filename = string.Empty;
        App       pApp                          =   (App)Application.Current;

        public FileNameDialog(string originalNameStr)
        {
            InitializeComponent();

            FileNameItem.title.Text                     =   Properties.Resources.FileNameString;
            FileNameItem.tBox.Text                      =   originalNameStr;
            okStack.okButton.title.Text                 =   Properties.Resources.OkString;

            FileNameItem.tBox.PreviewTextInput          +=  OnPreviewFilnameChange;
            okStack.okButton.hitButton.Click            +=  OnOkButton;
            okStack.cancelButton.hitButton.Click        +=  OnCancel;
        }

        /// <summary>
        /// Only the first character of each text input is checked; marking the event handled keeps
        /// that input out of the box, and empty input is always swallowed.
        /// </summary>
        private void OnPreviewFilnameChange(object sender, TextCompositionEventArgs e)
        {
            string text =   e.Text;
            if (text != "")
            {
                if(pApp.CheckValidFileChar(text[0]) == false)
                {
                    e.Handled   =   true;
                    return;
                }
            }
            else
            {
                e.Handled   =   true;
            }
        }

        void OnCancel(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void OnOkButton(object sender, RoutedEventArgs e)
        {
            // Cleared first so a rejected attempt never leaves an earlier name behind.
            filename    =   string.Empty;

            if (string.IsNullOrWhiteSpace(FileNameItem.tBox.Text))
                return;

            bool isValid    =   false;

            // back door attempt to keep out invalid chars
            for (int index = 0; index < FileNameItem.tBox.Text.Length; index++)
            {
                char c = FileNameItem.tBox.Text[index];
                if (pApp.CheckValidFileChar(c) == false)
                {
                    // isValid turns true once any character fails CheckValidFileChar, so true
                    // below means the name is rejected.
                    isValid = true;
                }
            }

            // show an error and come back
            if (isValid == true)
            {
                BaseMessageDialog.ShowDialog(Properties.Resources.InvalidNameString, false, true);
                return;
            }

            filename            =   FileNameItem.tBox.Text;

            DialogResult        =   true;
            Close();
        }

        private void BaseDia_Loaded(object sender, RoutedEventArgs e)
        {
            // Centres horizontally only: a screen 1920 wide and a dialog 600 wide give Left = 960
            // - 300 = 660.
            this.Left   =   (SystemParameters.PrimaryScreenWidth / 2) - (this.Width / 2);
        }
    }
}
