// Stand-in for the VelneDor SDK's LineItemFilter (VelneDor.Api): decides which line items may
// fill an ad. The game sets none.
namespace VelneDor.Api
{
    public interface LineItemFilter
    {
        bool Accept(LineItem lineItem);
    }
}
