/*
 * Builds and runs the area map screen by spawning level buttons and next/previous world gates that
 * follow 3D markers in UI space, then keeping their state, a darkness boundary and a player avatar
 * in step with saved progress. Start must run first, because it sets the level count and start
 * index that every index lookup here converts against. Progress is read fresh from session and
 * save data on each call, so debug, save-reset and remote-overwrite events can rebuild nodes,
 * darkness and avatar placement through ForceRefresh. Darkness is kept as target/current pairs
 * eased in Update and pushed to the curved map every frame. The avatar is an empty world-space
 * object that the UI avatar tracks, and coroutines move it between level markers and play the
 * completion sequences.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using ZalviZo;
using UnityEngine;

public class AreaMap : ZalviZo.Singleton<AreaMap> {

  [SerializeField] private Transform m_mapContentHolderTransform = null;
  /// <summary>
  /// Markers are indexed by local level index, which is the global index minus m_startLevelIndex,
  /// and each marker's first child is the point that its spawned button tracks.
  /// </summary>
  [SerializeField] private LevelNodeMarker[] m_levelNodePositions = null;
  [SerializeField] protected Transform m_playerMapAvatarParentTransform = null;
  [SerializeField] private GameObject[] m_nodesToDisableInGame = null;

  [SerializeField] private Camera[] m_3dCameras = null;
  [SerializeField] private Camera m_uiCamera = null;

  [SerializeField] private MapScroller m_mapScroller = null;
  [SerializeField] private MapCurve m_curvedMapController = null;
  [SerializeField] private Transform m_playerMapAvatarWorldParentTransform = null;

  [SerializeField] private MapCurve m_mapCurver = null;

  [SerializeField] private Transform m_previousWorldMarker = null;
  [SerializeField] private Transform m_nextWorldMarker10 = null;
  [SerializeField] private Transform m_nextWorldMarker15 = null;

  [SerializeField] private GameObject m_lightDarkBoundaryEffectLocator = null;

  [SerializeField] private MapSequenceController m_sequenceController = null;

  [SerializeField] private GameObject m_worldSpaceOwl = null;

  private AreaDefinition m_areaDefinition = null;
  /// <summary>
  /// Parallel to m_levelNodePositions by local index, so GetLevelNodeForIndex can use the same
  /// subtraction as GetLevelNodeWorldForIndex.
  /// </summary>
  private List<LevelNode> m_createdNodes = new List<LevelNode>();
  /// <summary>
  /// Order matters: CreateButtons adds the next-world gate at 0 and the previous-world gate at 1.
  /// </summary>
  private List<WorldGate> m_worldGates = new List<WorldGate>();

  private PlayerMapAvatar m_playerMapAvatar = null;
  private GameObject m_playerMapAvatarWorldSpace = null;
  private GameObject m_playerMapAvatarCurved = null;

  /// <summary>
  /// Each darkness value has a target and an eased current value, and SetCurrentBrightness(true) or
  /// SetFullBright make them equal so no easing happens.
  /// </summary>
  private float m_targetDarknessPosition = 0.0f;
  private float m_currentDarknessPosition = 0.0f;
  private float m_targetDarknessAmount = 0.0f;
  private float m_currentDarknessAmount = 0.0f;

  private bool m_lightBoundaryEnabled = false;
  private bool m_hasDoneInitialLoad = false;

  private int m_numLevels = 0;
  private int m_startLevelIndex = 0;

  /// <summary>
  /// int.MinValue marks that no avatar is placed, so the next placement always differs from it and
  /// moves the avatar.
  /// </summary>
  private int m_playerAvatarCurrentLevelIndex = int.MinValue;

  private void Start() {
    // don't reload after singular level orientation load
    if (GameFlowCoordinator.Instance.GetIsFirstMapLoad()) {
      GameFlowCoordinator.Instance.SetIsFirstMapLoad(false);
    } else {
      // map music
      if (!m_hasDoneInitialLoad) {
        if (SessionData.Instance.GetCurrentAreaSessionData().GetIsEventArea()) {
          WingroveAudio.WingroveRoot.Instance.PostEvent("EVENT_MAP_BGM_INITIAL_LOAD"); // load all in EVENT_TRACKS
          WingroveAudio.WingroveRoot.Instance.PostEvent("MAP_BGM_STOP"); // stop regular track
        } else {
          WingroveAudio.WingroveRoot.Instance.PostEvent("MAP_BGM_INITIAL_LOAD"); // load all in regular TRACKS
          WingroveAudio.WingroveRoot.Instance.PostEvent("EVENT_MAP_BGM_STOP"); // stop event track
        }
        m_hasDoneInitialLoad = true;
      } else {
        if (SessionData.Instance.GetCurrentAreaSessionData().GetIsEventArea()) {
          WingroveAudio.WingroveRoot.Instance.PostEvent("EVENT_MAP_BGM_START"); // starts the already loaded track
        } else {
          WingroveAudio.WingroveRoot.Instance.PostEvent("MAP_BGM_START"); // starts the already loaded track
        }
      }
    }

    // area info
    string levelSet = SessionData.Instance.GetCurrentAreaSessionData().GetCurrentLevelSet();
    AllAreaData areaData = AreaDataManager.Instance.GetAllAreaData(levelSet);
    int areaDefinitionIndex = SessionData.Instance.GetCurrentAreaSessionData().GetAreaDefinitionIndex();
    AreaDefinition areaDefinition = areaData.GetArea(areaDefinitionIndex);
    // Both values must be set before CreateButtons, because its loop bound and every
    // global-to-local index conversion depend on them.
    m_numLevels = areaDefinition.GetNumLevels();
    m_startLevelIndex = areaData.GetStartLevelIndexForAreaDefinition(areaDefinition);

    // setup event listeners
    GameFlowCoordinator.Instance.OnRoundBegin += HandleRoundBegin;
    GameFlowCoordinator.Instance.OnShowAreaMapAfterLevel += HandleRoundEnd;
    DebugPanelMediator.Instance.OnDebugSettingsChanged += ForceRefresh;
    SaveData.Instance.OnSaveDataReset += ForceRefresh;
    SaveData.Instance.OnLocalSaveDataOverwrittenWithRemoteData += ForceRefresh;
    FriendData.Instance.OnFriendListRefresh += HandleFriendListUpdated;

    // Buttons are created before the avatar step, because TryCreatePlayerAvatar only builds the
    // avatar if a node exists for the current progress.
    CreateButtons();

    // scroll to last completed level
    if (!GameFlowCoordinator.Instance.ShouldShowNewAreaSequence()) {
      SetStartScrollPositionAndDarkness();
    }
    
    TryCreatePlayerAvatar();
    TryPlacePlayerAtCurrentLevelImmediate();
    ShowFriends();

    ZalviZo.UIScreenManager.Instance.OnScreenShown += HandleScreenShown;
    // Called once by hand with the current active screen so that UI input matches whatever screen
    // is already on top.
    HandleScreenShown(ZalviZo.UIScreenManager.Instance.ActiveScreen);
  }

  private void CreateButtons() {
    string levelSet = SessionData.Instance.GetCurrentAreaSessionData().GetCurrentLevelSet();

    // create the level buttons
    for (int i = 0; i < Mathf.Min(m_levelNodePositions.Length, m_numLevels); i++) {
      // create
      GameObject go = SpawningHelpers.InstantiatePrefab(MapUIReferenceBreaker.Instance.GetLevelNodePrefab(), m_mapContentHolderTransform, Vector3.zero, Quaternion.identity);
      LevelNode levelNode = go.GetComponent<LevelNode>();
      int currentLevelIndex = m_startLevelIndex + i;
      levelNode.SetUp(currentLevelIndex, levelSet);
        
      // Setup the position tracking
      go.GetComponent<TrackWorldToUISpace>().SetUp(m_levelNodePositions[i].transform.GetChild(0).gameObject, m_3dCameras, m_uiCamera);

      // Register for input events
      tk2dUIItem[] uiItems = go.GetComponentsInChildren<tk2dUIItem>(true);
      foreach (tk2dUIItem item in uiItems) {
        item.OnDownUIItem += m_mapScroller.StartDrag;
        item.OnRelease += m_mapScroller.EndDrag;
      }

      m_createdNodes.Add(levelNode);
    }

    Transform worldGateTransform = m_nextWorldMarker15;

    // world gates
    m_nextWorldMarker15.gameObject.SetActive(false);
    m_nextWorldMarker10.gameObject.SetActive(false);
    m_previousWorldMarker.gameObject.SetActive(false);

    // Areas with 10 or fewer levels use the closer gate marker and switch the scroller to its
    // short-area mode, and PlayAreaCompleteSequence uses the same rule.
    if (m_numLevels <= 10) {
      worldGateTransform = m_nextWorldMarker10;
      m_mapScroller.SetIsShortArea();
    } 

    // Any gates from an earlier build are destroyed before two new ones are made.
    foreach (WorldGate worldGate in m_worldGates) {
      GameObject.Destroy(worldGate.gameObject);
    }

    m_worldGates.Clear();

    GameObject nextWorldGate = SpawningHelpers.InstantiatePrefab(MapUIReferenceBreaker.Instance.GetChangeWorldPrefab(), m_mapContentHolderTransform, Vector3.zero, Quaternion.identity);
    nextWorldGate.GetComponent<TrackWorldToUISpace>().SetUp(worldGateTransform.transform.GetChild(0).gameObject, m_3dCameras, m_uiCamera);
    nextWorldGate.GetComponent<WorldGate>().SetUp(true, worldGateTransform);
    m_worldGates.Add(nextWorldGate.GetComponent<WorldGate>());

    GameObject prevWorldGate = SpawningHelpers.InstantiatePrefab(MapUIReferenceBreaker.Instance.GetChangeWorldPrefab(), m_mapContentHolderTransform, Vector3.zero, Quaternion.identity);
    prevWorldGate.GetComponent<TrackWorldToUISpace>().SetUp(m_previousWorldMarker.transform.GetChild(0).gameObject, m_3dCameras, m_uiCamera);
    prevWorldGate.GetComponent<WorldGate>().SetUp(false, m_previousWorldMarker);
    m_worldGates.Add(prevWorldGate.GetComponent<WorldGate>());

    if (m_worldSpaceOwl != null) {
      m_worldSpaceOwl.transform.position = worldGateTransform.position;
    }

    SetOwlActive();
  }

  /// <summary>
  /// Only hides the owl when the node for the current progress was not spawned, and nothing here
  /// turns it back on.
  /// </summary>
  private void SetOwlActive () {
    // check if the level that the owl spawns on has been unlocked
    string levelSet = SessionData.Instance.GetCurrentAreaSessionData().GetCurrentLevelSet();
    if (m_worldSpaceOwl != null) {
      int levelIndex = AreaDataManager.Instance.GetLevelProgressForLevelSet(levelSet);
      bool isPlayerLevelSpawned = GetLevelNodeForIndex(levelIndex) != null;

      // disable if current level has not been spawned
      if (!isPlayerLevelSpawned) {
        m_worldSpaceOwl.SetActive(false);
      }
    }
  }

  private void SetStartScrollPositionAndDarkness() {
    string levelSet = SessionData.Instance.GetCurrentAreaSessionData().GetCurrentLevelSet();
    int currentLevelProgress = AreaDataManager.Instance.GetLevelProgressForLevelSet(levelSet);
    
    for (int i = 0; i < Mathf.Min(m_levelNodePositions.Length, m_numLevels); i++) {
      // Scrolls only if current progress falls inside this area. For example, with start 20 and
      // progress 23 it scrolls to marker 3, and with progress 45 in a 15-level area no marker
      // matches and the scroll is left unchanged.
      if (m_startLevelIndex + i == currentLevelProgress) {
        m_mapScroller.ScrollTo(m_levelNodePositions[i].gameObject, 1.0f);
      }
    }
    
    // Darkness snaps here instead of easing, so opening the map shows the final brightness at
    // once.
    SetCurrentBrightness(true);
  }

  public void SetFullBright() {
    float maxDarknessZPos = 0f;
    // Positions are measured relative to the scroller's current offset, matching
    // SetCurrentBrightness. Setting amounts to 0 and making current equal to target means Update
    // has nothing to ease.
    maxDarknessZPos = m_levelNodePositions[m_levelNodePositions.Length - 1].transform.position.z - m_mapScroller.GetScroll();
    m_currentDarknessAmount = 0f;
    m_currentDarknessPosition = maxDarknessZPos;
    m_targetDarknessAmount = 0f;
    m_targetDarknessPosition = maxDarknessZPos;
  }

  public void EnableStartPortal() {
    // should really not rely on the order of worldGates
    m_worldGates[1].ForceOn();
  }

  private void Update() {
    float delta = m_targetDarknessAmount - m_currentDarknessAmount;
    // Exponential easing at rate 2 per second. With a gap of 1 and a 0.016 s frame, the current
    // value moves 0.032, then 2% of the remaining gap each following frame, so it approaches the
    // target but never lands on it exactly.
    m_currentDarknessAmount += Time.deltaTime * (delta) * 2.0f;

    delta = m_targetDarknessPosition - m_currentDarknessPosition;
    m_currentDarknessPosition += Time.deltaTime * (delta) * 2.0f;

    // instantly set target darkness position, so that dot product doesn't move
    m_curvedMapController.SetDarkness(m_targetDarknessPosition, 0f);

    if (m_lightDarkBoundaryEffectLocator != null) {
      // The boundary effect follows the eased position, while the CustomActivate toggle reacts
      // only to the target amount, so switching happens once per change and not every frame.
      m_lightDarkBoundaryEffectLocator.transform.localPosition = new Vector3(0f, 0f,  m_currentDarknessPosition);
      if (m_targetDarknessAmount == 0.0f && m_lightBoundaryEnabled) {
        m_lightBoundaryEnabled = false;
        m_lightDarkBoundaryEffectLocator.CustomActivate(false);
      } else if (m_targetDarknessAmount != 0.0f && !m_lightBoundaryEnabled) {
        m_lightBoundaryEnabled = true;
        m_lightDarkBoundaryEffectLocator.CustomActivate(true);
      }
    }

    // This second call overrides the first within the same frame, sending the eased position and
    // amount.
    m_curvedMapController.SetDarkness(m_currentDarknessPosition, m_currentDarknessAmount);
  }

  public void SetCurrentBrightness(bool instant) {
    string levelSet = SessionData.Instance.GetCurrentAreaSessionData().GetCurrentLevelSet();
    int currentLevelProgress = AreaDataManager.Instance.GetLevelProgressForLevelSet(levelSet);
    float maxDarknessZPos = 0f;

    int numStarsCounter = 0;
    
    // Walks only the spawned range and, for each level, counts it if it has any stars and moves
    // the boundary to it if it is at or before progress. For example, with start 20 and progress
    // 22, markers 0 to 2 qualify and marker 2's z minus the scroll becomes the boundary. If
    // progress is below the start, the boundary stays at 0.
    for (int i = 0; i < Mathf.Min(m_levelNodePositions.Length, m_numLevels); i++) {
      int levelIndex = m_startLevelIndex + i;

      // check if level has been starred
      LevelReference levelRef = new LevelReference(SessionData.Instance.GetCurrentAreaSessionData().GetCurrentLevelSet(), levelIndex);
      numStarsCounter += SaveData.Instance.ProgressModel.GetStarsForLevel(levelRef) != 0 ? 1 : 0;

      // level has been passed, so apply position
      if (m_startLevelIndex + i <= currentLevelProgress) {
        maxDarknessZPos = m_levelNodePositions[i].transform.position.z - m_mapScroller.GetScroll();
      }
    }

    // check if every level is starred
    if (numStarsCounter >= m_numLevels) {
      m_targetDarknessAmount = 0.0f;
    } else {
      m_targetDarknessAmount = 1.0f;
    }
    
    m_targetDarknessPosition = maxDarknessZPos;

    // When not instant, Update eases the current values toward the new targets.
    if (instant) {
      m_currentDarknessAmount = m_targetDarknessAmount;
      m_currentDarknessPosition = m_targetDarknessPosition;
    }
  }

  private void TryCreatePlayerAvatar() {
    string levelSet = SessionData.Instance.GetCurrentAreaSessionData().GetCurrentLevelSet();
    int currentLevelProgress = AreaDataManager.Instance.GetLevelProgressForLevelSet(levelSet);
    bool isPlayerLevelSpawned = GetLevelNodeForIndex(currentLevelProgress) != null;

    if (isPlayerLevelSpawned) {
      // Builds a two-level world hierarchy: a tracking parent that gets moved, and a child at its
      // origin that the UI avatar follows. The RelocateChildNode is handed the child before the
      // curver's locators are refreshed.
      if (m_playerMapAvatarWorldSpace == null) {
        m_playerMapAvatarWorldSpace = new GameObject("PlayerAvatarTracking");
        m_playerMapAvatarWorldSpace.transform.parent = m_playerMapAvatarWorldParentTransform;
        
        m_playerMapAvatarCurved = new GameObject("PlayerAvatarTracked");
        m_playerMapAvatarCurved.transform.parent = m_playerMapAvatarWorldSpace.transform;
        m_playerMapAvatarCurved.transform.localPosition = Vector3.zero;

        m_playerMapAvatarWorldSpace.AddComponent<RelocateChildNode>().SetNode(m_playerMapAvatarCurved.transform);
        m_mapCurver.RefreshLocators();
      }

      if (m_playerMapAvatar == null) {
        GameObject avatarRoot = SpawningHelpers.InstantiateUnderWithIdentityTransforms(MapUIReferenceBreaker.Instance.GetPlayerMapAvatarPrefab(), m_playerMapAvatarParentTransform);
        m_playerMapAvatar = avatarRoot.GetComponent<PlayerMapAvatar>();

        // The UI avatar tracks the child object, not the moved parent.
        avatarRoot.GetComponent<TrackWorldToUISpace>().SetUp(m_playerMapAvatarCurved, m_3dCameras, m_uiCamera);
      }
    } else {
      // destroy playerMapAvatar if needed
      if (m_playerMapAvatarWorldSpace != null) {
        Destroy(m_playerMapAvatarWorldSpace.gameObject);
        m_playerMapAvatarWorldSpace = null;
      }

      if (m_playerMapAvatarCurved != null) {
        Destroy(m_playerMapAvatarCurved.gameObject);
        m_playerMapAvatarCurved = null;
      }

      if (m_playerMapAvatar != null) {
        Destroy(m_playerMapAvatar.gameObject);
        m_playerMapAvatar = null;
      }
      
      m_playerAvatarCurrentLevelIndex = int.MinValue;
    }
  }

  private void TryPlacePlayerAtCurrentLevelImmediate() {
    string levelSet = SessionData.Instance.GetCurrentAreaSessionData().GetCurrentLevelSet();
    int currentLevelProgress = AreaDataManager.Instance.GetLevelProgressForLevelSet(levelSet);		
    bool isPlayerLevelSpawned = GetLevelNodeForIndex(currentLevelProgress) != null;		

    if (isPlayerLevelSpawned && m_playerMapAvatarWorldSpace != null) {
      // Moves only when the level has changed, and it sets the world position directly with no
      // animation.
      if (m_playerAvatarCurrentLevelIndex != currentLevelProgress) {
        m_playerMapAvatarWorldSpace.transform.position = GetLevelNodeWorldForIndex(currentLevelProgress).transform.position;
        m_playerAvatarCurrentLevelIndex = currentLevelProgress;
      }
    }
  }

  private void ShowFriends() {
    if (FriendData.Instance.GetAllFriends() == null) {
      return;
    }

    // Friends are shown only when the current level set is null or empty. Any named level set
    // returns here.
    if (!string.IsNullOrEmpty(SessionData.Instance.GetCurrentAreaSessionData().GetCurrentLevelSet())) {
      // only display friends on main worlds
      return;
    }

    foreach (LevelNode node in m_createdNodes) {
      // Matches friends to nodes by comparing each friend's CurrentLevel with the node's global
      // level index, so every node rescans the whole friend list.
      List<PlayerStatusModel> friendsOnLevel = new List<PlayerStatusModel>();
      foreach (PlayerStatusModel pm in FriendData.Instance.GetAllFriends()) {
        if (pm.CurrentLevel == node.GetLevelIndex()) {
          friendsOnLevel.Add(pm);
        }
      }
        
      node.DisplayFriends(friendsOnLevel);
    }
  }

  private void HandleRoundBegin() {
    foreach (GameObject go in m_nodesToDisableInGame) {
      go.SetActive(false);
    }
  }

  private void HandleRoundEnd() {
    foreach (GameObject go in m_nodesToDisableInGame) {
      go.SetActive(true);
    }
  }

  private void HandleScreenShown(ZalviZo.UIScreen screen) {
    // If the top screen isn't to do with the game map, disable inputs
    if (screen != null && screen.name != "MapScreen") {
      m_uiCamera.GetComponent<tk2dUICamera>().enabled = false;
    }
    // If we come back to the world/level map, activate inputs
    else {
      m_uiCamera.GetComponent<tk2dUICamera>().enabled = true;
    }
  }
  
  private void HandleFriendListUpdated() {
    // Existing friend displays are cleared first, because ShowFriends only adds and may return
    // early without touching the nodes.
    foreach (LevelNode node in m_createdNodes) {
      node.ClearFriends();
    }
    
    ShowFriends();
  }

  public LevelNodeMarker GetLevelNodeWorldForIndex(int levelIndex) {
    LevelNodeMarker ret = null;

    // Converts a global index to the marker array, for example start 30 and index 32 give slot 2.
    // It returns null outside the range or for an empty slot.
    int levelLocalIndex = levelIndex - m_startLevelIndex;
    if (levelLocalIndex >= 0 && levelLocalIndex < m_levelNodePositions.Length && m_levelNodePositions[levelLocalIndex] != null) {
      ret = m_levelNodePositions[levelLocalIndex];
    }

    return ret;
  }

  public LevelNodeMarker GetLastLevelNodeWorld() {
    return m_levelNodePositions[m_levelNodePositions.Length - 1];
  }

  public LevelNodeMarker GetFirstLevelNodeWorld() {
    return m_levelNodePositions[0];
  }

  public LevelNode GetLevelNodeForIndex(int levelIndex) {
    LevelNode ret = null;

    int levelLocalIndex = levelIndex - m_startLevelIndex;
    if (levelLocalIndex >= 0 && levelLocalIndex < m_createdNodes.Count && m_createdNodes[levelLocalIndex] != null) {
      ret = m_createdNodes[levelLocalIndex];
    }

    return ret;
  }

  private void ForceRefresh() {
    DebugLog.Log("[AreaMap] ForceRefresh");

    // Refreshes are ignored while a round runs, and nothing here queues them for later.
    if (GameFlowCoordinator.Instance.IsRoundRunning()) {
      return;
    }

    RefreshLevelNodes();

    // SetStartScrollPositionAndDarkness below calls SetCurrentBrightness(true), so the result here
    // ends up applied instantly.
    SetCurrentBrightness(false);

    SetStartScrollPositionAndDarkness();

    TryCreatePlayerAvatar();
    TryPlacePlayerAtCurrentLevelImmediate();
    ShowFriends();

    SetOwlActive();
  }

  /// <summary>
  /// Excluded nodes keep their current display while all other nodes and every world gate are
  /// redrawn.
  /// </summary>
  public void RefreshLevelNodes(List<LevelNode> excludedNodes = null) {
    foreach (LevelNode node in m_createdNodes) {
      bool isExcluded = excludedNodes != null && excludedNodes.Contains(node);
      if (isExcluded) {
        continue;
      }

      node.DisplayLockedUnlockedOrCurrentState(true);
      node.ShowStars(true);
    }

    foreach (WorldGate gate in m_worldGates) {
      gate.Refresh();
    }
  }

  public IEnumerator AnimatePlayerAvatar(Transform target, float duration, EaseType easing) {
    // The target's localPosition becomes the tracking object's end localPosition, so the two are
    // only meaningful in the same parent space.
    Vector3 endPos = target.localPosition;

    if (m_playerMapAvatar != null && m_playerMapAvatarWorldSpace != null) {
      bool tweenComplete = false;
      HOTween.To(m_playerMapAvatarWorldSpace.transform, duration, new TweenParms().Prop("localPosition", endPos).Ease(easing).OnComplete(delegate() {
        tweenComplete = true;
      }));

      while(!tweenComplete) yield return null;
      m_playerMapAvatar.transform.localPosition = Vector3.zero;
    } else {
      yield return null;
    }
  }

  public IEnumerator MovePlayerToLevel(int levelIndex, float duration, EaseType easing) {
    if (GetLevelNodeForIndex(levelIndex) != null && m_playerAvatarCurrentLevelIndex != levelIndex) {
      // The index is updated before the animation starts, so a second request for the same level
      // during the move is ignored.
      m_playerAvatarCurrentLevelIndex = levelIndex;
      yield return StartCoroutine(AnimatePlayerAvatar(GetLevelNodeWorldForIndex(levelIndex).transform, duration, easing));
    } else {
      yield return null;
    }
  }

  public IEnumerator PlayAreaCompleteSequence() {
    DebugLog.Log("[AreaMap] PlayAreaCompleteSequence");

    // unlock the next area if this is your first completing this one
    SaveData.Instance.ProgressModel.SetAreaUnlockSequencePlayed(
        SessionData.Instance.GetCurrentAreaSessionData().GetCurrentLevelSet(),
        SessionData.Instance.GetCurrentAreaSessionData().GetAreaDefinitionIndex());

    Transform nextWorldMarker = m_nextWorldMarker15;
    if (m_numLevels <= 10) {
      nextWorldMarker = m_nextWorldMarker10;
    }

    yield return StartCoroutine(m_sequenceController.DoMapOutroSequence(nextWorldMarker));
  }

  public IEnumerator PlayGameCompleteSequence(LevelReference levelJustPlayed, GameObject customPopupPrefab) {
    DebugLog.Log("[AreaMap] PlayGameCompleteSequence");

    RefreshLevelNodes();
    SetCurrentBrightness(false);

    string title = LanguageProvider.Instance.GetNamedTextImmediate("congratulations_title");
    string body = LanguageProvider.Instance.GetNamedTextImmediate("congratulations_body");
    string button = LanguageProvider.Instance.GetNamedTextImmediate("congratulations_confirm");

    // The unlock is recorded only when the level just played has a non-empty level set, but it is
    // recorded against the current session's level set and area.
    if (!string.IsNullOrEmpty(levelJustPlayed.GetLevelSet())) {
      // unlock the next area if this is your first completing this one
      SaveData.Instance.ProgressModel.SetAreaUnlockSequencePlayed(
          SessionData.Instance.GetCurrentAreaSessionData().GetCurrentLevelSet(), 
          SessionData.Instance.GetCurrentAreaSessionData().GetAreaDefinitionIndex());
    }

    // First show confirmation popup
    if (customPopupPrefab == null) {
      CommonUtils.Instance.ShowGenericPopup(title, body, button, null);
    } else {
      ZalviZo.UIPopupManager.Instance.DisplayPopup(customPopupPrefab);
    }

    // Wait for popup to appear
    while (ZalviZo.UIPopupManager.Instance.ActivePopup == null 
        || ZalviZo.UIPopupManager.Instance.ActivePopup.GetComponent<MessagePopup>() == null) {
      yield return null;
    }

    // Then wait for popup to disappear
    while (ZalviZo.UIPopupManager.Instance.ActivePopup != null
      && ZalviZo.UIPopupManager.Instance.ActivePopup.GetComponent<MessagePopup>() != null) {
      yield return null;
    }

    // Then give the player their reward
    yield return StartCoroutine(AreaDataManager.Instance.GetAllAreaData(levelJustPlayed.GetLevelSet()).GetCompletionReward().AwardReward());
  }

  public IEnumerator ReturnToMapAfterAlreadyCompletedLevel() {
    DebugLog.Log("[AreaMap] ReturnToMapAfterAlreadyCompletedLevel");
    // Waits one frame before refreshing nodes, and then brightness eases in through Update.
    yield return null;

    RefreshLevelNodes();
    SetCurrentBrightness(false);
  }

  private void OnDestroy() {
    // Each singleton is null-checked before unsubscribing, so this still runs if that singleton is
    // already gone during teardown.
    if (ZalviZo.UIScreenManager.Instance != null) {
      ZalviZo.UIScreenManager.Instance.OnScreenShown -= HandleScreenShown;
    }
    if (GameFlowCoordinator.Instance != null) {
      GameFlowCoordinator.Instance.OnRoundBegin -= HandleRoundBegin;
      GameFlowCoordinator.Instance.OnShowAreaMapAfterLevel -= HandleRoundEnd;
    }
    if (DebugPanelMediator.Instance != null) {
      DebugPanelMediator.Instance.OnDebugSettingsChanged -= ForceRefresh;
    }
    if (SaveData.Instance != null) {
      SaveData.Instance.OnSaveDataReset -= ForceRefresh;
      SaveData.Instance.OnLocalSaveDataOverwrittenWithRemoteData -= ForceRefresh;
    }
    if (FriendData.Instance != null) {
      FriendData.Instance.OnFriendListRefresh -= HandleFriendListUpdated;
    }
  }

  public bool IsShowingSequence {
    get {
      // Reports false when no sequence controller is assigned.
      if (m_sequenceController != null) {
        return m_sequenceController.IsShowingSequence;
      }
      return false;
    }
  }
  
  public int GetCurrentPlayerLevelIndex() {
    // Returns int.MinValue while no avatar has been placed.
    return m_playerAvatarCurrentLevelIndex;
  }

  public void SetPlayerAvatarVisible(bool state) {
    // Does nothing when no avatar exists, such as when progress lies outside this area.
    if (m_playerMapAvatar != null) {
      m_playerMapAvatar.SetVisible(state);
    }
  }
}
