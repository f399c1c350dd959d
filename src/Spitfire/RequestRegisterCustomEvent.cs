/*
 * Describes a request to the game/common/registerCustomEvent endpoint that carries an event name
 * and returns a plain Response.
 */
using TorroVel;

namespace Spitfire
{
    [API ("game/common/registerCustomEvent",
        description = "Registers an custom event with the specified eventName, should be used with tracks.", persisted = true)]
    public class RequestRegisterCustomEvent : Request<Response>
    {
        public string eventName { get; set; }
    }
}
