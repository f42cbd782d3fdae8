/*
 * Wait window whose only logic is in the constructor: after loading its markup, it recolours G1 to
 * G4 and the text when the app uses the dark theme.
 */
using System.Windows;
using System.Windows.Media;

namespace GalvoDex
{
    /// <summary>
    /// Interaction logic for WaitWindow.xaml
    /// </summary>
    public partial class WaitWindow : Window
    {
        public WaitWindow()
        {
            InitializeComponent();

            // The localized wait text is assigned only inside this branch, so with the light theme
            // WaitText keeps whatever text it already had.
            if (((App)Application.Current).useDarkTheme == true)
            {
                SolidColorBrush sB = new SolidColorBrush(Color.FromArgb(255, 64, 64, 64));
                this.Background = sB;

                SolidColorBrush sB2 = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
                G1.Stroke = sB2;
                G2.Fill = sB2;
                G2.Stroke = sB2;
                G3.Fill = sB2;
                G3.Stroke = sB2;
                G4.Stroke = sB2;
                G4.Fill = sB2;
                WaitText.Foreground = sB2;
                WaitText.Text = Properties.Resources.PleaseWaitString;
            }

        }

    }
}
