/*
 * Asks the server for the client settings, answered as Settings.
 */
using TorroVel;

namespace Spitfire
{
    [API ("game/common/settings",
        description = "Returns the client settings: properties and banner campaigns.")]
    public class RequestSettings : Request<Settings>
    {
    }
}
