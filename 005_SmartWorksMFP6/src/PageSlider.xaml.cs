/*
 * Slides pages in by alternating between two presenters and running storyboards taken from the
 * control's resources. currentPresenter marks the host on show; a slide puts the new page into the
 * other host, stored in newPresenter, and animates both. SlideLeft_Completed then collapses the
 * old host, resets its X offset and makes newPresenter current, so the next slide uses the
 * opposite host. When the current host is empty, a page is placed directly with no animation.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

namespace SmartWorks_MFP6
{
    /// <summary>
    /// Interaction logic for pageSlider.xaml
    /// </summary>
    public partial class PageSlider : UserControl
    {
        /// <summary>
        /// Host of the page on show; Presenter2 at start.
        /// </summary>
        ContentControl currentPresenter;
        /// <summary>
        /// Host receiving the incoming page; only valid from the start of a slide until the
        /// completion handler swaps it in.
        /// </summary>
        ContentControl newPresenter;
        Storyboard slideLeft, slideRight;

        public PageSlider()
        {
            this.InitializeComponent();

            // The as-casts give null if a resource is missing or is not a Storyboard.
            slideLeft = this.Resources["SlideLeft"] as Storyboard;
            slideRight = this.Resources["SlideRight"] as Storyboard;
            
            currentPresenter = Presenter2;
        }

        /// <summary>
        /// Empties only the current host, so the next slide call fills it at once without
        /// animating.
        /// </summary>
        public void ResetPresenters()
        {
            currentPresenter.Content = null;
        }

        /// <summary>
        /// Presenter1 gets z-index 1 when it is the incoming host and 0 when it is the outgoing
        /// one.
        /// </summary>
        private void SlideLeft_Completed(object sender, EventArgs e)
        {
            if (currentPresenter == Presenter2)
            {
                Panel.SetZIndex(Presenter1, 1);
            }
            else
            {
                Panel.SetZIndex(Presenter1, 0);
            }
            TranslateTransform translate = currentPresenter.RenderTransform as TranslateTransform;
            TransformGroup transformGroup = currentPresenter.RenderTransform as TransformGroup;
            // The offset may sit on a bare TranslateTransform or as the first child of a
            // TransformGroup; both cases are reset so a reused host starts at X 0.
            if (translate == null && transformGroup != null && transformGroup.Children.Count > 0)
            {
                translate = transformGroup.Children[0] as TranslateTransform;
            }
            if (translate != null)
            {
                translate.X = 0;
            }
            currentPresenter.Visibility = Visibility.Collapsed;
            currentPresenter = newPresenter;
        }

        public void SlideLeft(object newPage)
        {
            // An empty current host takes the page directly and newPresenter is left unchanged.
            if(currentPresenter.Content == null)
            {
                currentPresenter.Content = newPage;
                return;
            }

            // The incoming host is always the one that is not current.
            if (currentPresenter == Presenter1)
            {
                newPresenter = Presenter2;
            }
            else
            {
                newPresenter = Presenter1;
            }

            newPresenter.Visibility = Visibility.Visible;
            newPresenter.Content = newPage;

            // The old host slides out and the new one in; SlideLeftNew's Completed swaps the hosts.
            slideLeft.Begin(currentPresenter);
            (this.Resources["SlideLeftNew"] as Storyboard).Begin(newPresenter);
        }

        public void SlideRight(object newPage)
        {
            if (currentPresenter.Content == null)
            {
                currentPresenter.Content = newPage;
                return;
            }

            if (currentPresenter == Presenter1)
            {
                newPresenter = Presenter2;
            }
            else
            {
                newPresenter = Presenter1;
            }

            newPresenter.Visibility = Visibility.Visible;
            newPresenter.Content = newPage;

            // A right slide ends with the same completion step (SlideRightNew's Completed), so the
            // hosts swap just as they do for a left slide.
            slideRight.Begin(currentPresenter);
            (this.Resources["SlideRightNew"] as Storyboard).Begin(newPresenter);
        }
    }
}
