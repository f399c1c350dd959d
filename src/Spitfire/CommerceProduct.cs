using System.Collections.Generic;

namespace Spitfire
{
    /// <summary>
    /// A product of the server's catalogue, known by name, with a price in each currency it can be bought in.
    /// </summary>
    public class CommerceProduct
    {
        public string name { get; set; }
        public List<CommercePrice> prices { get; set; }
    }
}
