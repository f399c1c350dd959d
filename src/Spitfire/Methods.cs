/*
 * Gives subclasses static access to the persistence store and request queue owned by the
 * SpitfireGameObject singleton.
 */
using TorroVel;

namespace Spitfire
{
    public class Methods
    {
        protected static IPersistence Persistence { get { return SpitfireGameObject.Instance.Persistence; } }
        protected static QueueExecutor QueueExecutor { get { return SpitfireGameObject.Instance.QueueExecutor; } }
    }
}
