using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// Interaction logic for RestoreScannerDialog.xaml. Lists the scanner's saved calibration
    /// files (restore points); with restore on, the user picks one and GetSelected gives its name.
    /// </summary>
    public partial class RestoreScannerDialog : Window
    {
        /// <summary>
        /// An empty title shows the restore question. Without restore the list is only shown, and
        /// OK closes it.
        /// </summary>
        public RestoreScannerDialog(string titleStr, bool restore)
        {
            InitializeComponent();
            try
            {
                if (Application.Current.MainWindow != null)
                    Owner = Application.Current.MainWindow;
            }
            catch { }
            Topmost = true;

            title.Text = string.IsNullOrEmpty(titleStr) ? Properties.Resources.RestoreScannerValuesString : titleStr;
            okButton.title.Text = Properties.Resources.OkString;
            okButton.hitButton.Click += OnOk;
            cancelButton.title.Text = Properties.Resources.CancelString;
            cancelButton.hitButton.IsCancel = true;
            if (!restore)
            {
                cancelButton.Visibility = Visibility.Collapsed;
                restoreList.Focusable = false;
                restoreList.IsHitTestVisible = false;
            }
        }

        /// <summary>
        /// Shows each file's name and the time it was saved.
        /// </summary>
        public void SetRestorePointList(FileInfo[] files, string folder)
        {
            title2.Text = folder;
            restoreList.Items.Clear();
            foreach (FileInfo file in files)
            {
                restoreList.Items.Add(new ListBoxItem { Content = file.Name + "    " + file.LastWriteTime.ToString("g"), Tag = file.Name });
            }
        }

        /// <summary>
        /// The file name (without folder) of the picked restore point, or "" when none is picked.
        /// </summary>
        public string GetSelected()
        {
            ListBoxItem item = restoreList.SelectedItem as ListBoxItem;
            return item == null ? "" : (string)item.Tag;
        }

        void OnOk(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
