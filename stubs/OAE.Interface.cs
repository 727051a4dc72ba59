// Stand-in for the sensor access layer's interface constants (namespace TrueSuite.OAE.Interface).
namespace TrueSuite.OAE.Interface
{
    public static class GUI_Command
    {
        /// <summary>
        /// The user went back from a running enrollment: its session is aborted.
        /// </summary>
        public const int CMD_ENROLL_BACK = 1;
    }
}
