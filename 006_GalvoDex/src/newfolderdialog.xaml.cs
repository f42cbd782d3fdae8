/*
 * Modal prompt for a folder name. OK sets DialogResult true and Cancel sets it false, so a caller
 * using ShowDialog can tell them apart before reading the typed text through GetNewFolderName.
 * Button and label text come from resources, and the app's dark-theme flag switches the colours.
 */
using System.Windows;
using System.Windows.Media;

namespace GalvoDex
{
    public partial class NewFolderDialog : Window
    {
        public NewFolderDialog()
        {
            InitializeComponent();
            App pApp = (App)Application.Current;
            OkButton.Content = Properties.Resources.OkString;
            CancelButton.Content = Properties.Resources.CancelString;
            NewFolderTitleText.Text = Properties.Resources.NameString;
            // Dark theme uses a dark grey background with white strokes and text, so the three
            // rectangles and both labels stay visible.
            if (pApp.useDarkTheme == true)
            {
                SolidColorBrush sB = new SolidColorBrush(Color.FromArgb(255, 64, 64, 64));
                this.Background = sB;
                SolidColorBrush sB2 = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
                Rect1.Stroke = sB2;
                Rect2.Stroke = sB2;
                Rect3.Stroke = sB2;
                title.Foreground = sB2;
                NewFolderTitleText.Foreground = sB2;
            }
        }
        /// <summary>
        /// Returns the text exactly as typed; it is not trimmed or checked for empty.
        /// </summary>
        internal string GetNewFolderName()
        {
            return NewfolderText.Text;
        }
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
