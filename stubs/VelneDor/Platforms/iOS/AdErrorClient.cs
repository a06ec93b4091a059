// Stand-in for the VelneDor SDK's iOS AdErrorClient: the code and message that a native
// failed-to-load callback passes, kept for AdError to read.
using VelneDor.Common;

namespace VelneDor.Platforms.iOS
{
    public class AdErrorClient : IAdErrorClient
    {
        private readonly int mCode;
        private readonly string mMessage;

        public AdErrorClient(int code, string message)
        {
            mCode = code;
            mMessage = message;
        }

        public int GetCode()
        {
            return mCode;
        }

        public string GetMessage()
        {
            return mMessage;
        }
    }
}
