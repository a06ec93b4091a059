// Stand-in for the VelneDor SDK's NetworkConfigs and NetworkConfig (VelneDor.Api): per-network
// settings that Utils turns into a native configs object. The game sets none.
using System;
using System.Collections.Generic;

namespace VelneDor.Api
{
    public class NetworkConfigs
    {
        private readonly List<object> mConfigList = new List<object>();

        public List<object> GetConfigList()
        {
            return mConfigList;
        }
    }

    public abstract class NetworkConfig
    {
        public abstract IntPtr ToiOSIntPrt();
    }
}
