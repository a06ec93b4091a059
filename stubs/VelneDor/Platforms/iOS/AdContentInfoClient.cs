// Stand-in for the VelneDor SDK's iOS AdContentInfoClient: a view of an ad's content info over its
// native pointer. Nothing in the project reads it, so it only keeps the pointer.
using System;
using VelneDor.Common;

namespace VelneDor.Platforms.iOS
{
    public class AdContentInfoClient : IAdContentInfoClient
    {
        private readonly IntPtr mAdContentInfo;

        public AdContentInfoClient(IntPtr adContentInfo)
        {
            mAdContentInfo = adContentInfo;
        }
    }
}
