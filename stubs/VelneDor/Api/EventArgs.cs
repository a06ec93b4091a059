// Stand-in for the VelneDor SDK's event arguments (VelneDor.Api) that the iOS layer raises for
// rewards and trackers; AdFailedToLoadEventArgs is beside AdError.
using System;

namespace VelneDor.Api
{
    public class RewardedEventArgs : EventArgs
    {
        public RewardItem RewardItem { get; set; }
    }

    public class TrackerEventArgs : EventArgs
    {
        public TrackerInfo TrackerInfo { get; set; }
    }

    public class TrackerAdUnitEventArgs : EventArgs
    {
        public TrackerAdUnitInfo TrackerAdUnitInfo { get; set; }
    }
}
