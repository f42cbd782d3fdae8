/*
 * Creates an Ethernet printer port from an IP address typed into pad. OK validates the address,
 * names the port "IP_" plus that address and asks PrinterPort to create it, showing a message if
 * the input is invalid or creation fails. The caller then reads success through GetDiaRes, and the
 * name and address through GetPortName and GetIPPort.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Management;
using System.Windows.Threading;
using SmartWorks_MFP6.Controls;

namespace SmartWorks_MFP6.Views
{
    public partial class NewPrinterIPPort : Window
    {
        string portName; 
        string ipString;
        bool res = false;  
        public NewPrinterIPPort()
        {
            InitializeComponent();
            okButton.hitButton.Click += OnOkButton;
            cancelButton.hitButton.Click += OnCancelButton;
            okButton.title.Text = Properties.Resources.OkString;
            cancelButton.title.Text = Properties.Resources.CancelString;
        }
        private void OnCancelButton(Object sender, RoutedEventArgs e)
        {
            res = false; 
            this.Close();
        }
        private void OnOkButton(Object sender, RoutedEventArgs e)
        {
            // An invalid address shows a message and keeps the dialog open for correction.
            if (!pad.CheckPort())
            {
                BaseMessageDialog.ShowDialog(Properties.Resources.InvalidIPAddressSring, false, true);
                return;
            }
            else ipString = pad.GetIPAddress(false);
   
            portName = "IP_" + ipString;
            PrinterPort printerPort = new PrinterPort(); 
            if(!printerPort.CreateEthernetPort(portName, ipString))
            {
                BaseMessageDialog.ShowDialog(Properties.Resources.FailedToCreatePrintPortString, false, true);
                res = false; 
            }
            else
            {
                res = true;  
            }
            // Closes whether or not creation succeeded, so callers must check GetDiaRes.
            this.Close();
        }
        public bool GetDiaRes()
        {
            return res;
        }
        public string GetPortName()
        {
            return portName;
        }
        public string GetIPPort()
        {
            return ipString; 
        }
        //--------------------------------------------------------------------
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Uses the same horizontal centring on the primary screen as NewPresetNameDialog.
            this.Left = SystemParameters.PrimaryScreenWidth / 2 - this.Width / 2;
        }
    }
}
