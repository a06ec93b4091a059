// Stand-in for the VelneDor SDK's iOS AutoLoadConfigClient: a view of an auto-load config over its
// native pointer. Nothing in the project reads it, so it only keeps the pointer.
using System;
using VelneDor.Common;

namespace VelneDor.Platforms.iOS
{
    public class AutoLoadConfigClient : IAutoLoadConfigClient
    {
        private readonly IntPtr mAutoLoadConfig;

        public AutoLoadConfigClient(IntPtr autoLoadConfig)
        {
            mAutoLoadConfig = autoLoadConfig;
        }
    }
}
