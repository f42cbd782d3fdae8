/*
 * A two-state switch control. SetSwitch stores the state in the on field and then calls Update to
 * redraw. Update shows one of the two ellipses and takes the background brush from the
 * SwitchOnColour or SwitchOffColour resource. It also greys both ellipses when the control is
 * disabled.
 */
using System.Windows.Controls;
using System.Windows.Media;

namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// Interaction logic for SettingSwitch.xaml
    /// </summary>
    public partial class SettingSwitch : UserControl
    {
        /// <summary>
        /// Update reads this field. Writing it directly leaves the visuals stale until Update is
        /// called.
        /// </summary>
        public bool on;

        public SettingSwitch()
        {
            InitializeComponent();
        }

        public void SetSwitch(bool val)
        {
            on = val;

            Update();
        }

        public void Update()
        {


            if (on)
            {
                OnEllipse.Visibility = System.Windows.Visibility.Visible;
                OffEllipse.Visibility = System.Windows.Visibility.Hidden;
                // The direct cast throws if the resource is not a SolidColorBrush, and
                // FindResource throws if the key is missing.
                BackroundRoundel.Fill = (SolidColorBrush)FindResource("SwitchOnColour");
            }
            else
            {
                OnEllipse.Visibility = System.Windows.Visibility.Hidden;
                OffEllipse.Visibility = System.Windows.Visibility.Visible;
                BackroundRoundel.Fill = (SolidColorBrush)FindResource("SwitchOffColour");
            }

            // IsEnabled is read at the moment of the call.
            if (!IsEnabled)
            {
                OnEllipse.Fill = new SolidColorBrush(Colors.Gray);
                OffEllipse.Fill = new SolidColorBrush(Colors.Gray);
            }
            else
            {
                OnEllipse.Fill = (SolidColorBrush)FindResource("MainTitlesColour");
                OffEllipse.Fill = (SolidColorBrush)FindResource("MainTitlesColour");
            }
        }
    }
}
