using TorroVel;

namespace Spitfire
{
    [API ("game/user/login",
        description = "Logs the device's player in, creating the account on first use; answers the account and a new session.")]
    public class RequestLogin : Request<SessionUser>
    {
        /// <summary>
        /// Identifies the device, so a player not yet given an id (userId 0) gets the same account again.
        /// </summary>
        public string deviceId { get; set; }
    }
}
