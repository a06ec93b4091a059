// Stand-in for the VelneDor SDK's NativeAdLayout (VelneDor.Api): the layout a native ad is drawn
// with, named by its layout file. The game sets no interactive areas, so it has none.
namespace VelneDor.Api
{
    public class NativeAdLayout
    {
        private readonly string mLayout;

        public NativeAdLayout(string layout)
        {
            mLayout = layout;
        }

        public string GetLayout()
        {
            return mLayout;
        }

        public IInteractiveArea GetInteractiveArea()
        {
            return null;
        }
    }

    /// <summary>
    /// The parts of a native ad layout that respond to taps, as Utils reads them.
    /// </summary>
    public interface IInteractiveArea
    {
        bool HasTitle();
        bool HasSubTitle();
        bool HasBody();
        bool HasAdvertiser();
        bool HasCallToAction();
        bool HasIconLayout();
        bool HasMediaViewLayout();
        bool HasAdChoicesLayout();
        bool HasRatingView();
        bool HasRatingTextView();
        bool HasPrice();
        bool HasStore();
        bool HasRootLayout();
    }
}
