/*
 * Sets up a view whose content control receives the given graphic name and whose back button is
 * labelled BACK.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using SmartWorks_MFP6.Controls;

namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Interaction logic for ListMenuPrinterView.xaml
    /// </summary>
    public partial class ListMenuPrinterView : System.Windows.Controls.UserControl
    {
        public ListMenuPrinterView(string graphicName)
        {
            InitializeComponent();
            this.contentControl1.Content = graphicName;
            BackButton.contentControl1.Content = "BACK";
        }
    }
}
