// Stand-in for the VelneDor SDK's Segment (VelneDor.Api): the audience segment given to the SDK.
// The game gives an empty one, and nothing sets a channel.
namespace VelneDor.Api
{
    public class Segment
    {
        public string GetChannel()
        {
            return null;
        }
    }
}
