/*
 * Lets the user pick a printer port, showing either only USB ports or only non-USB ports depending
 * on the constructor flag. The window opens with a wait message. Once it has loaded, a background
 * thread fetches the port names and hands them to the UI thread, which adds one MenuSelection
 * button per matching name and reveals the list. Clicking a button makes it the single selected
 * entry and records its name in currentPortName. In non-USB mode a second dialog can add a named
 * IP port to the list. GetDiaRes reports whether the dialog was closed with OK.
 */
using SmartWorks_MFP6.Controls;
using SmartWorks_MFP6.Properties;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Interaction logic for InstallPrinterSelectPort.xaml
    /// </summary>
    public partial class InstallPrinterSelectPort : Window
    {
        private PrinterPort printerPort = new PrinterPort();
        private List<string> portList = new List<string>();
        private bool usbOnly;
        /// <summary>
        /// Stays false unless OK closed the window, so closing through the title bar also reads as
        /// cancelled.
        /// </summary>
        private bool diaRes = false;

        /// <summary>
        /// Public so the chosen name can be read after the dialog closes. It stays empty until a
        /// port is selected or added.
        /// </summary>
        public string currentPortName = "";

        public InstallPrinterSelectPort(bool isUSB)
        {
            InitializeComponent();
            usbOnly = isUSB;
            if (isUSB == false)
            {
                NewPortButtonIP.hitButton.Click += new RoutedEventHandler(OnNewPort);
                NewPortButtonIP.title.Text = Properties.Resources.NewPortIPString;
            }
            else
            {
                NewPortButtonIP.Visibility = System.Windows.Visibility.Hidden;
                SetPortGrid.Visibility = System.Windows.Visibility.Hidden;
            }
            // The list stays hidden in both modes until Window_Loaded has filled it, and OK stays
            // hidden until a port is clicked.
            SetPortGrid.Visibility = System.Windows.Visibility.Hidden;
            okButton.Visibility = System.Windows.Visibility.Hidden;
            title.Text = Properties.Resources.PleaseWaitString;

            okButton.hitButton.Click += new RoutedEventHandler(OnOkButton);
            okButton.title.Text = Properties.Resources.OkString;

            cancelButton.hitButton.Click += new RoutedEventHandler(OnCancelButton);
            cancelButton.title.Text = Properties.Resources.CancelString;
        }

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

        private void OnNewPort(object sender, RoutedEventArgs e)
        {
            NewPrinterIPPort newPortDialog = new NewPrinterIPPort();
            
            // ShowDialog blocks until the child window closes, and its result and entered name are
            // read afterwards.
            newPortDialog.ShowDialog();
            bool res = newPortDialog.GetDiaRes();
            newPortDialog.Close();
            if(res)
            {
                string userPortName = newPortDialog.GetPortName();
                string ipAddress = newPortDialog.GetIPPort();
                PrinterPort newPort = new PrinterPort();
                // The added port becomes the current choice at once, although its button is not
                // marked selected.
                currentPortName = userPortName;
                var button = new MenuSelection();
                button.title.Text = userPortName;
                portStack.Children.Add(button);
                button.hitButton.Click += new RoutedEventHandler(OnSelectPort);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.Left = System.Windows.SystemParameters.PrimaryScreenWidth / 2 - this.Width / 2;

            // GetPortList runs off the UI thread so the window stays responsive. portList is read
            // only inside the Invoke callback, after the worker has finished filling it.
            System.Threading.Thread refreshThread = new System.Threading.Thread(delegate ()
            {
                printerPort.GetPortList(portList);
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                {
                    foreach (var item in portList)
                    {
                        bool addPort = false;
                        bool isUSB = false;

                        // A name starting with "USB" counts as USB. With usbOnly set only those
                        // names are added, and otherwise only the rest, so "USB001" appears in USB
                        // mode and "LPT1" appears in the other mode.
                        if (item.StartsWith("USB"))
                        {
                            isUSB = true;
                        }
                        if (usbOnly)
                        {
                            if(isUSB)
                            {
                                addPort = true;
                            }
                        }
                        else
                        {
                            if (isUSB)
                            {
                                addPort = false;
                            }
                            else
                            {
                                addPort = true;
                            }
                        }
                        if (addPort)
                        {
                            var button = new MenuSelection();
                            button.title.Text = item;
                            portStack.Children.Add(button);
                            button.hitButton.Click += new RoutedEventHandler(OnSelectPort);
                        }
                    }
                    // Runs on the UI thread after the buttons exist, replacing the wait title with
                    // the port heading.
                    SetPortGrid.Visibility = System.Windows.Visibility.Visible;
                    title.Text = Properties.Resources.PortString;
                }));
            });
            refreshThread.Start();
            cancelButton.Visibility = System.Windows.Visibility.Visible;
        }

        private void OnSelectPort(object sender, RoutedEventArgs e)
        {
            // sender is the inner hitButton of a MenuSelection, so the two walks below climb the
            // logical tree to reach the enclosing panel and the MenuSelection itself.
            Button button = sender as Button;

            okStack.Visibility = System.Windows.Visibility.Visible;
            okButton.Visibility = System.Windows.Visibility.Visible;

            var test = button.Parent;
            while (!(test is StackPanel))
            {
                test = LogicalTreeHelper.GetParent(test);
            }
            StackPanel sp = test as StackPanel;

            var test3 = button.Parent;
            while (!(test3 is MenuSelection))
            {
                test3 = LogicalTreeHelper.GetParent(test3);
            }

            if (sp is StackPanel)
            {
                // Every entry in the panel is cleared, and the entry matching the clicked control
                // supplies currentPortName, which leaves a single port selected.
                for (int i = 0; i < sp.Children.Count; i++)
                {
                    var il = sp.Children[i] as MenuSelection;
                    if(il != null)
                    {
                        il.selected = false;
                    }
                    if (il == test3)
                    {
                        currentPortName = il.title.Text;
                    }
                }
            }
            (test3 as MenuSelection).selected = true;
        }
    }
}
