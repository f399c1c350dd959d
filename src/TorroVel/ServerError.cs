namespace TorroVel
{
    /// <summary>
    /// An error the server answered itself: the request reached it and was refused. ServerMessage is the
    /// server's own message, which Utils.IsServerError compares against known messages.
    /// </summary>
    public class ServerError : Error
    {
        public ServerError(string message, string serverMessage) : base(message)
        {
            ServerMessage = serverMessage;
        }

        public string ServerMessage { get; private set; }
    }
}
