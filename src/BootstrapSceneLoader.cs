/*
 * Singleton component exposing a static BootstrapHasBeenShown flag, initially false.
 */
using UnityEngine;
using LitJson;
using ZalviZo;

public class BootstrapSceneLoader : Singleton<BootstrapSceneLoader> 
{
    public static bool BootstrapHasBeenShown = false;

	void Awake()
	{
	}
}
