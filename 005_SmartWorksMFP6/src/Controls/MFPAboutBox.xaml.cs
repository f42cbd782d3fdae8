/*
 * Fills an About window with the localized product version and build from the registry info
 * module, the machine's IPv4 address, domain, computer name and MAC address. The shared OK/Cancel
 * strip shows only OK, which closes the window.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using SmartWorks_MFP6.Properties;

namespace SmartWorks_MFP6.Controls
{
	/// <summary>
	/// Interaction logic for MFPAboutBox.xaml
	/// </summary>
	public partial class MFPAboutBox : Window
	{
		public MFPAboutBox(bool admin=false)
		{
			InitializeComponent();

			App app = (App)App.Current;

			title.Text = Properties.Resources.aboutString;

			CtxRegistryInfo.CtxRegistryInfoProduct Info = CtxRegistryInfo.CtxRegistryInfoModule.SmartWorksMfp6;
			VersionText.Text = Properties.Resources.VersionString + " " + Info.Version;
			BuildText.Text = Properties.Resources.BuildString + " " + Info.InstallBuild;

			//disable displaying anything extra
			okStack.cancelButton.Visibility = Visibility.Hidden;
			okStack.okButton.hitButton.Click += OnOkButton;

			System.Net.NetworkInformation.NetworkInterface[] nics;
			nics = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
			// Every IPv4 address on every adapter whose name contains "Ethernet" overwrites
			// SystemIPText, so the last match found is the one shown; with no match the text keeps
			// its XAML value.
			foreach (var adapter in nics)
			{
				if (adapter.Name.Contains("Ethernet"))
				{
					System.Net.NetworkInformation.IPInterfaceProperties adapterProperties = adapter.GetIPProperties();
					foreach (System.Net.NetworkInformation.UnicastIPAddressInformation ip in adapterProperties.UnicastAddresses)
					{
						if (ip.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
						{
							SystemIPText.Text = SmartWorks_MFP6.Properties.Resources.SystemIPString + ": " + ip.Address.ToString();

							string MacAddress = adapter.GetPhysicalAddress().ToString();
						}
					}
				}
			}

			string domainName;
			// The domain line is filled only when the lookup succeeds and returns a non-empty
			// name.
			if (app.GetDomainName(out domainName))
			{
				if (!string.IsNullOrEmpty(domainName))
				{
					DomainText.Text = SmartWorks_MFP6.Properties.Resources.DomainString + " : " + domainName;
				}
			}
			PCNameText.Text = SmartWorks_MFP6.Properties.Resources.PCNameString + " : " + Environment.MachineName;

			string mac = app.GetMacAddress();
			// A blank or whitespace MAC hides the line rather than showing an empty label.
			if (!string.IsNullOrWhiteSpace(mac))
			{
				MACText.Text = "MAC: " + mac;
			}
			else
				MACText.Visibility = Visibility.Hidden;
		}



		private void OnOkButton(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}
