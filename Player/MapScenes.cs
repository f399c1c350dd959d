/*
 * Registers a scene builder for every area that the main and the event area data name, and builds
 * each area map when its scene is built: two cameras, fixed scroll extents, a curved world with
 * one marker per level, the drag scroller and UI holders, then the wiring of AreaMap,
 * MapSequenceController and MapUIReferenceBreaker to them and to the level node, avatar and gate
 * prefabs. MapLifeBuilder.BuildMap then adds the map's life to that tree, and only after that are
 * the map UI and its camera moved onto MapLayer, so whatever BuildMap puts under the map UI is
 * layered too. BuildHud builds the Bootstrap map screen's counters, buttons and popups, lets the
 * other builders add theirs, and hands three popups to GameFlowCoordinator. MapLayer and
 * MarkerSpacing tie together the UI camera's culling mask, the marker positions and the tracking
 * fade distances.
 */
using System.Linq;
using UnityEngine;
using ZalviZo;

namespace Player
{
    /// <summary>The area map scenes, one per area that the shipped area data names, and the map screen's HUD.</summary>
    public static class MapScenes
    {
        /// <summary>The layer of the map's own UI (its level nodes, gates and avatar), which only the map's UI camera views.</summary>
        public const int MapLayer = 8;

        /// <summary>World units between two level markers along the map.</summary>
        private const float MarkerSpacing = 20f;

        /// <summary>
        /// Builds nothing itself: it only stores one builder per area, so the scenes are made
        /// later, each from the values captured here.
        /// </summary>
        public static void Register()
        {
            // The main map template's lock condition names its gate's look by this path.
            Resources.Register("Map/FriendGate", FriendGatePrefab());
            // The main level set's areas, and the event level set's.
            foreach (string areaData in new[] { "Areas/AllAreaData", MapLifeBuilder.EventAreaData })
            {
                // The event's area data is loaded by the same path that MapLifeBuilder.BuildMap
                // uses to decide whether a map gets the event button, so both always agree on
                // which maps belong to the event.
                AllAreaData areas = Resources.Load<AllAreaData>(areaData);
                // An area data with no areas registers no scenes; every area, whatever its level
                // count, gets its own scene.
                for (int i = 0; i < areas.GetNumAreas(); i++)
                {
                    AreaDefinition area = areas.GetArea(i);
                    // The private scene name field becomes the registered scene name, the root
                    // object's name and the name that BuildMap compares with the event's first
                    // area.
                    string sceneName = SceneKit.Get<string>(area, "m_nameOfMapScene");
                    int numLevels = area.GetNumLevels();
                    // sceneName and numLevels are declared inside the loop body, so each lambda
                    // captures its own copies and builds its own area rather than the last one
                    // read.
                    EngineHost.RegisterScene(sceneName, () => BuildArea(sceneName, numLevels));
                }
            }
        }

        /// <summary>
        /// An area map: the curved 3D map with a marker per level and the gate markers at its ends, seen by a world
        /// camera and scrolled along z; over it, on the map layer, the level nodes, gates and avatar that track them.
        /// </summary>
        private static void BuildArea(string sceneName, int numLevels)
        {
            // The root is created without a parent and named after the scene; its three components
            // are wired together further down, once everything they point at exists.
            GameObject root = SceneKit.Add(null, sceneName, typeof(AreaMap), typeof(MapSequenceController), typeof(MapUIReferenceBreaker));

            Camera worldCamera = SceneKit.Add<Camera>(root.transform, "WorldCamera");
            // With a spacing of 20 the camera sits at (0, 30, -30) and is pitched 45 degrees down,
            // so it looks straight at the origin, where the first level marker stands.
            worldCamera.transform.localPosition = new Vector3(0f, MarkerSpacing * 1.5f, -MarkerSpacing * 1.5f);
            worldCamera.transform.localRotation = Quaternion.Euler(45f, 0f, 0f);
            Camera uiCamera = SceneKit.Add(root.transform, "MapUICamera", typeof(Camera), typeof(tk2dCamera), typeof(tk2dUICamera)).GetComponent<Camera>();
            // The UI camera is centred on the screen in pixel units; an orthographic size of half
            // the screen height makes one world unit one pixel.
            uiCamera.transform.localPosition = new Vector3(Screen.width / 2f, Screen.height / 2f, -10f);
            // A culling mask of 1 << 8 lets this camera see only MapLayer, so the 3D world, which
            // stays on its default layer, is drawn by the world camera alone.
            uiCamera.Set("m_orthographic", true).Set("m_orthographicSize", Screen.height / 2f).Set("m_cullingMask", 1 << MapLayer);

            // The map scrolls by moving its world along z between the extents, so that a marker comes to the focal point.
            float lastZ = MarkerSpacing * numLevels;
            // The focal point stays at the root's origin; MapScroller moves the world so that a
            // marker comes to it.
            Transform focalPoint = SceneKit.Add(root.transform, "FocalPoint").transform;
            // Both extents are children of the root, not of the world, so they stay fixed while
            // the world scrolls; with 10 levels lastZ is 200, which puts the near extent at z =
            // -200 and the far one at z = 20.
            GameObject extentsNear = Marker(root.transform, "ExtentsNear", -lastZ);
            GameObject extentsFar = Marker(root.transform, "ExtentsFar", MarkerSpacing);

            // Only the world carries MapCurve, so the curve bends the markers and everything else
            // under the world, but not the extents or the focal point.
            GameObject world = SceneKit.Add(root.transform, "MapWorld", typeof(MapCurve));
            // With a spacing of 20 this gives a curve amount of 0.005, a curve offset of 60 and a
            // dark length of 20, all measured relative to the world camera.
            MapCurve curve = world.GetComponent<MapCurve>().Set("m_curveAmount", 0.1f / MarkerSpacing).Set("m_curveOffset", MarkerSpacing * 3f)
                .Set("m_darkLength", MarkerSpacing).Set("m_offsetTransform", worldCamera.transform);
            // The array is ordered by level, and AreaMap receives it as the level node positions,
            // so index i is level i + 1.
            LevelNodeMarker[] markers = new LevelNodeMarker[numLevels];
            for (int i = 0; i < numLevels; i++)
            {
                // Marker i sits at z = 20 * i and zig-zags sideways: even indices go to x = -5 and
                // odd ones to x = +5, so level 1 is at (-5, 0, 0) and level 2 at (5, 0, 20); the
                // component goes on the marker itself, not on its Curved child.
                markers[i] = Marker(world.transform, "LevelNodeMarker" + (i + 1), MarkerSpacing * i, i % 2 == 0 ? -MarkerSpacing / 4f : MarkerSpacing / 4f).AddComponent<LevelNodeMarker>();
            }
            // Both next-world markers share z = lastZ, one spacing beyond the last level, whose
            // marker is at 20 * (numLevels - 1); with zero levels every one of them ends up at 0.
            Transform next10 = Marker(world.transform, "NextWorldMarker10", lastZ).transform;
            Transform next15 = Marker(world.transform, "NextWorldMarker15", lastZ).transform;
            // This marker, one spacing before the first level, doubles as the player's start
            // transform for MapSequenceController.
            Transform previous = Marker(world.transform, "PreviousWorldMarker", -MarkerSpacing).transform;
            Transform avatarWorld = SceneKit.Add(world.transform, "PlayerAvatarWorld").transform;

            GameObject mapUI = SceneKit.Add(root.transform, "MapUI");
            // A single tk2dUIItem feeds both DragCalculator and MapScroller, so a drag on this
            // object both measures the movement and scrolls the map.
            GameObject scrollerObject = SceneKit.Add(mapUI.transform, "MapScroller", typeof(tk2dUIItem), typeof(DragCalculator), typeof(MapScroller));
            tk2dUIItem scrollItem = scrollerObject.GetComponent<tk2dUIItem>();
            DragCalculator drag = scrollerObject.GetComponent<DragCalculator>().Set("m_uiItem", scrollItem);
            // The scroller moves the world transform; the short extents are the same two objects
            // as the normal ones, so both ranges run from -lastZ to one spacing.
            MapScroller scroller = scrollerObject.GetComponent<MapScroller>().Set("m_dragCalc", drag).Set("m_movementNode", world.transform)
                .Set("m_uiItem", scrollItem).Set("m_focalPoint", focalPoint).Set("m_extentsNear", extentsNear).Set("m_extentsFar", extentsFar)
                .Set("m_extentsNearShort", extentsNear).Set("m_extentsFarShort", extentsFar).Set("m_dampingDistance", MarkerSpacing);
            Transform contentHolder = SceneKit.Add(mapUI.transform, "MapContentHolder").transform;
            Transform avatarHolder = SceneKit.Add(mapUI.transform, "PlayerAvatarHolder").transform;

            // The world and the map UI are the nodes disabled in game, and the same MapCurve is
            // handed over both as the curved map controller and as the map curver.
            root.GetComponent<AreaMap>().Set("m_mapContentHolderTransform", contentHolder).Set("m_levelNodePositions", markers)
                .Set("m_playerMapAvatarParentTransform", avatarHolder).Set("m_nodesToDisableInGame", new[] { mapUI, world })
                .Set("m_3dCameras", new[] { worldCamera }).Set("m_uiCamera", uiCamera).Set("m_mapScroller", scroller)
                .Set("m_curvedMapController", curve).Set("m_mapCurver", curve).Set("m_playerMapAvatarWorldParentTransform", avatarWorld)
                .Set("m_previousWorldMarker", previous).Set("m_nextWorldMarker10", next10).Set("m_nextWorldMarker15", next15)
                .Set("m_sequenceController", root.GetComponent<MapSequenceController>());
            // The sequence controller and the area map refer to each other; the delays, pauses and
            // durations below set the pacing of the intro, the outro and the level-complete
            // sequence.
            root.GetComponent<MapSequenceController>().Set("m_mapScroller", scroller).Set("m_areaMap", root.GetComponent<AreaMap>())
                .Set("m_mapUICamera", uiCamera.GetComponent<tk2dUICamera>()).Set("m_playerStartTransform", previous)
                .Set("m_introPrePortalDelay", 0.5f).Set("m_introPostPortalOwlDelay", 0.5f).Set("m_introPreShowPlayerPause", 0.3f)
                .Set("m_introPrePlayerMovePause", 0.3f).Set("m_introPlayerMoveDuration", 1f).Set("m_outroPreShowStarsPause", 0.3f)
                .Set("m_outroPostShowStarsPause", 0.3f).Set("m_outroOwlHideDelay", 0.5f).Set("m_outroPlayerMoveDuration", 1f)
                .Set("m_outroScrollDuration", 1f).Set("m_levelCompletePreShowStarsPause", 0.3f).Set("m_levelCompletePreMapScrollPause", 0.3f)
                .Set("m_levelCompletePreUnlockLevelPause", 0.5f).Set("m_levelCompletePrePlayerMovePause", 0.3f)
                .Set("m_levelCompleteScrollDuration", 1f).Set("m_levelCompletePlayerMoveDuration", 1f).Set("m_fadeRate", 2f);
            // The level node, avatar and gate prefabs are created during every area build and
            // handed to the reference breaker.
            root.GetComponent<MapUIReferenceBreaker>().Set("m_levelNodePrefab", LevelNodePrefab())
                .Set("m_playerMapAvatarPrefab", AvatarPrefab()).Set("m_changeWorldPrefab", WorldGatePrefab());

            // BuildMap looks up MapWorld, WorldCamera and MapUICamera under the root and
            // MapContentHolder under the map UI, so it has to run after all of them exist.
            MapLifeBuilder.BuildMap(root.transform, mapUI.transform, sceneName);
            // Runs only once the whole tree, including everything BuildMap added, has been built.
            SceneKit.FillBlanks(root);
            // Layering runs last so that the map imp and event button BuildMap put under the map
            // UI are moved onto MapLayer as well.
            OnMapLayer(mapUI.transform);
            OnMapLayer(uiCamera.transform);
        }

        /// <summary>A place on the map, with the child that the map's curve moves and the UI tracks.</summary>
        private static GameObject Marker(Transform parent, string name, float z, float x = 0f)
        {
            // The marker itself marks the flat place on the map; the child under it is what
            // RelocateChildNode moves and what the UI tracks.
            GameObject marker = SceneKit.Add(parent, name, typeof(RelocateChildNode));
            marker.transform.localPosition = new Vector3(x, 0f, z);
            Transform curved = SceneKit.Add(marker.transform, "Curved").transform;
            marker.GetComponent<RelocateChildNode>().Set("m_node", curved);
            return marker;
        }

        /// <summary>
        /// Recurses through the whole subtree, so every descendant that exists at call time lands
        /// on MapLayer; children added later keep their own layer.
        /// </summary>
        private static void OnMapLayer(Transform t)
        {
            t.gameObject.layer = MapLayer;
            foreach (Transform child in t)
            {
                OnMapLayer(child);
            }
        }

        /// <summary>The map's UI that follows a world marker: shown fully near the camera, fading out and untappable far along the map.</summary>
        private static void Tracking(GameObject go, params Collider[] colliders)
        {
            // With a spacing of 20 the UI starts fading at a distance of 80 and stops at 120; an
            // AnimationCurve with a single key at value 1 evaluates to 1 everywhere, so the scale
            // never changes with distance.
            go.GetComponent<TrackWorldToUISpace>().Set("m_alphaCutOffDistance", MarkerSpacing * 4f).Set("m_maxDistance", MarkerSpacing * 6f)
                .Set("m_colliders", colliders).Set("m_scaleNode", go.transform)
                .Set("m_scaleToDistanceCurve", new AnimationCurve(new Keyframe(0f, 1f)));
        }

        private static GameObject LevelNodePrefab()
        {
            // The prefab gets its own clickable item and collider, and that collider is the one
            // Tracking makes untappable far along the map.
            return SceneKit.Prefab("LevelNode", go =>
            {
                Transform t = go.transform;
                Transform stars = SceneKit.Add(t, "Stars").transform;
                // The stars are three children under one Stars node, listed in order as Star1 to
                // Star3.
                go.GetComponent<LevelNode>().Set("m_uiItem", go.GetComponent<tk2dUIItem>())
                    .Set("m_numberText", SceneKit.Add<tk2dTextMesh>(t, "Number"))
                    .Set("m_stars", new[] { SceneKit.Add(stars, "Star1"), SceneKit.Add(stars, "Star2"), SceneKit.Add(stars, "Star3") })
                    .Set("m_levelLockedHiearchy", SceneKit.Add(t, "Locked")).Set("m_levelCompletedHierarchy", SceneKit.Add(t, "Completed"))
                    .Set("m_levelIsNextGameObject", SceneKit.Add(t, "IsNext"))
                    .Set("m_levelIsNextEligibilityLockGameObject", SceneKit.Add(t, "IsNextEligibilityLocked"))
                    .Set("m_friendDisplayTransform", SceneKit.Add(t, "Friends").transform)
                    .Set("m_eligibilityNode", SceneKit.Add(t, "Eligibility").transform)
                    .Set("m_friendDisplayPrefab", FacebookBuilder.FriendMapDisplay());
                Tracking(go, go.GetComponent<Collider>());
                // Layering comes after every child has been added, so the stars, text and state
                // hierarchies are all drawn by the UI camera.
                OnMapLayer(t);
            }, typeof(tk2dUIItem), typeof(Collider), typeof(TrackWorldToUISpace), typeof(LevelNode));
        }

        private static GameObject AvatarPrefab()
        {
            return SceneKit.Prefab("PlayerMapAvatar", go =>
            {
                SceneKit.Add<tk2dSprite>(go.transform, "Portrait");
                // Called without colliders, so the avatar gets an empty collider array and only
                // fades with distance.
                Tracking(go);
                OnMapLayer(go.transform);
            }, typeof(TrackWorldToUISpace), typeof(PlayerMapAvatar));
        }

        private static GameObject WorldGatePrefab()
        {
            return SceneKit.Prefab("WorldGate", go =>
            {
                GameObject gate = SceneKit.Add(go.transform, "Gate");
                // The gate's button is created under the Gate hierarchy, and its collider is what
                // Tracking disables when the gate is far away.
                tk2dUIItem button = Popups.Button(gate.transform, "GateButton", "Go");
                go.GetComponent<WorldGate>().Set("m_gateHierarchy", gate).Set("m_uiItem", button);
                Tracking(go, button.GetComponent<Collider>());
                OnMapLayer(go.transform);
            }, typeof(TrackWorldToUISpace), typeof(WorldGate));
        }

        /// <summary>The look of a level's lock condition: failing, a tap shows the friend gate popup.</summary>
        private static GameObject FriendGatePrefab()
        {
            // Registered under Map/FriendGate by Register, before any area scene is built.
            return SceneKit.Prefab("FriendGate", go =>
            {
                GameObject fails = SceneKit.Add(go.transform, "Locked");
                // The tap button sits inside the Locked hierarchy, so it only exists within the
                // look shown while the condition fails.
                go.GetComponent<LevelEligibilityNodeView>().Set("m_clickItem", Popups.Button(fails.transform, "GateButton", "Gate"))
                    .Set("m_popupToShow", FriendGatePopup()).Set("m_hierarchyWhenFails", fails)
                    .Set("m_hierarchyWhenPasses", SceneKit.Add(go.transform, "Open"));
                OnMapLayer(go.transform);
            }, typeof(LevelEligibilityNodeView));
        }

        /// <summary>The gate's wait, a slot per friend it needs, and invite, buy gems or wait.</summary>
        private static GameObject FriendGatePopup()
        {
            return Popups.Make(typeof(FriendGateDisplayPopup), go =>
            {
                Transform t = go.transform;
                // Three friend slots, Friend1 to Friend3, all hidden when the popup is built.
                GameObject[] slots = Enumerable.Range(1, 3).Select(i => SceneKit.Add(t, "Friend" + i)).ToArray();
                foreach (GameObject slot in slots)
                {
                    slot.SetActive(false);
                }
                go.GetComponent<FriendGateDisplayPopup>().Set("m_timerDisplay", SceneKit.Add<tk2dTextMesh>(t, "Timer"))
                    .Set("m_friendHierarchies", slots).Set("m_bodyText", SceneKit.Add<tk2dTextMesh>(t, "Body"))
                    .Set("m_bodyNamedText", "friend_gate_body")
                    .Set("m_inviteFriendsButton", Popups.Button(t, "InviteFriendsButton", "Invite Friends"))
                    .Set("m_buyGemsButton", Popups.Button(t, "BuyGemsButton", "Buy Gems"))
                    .Set("m_waitButton", Popups.Button(t, "WaitButton", "Wait"));
            });
        }

        /// <summary>The map screen of the Bootstrap scene: what shows over the map.</summary>
        public static void BuildHud(Transform mapScreen, Transform managers)
        {
            // Shown whenever the lives are too many for a refill, not only when they are full.
            GameObject cannotGetLives = Popups.Notice("CannotGetLivesPopup", null);
            // Whenever the callback runs, it looks up a child named Text on the notice, so it
            // depends on Popups.Notice creating a child with that name.
            LanguageProvider.Instance.GetNamedText("cannot_get_lives_body", text => cannotGetLives.transform.Find("Text").GetComponent<tk2dTextMesh>().text = text);
            // The same cannot-get-lives popup goes both to the lives popup and to the life display
            // below.
            GameObject livesPopup = LivesPopup(cannotGetLives);

            GameObject lives = SceneKit.Add(mapScreen, "Lives", typeof(LifeDisplayControl));
            lives.GetComponent<LifeDisplayControl>().Set("m_lifeButton", SceneKit.Add<tk2dUIItem>(lives.transform, "LivesButton"))
                .Set("m_livesValueText", SceneKit.Add<tk2dTextMesh>(lives.transform, "Value"))
                .Set("m_getLivesPopup", livesPopup).Set("m_cannotGetLivesPopup", cannotGetLives);
            GameObject livesGifts = SceneKit.Add(lives.transform, "LivesGiftsToaster");
            // The gift toaster component sits on the lives object itself, while the toaster it
            // shows and hides is a child of it.
            lives.AddComponent<LifeGiftReceivedToaster>().Set("m_toaster", livesGifts).Set("m_textMesh", SceneKit.Add<tk2dTextMesh>(livesGifts.transform, "Count"));

            // Unity's GetComponent<SmartCounterFetch> inside CurrencyCounter finds a component of
            // that type or of a type derived from it, so the counter reads from whichever fetch
            // component is passed in here.
            GameObject softCurrency = CurrencyCounter(mapScreen, "SoftCurrency", typeof(SmartCounterFetchCurrentSilver));
            softCurrency.AddComponent<SoftCurrencyDisplayController>().Set("m_uiItem", Popups.Button(softCurrency.transform, "BeansButton", "Beans"))
                .Set("m_popupPrefab", Popups.Notice("SoftCurrencyPopup", "Beans are won in rounds and spent in the shop."));
            GameObject hardCurrency = CurrencyCounter(mapScreen, "HardCurrency", typeof(SmartCounterFetchCurrentGold), typeof(HardCurrencyDisplayController));
            // The hard currency display's component is requested from CurrencyCounter, unlike the
            // soft one, whose display controller is added afterwards.
            hardCurrency.GetComponent<HardCurrencyDisplayController>().Set("m_getHardCurrencyButton", Popups.Button(hardCurrency.transform, "GetMoreButton", "+"));

            GameObject settings = SceneKit.Add(mapScreen, "Settings", typeof(SettingsButtonController));
            settings.GetComponent<SettingsButtonController>().Set("m_uiItem", Popups.Button(settings.transform, "SettingsButton", "Settings"));

            GameObject shop = SceneKit.Add(mapScreen, "Shop", typeof(ShowShopButton));
            GameObject shopHierarchy = SceneKit.Add(shop.transform, "ShopHierarchy");
            // The shop button sits inside the hierarchy that ShowShopButton is given, as does the
            // new-items toaster below it.
            shop.GetComponent<ShowShopButton>().Set("m_hierarchy", shopHierarchy).Set("m_uiItem", Popups.Button(shopHierarchy.transform, "ShopButton", "Shop"));
            GameObject newItems = SceneKit.Add(shopHierarchy.transform, "NewItemsToaster");
            shop.AddComponent<ShopToaster>().Set("m_toasterHierarchy", newItems).Set("m_numberText", SceneKit.Add<tk2dTextMesh>(newItems.transform, "Count"));

            ReturnToMainMenu mainMenu = SceneKit.Add<ReturnToMainMenu>(mapScreen, "MainMenu");
            mainMenu.Set("m_uiItem", Popups.Button(mainMenu.transform, "MainMenuButton", "Main Menu"));
            GameObject debug = SceneKit.Add(mapScreen, "DebugButton", typeof(ShowDebugPanelPopupButton));
            debug.GetComponent<ShowDebugPanelPopupButton>().Set("m_uiItem", Popups.Button(debug.transform, "Button", "Debug"));

            GameObject hubMap = SceneKit.Add(mapScreen, "HubMap", typeof(BackToHubMapButtonController));
            GameObject hubMapHierarchy = SceneKit.Add(hubMap.transform, "HubMapHierarchy");
            // The map button sits inside the hierarchy given to the controller, and the world map
            // popup is built once here.
            hubMap.GetComponent<BackToHubMapButtonController>().Set("m_uiItem", Popups.Button(hubMapHierarchy.transform, "MapButton", "World Map"))
                .Set("m_mapButtonHierarchy", hubMapHierarchy).Set("m_mapPopUp", MiniMapPopup());

            GameObject backToMain = SceneKit.Add(mapScreen, "BackToMainWorld", typeof(BackToMainWorldButton));
            GameObject backHierarchy = SceneKit.Add(backToMain.transform, "BackHierarchy");
            backToMain.GetComponent<BackToMainWorldButton>().Set("m_backToMainLevelSetHierarchy", backHierarchy)
                .Set("m_mainButton", Popups.Button(backHierarchy.transform, "BackButton", "Back"));

            GameObject offer = SceneKit.Add(mapScreen, "Offer", typeof(MapOfferButton));
            GameObject offerHierarchy = SceneKit.Add(offer.transform, "OfferHierarchy");
            offer.GetComponent<MapOfferButton>().Set("m_hierarchy", offerHierarchy).Set("m_uiItem", Popups.Button(offerHierarchy.transform, "OfferButton", "Offer"))
                .Set("m_offerCountdown", SceneKit.Add<tk2dTextMesh>(offerHierarchy.transform, "Countdown")).Set("m_offerPopupPrefab", Popups.ShopOffer());

            // The other builders add their parts to the same map screen only after this HUD's own
            // parts are in place.
            InboxBuilder.BuildHud(mapScreen, managers);
            RewardsBuilder.BuildHud(mapScreen, managers);
            ExtrasBuilder.BuildHud(mapScreen, managers);
            FacebookBuilder.BuildHud(mapScreen, managers);

            // The coordinator sits on the managers' parent; the lives popup given to it is the
            // same object that the life display opens.
            managers.parent.GetComponent<GameFlowCoordinator>().Set("m_preGamePopupPrefab", PreGamePopup())
                .Set("m_livesPopupPrefab", livesPopup).Set("m_settingsPopupPrefab", SettingsPopup());
        }

        /// <summary>A currency's count, kept up to date from its counter.</summary>
        private static GameObject CurrencyCounter(Transform parent, string name, params System.Type[] components)
        {
            // Concat appends SmartCounterDisplay to the types the caller passes, so every currency
            // counter also gets the display.
            GameObject counter = SceneKit.Add(parent, name, components.Concat(new[] { typeof(SmartCounterDisplay) }).ToArray());
            // A format of "{0}" shows the bare count.
            counter.GetComponent<SmartCounterDisplay>().Set("m_textMesh", SceneKit.Add<tk2dTextMesh>(counter.transform, "Value"))
                .Set("m_format", "{0}").Set("m_smartCounter", counter.GetComponent<SmartCounterFetch>());
            return counter;
        }


        private static GameObject LivesPopup(GameObject cannotGetLives)
        {
            return Popups.Make(typeof(LivesPopup), go =>
            {
                GameObject cost = SceneKit.Add(go.transform, "Cost", typeof(CostLabelDisplayController));
                cost.GetComponent<CostLabelDisplayController>().Set("m_textMesh", SceneKit.Add<tk2dTextMesh>(cost.transform, "Value"));
                // The buy button and the cost label arrays each hold one element, in the same
                // order; the video offer rewards lives, with an amount of 1.
                go.GetComponent<LivesPopup>().Set("m_buyButtons", new[] { Popups.Button(go.transform, "RefillButton", "Refill Lives") })
                    .Set("m_costLabelDisplays", new[] { cost.GetComponent<CostLabelDisplayController>() })
                    .Set("m_cannotGetLivesPopup", cannotGetLives).Set("m_offerVideoPopup",
                        Popups.WatchAdForGems(null, "Watch a video for free lives?", WatchAdForGemsPopup.RewardType.Lives, 1))
                    .Set("m_dismissButtons", new[] { Popups.Button(go.transform, "CloseButton", "Close") });
                SceneKit.Add<tk2dTextMesh>(go.transform, "Title").text = "Out of Lives";
                // The Facebook parts are added once the popup's own children exist.
                FacebookBuilder.AddToLivesPopup(go.transform);
            });
        }

        /// <summary>The level's stars and their scores, the colour boosts to pick, and play and close.</summary>
        private static GameObject PreGamePopup()
        {
            return Popups.Make(typeof(PreGamePopup), go =>
            {
                GameObject score = SceneKit.Add(go.transform, "Score", typeof(ScoreDisplay));
                // Three stars and three score texts, created in the same order, so star i goes
                // with score text i.
                score.GetComponent<ScoreDisplay>()
                    .Set("m_stars", Enumerable.Range(1, 3).Select(i => SceneKit.Add(score.transform, "Star" + i)).ToArray())
                    .Set("m_starScoreTexts", Enumerable.Range(1, 3).Select(i => SceneKit.Add<tk2dTextMesh>(score.transform, "StarScore" + i)).ToArray());

                // The boost picker is built under the popup, and its BoostImpController is handed
                // to PreGamePopup below.
                GameObject boosts = Popups.BoostImps(go.transform);

                go.GetComponent<PreGamePopup>().Set("m_scoreDisplay", score.GetComponent<ScoreDisplay>())
                    .Set("m_playButton", Popups.Button(go.transform, "PlayButton", "Play"))
                    .Set("m_closeButton", Popups.Button(go.transform, "CloseButton", "Close"))
                    .Set("m_boostSelectionController", boosts.GetComponent<BoostImpController>());
                FacebookBuilder.AddToPreGamePopup(go.transform);
            });
        }

        /// <summary>The map's settings: music, sound and hints, deleting progress, and close.</summary>
        private static GameObject SettingsPopup()
        {
            return SceneKit.Prefab("SettingsPopup", go =>
            {
                Transform t = go.transform;
                MusicToggleButtonController music = SceneKit.Add<MusicToggleButtonController>(t, "Music");
                // Music and sound use the same controller type, and only the m_music flag tells
                // them apart: true here, false for sound.
                music.Set("m_music", true).Set("m_toggle", Toggle(music.transform, "MusicToggle", "Music"));
                MusicToggleButtonController sound = SceneKit.Add<MusicToggleButtonController>(t, "Sound");
                sound.Set("m_music", false).Set("m_toggle", Toggle(sound.transform, "SoundToggle", "Sound"));
                HintsToggleButtonController hints = SceneKit.Add<HintsToggleButtonController>(t, "Hints");
                hints.Set("m_toggle", Toggle(hints.transform, "HintsToggle", "Hints"));
                DeleteProgressButton delete = SceneKit.Add<DeleteProgressButton>(t, "DeleteProgress");
                delete.Set("m_uiItem", Popups.Button(delete.transform, "DeleteProgressButton", "Delete Progress"));
                VersionNumbersLabel version = SceneKit.Add<VersionNumbersLabel>(t, "Version");
                version.Set("m_textMesh", SceneKit.Add<tk2dTextMesh>(version.transform, "Text"));
                // The close button is given to the popup's own dismiss list, after the toggles and
                // the delete button.
                go.GetComponent<UIPopUp>().Set("m_dismissButtons", new[] { Popups.Button(t, "CloseButton", "Close") });
                FacebookBuilder.AddToSettingsPopup(t);
                ExtrasBuilder.AddToSettingsPopup(t);
            }, typeof(UIPopUp));
        }

        private static tk2dUIToggleButton Toggle(Transform parent, string name, string label)
        {
            // The toggle is created with its own tk2dUIItem, which it receives as its input item
            // on the return line.
            tk2dUIToggleButton toggle = SceneKit.Add(parent, name, typeof(tk2dUIItem), typeof(tk2dUIToggleButton)).GetComponent<tk2dUIToggleButton>();
            SceneKit.Add<tk2dTextMesh>(toggle.transform, "Label").text = label;
            return toggle.Set("m_uiItem", toggle.GetComponent<tk2dUIItem>());
        }

        /// <summary>The world map: a section per area of the main level set, to travel to any unlocked one.</summary>
        private static GameObject MiniMapPopup()
        {
            return Popups.Make(typeof(MiniMapPopulator), go =>
            {
                GameObject content = SceneKit.Add(go.transform, "Content", typeof(LayoutGrid));
                // The scroll area scrolls the Content object, whose LayoutGrid also lays out the
                // sections.
                tk2dUIScrollableArea scrollArea = SceneKit.Add<tk2dUIScrollableArea>(go.transform, "ScrollArea").Set("m_contentContainer", content);
                GameObject section = AreaSectionPrefab();
                // The same section prefab serves both the first section and every other one.
                go.GetComponent<MiniMapPopulator>().Set("m_contentPosition", content.transform).Set("m_layoutGrid", content.GetComponent<LayoutGrid>())
                    .Set("m_miniMapSectionPrefab", section).Set("m_miniMapFirstSectionPrefab", section).Set("m_scrollableArea", scrollArea);
                go.GetComponent<UIPopUp>().Set("m_dismissButtons", new[] { Popups.Button(go.transform, "CloseButton", "Close") });
            });
        }

        private static GameObject AreaSectionPrefab()
        {
            return SceneKit.Prefab("AreaSection", go =>
            {
                Transform t = go.transform;
                // The name text, the stars text and the locked and unlocked hierarchies are all
                // children of the section, and its own tk2dUIItem takes the tap.
                go.GetComponent<AreaNode>().Set("m_nameText", SceneKit.Add<tk2dTextMesh>(t, "Name"))
                    .Set("m_starsText", SceneKit.Add<tk2dTextMesh>(t, "Stars")).Set("m_uiItem", go.GetComponent<tk2dUIItem>())
                    .Set("m_lockedHierarchy", SceneKit.Add(t, "Locked")).Set("m_unlockedHierarchy", SceneKit.Add(t, "Unlocked"));
            }, typeof(tk2dUIItem), typeof(AreaNode));
        }
    }
}
