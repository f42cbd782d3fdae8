/*
 * Sets up the folder list menu: the title and button labels come from resource strings, and the
 * edit and browse items show an onward arrow.
 */
namespace SmartWorks_MFP6.Views {
	using System.Windows;
	using System.Windows.Controls;

	/// <summary>
	/// Interaction logic for ListMenuViewUsersFolders.xaml
	/// </summary>
	public partial class ListMenuViewUsersFolders : UserControl {
		public ListMenuViewUsersFolders(string graphicName) {
			this.InitializeComponent();
            this.title.Text =Properties.Resources.FolderString;

            this.EditListButton.title.Text = Properties.Resources.EditFolderListString;
            this.EditListButton.OnwardArrow.Visibility = Visibility.Visible;

            this.BrowseItem.title.Text = Properties.Resources.BrowseString;
            this.BrowseItem.OnwardArrow.Visibility = Visibility.Visible;

            this.multipleLocationButton.title.Text = Properties.Resources.MultipleFolderLocationsString + ": ";
            this.multipleLocationButton.hitButton.Click += OnMultipleLocationButton;

			// A non-empty graphic name becomes the content of contentControl1; an empty one
			// collapses the whole view box so no space is kept for a picture.
			if(graphicName != "") {
				this.contentControl1.Content = graphicName;
			} else {
                this.contentViewBox.Visibility = Visibility.Collapsed;
			}
		}

        private void OnMultipleLocationButton(object sender, RoutedEventArgs e) {
            
        }
    }
}
