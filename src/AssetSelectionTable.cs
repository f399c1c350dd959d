using System;
using UnityEngine;

/// <summary>
/// A data asset listing the prefabs a part of the game uses, so that they can be made ready (for
/// example pooled for the board) before they are needed.
/// </summary>
public class AssetSelectionTable : ScriptableObject
{
	[Serializable]
	public class PrefabBinding
	{
		public PrefabReference m_prefabREF;
	}

	public PrefabBinding[] m_prefabBindings;
}
