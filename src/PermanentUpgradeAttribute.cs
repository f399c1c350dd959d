/*
 * Property attribute with no fields; it carries nothing beyond its type.
 */
using UnityEngine;

public class PermanentUpgradeAttribute : PropertyAttribute
{
	public PermanentUpgradeAttribute()
	{
	}
}
