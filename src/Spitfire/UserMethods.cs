using System;
using TorroVel;
using UnityEngine;

namespace Spitfire
{
    /// <summary>
    /// Methods class supporting the player's account: keeps the player in storage and logs in.
    /// </summary>
    public class UserMethods : Methods
    {
        public const string PlayerStoreKey = "player";

        /// <summary>
        /// Makes sure a player is stored (on first run one with no id yet, userId 0), keeps it up to date
        /// from each login, and queues the login. Runs before SpitfireGameObject reads the stored player.
        /// </summary>
        public static void Init()
        {
            if ( Persistence.Get<User>( PlayerStoreKey ) == null )
            {
                Persistence.Put( PlayerStoreKey, new User() );
            }

            QueueExecutor.ListenToRequests( OnLogin, typeof( RequestLogin ) );
            QueueExecutor.QueueRequest( new RequestLogin() { deviceId = SystemInfo.deviceUniqueIdentifier } );
        }

        private static void OnLogin( Type request, Response response )
        {
            // Only the account is kept; the session lives in the queue for this run.
            SessionUser sessionUser = (SessionUser)response;
            Persistence.Put( PlayerStoreKey, new User() { userId = sessionUser.userId } );
        }
    }
}
