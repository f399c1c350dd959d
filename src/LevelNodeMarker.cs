/*
 * Declares no fields or methods; adding it to an object adds no behaviour.
 */
using UnityEngine;

public class LevelNodeMarker : MonoBehaviour 
{
}
