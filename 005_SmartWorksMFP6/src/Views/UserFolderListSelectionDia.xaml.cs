/*
 * Shows a dialog listing storage folders: a fixed default entry followed by the current user's
 * displayed folders. Clicking an entry highlights only that entry and records either the default
 * flag or the folder's ID in two fields. OK and Cancel set DialogResult and close the dialog. The
 * caller then reads the recorded choice through GetFolderInfo. Each entry's click handlers run in
 * the order they were attached, so highlighting and recording both happen on a single click.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SmartWorks_MFP6.Controls;
using SmartWorks_MFP6.Properties;
using static SmartWorks_MFP6.Controls.MenuSelection;

namespace SmartWorks_MFP6.Views {
    /// <summary>
    /// Interaction logic for UserFolderListSelectionDia.xaml
    /// </summary>
    public partial class UserFolderListSelectionDia : BaseDia {

        /// <summary>
        /// The initial state means the default folder with an empty ID, so GetFolderInfo returns
        /// that if nothing was clicked.
        /// </summary>
        bool isDefaultFolder = true;
        string folderID = "";
        public UserFolderListSelectionDia() {
            InitializeComponent();

            this.Title = Properties.Resources.FolderString;

            var app = ((App)(System.Windows.Application.Current));

            this.okButton.hitButton.Click += okButton_Click;
            this.okButton.title.Text = Properties.Resources.OkString;
            this.cancelButton.hitButton.Click += cancelButton_Click;
            this.cancelButton.title.Text = Properties.Resources.CancelString;

            User currentUser = app.GetCurrentUser();

            // add the default storage behavior
            MenuSelection item =  new MenuSelection();
            item.title.Text = Properties.Resources.DefaultFolderString;
            // For the default entry, the choice is recorded first and the highlight is updated
            // second.
            item.hitButton.Click += OnDefaultSelected;
            item.hitButton.Click += OnStackItemSelected;
            this.folderList.Children.Add(item);

            if(currentUser != null && currentUser.userFolders != null) {
                foreach(UsersFolderItem userFolder in currentUser.userFolders) {
                    if(userFolder.isDisplayed) { // shouldn't have saved these but try skipping non-displayed ones
                        MenuSelection newItem = new MenuSelection();
                        // The label falls back in order: the user-given name, then the server path
                        // for network folders, then the plain folder name.
                        if(String.IsNullOrWhiteSpace(userFolder.displayName)) {
                            // if no user designated name was given, then default to the network or local path
                            if(userFolder.isNetworkFolder) {
                                newItem.title.Text = app.GetServerPath(userFolder.networkServer, userFolder.folderName);  
                            } else {
                                newItem.title.Text = userFolder.folderName;
                            }
                        }  else {
                            newItem.title.Text = userFolder.displayName;                            
                        }
                        newItem.hitButton.Click += OnStackItemSelected;
                        newItem.hitButton.Click += OnUserFolderSelected;
                        // The folder ID is stored on the entry so OnUserFolderSelected can read it
                        // back from the clicked button's ancestor.
                        newItem.dataTextStr = userFolder.id;
                        // An entry whose resulting label is blank is dropped, so that folder
                        // cannot be chosen.
                        if(!String.IsNullOrWhiteSpace( newItem.title.Text )) {
                            this.folderList.Children.Add(newItem);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the last clicked choice whether the dialog ended with OK or Cancel, so the
        /// caller must check DialogResult itself.
        /// </summary>
        internal void GetFolderInfo(out string folderIDStr, out bool bIsDeafultFolder) {
            folderIDStr = folderID;
            bIsDeafultFolder = isDefaultFolder;
        }

        void cancelButton_Click(object sender, RoutedEventArgs e) {
            DialogResult = false;
            this.Close();
        }

        void okButton_Click(object sender, RoutedEventArgs e) {
            DialogResult = true;
            this.Close();
        }

        void OnDefaultSelected(object sender, RoutedEventArgs e) {
            this.isDefaultFolder = true;
            this.folderID = "";
        }
        
        void OnUserFolderSelected(object sender, RoutedEventArgs e) {
            Button hitButton = sender as Button;
            if(hitButton != null) {
                // Walks up the logical tree from the clicked button to the MenuSelection that
                // contains it, which holds the folder ID.
                DependencyObject parent = hitButton.Parent;
                while(!(parent is MenuSelection))
                    parent = LogicalTreeHelper.GetParent(parent);

                MenuSelection parentItem = parent as MenuSelection;
                this.folderID = parentItem.dataTextStr;
                this.isDefaultFolder = false;
            }
        }


        void OnStackItemSelected(object sender, RoutedEventArgs e) {
            Button hitButton = sender as Button;
            // The first pass clears the selected state on every MenuSelection in the enclosing
            // StackPanel. The second pass marks only the clicked entry, so exactly one entry stays
            // highlighted.
            DependencyObject parent = hitButton.Parent;
            while(!(parent is StackPanel))
                parent = LogicalTreeHelper.GetParent(parent);

            StackPanel parentStackPanel = parent as StackPanel;
            if(parentStackPanel != null) {
                for(int i = 0; i < parentStackPanel.Children.Count; ++i) {
                    MenuSelection sibling = parentStackPanel.Children[i] as MenuSelection;
                    if(sibling != null) {
                        sibling.selected = false;
                    }
                }
            }

            parent = hitButton.Parent;
            while(!(parent is MenuSelection))
                parent = LogicalTreeHelper.GetParent(parent);

            MenuSelection parentItem = parent as MenuSelection;
            parentItem.selected = true;
        }

        void BaseDia_Loaded(object sender, RoutedEventArgs e) {
            // Centers the dialog horizontally on the primary screen; for example, a 1024-wide
            // screen and a 600-wide dialog give Left = 512 - 300 = 212. The vertical position is
            // left unchanged.
            this.Left = System.Windows.SystemParameters.PrimaryScreenWidth / 2 - this.Width / 2;
        }
    }
}
