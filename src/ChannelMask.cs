/*
 * Empty Unity PropertyAttribute carrying no data; it only marks the fields it is applied to.
 */
using UnityEngine;

public class ChannelMask : PropertyAttribute
{
	#region -- INITIALISATION

	public ChannelMask () {

	}

	#endregion
}
