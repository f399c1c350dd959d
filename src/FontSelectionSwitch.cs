/*
 * Chooses a replacement tk2d font, and a scale for it, for the language identifier passed to
 * SetUp. Substitution entries are set up in the inspector. Whenever the asset catalogue reports
 * new data, each entry's replacement font is reloaded from the asset bundles by name.
 */
using System;
using UnityEngine;
using ZalviZo;

public class FontSelectionSwitch : Singleton<FontSelectionSwitch>
{
	[Serializable]
	// Used to change what font we use based on the language
	private class FontSubstitution
	{
		[SerializeField]
		public string m_languageIdentifier;
		[SerializeField]
		public tk2dFontData m_sourceFont;
		[SerializeField]
		public tk2dFontData m_replacementFont;
		/// <summary>
		/// This field is not serialized. It remembers the inspector-assigned font so that each
		/// reload looks up the bundle by the original name, not by whatever font was loaded last
		/// time.
		/// </summary>
		public tk2dFontData m_replacementFontOriginal;
		[SerializeField]
		public float m_replacementFontScale;
	}
	[SerializeField]
	private FontSubstitution[] m_fontSubstitution;
	private string m_fontSubLanguageIdentifier = null;

	private void  Start()
	{
		Singleton<AssetVersionCatalogue>.Instance.OnAnyNewData += OnNewData;
	}

	private void OnNewData()
	{
		foreach (FontSubstitution fontSub in m_fontSubstitution)
		{

			if (fontSub.m_replacementFontOriginal == null)
			{
				// This is only filled on the first reload, so later reloads keep using the first
				// font's name.
				fontSub.m_replacementFontOriginal = fontSub.m_replacementFont;
			}


			GameObject fontObj = (GameObject)Singleton<AssetVersionCatalogue>.Instance.LoadFromAssetBundles(fontSub.m_replacementFontOriginal.name);
			if(fontObj != null && fontObj.GetComponent<tk2dFontData>() != null)
			{
				fontSub.m_replacementFont =  fontObj.GetComponent<tk2dFontData>();
				
				if(fontSub.m_replacementFont != null && fontSub.m_replacementFont.material != null && fontSub.m_replacementFont.material.shader != null)
				{
					// The loaded material's shader is replaced with the shader of the same name
					// that Shader.Find returns.
					fontSub.m_replacementFont.material.shader = Shader.Find(fontSub.m_replacementFont.material.shader.name);
				}
			}
		}
	}

	public void SetUp(string languageIdentifier)
	{
		m_fontSubLanguageIdentifier = languageIdentifier;
	}

	public bool SwitchRequired()
	{
		// A null or empty identifier means no substitution is needed.
		return !String.IsNullOrEmpty(m_fontSubLanguageIdentifier);
	}
	
	// Ensures sprite text displays correct characters for the selected language
	public tk2dFontData GetFontFor(tk2dFontData inFont)
	{	
		if (Application.isPlaying)
		{
			tk2dFontData outFont = inFont;
			foreach (FontSubstitution fontSub in m_fontSubstitution)
			{
				// Every matching entry overwrites outFont, so the last match in the array wins.
				// With no match, the input font is returned unchanged.
				if (fontSub.m_sourceFont == inFont && (fontSub.m_languageIdentifier == m_fontSubLanguageIdentifier))
				{
					outFont = fontSub.m_replacementFont;
				}
			}

			return outFont;
		}

		// Outside play mode this returns null, not the input font.
		return null;
	}

	public Vector3 GetFontScaleFor(tk2dFontData inFont)
	{
		Vector3 outScale = Vector3.one;
		foreach (FontSubstitution fontSub in m_fontSubstitution) {
			if (fontSub.m_sourceFont == inFont && (fontSub.m_languageIdentifier == m_fontSubLanguageIdentifier)) {
				// The scale is uniform. For example, a scale of 0.8 gives (0.8, 0.8, 0.8), and a
				// configured 0 gives a zero vector.
				outScale = Vector3.one * fontSub.m_replacementFontScale;
			}
		}
		return outScale;
	}
}
