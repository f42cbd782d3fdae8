/*
 * Dialog that shows and edits the IPv4 settings of the first active adapter whose name contains
 * "Ethernet". On load it fills the address, mask, gateway and two DNS fields from that adapter and
 * reads whether DHCP is on. Each Edit button hides the dialog while a modal NewSystemIP prompt
 * collects one address, and the Clear buttons blank fields locally. The DHCP switch toggles
 * between automatic configuration and the static fields, whose buttons it hides. OK sends either
 * the static values or a DHCP request to App methods keyed by the adapter name, then re-reads the
 * adapter, re-enables the parent control and closes.
 */
using Microsoft.Win32;
using System;
using System.Net.Sockets;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Authentication;
using System.ServiceModel;
using System.Windows;
using System.Windows.Controls;
using System.Management;
using System.Windows.Threading;
using SmartWorks_MFP6.Controls;
using System.Linq.Expressions;


namespace SmartWorks_MFP6.Views
{
    public partial class SystemIPDialog : BaseDia
    {
        /// <summary>
        /// Mirrors the DHCP switch and decides which branch OnOKButton takes. OnDHCP flips it, and
        /// UpdateScreenIPs resets it from the adapter unless allowdhcp is false.
        /// </summary>
        private Boolean dhcp = false;
        /// <summary>
        /// Optional caller control that is re-enabled on OK or Cancel; this class never disables it
        /// itself.
        /// </summary>
        private UserControl parent;
        /// <summary>
        /// Adapter name filled in by UpdateScreenIPs and passed to every App network call; it stays
        /// empty if no matching adapter was found.
        /// </summary>
        private string ethernetConnectionName = "";
        /// <summary>
        /// Set to false by HideDHCPSwitch so later adapter reads cannot switch DHCP mode back on.
        /// </summary>
        private bool allowdhcp = true;
        /// <summary>
        /// Set only by the DNS clear button, so OK removes the existing DNS entries before any new
        /// ones are written.
        /// </summary>
        private bool clearDNS = false;

        public SystemIPDialog(UserControl uc_parent = null)
        {
            InitializeComponent();

            parent = uc_parent;
            title.Text = Properties.Resources.SystemIPString;
            SubnetButton.title.Text = Properties.Resources.EditString;
            IPEditButton.title.Text = Properties.Resources.EditString;
            GatewayButton.title.Text = Properties.Resources.EditString;
            DNS1Button.title.Text = Properties.Resources.EditString;
            DNS2Button.title.Text = Properties.Resources.EditString;
            SubnetButton.hitButton.Click += OnEditSubnet;
            IPEditButton.hitButton.Click += OnEditIP;
            GatewayButton.hitButton.Click += OnEditGateWay;
            DNS1Button.hitButton.Click += OnDns1;
            DNS2Button.hitButton.Click += OnDns2;
            okStack.okButton.hitButton.Click += OnOKButton;
            okStack.cancelButton.hitButton.Click += OnCancelButton;
            IPClearButton.title.Text = Properties.Resources.ClearString;
            SubnetClearButton.title.Text = Properties.Resources.ClearString;
            GatewayClearButton.title.Text = Properties.Resources.ClearString;
            Dns1ClearButton.title.Text = Properties.Resources.ClearString;
            IPClearButton.hitButton.Click += OnIpClear;
            SubnetClearButton.hitButton.Click += OnSubnetClear;
            GatewayClearButton.hitButton.Click += OnGatewayClear;
            Dns1ClearButton.hitButton.Click += OnDns1Clear;
            DHCPSwitchButton.Click += OnDHCP;
        }
        /// <summary>
        /// One clear button serves both DNS fields; DNS2 has no clear button of its own.
        /// </summary>
        private void OnDns1Clear(object sender, RoutedEventArgs e)
        {
            DNS1Edit.Text = "";
            DNS2Edit.Text = "";
            clearDNS = true;
        }

        private void OnGatewayClear(object sender, RoutedEventArgs e)
        {
            GatewayEdit.Text = "";
        }

        private void OnSubnetClear(object sender, RoutedEventArgs e)
        {
            SubnetMaskEdit.Text = "";
        }

        private void OnIpClear(object sender, RoutedEventArgs e)
        {
            IPEdit.Text = "";
        }
        /// <summary>
        /// Forces static mode: dhcp is fixed to false, the switch and its label are collapsed, and
        /// the edit and clear buttons are shown. UpdateScreenIPs checks allowdhcp on every call, so
        /// this holds whether the method runs before or after the dialog loads.
        /// </summary>
        public void HideDHCPSwitch()
        {
            allowdhcp = false;
            dhcp = false;
            OnDHCPChanged(dhcp);
            DHCPSwitchButton.Visibility = Visibility.Collapsed;
            DHCPSwitch.Visibility = Visibility.Collapsed;
            DHCPtextBlock.Visibility = Visibility.Collapsed;
            var visible = Visibility.Visible;
            IPEditButton.Visibility = visible;
            SubnetButton.Visibility = visible;
            GatewayButton.Visibility = visible;
            DNS1Button.Visibility = visible;
            DNS2Button.Visibility = visible;
            IPClearButton.Visibility = visible;
            SubnetClearButton.Visibility = visible;
            GatewayClearButton.Visibility = visible;
            Dns1ClearButton.Visibility = visible;
        }
        private void OnDHCPChanged(Boolean dhcp1)
        {
            // Uses Hidden rather than Collapsed so the buttons keep their layout space and the
            // rows do not shift when DHCP is toggled.
            Visibility vis = Visibility.Hidden;
            if (dhcp1 == false)
            {
                vis = Visibility.Visible;
            }
            IPEditButton.Visibility = vis;
            SubnetButton.Visibility = vis;
            GatewayButton.Visibility = vis;
            DNS1Button.Visibility = vis;
            DNS2Button.Visibility = vis;
            IPClearButton.Visibility = vis;
            SubnetClearButton.Visibility = vis;
            GatewayClearButton.Visibility = vis;
            Dns1ClearButton.Visibility = vis;
            // Keeps the switch's drawn state in step with the value, which matters when dhcp comes
            // from the adapter rather than from a click.
            DHCPSwitch.SetSwitch(dhcp1);
        }

        private void OnCancelButton(object sender, RoutedEventArgs e)
        {
            if (parent != null)
            {
                parent.IsEnabled = true;
            }
            this.Close();
        }
        private void OnOKButton(object sender, RoutedEventArgs e)
        {
            App MyApp;
            MyApp = (App)App.Current;

            // On the static path, DNS removal runs first, then address, mask and gateway. DNS
            // servers are written, as index 1 or 2, only when SetSystemIP reports success, and an
            // empty DNS field is skipped rather than sent.
            if (!dhcp)
            {
                if (clearDNS)
                {
                    MyApp.RemoveDns(ethernetConnectionName);
                }

                if (MyApp.SetSystemIP(ethernetConnectionName, IPEdit.Text, SubnetMaskEdit.Text, GatewayEdit.Text))
                {
                    if (DNS1Edit.Text != "")
                    {
                        MyApp.SetDNS(ethernetConnectionName, DNS1Edit.Text, 1);
                    }
                    if (DNS2Edit.Text != "")
                    {
                        MyApp.SetDNS(ethernetConnectionName, DNS2Edit.Text, 2);
                    }
                }
            }
            else
            {
                // The DHCP path ignores the text fields and asks for both the address and DNS to
                // be obtained automatically.
                MyApp.SetSystemIPtoDHCP(ethernetConnectionName);
                MyApp.SetDNSAuto(ethernetConnectionName);
            }

            // Re-reads the adapter so the fields show what the system actually applied before the
            // dialog closes.
            UpdateScreenIPs();

            if (parent != null)
            {
                parent.IsEnabled = true;
            }
            this.Close();
        }
        private void OnDns1(object sender, RoutedEventArgs e)
        {
            // The dialog is hidden while the modal prompt is open and shown again afterwards. The
            // field changes only when GetIPAdddress returns true, so a cancelled prompt leaves the
            // old value.
            this.Visibility = Visibility.Hidden;
            NewSystemIP dialA = new NewSystemIP(Properties.Resources.DNS1String);

            dialA.ShowDialog();
            if (dialA.GetIPAdddress(out string ip))
            {
                DNS1Edit.Text = ip;
            }
            this.Visibility = Visibility.Visible;

        }
        private void OnDns2(object sender, RoutedEventArgs e)
        {
            // Uses the same hide, prompt and show pattern as OnDns1, writing the second DNS field.
            this.Visibility = Visibility.Hidden;
            NewSystemIP dialA = new NewSystemIP(Properties.Resources.DNS2String);

            dialA.ShowDialog();
            if (dialA.GetIPAdddress(out string ip))
            {
                DNS2Edit.Text = ip;
            }
            this.Visibility = Visibility.Visible;
        }

        private void OnDHCP(object sender, RoutedEventArgs e)
        {
            dhcp = !dhcp;
            OnDHCPChanged(dhcp);
        }
        private void OnEditGateWay(object sender, RoutedEventArgs e)
        {
            // Uses the same hide, prompt and show pattern as OnDns1, writing the gateway field.
            this.Visibility = Visibility.Hidden;
            NewSystemIP dialA = new NewSystemIP(Properties.Resources.DefaultGatewayString);

            dialA.ShowDialog();
            if (dialA.GetIPAdddress(out string ip))
            {
                GatewayEdit.Text = ip;
            }
            this.Visibility = Visibility.Visible;
        }

        private void OnEditIP(object sender, RoutedEventArgs e)
        {
            // Uses the same hide, prompt and show pattern as OnDns1, writing the IP address field.
            this.Visibility = Visibility.Hidden;
            NewSystemIP dialA = new NewSystemIP(Properties.Resources.SystemIPString);

            dialA.ShowDialog();
            if (dialA.GetIPAdddress(out string ip))
            {
                IPEdit.Text = ip;
            }
            this.Visibility = Visibility.Visible;
        }

        private void OnEditSubnet(object sender, RoutedEventArgs e)
        {
            // Uses the same hide, prompt and show pattern as OnDns1, writing the subnet mask
            // field.
            this.Visibility = Visibility.Hidden;
            NewSystemIP dialA = new NewSystemIP(Properties.Resources.SubnetMaskString);

            dialA.ShowDialog();
            if (dialA.GetIPAdddress(out string ip))
            {
                SubnetMaskEdit.Text = ip;
            }
            this.Visibility = Visibility.Visible;
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Centers the dialog horizontally only; for example, a 1920-wide screen and an
            // 800-wide dialog give Left = 960 - 400 = 560. The vertical position is not touched
            // here.
            this.Left = SystemParameters.PrimaryScreenWidth / 2 - this.Width / 2;

            UpdateScreenIPs();
        }
        private void UpdateScreenIPs()
        {
            // Takes the first interface that is up and whose name contains "Ethernet"
            // (case-sensitive), then stops at the break below. If none matches, the fields, the
            // DHCP state and the adapter name keep their previous values.
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (ni.OperationalStatus == OperationalStatus.Up)
                {
                    if (ni.Name.Contains("Ethernet"))
                    {
                        IPInterfaceProperties ipProps = ni.GetIPProperties();
                        foreach (UnicastIPAddressInformation ip in ipProps.UnicastAddresses)
                        {
                            // Each IPv4 unicast address overwrites the IP and mask fields, so with
                            // several addresses the last one listed is shown.
                            if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
                            {
                                IPEdit.Text = ip.Address.ToString();
                                SubnetMaskEdit.Text = ip.IPv4Mask.ToString();
                                // cnt counts IPv4 DNS servers only: the first goes to DNS1, the
                                // second to DNS2, and any further ones are ignored. With fewer
                                // than two servers, the remaining field keeps its old text.
                                int cnt = 0;
                                foreach (var add in ipProps.DnsAddresses)
                                {
                                    if (add.AddressFamily == AddressFamily.InterNetwork)
                                    {
                                        // The four bytes are written in dotted form; for example,
                                        // bytes 10, 0, 0, 1 give 10.0.0.1.
                                        byte[] ipBytes = add.GetAddressBytes();
                                        if (cnt == 0)
                                        {
                                            DNS1Edit.Text = string.Format("{0}.{1}.{2}.{3}", ipBytes[0], ipBytes[1], ipBytes[2], ipBytes[3]);
                                        }
                                        if (cnt == 1)
                                        {
                                            DNS2Edit.Text = string.Format("{0}.{1}.{2}.{3}", ipBytes[0], ipBytes[1], ipBytes[2], ipBytes[3]);
                                        }

                                        cnt++;
                                    }
                                }
                            }
                        }

                        // As with the addresses, the last IPv4 gateway listed is the one shown.
                        foreach (GatewayIPAddressInformation ip in ipProps.GatewayAddresses)
                        {
                            if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
                            {
                                GatewayEdit.Text = ip.Address.ToString();
                            }
                        }

                        IPv4InterfaceProperties item = ipProps.GetIPv4Properties();
                        // Skipped after HideDHCPSwitch so the adapter's DHCP flag cannot bring
                        // back DHCP mode.
                        if (allowdhcp == true)
                        {
                            dhcp = item.IsDhcpEnabled;
                            OnDHCPChanged(dhcp);
                        }

                        // Stored so OnOKButton targets this same adapter.
                        ethernetConnectionName = ni.Name;

                        title.Text = Properties.Resources.SystemIPString + " (" + ethernetConnectionName + ")";

                        break;
                    }
                }
            }
        }
    }
}
