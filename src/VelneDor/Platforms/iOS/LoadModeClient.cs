using System;
using VelneDor.Api;
using VelneDor.Common;

namespace VelneDor.Platforms.iOS
{
    /// <summary>
    /// Read-only view of a native load-mode object.
    /// </summary>
    public class LoadModeClient : ILoadModeClient
    {
        private IntPtr mLoadMode;

        public LoadModeClient(IntPtr loadMode)
        {
            mLoadMode = loadMode;
        }

        /// <summary>
        /// Gets the load mode.
        /// </summary>
        /// <returns>
        /// The mode.
        /// </returns>
        public LoadMode.Mode GetMode()
        {
            // Maps native ids to modes: 2 is Parallel, 3 is Shuffle and 4 is AutoLoad. Every other
            // id, including 1 and 0, falls back to Serial.
            int mode = Externs.TXADGetLoadModeId(mLoadMode);
            switch (mode)
            {
                case 2:
                    return LoadMode.Mode.Parallel;
                case 3:
                    return LoadMode.Mode.Shuffle;
                case 4:
                    return LoadMode.Mode.AutoLoad;
                default:
                    return LoadMode.Mode.Serial;
            }
        }

        /// <summary>
        /// Gets the load mode parallel count.
        /// </summary>
        /// <returns>
        /// The load mode parallel count.
        /// </returns>
        public int GetParallelCount()
        {
            return Externs.TXADGetLoadModeParallelCount(mLoadMode);
        }

        /// <summary>
        /// Indicates whether this impression uses the configuration of waterfall cache first.
        /// </summary>
        /// <returns>
        /// If this impression uses the configuration of waterfall cache first, it will be <c>true</c> otherwise <c>false</c>.
        /// </returns>
        public bool IsUseWaterfallCacheFirst()
        {
            return Externs.TXADGetLoadModeIsUseWaterfallCacheFirst(mLoadMode);
        }

        /// <summary>
        /// Gets the auto load config.
        /// </summary>
        /// <returns> The auto load config.</returns>
        public AutoLoadConfig GetAutoLoadConfig()
        {
            // Wraps the native auto-load config pointer, which is read on demand.
            return new AutoLoadConfig(new AutoLoadConfigClient(Externs.TXADGetLoadModeAutoLoadConfig(mLoadMode)));
        }
    }
}
