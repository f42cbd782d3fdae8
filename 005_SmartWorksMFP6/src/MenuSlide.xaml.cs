/*
 * Switches between pages with two content presenters, sliding them sideways when the app's
 * slideMenus setting is on. Presenter1 holds the page on show; each transition puts the incoming
 * page in Presenter2 and records it in lastView. OnSlideComplete then moves lastView into
 * Presenter1 and empties and collapses Presenter2, either when the storyboard finishes or straight
 * away if sliding is off. A caller can pass a handler that runs after that swap, with null sender
 * and args when there is no animation.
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
    /// Interaction logic for MenuSlide.xaml
    /// </summary>
    public partial class MenuSlide : UserControl
    {
        /// <summary>
        /// Page that must end up in Presenter1 once a transition finishes; every transition sets it
        /// first so OnSlideComplete can read it.
        /// </summary>
        UserControl lastView = null;
        /// <summary>
        /// Length of both animations in a transition, so the outgoing and incoming pages move in
        /// step.
        /// </summary>
        double slideDurationSecs = 0.4;

        public MenuSlide()
        {
            this.InitializeComponent();

            // Both hosts start hidden until Init or SetFirstMenu gives Presenter1 a page.
            Presenter1.Visibility = Visibility.Hidden;
            Presenter2.Visibility = Visibility.Hidden;
        }

        public void Init(UserControl page1)
        {
            // With a null page, Presenter1 stays hidden and lastView keeps its earlier value.
            if (page1 != null)
            {
                lastView = page1;
                Presenter1.Content = page1;
                Presenter1.Visibility = Visibility.Visible;
            }
            
            Presenter2.Content = Visibility.Collapsed;
            Presenter2.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Final step of every transition, so afterwards Presenter1 is the only visible host and
        /// holds the newest page.
        /// </summary>
        private void OnSlideComplete(object sender, EventArgs e)
        {
            Presenter2.Content = null;
            Presenter1.Content = lastView;
            Presenter2.Visibility = Visibility.Collapsed;
        }

        public void SetFirstMenu(UserControl page)
        {
            Presenter1.Content = page;
            Presenter1.Visibility = Visibility.Visible;
            Presenter2.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Does the same swap as a slide, but never animates, never reads the setting and has no
        /// completion callback.
        /// </summary>
        public void SetRight(UserControl newPage)
        {
            //lastView is the new view
            lastView = newPage;
            Presenter2.Content = newPage;
            Presenter2.Visibility = Visibility.Visible;

            OnSlideComplete(null, null);

            App CurrentApp = Application.Current as App;
        }

        /// <summary>
        /// Incoming page enters from the right while the current one leaves to the left; with
        /// Presenter1 800 wide, Presenter1 moves X 0 to -800 and Presenter2 moves 800 to 0 over 0.4
        /// seconds.
        /// </summary>
        public void SlideLeft(UserControl newPage, EventHandler storyBoardComplete)
        {
            //lastView is the new view
            lastView = newPage;
            Presenter2.Content = newPage;
            Presenter2.Visibility = Visibility.Visible;

            App CurrentApp = Application.Current as App;

            if (CurrentApp.appSettings.slideMenus)
            {
                Storyboard storyboard = new Storyboard();
                // Stop lets both X values fall back to 0 when the storyboard ends, so no presenter
                // is left shifted off screen.
                storyboard.FillBehavior = FillBehavior.Stop;


                // A new TransformGroup each time makes the path "RenderTransform.Children[0].X"
                // resolve to a fresh TranslateTransform, replacing any transform the presenter had
                // before.
                TransformGroup transformGrp1 = new TransformGroup();
                TranslateTransform translateTransform1 = new TranslateTransform();
                transformGrp1.Children.Add(translateTransform1);
                Presenter1.RenderTransform = transformGrp1;

                DoubleAnimation animation1 = new DoubleAnimation();
                animation1.From = 0;
                animation1.To = -Presenter1.ActualWidth;
                animation1.Duration = TimeSpan.FromSeconds(slideDurationSecs);
                Storyboard.SetTarget(animation1, Presenter1);
                Storyboard.SetTargetProperty(animation1, new PropertyPath("RenderTransform.Children[0].X"));
                storyboard.Children.Add(animation1);

                TransformGroup transformGrp2 = new TransformGroup();
                TranslateTransform translateTransform2 = new TranslateTransform();
                transformGrp2.Children.Add(translateTransform2);
                Presenter2.RenderTransform = transformGrp2;

                DoubleAnimation animation2 = new DoubleAnimation();
                // Presenter1's width is used for both animations so the two pages move as adjacent
                // panels with no gap.
                animation2.From = Presenter1.ActualWidth;
                animation2.To = 0;
                animation2.Duration = TimeSpan.FromSeconds(slideDurationSecs);
                Storyboard.SetTarget(animation2, Presenter2);
                Storyboard.SetTargetProperty(animation2, new PropertyPath("RenderTransform.Children[0].X"));
                storyboard.Children.Add(animation2);

                // OnSlideComplete is added before the caller's handler, and Completed calls
                // handlers in the order they were added, so the caller sees Presenter1 already
                // holding the new page.
                storyboard.Completed += new EventHandler(OnSlideComplete);
                if (storyBoardComplete != null)
                {
                    storyboard.Completed += new EventHandler(storyBoardComplete);
                }
                storyboard.Begin();
            }
            else
            {
                // Without animation the swap and the caller's handler run at once, in the same
                // order as in the animated path.
                OnSlideComplete(null, null);

                if (storyBoardComplete != null)
                { 
                    storyBoardComplete(null, null);
                }
            }
        }

        /// <summary>
        /// Mirror of SlideLeft: the incoming page enters from the left; with width 800, Presenter1
        /// goes 0 to 800 and Presenter2 goes -800 to 0.
        /// </summary>
        public void SlideRight(UserControl newPage, EventHandler storyBoardComplete)
        {
            //lastView is the new view
            lastView = newPage;
            Presenter2.Content = newPage;
            Presenter2.Visibility = Visibility.Visible;

            App CurrentApp = Application.Current as App;

            if (CurrentApp.appSettings.slideMenus)
            {
                Storyboard storyboard = new Storyboard();
                storyboard.FillBehavior = FillBehavior.Stop;

                TransformGroup transformGrp1 = new TransformGroup();
                TranslateTransform translateTransform1 = new TranslateTransform();
                transformGrp1.Children.Add(translateTransform1);
                Presenter1.RenderTransform = transformGrp1;

                DoubleAnimation animation1 = new DoubleAnimation();
                animation1.From = 0;
                animation1.To = Presenter1.ActualWidth;
                animation1.Duration = TimeSpan.FromSeconds(slideDurationSecs);
                Storyboard.SetTarget(animation1, Presenter1);
                Storyboard.SetTargetProperty(animation1, new PropertyPath("RenderTransform.Children[0].X"));
                storyboard.Children.Add(animation1);

                TransformGroup transformGrp2 = new TransformGroup();
                TranslateTransform translateTransform2 = new TranslateTransform();
                transformGrp2.Children.Add(translateTransform2);
                Presenter2.RenderTransform = transformGrp2;

                DoubleAnimation animation2 = new DoubleAnimation();
                animation2.From = -Presenter1.ActualWidth;
                animation2.To = 0;
                animation2.Duration = TimeSpan.FromSeconds(slideDurationSecs);
                Storyboard.SetTarget(animation2, Presenter2);
                Storyboard.SetTargetProperty(animation2, new PropertyPath("RenderTransform.Children[0].X"));
                storyboard.Children.Add(animation2);

                storyboard.Completed += new EventHandler(OnSlideComplete);
                if (storyBoardComplete != null)
                {
                    storyboard.Completed += new EventHandler(storyBoardComplete);
                }
                storyboard.Begin();
            }
            else
            {
                OnSlideComplete(null, null);

                if (storyBoardComplete != null)
                {
                    storyBoardComplete(null, null);
                }
            }
        }
    }
}
