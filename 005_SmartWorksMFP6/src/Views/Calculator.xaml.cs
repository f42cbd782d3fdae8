/*
 * Numeric keypad control that builds a digit string in currentVal as buttons are pressed and shows
 * it in valLabel. Callers seed it with SetInitDisplay, a placeholder shown while nothing is
 * entered, or SetCurrentValue, a value that the next key press replaces. They can also cap the
 * length with SetMaxCharacters or hide the decimal key. Every change to currentVal raises
 * PropertyChanged so bound views follow it.
 */
using System.Windows;
using System.Windows.Controls;
using SmartWorks_MFP6.Controls;
using System.ComponentModel;

namespace SmartWorks_MFP6.Views
{
    public partial class Calculator : UserControl, INotifyPropertyChanged
    {
        #region "Variables"

        /// <summary>
        /// Backing field; writes go through the property, including those in Clear and
        /// OnResetButton, so each one raises PropertyChanged.
        /// </summary>
        private string _currentVal;
        public string currentVal
        {
            get { return _currentVal; }
            set
            {
                _currentVal = value;
                OnPropertyChanged("currentVal");
            }
        }
        /// <summary>
        /// Digit limit for NumClick, which adds an allowance for the decimal point (see
        /// extraChars).
        /// </summary>
        private int maxChars = 40;
        public string initVal;
        /// <summary>
        /// Set by SetCurrentValue so the first key press discards the supplied value instead of
        /// appending to it.
        /// </summary>
        private bool currentValFromExternal = false;

        #endregion

        public Calculator()
        {
            InitializeComponent();

            //hide certain portions of the view to be reinstated later when needed
            valRect.Visibility = Visibility.Collapsed;
            valLabel.Visibility = Visibility.Collapsed;
            TopPanel.Visibility = Visibility.Collapsed;
            BackButton.Visibility = Visibility.Collapsed;
            title.Visibility = Visibility.Collapsed;
            BackButtonVB.Visibility = Visibility.Collapsed;
            TopGrid.Visibility = Visibility.Collapsed;

            // Zero-height rows remove the space the collapsed header elements would otherwise
            // keep.
            MainGrid.RowDefinitions[0].Height = new System.Windows.GridLength(0);
            calcGrid.RowDefinitions[1].Height = new System.Windows.GridLength(0);
            calcGrid.RowDefinitions[4].Height = new System.Windows.GridLength(5); //space underneath Num pad
        }

        /// <summary>
        /// An empty graphicName hides the graphic area and the menu button; otherwise the name is
        /// shown as content.
        /// </summary>
        public Calculator(string graphicName)
        {
            InitializeComponent();
            currentVal = "";

            if (graphicName != "")
            {
                contentControl1.Content = graphicName;
            }
            else
            {
                contentViewBox.Visibility = Visibility.Collapsed;
                MenuButton.Visibility = Visibility.Collapsed;
            }
            BackButton.contentControl1.Content = "BACK";
        }

        public void SetMaxCharacters(int numChars)
        {
            maxChars = numChars;
        }

        /// <summary>
        /// Empties the entry and shows the placeholder from initVal again.
        /// </summary>
        public void OnResetButton(object sender, RoutedEventArgs e)
        {
            Clear();
            SetInitDisplay(initVal);
            currentVal = "";
        }

        public void SetInitDisplay(string displayString)
        {
            valLabel.Text = displayString;
            initVal = displayString;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string info)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
        }

        /// <summary>
        /// Shows the entered value, or the placeholder when nothing has been entered.
        /// </summary>
        public void UpdateLabel()
        {
            if (currentVal != "")
            {
                valLabel.Text = currentVal;
            }
            else
            {
                valLabel.Text = initVal;
            }
        }

        public void SetCurrentValue(string displayString)
        {
            valLabel.Text = displayString;
            currentVal = displayString;
            currentValFromExternal = true;
        }

        /// <summary>
        /// Hidden, unlike Collapsed, keeps the key's space in the layout, so the other keys stay
        /// where they are.
        /// </summary>
        public void HideDecimalPoint()
        {
            dotGrid.Visibility = Visibility.Hidden;
        }
        public void Clear()
        {
            currentVal = "";
        }

        private void NumClick(object sender, RoutedEventArgs e)
        {

            if (currentValFromExternal)
            {
                currentVal = "";
            }
            currentValFromExternal = false;

            Button btn = sender as Button;
            // A zero pressed on an empty value is ignored, so the value never starts with "0".
            if (btn.Content.ToString() == "0" && currentVal == "")
            {
                return; // can't continue to add zeroes if current val is zero
            }
            else
            {
                // if blank approve all else... if there's a number do checks
                bool can_enter_number = true;
                // Allowance over maxChars: 2 once a point exists, 1 while the point itself is
                // being pressed. With maxChars 3, "123" still accepts "." (3 < 4), and "123."
                // accepts one digit to give "123.4", after which length 5 reaches 3+2 and input
                // stops.
                int extraChars = 0;
                if (currentVal != null && currentVal.IndexOf(".") != -1) //already has decimal 
                    extraChars = 2;
                else if (btn.Content.ToString() == ".")
                    extraChars = 1;

                if (currentVal != null)
                {
                    if (currentVal.Length >= (maxChars + extraChars))  //length already max
                        can_enter_number = false;
                }

                // A second point is dropped; "0." is produced only when currentVal is null (the
                // parameterless constructor before any input), while an empty string gets a bare
                // ".".
                if (can_enter_number)
                {
                    if (btn.Content.ToString() != ".")
                    {
                        currentVal += btn.Content.ToString();
                    }
                    else if (currentVal != null)  //decimals 
                    {
                        if (currentVal.IndexOf(".") == -1) //doesn't have decimal 
                        {
                            currentVal += btn.Content.ToString();
                        }
                    }
                    else
                        currentVal = "0.";
                }
            }
            // The label is written directly here rather than through UpdateLabel.
            valLabel.Text = currentVal.ToString();
        }

    }
}
