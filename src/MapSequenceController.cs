/*
 * Scene singleton that runs three map coroutines: the intro after a scene loads, the outro that
 * carries the avatar to another area's marker, and the level-complete reveal. Each one sets
 * m_isShowingSequence and locks the MapScroller, releasing both only at its final lines;
 * IsShowingSequence exposes the flag. The outro and level-complete sequences also disable every
 * input layer until they finish. All pauses are serialized seconds passed to WaitForSeconds.
 * Callers start these methods as coroutines.
 */
using ZalviZo;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MapSequenceController : Singleton<MapSequenceController> {
	[SerializeField]
	private MapScroller m_mapScroller;
	[SerializeField]
	private AreaMap m_areaMap;
	[SerializeField]
	private tk2dUICamera m_mapUICamera;

	[SerializeField]
	private GameObject m_portalActivator;
	[SerializeField]
	private GameObject m_owlActivator;
	[SerializeField]
	private GameObject m_darknessEffectActivator;
	[SerializeField]
	private GameObject m_owlPostIntroActivator;
	[SerializeField]
	private Transform m_playerStartTransform;

	/// <summary>
	/// Intro timings in seconds, in the order they are awaited.
	/// </summary>
	[SerializeField]
	private float m_introPreScrollPause;
	[SerializeField]
	private float m_introScrollDuration;
	[SerializeField]
	private float m_introPostScrollPause;
	[SerializeField]
	private float m_introPrePortalDelay;
	[SerializeField]
	private float m_introPostPortalOwlDelay;
	[SerializeField]
	private float m_introOwlDarknessDelay;
	[SerializeField]
	private float m_introOwlHideDelay;
	[SerializeField]
	private float m_introPortalHideDelay;
	[SerializeField]
	private float m_introPreShowPlayerPause;
	[SerializeField]
	private float m_introPrePlayerMovePause;
	[SerializeField]
	private float m_introPlayerMoveDuration;
	[SerializeField]
	private Holoville.HOTween.EaseType m_introPlayerMoveEasing = Holoville.HOTween.EaseType.EaseInOutQuad;

	/// <summary>
	/// Outro timings in seconds. A zero m_outroOwlHideDelay is replaced at run time.
	/// </summary>
	[SerializeField]
	private float m_outroPreShowStarsPause;
	[SerializeField]
	private float m_outroPostShowStarsPause;
	[SerializeField]
	private float m_outroOwlHideDelay;
	[SerializeField]
	private float m_outroPlayerMoveDuration;
	[SerializeField]
	private float m_outroScrollDuration;
	[SerializeField]
	private Holoville.HOTween.EaseType m_outroPlayerMoveEasing = Holoville.HOTween.EaseType.EaseInOutQuad;

	/// <summary>
	/// Level-complete timings in seconds.
	/// </summary>
	[SerializeField]
	private float m_levelCompletePreShowStarsPause;
	[SerializeField]
	private float m_levelCompletePreMapScrollPause;
	[SerializeField]
	private float m_levelCompletePreUnlockLevelPause;
	[SerializeField]
	private float m_levelCompletePrePlayerMovePause;
	[SerializeField]
	private float m_levelCompletePostSequencePause;
	[SerializeField]
	private float m_levelCompleteScrollDuration;
	[SerializeField]
	private float m_levelCompletePlayerMoveDuration;
	[SerializeField]
	private Holoville.HOTween.EaseType m_levelCompletePlayerMoveEasing = Holoville.HOTween.EaseType.EaseInOutQuad;

	[SerializeField]
	private tk2dSprite m_fadeInSprite;
	[SerializeField]
	private GameObject m_fadeCamera;
	/// <summary>
	/// Alpha drops by this much per second during the intro fade.
	/// </summary>
	[SerializeField]
	private float m_fadeRate;

	private bool m_isShowingSequence;

	public IEnumerator DoMapIntroSequence() {
		m_isShowingSequence = true;
		if( m_fadeCamera != null )
			m_fadeCamera.SetActive( true );
		m_mapScroller.Lock();
		// The start portal is enabled only in the first area, definition index 0.
		if( SessionData.Instance.GetCurrentAreaSessionData().GetAreaDefinitionIndex() == 0 )
			m_areaMap.EnableStartPortal();

		// The portal stays hidden through the fade and is switched on after m_introPrePortalDelay.
		m_portalActivator.SetActive( false );

		// Fix for iOS hi-DPI view issue, set layer inactive between scene load and scene intro.
		if( m_mapUICamera != null )
			m_mapUICamera.gameObject.SetActive( false );

		// Alpha starts at 1 and drops by deltaTime * m_fadeRate each frame. With a rate of 2 at 60
		// fps it falls about 0.033 per frame and ends after roughly 30 frames. The fade camera is
		// turned off only after this loop.
		if( m_fadeInSprite != null ) {
			float alpha = 1.0f;
			while( true ) {
				alpha -= Time.deltaTime * m_fadeRate;
				m_fadeInSprite.color = new Color( 0, 0, 0, alpha );
				if( alpha < 0 ) {
					alpha = 0;
					break;
				}
				yield return null;
			}
			if( m_fadeCamera != null )
				m_fadeCamera.SetActive( false );
		}

		// Start portal.
		yield return new WaitForSeconds( m_introPrePortalDelay );
		if( m_portalActivator != null )
			m_portalActivator.CustomActivate( true );
		// Owl flies in to point out the next level and awaken it.
		yield return new WaitForSeconds( m_introPostPortalOwlDelay );
		m_areaMap.SetCurrentBrightness( false );
		if( m_owlPostIntroActivator != null )
			m_owlPostIntroActivator.SetActive( true );
		// Set player avatar in start position
		if( m_playerStartTransform != null )
			StartCoroutine( m_areaMap.AnimatePlayerAvatar( m_playerStartTransform, 0.01f, Holoville.HOTween.EaseType.Linear ) );
		// Create a "zero" state for next level node where player avatar starts in
		int nextLevelIndex = SaveData.Instance.StatusModel.CurrentLevel;
		// The intro takes the next level from StatusModel.CurrentLevel, while the level-complete
		// sequence uses the level set's progress.
		LevelNode nextLevelNode = m_areaMap.GetLevelNodeForIndex( nextLevelIndex );
		// Forced to look locked first, so the animated call below shows it opening from that look.
		if( nextLevelNode != null )
			nextLevelNode.ForceDisplayLockedState();

		// Fix for iOS hi-DPI view issue, re-activate.
		if( m_mapUICamera != null )
			m_mapUICamera.gameObject.SetActive( true );

		if( nextLevelNode != null )
			nextLevelNode.DisplayLockedUnlockedOrCurrentState( false );

		yield return new WaitForSeconds( m_introPreShowPlayerPause );
		m_areaMap.SetPlayerAvatarVisible( true );
		// The avatar walks to the next node only when that node exists.
		if( nextLevelNode != null ) {
			yield return new WaitForSeconds( m_introPrePlayerMovePause );
			// Animate to next level
			StartCoroutine( m_areaMap.AnimatePlayerAvatar( m_areaMap.GetLevelNodeWorldForIndex( nextLevelIndex ).transform, m_introPlayerMoveDuration, m_introPlayerMoveEasing ) );
			// The avatar coroutine was started without yielding, so this wait covers its duration.
			yield return new WaitForSeconds( m_introPlayerMoveDuration );
		}
	
		// Stop portal.
		if( SessionData.Instance.GetCurrentAreaSessionData().GetAreaDefinitionIndex() == 0 && m_portalActivator != null )
			m_portalActivator.CustomActivate( false );

		m_mapScroller.Unlock();

		m_isShowingSequence = false;
	}

	/// <summary>
	/// we are at the previous node position, trigger owl to descend and pick up avatar, report that we've levelled up
	/// scroll back to the overview now, then player descends to their new location
	/// </summary>
	public IEnumerator DoMapOutroSequence( Transform nextWorldMarker ) {
		// The completed node is CurrentLevel - 1, so CurrentLevel 20 gives node 19. That node is
		// used without a null check.
		m_isShowingSequence = true;
		m_mapScroller.Lock();
		int completedLevelIndex = SaveData.Instance.StatusModel.CurrentLevel - 1;
		LevelNode completedLevelNode = m_areaMap.GetLevelNodeForIndex( completedLevelIndex );

		InputLayerInterface.Instance.DisableAllLayers();
		List<LevelNode> excludedNodes = new List<LevelNode> { completedLevelNode };
		// Every other node refreshes in bulk, and the completed node is set on its own so its
		// stars can animate afterwards.
		m_areaMap.RefreshLevelNodes( excludedNodes );
		completedLevelNode.DisplayLockedUnlockedOrCurrentState( true );

		m_areaMap.SetCurrentBrightness( false );

		yield return new WaitForSeconds( m_outroPreShowStarsPause );
		completedLevelNode.ShowStars( false );

		yield return new WaitForSeconds( m_outroPostShowStarsPause );
		// Scrolls to the next area's marker and waits for the scroll's full duration.
		m_mapScroller.ScrollTo( nextWorldMarker.gameObject, m_outroScrollDuration );
		yield return new WaitForSeconds( m_outroScrollDuration );
		// Play owl audio here...
		WingroveAudio.WingroveRoot.Instance.PostEvent( "OWLOUTRO" );
		// .. And mute music a bit.
		WingroveAudio.WingroveRoot.Instance.PostEvent( "OWLMUSICDOWN" );
		if( m_owlPostIntroActivator != null ) {
			m_owlPostIntroActivator.CustomActivate( false );
			// A zero delay becomes three seconds, and the field keeps that value for later calls.
			if( m_outroOwlHideDelay == 0.0f )
				m_outroOwlHideDelay = 3.0f;
			yield return new WaitForSeconds( m_outroOwlHideDelay );
		}

		// Yielding on the move keeps the music lowered until the avatar arrives.
		yield return StartCoroutine( m_areaMap.AnimatePlayerAvatar( nextWorldMarker, m_outroPlayerMoveDuration, m_outroPlayerMoveEasing ) );
		WingroveAudio.WingroveRoot.Instance.PostEvent( "OWLMUSICUP" );

		m_mapScroller.Unlock();
		// Input comes back only after the scroller is unlocked and the move is done.
		InputLayerInterface.Instance.EnableAllLayers();

		m_isShowingSequence = false;
	}

	public IEnumerator DoLevelCompleteSequence() {
		m_isShowingSequence = true;
		string levelSet = SessionData.Instance.GetCurrentAreaSessionData().GetCurrentLevelSet();
		// Progress for the current level set is the next playable index. Progress 8 gives
		// completed node 7 and next node 8. Either node may be null, and both are checked below.
		int nextLevelIndex = AreaDataManager.Instance.GetLevelProgressForLevelSet( levelSet );
		int completedLevelIndex = nextLevelIndex - 1;
		LevelNode nextLevelNode = m_areaMap.GetLevelNodeForIndex( nextLevelIndex );
		LevelNode completedLevelNode = m_areaMap.GetLevelNodeForIndex( completedLevelIndex );

		InputLayerInterface.Instance.DisableAllLayers();
		m_mapScroller.Lock();
		// Jumps to the completed node instantly before the refresh, so the reveal starts from
		// there.
		LevelNodeMarker completedLevelNodeWorld = m_areaMap.GetLevelNodeWorldForIndex( completedLevelIndex );
		if( completedLevelNodeWorld != null )
			m_mapScroller.ScrollToInstant( completedLevelNodeWorld.gameObject );
		m_areaMap.SetCurrentBrightness( false );

		// Both nodes are left out of the bulk refresh, so their changes can be animated
		// individually below.
		List<LevelNode> excludedNodes = new List<LevelNode>{ completedLevelNode, nextLevelNode };
		m_areaMap.RefreshLevelNodes( excludedNodes );
		if( completedLevelNode != null ) {
			completedLevelNode.DisplayLockedUnlockedOrCurrentState( true );
			yield return new WaitForSeconds( m_levelCompletePreShowStarsPause );
			completedLevelNode.ShowStars( false );
		}
		yield return new WaitForSeconds( m_levelCompletePreMapScrollPause );
		LevelNodeMarker nextLevelNodeWorld = m_areaMap.GetLevelNodeWorldForIndex( nextLevelIndex );
		// The pre-unlock pause runs while the scroll is still moving. Without a marker, both the
		// scroll and the pause are skipped.
		if( nextLevelNodeWorld != null ) {
			m_mapScroller.ScrollTo( nextLevelNodeWorld.gameObject, m_levelCompleteScrollDuration );
			yield return new WaitForSeconds( m_levelCompletePreUnlockLevelPause );
		}

		if( nextLevelNode != null ) {
			// An animated change from the previous look to the next-level state.
			nextLevelNode.DisplayLockedUnlockedOrCurrentState( false );
			yield return new WaitForSeconds( m_levelCompletePrePlayerMovePause );
			yield return StartCoroutine( m_areaMap.MovePlayerToLevel( nextLevelIndex, m_levelCompletePlayerMoveDuration, m_levelCompletePlayerMoveEasing ) );
			yield return new WaitForSeconds( m_levelCompletePlayerMoveDuration );
			yield return new WaitForSeconds( m_levelCompletePostSequencePause );
		}

		// Input and scrolling return at the end, whether or not the next node existed.
		InputLayerInterface.Instance.EnableAllLayers();
		m_mapScroller.Unlock();
		m_isShowingSequence = false;
	}

	public bool IsShowingSequence {
		get { return m_isShowingSequence; }
	}
}
