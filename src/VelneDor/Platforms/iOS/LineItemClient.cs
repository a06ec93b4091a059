using System;
using System.Collections.Generic;
using VelneDor.Api;
using VelneDor.Common;

namespace VelneDor.Platforms.iOS
{
    /// <summary>
    /// Read-only view of a native line item. Every getter asks the native layer on each call, and
    /// nothing is cached.
    /// </summary>
    public class LineItemClient : ILineItemClient
    {
        private IntPtr mLineItem;

        public LineItemClient(IntPtr lineItem)
        {
            mLineItem = lineItem;
        }

        /// <summary>
        /// Gets the mediation sdk version.
        /// </summary>
        /// <returns> The mediation sdk version. </returns>
        public string GetMediationVersion()
        {
            return Externs.TXADGetLineItemMediationVersion(mLineItem);
        }

        /// <summary>
        /// Gets the name of the line item.
        /// </summary>
        /// <returns>The name of the line item.</returns>
        public string GetName()
        {
            return Externs.TXADGetLineItemName(mLineItem);
        }

        /// <summary>
        /// Gets the ad type of the line item.
        /// </summary>
        /// <returns>
        /// The type of the ad. 
        /// </returns>
        public AdType GetAdType()
        {
            // The native int is cast straight to AdType. Values with no matching enum member still
            // pass through as unnamed values.
            return (AdType) Externs.TXADGetLineItemAdType(mLineItem);
        }

        /// <summary>
        /// Gets the line item's ad network.
        /// </summary>
        /// <returns>
        /// The line item's ad network.
        /// </returns>
        public Network GetNetwork()
        {
            // Same raw cast as the ad type: the native int becomes a Network value without any
            // check.
            return (Network) Externs.TXADGetLineItemNetwork(mLineItem);
        }

        /// <summary>
        /// Gets the priority of this line item.
        /// </summary>
        /// <returns>
        /// The priority of this line item.
        /// </returns>
        public int GetPriority()
        {
            return Externs.TXADGetLineItemPriority(mLineItem);
        }

        /// <summary>
        /// Gets the eCpm of the line item.
        /// </summary>
        /// <returns>
        /// The line item's eCpm.
        /// </returns>
        public float GetEcpm()
        {
            return Externs.TXADGetLineItemEcpm(mLineItem);
        }

        /// <summary>
        /// Gets the timeout before sending requests for the line item.
        /// </summary>
        /// <returns>
        /// The timeout before sending requests for the line item.
        /// </returns>
        public int GetRequestTimeOut()
        {
            return Externs.TXADGetLineItemRequestTimeOut(mLineItem);
        }

        /// <summary>
        /// Indicates whether line item uses the header bidding mode.
        /// </summary>
        /// <returns>
        /// Whether line item uses the header bidding mode.
        /// </returns>
        public bool IsHeaderBidding()
        {
            return Externs.TXADGetLineItemIsHeaderBidding(mLineItem);
        }

        /// <summary>
        /// Gets the timeout before sending requests for the line item.
        /// </summary>
        /// <returns>
        /// The timeout before sending requests for the line item.
        /// </returns>
        public int GetHeaderBiddingTimeOut()
        {
            return Externs.TXADGetLineItemHeaderBiddingTimeOut(mLineItem);
        }

        /// <summary>
        /// Gets the server extra of the line item. This server extra will be sent to servers during load.
        /// </summary>
        /// <returns>The server extra of the line item.</returns>
        public Dictionary<string, string> GetServerExtras()
        {
            Dictionary<string, string> serverExtras = new Dictionary<string, string>();
            string extrasJson = Externs.TXADGetLineItemServerExtras(mLineItem);
            // The native side returns the extras as JSON text. The root must be a JSON object,
            // because the cast that follows expects one.
            var root = JSONNode.Parse(extrasJson);
            // An empty object gives an empty dictionary.
            foreach (KeyValuePair<string, JSONNode> pair in (JSONObject) root)
            {
                // Each value is converted from JSONNode to string by implicit conversion. A
                // repeated key would make Add throw.
                serverExtras.Add(pair.Key, pair.Value);
            }

            return serverExtras;
        }

        /// <summary>
        /// Gets the network ad unit id of the line item.
        /// </summary>
        /// <returns>
        /// The network ad unit id of the line item.
        /// </returns>
        public string GetNetworkAdUnitId()
        {
            return Externs.TXADGetLineItemNetworkAdUnitId(mLineItem);
        }

        /// <summary>
        /// Gets the ad unit of the line item.
        /// </summary>
        /// <returns>
        /// The ad unit.
        /// </returns>
        public AdUnit GetAdUnit()
        {
            // Wraps the native ad unit pointer without copying anything. Reads go through
            // AdUnitClient.
            return new AdUnit(new AdUnitClient(Externs.TXADGetLineItemAdUnit(mLineItem)));
        }
    }
}
