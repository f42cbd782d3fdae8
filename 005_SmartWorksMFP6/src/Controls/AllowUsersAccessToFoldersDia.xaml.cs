/*
 * Offers two options in a stack panel and remembers which one was clicked last, so a caller can
 * read the answer through GetChangeAllUserDirectories once the window closes. Each option's button
 * runs two click handlers. OnStackItemSelected moves the visual selection within the panel, and
 * the second handler sets the changeUsersFolder flag. The first option starts selected and the
 * flag starts true, so closing without clicking anything returns the change-folders answer.
 */
using System.Windows;
using System.Windows.Controls;

namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// Interaction logic for AllowUsersAccessToFoldersDia.xaml
    /// </summary>
    public partial class AllowUsersAccessToFoldersDia : Window
    {

        /// <summary>
        /// Starts true to match the first option, which the constructor marks as selected.
        /// </summary>
        private bool changeUsersFolder = true;

        public AllowUsersAccessToFoldersDia()
        {
            InitializeComponent();

            title.Text = Properties.Resources.UserAccountsSrting;
            title2.Text = Properties.Resources.BadUsersHomeDialogString;

            MenuSelection i = new MenuSelection();
            i.title.Text = Properties.Resources.ChangeUsersFoldersMessageString;
            // Handlers run in the order they are attached: this one only updates the selection
            // display, and the next one records the choice in the flag.
            i.hitButton.Click += OnStackItemSelected;
            i.hitButton.Click += OnSelectedChangeUsersFolder;
            i.selected = true;
            scrollerPanel.Children.Add(i);

            MenuSelection j = new MenuSelection();
            j.title.Text = Properties.Resources.AllowUnlimitingBrowsingMessagString;
            j.hitButton.Click += OnStackItemSelected;
            j.hitButton.Click += OnSelectedAllowAllFolders;
            scrollerPanel.Children.Add(j);

            okButton.title.Text = Properties.Resources.OkString;
            okButton.hitButton.Click += OnOkButton;
        }

        private void OnSelectedAllowAllFolders(object sender, RoutedEventArgs e)
        {
            this.changeUsersFolder = false;
        }

        private void OnSelectedChangeUsersFolder(object sender, RoutedEventArgs e)
        {
            this.changeUsersFolder = true;
        }

        private void OnOkButton(object sender, System.Windows.RoutedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Holds the last option clicked, or the initial true if none was clicked; read it after
        /// the window has closed.
        /// </summary>
        public bool GetChangeAllUserDirectories()
        {
            return this.changeUsersFolder;
        }

        private void OnStackItemSelected(object sender, RoutedEventArgs e)
        {
            // Deselect previously selected item
            Button button = sender as Button;
            DependencyObject parent = (sender as Button).Parent;
            // Climbs the logical tree from the button to the StackPanel that holds all the
            // options, so every option can be deselected together.
            while (!(parent is StackPanel))
            {
                parent = LogicalTreeHelper.GetParent(parent);
            }
            StackPanel stackPanel = parent as StackPanel;
            if (stackPanel != null)
            {
                for (int i = 0; i < stackPanel.Children.Count; i++)
                {
                    MenuSelection stackChild = stackPanel.Children[i] as MenuSelection;
                    if (stackChild != null)
                    {
                        stackChild.selected = false;
                    }
                }
            }

            // Check this item
            parent = button.Parent;
            // A second climb finds the MenuSelection that owns the clicked button, so only that
            // item ends up selected.
            while (!(parent is MenuSelection))
            {
                parent = LogicalTreeHelper.GetParent(parent);
            }
            (parent as MenuSelection).selected = true;
        }
    }
}
