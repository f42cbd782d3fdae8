/*
 * Offers actions for a USB drive in a dialog: safely remove it, delete its files and, when scans
 * don't go to a network folder, save to it. Each entry has two click handlers. One stores a fixed
 * code in iRes (0 remove, 1 delete, 2 save), and the other marks that entry as the only selected
 * one. OK marks the result valid only if an entry was clicked, and Cancel always leaves it
 * invalid. After the dialog closes, the caller reads the code and the flag through GetUSBFunction.
 */
using SmartWorks_MFP6.Controls;
using System.Windows;
using System.Windows.Controls;

namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Interaction logic for SelectUSBStickFunction.xaml
    /// </summary>
    public partial class SelectUSBStickFunction : BaseDia
    {
        /// <summary>
        /// -1 means no entry has been clicked yet; the menu handlers overwrite it with 0, 1 or 2,
        /// and the last click wins.
        /// </summary>
        int iRes = -1;
        /// <summary>
        /// Set only by the OK and Cancel handlers, so closing the window any other way leaves it
        /// false.
        /// </summary>
        bool ok = false;

        public SelectUSBStickFunction()
        {
            InitializeComponent();

            menuList.BackButton.Visibility = Visibility.Hidden;

            menuList.contentControl1.Visibility = Visibility.Hidden;
            menuList.MenuButton.Visibility = Visibility.Hidden;
            // The header elements are hidden, and a zero row height also removes the space they
            // would take.
            menuList.TopGrid.Height = new GridLength(0);

            okStack.okButton.hitButton.Click += new RoutedEventHandler(OnOkButton);
            okStack.okButton.title.Text = Properties.Resources.OkString;
            okStack.cancelButton.hitButton.Click += new RoutedEventHandler(OnCancelButton);
            okStack.cancelButton.title.Text = Properties.Resources.CancelString;

  
            MenuSelection newMenu = new MenuSelection();
            newMenu.title.Text = Properties.Resources.SafelyRemoveUSB;
            // Handlers run in the order they were added, so the code is stored before the
            // highlight is updated; neither depends on the other.
            newMenu.hitButton.Click += new RoutedEventHandler(OnRemoveUsbSelected);
            newMenu.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
            menuList.scrollerPanel.Children.Add(newMenu);

            newMenu = new MenuSelection();
            newMenu.title.Text = Properties.Resources.DeleteFilesOnUSBDriveString;
            newMenu.hitButton.Click += new RoutedEventHandler(OnDeleteFilesOnUsbDrive);
            newMenu.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
            menuList.scrollerPanel.Children.Add(newMenu);

            App pApp = (App)Application.Current;
            bool bGiveChoice = false;

            if (pApp.appSettings.UsersActive == true)
            {
                User theUser = pApp.GetCurrentUser();
                // The save choice is withheld when the current user's own folder settings point to
                // a network folder, or when the user has no own settings and the default scan
                // folder is a network one; for example, own settings with useNetworkFolder false
                // give the choice.
                if ((theUser.useScanFolderInfo && theUser.useNetworkFolder) || (!theUser.useScanFolderInfo && pApp.appSettings.isDefaultScanFolderNetwork))
                    bGiveChoice = false;
                else
                    bGiveChoice = true;
            }
            else
            {
                // Without active users, only the default scan folder decides.
                if (pApp.appSettings.isDefaultScanFolderNetwork)
                {
                    bGiveChoice = false;
                }
                else
                {
                    bGiveChoice = true;
                }
            }

            if (bGiveChoice)
            {
                newMenu = new MenuSelection();
                newMenu.title.Text = Properties.Resources.SaveToUSBDriveString;
                newMenu.hitButton.Click += new RoutedEventHandler(OnCopyFileToUSBSelected);
                newMenu.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
                menuList.scrollerPanel.Children.Add(newMenu);
            }
        }


        void OnCancelButton(object sender, RoutedEventArgs e)
        {
            ok = false;
            Close();
        }

        void OnOkButton(object sender, RoutedEventArgs e)
        {
            // OK without a selection closes the dialog with ok false, the same result as Cancel.
            if (iRes >= 0)
                ok = true;
            else
                ok = false;

            Close();
        }

        void OnCopyFileToUSBSelected(object sender, RoutedEventArgs e)
        {
            iRes = 2;
        }

        void OnDeleteFilesOnUsbDrive(object sender, RoutedEventArgs e)
        {
            iRes = 1;
        }

        void OnRemoveUsbSelected(object sender, RoutedEventArgs e)
        {
            iRes = 0;
        }

        internal bool GetUSBFunction(out int res)
        {
            // res is returned even when ok is false and may still be -1, so callers need to check
            // the return value before using it.
            res = iRes;
            return ok;
        }

        private void OnStackItemSelected(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;

            DependencyObject parent = button.Parent;

            // Two logical tree walks: first to the list panel to clear every highlight, then from
            // the button to its entry to set that entry's highlight.
            while (!(parent is StackPanel))
            {
                parent = LogicalTreeHelper.GetParent(parent);
            }
            StackPanel panel = parent as StackPanel;

            if (panel != null)
            {
                MenuSelection n;
                for (int i = 0; i < panel.Children.Count; i++)
                {
                    n = panel.Children[i] as MenuSelection;

                    if (n != null)
                        n.selected = false;
                }
            }

            parent = button.Parent;

            while (!(parent is MenuSelection))
            {
                parent = LogicalTreeHelper.GetParent(parent);
            }

            MenuSelection menuSelection = parent as MenuSelection;
            menuSelection.selected = true;
            return;
        }


        private void BaseDia_Loaded(object sender, RoutedEventArgs e)
        {
            // Centres the dialog horizontally on the primary screen and keeps its vertical
            // position.
            this.Left = System.Windows.SystemParameters.PrimaryScreenWidth / 2 - this.Width / 2;
        }
    }
}
