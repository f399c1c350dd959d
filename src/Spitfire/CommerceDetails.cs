using System.Collections.Generic;
using TorroVel;

namespace Spitfire
{
    /// <summary>
    /// The server's product catalogue, kept in storage as the last one received.
    /// </summary>
    public class CommerceDetails : Response
    {
        public List<CommerceProduct> products { get; set; }
    }
}
