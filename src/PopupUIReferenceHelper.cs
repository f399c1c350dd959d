using UnityEngine;

/// <summary>
/// Scene-wide access to the moves counter object, which popups use as the target for effects.
/// </summary>
public class PopupUIReferenceHelper : ZalviZo.Singleton<PopupUIReferenceHelper> {

    [SerializeField]
    private GameObject m_movesCounter = null;

	public GameObject GetMovesCounter()
	{
		return m_movesCounter;
	}
}
