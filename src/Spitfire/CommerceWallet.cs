using TorroVel;

namespace Spitfire
{
    /// <summary>
    /// The player's balance in one currency, as the server answers it to RequestGetBalance.
    /// </summary>
    public class CommerceWallet : Response
    {
        public long amount { get; set; }
        public int currency { get; set; }
    }
}
