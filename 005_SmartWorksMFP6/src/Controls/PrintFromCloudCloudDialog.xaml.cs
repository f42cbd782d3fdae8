using System.Windows;

namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// Interaction logic for PrintFromCloudCloudDialog.xaml. Asks whether the file to print comes
    /// from a cloud service and, when more than one has a download account, from which.
    /// </summary>
    public partial class PrintFromCloudCloudDialog : Window
    {
        CloudServiceName selectedService;

        /// <summary>
        /// CSN_ANY offers the choice between Dropbox and Box, starting with Dropbox; any other
        /// service is the only one and no choice is shown.
        /// </summary>
        public PrintFromCloudCloudDialog(CloudServiceName service)
        {
            InitializeComponent();
            try
            {
                if (Application.Current.MainWindow != null)
                    Owner = Application.Current.MainWindow;
            }
            catch { }
            Topmost = true;

            cloudCheckTitle.Text = Properties.Resources.DownLoadFileFromCloudString;
            dropboxRadio.title.Text = "Dropbox";
            boxRadio.title.Text = "Box";
            dropboxRadio.hitButton.Click += (s, e) => SelectService(CloudServiceName.CSN_DROPBOX);
            boxRadio.hitButton.Click += (s, e) => SelectService(CloudServiceName.CSN_BOX);
            okButton.title.Text = Properties.Resources.OkString;
            okButton.hitButton.IsDefault = true;
            okButton.hitButton.Click += OnOk;

            if (service == CloudServiceName.CSN_ANY)
            {
                SelectService(CloudServiceName.CSN_DROPBOX);
            }
            else
            {
                selectedService = service;
                servicePanel.Visibility = Visibility.Collapsed;
            }
        }

        void SelectService(CloudServiceName service)
        {
            selectedService = service;
            dropboxRadio.Selected.Visibility = service == CloudServiceName.CSN_DROPBOX ? Visibility.Visible : Visibility.Hidden;
            boxRadio.Selected.Visibility = service == CloudServiceName.CSN_BOX ? Visibility.Visible : Visibility.Hidden;
        }

        public CloudServiceName GetCloudSelectedCloudService()
        {
            return selectedService;
        }

        void OnOk(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
