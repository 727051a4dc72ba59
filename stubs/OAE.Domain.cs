// Stand-in for the sensor access layer's domain types (namespace TrueSuite.OAE.Domain).
namespace TrueSuite.OAE.Domain
{
    /// <summary>
    /// The biometric SDK the sensor is reached through.
    /// </summary>
    public enum eSDKType
    {
        eWBFSDK
    }
}
