// Stand-in for the Diffusion native-sharing plug-in: a component with nothing called on it.
using UnityEngine;

public class Diffusion : MonoBehaviour
{
}
