namespace TrueSuite.FPR
{
    public class Finger
    {
        private FingerType fingerType;
        private bool IsEnrolled;

        /// <summary>
        /// Any int is accepted and cast without checking it against the defined FingerType values.
        /// </summary>
        public int FingerID
        {
            get { return (int)fingerType; }
            set { fingerType = (FingerType)value; }
        }

        public bool FingerEnroll
        {
            get { return IsEnrolled; }
            set { IsEnrolled = value; }
        }
    }
}
