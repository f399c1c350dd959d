using UnityEngine;
using ZalviZo;

/// <summary>
/// The app's own version, major.minor with the minor shown as three digits (2.318). Saved models
/// record it so later versions can tell which layout a file was written with; increase it when a
/// saved model changes.
/// </summary>
public class VersionNumber : Singleton<VersionNumber>
{
	[SerializeField]
	private int m_majorVersion = 2;

	[SerializeField]
	private int m_minorVersion = 318;

	public int GetMajorVersion()
	{
		return m_majorVersion;
	}

	public int GetMinorVersion()
	{
		return m_minorVersion;
	}

	/// <summary>
	/// For example "2.318".
	/// </summary>
	public string GetVersionString()
	{
		return VersionUtils.GetVersionString(m_majorVersion, m_minorVersion);
	}

	/// <summary>
	/// The version as one number for ordering, for example 2.318f.
	/// </summary>
	public float GetVersionFloatingPointNumber()
	{
		return VersionUtils.GetVersionFloatingPointNumber(m_majorVersion, m_minorVersion);
	}
}
