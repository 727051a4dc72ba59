/*
 * Shows one of three animated states for a swipe indicator: waiting for a swipe, a check mark, or
 * a try-again prompt. Each Show method begins one storyboard from the control's resources and
 * removes the other two, so only one state animation runs at a time. The constructor starts in the
 * waiting state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace TrueSuite.FPR
{
    public partial class CircleCheckMark : UserControl
    {
        public CircleCheckMark()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler((object o, RoutedEventArgs e) =>
                {
                    CircleCheckMarkLoaded();
                });
            this.Unloaded += new RoutedEventHandler((object o, RoutedEventArgs e) =>
                {
                    CircleCheckMarkUnloaded();
                });

            ShowUnchecked();
        }

        private void CircleCheckMarkLoaded()
        {
            try
            {
                // Forces a full garbage collection each time the control enters or leaves the
                // visual tree; any exception from it is ignored.
                GC.Collect();
            }
            catch (Exception)
            {


            }
        }

        private void CircleCheckMarkUnloaded()
        {
            try
            {
                GC.Collect();
            }
            catch (Exception)
            {


            }            
        }

        public void ShowChecked()
        {
            Storyboard storyboard;
            storyboard = (Storyboard)this.Resources["ShowTryAgain"];
            storyboard.Remove(this);

            storyboard = (Storyboard)this.Resources["ShowCheckMark"];
            // Begin with isControllable set to true is needed so that Remove(this) in a later Show
            // call can stop this storyboard and drop its animated values.
            storyboard.Begin(this, true);

            storyboard = (Storyboard)this.Resources["ShowSwipe"];
            storyboard.Remove(this);
        }

        public void ShowUnchecked()
        {
            Storyboard storyboard;
            storyboard = (Storyboard)this.Resources["ShowTryAgain"];
            storyboard.Remove(this);

            storyboard = (Storyboard)this.Resources["ShowCheckMark"];
            storyboard.Remove(this);

            storyboard = (Storyboard)this.Resources["ShowSwipe"];
            storyboard.Begin(this, true);
        }

        public void ShowBadSwipe()
        {
            Storyboard storyboard;
            storyboard = (Storyboard)this.Resources["ShowTryAgain"];
            storyboard.Begin(this, true);

            storyboard = (Storyboard)this.Resources["ShowCheckMark"];
            storyboard.Remove(this);

            storyboard = (Storyboard)this.Resources["ShowSwipe"];
            storyboard.Remove(this);
        }

        
    }
}
