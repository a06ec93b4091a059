/*
 * Converts between managed ad settings and native iOS objects. FromOCBannerAdSize maps a native
 * size id to a BannerAdSize. The To methods each create a native object through Externs, fill it
 * from the managed value, and return its pointer. ToNetworkConfigs and ToSegment still return a
 * new, unfilled native object when given null.
 */
using System;
using VelneDor.Api;
using UnityEngine;

namespace VelneDor.Platforms.iOS
{
    public static class Utils
    {
        /// <summary>
        /// Id 1 and any unlisted id share the default branch and give 320x50. For example, 34
        /// returns BANNER_468_60, while 7 returns BANNER_320_50.
        /// </summary>
        public static BannerAdSize FromOCBannerAdSize(int adSizeId)
        {
            switch (adSizeId)
            {
                case 1:
                default:
                    return BannerAdSize.BANNER_320_50;
                case 2:
                    return BannerAdSize.BANNER_300_250;
                case 3:
                    return BannerAdSize.BANNER_320_100;
                case 34:
                    return BannerAdSize.BANNER_468_60;
                case 11:
                    return BannerAdSize.BANNER_728_90;
            }
        }

        /// <summary>
        /// Creates the native layout from layout.GetLayout(), then registers each view the
        /// interactive area reports, making one native call per true flag. A null interactive area
        /// yields a layout with nothing registered. The layout argument itself must not be null,
        /// since GetLayout is called on it first.
        /// </summary>
        public static IntPtr ToUnityNativeAdLayout(NativeAdLayout layout)
        {
            var layoutPtr = Externs.TXADCreateNativeAdLayout(layout.GetLayout());

            var interactiveArea = layout.GetInteractiveArea();
            if (interactiveArea != null)
            {
                if (interactiveArea.HasTitle())
                {
                    Externs.TXADAddInteractiveAreaTitle(layoutPtr);
                }

                if (interactiveArea.HasSubTitle())
                {
                    Externs.TXADAddInteractiveAreaSubTitle(layoutPtr);
                }

                if (interactiveArea.HasBody())
                {
                    Externs.TXADAddInteractiveAreaBody(layoutPtr);
                }

                if (interactiveArea.HasAdvertiser())
                {
                    Externs.TXADAddInteractiveAreaAdvertiser(layoutPtr);
                }

                if (interactiveArea.HasCallToAction())
                {
                    Externs.TXADAddInteractiveAreaCallToAction(layoutPtr);
                }

                // The managed flag names and native call names differ for two views: the icon
                // layout registers through the Icon call, and the rating text view registers
                // through the RatingLabel call.
                if (interactiveArea.HasIconLayout())
                {
                    Externs.TXADAddInteractiveAreaIcon(layoutPtr);
                }

                if (interactiveArea.HasMediaViewLayout())
                {
                    Externs.TXADAddInteractiveAreaMediaView(layoutPtr);
                }

                if (interactiveArea.HasAdChoicesLayout())
                {
                    Externs.TXADAddInteractiveAreaAdChoices(layoutPtr);
                }

                if (interactiveArea.HasRatingView())
                {
                    Externs.TXADAddInteractiveAreaRatingView(layoutPtr);
                }

                if (interactiveArea.HasRatingTextView())
                {
                    Externs.TXADAddInteractiveAreaRatingLabel(layoutPtr);
                }

                if (interactiveArea.HasPrice())
                {
                    Externs.TXADAddInteractiveAreaPrice(layoutPtr);
                }

                if (interactiveArea.HasStore())
                {
                    Externs.TXADAddInteractiveAreaStore(layoutPtr);
                }

                if (interactiveArea.HasRootLayout())
                {
                    Externs.TXADAddInteractiveAreaRootView(layoutPtr);
                }
            }

            return layoutPtr;
        }

        /// <summary>
        /// Null entries are skipped, so a list of [a, null, b] makes two TXADAddNetworkConfig
        /// calls. Each entry supplies its own native pointer through ToiOSIntPrt.
        /// </summary>
        public static IntPtr ToNetworkConfigs(NetworkConfigs configs)
        {
            var configsPtr = Externs.TXADCreateNetworkConfigs();
            if (configs != null)
            {
                var configList = configs.GetConfigList();
                for (int i = 0; i < configList.Count; i++)
                {
                    var config = (NetworkConfig) configList[i];
                    if (config != null)
                    {
                        Externs.TXADAddNetworkConfig(configsPtr, config.ToiOSIntPrt());
                    }
                }
            }

            return configsPtr;
        }

        /// <summary>
        /// Only the channel is copied to the native segment. A null segment yields a native segment
        /// with no channel set.
        /// </summary>
        public static IntPtr ToSegment(Segment segment)
        {
            var segmentPtr = Externs.TXADCreateSegment();
            if (segment != null)
            {
                Externs.TXADSetSegmentChannel(segmentPtr, segment.GetChannel());
            }

            return segmentPtr;
        }
    }
}
