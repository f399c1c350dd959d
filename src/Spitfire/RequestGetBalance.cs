/*
 * Asks the server for one currency's balance, answered as a CommerceWallet.
 */
using TorroVel;

namespace Spitfire
{
    /// <summary>
    /// Not persisted, so a failed request is not stored or resent after login.
    /// </summary>
    [API ("game/commerce/balance",
        description = "Returns the player's wallet in the given currency.")]
    public class RequestGetBalance : Request<CommerceWallet>
    {
        /// <summary>
        /// Currency id, e.g. CommerceMethods.CoinsCurrencyID.
        /// </summary>
        public string currency { get; set; }
    }
}
