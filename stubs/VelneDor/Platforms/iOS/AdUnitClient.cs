// Stand-in for the VelneDor SDK's iOS AdUnitClient: a view of an ad unit over its
// native pointer. Nothing in the project reads it, so it only keeps the pointer.
using System;
using VelneDor.Common;

namespace VelneDor.Platforms.iOS
{
    public class AdUnitClient : IAdUnitClient
    {
        private readonly IntPtr mAdUnit;

        public AdUnitClient(IntPtr adUnit)
        {
            mAdUnit = adUnit;
        }
    }
}
