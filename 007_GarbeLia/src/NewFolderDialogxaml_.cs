/*
 * A modal dialog asks for a new folder name and follows the light or dark theme set on App. OK and
 * Cancel set DialogResult to true or false and close the dialog. The caller checks that result
 * from ShowDialog and only then reads the typed text through GetNewFolderName.
 */
using System;
using System.Windows;

namespace GarbeLia
{
    /// <summary>
    /// Interaction logic for NewFolderDialogxaml.xaml
    /// </summary>
    public partial class NewFolderDialogxaml : Window
    {
        internal NewFolderDialogxaml()
        {
            InitializeComponent();

            App pApp = (App)App.Current;
            this.OkButton.Content = Properties.Resources.OkString;
            this.CancelButton.Content = Properties.Resources.CancelString;
            this.NewFolderTitleText.Text = Properties.Resources.NameString;

            if (pApp.useDarkTheme)
            {
                this.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 64, 64, 64));
                System.Windows.Media.SolidColorBrush brush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 255, 255));
                this.Rect1.Stroke = brush;
                this.Rect2.Stroke = brush;
                this.Rect3.Stroke = brush;
                this.title.Foreground = brush;
                this.NewFolderTitleText.Foreground = brush;
            }
        }

        /// <summary>
        /// Returns the text box contents unchanged, with no trimming or checks. The caller rejects
        /// blank names and invalid characters.
        /// </summary>
        internal String GetNewFolderName()
        {
           return  NewfolderText.Text;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
