using UnityEngine;

public class LoadingProgress : MonoBehaviour 
{
	[SerializeField]
	private LoadInToGame m_gameLoader;

	[SerializeField]
	private tk2dUIProgressBar m_bar;

	// Use this for initialization
	void Awake () 
	{
		m_bar.Value = 0.0f;
	}
	
	// Update is called once per frame
	void Update () 
	{
		float currentProgress = m_bar.Value;
		float diff = m_gameLoader.GetProgress() - currentProgress;
		// Each frame closes a fraction of the remaining gap, capped at the whole gap, e.g. about a
		// sixth at 60 fps.
		currentProgress += ( diff * Mathf.Min(Time.deltaTime * 10.0f, 1.0f ) );
		m_bar.Value = currentProgress;
	}
}
