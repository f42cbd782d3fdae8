using System.Windows;
using System.Windows.Controls;
using SmartWorks_MFP6.Controls;

namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Last page of the system setup: the printer the station uses. Finish ends the setup and goes
    /// home to the log-on.
    /// </summary>
    public partial class SysSetPrinter : UserControl
    {
        private App pApp = (App)Application.Current;
        private MenuSelection printerItem = new MenuSelection();

        public SysSetPrinter()
        {
            InitializeComponent();

            sysPrinterTitle.Text = Properties.Resources.SytemSetupString;
            PrinterMenu.title.Text = Properties.Resources.PrinterSetupString;
            FinishButton.title.Text = Properties.Resources.FinishString;
            BackButton.title.Text = Properties.Resources.BackString;

            ShowPrinterName();
            printerItem.hitButton.Click += OnSelectPrinter;
            PrinterMenu.scrollerPanel.Children.Add(printerItem);

            FinishButton.hitButton.Click += OnFinish;
            BackButton.hitButton.Click += OnBack;
        }

        private void ShowPrinterName()
        {
            printerItem.title.Text = Properties.Resources.PrinterString + ": " + pApp.currentPrinterInfo.spoolerName;
        }

        private void OnSelectPrinter(object sender, RoutedEventArgs e)
        {
            SelectPrinterDialog dlg = new SelectPrinterDialog(true);
            dlg.ShowDialog();
            if (dlg.GetDiaRes())
            {
                pApp.SetPrinterSpooler(dlg.GetSelected(), true);
                ShowPrinterName();
            }
        }

        private void OnBack(object sender, RoutedEventArgs e)
        {
            Switcher.SwichToSystemSettings(MyViews.VIEW_SETTINGS_HOME);
        }

        private void OnFinish(object sender, RoutedEventArgs e)
        {
            Switcher.Switch(MyViews.VIEW_HOME_FORCED);
            pApp.ShowLogOn(false, true);
        }
    }
}
