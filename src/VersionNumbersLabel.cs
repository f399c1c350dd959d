using ZalviZo;
using UnityEngine;

public class VersionNumbersLabel : MonoBehaviour 
{
	[SerializeField] private tk2dTextMesh m_textMesh;
	
	private void OnEnable()
	{
		// Leaves the label's existing text when no version number singleton exists.
		if (Singleton<VersionNumber>.Instance != null)
		{
			// No point localising this as its always going to be in English because its the internal version string
			m_textMesh.text = string.Format("{0}", Singleton<VersionNumber>.Instance.GetVersionString());
		}
	}
}
