/*
 * Declares an empty singleton with nothing beyond what Singleton provides.
 */
using UnityEngine;

namespace ZalviZo
{
    public class GooglePlayServicesManager : Singleton<GooglePlayServicesManager>
    {

    }

}
