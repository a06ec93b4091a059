/*
 * Holds a reward either as a type and amount given in C# or as a native reward item pointer; each
 * getter reads through the pointer when it is set and falls back to the stored values when it is
 * zero.
 */
using System;
using VelneDor.Api;
using VelneDor.Common;

namespace VelneDor.Platforms.iOS
{
    public class RewardItemClient : IRewardItemClient
    {
        private readonly string mRewardType;
        private readonly int mAmount;
        private IntPtr mRewardItem;

        public RewardItemClient(string rewardType, int amount)
        {
            mRewardType = rewardType;
            mAmount = amount;
        }

        /// <summary>
        /// Leaves mRewardType null and mAmount 0, so passing IntPtr.Zero here makes the getters
        /// return null and 0.
        /// </summary>
        public RewardItemClient(IntPtr rewardItem)
        {
            this.mRewardItem = rewardItem;
        }

        public string GetRewardType()
        {
            if (mRewardItem == IntPtr.Zero)
            {
                return mRewardType;
            }

            return Externs.TXADGetRewardItemType(mRewardItem);
        }

        public int GetAmount()
        {
            if (mRewardItem == IntPtr.Zero)
            {
                return mAmount;
            }

            return Externs.TXADGetRewardItemAmount(mRewardItem);
        }
    }
}
