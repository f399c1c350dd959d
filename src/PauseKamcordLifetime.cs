/*
 * An empty MonoBehaviour with a do-nothing constructor and no fields.
 */
using UnityEngine;
using KamcordUnity;

public class PauseKamcordLifetime : MonoBehaviour
{

    public PauseKamcordLifetime()
    {
    }
}
