/*
 * Asks the server for the product catalogue, answered as CommerceDetails.
 */
using TorroVel;

namespace Spitfire
{
    [API ("game/commerce/details",
        description = "Returns the product catalogue with each product's prices.")]
    public class RequestCommerceDetails : Request<CommerceDetails>
    {
    }
}
