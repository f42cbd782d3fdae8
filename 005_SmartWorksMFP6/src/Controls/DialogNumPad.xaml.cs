using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// Interaction logic for DialogNumPad.xaml. The value typed is shown in valLabel, which
    /// callers read (or watch) for the result.
    /// </summary>
    public partial class DialogNumPad : UserControl
    {
        int maxCharacters = int.MaxValue;
        double maxValue = double.MaxValue;
        /// <summary>
        /// True while the display still shows the value from SetInitDisplay; the first key then
        /// replaces it instead of adding to it.
        /// </summary>
        bool showingInitValue;

        public DialogNumPad()
        {
            InitializeComponent();
            valLabel.Text = "";
        }

        public string currentVal
        {
            get { return valLabel.Text; }
        }

        public void SetInitDisplay(string value)
        {
            valLabel.Text = value;
            showingInitValue = true;
        }

        public void SetMaxCharacters(int count)
        {
            maxCharacters = count;
        }

        public void SetMaxValue(double value)
        {
            maxValue = value;
        }

        public void HideDecimalPoint()
        {
            dotGrid.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// A key that would give more than the maximum characters, a second decimal point or a
        /// value above the maximum is ignored.
        /// </summary>
        private void NumClick(object sender, RoutedEventArgs e)
        {
            string ch = (sender as Button).Content.ToString();
            string current = showingInitValue ? "" : valLabel.Text;

            if ((ch == ".") && current.Contains("."))
            {
                return;
            }

            string newVal = current + ch;
            if (newVal.Length > maxCharacters)
            {
                return;
            }

            double val;
            if (double.TryParse(newVal, NumberStyles.Float, CultureInfo.InvariantCulture, out val) && (val > maxValue))
            {
                return;
            }

            showingInitValue = false;
            valLabel.Text = newVal;
        }

        private void OnResetButton(object sender, RoutedEventArgs e)
        {
            showingInitValue = false;
            valLabel.Text = "";
        }
    }
}
