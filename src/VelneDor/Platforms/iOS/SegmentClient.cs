using System;
using VelneDor.Common;

namespace VelneDor.Platforms.iOS
{
    /// <summary>
    /// Reads segment fields from a native segment pointer that is stored as given and never
    /// released here.
    /// </summary>
    public class SegmentClient : ISegmentClient
    {
        private IntPtr mSegment;

        /// <summary>
        /// The pointer is not checked; a zero pointer is passed straight to each native getter.
        /// </summary>
        public SegmentClient(IntPtr segment)
        {
            mSegment = segment;
        }

        /// <summary>
        /// Gets the id of the segment.
        /// </summary>
        public string GetId()
        {
            return Externs.TXADGetSegmentId(mSegment);
        }

        /// <summary>
        /// Gets the priority of the segment.
        /// </summary>
        public int GetPriority()
        {
            return Externs.TXADGetSegmentPriority(mSegment);
        }

        /// <summary>
        /// Gets the channel of the segment.
        /// </summary>
        public string GetChannel()
        {
            return Externs.TXADGetSegmentChannel(mSegment);
        }

        /// <summary>
        /// Gets the condition of the segment.
        /// </summary>
        public string GetCondition()
        {
            return Externs.TXADGetSegmentCondition(mSegment);
        }
    }
}
