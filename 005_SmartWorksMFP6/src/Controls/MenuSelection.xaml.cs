/*
 * A selectable menu entry whose rectangle switches between the selected and unselected fill,
 * outline and stroke thickness resources when selected is set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace SmartWorks_MFP6.Controls
{
	/// <summary>
	/// Interaction logic for MenuSelection.xaml
	/// </summary>
	public partial class MenuSelection : UserControl
	{
		bool _selected;


		public string dataTextStr;
		public string dataTextStr2;

		public bool selected
		{
			get { return _selected; }
			set
			{
				_selected = value;
				if (_selected)
				{
					// SetResourceReference looks the named resource up dynamically, so a later
					// change to those resources also restyles the rectangle.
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

		public MenuSelection()
		{
			InitializeComponent();
			// Only the field is reset; the rectangle keeps its XAML look until selected is first
			// assigned.
			_selected = false;

		}

	}
}
