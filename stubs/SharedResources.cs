// Stand-in for the suite's shared UI library (namespace TrueSuite.SharedResources): its message box,
// the inactivity lock, the application launcher and the shared enums.
using System;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using TrueSuite.TBAUtilities;

namespace TrueSuite.SharedResources
{
    public enum eMessageBoxButtons
    {
        OK = 0,
        OKCancel = 1
    }

    public enum TrueSuiteMessageBoxButton
    {
        OK = 0,
        YesNo = 1
    }

    /// <summary>
    /// Windows language ids of the languages the suite speaks.
    /// </summary>
    public enum TrueSuiteStatusCode
    {
        AES_HOSTAPI_LANGID_ENGLISH = 0x0409,
        AES_HOSTAPI_LANGID_DEULTSCH = 0x0407,
        AES_HOSTAPI_LANGID_SPANISH = 0x0C0A,
        AES_HOSTAPI_LANGID_FRENCH = 0x040C
    }

    /// <summary>
    /// Sensor firmware versions that need a recovery flash.
    /// </summary>
    public enum eTrueSuiteVersion
    {
        SN9601_Black_FW2 = 2,
        SN9601_Black_FW2_Disco = 3
    }

    /// <summary>
    /// Modal message box; the shell finds open ones by their title.
    /// </summary>
    public class TrueSuiteMessageBox : Window
    {
        private readonly TextBlock m_txtMessage = new TextBlock();
        private readonly Button m_btnCancel = new Button();

        public TrueSuiteMessageBox()
        {
            Title = "TrueSuite.SharedResources.TrueSuiteMessageBox";
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            Button btnOK = new Button();
            btnOK.IsDefault = true;
            btnOK.Click += delegate { DialogResult = true; };
            btnOK.SetString((int)MUIStringList.IDS_OK);
            m_btnCancel.IsCancel = true;
            m_btnCancel.SetString((int)MUIStringList.IDS_CANCEL);

            StackPanel buttons = new StackPanel();
            buttons.Orientation = Orientation.Horizontal;
            buttons.HorizontalAlignment = HorizontalAlignment.Right;
            buttons.Children.Add(btnOK);
            buttons.Children.Add(m_btnCancel);

            m_txtMessage.TextWrapping = TextWrapping.Wrap;
            m_txtMessage.MaxWidth = 400;
            m_txtMessage.Margin = new Thickness(10);
            StackPanel root = new StackPanel();
            root.Children.Add(m_txtMessage);
            root.Children.Add(buttons);
            Content = root;
        }

        /// <summary>
        /// Shows message with OK, and Cancel too when buttons is OKCancel; true when OK was pressed.
        /// </summary>
        public bool ShowMyDialog(string message, int buttons)
        {
            m_txtMessage.Text = message;
            m_btnCancel.Visibility = (buttons == (int)eMessageBoxButtons.OKCancel) ? Visibility.Visible : Visibility.Collapsed;
            return ShowDialog() == true;
        }
    }

    public class AutoLockSettings
    {
        public bool IsLockAppStatus;
        public double Interval = TimeSpan.FromMinutes(5).TotalMilliseconds;
    }

    /// <summary>
    /// The inactivity lock: LockUpdates is raised when no activity restarted the timer in time.
    /// </summary>
    public static class AutoLock
    {
        public delegate void LockEventHandler(object source, ElapsedEventArgs e);
        public static event LockEventHandler LockUpdates;

        public static AutoLockSettings m_settings = new AutoLockSettings();
        private static readonly Timer m_timer = CreateTimer();

        private static Timer CreateTimer()
        {
            Timer timer = new Timer(m_settings.Interval);
            timer.Elapsed += delegate(object source, ElapsedEventArgs e)
            {
                LockEventHandler handler = LockUpdates;
                if (handler != null)
                {
                    handler(source, e);
                }
            };
            return timer;
        }

        public static void StopTimer()
        {
            m_timer.Stop();
        }

        public static void RestartTimer()
        {
            m_timer.Stop();
            m_timer.Start();
        }
    }

    public class CApplicationLauncher
    {
        private static readonly CApplicationLauncher m_instance = new CApplicationLauncher();

        public static CApplicationLauncher GetInstance()
        {
            return m_instance;
        }
    }
}
