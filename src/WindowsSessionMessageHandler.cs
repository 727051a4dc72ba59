/*
 * Windows session-change notifications become typed callbacks here. The form registers its window
 * handle for this session's notifications in the constructor and unregisters when the handle is
 * destroyed. WndProc picks out WM_WTSSESSION_CHANGE, maps the WParam code to
 * WindowsSessionChangeMessages and invokes the subscribers of WindowsSessionMessageRecieved. Every
 * message then goes on to the base form handling.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace TrueSuite.FPR
{
    /// <summary>
    /// Values run 1 to 9 in declaration order, matching the WParam codes of WM_WTSSESSION_CHANGE;
    /// WndProc compares them as ints.
    /// </summary>
    internal enum WindowsSessionChangeMessages
    {
        MSG_WTS_CONSOLE_CONNECT = 1,
        MSG_WTS_CONSOLE_DISCONNECT,
        MSG_WTS_REMOTE_CONNECT,
        MSG_WTS_REMOTE_DISCONNECT,
        MSG_WTS_SESSION_LOGON,
        MSG_WTS_SESSION_LOGOFF,
        MSG_WTS_SESSION_LOCK,
        MSG_WTS_SESSION_UNLOCK,
        MSG_WTS_SESSION_REMOTE_CONTROL
    }

    /// <summary>
    /// data receives the message's raw WParam, so it carries the same code as msg.
    /// </summary>
    internal delegate void WindowsSessionMessageDelegate(WindowsSessionChangeMessages msg, long data);

    class WindowsSessionMessageHandler : Form
    {
        /// <summary>
        /// Passed to WTSRegisterSessionNotification so only changes to the current session are
        /// delivered.
        /// </summary>
        private const int NOTIFY_FOR_THIS_SESSION = 0;
        private const int NOTIFY_FOR_ALL_SESSIONS = 1;
        private const int WM_WTSSESSION_CHANGE = 0x02b1;
        /// <summary>
        /// Holds the subscribers of WindowsSessionMessageRecieved; WndProc skips dispatch while it
        /// is null.
        /// </summary>
        private WindowsSessionMessageDelegate cb;

        [DllImport("wtsapi32.dll", SetLastError = true)]
        protected static extern bool WTSRegisterSessionNotification(IntPtr hWnd, int dwFlags);

        [DllImport("wtsapi32.dll", SetLastError = true)]
        protected static extern bool WTSUnRegisterSessionNotification(IntPtr hWnd);

        public event WindowsSessionMessageDelegate WindowsSessionMessageRecieved
        {
            add { cb += value; }
            remove { cb -= value; }
        }

        /// <summary>
        /// Reading Handle creates the window handle, so registration can happen in the constructor
        /// before the form is ever shown.
        /// </summary>
        public WindowsSessionMessageHandler()
            : base()
        {
            WTSRegisterSessionNotification(this.Handle, NOTIFY_FOR_THIS_SESSION);
        }

        protected override void WndProc(ref Message m)
        {
            // For example WParam 7 equals MSG_WTS_SESSION_LOCK, so subscribers receive that value
            // with data 7. A code outside 1 to 9 matches no branch and nothing is invoked.
            if ((m.Msg == WM_WTSSESSION_CHANGE) && (cb != null))
            {
                if (m.WParam.ToInt32()
                    == (int)WindowsSessionChangeMessages.MSG_WTS_CONSOLE_CONNECT)
                {
                    cb((WindowsSessionChangeMessages.MSG_WTS_CONSOLE_CONNECT), (long)m.WParam);
                }
                else
                    if (m.WParam.ToInt32()
                        == (int)WindowsSessionChangeMessages.MSG_WTS_CONSOLE_DISCONNECT)
                {
                    cb((WindowsSessionChangeMessages.MSG_WTS_CONSOLE_DISCONNECT), (long)m.WParam);
                }
                else
                    if (m.WParam.ToInt32()
                        == (int)WindowsSessionChangeMessages.MSG_WTS_REMOTE_CONNECT)
                {
                    cb((WindowsSessionChangeMessages.MSG_WTS_REMOTE_CONNECT), (long)m.WParam);
                }
                else
                    if (m.WParam.ToInt32()
                        == (int)WindowsSessionChangeMessages.MSG_WTS_REMOTE_DISCONNECT)
                {
                    cb((WindowsSessionChangeMessages.MSG_WTS_REMOTE_DISCONNECT), (long)m.WParam);
                }
                else
                    if (m.WParam.ToInt32()
                        == (int)WindowsSessionChangeMessages.MSG_WTS_SESSION_LOGON)
                {
                    cb((WindowsSessionChangeMessages.MSG_WTS_SESSION_LOGON), (long)m.WParam);
                }
                else
                    if (m.WParam.ToInt32()
                        == (int)WindowsSessionChangeMessages.MSG_WTS_SESSION_LOGOFF)
                {
                    cb((WindowsSessionChangeMessages.MSG_WTS_SESSION_LOGOFF), (long)m.WParam);
                }
                else
                    if (m.WParam.ToInt32()
                        == (int)WindowsSessionChangeMessages.MSG_WTS_SESSION_LOCK)
                {
                    cb((WindowsSessionChangeMessages.MSG_WTS_SESSION_LOCK), (long)m.WParam);
                }
                else
                    if (m.WParam.ToInt32()
                        == (int)WindowsSessionChangeMessages.MSG_WTS_SESSION_UNLOCK)
                {
                    cb((WindowsSessionChangeMessages.MSG_WTS_SESSION_UNLOCK), (long)m.WParam);
                }
                else
                    if (m.WParam.ToInt32()
                        == (int)WindowsSessionChangeMessages.MSG_WTS_SESSION_REMOTE_CONTROL)
                {
                    cb((WindowsSessionChangeMessages.MSG_WTS_SESSION_REMOTE_CONTROL), (long)m.WParam);
                }
            }
            // Runs for every message, dispatched or not, so the form keeps its default processing.
            base.WndProc(ref m);
        }

        /// <summary>
        /// Unregisters while the handle is still valid, when it is destroyed, as on Dispose.
        /// </summary>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            WTSUnRegisterSessionNotification(this.Handle);
            base.OnHandleDestroyed(e);
        }
    }
}
