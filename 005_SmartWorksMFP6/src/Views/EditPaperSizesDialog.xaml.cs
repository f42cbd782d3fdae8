/*
 * A dialog for editing a custom paper width and length, typed on one shared keypad (calc). Only
 * one size button at a time has its text bound to calc.currentVal. Switching buttons unbinds the
 * other one, freezing its text, then loads the chosen button's text into calc and binds it. Values
 * appear in millimetres or inches. OK parses both texts, converts them back to millimetres and
 * checks limits unless checkSize is false. It then stores currentWidthMM and currentLengthMM and
 * closes with a true result.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using SmartWorks_MFP6.Controls;

namespace SmartWorks_MFP6.Views;

public partial class EditPaperSizesDialog : BaseDia
{
    string unitsStr;

    /// <summary>
    /// 1 for millimetres, 25.4 for inches; for example, 215.9 mm shows as "8.5".
    /// </summary>
    double divisor;

    public double currentWidthMM;

    public double currentLengthMM;

    /// <summary>
    /// Null until the first button click; otherwise it tells which field calc is currently editing.
    /// </summary>
    TwoLineSwitchButton lastButton ;

    /// <summary>
    /// False skips every size limit in OnOk.
    /// </summary>
    bool checkSize = true;

    public EditPaperSizesDialog(userPaperSizeMM userPaperSize, bool bcheckSize = true)
    {
        this.InitializeComponent();
        checkSize = bcheckSize;
        divisor = 1;
        currentWidthMM = userPaperSize.width;
        currentLengthMM = userPaperSize.length;
        App pApp = (App)Application.Current;

        if (pApp.appSettings.usesMM)
        {
            unitsStr = SmartWorks_MFP6.Properties.Resources.mmString;
            // Caps keypad entry length for width: 3 characters in millimetres, 2 in inches.
            calc.SetMaxCharacters(3);
        }
        else
        {
            unitsStr = SmartWorks_MFP6.Properties.Resources.InchesString;
            divisor = 25.4;
            calc.SetMaxCharacters(2);
        }
        WidthButton.topText.Text = SmartWorks_MFP6.Properties.Resources.WidthString;
        LengthButton.topText.Text = SmartWorks_MFP6.Properties.Resources.LengthString;
        WidthButton.bottomText2.Text = unitsStr;
        LengthButton.bottomText2.Text = unitsStr;
        WidthButton.hitButton.Click += new RoutedEventHandler(OnWidthButton);
        LengthButton.hitButton.Click += new RoutedEventHandler(OnLengthButton);
        // Width is the active field at start: calc holds the width and the binding shows it, while
        // length is set as plain text.
        calc.SetCurrentValue((userPaperSize.width / divisor).ToString("0.0"));
        LengthButton.bottomText.Text = (userPaperSize.length / divisor).ToString("0.0");
        Binding b = new Binding("currentVal");
        b.Source = this.calc;
        BindingOperations.SetBinding(WidthButton.bottomText, TextBlock.TextProperty, b);
        okStack.okButton.hitButton.Click += new RoutedEventHandler(OnOk);
        title.Text = SmartWorks_MFP6.Properties.Resources.EditCustomPaperSizesString;
        WidthButton.selected = true;
    }

    private void OnOk(object sender, RoutedEventArgs e)
    {
        App pApp = (App)Application.Current;
        double dWidth, dLength;
        // A failed parse leaves 0, which fails the minimum checks when checkSize is on.
        double.TryParse(WidthButton.bottomText.Text, out dWidth);
        double.TryParse(LengthButton.bottomText.Text, out dLength);
        if (!pApp.appSettings.usesMM)
        {
            // Converts inches to millimetres, for example 8.5 becomes 215.9.
            dWidth *= 25.4;
            dLength *= 25.4;
        }
        currentWidthMM = dWidth;
        currentLengthMM = dLength;
        string errorMsg = "";
        if (checkSize)
        {
            bool validSizeErr = false;
            // scannerWidth is multiplied by 25.4, so it is treated as inches.
            if (currentWidthMM > pApp.scannerWidth * 25.4)
            {
                validSizeErr = true;
                errorMsg = SmartWorks_MFP6.Properties.Resources.WidthTooLargeString;
            }
            if (pApp.appSettings.usesMM)
            {
                // Each later failing check overwrites errorMsg, so only the last one is shown; a
                // width and a length that are both too small report the length error.
                if (currentWidthMM < 150)
                {
                    validSizeErr = true;
                    errorMsg = SmartWorks_MFP6.Properties.Resources.WidthTooSmallString;
                }
                if (currentLengthMM < 80)
                {
                    validSizeErr = true;
                    errorMsg = SmartWorks_MFP6.Properties.Resources.LengthTooSmallString;
                }
                if (currentLengthMM > 15240)
                {
                    validSizeErr = true;
                    errorMsg = SmartWorks_MFP6.Properties.Resources.LengthTooLargeString;
                }
            }
            else
            {
                // Inch limits are 152.4 mm and 81.28 mm, slightly above the metric limits of 150
                // and 80.
                if (currentWidthMM < 6.0 * 25.4)
                {
                    validSizeErr = true;
                    errorMsg = SmartWorks_MFP6.Properties.Resources.WidthTooSmallString;
                }
                if (currentLengthMM < 3.2 * 25.4)
                {
                    validSizeErr = true;
                    errorMsg = SmartWorks_MFP6.Properties.Resources.LengthTooSmallString;
                }
                // 15240 mm is 600 inches.
                if (currentLengthMM > 15240)
                {
                    validSizeErr = true;
                    errorMsg = SmartWorks_MFP6.Properties.Resources.LengthTooLargeString;
                }
            }
            if (validSizeErr)
            {
                SmartWorks_MFP6.Controls.MessageDialog d1 = new(SmartWorks_MFP6.Properties.Resources.ErrorString, true, true);
                d1.message.Text = errorMsg;
                d1.okButton.title.Text = SmartWorks_MFP6.Properties.Resources.OkString;
                d1.cancelButton.Visibility = Visibility.Collapsed;
                d1.ShowDialog();
                // Returns without closing so the user can correct the values.
                return;
            }
        }
        DialogResult = true;
        this.Close();
    }

    private void OnLengthButton(object sender, RoutedEventArgs e)
    {
        // The text is saved first because clearing the binding resets Text, and it is restored
        // when calc is not holding the length.
        string s1 = WidthButton.bottomText.Text;
        BindingOperations.ClearBinding(WidthButton.bottomText, TextBlock.TextProperty);
        // When width was last active, calc holds the width being typed, so that value is written
        // back as plain text.
        if (this.lastButton != this.LengthButton && this.lastButton != null) {
            this.WidthButton.bottomText.Text = this.calc.currentVal;
        }
        else
        {
            this.WidthButton.bottomText.Text = s1;
        }
        this.lastButton = this.LengthButton;
        App pApp = (App)Application.Current;
        if (pApp.appSettings.usesMM)
        {
            unitsStr = SmartWorks_MFP6.Properties.Resources.mmString;
            // Length allows 5 characters in millimetres, enough for the 15240 limit.
            calc.SetMaxCharacters(5);
        }
        else
        {
            unitsStr = SmartWorks_MFP6.Properties.Resources.InchesString;
            calc.SetMaxCharacters(2);
        }
        calc.SetCurrentValue(LengthButton.bottomText.Text);
        LengthButton.selected = true;
        WidthButton.selected = false;
        Binding b = new Binding("currentVal");
        b.Source = this.calc;
        BindingOperations.SetBinding(LengthButton.bottomText, TextBlock.TextProperty, b);
    }

    private void OnWidthButton(object sender, RoutedEventArgs e)
    {
        BindingOperations.ClearBinding(LengthButton.bottomText, TextBlock.TextProperty);
        if (this.lastButton != this.WidthButton && this.lastButton != null)
        {
            // When length was last active, calc holds it, so it is frozen into the length text
            // before calc switches to width.
            this.LengthButton.bottomText.Text = this.calc.currentVal;
        }
        this.lastButton = this.WidthButton;
        App pApp = (App)Application.Current;
        if (pApp.appSettings.usesMM)
        {
            unitsStr = SmartWorks_MFP6.Properties.Resources.mmString;
            calc.SetMaxCharacters(3);
        }
        else
        {
            unitsStr = SmartWorks_MFP6.Properties.Resources.InchesString;
            calc.SetMaxCharacters(2);
        }
        calc.SetCurrentValue(WidthButton.bottomText.Text);
        LengthButton.selected = false;
        WidthButton.selected = true;
        Binding b = new Binding("currentVal");
        b.Source = this.calc;
        BindingOperations.SetBinding(WidthButton.bottomText, TextBlock.TextProperty, b);
    }

    private void BaseDia_Loaded(object sender, RoutedEventArgs e)
    {
        // Centres the dialog horizontally on the primary screen; the vertical position is left
        // unchanged.
        this.Left = SystemParameters.PrimaryScreenWidth / 2.0 - this.Width / 2.0;
    }
}
