/*
 * Wraps a Finger object for one finger slot in a hand layout, and FingerType and FingerEnroll read
 * and write that object. Setting FingerEnroll also drives the UI: it shows or hides lbContextMenu
 * and enables or disables lstEnrolledFinger. DeleteFinger clears the enrolled state only after
 * ApplicationController.Current.RemoveFinger reports success.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TrueSuite.TBAUtilities;

namespace TrueSuite.FPR
{
    public partial class FingerControl : UserControl
    {  
        private Finger finger;
        public FingerControl()
        {
            finger = new Finger();
            InitializeComponent();
            Loaded += delegate(object e, RoutedEventArgs i)
            {
                FingerControlLoaded();
            };
            Unloaded += delegate(object e, RoutedEventArgs i)
            {
                FingerControlUnloaded();
            };
        }
        public int FingerType
        {
            set { finger.FingerID = value; }
            get { return finger.FingerID; }
        }

        public bool FingerEnroll
        {
            set 
            { 
                finger.FingerEnroll = value;
                // True makes the menu Visible; false uses Hidden, which in WPF keeps the menu's
                // layout space instead of collapsing it.
                if (
                    value == true)
                {
                    lbContextMenu.Visibility = Visibility.Visible;
                }
                else
                {
                    lbContextMenu.Visibility = Visibility.Hidden;
                }
                lstEnrolledFinger.IsEnabled = value;
            }
            get { return finger.FingerEnroll; }
        }
        private void DeleteFinger(object sender, EventArgs e)
        {
            if(ApplicationController.Current.RemoveFinger(this.FingerType))
            {
                // On a failed removal nothing changes, so the finger stays enrolled and its menu
                // stays visible.
                this.Focusable = false;
                this.FingerEnroll = false;
            }
        }
        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ProjectGlobal.LoadStrings(LayoutRoot);
            Mui.SetString(m_Delete,(int)ResourcesStringIDs.DELETE);
        }
        private void FingerControlLoaded()
        {
            // Loaded and Unloaded both force a full garbage collection and swallow any exception
            // it raises.
            try
            { 
                GC.Collect();
            }
            catch (Exception)
            { 
            } 
        }
        private void FingerControlUnloaded()
        {
            try
            { 
                GC.Collect();
            }
            catch (Exception)
            { 
            } 
        }
    }
}
