/*
 * Same slider and indicator as SliderControl, but the step buttons clamp the value to the range
 * themselves, offset is reset on each setup, and the indicator has no 1-wide floor at the minimum.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// Interaction logic for SliderControl2.xaml
    /// </summary>
    public partial class SliderControl2 : UserControl
    {
        private double indicatorWidthUnit = 1.0;
        private double offset;
        private double sliderStep;
        public SliderControl2()
        {
            InitializeComponent();
            leftButton.Click += OnLeftBotton;
            rightButton.Click += OnRightButton;
        }

        private void OnRightButton(object sender, System.Windows.RoutedEventArgs e)
        {
            // A step past Maximum snaps to Maximum, e.g. value 9, step 2 and max 10 give 10.
            if((mainSlider.Value + sliderStep) <= mainSlider.Maximum)
            { 
                mainSlider.Value += sliderStep;
            }
            else
            {
                mainSlider.Value = mainSlider.Maximum;
            }
        }

        private void OnLeftBotton(object sender, System.Windows.RoutedEventArgs e)
        {
            // A step below Minimum snaps to Minimum.
            if ((mainSlider.Value - sliderStep) >= mainSlider.Minimum)
            {
                mainSlider.Value -= sliderStep;
            }
            else
            {
                mainSlider.Value = mainSlider.Minimum;
            }
        }

        private void OnSliderValChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            // Width is unit*(value-min), since offset is -min*unit; at the minimum this is 0.
            indicatorRect.Width = indicatorWidthUnit * e.NewValue + offset;
        }

        /// <summary>
        /// Attaches the ValueChanged handler, so it must run before the indicator tracks the value;
        /// each call adds one more handler.
        /// </summary>
        public void SetMaxMinStep(double min, double max, double step)
        {
            mainSlider.Minimum = min;
            mainSlider.Maximum = max;
            offset = 0;
            // The rectangle's width at this call is taken as the width of the whole range, e.g.
            // 200 over 0..100 gives 2 per unit.
            indicatorWidthUnit = indicatorRect.Width / (max - min);
            if (min < 0)
            {
                offset = Math.Abs(min) * indicatorWidthUnit;
            }
            else
            {
                offset = -(Math.Abs(min) * indicatorWidthUnit);
            }
            sliderStep = step;
            // If min > 0, the width is not changed here and the rectangle keeps its full starting
            // width until the value first changes.
            if (offset >= 0)
            {
                indicatorRect.Width = offset;
            }
            mainSlider.ValueChanged += OnSliderValChanged;
        }
        private void mainSlider_TouchDown(object sender, TouchEventArgs e)
        {
            // Marks touch input on the slider as handled so it does not bubble further.
            e.Handled = true;
        }
    }
}
