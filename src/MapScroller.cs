/*
 * Scrolls the map by moving m_movementNode along z between a near extent and a far extent.
 * Pressing and releasing the UI item starts and ends a drag. The drag calculator reports the total
 * drag in y, Update hands a smoothed share of it to ScrollBy each frame, and after release the
 * last move keeps going while it decays. ScrollTo runs a coroutine that brings a target object to
 * the focal point and blocks dragging while it runs; ScrollToInstant jumps there at once. Popups
 * and the Lock count also block dragging. Every frame, the node's position between the extents
 * sets the time of the scroll animations.
 */
using UnityEngine;
using System.Collections;
using ZalviZo;

public class MapScroller : MonoBehaviour 
{
	[SerializeField]
	DragCalculator m_dragCalc;

	[SerializeField]
	Transform m_movementNode;

	[SerializeField]
	tk2dUIItem m_uiItem;

	[SerializeField]
	AnimationCurve m_autoScrollSmoothCurve;

    [SerializeField]
    Transform m_focalPoint;
    [SerializeField]
    GameObject m_extentsNear;
    [SerializeField]
    GameObject m_extentsFar;
    [SerializeField]
    GameObject m_extentsFarShort;
    [SerializeField]
    GameObject m_extentsNearShort;
    [SerializeField]
    float m_dampingDistance;

	[SerializeField]
	Animation[] m_scrollAnimations;

	/// <summary>
	/// Converts the drag amount into z units per second in ScrollBy.
	/// </summary>
	float m_speedRatio = 5f;
	float m_extentsDistance = 0;

	/// <summary>
	/// Starts at 0.5; Start moves it halfway to 1, to 0.75.
	/// </summary>
	float m_smoothing = 0.5f;

	/// <summary>
	/// Running y total of the drag reported since StartDrag.
	/// </summary>
	float m_totalMovement = 0f;
	/// <summary>
	/// The move applied in the last frame; after release it acts as momentum.
	/// </summary>
	float m_lastMovement = 0f;
	/// <summary>
	/// The part of m_totalMovement already handed to ScrollBy.
	/// </summary>
	float m_completedMovement = 0f;

	bool m_isDragging = false;
	bool m_isScrollRunning;
	bool m_isPopUpShowing;

	/// <summary>
	/// Nesting count: each Lock needs one matching Unlock, and the UI camera comes back only when
	/// the count returns to zero.
	/// </summary>
	int m_locks = 0;

	[SerializeField]
	float m_dampingSpeed = 5f;

    GameObject m_currentExtentsFar;
    GameObject m_currentExtentsNear;

	void Start()
	{
		// 0.5 + (1 - 0.5) * 0.5 = 0.75, so each frame applies 75% of the drag not yet used.
		m_smoothing += (1f - m_smoothing) * 0.5f;

		m_dragCalc.OnDrag += HandleOnDrag;
		m_uiItem.OnDown += StartDrag;
		m_uiItem.OnRelease += EndDrag;
		if(UIPopupManager.Instance != null)
		{
			UIPopupManager.Instance.PopupWasShown += HandlePopupWasShown;
			UIPopupManager.Instance.PopupWasDismissed += HandlePopupWasDismissed;
		}

		foreach(var a in m_scrollAnimations)
		{
			a.playAutomatically = false;
			a.Stop();
		}

        // If SetIsShortArea already ran before Start, its choice is kept; otherwise the normal
        // extents are used.
        if(m_currentExtentsFar == null)
        {
            m_currentExtentsFar = m_extentsFar;
        }

        if(m_currentExtentsNear == null)
        {
            m_currentExtentsNear = m_extentsNear;
        }
		
		// The full scroll range in z; Update divides by it to turn position into animation time.
		m_extentsDistance = Mathf.Abs(m_currentExtentsNear.transform.position.z - m_currentExtentsFar.transform.position.z);
	}

    /// <summary>
    /// Uses the short extents where they are assigned, falling back to the normal extent for each
    /// side separately, then recomputes the range.
    /// </summary>
    public void SetIsShortArea()
    {
        m_currentExtentsFar = m_extentsFar;
        m_currentExtentsNear = m_extentsNear;

        if(m_extentsFarShort != null)
        {
            m_currentExtentsFar = m_extentsFarShort;
        }

        if(m_extentsNearShort != null)
        {
            m_currentExtentsNear = m_extentsNearShort;
        }

        m_extentsDistance = Mathf.Abs(m_currentExtentsNear.transform.position.z - m_currentExtentsFar.transform.position.z);
    }

	void OnDestroy()
	{
		if(UIPopupManager.Instance != null)
		{
			UIPopupManager.Instance.PopupWasShown -= HandlePopupWasShown;
			UIPopupManager.Instance.PopupWasDismissed -= HandlePopupWasDismissed;
		}
	}

	public void Lock()
	{
		// Turns off the tk2dUICamera for this object's layer, if there is one, for as long as any
		// lock is held.
		tk2dCamera cam = tk2dCamera.CameraForLayer(gameObject.layer);
		if(cam != null)
		{
			cam.GetComponent<tk2dUICamera>().enabled = false;
		}
		++m_locks;
	}
	
	public void Unlock()
	{
		// The camera comes back only when the last outstanding lock is released.
		--m_locks;
		if(m_locks == 0)
		{
			tk2dCamera cam = tk2dCamera.CameraForLayer(gameObject.layer);
			if(cam != null)
			{
				cam.GetComponent<tk2dUICamera>().enabled = true;
			}
		}
	}

	void HandlePopupWasDismissed (UIPopUp popup)
	{
		m_isPopUpShowing = false;
	}

	void HandlePopupWasShown (UIPopUp popup)
	{
		// Ends any drag in progress before setting the flag, because EndDrag does nothing once a
		// popup is showing.
		EndDrag();
		m_isPopUpShowing = true;
	}

	public void StartDrag()
	{
		StartDrag(m_uiItem);
	}

	public void StartDrag(tk2dUIItem uiItem)
	{
		// Drags cannot start during an automatic scroll, while a popup shows or under a lock;
		// resetting the three movement values clears momentum left from any earlier drag.
		if(!m_isScrollRunning && !m_isPopUpShowing && m_locks == 0)
		{
			m_isDragging = true;
			m_completedMovement = 0f;
			m_lastMovement = 0f;
			m_totalMovement = 0f;
			m_dragCalc.StartDrag(uiItem);
		}
	}

	public void EndDrag()
	{
		// Under the same blocking conditions EndDrag does nothing, so m_isDragging keeps its
		// value.
		if(!m_isScrollRunning && !m_isPopUpShowing && m_locks == 0)
		{
			m_isDragging = false;
			m_dragCalc.EndDrag();
		}
	}

    void ScrollBy(float yAmt)
    {
        Vector3 pos = m_movementNode.position;

        float dampingFactor = 0f;

        // check if near the extents. Damping only occurs if we're scrolling out of bounds.
        if(m_currentExtentsFar != null && m_currentExtentsNear != null)
        {
            // Damping starts only within m_dampingDistance of an extent, and only for moves toward
            // it. Example: far extent at z 100, damping distance 10, node at 95 moving positive
            // gives 1 - |95 - 100| / 10 = 0.5, halving the move; at 100 the factor is 1 and
            // movement toward it stops.
            if(pos.z > m_currentExtentsFar.transform.position.z - m_dampingDistance)
            {
                // moving towards the far extent
                if(yAmt > 0f)
                {
        			dampingFactor = Mathf.Clamp01(1f - Mathf.Abs((pos.z - m_currentExtentsFar.transform.position.z)/m_dampingDistance));
                }
            }
            else if(pos.z < m_currentExtentsNear.transform.position.z + m_dampingDistance)
            {
                // moving towards the near extent
                if(yAmt < 0f)
                {
        			dampingFactor = Mathf.Clamp01(1f - Mathf.Abs((pos.z - m_currentExtentsNear.transform.position.z)/m_dampingDistance));
                }
            }
        }

        if(m_currentExtentsFar != null && m_currentExtentsNear != null)
        {
            // Positive yAmt raises z toward the far extent; the result is then clamped hard to
            // both extents.
            pos.z += yAmt * (1f - dampingFactor)*m_speedRatio*Time.deltaTime;

            if(pos.z > m_currentExtentsFar.transform.position.z)
            {
                pos.z = m_currentExtentsFar.transform.position.z;
            }
            if(pos.z < m_currentExtentsNear.transform.position.z)
            {
                pos.z = m_currentExtentsNear.transform.position.z;
            }
        }

    	m_movementNode.position = pos;
    }
	
	void HandleOnDrag(Vector2 obj)
	{
		// Stored as a running total; Update uses it cumulatively, against m_completedMovement.
		m_totalMovement = obj.y;
	}

	void OnDisable()
	{
		// Deactivating the object stops ScrollToCo before it can reset the flag, so it is cleared
		// here; otherwise drags would stay blocked.
		m_isScrollRunning = false;
	}

	public void ScrollTo(GameObject target, float duration, System.Action onComplete = null)
	{
		// Coroutines cannot start on an inactive object, so in that case neither the scroll nor
		// onComplete happens.
		if(gameObject.activeInHierarchy)
		{
			StartCoroutine(ScrollToCo(target, duration, onComplete));	
		}
	}

	public void ScrollToInstant(GameObject target)
	{
		// Moves the node by minus the target's z offset from the focal point, then clamps to the
		// extents, which can leave the target short of the focal point. This needs the current
		// extents that Start or SetIsShortArea sets.
		float targetZ = target.transform.position.z;
		float delta = targetZ - m_focalPoint.transform.position.z;
		
		Vector3 pos = m_movementNode.position;
		pos.z = pos.z - delta;

        if(pos.z > m_currentExtentsFar.transform.position.z)
        {
            DebugLog.Log("Hit extents...");
            pos.z = m_currentExtentsFar.transform.position.z;
        }

        if(pos.z < m_currentExtentsNear.transform.position.z)
        {
            DebugLog.Log("Hit extents...");
            pos.z = m_currentExtentsNear.transform.position.z;
        }

    		m_movementNode.position = pos;
	}

	public float GetScroll()
	{
		return(m_movementNode.position.z);
	}

	IEnumerator ScrollToCo(GameObject target, float duration, System.Action onComplete)
	{
		m_isScrollRunning = true;

		float startDelta = target.transform.position.z - m_focalPoint.transform.position.z;
		
		// The target is already on the focal point, so onComplete is invoked at once.
		if(startDelta == 0f)
		{
			m_isScrollRunning = false;
			if(onComplete != null)
			{
				onComplete();
			}
			yield break;
		}

		// Speed cap: the starting distance over the duration, e.g. 20 units in 2 seconds caps the
		// speed at 10 units per second.
		float maxSpeed = Mathf.Abs((startDelta)/(duration));
		DebugLog.Log ("StartDelta: " + startDelta + " duration " + duration);

		float currentMaxSpeed = 0f;
		while(true)
		{
			float targetZ = target.transform.position.z;
            
			float delta = targetZ - m_focalPoint.transform.position.z;
            
			Vector3 pos = m_movementNode.position;

			// The allowed speed ramps up by the remaining distance each second until it reaches
			// the cap, which gives an eased start.
			currentMaxSpeed += Mathf.Abs(delta) * Time.deltaTime;

			if(currentMaxSpeed > maxSpeed)
			{
				currentMaxSpeed = maxSpeed;
			}

			// Each step moves toward the target by the smallest of three amounts: the remaining
			// distance, the ramped speed per second, or three times the remaining distance per
			// second. This eases out near the end and never overshoots in one frame.
			pos.z = pos.z - Mathf.Sign(delta) * Mathf.Min(Mathf.Abs(delta), Mathf.Min(currentMaxSpeed, Mathf.Abs(delta * 3f)) * Time.deltaTime);
		
			m_movementNode.position = pos;

            if(m_currentExtentsFar != null && m_currentExtentsNear != null)
            {

                // Passing an extent ends the scroll early; onComplete still runs after the loop.
                if(pos.z > m_currentExtentsFar.transform.position.z)
                {
                    pos.z = m_currentExtentsFar.transform.position.z;
                    DebugLog.Log("Bailing due to extents...");
                    break;
                }

                if(pos.z < m_currentExtentsNear.transform.position.z)
                {
                    pos.z = m_currentExtentsNear.transform.position.z;
                    DebugLog.Log("Bailing due to extents...");
                    break;
                }

            }

        	yield return null;

			// delta was measured before this frame's move, so the loop ends one frame after the
			// target comes within 0.1.
			if(Mathf.Abs(delta) < 0.1f)
			{
				break;
			}
		}

		m_isScrollRunning = false;

		if(onComplete != null)
		{
			onComplete();
		}
	}

	void Update()
	{
		// After release, the last move keeps scrolling and loses m_dampingSpeed of itself per
		// second until it falls below 0.1; at speed 5 and 60 fps that removes about 8% per frame.
		if(!m_isDragging && !m_isScrollRunning && Mathf.Abs(m_lastMovement) > 0.1f)
		{
			ScrollBy(m_lastMovement);
			m_lastMovement -= m_lastMovement * Time.deltaTime * m_dampingSpeed;
		}
		else if(!m_isScrollRunning && m_isDragging)
		{
			// Example with smoothing 0.75: 4 units of unused drag gives a move of 3, and a
			// previous move of 2 adds 0.5, so ScrollBy gets 3.5.
			float move = (m_totalMovement - m_completedMovement) * m_smoothing;

			ScrollBy(move + (m_lastMovement * (1f - m_smoothing)));
			m_completedMovement += move;
			m_lastMovement = move;
		}

        // The animation time is the node's distance from the far extent as a fraction of the full
        // range: 0 at the far extent and 1 at the near one.
        float delta = Mathf.Abs(m_movementNode.position.z - m_currentExtentsFar.transform.position.z);
		float animParam = Mathf.Clamp01(delta/m_extentsDistance);
	
		foreach(var a in m_scrollAnimations)
		{
			string name = a.clip.name;
			if(!a.IsPlaying(name))
			{
				a.Play(name);
			}
			// Speed 0 freezes each clip, so normalizedTime scrubs it instead of it playing.
			a[name].speed = 0f;
			a[name].normalizedTime = animParam;
		}
    }
}
