// Stand-in for the VelneDor SDK's Segment (VelneDor.Api): the audience segment given to the SDK.
// The game sets no channel, so the channel stays null.
namespace VelneDor.Api
{
    public class Segment
    {
        private readonly string mChannel = null;

        public string GetChannel()
        {
            return mChannel;
        }
    }
}
