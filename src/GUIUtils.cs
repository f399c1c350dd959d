using UnityEngine;

public static class GUIUtils
{
	private static float m_developmentScreenWidth = 768.0f;
	
	/// <summary>
	/// adjust GUI matrix to be matching the screen size. Devices come in 
	/// different sizes so this will make our GUIs look the same 
	/// across devices
	/// </summary>
	public static Matrix4x4 GetGUIMatrixForScreenSize( float? originalScale )
	{
		// A null scale counts as 1.
		if( !originalScale.HasValue )
		{
			originalScale = 1.0f;
		}
		
		float screenWidth = (float)Screen.width;
		float screenHeight = (float)Screen.height;
		
		float scaleValue = originalScale.Value;
		// The scale is the shorter screen side divided by 768. For example, 1536x2048 at scale 1
		// gives 2.0, and 1024x768 gives 1.0.
		if( screenHeight > screenWidth )
		{
			scaleValue *= screenWidth / m_developmentScreenWidth;
		}
		else
		{
			scaleValue *= screenHeight / m_developmentScreenWidth;
		}
		
		Vector3 scaleMatrix = new Vector3( scaleValue, scaleValue, 1 );
		Matrix4x4 tmpMatrix = Matrix4x4.TRS( Vector3.zero, Quaternion.identity, scaleMatrix );
		return tmpMatrix;
	}
}
