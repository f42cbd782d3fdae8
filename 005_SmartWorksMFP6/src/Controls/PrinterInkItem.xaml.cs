using System.Windows;
using System.Windows.Controls;

namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// Interaction logic for PrinterInkItem.xaml
    /// </summary>
    public partial class PrinterInkItem : UserControl
    {
        /// <summary>
        /// All state lives in named XAML elements; the icon grids start collapsed until code behind
        /// shows them.
        /// </summary>
        public PrinterInkItem()
        {
            InitializeComponent();
        }
    }
}
