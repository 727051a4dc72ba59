/*
 * Shows an enrollment tutorial as either a static image or a video. The video is picked only for
 * users with no enrolled finger, and only when CheckMediaPlay10 allows playback. The visibility
 * handler makes that choice each time the control becomes visible, the buttons drive the
 * MediaElement directly, and MediaEnded swaps back to the image. Enrollment status comes from
 * InitialSetup.IsEnrolledUser for the current session user.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using TrueSuite.TBAUtilities;


namespace TrueSuite.FPR
{
    /// <summary>
    /// Interaction logic for VideoPlayerControlInEnroll.xaml
    /// </summary>
    public partial class VideoPlayerControlInEnroll : UserControl
    {
        public VideoPlayerControlInEnroll()
        {
            InitializeComponent();
            m_SwipeTutorial.Content = Mui.GetString(412);
            //In case GC didn't collected fast enough.
            this.Unloaded += (e, i) =>
            {
                System.GC.Collect();
            };
        }

        /// <summary>
        /// True when IsEnrolledUser reports at least one finger for the session user. A count left
        /// at 0 means not enrolled.
        /// </summary>
        private bool IsUserEnrolled()
        {
            InitialSetup initSetup = new InitialSetup();
            int[] lstFingerIDs;
            int intFingerCount = 0;
            CLoginUserUtilities objUtil;
            string strUserName = "";
            string strDomain = "";
            objUtil = new CLoginUserUtilities();
            objUtil.GetSessionUser(ref strUserName, ref strDomain);

            initSetup.IsEnrolledUser(strUserName, strDomain, out lstFingerIDs, out intFingerCount);
            if (intFingerCount > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool CheckMediaPlay10()
        {
            if(Environment.OSVersion.Version.Major < 6)
            {
                try
                {
                    // OpenSubKey returns null for a missing key, so GetValue then throws. Like a
                    // non-numeric prefix, that ends in the empty catch and the final return true.
                    Microsoft.Win32.RegistryKey rKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\MediaPlayer\\PlayerUpgrade");
                    string mediaVersion = (string)rKey.GetValue("PlayerVersion");
                    rKey.Close();
                    if (mediaVersion != null)
                    {
                        int firstIndex = 0;
                        firstIndex = mediaVersion.IndexOf(',');
                        if((firstIndex <= 0) || (firstIndex > mediaVersion.Length-1))
                        {
                            firstIndex = mediaVersion.IndexOf('.');
                            if((firstIndex <= 0) || (firstIndex > mediaVersion.Length-1))
                            {
                                return false;
                            }
                            else
                            {
                                string main_version = mediaVersion.Substring(0,firstIndex);
                                if(Convert.ToInt32(main_version) > 9 )
                                {
                                    return true;    
                                }
                                else
                                {
                                    return false;
                                }
                            }
                        }
                        else
                        {
                            string main_version = mediaVersion.Substring(0,firstIndex);
                            if(Convert.ToInt32(main_version) > 9)
                            {
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                catch(Exception )
                {
                }
            }
            return true;
        }
        
        /// <summary>
        /// Acts only when the control has just become visible; hiding it changes nothing. An
        /// enrolled user gets the image, and a user without fingers gets the video loaded from the
        /// start and played. When the check fails, the image is shown whatever the visibility.
        /// </summary>
        private void StackPanel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if(CheckMediaPlay10())
            {
                if (IsUserEnrolled())
                {
                    if (this.IsVisible)
                    {
                        myImage.Visibility = Visibility.Visible;
                        myMediaElement.Visibility = Visibility.Hidden;
                    }
                }
                else
                {
                    if (this.IsVisible)
                    {
                        try
                        {
                            myMediaElement.Stop();
                            myMediaElement.Resources.Clear();
                            // Stop, clearing Resources and reassigning Source restart the video
                            // from its beginning. The one-second Sleep blocks the calling UI
                            // thread between showing the element and hiding the image.
                            myMediaElement.Source = new Uri("Media\\enrollment.wmv", UriKind.Relative);
                            myMediaElement.Visibility = Visibility.Visible;
                            System.Threading.Thread.Sleep(1000);
                            myImage.Visibility = Visibility.Hidden;
                            myMediaElement.Play();
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            else
            {
                myImage.Visibility = Visibility.Visible;
                myMediaElement.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// When playback ends, the video is hidden and stopped and the image comes back, the same
        /// state an enrolled user sees.
        /// </summary>
        private void Element_MediaEnded(object sender, System.Windows.RoutedEventArgs e)
        {
            myMediaElement.Visibility = Visibility.Hidden;
            myMediaElement.Stop();
            myMediaElement.Resources.Clear();
            myImage.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Restarts the tutorial from the beginning the same way the visibility handler does, but
        /// without checking enrollment. Errors are swallowed.
        /// </summary>
        private void PlayButton_MouseDown(object sender, RoutedEventArgs e)
        {
            try
            {
                if(CheckMediaPlay10())
                {
                    myMediaElement.Stop();
                    myMediaElement.Resources.Clear();
                
                    myMediaElement.Source = new Uri("Media\\enrollment.wmv", UriKind.Relative);
                    myMediaElement.Visibility = Visibility.Visible;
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
        /// Pause, resume and stop act only when CheckMediaPlay10 passes, so on an older player
        /// these buttons do nothing, and any exception is swallowed.
        /// </summary>
        private void PauseButton_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                if (CheckMediaPlay10())
                {
                    myMediaElement.Pause();
                }
            }
            catch (Exception )
            {
            }
        }

        private void ResumeButton_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                if (CheckMediaPlay10())
                {
                    myMediaElement.Play();
                }
            }
            catch (Exception)
            {
            }
        }

        private void StopButton_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                if (CheckMediaPlay10())
                {
                    myMediaElement.Stop();
                }
            }
            catch (Exception )
            {
            }
        }
    }
}
