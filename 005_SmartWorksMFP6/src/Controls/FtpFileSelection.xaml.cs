using System.Collections.Generic;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using SmartWorks_MFP6.Views;

namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// Interaction logic for FtpFileSelection.xaml. Lists the files of one folder of an FTP server
    /// for the user to pick; the caller downloads the picked file.
    /// </summary>
    public partial class FtpFileSelection : BaseDia
    {
        private connecttoFTP ftp = new connecttoFTP();
        private string currentFileName;

        public FtpFileSelection(string server, string folder, NetworkCredential credentials, bool useSSL)
        {
            InitializeComponent();
            okButton.hitButton.Click += okButton_Click;
            okButton.title.Text = Properties.Resources.OkString;
            okButton.IsEnabled = false;
            cancelButton.hitButton.Click += cancelButton_Click;
            cancelButton.title.Text = Properties.Resources.CancelString;
            Title = Properties.Resources.FTPString;

            ftp.connect(server, credentials, useSSL);
            ftp.CurrentDirectory = folder ?? "";
            title.Text = ftp.FTPSite + ftp.CurrentDirectory;
        }

        /// <summary>
        /// A failed listing has already been shown by connecttoFTP; the dialog then closes with no
        /// result.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            List<string> files = ftp.GetFileList();
            if (files == null)
            {
                Close();
                return;
            }
            foreach (string file in files)
            {
                folderfileList.Items.Add(file);
            }
        }

        private void folderfileList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            currentFileName = folderfileList.SelectedItem as string;
            okButton.IsEnabled = currentFileName != null;
        }

        public string GetSelectedFileName()
        {
            return currentFileName;
        }

        /// <summary>
        /// The file's address on the server, for example "ftp://server/scans/plan.pdf".
        /// </summary>
        public string GetSelectedFilePath()
        {
            return ftp.FTPSite + ftp.CurrentDirectory + currentFileName;
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
