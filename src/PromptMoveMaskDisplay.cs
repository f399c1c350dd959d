/*
 * Shows a mask prefab over a board object while BoardTutorialRunner highlights it, and fades the
 * mask out when the highlight or the tutorial completes. The subscriptions follow the component's
 * enabled state. Only one mask exists at a time, because ShowMask and OnDisable destroy the
 * previous one first.
 */
using UnityEngine;
using System.Collections;

public class PromptMoveMaskDisplay : MonoBehaviour
{
    [SerializeField] Transform m_maskTransform = null;
    [SerializeField] float m_fadeTime = 0.0f;

    GameObject m_maskGameObject = null;
	
    private void OnEnable()
    {
        if(BoardTutorialRunner.Instance != null)
        {
            BoardTutorialRunner.Instance.OnHighlightBoardStart += ShowMask;
			BoardTutorialRunner.Instance.OnHighlightBoardComplete += HideMask;
			BoardTutorialRunner.Instance.OnTutorialComplete += HideMask;
        }
    }

    /// <summary>
    /// Assigns focusOn's world position as the mask holder's local position; focusOn must be
    /// non-null whenever a prefab is given.
    /// </summary>
    void ShowMask(GameObject maskPrefab, GameObject focusOn)
	{
		Clear();

        if (maskPrefab != null)
        {
            m_maskGameObject = ZalviZo.SpawningHelpers.InstantiateUnderWithPrefabTransforms(maskPrefab, m_maskTransform);
            m_maskTransform.localPosition = focusOn.transform.position;
            m_maskGameObject.CustomActivate(true,0.0f);
        }
	}

    void Clear()
	{
		// Cancels a pending fade so that it cannot later destroy a newly spawned mask.
		StopAllCoroutines();
		
		if( m_maskGameObject != null )
		{
			GameObject.Destroy( m_maskGameObject );
		}
	}
    void HideMask()
    {
		// StartCoroutine cannot start on an inactive object, so an inactive display skips the
		// fade.
		if(gameObject.activeInHierarchy)
		{
			StartCoroutine(FadeMaskOut() );
		}
    }
	
    IEnumerator FadeMaskOut()
    {
		if( m_maskGameObject != null )
		{
			m_maskGameObject.CustomActivate(false,0.0f);
			// Gives the deactivation half a second before the instance is destroyed.
			yield return new WaitForSeconds(0.5f);
			GameObject.Destroy( m_maskGameObject );
		}
        yield return null;
    }
	
    void OnDisable()
    {
		Clear();
		
        if(BoardTutorialRunner.Instance != null)
        {
            BoardTutorialRunner.Instance.OnHighlightBoardStart -= ShowMask;
            BoardTutorialRunner.Instance.OnHighlightBoardComplete -= HideMask;
            BoardTutorialRunner.Instance.OnTutorialComplete -= HideMask;
        }
    }
}
