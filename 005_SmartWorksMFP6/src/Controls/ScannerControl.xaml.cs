/*
 * Hosts the scanner panel laid out in its XAML; the constructor only loads that markup, so all
 * shown behaviour comes from it.
 */
using System.Windows;
using System.Windows.Controls;
using TELSALIA.Logic;
using System.Diagnostics.Eventing.Reader;
using System.Windows.Documents.DocumentStructures;
using System.Security.Policy;
namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// Interaction logic for ScannerControl.xaml
    /// </summary>
    public partial class ScannerControl : UserControl
    {
        public ScannerControl()
        {
            InitializeComponent();
        }
    }
}
