using System.Linq;
using UnityEngine;
using ZalviZo;

namespace Player
{
    /// <summary>Map life (imps, bottles, parallax, night and day, the frog), time-limited events, the watch app and the asset debugger.</summary>
    public static class MapLifeBuilder
    {
        /// <summary>The shipped time-limited event, whose level set has its own area map.</summary>
        public const string EventPath = "Events/Halloween";

        /// <summary>The area data of the event's level set.</summary>
        public const string EventAreaData = "Areas/HalloweenAreaData";

        /// <summary>What the Bootstrap scene holds for these jobs (root: the Bootstrap root; managers: its managers).</summary>
        public static void Build(Transform root, Transform managers)
        {
            // The debug build profile shows the console beside the debug button.
            SceneKit.Get<BuildProfile>(Get<BuildConfig>(managers), "m_selectedBuildProfile").m_showConsole = true;
            FpsDisplay fps = SceneKit.Add<FpsDisplay>(managers, "FpsDisplay");
            SceneKit.Add<AssetVersionDebugger>(managers, "AssetVersionDebugger").Set("m_fpsDisplay", fps)
                .Set("m_assetCatalogue", Get<AssetVersionCatalogue>(managers));

            // A bump is a jolt past gravity's 1 g, which a still device reads all the time.
            SceneKit.Add<SetLiquidAngle>(managers, "SetLiquidAngle").Set("m_bumpThresholdValue", 1.5f);
            SceneKit.Add<TappableImpRegenController>(managers, "TappableImpRegenController");
            Get<AreaDataManager>(managers).Set("m_builtInAreaData", new[]
            {
                new AllAreaDataReference(null) { ResourcePath = "Areas/DailyChallengeAreaData" },
                new AllAreaDataReference(null) { ResourcePath = EventAreaData }
            });
            Get<ShowMinimumValidVersionPopup>(managers).Set("m_clientOutOfDatePopup", ClientOutOfDatePopup());
            Get<CheckForWatchBrew>(managers).Set("m_brewReceivedPopup", WatchBrewPopup());
        }

        /// <summary>What each area map scene holds for these jobs (areaRoot: the scene's root; mapUI: its UI on the map layer).</summary>
        public static void BuildMap(Transform areaRoot, Transform mapUI, string sceneName)
        {
            Transform world = areaRoot.Find("MapWorld");
            BuildImps(areaRoot, mapUI, world);
            BuildBottles(world);
            BuildFrog(world);
            BuildSky(areaRoot);
            SceneKit.Add<ReloadDownloadableAssetGesture>(areaRoot, "ReloadGesture");

            ImpCharacterController imp = SceneKit.Add<ImpCharacterController>(mapUI, "MapImp");
            AnimationClip impIdle = Clip("Idle", 2f, true);
            AnimationClip impTap = Clip("Tap", 1f);
            imp.Set("m_cooldownTime", 2f).Set("m_audioEventName", "IMP_TAP").Set("m_uiItem", Popups.Button(imp.transform, "ImpButton", "Imp"))
                .Set("m_animation", Animation(imp.gameObject, impIdle, impTap)).Set("m_idleAnimation", impIdle).Set("m_onTapAnimation", impTap);
            imp.transform.localPosition = new Vector3(Screen.width * 0.85f, Screen.height * 0.2f, 0f);

            // The way into the event's level set, on the maps outside it.
            AllAreaData eventAreas = Resources.Load<AllAreaData>(EventAreaData);
            if (sceneName != SceneKit.Get<string>(eventAreas.GetArea(0), "m_nameOfMapScene"))
            {
                LevelSetSelectButton eventButton = SceneKit.Add<LevelSetSelectButton>(mapUI, "EventButton");
                eventButton.Set("m_levelSetToSwitchTo", eventAreas.GetLevelSetReference()).Set("m_activeEvent", Resources.Load<ActiveEvent>(EventPath))
                    .Set("m_uiItem", Popups.Button(eventButton.transform, "EnterEventButton", "Halloween"));
                eventButton.transform.localPosition = new Vector3(Screen.width * 0.85f, Screen.height * 0.8f, 0f);
            }
        }

        /// <summary>The sky behind the map: night turns to day and back, the background for the area, and a layer that moves as the phone tilts.</summary>
        private static void BuildSky(Transform areaRoot)
        {
            GameObject sky = SceneKit.Add(areaRoot, "Sky", typeof(BackForwardNightDay), typeof(BackgroundSelection));
            sky.GetComponent<BackForwardNightDay>().Set("m_night", new Color(0.1f, 0.1f, 0.3f)).Set("m_day", new Color(0.5f, 0.8f, 1f))
                .Set("m_camera", areaRoot.Find("WorldCamera").GetComponent<Camera>()).Set("m_animMat", new Material(Shader.Find("Sky")))
                .Set("m_min", 100f).Set("m_max", 120f);
            sky.GetComponent<BackgroundSelection>().Set("m_backgroundRenderer", SceneKit.Add<MeshRenderer>(sky.transform, "Background"))
                .Set("m_fallbackName", "MapBackground");
            SceneKit.Add<DeviceTiltParallaxController>(sky.transform, "Parallax").Set("m_tiltMultiplier", 2f);
        }

        private static T Get<T>(Transform parent) where T : Component
        {
            return parent.GetComponentInChildren<T>(true);
        }

        /// <summary>
        /// The imps: spawn areas on a flat walking ground beside the map (the populator bends each imp onto the curved
        /// map as it scrolls), one by the start of the map and one further along, and the tap handlers over them.
        /// </summary>
        private static void BuildImps(Transform areaRoot, Transform mapUI, Transform world)
        {
            GameObject imps = SceneKit.Add(areaRoot, "Imps", typeof(ImpCache), typeof(ImpPopulator));
            imps.GetComponent<ImpCache>().Set("m_xImps", 4).Set("m_yImps", 2);
            SpawnArea(imps.transform, "ImpSpawnArea1", new Vector3(6f, 0f, -10f), 3, 2);
            SpawnArea(imps.transform, "ImpSpawnArea2", new Vector3(-6f, 0f, 50f), 2, 1);
            imps.GetComponent<ImpPopulator>().Set("m_impRootPrefab", ImpRootPrefab()).Set("m_impAvatarPrefab", ImpAvatarPrefab())
                .Set("m_impTapHandlerPrefab", ImpTapHandlerPrefab()).Set("m_mapOffsetNode", world).Set("m_mapCurve", world.GetComponent<MapCurve>())
                .Set("m_mapUIContentHolderTransform", mapUI.Find("MapContentHolder"))
                .Set("m_3dCameras", new[] { areaRoot.Find("WorldCamera").GetComponent<Camera>() })
                .Set("m_uiCamera", areaRoot.Find("MapUICamera").GetComponent<Camera>());
        }

        private static void SpawnArea(Transform parent, string name, Vector3 position, int maxImps, int maxMoving)
        {
            ImpSpawnArea area = SceneKit.Add<ImpSpawnArea>(parent, name);
            area.transform.localPosition = position;
            area.Set("m_maxImps", maxImps).Set("m_maxRadius", 4f).Set("m_maxMovingImps", maxMoving);
        }

        private static GameObject ImpRootPrefab()
        {
            return SceneKit.Prefab("ImpRoot", go =>
            {
                go.GetComponent<NavMeshAgent>().Set("m_speed", 1.5f);
                go.GetComponent<ImpNavBehaviour>().Set("m_agent", go.GetComponent<NavMeshAgent>());
            }, typeof(NavMeshAgent), typeof(ImpNavBehaviour));
        }

        private static GameObject ImpAvatarPrefab()
        {
            return SceneKit.Prefab("ImpAvatar", go =>
            {
                GameObject body = SceneKit.Add(go.transform, "Body", typeof(MeshFilter), typeof(MeshRenderer));
                body.GetComponent<MeshFilter>().sharedMesh = new Mesh { name = "Imp", uv = new[] { Vector2.zero, Vector2.up, Vector2.one, Vector2.right } };
                GameObject tapIcon = SceneKit.Add(go.transform, "TapIcon", typeof(tk2dSprite));
                tapIcon.SetActive(false);
                AnimationClip idle = Clip("Idle", 2f, true);
                AnimationClip walk = Clip("Walk", 1f, true);
                AnimationClip[] misc = { Clip("Wave", 1.5f), Clip("Jump", 1f) };
                go.GetComponent<ImpDisplayBehaviour>().Set("m_animation", Animation(go, idle, walk, misc[0], misc[1]))
                    .Set("m_idleAnim", idle).Set("m_walkAnim", walk).Set("m_miscAnims", misc)
                    .Set("m_hideNode", body).Set("m_tapIcon", tapIcon);
            }, typeof(ImpDisplayBehaviour));
        }

        /// <summary>The imp's tap area on the map's UI, over the imp, shown while the imp holds a reward.</summary>
        private static GameObject ImpTapHandlerPrefab()
        {
            return SceneKit.Prefab("ImpTapHandler", go =>
            {
                GameObject tappable = SceneKit.Add(go.transform, "Tappable");
                tk2dUIItem button = Popups.Button(tappable.transform, "TapButton", "Lost Imp");
                go.GetComponent<ImpTapHandler>().Set("m_tappableHierarchy", tappable).Set("m_uiItem", button)
                    .Set("m_trackWorldToUISpace", go.GetComponent<TrackWorldToUISpace>());
                go.GetComponent<TrackWorldToUISpace>().Set("m_alphaCutOffDistance", 80f).Set("m_maxDistance", 120f)
                    .Set("m_colliders", new[] { button.GetComponent<Collider>() }).Set("m_scaleNode", go.transform)
                    .Set("m_scaleToDistanceCurve", new AnimationCurve(new Keyframe(0f, 1f)));
                OnMapLayer(go.transform);
            }, typeof(TrackWorldToUISpace), typeof(ImpTapHandler));
        }

        /// <summary>Jam bottles along the map: their liquid sways with the phone and glints as it turns.</summary>
        private static void BuildBottles(Transform world)
        {
            Material glass = new Material(Shader.Find("Bottle"));
            for (int i = 1; i <= 2; i++)
            {
                GameObject bottle = SceneKit.Add(world, "Bottle" + i, typeof(BottleLiquidController), typeof(BumpLiquidOnPhysics), typeof(Collider));
                bottle.transform.localPosition = new Vector3(i % 2 == 0 ? 10f : -10f, 0f, 30f * i);
                Transform liquid = SceneKit.Add(bottle.transform, "Liquid").transform;
                Renderer[] renderers = new[] { "Stencil", "LiquidMesh", "Bubbles" }.Select(n =>
                {
                    GameObject part = SceneKit.Add(liquid, n, typeof(MeshFilter), typeof(MeshRenderer));
                    part.GetComponent<MeshFilter>().sharedMesh = new Mesh { name = n, vertices = new Vector3[4] };
                    return (Renderer)part.GetComponent<MeshRenderer>().Set("m_sharedMaterial", glass);
                }).ToArray();
                bottle.GetComponent<BottleLiquidController>().Set("m_liquidTransform", liquid).Set("m_stencilRenderers", renderers)
                    .Set("m_simpleShader", Shader.Find("Liquid")).Set("m_complexShader", Shader.Find("LiquidComplex"));
                bottle.GetComponent<BumpLiquidOnPhysics>().Set("m_liquidController", bottle.GetComponent<BottleLiquidController>());
                GameObject glint = SceneKit.Add(bottle.transform, "Glint", typeof(tk2dSprite), typeof(tk2dSpriteAnimator), typeof(GlintController));
                glint.GetComponent<tk2dSpriteAnimator>().Set("m_defaultClip", new tk2dSpriteAnimationClip
                {
                    frames = Enumerable.Range(1, 8).Select(f => "glint_" + f).ToArray(), fps = 0f
                });
                glint.GetComponent<GlintController>().Set("m_rotationalGlintAnim", glint.GetComponent<tk2dSpriteAnimator>());
            }
        }

        /// <summary>The frog by the pond: its idle animation makes it hop now and then, which plays its sprite frames.</summary>
        private static void BuildFrog(Transform world)
        {
            GameObject frog = SceneKit.Add(world, "Frog", typeof(tk2dSprite), typeof(tk2dSpriteAnimator), typeof(FrogAnim));
            frog.transform.localPosition = new Vector3(-8f, 0f, 12f);
            frog.GetComponent<tk2dSpriteAnimator>().Set("m_defaultClip", new tk2dSpriteAnimationClip { frames = new[] { "frog_sit", "frog_jump", "frog_air", "frog_land" }, fps = 12f });
            frog.GetComponent<FrogAnim>().Set("m_spriteToAnim", frog.GetComponent<tk2dSpriteAnimator>());
            AnimationClip idle = Clip("FrogIdle", 4f, true);
            idle.AddEvent(new AnimationEvent { functionName = "Hop", time = 3f });
            Animation(frog, idle);
        }

        private static AnimationClip Clip(string name, float length, bool loop = false)
        {
            return new AnimationClip { name = name, length = length, wrapMode = loop ? WrapMode.Loop : WrapMode.Once };
        }

        /// <summary>An Animation on the object holding the clips, the first its default (played automatically).</summary>
        private static Animation Animation(GameObject go, params AnimationClip[] clips)
        {
            return go.AddComponent<Animation>().Set("m_clip", clips[0]).Set("m_clips", clips);
        }

        private static void OnMapLayer(Transform t)
        {
            t.gameObject.layer = MapScenes.MapLayer;
            foreach (Transform child in t)
            {
                OnMapLayer(child);
            }
        }

        /// <summary>A version below the config's minimum: the player is asked to update, and cannot play on.</summary>
        private static GameObject ClientOutOfDatePopup()
        {
            return SceneKit.Prefab("ClientOutOfDatePopup", go =>
            {
                SceneKit.Add<tk2dTextMesh>(go.transform, "Text").text = "A new version of the game is out. Please update to keep playing.";
                GoToAppStoreButtonController update = SceneKit.Add<GoToAppStoreButtonController>(go.transform, "Update");
                update.Set("m_androidAppStoreUrlKey", "ANDROID_APP_STORE_URL").Set("m_iosAppStoreUrlKey", "ANDROID_APP_STORE_URL")
                    .Set("m_uiItem", Popups.Button(update.transform, "UpdateButton", "Update"));
            }, typeof(UIPopUp));
        }

        /// <summary>Gem potions brewed on the watch: their gems, collected with one button.</summary>
        private static GameObject WatchBrewPopup()
        {
            return Popups.Make(typeof(ReceivedWatchBrewPopup), go =>
            {
                SceneKit.Add<tk2dTextMesh>(go.transform, "Title").text = "Watch Brew";
                go.GetComponent<ReceivedWatchBrewPopup>().Set("m_popup", go.GetComponent<UIPopUp>())
                    .Set("m_uiItem", Popups.Button(go.transform, "CollectButton", "Collect"))
                    .Set("m_textMesh", SceneKit.Add<tk2dTextMesh>(go.transform, "Body")).Set("m_namedTextKey", "watch_brew_received");
            });
        }
    }
}
