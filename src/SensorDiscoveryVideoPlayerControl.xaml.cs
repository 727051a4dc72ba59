/*
 * A control shows a sensor-discovery video in a MediaElement or a static image in its place,
 * choosing between them through CheckMediaPlay10. Becoming visible on page 1, or the button,
 * restarts the video from the start. Ending, hiding, or a player that fails the check brings back
 * the image. Each stop clears the element's resources. Unloaded stops the SensorDiscovery element
 * and forces a collection.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Win32;
using NLog;
using TrueSuite.TBAUtilities;

namespace TrueSuite.FPR
{
    public partial class SensorDiscoveryVideoPlayerControl : UserControl
    {
        /// <summary>
        /// Stays null if the logger lookup throws, so each trace call checks it first.
        /// </summary>
        private NLog.Logger m_objLogger=null;
        public SensorDiscoveryVideoPlayerControl()
        {
            InitializeComponent();
            try
            {
                m_objLogger = LogManager.GetLogger("TrueSuite.FPR.log");
            }
            catch (Exception )
            {
                this.m_objLogger = null;
            }
            // On unload the SensorDiscovery element is stopped and its resources cleared before a
            // forced collection.
            Unloaded += (e, i) =>
            {
                SensorDiscovery.Stop();
                SensorDiscovery.Resources.Clear();
                GC.Collect();
            };

        }

        #region control events
        /// <summary>
        /// Applies localized strings under LayoutRoot when the control loads.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            #region  MUI strings initilaze
            ProjectGlobal.LoadStrings(LayoutRoot);
            #endregion

        }
        /// <summary>
        /// Returns true at once when the OS major version is 6 or higher. Otherwise it reads
        /// PlayerVersion and returns true only if its leading number exceeds 9. For example
        /// "10,0,0,3646" splits at the comma to 10 and gives true, while "9.00.00.2980" has no
        /// comma, splits at the first dot to 9 and gives false. A null value gives false, and any
        /// exception falls through to the final true.
        /// </summary>
        public bool CheckMediaPlay10()
        {
            if (Environment.OSVersion.Version.Major < 6)
            {
                try
                {
                    RegistryKey key = Registry.LocalMachine;
                    RegistryKey rk = key.OpenSubKey(@"Software\Microsoft\MediaPlayer\PlayerUpgrade");
                    string sResult;
                    sResult = (string)rk.GetValue("PlayerVersion");
                    rk.Close();

                    if (sResult != null)
                    {
                        int pos = 0;
                        pos = sResult.IndexOf(',');
                        // pos <= 0 covers both a missing comma (-1) and a leading one (0); either
                        // way the dot is tried next.
                        if (pos <= 0 || pos > sResult.Length-1)
                        {
                            //another string format is x.xx.xxxxxx.xxxxx,need to slipt as using ","
                            pos = sResult.IndexOf('.');
                            if (pos <= 0 || pos > sResult.Length-1)
                            {
                                return false;
                            }
                            string  subString = sResult.Substring(0, pos);
                            if (Convert.ToInt32(subString) > 9)
                            {
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        string subString1 = sResult.Substring(0, pos);
                        if (Convert.ToInt32(subString1) > 9)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false; //media play 9 installed
                    }
                }
                catch (Exception) { ;}

            }

            return true;//win7 using wmp12

        }
        /// <summary>
        /// With a capable player, the video restarts from the beginning only while the control is
        /// visible and FindSensorControl.m_intCurrentPage is 1. Otherwise the play-button image is
        /// shown. Older players get the static image instead.
        /// </summary>
        private void StackPanel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            //wmp10 format crash in win7, need to change to wmp 12
            if (CheckMediaPlay10())//wmp10
            {
                if (m_objLogger != null) this.m_objLogger.Trace(this.Visibility.ToString());
                // The video plays only while the control is visible and FindSensorControl is on
                // page 1. Stop, clear and reassign the source before Play so each showing starts
                // the video afresh.
                if (UserControl.IsVisible && FindSensorControl.m_intCurrentPage == 1)
                {
                    try
                    {
                        myMediaElement.Stop();
                        myMediaElement.Resources.Clear();
                        myMediaElement.Source = new Uri(@"Media\SensorDiscovery.wmv", UriKind.Relative);
                        myImage.Visibility = Visibility.Hidden;
                        myMediaElement.Visibility = Visibility.Visible;
                        myMediaElement.Play();
                    }
                    catch (Exception ){}
                    
                }
                else
                {
                    try
                    {
                        // The media is stopped and cleared only when the image is not already
                        // showing.
                        if (myImage.Visibility != Visibility.Visible)
                        {
                            myMediaElement.Stop();
                            myMediaElement.Resources.Clear();
                        }
                        myImage.Visibility = Visibility.Visible;
                        myMediaElement.Visibility = Visibility.Hidden;
                    }
                    catch (Exception )
                    { ;}
                    // Runs after each swap back to the image, on the capable-player path only.
                    GC.Collect();
                }
            }
            else//wmp12
            {
                // Without a capable player the video is never shown: the image stays visible and
                // the element's resources are cleared.
                myImage.Visibility = Visibility.Visible;
                myMediaElement.Visibility = Visibility.Hidden;
                myMediaElement.Resources.Clear();
            }
        }

        /// <summary>
        /// Does nothing when CheckMediaPlay10 returns false, and any exception during playback
        /// setup is swallowed.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            //wmp10 format crash in win7, need to change to wmp 12
            try
            {
                if (CheckMediaPlay10())//wmp10
                {
                    myMediaElement.Stop();
                    myMediaElement.Resources.Clear();
                    myMediaElement.Source = new Uri(@"Media\SensorDiscovery.wmv", UriKind.Relative);
                    myMediaElement.Visibility = Visibility.Visible;

                    //delay 1 second to let the media element finish play the page to the top
                    System.Threading.Thread.Sleep(1000);
                    myImage.Visibility = Visibility.Hidden;
                    myMediaElement.Play();


                }
            }
            catch (Exception )
            { ;}
        }

        /// <summary>
        /// After the video finishes, the element is hidden, stopped and cleared and the image
        /// returns. This is the same state the hidden branch of StackPanel_IsVisibleChanged leaves.
        /// </summary>
        private void myMediaElement_MediaEnded(object sender, RoutedEventArgs e)
        {
            myMediaElement.Visibility = Visibility.Hidden;
            myMediaElement.Stop();
            myMediaElement.Resources.Clear();
            myImage.Visibility = Visibility.Visible;            
        }
        #endregion
    }
}
