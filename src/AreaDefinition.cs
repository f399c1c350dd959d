/*
 * Serialized description of one map area: its level count, display name, and a primary map scene
 * with a fallback scene.
 */
using UnityEngine;
using System;

[System.Serializable]
public class AreaDefinition
{
	[SerializeField]
	private int m_numberOfLevels;

	[SerializeField]
	private String m_nameOfMapScene;


	[SerializeField]
	private String m_areaDisplayName;

	[SerializeField]
	private String m_nameOfMapSceneFallback;

	public int GetNumLevels()
	{
		return m_numberOfLevels;
	}

	/// <summary>
	/// Returns the fallback name whenever Unity reports the primary scene cannot be loaded; the
	/// fallback itself is not checked.
	/// </summary>
	public String GetSceneName()
	{
		return Application.CanStreamedLevelBeLoaded(m_nameOfMapScene) ? m_nameOfMapScene : m_nameOfMapSceneFallback;
		
	}

    public bool IsPrimaryMapAvaialable()
    {
        return Application.CanStreamedLevelBeLoaded(m_nameOfMapScene);
    }
    
    public string GetAreaName()
    {
        return m_areaDisplayName;
    }
}
