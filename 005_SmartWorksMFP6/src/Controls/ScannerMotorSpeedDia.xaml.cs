/*
 * Dialog for editing a scanner motor speed. The motorSpeed property keeps the backing field and
 * the text box in step, so setting it before showing fills the box. OK validates and closes with
 * DialogResult true, and Cancel closes with false.
 */
using SmartWorks_MFP6.Views;
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// Interaction logic for ScannerMotorSpeedDia.xaml
    /// </summary>
    public partial class ScannerMotorSpeedDia : BaseDia
    {
        long _motorSpeed;


        public long motorSpeed
        {
            set
            {
                _motorSpeed = value;
                motorSpeedEdit.Text = _motorSpeed.ToString();
            }
            get
            {
                return _motorSpeed;
            }
        }
        public ScannerMotorSpeedDia()
        {
            InitializeComponent();

            okButton.hitButton.Click += OnOkButton;
            cancelButton.hitButton.Click += OnCancelButton;
        }
        private void OnCancelButton(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void OnOkButton(object sender, RoutedEventArgs e)
        {
            // When the text does not parse, the previous value is kept and still goes through the
            // range check below.
            if (Int64.TryParse(motorSpeedEdit.Text, out long ms))
            {
                motorSpeed = ms;
            }
            // Exclusive bounds: accepted speeds run from 40001 to 299999, and anything else shows
            // the range message and keeps the dialog open.
            if (motorSpeed <= 40000 || motorSpeed >= 300000)
            {
                errorText.Text = Properties.Resources.MotorSpeedRangeString;
                return;
            }
            this.DialogResult = true;
            this.Close();
        }
        void PreviewTextInputForNumbers(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[0-9]");
            e.Handled = !regex.IsMatch(e.Text);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Centres the dialog horizontally on the primary screen; the vertical position is left
            // to the window.
            this.Left = (SystemParameters.PrimaryScreenWidth / 2) - (this.Width / 2);

        }
    }
}
