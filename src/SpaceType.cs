/*
 * Describes one kind of board space: whether it can be filled, its textures, and what it turns
 * into when cleared.
 */
using UnityEngine;

public class SpaceType : ScriptableObject
{
	[SerializeField]
	bool m_fillable;
	[SerializeField]
	string m_textureName;
	[SerializeField]
	Texture2D m_chequerTexture;
	[SerializeField]
	string m_chequerTextureName;
	[SerializeField]
	SpaceTypeReference m_changeToTypeOnDestroyREF;
	[SerializeField]
	bool m_countAsUncleared;
	[SerializeField]
	string m_changeTypeAudioEvent;
	[SerializeField]
    BoardEffects.EffectType m_effectOnClear;

	/// <summary>
	/// With a chequer texture, squares alternate: x 1, y 0 sums to odd and gets the base texture,
	/// while x 0, y 0 gets the chequer one.
	/// </summary>
	public string GetTextureName(int x, int y)
	{
		if (!string.IsNullOrEmpty(m_chequerTextureName))
		{
			if((y%2 + x%2) % 2 == 1)
			{
				return m_textureName;
			}
			return m_chequerTextureName;
		}
		return m_textureName;
	}

	public bool IsFillable()
	{
		return m_fillable;
	}

	public bool CountsAsUncleared()
	{
		return m_countAsUncleared;
	}

	public SpaceType ChangeToType()
	{
		return m_changeToTypeOnDestroyREF.Get();
	}

	public string GetChangeTypeAudioEvent()
	{
		return m_changeTypeAudioEvent;
	}

	public BoardEffects.EffectType GetEffectType()
	{
		return m_effectOnClear;
	}
}
