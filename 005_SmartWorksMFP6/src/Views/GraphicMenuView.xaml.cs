/*
 * Shows the caller's content string under a localized pages title, with select-all and
 * deselect-all buttons labelled from resources; no click handlers are attached here.
 */
using System.Windows;
using System.Windows.Controls;

namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Interaction logic for GraphicMenuView.xaml
    /// </summary>
    public partial class GraphicMenuView : UserControl
    {
        public GraphicMenuView(string contentStr)
        {
            InitializeComponent();

            title.Text                  =   Properties.Resources.PagesString;
            contentControl1.Content     =   contentStr;

            SelectAllButton.title.Text          =
            Properties.Resources.SelectAllString;

            DeselectAllButton.title.Text          =
            Properties.Resources.DeselectAllString;
        }
    }
}
