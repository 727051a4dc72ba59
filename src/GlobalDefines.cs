/*
 * Shared definitions for the program: callback delegate shapes, the interfaces a controller, its
 * shell window and its views use to talk to each other, the FingerType numbering of fingers, and
 * the BTSTATUS button states.
 */
using System.Windows;
using System.Windows.Controls;


namespace TrueSuite.FPR
{
    #region X callback
    public delegate void GUIStatus(int status);
    /// <summary>
    /// Password raises this with true and the entered password after a verified OK, and with false
    /// and an empty string otherwise.
    /// </summary>
    public delegate void PasswordStatus(bool status, string password);

    public delegate void NoArgDelegate();
    public delegate void OneArgDelegate(string arg);
    public delegate void OneIntArgDelegate(int arg);

    #endregion
    #region MVC interface
    public interface IApplicationShell
    {
        DockPanel ContentPanel { get; }
    }

    public interface IApplicationController
    {
        /// <summary>
        /// The controller receives the shell here and can then place views in its ContentPanel; the
        /// enrollment calls that follow take the finger as an int code.
        /// </summary>
        void InitializeShell(IApplicationShell shell);

        // event callbacks
        bool BeginEnrollment(int fingerType);
        void AbortEnrollment();
        bool RemoveFinger(int fingerType);
        void NavigateToExploreFeaturesPanel();
        void NavigateToTrueSuiteManager(int i);
        bool EnrolledUser { get; set; }
        bool PopupAlarm { get; set; }
        bool IsNavigationStatus { get; set; }
        bool PopupVerifyWnd();

    }

    /// <summary>
    /// Exposing the WPF Dispatcher lets a controller on another thread marshal calls onto the
    /// view's UI thread.
    /// </summary>
    public interface IView
    {
        System.Windows.Threading.Dispatcher Dispatcher { get; }
    }

    public interface IEnrollmentView : IView
    {
        event RoutedEventHandler Unloaded;
        void ShowFingerImage(int fingerType);
        void ShowDemoAnimation();
        void ShowWaitingForFirstSwipe();
        void ShowWaitingForSecondSwipe();
        void ShowWaitingForThirdSwipe();
        void ShowEnrollmentSuccessful();
        void ShowBadSwipe1();
        void ShowBadSwipe2();
        void ShowBadSwipe3();
        void ShowBadSwipeMessage(string message);  
        void NavigateToExploreFeaturesPanel();
    }
    #endregion

    /// <summary>
    /// The position of the finger on the hand 
    /// </summary>
    public enum FingerType
    {
        /// <summary>
        /// Declaration order differs from numeric order: right hand runs 1 to 5 from thumb to
        /// pinky, left hand 6 to 10 from thumb to pinky, and casts use the numbers.
        /// </summary>
        RightPinky = 5,
        RightRing = 4,
        RightMiddle = 3,
        RightIndex = 2,
        RightThumb = 1,
        LeftThumb = 6,
        LeftIndex = 7,
        LeftMiddle = 8,
        LeftRing = 9,
        LeftPinky = 10
    } ;
    /// <summary>
    /// Implicit values: SelectFinger 0, Cancel 1, Disable 2.
    /// </summary>
    enum BTSTATUS
    {
        BtStatus_SelectFinger = 0,
        BtStatus_Cancel,
        BtStatus_Disable
    }
}
