/*
 * Shows a menu heading whose selected property restyles the rectangle selectRect, switching its
 * fill, outline thickness and outline colour between the selected and unselected theme resources,
 * while a private flag holds the state for the getter.
 */
using TELSALIA.Logic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// Interaction logic for PresetMenuHeading.xaml
    /// </summary>
    public partial class PresetMenuHeading : UserControl
    {
        /// <summary>
        /// Starts false, yet the rectangle keeps its XAML look until the setter first runs, since
        /// the constructor applies no resources.
        /// </summary>
        private bool _selected = false;
        public string dataTextStr;
        public string dataTextStr2;

        public PresetMenuHeading()
        {
            InitializeComponent();
        }

        public bool selected
        {
            get
            {
                return _selected;
            }
            set
            {
                _selected = value;
                if (_selected == true)
                {
                    // These are resource references rather than copied values, so the rectangle
                    // follows later changes to these keys.
                    selectRect.SetResourceReference(Rectangle.FillProperty, "ItemSelectedColour");
                    selectRect.SetResourceReference(Rectangle.StrokeThicknessProperty, "ThicknessSelected");
                    selectRect.SetResourceReference(Rectangle.StrokeProperty, "ItemSelectedOutlineColour");
                }
                else
                {
                    selectRect.SetResourceReference(Rectangle.FillProperty, "ItemUnSelectedColour");
                    selectRect.SetResourceReference(Rectangle.StrokeThicknessProperty, "ThicknessUnSelected");
                    selectRect.SetResourceReference(Rectangle.StrokeProperty, "ItemOutlineColour");
                }

            }
        }
    }
}
