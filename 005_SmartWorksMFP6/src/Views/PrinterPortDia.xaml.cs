/*
 * Lets the user choose the port for the printer named in the constructor. On load, a worker thread
 * reads the available ports and the printer's current port. It then hands back to the UI thread,
 * which builds one MenuSelection per port, preselects the current one and reveals the selection
 * and OK areas. Clicking an entry records its title in currentPortName, and OK or Cancel set
 * diaRes and close; the caller reads the outcome through GetDiaRes and currentPortName. Two
 * buttons open sub-dialogs that create a new port: the IP path returns the new name like a
 * selection, while the named path applies it to the printer itself and closes.
 */
using MFPAdminInterface;
using SmartWorks_MFP6.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Interaction logic for PrinterPortDia.xaml
    /// </summary>
    public partial class PrinterPortDia : Window
    {
        #region Data
        /// <summary>
        /// Name of the printer whose port list entry is preselected and whose port is set by the
        /// named-port path.
        /// </summary>
        string printerStr;
        PrinterPort printerPort = new PrinterPort();
        List<string> portList = new List<string>();
        /// <summary>
        /// Read by the caller after closing: set from the printer's current port on load, from a
        /// clicked entry, or from a new IP port. It stays null if the current port is not in the
        /// list and nothing is clicked.
        /// </summary>
        public string currentPortName;
        /// <summary>
        /// False by default, so closing the window other than through OK or a new IP port reports
        /// no change.
        /// </summary>
        bool diaRes;
        #endregion
        #region Constructor
        public PrinterPortDia(string printerName)
        {
            InitializeComponent();
            printerStr = printerName;
            // the New port buttons.
            NewPortButtonIP.hitButton.Click += OnNewPort;
            NewPortButtonIP.title.Text = Properties.Resources.NewPortIPString;
            NewPortButtonName.hitButton.Click += OnNewNamedPort;
            NewPortButtonName.title.Text = Properties.Resources.NewPortByPrinterNameString;
            // the selection holders.
            SetPortGrid.Visibility = Visibility.Hidden;
            okStack.Visibility = Visibility.Hidden;
            // now lets set the title.
            title.Text = Properties.Resources.PleaseWaitString;
            okButton.hitButton.Click += OnOkButton;
            okButton.title.Text = Properties.Resources.OkString;
            cancelButton.hitButton.Click += OnCancelButton;
            cancelButton.title.Text = Properties.Resources.CancelString;
        }
        #endregion
        #region Methods
        private void OnCancelButton(object sender, RoutedEventArgs e)
        {
            diaRes = false;
            Close();
        }
        private void OnOkButton(object sender, RoutedEventArgs e)
        {
            diaRes = true;
            Close();
        }
        public bool GetDiaRes()
        {
            return diaRes;
        }
        private void OnNewNamedPort(object sender, RoutedEventArgs e)
        {
            NewNamedPrinterPortDia npp = new NewNamedPrinterPortDia();
            // Hidden rather than closed so that it reappears once the modal sub-dialog returns.
            Visibility = Visibility.Hidden;
            bool? res = npp.ShowDialog();
            Visibility = Visibility.Visible;
            if (res == true)
            {
                string newPortName = npp.GetPortName();
                // Applies the new port to the printer here; on failure the error is shown and this
                // dialog stays open.
                PrinterPort printerPort = new PrinterPort();
                if (!printerPort.SetPrintersPort(printerStr, newPortName))
                {
                    BaseMessageDialog.ShowDialog(Properties.Resources.FailedToSetPrinterPortString, false, true);
                    return;
                }
                else
                {
                    MessageDialog msgDiag = new MessageDialog(printerStr, true, true);
                    msgDiag.cancelButton.Visibility = Visibility.Hidden;
                    msgDiag.okButton.title.Text = Properties.Resources.OkString;
                    msgDiag.message2.Visibility = Visibility.Visible;
                    msgDiag.message3.Visibility = Visibility.Visible;
                    msgDiag.message2.Text = printerStr;
                    msgDiag.message3.Text = newPortName;
                    msgDiag.ShowDialog();
                }
                // Closes without changing diaRes or currentPortName, so the new port is only
                // reflected on the printer itself.
                Close();
            }
        }
        private void OnNewPort(object sender, RoutedEventArgs e)
        {
            NewPrinterIPPort npp = new NewPrinterIPPort();
            Visibility = Visibility.Hidden;
            npp.ShowDialog();
            Visibility = Visibility.Visible;
            // Success is read from the sub-dialog's own GetDiaRes rather than from ShowDialog's
            // return value; the new name is then passed back as if it had been selected and OK
            // pressed.
            if (npp.GetDiaRes())
            {
                string newPortName = npp.GetPortName();
                currentPortName = newPortName;
                diaRes = true;
                Close();
            }
        }
        private void OnSelectPort(object sender, RoutedEventArgs e)
        {
            // Walks the logical tree twice from the clicked button: first up to the StackPanel
            // holding all entries, then up to the MenuSelection that owns the button.
            Button hitButton = sender as Button;
            DependencyObject parent = hitButton.Parent;
            while (!(parent is StackPanel))
            {
                parent = LogicalTreeHelper.GetParent(parent);
            }
            StackPanel stackParent = parent as StackPanel;
            parent = hitButton.Parent;
            while (!(parent is MenuSelection))
            {
                parent = LogicalTreeHelper.GetParent(parent);
            }
            if (stackParent != null)
            {
                // Clears every entry and captures the clicked entry's title, so after the final
                // line only the clicked entry is selected.
                for (int i = 0; i < stackParent.Children.Count; i++)
                {
                    MenuSelection ms = stackParent.Children[i] as MenuSelection;
                    if (ms != null)
                    {
                        ms.selected = false;
                    }
                    if (ms == (MenuSelection)parent)
                    {
                        currentPortName = ms.title.Text;
                    }
                }
            }
            (parent as MenuSelection).selected = true;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Centres horizontally on the primary screen; for example, a screen width of 1920 and
            // a window Width of 600 give Left = 960 - 300 = 660.
            Left = (SystemParameters.PrimaryScreenWidth / 2) - (Width / 2);

            // The port queries run off the UI thread so the window can show its wait title;
            // controls are only touched inside Dispatcher.Invoke.
            System.Threading.Thread t = new System.Threading.Thread(() =>
            {
                printerPort.GetPortList(portList);
                string origPortName = printerPort.GetPrinterPortName(printerStr);
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
                {
                    foreach (string port in portList)
                    {
                        MenuSelection ms = new MenuSelection();
                        ms.title.Text = port;
                        // Preselects the printer's existing port; if that name is not in the list,
                        // nothing is preselected and currentPortName stays unset.
                        if (origPortName == port)
                        {
                            ms.selected = true;
                            currentPortName = port;
                        }
                        ms.hitButton.Click += OnSelectPort;
                        portStack.Children.Add(ms);
                    }
                    SetPortGrid.Visibility = Visibility.Visible;
                    okStack.Visibility = Visibility.Visible;
                    title.Text = Properties.Resources.PortString;
                }));
            });
            t.Start();
        }    
        #endregion
    }
}
