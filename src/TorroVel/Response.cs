namespace TorroVel
{
    /// <summary>
    /// Base of everything the server answers. A request declares its answer type as Request&lt;T&gt;, and
    /// listeners (QueueExecutor.ListenToRequests) receive the answer as a Response and cast it to that type.
    /// Requests whose answer carries nothing, e.g. event registrations, answer a plain Response.
    /// </summary>
    public class Response
    {
    }
}
