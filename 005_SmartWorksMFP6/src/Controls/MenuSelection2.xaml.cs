/*
 * Same selectable menu entry as MenuSelection without its extra text fields: assigning selected
 * swaps the rectangle's fill, outline and thickness between the selected and unselected resources.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace SmartWorks_MFP6.Controls
{
	/// <summary>
	/// Interaction logic for MenuSelection2.xaml
	/// </summary>
	public partial class MenuSelection2 : UserControl
	{
		bool	_selected;

		public MenuSelection2()
		{
			InitializeComponent();
			// Setting the field bypasses the setter, so no resource references are applied here.
			_selected = false;

		}

		public bool selected
		{
			get { return _selected; }
			set
			{
				// Assigning the same value again just re-applies the same references, so repeated
				// assignments are harmless.
				_selected = value;
				if (_selected)
				{
					selectRect.SetResourceReference(Shape.FillProperty, "ItemSelectedColour");
					selectRect.SetResourceReference(Shape.StrokeThicknessProperty, "ThicknessSelected");
					selectRect.SetResourceReference(Shape.StrokeProperty, "ItemSelectedOutlineColour");
				}
				else
				{
					selectRect.SetResourceReference(Shape.FillProperty, "ItemUnSelectedColour");
					selectRect.SetResourceReference(Shape.StrokeThicknessProperty, "ThicknessUnSelected");
					selectRect.SetResourceReference(Shape.StrokeProperty, "ItemOutlineColour");
				}
			}
		}
	}
}
