/*
 * Unity component that deactivates its own GameObject when it first starts.
 */
using UnityEngine;

public class ShowViewButton : MonoBehaviour 
{
	[SerializeField] private tk2dUIItem m_uiItem = null;
	
	private void Start()	
	{
		gameObject.SetActive( false );
	}
	
	private void HandleOnClick() {}
}
