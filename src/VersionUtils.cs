/*
 * Builds a major.minor version string with the minor padded to three digits, so 2 and 5 give
 * 2.005, and parses that string culture-invariantly into a float.
 */
using System.Globalization;
using UnityEngine;

public static class VersionUtils
{
	public static string GetVersionString(int versionNumberMajor, int versionNumberMinor)
	{
		return string.Format("{0}.{1:000}", versionNumberMajor, versionNumberMinor);
	}
	
	public static float GetVersionFloatingPointNumber(int versionNumberMajor, int versionNumberMinor)
	{
		float test = 0f;
		float.TryParse(GetVersionString(versionNumberMajor, versionNumberMinor), NumberStyles.Float, CultureInfo.InvariantCulture, out test);
				
		return test;
	}
}
