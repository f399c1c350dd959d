namespace Spitfire
{
    /// <summary>
    /// The login's answer: the player's account and the session that later requests carry.
    /// </summary>
    public class SessionUser : User
    {
        public string session { get; set; }
    }
}
