/*
 * Runs once in Start, and only on screens wider than 768 pixels. It switches to the widest listed
 * resolution no wider than 768. If none qualifies, it uses 768 wide at the current aspect ratio.
 */
using UnityEngine;

public class SetResolution : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
		if( Screen.currentResolution.width > 768 )
		{
			DebugLog.Log("Switching resolution...");
			int bestResolutionIndex = -1;

			int i = 0;
			foreach (Resolution resolution in Screen.resolutions)
			{
				if( resolution.width <= 768 )
				{
					if( bestResolutionIndex == -1 ||
					   resolution.width > Screen.resolutions[bestResolutionIndex].width )
					{
						bestResolutionIndex = i;
					}
				}

				++i;
			}

			if( bestResolutionIndex != -1 )
			{
				DebugLog.Log("Switching resolution to ..." + bestResolutionIndex + " " + Screen.resolutions[bestResolutionIndex].width + "x" + Screen.resolutions[bestResolutionIndex].height);
				Screen.SetResolution(Screen.resolutions[bestResolutionIndex].width, Screen.resolutions[bestResolutionIndex].height, Screen.fullScreen);
			}
			else
			{
				// Height over width; for example, a current 2048x1536 gives 0.75 and a target of
				// 768x576.
				float aspect = (float)Screen.currentResolution.height / (float)Screen.currentResolution.width;
				DebugLog.Log("Switching resolution to ..." + 768 + "x" + (int)(aspect * 768.0f));
				Screen.SetResolution( 768, (int)(aspect * 768.0f), Screen.fullScreen );
			}
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
