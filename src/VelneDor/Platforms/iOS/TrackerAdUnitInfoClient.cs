/*
 * Gives read access to a native ad-unit info object by pointer. The constructor only stores the
 * pointer, and each getter calls native code on every call and wraps the result in a new AdUnit or
 * AdContentInfo.
 */
using System;
using VelneDor.Api;
using VelneDor.Common;

namespace VelneDor.Platforms.iOS
{
    public class TrackerAdUnitInfoClient : ITrackerAdUnitInfoClient
    {
        private readonly IntPtr mAdUnitInfo;

        public TrackerAdUnitInfoClient(IntPtr adUnitInfo)
        {
            mAdUnitInfo = adUnitInfo;
        }

        public AdUnit GetAdUnit()
        {
            return new AdUnit(new AdUnitClient(Externs.TXADGetAdUnitInfoAdUnit(mAdUnitInfo)));
        }

        public AdContentInfo GetAdContentInfo()
        {
            return new AdContentInfo(new AdContentInfoClient(Externs.TXADGetAdUnitInfoAdContentInfo(mAdUnitInfo)));
        }
    }
}
