/*
 * Asks for a preset name: the box starts with the passed text, takes at most 20 characters and
 * drops typed characters that the application's CheckValidFileChar rejects. OK closes the dialog
 * with DialogResult true only for non-empty text, which GetPresetName then returns.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Management;
using System.Windows.Threading;
using SmartWorks_MFP6.Controls;

namespace SmartWorks_MFP6.Views
{
    public partial class NewPresetNameDialog : BaseDia
    {
        private string name;
        public NewPresetNameDialog(String startName)
        {
            InitializeComponent();
            title.Text = Properties.Resources.NewPresetNameString;
            PresetNameControl.tBox.Text = startName;
            PresetNameControl.tBox.PreviewTextInput += OnNamePreviewTextInput;
            PresetNameControl.tBox.MaxLength = 20;
            PresetNameControl.title.Text = Properties.Resources.NewPresetNameString;
            PresetNameControl.tBox.Focus();
            okStack.okButton.hitButton.Click += OnOkButton;
        }

        /// <summary>
        /// Setting Handled stops the text from reaching the box; only the first character of the
        /// input is checked, and empty input is always blocked.
        /// </summary>
        void OnNamePreviewTextInput(System.Object sender, System.Windows.Input.TextCompositionEventArgs e)

        {
            App curApp = (Application.Current as App);
            string s = e.Text;

            if(s != "")   
            { 
                if (curApp.CheckValidFileChar(s[0]) == false)
                {
                    e.Handled = true;
                    return;
                }
            }
            else
            {
                e.Handled = true;   
            }
        }

        private void OnOkButton(object sender, System.Windows.RoutedEventArgs e)
        {
            name = PresetNameControl.tBox.Text;
            // Empty text shows an error and leaves the dialog open.
            if(name.Length == 0)
            {
                ErrorText.Text = Properties.Resources.InvalidNameString;
                return;
            }
            this.DialogResult = true;
            Close();
        }
        /// <summary>
        /// Returns null if OK was never pressed.
        /// </summary>
        public string GetPresetName()
        {
            return name; 
        }

        //--------------------------------------------------------------------
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Centres the window horizontally on the primary screen: a 400-wide window on a
            // 1920-wide screen gets Left 760.
            this.Left = SystemParameters.PrimaryScreenWidth / 2 - this.Width / 2;
        }
    }
}
