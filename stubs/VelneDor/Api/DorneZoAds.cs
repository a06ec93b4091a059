// Stand-in for the VelneDor SDK's DorneZoAds (VelneDor.Api): the SDK's set-up calls, handed on to
// the iOS layer's DorneZoClient.Instance.
using VelneDor.Common;
using VelneDor.Platforms.iOS;

namespace VelneDor.Api
{
    public static class DorneZoAds
    {
        private static readonly IDorneZoClient sClient = DorneZoClient.Instance;

        public static void Init(string appId)
        {
            sClient.Init(appId);
        }

        public static void SetGdprConsent(bool consent)
        {
            sClient.SetGdprConsent(consent);
        }

        public static void SetLogEnable(bool enable)
        {
            sClient.SetLogEnable(enable);
        }

        public static void SetSegment(Segment segment)
        {
            sClient.SetSegment(segment);
        }
    }
}
