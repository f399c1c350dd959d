/*
 * Controls input to every collider beneath this object during tutorials from both
 * MenuTutorialRunner and BoardTutorialRunner. A tutorial start disables all of them, a highlight
 * start re-enables only the collider whose tk2dUIItem matches the highlighted element, a highlight
 * end disables it again and tutorial completion re-enables everything. All enabling and disabling
 * goes through InputLayerInterface. The ForceLockUI and ForceUnlockUI actions of
 * MenuTutorialRunner also call LockAll and UnlockAll directly.
 */
using UnityEngine;
using System.Collections;
using ZalviZo;

public class TutorialUILockController : MonoBehaviour
{
    [SerializeField] bool m_debug = false;

    private bool m_isAllLocked = false;

    /// <summary>
    /// Name of the element kept unlocked; cleared when its highlight completes.
    /// </summary>
    private string m_uiHighlighedElement = null;
	
    // Use this for initialization
	void Start ()
    {
        // Both runner singletons must exist by the time Start runs.
        MenuTutorialRunner.Instance.OnTutorialStart += HandleTutorialStart;
        MenuTutorialRunner.Instance.OnHighlightElementStart += HandleHighlightUIStart;
        MenuTutorialRunner.Instance.OnHighlightElementComplete += HandleHighlightUIComplete;
        MenuTutorialRunner.Instance.OnTutorialComplete += HandleTutorialComplete;

        BoardTutorialRunner.Instance.OnTutorialStart += HandleTutorialStart;
        BoardTutorialRunner.Instance.OnHighlightElementStart += HandleHighlightUIStart;
        BoardTutorialRunner.Instance.OnHighlightElementComplete += HandleHighlightUIComplete;
        BoardTutorialRunner.Instance.OnTutorialComplete += HandleTutorialComplete;
    }

    

	void HandleTutorialStart()
    {
        LockAll();
    }

    void HandleHighlightUIStart(string elementName)
    {
        // On an inactive object the coroutine could not start, so the name is not stored either.
        if(gameObject.activeInHierarchy)
        {
            m_uiHighlighedElement = elementName;
            StartCoroutine(KeepUIElementHighlighted(m_uiHighlighedElement));
        }
    }

    /// <summary>
    /// Looks the element up again every frame by the stored field, not by its parameter; when the
    /// registry returns a different instance, the old one is locked and the new one unlocked. It
    /// loops until a StopAllCoroutines call ends it.
    /// </summary>
    IEnumerator KeepUIElementHighlighted(string elementName)
    {
        HighlightableHudElement previous = null;
        while (true)
        {
            HighlightableHudElement element = HighlightableUI.Instance.GetElement(m_uiHighlighedElement);
            if (element != null)
            {
                if (element != previous)
                {
                    if(previous != null)
                    {
                        LockElement(previous);
                    }
                    previous = element;
                    UnlockElement(element);
                }
            }
            yield return null;
        }
    }

    void HandleHighlightUIComplete()
    {
        // Ends the keep-highlighted loop first, so it cannot unlock the element again on the next
        // frame.
        StopAllCoroutines();
        if(!string.IsNullOrEmpty(m_uiHighlighedElement))
        {
            HighlightableHudElement element = HighlightableUI.Instance.GetElement(m_uiHighlighedElement);
            m_uiHighlighedElement = null;
            if(element != null)
            {
                LockElement(element);
            }
        }
    }
    void HandleTutorialComplete()
    {
        UnlockAll();
    }

    public void LockAll()
    {
		m_isAllLocked = true;
		
		// The true argument includes inactive children, so colliders that are inactive now are
		// disabled as well.
		Collider[] cols = GetComponentsInChildren<Collider>(true);
		foreach(Collider c in cols)
		{
            InputLayerInterface.Instance.DisableCollider(c, m_debug);
		}
    }

    void UnlockElement(HighlightableHudElement element)
    {
		Collider[] cols = GetComponentsInChildren<Collider>(true);
		foreach(Collider c in cols)
		{
			// Matches by comparing the collider's tk2dUIItem with the element's; a collider with
			// no tk2dUIItem never matches.
			if(element != null && element.GetUIItem() != null && c.GetComponent<tk2dUIItem>() == element.GetUIItem())
			{
                InputLayerInterface.Instance.EnableCollider(c, m_debug);
			}
		}
    }

    void LockElement(HighlightableHudElement element)
    {
		Collider[] cols = GetComponentsInChildren<Collider>(true);
		foreach(Collider c in cols)
		{
			if(element != null && element.GetUIItem() != null && c.GetComponent<tk2dUIItem>() == element.GetUIItem())
			{
                InputLayerInterface.Instance.DisableCollider(c, m_debug);
            }
		}
    }

    public void UnlockAll()
    {
		// Enables every collider beneath, whatever its state was before the tutorial.
		m_isAllLocked = false;
		
		Collider[] cols = GetComponentsInChildren<Collider>(true);
		foreach(Collider c in cols)
		{
            InputLayerInterface.Instance.EnableCollider(c, m_debug);
		}
	}

    private void OnDestroy()
    {
        // The null checks let either runner be destroyed before this component.
        if (MenuTutorialRunner.Instance != null)
        {
            MenuTutorialRunner.Instance.OnTutorialStart -= HandleTutorialStart;
            MenuTutorialRunner.Instance.OnHighlightElementStart -= HandleHighlightUIStart;
            MenuTutorialRunner.Instance.OnHighlightElementComplete -= HandleHighlightUIComplete;
            MenuTutorialRunner.Instance.OnTutorialComplete -= HandleTutorialComplete;
        }

        if (BoardTutorialRunner.Instance != null)
        {
            BoardTutorialRunner.Instance.OnTutorialStart -= HandleTutorialStart;
            BoardTutorialRunner.Instance.OnHighlightElementStart -= HandleHighlightUIStart;
            BoardTutorialRunner.Instance.OnHighlightElementComplete -= HandleHighlightUIComplete;
            BoardTutorialRunner.Instance.OnTutorialComplete -= HandleTutorialComplete;
        }
    }
}
