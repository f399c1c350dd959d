using TorroVel;

namespace Spitfire
{
    /// <summary>
    /// A player account on the server. The client keeps its own as "player" in storage (see UserMethods).
    /// </summary>
    public class User : Response
    {
        /// <summary>
        /// The server's id for the player; 0 until the first login gives one.
        /// </summary>
        public long userId { get; set; }
    }
}
