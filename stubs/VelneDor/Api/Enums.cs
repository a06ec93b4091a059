// Stand-in for the VelneDor SDK's enums (VelneDor.Api) that the game and the iOS layer name. The
// iOS layer casts them to and from int; only the members the project's code names are declared.
namespace VelneDor.Api
{
    public enum AdPosition
    {
        Bottom
    }

    public enum BannerAdSize
    {
        BANNER_320_50,
        BANNER_300_250,
        BANNER_320_100,
        BANNER_468_60,
        BANNER_728_90
    }

    public enum BannerAdPosition
    {
    }

    public enum AdType
    {
    }

    public enum Network
    {
    }

    public enum DownloadNetwork
    {
    }

    public enum SplashOrientation
    {
    }
}
