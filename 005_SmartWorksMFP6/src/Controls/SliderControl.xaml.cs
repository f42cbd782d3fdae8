/*
 * A slider with step buttons and an indicator rectangle whose width tracks the value linearly,
 * from the rectangle's starting width across the min–max range, drawn as a 1-wide bar at the
 * minimum.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// Interaction logic for SliderControl.xaml
    /// </summary>
    public partial class SliderControl : UserControl
    {
        /// <summary>
        /// Indicator width per unit of slider value, set by SetMaxMinStep.
        /// </summary>
        private double indicatorWidthUnit = 1.0;
        private double offset;
        private double sliderStep;
        public SliderControl()
        {
            InitializeComponent();
            leftButton.Click += OnLeftBotton;
            rightButton.Click += OnRightButton;
        }

        private void OnRightButton(object sender, System.Windows.RoutedEventArgs e)
        {
            // No explicit clamping; the Slider itself coerces Value into Minimum..Maximum.
            mainSlider.Value += sliderStep;
        }

        private void OnLeftBotton(object sender, System.Windows.RoutedEventArgs e)
        {
            mainSlider.Value -= sliderStep;
        }

        private void OnSliderValChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            // Both branches of SetMaxMinStep set offset to -min*unit, so the width is
            // unit*(value-min); e.g. width 200, range -10..10 gives unit 10 and value 0 gives 100.
            indicatorRect.Width = indicatorWidthUnit * e.NewValue + offset;
            if (e.NewValue <= mainSlider.Minimum)
            {
                indicatorRect.Width = 1;
            }
        }

        /// <summary>
        /// Must be called before the indicator follows the value, because it attaches the
        /// ValueChanged handler; each call attaches another one.
        /// </summary>
        public void SetMaxMinStep(double min, double max, double step)
        {
            mainSlider.Minimum = min;
            mainSlider.Maximum = max;
            // The rectangle's current width is taken as the width of the full range.
            indicatorWidthUnit = indicatorRect.Width / (max - min);
            indicatorRect.Width = 0;
            if (min < 0)
            {
                offset = Math.Abs(min) * indicatorWidthUnit;
            }
            else
            {
                offset = -(Math.Abs(min) * indicatorWidthUnit);
            }
            sliderStep = step;
            // Only when min <= 0 is the indicator set to its value-0 width here; otherwise it
            // stays 0 until the value changes.
            if (offset >= 0)
            {
                indicatorRect.Width = offset;
            }
            mainSlider.ValueChanged += OnSliderValChanged;
        }
        private void mainSlider_TouchDown(object sender, TouchEventArgs e)
        {
            // Marks touch input on the slider as handled so it goes no further up the tree.
            e.Handled = true;
        }
    }
}
