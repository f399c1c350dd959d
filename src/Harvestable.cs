/*
 * Base for every asset that can be collected on the board; each subclass names the texture it is
 * drawn with.
 */
using UnityEngine;

public abstract class Harvestable : ScriptableObject
{
	public abstract string GetTextureName();
}
