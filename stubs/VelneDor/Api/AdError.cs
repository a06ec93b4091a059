// Stand-in for the VelneDor SDK's AdError and AdFailedToLoadEventArgs (VelneDor.Api): why an ad
// failed to load, read from the platform's error client.
using System;
using VelneDor.Common;

namespace VelneDor.Api
{
    public class AdError
    {
        private readonly IAdErrorClient mClient;

        public AdError(IAdErrorClient client)
        {
            mClient = client;
        }

        public override string ToString()
        {
            return "AdError(code: " + mClient.GetCode() + ", message: " + mClient.GetMessage() + ")";
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public AdError AdError { get; set; }
    }
}
