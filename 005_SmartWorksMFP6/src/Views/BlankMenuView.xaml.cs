using System.Windows.Controls;

namespace SmartWorks_MFP6.Views
{
    ///<Summary>
    /// INTERACTION LOGIC FOR BLANKMENUVIEW
    ///</Summary>
    public partial class BlankMenuView : UserControl
    {
        /// <summary>
        /// Placeholder view with an empty grid and no logic of its own.
        /// </summary>
        public BlankMenuView()
        {
            InitializeComponent();
        }
    }
}
