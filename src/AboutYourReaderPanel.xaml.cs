/*
 * Shows an About window for the fingerprint reader. On load it fills its controls with localized
 * strings, then overrides the legal line, the title, the buttons and a version line built from the
 * running assembly's file version. Loaded and Closed hooks force a garbage collection, and on
 * close they also clear the resources of four named controls.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TrueSuite.TBAUtilities;

namespace TrueSuite.FPR
{
    /// <summary>
    /// Interaction logic for AboutYourReaderPanel.xaml
    /// </summary>
    /// 
    public partial class AboutYourReaderPanel : Window
    {
        private Window m_ParentWindow;
        public Window ParentWindow
        {
            get { return m_ParentWindow; }
            set { m_ParentWindow = value; }
        }


        public AboutYourReaderPanel()
        {
            InitializeComponent();
            // Anonymous delegates cannot be detached later, and cleanup is tied to Closed, which a
            // window raises once, rather than to Unloaded.
            Loaded += delegate { AboutYourReaderPanelLoaded(); };
            Closed += delegate { AboutYourReaderPanelUnloaded(); };
        }


        #region "Methods"


         /// <summary>
         /// Add initialization code for the AboutReaderPanel Loaded here.
         /// </summary>
        private void AboutYourReaderPanelLoaded()
        {
            try
            {
                GC.Collect();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Add cleanup code for the AboutReaderPanel Unloaded here.
        /// </summary>
        private void AboutYourReaderPanelUnloaded()
        {
            try
            {
                // All clears share one try, so if an earlier clear throws, the later clears and
                // the collection are skipped.
                m_AboutYourReaderPanelClose.Resources.Clear();
                m_AboutYourReaderPanelBringYourWorldTogether.Resources.Clear();
                m_GlobalLabel_Legal.Resources.Clear();
                WarningInAbout.Resources.Clear();
                GC.Collect();
            }
            catch (Exception) { }
        }
        #endregion



        #region "Events"

        /// <summary>
        /// The overrides below run after LoadStrings has filled every control under LayoutRoot, so
        /// their values replace whatever it set on those controls.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //This must be for About Your Fingerprint Reader panel
            //NEW# Load all GUI controls dynamically
            ProjectGlobal.LoadStrings(LayoutRoot);

            //Overwriting the labels not to use Dynamic content.
            m_GlobalLabel_Legal.Text = ("©"+Mui.GetString(FingerprintStringResources.IDS_ABOUTREADER_GlobalLabel_Legal));

            Title = Mui.GetString(FingerprintStringResources.IDS_ABOUTREADERPANEL);

            m_AboutYourReaderPanelClose.SetString(FingerprintStringResources.IDS_ACTIVATINGBUTONCACEL);
            m_AboutYourReaderPanelBringYourWorldTogether.SetString(FingerprintStringResources.IDS_ABOUT_FINGERPRINT_READER_APPLICATION_SOFTWARE);
            WarningInAbout.SetString(FingerprintStringResources.IDS_ABORT);
            // 50 is only an initial capacity, and the builder grows as needed; the version is
            // appended straight after the localized prefix with no separator.
            StringBuilder sbVersion = new StringBuilder(50);
            sbVersion.Append(Mui.GetString(FingerprintStringResources.IDS_ABOUT_READER_TXT_VERSION));                       

            Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();
            // FileVersionInfo reads the Win32 version resource of the assembly file on disk;
            // FileVersion is null when there is none, and appending null leaves only the prefix.
            FileVersionInfo file = FileVersionInfo.GetVersionInfo(thisExe.Location);
            sbVersion.Append(file.FileVersion);

            preVersion.Text = sbVersion.ToString();

        }

        void btnCloseAbout(object sender, EventArgs e)
        {
            NavigateToGeneralSetup();
        }

        public void NavigateToGeneralSetup()
        {
        }

        public void DragWindow(object sender, MouseButtonEventArgs args)
        {
            // DragMove works only while the left mouse button is pressed and throws
            // InvalidOperationException otherwise.
            DragMove();
        }

        public void CloseWindow(object sender, RoutedEventArgs args)
        {
            Close();
        }

        #endregion
    }
}
