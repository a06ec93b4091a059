// Stand-in for the VelneDor SDK's read-only wrappers (VelneDor.Api) that the iOS layer builds
// around its clients: line item, ad unit, reward, ad content, auto-load config, tracker infos and
// load mode. Nothing in the project reads them, so each only keeps its client.
using VelneDor.Common;

namespace VelneDor.Api
{
    public class LineItem
    {
        private readonly ILineItemClient mClient;

        public LineItem(ILineItemClient client)
        {
            mClient = client;
        }
    }

    public class AdUnit
    {
        private readonly IAdUnitClient mClient;

        public AdUnit(IAdUnitClient client)
        {
            mClient = client;
        }
    }

    public class RewardItem
    {
        private readonly IRewardItemClient mClient;

        public RewardItem(IRewardItemClient client)
        {
            mClient = client;
        }
    }

    public class AdContentInfo
    {
        private readonly IAdContentInfoClient mClient;

        public AdContentInfo(IAdContentInfoClient client)
        {
            mClient = client;
        }
    }

    public class AutoLoadConfig
    {
        private readonly IAutoLoadConfigClient mClient;

        public AutoLoadConfig(IAutoLoadConfigClient client)
        {
            mClient = client;
        }
    }

    public class TrackerInfo
    {
        private readonly ITrackerInfoClient mClient;

        public TrackerInfo(ITrackerInfoClient client)
        {
            mClient = client;
        }
    }

    public class TrackerAdUnitInfo
    {
        private readonly ITrackerAdUnitInfoClient mClient;

        public TrackerAdUnitInfo(ITrackerAdUnitInfoClient client)
        {
            mClient = client;
        }
    }

    public class LoadMode
    {
        public enum Mode
        {
            Serial,
            Parallel,
            Shuffle,
            AutoLoad
        }
    }
}
