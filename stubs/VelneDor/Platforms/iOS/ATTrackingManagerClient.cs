// Stand-in for the VelneDor SDK's iOS ATTrackingManagerClient, which asks for App Tracking
// Transparency consent. Only the callback type that Externs names is here.
namespace VelneDor.Platforms.iOS
{
    public class ATTrackingManagerClient
    {
        internal delegate void TXADATTrackingAuthorizationCallback(int status);
    }
}
