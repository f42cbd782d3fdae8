/*
 * Edits the scan geometry and grey background detection values for one of three chart setting
 * groups, chosen by the constructor's type (0, 1 or 2), and writes them back to the application
 * settings on OK. The constructor copies the chosen group into dialog fields. The edit buttons
 * change those fields through number and paper-size dialogs, Reset refills them from a new
 * AllUsersSettings, and OK saves them. Each field's property setter also writes the matching text
 * box, so assigning a field is what refreshes the display. Dimensions are held in millimetres, and
 * the string properties convert them to inches for display when the settings are not in millimetre
 * mode.
 */
using System.Windows;
using System.Windows.Controls;
using SmartWorks_MFP6.Controls;
using SmartWorks_MFP6.Properties;

namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Interaction logic for It8Parameters.xaml
    /// </summary>
    public partial class It8Parameters : BaseDia
    {
        /// <summary>
        /// type selects the setting group: 0 loads the it8 values, 1 the it8_2 values and 2 the dl1
        /// values. Any other value loads nothing, so the fields keep their zero initial values and
        /// the title gets no suffix.
        /// </summary>
        public It8Parameters(int type)
        {
            // Must run before any field assignment below, because the property setters write
            // straight into the named text boxes.
            InitializeComponent();
            ResetButton.hitButton.Click += OnResetButton;
            // Appends to whatever text the reset control already carries rather than replacing it.
            ResetButton.title.Text += Properties.Resources.ResetString;

            targetType = type;
            switch (type)
            {
                case 0:
                    widthInMM = pApp.appSettings.it8ScanWidthInmm;
                    widthString =  pApp.appSettings.it8ScanWidthInmm.ToString();
                    lengthInMM = pApp.appSettings.it8ScanHeightInmm;
                    lengthString = pApp.appSettings.it8ScanHeightInmm.ToString();
                    yOffsetString = pApp.appSettings.it8yoffset.ToString();
                    yoffsetInMM = pApp.appSettings.it8yoffset;
                    greyR = pApp.appSettings.it8GreyBackgroundR;
                    greyG = pApp.appSettings.it8GreyBackgroundG;
                    greyB = pApp.appSettings.it8GreyBackgroundB;
                    // colourationLimit is read from the luma tolerance setting and lumaLimit from
                    // the colouration tolerance setting. OnResetButton and OnOkButton use the same
                    // pairing, so each value goes back to the setting it came from.
                    colourationLimit = pApp.appSettings.it8GreyBackgroundLumaTolerance;
                    lumaLimit = pApp.appSettings.it8GreyBackgroundColourationTolerance;
                    title.Text += " [IT8]";
                    break;
                case 1:
                    widthInMM = pApp.appSettings.it8_2ScanWidthInmm;
                    widthString = pApp.appSettings.it8_2ScanWidthInmm.ToString();
                    lengthInMM = pApp.appSettings.it8_2ScanHeightInmm;
                    lengthString = pApp.appSettings.it8_2ScanHeightInmm.ToString();
                    yOffsetString = pApp.appSettings.it8_2yoffset.ToString();
                    yoffsetInMM = pApp.appSettings.it8_2yoffset;
                    greyR = pApp.appSettings.it8_2GreyBackgroundR;
                    greyG = pApp.appSettings.it8_2GreyBackgroundG;
                    greyB = pApp.appSettings.it8_2GreyBackgroundB;
                    colourationLimit = pApp.appSettings.it8_2GreyBackgroundLumaTolerance;
                    lumaLimit = pApp.appSettings.it8_2GreyBackgroundColourationTolerance;
                    title.Text += " [IT8-2]";
                    break;
                case 2:
                    widthInMM = pApp.appSettings.dl1ScanWidthInmm;
                    widthString = pApp.appSettings.dl1ScanWidthInmm.ToString();
                    lengthInMM = pApp.appSettings.dl1ScanHeightInmm;
                    lengthString = pApp.appSettings.dl1ScanHeightInmm.ToString();
                    yOffsetString = pApp.appSettings.dl1yoffset.ToString();
                    yoffsetInMM = pApp.appSettings.dl1yoffset;
                    greyR = pApp.appSettings.dl1GreyBackgroundR;
                    greyG = pApp.appSettings.dl1GreyBackgroundG;
                    greyB = pApp.appSettings.dl1GreyBackgroundB;
                    colourationLimit = pApp.appSettings.dl1GreyBackgroundLumaTolerance;
                    lumaLimit = pApp.appSettings.dl1GreyBackgroundColourationTolerance;
                    title.Text += " [DL1]";
                    break;
            }

            // Rebuilds the display strings from the stored doubles after the switch, so the text
            // boxes are filled even when type matched no case; they then show 0, or 0.00 in inch
            // mode.
            widthString = widthInMM.ToString();
            lengthString = lengthInMM.ToString();
            yOffsetString = yoffsetInMM.ToString();

            // Only OK persists anything; the edit buttons wired below change the dialog fields
            // alone.
            okStack.okButton.hitButton.Click += OnOkButton;

            //dialogue
            widthEditButton.title.Text = Properties.Resources.EditString;
            lengthEditButton.title.Text = Properties.Resources.EditString;
            redbutton.title.Text = Properties.Resources.EditString;
            greenbutton.title.Text = Properties.Resources.EditString;
            bluebutton.title.Text = Properties.Resources.EditString;
            lightnessLimitbutton.title.Text = Properties.Resources.EditString;
            colourationLimitbutton.title.Text = Properties.Resources.EditString;
            YoffsetEditButton.title.Text = Properties.Resources.EditString;

            widthEditButton.hitButton.Click += OnWidthButton;
            lengthEditButton.hitButton.Click += OnLengthButton;

            redbutton.hitButton.Click += OnRedButton;
            greenbutton.hitButton.Click += OnGreenButton;
            bluebutton.hitButton.Click += OnBlueButton;

            lightnessLimitbutton.hitButton.Click += OnLightnessLimitButton;
            colourationLimitbutton.hitButton.Click += OnColourationButton;

            YoffsetEditButton.hitButton.Click += OnYOffsetButton;

        }

        /// <summary>
        /// Refills every field of the current group from a newly constructed AllUsersSettings
        /// instance. The values reach the dialog and its text boxes only, and are saved just if OK
        /// is pressed afterwards.
        /// </summary>
        private void OnResetButton(object sender, RoutedEventArgs e)
        {
            AllUsersSettings defSettings = new AllUsersSettings();
            switch (targetType)
            {
                case 0:
                    widthInMM = defSettings.it8ScanWidthInmm;
                    widthString = defSettings.it8ScanWidthInmm.ToString();
                    lengthInMM = defSettings.it8ScanHeightInmm;
                    lengthString = defSettings.it8ScanHeightInmm.ToString();
                    yOffsetString = defSettings.it8yoffset.ToString();
                    yoffsetInMM = defSettings.it8yoffset;
                    greyR = defSettings.it8GreyBackgroundR;
                    greyG = defSettings.it8GreyBackgroundG;
                    greyB = defSettings.it8GreyBackgroundB;
                    colourationLimit = defSettings.it8GreyBackgroundLumaTolerance;
                    lumaLimit = defSettings.it8GreyBackgroundColourationTolerance;
                    break;
                case 1:
                    widthInMM = defSettings.it8_2ScanWidthInmm;
                    widthString = defSettings.it8_2ScanWidthInmm.ToString();
                    lengthInMM = defSettings.it8_2ScanHeightInmm;
                    lengthString = defSettings.it8_2ScanHeightInmm.ToString();
                    yOffsetString = defSettings.it8_2yoffset.ToString();
                    yoffsetInMM = defSettings.it8_2yoffset;
                    greyR = defSettings.it8_2GreyBackgroundR;
                    greyG = defSettings.it8_2GreyBackgroundG;
                    greyB = defSettings.it8_2GreyBackgroundB;
                    colourationLimit = defSettings.it8_2GreyBackgroundLumaTolerance;
                    lumaLimit = defSettings.it8_2GreyBackgroundColourationTolerance;
                    break;
                case 2:
                    widthInMM = defSettings.dl1ScanWidthInmm;
                    widthString = defSettings.dl1ScanWidthInmm.ToString();
                    lengthInMM = defSettings.dl1ScanHeightInmm;
                    lengthString = defSettings.dl1ScanHeightInmm.ToString();
                    yOffsetString = defSettings.dl1yoffset.ToString();
                    yoffsetInMM = defSettings.dl1yoffset;
                    greyR = defSettings.dl1GreyBackgroundR;
                    greyG = defSettings.dl1GreyBackgroundG;
                    greyB = defSettings.dl1GreyBackgroundB;
                    colourationLimit = defSettings.dl1GreyBackgroundLumaTolerance;
                    lumaLimit = defSettings.dl1GreyBackgroundColourationTolerance;
                    break;
            }
        }

        /// <summary>
        /// Copies the dialog fields into the group chosen by targetType, persists all settings and
        /// closes with a true result. The millimetre doubles are cast to int, which truncates: a
        /// width of 215.9 is stored as 215.
        /// </summary>
        private void OnOkButton(object sender, RoutedEventArgs e)
        {
            switch (targetType)
            {
                case 0:
                    pApp.appSettings.it8ScanWidthInmm = (int)widthInMM;
                    pApp.appSettings.it8ScanHeightInmm = (int)lengthInMM;
                    pApp.appSettings.it8yoffset = (int)yoffsetInMM;
                    pApp.appSettings.it8GreyBackgroundR = greyR;
                    pApp.appSettings.it8GreyBackgroundG = greyG;
                    pApp.appSettings.it8GreyBackgroundB = greyB;
                    pApp.appSettings.it8GreyBackgroundLumaTolerance = colourationLimit;
                    pApp.appSettings.it8GreyBackgroundColourationTolerance = lumaLimit;
                    break;
                case 1:
                    pApp.appSettings.it8_2ScanWidthInmm = (int)widthInMM;
                    pApp.appSettings.it8_2ScanHeightInmm = (int)lengthInMM;
                    pApp.appSettings.it8_2yoffset = (int)yoffsetInMM;
                    pApp.appSettings.it8_2GreyBackgroundR = greyR;
                    pApp.appSettings.it8_2GreyBackgroundG = greyG;
                    pApp.appSettings.it8_2GreyBackgroundB = greyB;
                    pApp.appSettings.it8_2GreyBackgroundLumaTolerance = colourationLimit;
                    pApp.appSettings.it8_2GreyBackgroundColourationTolerance = lumaLimit;
                    break;
                case 2:
                    pApp.appSettings.dl1ScanWidthInmm = (int)widthInMM;
                    pApp.appSettings.dl1ScanHeightInmm = (int)lengthInMM;
                    pApp.appSettings.dl1yoffset = (int)yoffsetInMM;
                    pApp.appSettings.dl1GreyBackgroundR = greyR;
                    pApp.appSettings.dl1GreyBackgroundG = greyG;
                    pApp.appSettings.dl1GreyBackgroundB = greyB;
                    pApp.appSettings.dl1GreyBackgroundLumaTolerance = colourationLimit;
                    pApp.appSettings.dl1GreyBackgroundColourationTolerance = lumaLimit;
                    break;
            }

            // Runs for every targetType, so with a type that matched no case the settings are
            // saved without any value from this dialog.
            pApp.SaveAllUsersSettings();

            DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Edits through a copy so that a cancelled or unparseable entry leaves colourationLimit as
        /// it was; the keypad maximum is 40.
        /// </summary>
        private void OnColourationButton(object sender, RoutedEventArgs e)
        {
            int tempColouration = colourationLimit;

            if(ShowIntNumberDialog(ref tempColouration, 40)==true)
            {
                colourationLimit = tempColouration;
            }
        }

        /// <summary>
        /// Same copy-then-assign pattern as the colouration editor, also with a maximum of 40.
        /// </summary>
        private void OnLightnessLimitButton(object sender, RoutedEventArgs e)
        {
            int tempLightness = lumaLimit;
            if (ShowIntNumberDialog(ref tempLightness, 40) == true)
            {
                lumaLimit = tempLightness;
            }

        }

        /// <summary>
        /// The three colour channel handlers share one pattern: edit a copy with a keypad maximum
        /// of 255, and assign it only when ShowIntNumberDialog returns true.
        /// </summary>
        private void OnBlueButton(object sender, RoutedEventArgs e)
        {
            int tempB = greyB;

            if (ShowIntNumberDialog(ref tempB, 255) == true)
            {
                greyB = tempB;
            }
        }

        private void OnGreenButton(object sender, RoutedEventArgs e)
        {
            int tempG = greyG;

            if (ShowIntNumberDialog(ref tempG, 255) == true)
            {
                greyG = tempG;
            }
        }

        private void OnRedButton(object sender, RoutedEventArgs e)
        {
            int tempR = greyR;

            if(ShowIntNumberDialog(ref tempR, 255)==true)
            {
                greyR = tempR;
            }
        }
        #region private string numbers

        /// <summary>
        /// Backing values for the integer properties below; each setter also mirrors its value into
        /// a text box.
        /// </summary>
        private int _greyR, _greyG, _greyB, _colourationLimit, _lumaLimit;
        /// <summary>
        /// Holds display text, not millimetres. In millimetre mode the given text is kept as is.
        /// Otherwise it is parsed as millimetres, divided by 25.4 and formatted with two decimals,
        /// so "210" becomes "8.27". Text that does not parse becomes 0 and shows as "0.00". The
        /// result is then written to widthTextBox.
        /// </summary>
        private string widthString { get { return _widthString; } set { if (pApp.appSettings.usesMM) { _widthString = value; } else { double val; double.TryParse(value, out val); val /= 25.4; _widthString = val.ToString("F2"); } widthTextBox.Text = _widthString; } }// just cleans the shit up then sets it for display.}        
        private string _widthString = string.Empty;
        /// <summary>
        /// Same conversion as widthString, writing to YoffsetBox; an offset of 12.7 mm shows as
        /// "0.50" in inch mode.
        /// </summary>
        private string yOffsetString { get { return _yOffsetString; } set { if (pApp.appSettings.usesMM) { _yOffsetString = value; } else { double val; double.TryParse(value, out val); val /= 25.4; _yOffsetString = val.ToString("F2"); } YoffsetBox.Text = _yOffsetString; } }// just cleans the shit up then sets it for display.}        
        private string _yOffsetString = string.Empty;
        /// <summary>
        /// Same conversion again, writing to lengthTextBox; 297 mm shows as "11.69" in inch mode.
        /// </summary>
        private string lengthString { get { return _lengthString; } set { if (pApp.appSettings.usesMM) { _lengthString = value; } else { double val; double.TryParse(value, out val); val /= 25.4; _lengthString = val.ToString("F2"); } lengthTextBox.Text = _lengthString; } }
        private string _lengthString = string.Empty;
        /// <summary>
        /// The grey channel setters are private, so only this class changes them, while
        /// colourationLimit and lumaLimit below can also be set from elsewhere in the assembly.
        /// </summary>
        internal int greyR
        {
            private set { _greyR = value; RedTextBox.Text = value.ToString(); }
            get { return _greyR; }
        }
        internal int greyG
        {
            private set { _greyG = value; GreenTextBox.Text = value.ToString(); }
            get { return _greyG; }
        }
        internal int greyB
        {
            private set { _greyB = value; BlueTextBox.Text = value.ToString(); }
            get { return _greyB; }
        }
        internal int colourationLimit
        {
            set { _colourationLimit = value; ColourationTextBox.Text = value.ToString(); }
            get { return _colourationLimit; }
        }

        internal int lumaLimit
        {
            set { _lumaLimit = value; LightnessTextBox.Text = value.ToString(); }
            get { return _lumaLimit; }
        }
        #endregion

        /// <summary>
        /// Shows a numeric keypad seeded with valout, allowing three characters and no decimal
        /// point, and passes maxVal as its maximum. Returns true only when the keypad was confirmed
        /// and its text parsed as an int, and valout changes only in that case. An empty entry
        /// fails the parse, so the method returns false and valout is untouched.
        /// </summary>
        private bool ShowIntNumberDialog(ref int valout, double maxVal = 255)
        {
            bool res;
            NumDialog digEdit = new NumDialog();
            digEdit.Title = Properties.Resources.EditString;
            digEdit.numpad.SetInitDisplay(valout.ToString());
            digEdit.numpad.HideDecimalPoint();
            digEdit.numpad.SetMaxCharacters(3);
            digEdit.numpad.SetMaxValue(maxVal);
            res = digEdit.ShowDialog().Value;
            if (res)
            {
                int temp;
                if (int.TryParse(digEdit.numpad.currentVal, out temp))
                {
                    valout = temp;
                }
                else
                {
                    res = false;
                }
            }
            return res;
        }


        /// <summary>
        /// The width and length buttons open the same dialog, which edits both dimensions together.
        /// </summary>
        private void OnLengthButton(object sender, RoutedEventArgs e)
        {
            OnDimensionChange();
        }

        private void OnWidthButton(object sender, RoutedEventArgs e)
        {
            OnDimensionChange();
        }

        /// <summary>
        /// Passes the current millimetre size to EditPaperSizesDialog and, on OK, takes both width
        /// and length back from it; the string properties then reformat them for the current
        /// display unit. On cancel both stay unchanged.
        /// </summary>
        private void OnDimensionChange()
        {
            userPaperSizeMM size = new userPaperSizeMM();
            size.width = widthInMM;
            size.length = lengthInMM;
            EditPaperSizesDialog editpapersize = new EditPaperSizesDialog(size, false);
            bool? ret = editpapersize.ShowDialog();
            if (ret.Value) //ok button
            {
                widthInMM = editpapersize.currentWidthMM;
                widthString = widthInMM.ToString();
                lengthInMM = editpapersize.currentLengthMM;
                lengthString = lengthInMM.ToString();
            }
        }

        /// <summary>
        /// Values kept in millimetres whatever the display unit; these, not the strings, are what
        /// OnOkButton stores.
        /// </summary>
        internal double widthInMM;
        internal double lengthInMM;
        internal double yoffsetInMM;
        /// <summary>
        /// Setting group index fixed by the constructor and used by reset and save.
        /// </summary>
        private int targetType;
        private App pApp = (App)Application.Current;

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Unlike the integer editors, this keypad is not told to hide the decimal point, limit the
        /// length or cap the value. It starts from the displayed text, so the entry is in the
        /// display unit and is turned back into millimetres: typing 1.5 in inch mode gives 38.1 mm,
        /// which yOffsetString then shows as "1.50".
        /// </summary>
        private void OnYOffsetButton(object sender, RoutedEventArgs e)
        {
            NumDialog digEdit = new NumDialog();
            digEdit.Title = Properties.Resources.YOffsetString;
            digEdit.numpad.SetInitDisplay(YoffsetBox.Text);
            bool? res = digEdit.ShowDialog();
            if (res.Value)
            {
                double val;
                // A non-numeric entry is ignored and the offset stays as it was.
                if (double.TryParse(digEdit.numpad.currentVal, out val))
                {
                    if (pApp.appSettings.usesMM)
                    {
                        yoffsetInMM = (double)val;
                    }
                    else
                    {
                        yoffsetInMM = (double)(val * 25.4);
                    }
                    yOffsetString = yoffsetInMM.ToString();
                }
            }
        }
    }
}
