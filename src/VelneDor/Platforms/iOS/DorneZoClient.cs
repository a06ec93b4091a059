using System;
using AOT;
using VelneDor.Api;
using VelneDor.Common;

namespace VelneDor.Platforms.iOS
{
    /// <summary>
    /// Process-wide singleton for SDK setup: initialization, consent, logging, test options,
    /// segments and a global line item filter.
    /// </summary>
    public class DorneZoClient : IDorneZoClient
    {
        private static DorneZoClient sInstance = new DorneZoClient();

        public static DorneZoClient Instance => sInstance;

        /// <summary>
        /// Private so that Instance is the only object; the static line item callback reads its
        /// filter from it.
        /// </summary>
        private DorneZoClient()
        {
        }

        /// <summary>
        /// Initializes the sdk. Before loading ads, ensure that you have called this function.
        /// </summary>
        public void Init(string appId)
        {
            // Must run before any ad is loaded, as LoadAd on the ad clients relies on it.
            Externs.TXADInit(appId);
        }

        /// <summary>
        /// Sets a GDPR consent.
        /// </summary>
        public void SetGdprConsent(bool consent)
        {
            Externs.TXADSetGdprConsent(consent);
        }

        /// <summary>
        /// Sets whether to print logs.
        /// </summary>
        public void SetLogEnable(bool enable)
        {
            Externs.TXADSetLogEnable(enable);
        }

        /// <summary>
        /// Sets whether to test mode.
        /// </summary>
        public void SetTestMode(bool testMode)
        {
            Externs.TXADSetTestMode(testMode);
        }

        /// <summary>
        /// Sets the test server.
        /// </summary>
        public void SetTestServer(string testServer)
        {
            Externs.TXADSetTestServer(testServer);
        }

        /// <summary>
        /// Sets all network to debug mode.
        /// </summary>
        public void SetNetworkDebugMode(bool debugMode)
        {
            Externs.TXADSetGlobalNetworkDebugMode(debugMode);
        }

        /// <summary>
        /// Sets the specified network to debug mode.
        /// </summary>
        public void SetNetworkDebugMode(Network network, bool debugMode)
        {
            // The enum's integer value is passed, so its numbering must match what native code
            // expects.
            Externs.TXADSetNetworkDebugMode((int) network, debugMode);
        }

        /// <summary>
        /// Sets all network to test mode.
        /// </summary>
        public void SetNetworkTestMode(bool testMode)
        {
            Externs.TXADSetGlobalNetworkTestMode(testMode);
        }

        /// <summary>
        /// Sets the specified network to test mode.
        /// </summary>
        public void SetNetworkTestMode(Network network, bool testMode)
        {
            Externs.TXADSetNetworkTestMode((int) network, testMode);
        }

        /// <summary>
        /// Sets whether to pause the app when you return to the background while the ad is displayed.
        /// </summary>
        public void SetiOSAppPauseOnBackground(bool pause)
        {
            Externs.TXADSetiOSAppPauseOnBackground(pause);
        }

        /// <summary>
        /// Sets the network configs.
        /// </summary>
        public void SetGlobalNetworkConfigs(NetworkConfigs networkConfigs)
        {
            Externs.TXADSetGlobalNetworkConfigs(Utils.ToNetworkConfigs(networkConfigs));
        }

        /// <summary>
        /// Sets the segment for ad.
        /// </summary>
        public void SetSegment(Segment segment)
        {
            Externs.TXADSetSegment(Utils.ToSegment(segment));
        }

        /// <summary>
        /// Sets whether to view an alert when downloading the file.
        /// </summary>
        public void SetDownloadConfirmNetwork(DownloadNetwork network)
        {
            // No need to implement
        }

        /// <summary>
        /// Sets the filter for the line item that you do not want to display.
        /// </summary>
        public void SetLineItemFilter(LineItemFilter filter)
        {
            // A null filter is ignored and any earlier filter stays registered.
            if (filter != null)
            {
                // Stored before registration, so the static callback always finds a filter once
                // native code can invoke it.
                mLineItemFilter = filter;
                Externs.TXADSetLineItemFilterCallback(LineItemFilterCallback);
            }
        }

        /// <summary>
        /// Gets the unique id of the device.
        /// </summary>
        public string GetUid()
        {
            return Externs.TXADGetUid();
        }

        /// <summary>
        /// Unlike the rewarded video filter, this global callback carries no context pointer, so
        /// the filter is read from the singleton.
        /// </summary>
        internal delegate bool TXADLineItemFilterCallback(IntPtr lineItem);

        private LineItemFilter mLineItemFilter;

        [MonoPInvokeCallback(typeof(TXADLineItemFilterCallback))]
        private static bool LineItemFilterCallback(IntPtr lineItem)
        {
            return Instance.mLineItemFilter.Accept(new LineItem(new LineItemClient(lineItem)));
        }
    }
}
