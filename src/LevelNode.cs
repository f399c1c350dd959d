/*
 * A map button for one level. SetUp builds the LevelReference, attaches a lock condition's
 * requirement view when the level set's map template has one at this index, and then shows the
 * state and the stars. The state comes from saved progress. An index equal to the progress is the
 * next level, or eligibility-locked if its condition fails. A lower index is unlocked, a higher
 * one is locked, and the unlock-all setting forces unlocked. With progress 5, node 5 is next, node
 * 3 unlocked and node 7 locked. SetUp must run before any display call, since they all read
 * m_levelReference.
 */
using ZalviZo;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// LevelNode is the component of the level button on the map.
/// </summary>
public class LevelNode : MonoBehaviour {
	private int m_score;
	private LevelReference m_levelReference;
	[SerializeField]
	private tk2dUIItem m_uiItem;
	[SerializeField]
	private GameObject[] m_stars;
	[SerializeField]
	private tk2dTextMesh m_numberText;
	[SerializeField]
	private GameObject m_levelLockedHiearchy;
	[SerializeField]
	private GameObject m_levelCompletedHierarchy;
	[SerializeField]
	private GameObject m_levelIsNextGameObject;
	[SerializeField]
	private GameObject m_levelIsNextEligibilityLockGameObject;

	[SerializeField]
	private GameObject m_friendDisplayPrefab;
	[SerializeField]
	private Transform m_friendDisplayTransform;

	[SerializeField]
	private Transform m_eligibilityNode;
	private GameObject m_eligibiltyRequirementDisplay;

	private FriendMapDisplay m_friendMapDisplay;

	private MapTemplateLockCondition m_eligiblity;

	private enum CurrentState {
		Locked,
		Unlocked,
		IsNextLevel,
		NextLevelEligibilityLocked
	}
	private CurrentState m_state;

	void Start () {
		// Paired with the unsubscribe in OnDestroy, so a destroyed node stops receiving clicks.
		m_uiItem.OnClick += EnterLevel;
	}

	public void SetUp( int levelIndex, string levelSet ) {
		m_levelReference = new LevelReference( levelSet, levelIndex );
		// The object name keeps the zero-based index, while the label is one-based: index 0 shows
		// "1".
		gameObject.name = levelIndex.ToString();
		m_numberText.text = (levelIndex + 1).ToString();
		// Must come before the state is computed, because DisplayLockedUnlockedOrCurrentState
		// reads m_eligiblity.
		SetUpEligibilityView();
		DisplayLockedUnlockedOrCurrentState( true );
		ShowStars( true );
	}

	private void SetUpEligibilityView() {
		MapTemplate template = AreaDataManager.Instance.GetAllAreaData( m_levelReference.GetLevelSet() ).GetMapTemplate();
		MapTemplateLockCondition eligibilityCondition = null;
		// If several conditions share this level index, the last one in the array wins.
		foreach( MapTemplateLockCondition condition in template.m_lockConditions ) {
			if( condition.m_atLevel == m_levelReference.GetIndex() )
				eligibilityCondition = condition;
		}
		// Without a matching condition, m_eligiblity and the requirement display both stay null
		// and the node can never reach the eligibility-locked state.
		if( eligibilityCondition != null ) {
			m_eligiblity = eligibilityCondition;
			m_eligibiltyRequirementDisplay = (GameObject)Instantiate( eligibilityCondition.m_visualPrefab );
			m_eligibiltyRequirementDisplay.transform.parent = m_eligibilityNode;
			m_eligibiltyRequirementDisplay.transform.localPosition = Vector3.zero;
			m_eligibiltyRequirementDisplay.transform.localScale = Vector3.one;
			m_eligibiltyRequirementDisplay.GetComponent<LevelEligibilityNodeView>().SetUp( eligibilityCondition );
		}
	}

	void Update() {
		// Re-checked every frame while gated, because Passes can turn true as time passes. Once
		// the node leaves this state, polling stops.
		if( m_state == CurrentState.NextLevelEligibilityLocked ) {
			DisplayLockedUnlockedOrCurrentState( true );
		}
	}

	public void DisplayLockedUnlockedOrCurrentState( bool instant ) {
		if( SaveData.Instance.SettingsModel.UnlockAllLevels ) {
			m_state = CurrentState.Unlocked;
		}
		else {
			int maxLevelIndex = AreaDataManager.Instance.GetLevelProgressForLevelSet( m_levelReference.GetLevelSet() );
			if( maxLevelIndex == m_levelReference.GetIndex() ) {
				// The condition is tested against the session's current level set, not the set
				// stored in m_levelReference.
				if( m_eligiblity != null && !m_eligiblity.Passes( SessionData.Instance.GetCurrentAreaSessionData().GetCurrentLevelSet() ) )
					m_state = CurrentState.NextLevelEligibilityLocked;
				else
					m_state = CurrentState.IsNextLevel;
			}
			else if( maxLevelIndex > m_levelReference.GetIndex() ) {
				m_state = CurrentState.Unlocked;
			}
			else {
				m_state = CurrentState.Locked;
			}
		}

		// Exactly one of the four hierarchies ends up active. Instant mode toggles them directly,
		// and the other path goes through CustomActivate.
		if( instant ) {
			m_levelLockedHiearchy.SetActive( m_state == CurrentState.Locked );
			m_levelCompletedHierarchy.SetActive( m_state == CurrentState.Unlocked );
			m_levelIsNextGameObject.SetActive( m_state == CurrentState.IsNextLevel );
			m_levelIsNextEligibilityLockGameObject.SetActive( m_state == CurrentState.NextLevelEligibilityLocked );
		}
		else {
			m_levelLockedHiearchy.CustomActivate( m_state == CurrentState.Locked );
			m_levelCompletedHierarchy.CustomActivate( m_state == CurrentState.Unlocked );
			m_levelIsNextGameObject.CustomActivate( m_state == CurrentState.IsNextLevel );
			m_levelIsNextEligibilityLockGameObject.CustomActivate( m_state == CurrentState.NextLevelEligibilityLocked );
		}
	}

	private void EnterLevel() {
		DisplayLockedUnlockedOrCurrentState( true ); // In case the user was waiting to enter the level.
		if( m_state == CurrentState.NextLevelEligibilityLocked ) {
			// Reaching this state requires m_eligiblity to be set, and the requirement display is
			// created alongside it, so it exists here.
			m_eligibiltyRequirementDisplay.GetComponent<LevelEligibilityNodeView>().HandleOnClick();
		}
		else if( m_state != CurrentState.Locked && 
				 !UIPopupManager.Instance.IsCurrentlyShowingPopup && 
				 !GameFlowCoordinator.Instance.IsRoundRunning() && 
				 !SceneTransitionManager.Instance.IsShowing() ) {
			// Level selection is refused while a popup, a round or a scene transition is showing.
			GameFlowCoordinator.Instance.SelectLevel( m_levelReference, false );
		}
	}

	public void ShowStars( bool instant ) {
		PlayerProgressModel progress = SaveData.Instance.ProgressModel;
		int stars = progress.GetStarsForLevel( m_levelReference );

		// Star i is lit when i + 1 <= stars. With 2 earned and three star objects, the first two
		// show.
		for( int i = 0; i < m_stars.Length; ++i ) {
			if( instant )
				m_stars[i].SetActive( i + 1 <= stars );
			else
				m_stars[i].CustomActivate( i + 1 <= stars );
		}
	}

	/// <summary>
	/// Sets the visuals directly and leaves m_state unchanged. The intro sequence uses it as a
	/// starting look before animating to the real state.
	/// </summary>
	public void ForceDisplayLockedState() {
		m_levelLockedHiearchy.SetActive( true );
		m_levelCompletedHierarchy.SetActive( false );
		m_levelIsNextGameObject.SetActive( false );
		for( int i = 0; i < m_stars.Length; ++i ) {
			m_stars[ i ].SetActive( false );
		}
	}

	public void ClearFriends() {
		if( m_friendMapDisplay != null ) {
			Destroy( m_friendMapDisplay.gameObject );
			m_friendMapDisplay = null;
		}
	}

	public void DisplayFriends( List<PlayerStatusModel> friendStatusModels ) {
		// An empty list leaves any existing display as it is; removal goes through ClearFriends.
		if( friendStatusModels.Count > 0 ) {
			// The friend display is created on first use and reused afterwards.
			if( m_friendMapDisplay == null ) {
				GameObject friendDisplayGO = SpawningHelpers.InstantiateUnderWithPrefabTransforms( m_friendDisplayPrefab, m_friendDisplayTransform );
				m_friendMapDisplay = friendDisplayGO.GetComponent<FriendMapDisplay>();
			}
			m_friendMapDisplay.DisplayFriends( friendStatusModels );
		}
	}

	private void OnDestroy() {
		m_uiItem.OnClick -= EnterLevel;
	}

	public int GetLevelIndex() {
		return m_levelReference.GetIndex();
	}
}
