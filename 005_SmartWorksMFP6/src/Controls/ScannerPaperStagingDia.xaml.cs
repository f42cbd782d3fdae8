/*
 * Dialog for editing a pair of paper staging values, a start and an end. SetPaperStage fills both
 * fields. OK parses and checks them in turn and closes with DialogResult true only when both are
 * in range, and GetPaperStage then hands back the stored pair through out parameters. Cancel
 * closes with false.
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
    /// Interaction logic for ScannerPaperStagingDia.xaml
    /// </summary>
    public partial class ScannerPaperStagingDia : BaseDia
    {
        long startStage, endStage;
        public ScannerPaperStagingDia()
        {
            InitializeComponent();
            okButton.title.Text = Properties.Resources.OkString;
            cancelButton.title.Text = Properties.Resources.CancelString;
            okButton.hitButton.Click += OnOkButton;
            cancelButton.hitButton.Click += OnCancelButton;


        }
        public void SetPaperStage(long start, long end)
        {
            startStage = start;
            endStage = end;
            startStageEdit.Text = startStage.ToString();
            endStageEdit.Text = endStage.ToString();

        }
        public void GetPaperStage(out long start, out long end)
        {
            start = startStage;
            end = endStage;
        }
        private void OnCancelButton(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void OnOkButton(object sender, RoutedEventArgs e)
        {
            bool ok = true;
            // Text that does not parse leaves the previous start value in place, and that value is
            // what gets range-checked.
            if (Int64.TryParse(startStageEdit.Text, out long start))
            {
                startStage = start;
            }
            // Inclusive bounds: 500 and 1500 are accepted, 499 or 1501 are not.
            if (startStage < 500 || startStage > 1500)
            {
                errorText.Text = Properties.Resources.PaperStageStartRangeString;
                ok = false;
            }
            // End is parsed and checked only once start has passed, so only one range message
            // shows at a time.
            if(ok)
            {
                if (Int64.TryParse(endStageEdit.Text, out long end))
                {
                    endStage = end;
                }
                // Also inclusive, 1000 to 2500; the two values are checked separately, so start
                // 1500 with end 1000 is accepted.
                if (endStage < 1000 || endStage > 2500)
                {
                    errorText.Text =Properties.Resources.PaperStageEndRangeString;
                    ok = false;
                }
            }
            if (ok == true)
            {
                this.DialogResult = true;
                this.Close();
            }
        }

        void PreviewTextInputForNumbers(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[0-9]");
            e.Handled = !regex.IsMatch(e.Text);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.Left = (SystemParameters.PrimaryScreenWidth / 2) - (this.Width / 2);

        }
    }
}
