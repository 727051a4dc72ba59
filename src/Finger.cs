namespace TrueSuite.FPR
{
    public class Finger
    {
        /// <summary>
        /// Finger types in the order HandControl gives them to Finger1..Finger10, so FingerN
        /// carries N.
        /// </summary>
        public enum FingerTypes
        {
            LeftIndex = 1,
            LeftLittle,
            LeftMiddle,
            LeftRing,
            LeftThumb,
            RightIndex,
            RightLittle,
            RightMiddle,
            RightRing,
            RightThumb
        }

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
