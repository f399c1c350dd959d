/*
 * Shows the postcard button only while a postcard is available that has not been seen yet. It
 * re-checks on enable and whenever a share-postcard game event arrives.
 */
using UnityEngine;
using ZalviZo;

public class FunnyPictureToaster : MonoBehaviour {

	[SerializeField]
	private GameObject m_buttonGameObject;
	private bool m_buttonActive = false;

	// event functions

	void Start(){
		Singleton<GameEvents>.Instance.OnGameEvent += HandleGameEvent;
	}

	private void HandleGameEvent(GameEventType gameEvent)
	{
		if(gameEvent == GameEventType.OnSharePostcard)
		{
			Refresh();
		}
	}

	void OnEnable() {
		Refresh();
	}

	// functions

	private void Refresh() {
		bool funnyPictureAvailable = false;

		if(Singleton<FunnyPictureManager>.Instance != null)
		{
			// If the manager singleton is missing, this stays false and the button is hidden.
			funnyPictureAvailable = (Singleton<FunnyPictureManager>.Instance.GetIsPostcardAvailable() && !Singleton<FunnyPictureManager>.Instance.GetHasSeenCurrentPostcard());
		}

		DebugLog.Log("funnyPictureAvailable == "+funnyPictureAvailable);
	
		// Hiding is applied on every refresh. Showing is applied only on the change from hidden to
		// shown, which m_buttonActive tracks, so a button that is already shown is not activated
		// again.
		if(! funnyPictureAvailable) {
			m_buttonActive = false;
			m_buttonGameObject.CustomActivate(false);
		}
		else if(!m_buttonActive) {
			m_buttonGameObject.CustomActivate(true);
			m_buttonActive = true;
		}
	}

	void OnDestroy() {
		if(Singleton<GameEvents>.Instance != null) {
			Singleton<GameEvents>.Instance.OnGameEvent -= HandleGameEvent;
		}
	}
}
