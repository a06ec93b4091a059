/*
 * Gives read access to native tracker info by pointer. Each call to GetLineItem or
 * GetAdContentInfo passes the stored pointer to a native getter and wraps the result in a fresh
 * LineItem or AdContentInfo.
 */
using System;
using VelneDor.Api;
using VelneDor.Common;

namespace VelneDor.Platforms.iOS
{
    public class TrackerInfoClient : ITrackerInfoClient
    {
        private readonly IntPtr mTrackerInfo;

        public TrackerInfoClient(IntPtr trackerInfo)
        {
            mTrackerInfo = trackerInfo;
        }

        public LineItem GetLineItem()
        {
            return new LineItem(new LineItemClient(Externs.TXADGetTrackerInfoLineItem(mTrackerInfo)));
        }

        public AdContentInfo GetAdContentInfo()
        {
            return new AdContentInfo(new AdContentInfoClient(Externs.TXADGetTrackerInfoAdContentInfo(mTrackerInfo)));
        }
    }
}
