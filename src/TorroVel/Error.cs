namespace TorroVel
{
    /// <summary>
    /// A failed request, handed to the request's callback in place of a response. A plain Error means the
    /// server gave no usable answer (no network, no reply, or a reply that could not be read); an answer
    /// the server itself refused is a ServerError.
    /// </summary>
    public class Error
    {
        public Error(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }
}
