using UnityEngine;

namespace ZalviZo
{
	/// <summary>
	/// Base of the game's manager components: one instance lives in the scene and is reached through Instance.
	/// Instance is found in the loaded scenes on first use (also on a hidden object, such as a screen not shown yet) and kept
	/// until it is destroyed; it is null while none is loaded.
	/// </summary>
	public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T s_instance;

		public static T Instance
		{
			get
			{
				if (s_instance == null)
				{
					s_instance = FindObjectOfType<T>(true);
				}
				return s_instance;
			}
		}
	}
}
