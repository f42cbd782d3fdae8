/*
 * A button whose selected property records the flag and recolours selectRect from the
 * ItemSelectedColour or ItemUnSelectedColour resource.
 */
using System.Windows.Controls;
using System.Windows.Shapes;

namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// Interaction logic for TwoLineSwitchButton.xaml
    /// </summary>
    public partial class TwoLineSwitchButton : UserControl
    {
        bool _selected;
        public bool selected
        {
            get { return _selected; }
            set
            {
                _selected = value;
                // SetResourceReference keeps the fill tied to the resource key, so later changes
                // to that resource still apply.
                if (_selected)
                    selectRect.SetResourceReference(Shape.FillProperty, "ItemSelectedColour");
                else
                    selectRect.SetResourceReference(Shape.FillProperty, "ItemUnSelectedColour");
            }
        }
        public TwoLineSwitchButton()
        {
            InitializeComponent();
        }
    }
}
