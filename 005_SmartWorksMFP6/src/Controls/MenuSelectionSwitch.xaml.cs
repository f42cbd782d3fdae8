/*
 * A labelled on/off switch row: the title names the setting and a second text shows the localized
 * On or Off word, refreshed when the app raises its language change event. Init, SetSwitch and the
 * hit button all change onSwitch first and then rewrite the text from onSwitch.on, while
 * SetTitleText sizes the title box against a width limit using MeasureString.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SmartWorks_MFP6.Controls
{
	/// <summary>
	/// Interaction logic for MenuSelectionSwitch.xaml
	/// </summary>
	public partial class MenuSelectionSwitch : UserControl
	{
		public string dataTextStr = "";

		public MenuSelectionSwitch()
		{
			InitializeComponent();
			((App)App.Current).ChangeLanguageEvent += OnChangeLanguage;
			TitleVBox.Width = 320;
		}

		public void EnbleSwitch(bool on)
		{
			this.IsEnabled = on;
			onSwitch.IsEnabled = on;
			onSwitch.Update();
		}

		private void OnChangeLanguage()
		{
			App app = (App)App.Current;
			setting.Text = app.BooltoOnOffStr(onSwitch.on);
		}

		public void SetSwitch(bool on)
		{
			// While the control is disabled the request is ignored, so the switch and its text
			// keep their current state.
			if (IsEnabled)
			{
				App app = (App)App.Current;
				onSwitch.SetSwitch(on);
				setting.Text = app.BooltoOnOffStr(onSwitch.on);
			}
		}

		public void SetTitleText(string titlestr, int maxStringWidth, bool useOnOffText = true, bool onoffAutoSaveSpace = true)
		{
			double maxWidth = (double)maxStringWidth;

			// Example: if the title plus Off measures 460 and the title plus On 430, the wider 460
			// is over 450, so the On/Off text is hidden.
			if (onoffAutoSaveSpace)
			{ 
				//get the space consumed by title "On" and "Off" states
				Size onStringWidth = MeasureString(titlestr + Properties.Resources.OnString);
				Size offStringWidth = MeasureString(titlestr + Properties.Resources.OffString);
				double maxWidth2 = 0;
				if (onStringWidth.Width > offStringWidth.Width)
					maxWidth2 = onStringWidth.Width;
				else
					maxWidth2 = offStringWidth.Width;

				if (maxWidth2 > 450)
					useOnOffText = false;

			}
			
			if (!useOnOffText)
			{
				setting.Visibility = Visibility.Hidden;
				title.Text = titlestr;
			}

			//set the Title width to match the text
			title.Text = titlestr + Properties.Resources.OffString;
			Size textStringSize = MeasureString(title.Text);
			if (textStringSize.Width > maxWidth)
				TitleVBox.Width = maxWidth;
			title.Text = titlestr;
		}

		private Size MeasureString(string candidate)
		{
			var formattedText = new FormattedText(
				candidate,
				System.Globalization.CultureInfo.CurrentCulture,
				FlowDirection.LeftToRight,
				new Typeface(this.title.FontFamily, this.title.FontStyle, this.title.FontWeight, this.title.FontStretch),
				this.title.FontSize,
				Brushes.Black,
				new NumberSubstitution(),
				1);

			return new Size(formattedText.Width, formattedText.Height);
		}

		public void Init(string titlestr, bool on)
		{
			App app = (App)App.Current;
			onSwitch.SetSwitch(on);
			title.Text = titlestr + ": ";
			setting.Text = app.BooltoOnOffStr(onSwitch.on);
		}

		private void hitButton_Click(object sender, RoutedEventArgs e)
		{
			App app = (App)App.Current;
			onSwitch.SetSwitch(!onSwitch.on);
			setting.Text = app.BooltoOnOffStr(onSwitch.on);
		}
	}
}
