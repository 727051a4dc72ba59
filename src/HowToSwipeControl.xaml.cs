using System;
using System.Windows;
using System.Windows.Controls;
using TrueSuite.SharedResources;
using TrueSuite.TBAUtilities;

namespace TrueSuite.FPR
{
    /// <summary>
    /// Interaction logic for HowToSwipeControl.xaml
    /// </summary>
    public partial class HowToSwipeControl : UserControl
    {
        /// <summary>
        /// Tutorial page of the wizard; the Start and other button only set
        /// FindSensorControl.m_intCurrentPage, which other pages read to know where the user came
        /// from.
        /// </summary>
        public HowToSwipeControl()
        {
            InitializeComponent();
            Loaded += delegate { HowToSwipeControlLoaded(); };
            Unloaded += delegate { HowToSwipeControlUnloaded(); };
        }

        #region "Events"


        private void OnBtnHowToSwipe(object sender, RoutedEventArgs e)
        {
            // Value 3 must be set before ShowEnrollmentControls so the enrollment controls see it
            // when they are shown.
            FindSensorControl.m_intCurrentPage = 3;
            ((ApplicationShell)Application.Current.MainWindow).ShowEnrollmentControls();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Load the generic strings first; the two SetString calls below then overwrite those
            // two controls.
            ProjectGlobal.LoadStrings(LayoutRoot);
            txtUserFeedback.SetString(FingerprintStringResources.IDS_HOWTOSWIPEZOOMCONTROLLINGFeedback);
            btnStart.SetString(FingerprintStringResources.IDS_TUTORIALTITLE);
        }

        #endregion

        #region "Methods"

        
         /// <summary>
         /// Add initialization code for the HowToSwipeControl Loaded here.
         /// </summary>
        private void HowToSwipeControlLoaded()
        {
            // Exceptions here are swallowed so a failed collection never stops the page from
            // loading.
            try
            {
                GC.Collect();
            }
            catch (Exception) { }

        }

        /// <summary>
        /// Add cleanup code for the HowToSwipeControl Unloaded here.
        /// </summary>
        private void HowToSwipeControlUnloaded()
        {
            try
            {
                GC.Collect();
            }
            catch (Exception) { }
        }




        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Setting the value back to 1 without navigating leaves the switch of page to whatever
            // else handles this click.
            FindSensorControl.m_intCurrentPage = 1;
        }
        #endregion

    }
}
