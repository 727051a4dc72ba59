/*
 * Shows either a still image (myImage) or the enrollment video (myMediaElement) and switches
 * between them. Playback is gated by CheckMediaPlay10, which on OS major versions below 6 reads
 * the player version from the registry and requires a major number above 9; on newer versions it
 * returns true. The video starts automatically when the panel becomes visible on page state 2, or
 * when the play button is clicked. When the clip ends, or on any other visibility change, the
 * control returns to the image.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NLog;
using TrueSuite.TBAUtilities;
// Interaction logic for VideoPlayerControl.xaml

namespace TrueSuite.FPR
{
    public partial class VideoPlayerControl : UserControl
    {
        /// <summary>
        /// Null when GetLogger throws; the one use below checks for null.
        /// </summary>
        private Logger m_objLogger;
        public VideoPlayerControl()
        {
            InitializeComponent();
            try
            {
                m_objLogger = LogManager.GetLogger("TrueSuite.FPR.log");
            }
            catch (Exception)
            {
                m_objLogger = null;
            }

            Unloaded += delegate(object e, RoutedEventArgs i)
            {
                GC.Collect();
            };
        }

        /// <summary>
        /// This function checks whether media player is greate than 10
        /// </summary>
        /// <returns></returns>
        public bool CheckMediaPlay10()
        {
            if (Environment.OSVersion.Version.Major < 6)
            {
      
                    try
                    {
                        // PlayerVersion is split at its first comma, or at its first dot if there
                        // is none, and the part before it must parse above 9. For example,
                        // "12,0,7601" yields 12 and returns true, while "9.0.0.4503" has no comma,
                        // splits at the dot, yields 9 and returns false.
                        Microsoft.Win32.RegistryKey rKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\MediaPlayer\\PlayerUpgrade");
                        // A missing value gives null and returns false. A missing key makes
                        // OpenSubKey return null, and the call here throws; that exception, like a
                        // non-numeric major part, is swallowed, and the method falls through to
                        // true.
                        string res = (string)rKey.GetValue("PlayerVersion");
                        rKey.Close();
                        if (res != null)
                        {
                            int commaPosition = 0;
                            commaPosition = res.IndexOf(',');
                            // A comma at index 0 or no comma (-1) leaves no digits before it, so
                            // the dot is tried instead.
                            if (commaPosition <= 0 || commaPosition > res.Length - 1)
                            {
                                commaPosition = res.IndexOf('.');
                                // A dot at position 0 or no dot (-1) means no major digits at all.
                                if (commaPosition <= 0 || commaPosition > res.Length - 1)
                                {
                                    return false;
                                }
                                else
                                {
                                    string MajorVersion = res.Substring(0, commaPosition);
                                    if (Convert.ToInt32(MajorVersion) > 9)
                                    {
                                        return true;
                                    }
                                    else
                                        return false;
                                    
                                }
                            }
                            else
                            {
                                string MajorVersion = res.Substring(0, commaPosition);
                                if (Convert.ToInt32(MajorVersion) > 9)
                                {
                                    return true;
                                }
                                else
                                    return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    catch (Exception)
                    {
                    }
            }
            // Reached on OS major versions 6 and above, and after any exception in the registry
            // check.
            return true;
        }

        /// <summary>
        /// This function plays the video when the video player control is set visibility
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StackPanel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.CheckMediaPlay10())
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Trace(Visibility.ToString());
                }

                

                // The video starts only when the control becomes visible and the finder page state
                // equals 2; every other visibility change shows the play button instead.
                if (this.IsVisible && FindSensorControl.m_intCurrentPage == 2)
                {
                    try
                    {

                        // Stopping and clearing before assigning Source makes the clip start over
                        // even if it was already playing.
                        myMediaElement.Stop();
                        myMediaElement.Resources.Clear();
                        myMediaElement.Source = new Uri("Media\\enrollment.wmv", UriKind.Relative);
                        
                        myImage.Visibility = Visibility.Hidden;

                        myMediaElement.Visibility = Visibility.Visible;
                        myMediaElement.Play();
                    }
                    catch (Exception)
                    {

                    }

                }
                else
                {
                    try
                    {
                        // The player is stopped and cleared only when the video was showing, that
                        // is, when the image is not already visible.
                        if (myImage.Visibility != Visibility.Visible)
                        {
                            myMediaElement.Stop();
                            myMediaElement.Resources.Clear();
                        }

                        myImage.Visibility = Visibility.Visible;

                        myMediaElement.Visibility = Visibility.Hidden;
                    }
                    catch (Exception)
                    {

                    }
                    GC.Collect();
                }
            }
            else
            {
                // Without the required player version the image stays in front and the video is
                // hidden.
                myImage.Visibility = Visibility.Visible;
                myMediaElement.Visibility = Visibility.Hidden;
                myMediaElement.Resources.Clear();
            }

        }

        /// <summary>
        /// This function plays the video when the play button is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.CheckMediaPlay10())
                {
                    myMediaElement.Stop();
                    myMediaElement.Resources.Clear();
                    myMediaElement.Source = new Uri("Media\\enrollment.wmv", UriKind.Relative);
                    myMediaElement.Visibility = Visibility.Visible;
                    // Blocks the UI thread for one second between showing the media element and
                    // hiding the image.
                    System.Threading.Thread.Sleep(1000);
                    myImage.Visibility = Visibility.Hidden;
                    myMediaElement.Play();
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Returns to the same image-showing state as the non-playing branch of the visibility
        /// handler, so the play button can start the clip again.
        /// </summary>
        private void myMediaElement_MediaEnded(object sender, RoutedEventArgs e)
        {
            myMediaElement.Visibility = Visibility.Hidden;
            myMediaElement.Stop();
            myMediaElement.Resources.Clear();
            myImage.Visibility = Visibility.Visible;
        }
    }
 }
