/*
 * Builds a playable forest scene entirely in code and exposes a few hooks to drive and inspect it.
 * Build registers the input actions and creates the shared assets: one skeleton, an animation
 * mapping, traveller skins, two dialog actors and the conversation. It then builds the camera rig,
 * the systems, the HUD and one area per index, all under a root that stays inactive, and fills
 * every component through Host.SetField. GameArea and Game are wired last because they take the
 * lists BuildArea fills, such as Areas and FocusListeners. After Activate, RunOpening, Press,
 * currentArea and subtitlesShown let a caller step frames, hold buttons and read back what the
 * game shows.
 */
using System.Collections.Generic;
using Cinemachine;
using MelvaTor;
using MelvaTor.Rendering;
using ObvoLin.Animation;
using ObvoLin.DialogSystem;
using ObvoLin.Input;
using ObvoLin.Lipsync;
using ObvoLin.Splines;
using Rewired;
using Spine;
using Spine.Unity;
using TMPro;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Splines;

namespace Example
{
    /// <summary>
    /// The game's scene, built in code as the scene file would hold it: the Game with its GameArea
    /// and forest areas (a tree, a traveller pool, a path, a camera and the forest conversation
    /// each), the dialog system, the input wrapper, the screen transition, the HUD and the main
    /// camera. Fields are set while the scene root is inactive, so every Awake sees them.
    /// </summary>
    public class ForestScene
    {
        /// <summary>
        /// These are indices into the action list passed to ReInput.SetActions in Build, and Press
        /// hands them to SetButton; reordering that list changes what each constant means.
        /// </summary>
        public const int ButtonNext = 0;
        public const int ButtonPrevious = 1;
        public const int ButtonInteract = 6;
        public const int ButtonCancel = 7;

        public MelvaTor.Game Game;
        public GameArea Area;
        /// <summary>
        /// Areas, Trees, Travellers and AreaCameras are filled together, one entry per area index,
        /// so index i in each list belongs to the same area.
        /// </summary>
        public List<ForestArea> Areas = new List<ForestArea>();
        public List<GameActor> Trees = new List<GameActor>();
        /// <summary>
        /// Each inner list is the two travellers of one area's pool, in the order they were
        /// created.
        /// </summary>
        public List<List<GameActor>> Travellers = new List<List<GameActor>>();
        public List<CinemachineVirtualCamera> AreaCameras = new List<CinemachineVirtualCamera>();
        public CinemachineBrain Brain;
        public Conversation Conversation;
        public DialogActor Guywood;
        public DialogActor Traveller;
        public TMP_Text HpView;
        public TMP_Text InspiredView;
        public TMP_Text TravelersView;
        public ScreenTransitionFeature Transition;
        public SubtitleView Subtitles;
        /// <summary>
        /// The components GameArea fans the focus calls out to, in order.
        /// </summary>
        public List<Component> FocusListeners = new List<Component>();
        /// <summary>
        /// The parent of every object Build makes; it stays inactive until Activate.
        /// </summary>
        public GameObject Root;

        /// <summary>
        /// Names repeat once there are more areas than names: index 3 gives 3 % 3 = 0, so the
        /// fourth area is named "Mossy Hollow" again.
        /// </summary>
        private static readonly string[] AreaNames = { "Mossy Hollow", "Birch Ridge", "Fern Creek" };

        /// <summary>
        /// Node ids and lines of the forest conversation: 37 passing, 38 talking (and leaving),
        /// 39 cancelled, 40 knocked out, 41 umbrella.
        /// </summary>
        private static readonly (int id, bool tree, string line, int next)[] Lines =
        {
            (37, false, "Traveller: Oh! A tree that talks?", 38),
            (38, true, "Guywood: Sit with me a while, and tell me of the road.", -1),
            (39, false, "Traveller: Sorry, I must be going.", -1),
            (40, true, "Guywood: Ow! That was my root.", -1),
            (41, false, "Traveller: No need, I have an umbrella.", -1),
        };

        /// <summary>
        /// Builds the scene and, unless activate is false, loads it (activates its root, so every
        /// Awake runs); the first frame then starts the game.
        /// </summary>
        public static ForestScene Build(int areaCount = 3, bool activate = true)
        {
            Host.Boot(typeof(MelvaTor.Game).Assembly);
            // The action ids the code reads: 0 and 1 switch areas, 2 to 5 drive the UI selection
            // groups (their defaults), 6 interacts and 7 cancels.
            ReInput.SetActions("Next", "Previous", "UIHorizontal", "UIVertical", "UISubmit", "UICancel", "Interact", "Cancel");

            // The root is deactivated before the first child or component is added; otherwise each
            // AddComponent would wake its component before its fields are set.
            var scene = new ForestScene();
            var root = new GameObject("Forest scene");
            root.SetActive(false);
            scene.Root = root;

            // A single skeleton is shared by every actor and by the mapping and skin mixer, so the
            // skin and animation names must match those added in BuildSkeleton.
            SkeletonDataAsset skeleton = BuildSkeleton();
            AnimationTreeMapping mapping = BuildMapping(skeleton);
            var skins = ScriptableObject.CreateInstance<MixMatchSkin>();
            skins.name = "Traveller skins";
            skins.Data = skeleton;
            skins._Base = new[] { new MixMatchSkin.SkinConfig { SkinName = "base" } };
            // The mixer offers one base, two body, one bag and two hat configs; every SkinName
            // here is one of the skins BuildSkeleton adds.
            skins._Body = new[] { new MixMatchSkin.SkinConfig { SkinName = "coat" }, new MixMatchSkin.SkinConfig { SkinName = "cloak" } };
            skins._Bag = new[] { new MixMatchSkin.SkinConfig { SkinName = "satchel" } };
            skins._Hat = new[] { new MixMatchSkin.SkinConfig { SkinName = "hood" }, new MixMatchSkin.SkinConfig { SkinName = "cap" } };

            // Both dialog actors must exist before BuildConversation, which assigns them to nodes,
            // and before BuildArea, which reads their lipsync data for each GameActor.
            scene.Guywood = CreateActor("Guywood", 0, true);
            scene.Traveller = CreateActor("Traveller", 1, false);
            scene.Conversation = BuildConversation(scene.Guywood, scene.Traveller);

            // Main camera with its brain and the game camera that switches gameplay cameras.
            var camRef = ScriptableObject.CreateInstance<GameCameraReference>();
            var cameraGo = Child(root, "Main Camera");
            cameraGo.tag = "MainCamera";
            // The main camera sits in front of the z = 0 plane that the areas and paths lie in.
            cameraGo.transform.position = new Vector3(0, 0, -10);
            var camera = cameraGo.AddComponent<Camera>();
            camera.orthographic = true;
            scene.Brain = cameraGo.AddComponent<CinemachineBrain>();
            var follow = Child(root, "Camera target");
            // The default virtual camera follows the empty "Camera target" object; the area
            // cameras built later take over when enabled.
            var defaultCam = Child(root, "Default camera").AddComponent<CinemachineVirtualCamera>();
            defaultCam.Follow = follow.transform;
            var gameCamera = cameraGo.AddComponent<GameCamera>();
            Host.SetField(gameCamera, "_brain", scene.Brain);
            Host.SetField(gameCamera, "_defaultCamera", defaultCam);
            Host.SetField(gameCamera, "m_cam", camera);
            Host.SetField(gameCamera, "m_camRef", camRef);

            // Systems: dialog system, input and the screen transition.
            var systems = Child(root, "Systems");
            // The database holds only the forest conversation, and the actor lookup knows only
            // Guywood and the traveller, with Guywood as the player.
            var dialog = systems.AddComponent<DialogSystem>();
            dialog.Database = ScriptableObject.CreateInstance<ConversationDatabase>();
            dialog.Database.Conversations = new List<Conversation> { scene.Conversation };
            dialog.Actors = ScriptableObject.CreateInstance<ActorLookup>();
            Host.SetField(dialog.Actors, "_availableActors", new List<DialogActor> { scene.Guywood, scene.Traveller });
            dialog.InitSettings = new DialogSystemInternal.DialogSystemSettings { Player = scene.Guywood };
            Host.SetField(systems.AddComponent<InputWrapper>(), "_buttonMapping", ScriptableObject.CreateInstance<InputButtonMapping>());
            var material = new Material((Shader)null);
            material.name = "Screen transition";
            Host.SetField(systems.AddComponent<CameraTransitionEffect>(), "m_mat", material);
            // Creating the feature runs its OnEnable, which hands it to CameraTransitionEffect; it
            // is created after the effect component has been added.
            scene.Transition = ScriptableObject.CreateInstance<ScreenTransitionFeature>();

            // HUD.
            var hud = Child(root, "HUD");
            hud.AddComponent<Canvas>();
            // These texts start empty until the game writes them; RunOpening waits on HpView for
            // that first write.
            scene.HpView = Text(hud, "Health");
            scene.InspiredView = Text(hud, "Inspiration");
            scene.TravelersView = Text(hud, "Travellers");
            scene.Subtitles = BuildSubtitleView(hud, camRef, camera);

            // The forest areas.
            var gameGo = Child(root, "Game");
            // The areas are built before GameArea gets its listener list, because BuildArea is
            // what fills FocusListeners.
            scene.Area = gameGo.AddComponent<GameArea>();
            for (int i = 0; i < areaCount; i++)
            {
                ForestArea area = BuildArea(scene, i, gameCamera, skeleton, mapping, skins);
                scene.Areas.Add(area);
            }
            // Per area the list holds the tree, traveller 1, traveller 2 and the conversation
            // reference, in that order, so three areas give twelve listeners.
            Host.SetField(scene.Area, "m_areaFocusListenersObjs", scene.FocusListeners);

            // Game's player is the Guywood DialogActor, while each ForestArea's player is that
            // area's tree GameActor.
            scene.Game = gameGo.AddComponent<MelvaTor.Game>();
            Host.SetField(scene.Game, "_area", scene.Area);
            Host.SetField(scene.Game, "_areas", scene.Areas);
            Host.SetField(scene.Game, "_player", scene.Guywood);
            Host.SetField(scene.Game, "_hpView", scene.HpView);
            Host.SetField(scene.Game, "_inspiredView", scene.InspiredView);
            Host.SetField(scene.Game, "_numTravelers", scene.TravelersView);

            // Passing activate as false lets a caller change fields before any Awake runs, then
            // call Activate itself.
            if (activate)
                scene.Activate();
            return scene;
        }

        public void Activate()
        {
            Root.SetActive(true);
        }

        /// <summary>
        /// Runs frames until the game shows its HUD, which it first writes once the opening fade
        /// is over; returns the seconds that took.
        /// </summary>
        public float RunOpening(float frame)
        {
            // The loop measures game time rather than frame count: Time.time is read before and
            // after the steps.
            float start = Time.time;
            while (HpView.text == "")
                Host.Step(frame);
            return Time.time - start;
        }

        /// <summary>
        /// Holds the button for one frame. The released button is read from the frame after,
        /// whenever that runs: the game reads the button as held, not by its edges.
        /// </summary>
        public static void Press(int button, float frame)
        {
            // The button stays held for exactly one Host.Step and is released afterwards, so the
            // next step sees it up.
            InputWrapper.player.SetButton(button, true);
            Host.Step(frame);
            InputWrapper.player.SetButton(button, false);
        }

        /// <summary>
        /// The forest area on screen, or null while the game shows none.
        /// </summary>
        public ForestArea currentArea => Areas.Find(a => a.isAreaFocused);

        /// <summary>
        /// The pages the subtitle view shows now: the typed-out part of each visible subtitle.
        /// </summary>
        public List<string> subtitlesShown
        {
            get
            {
                var shown = new List<string>();
                // Template subtitles are found too; the two visibility checks below drop any that
                // are not on screen.
                foreach (SubtitleBase subtitle in Object.FindObjectsOfType<SubtitleBase>())
                {
                    if (!subtitle.isVisible || !subtitle.actuallyVisible)
                        continue;
                    foreach (TMP_Text page in subtitle.textContainer.GetComponentsInChildren<TMP_Text>())
                        shown.Add(page.text.Substring(0, Mathf.Min(page.text.Length, page.maxVisibleCharacters)));
                }
                return shown;
            }
        }

        private static ForestArea BuildArea(ForestScene scene, int index, GameCamera gameCamera, SkeletonDataAsset skeleton, AnimationTreeMapping mapping, MixMatchSkin skins)
        {
            // Each area sits 100 units further along x than the one before, so area 2 is at x =
            // 200.
            var areaGo = Child(scene.Root, AreaNames[index % AreaNames.Length]);
            areaGo.transform.position = new Vector3(index * 100, 0, 0);

            // The tree is built before the path and pool and is the first focus listener of its
            // area.
            GameActor tree = CreateGameActor(areaGo, "Guywood", scene.Guywood, skeleton, mapping, FacingDirection.Right);
            scene.Trees.Add(tree);
            scene.FocusListeners.Add(tree);

            // The path runs from left to right past the tree.
            var path = Child(areaGo, "Path").AddComponent<PPSplineContainer>();
            // The path runs in the area's local space from x = -8 to x = 8 at y = -1, because the
            // knots are at 0 and 16 relative to this offset.
            path.transform.localPosition = new Vector3(-8, -1, 0);
            // Each tangent is a third of the 16-unit distance between the knots and points along
            // it. This makes the single Bezier segment a straight line traversed at even speed.
            var tangent = new float3(16f / 3f, 0, 0);
            path.Spline = new Spline(new[]
            {
                new BezierKnot(float3.zero, -tangent, tangent, quaternion.identity),
                new BezierKnot(new float3(16, 0, 0), -tangent, tangent, quaternion.identity),
            });
            var points = new NamedPointsData();
            // The named points are ordered PointA, Talk, PointB by Position.
            Host.SetField(points, "_points", new List<NamedPointsData.NamedPoint>
            {
                new NamedPointsData.NamedPoint { Name = "PointA", Position = 0.25f },
                new NamedPointsData.NamedPoint { Name = "Talk", Position = 0.45f },
                new NamedPointsData.NamedPoint { Name = "PointB", Position = 0.75f },
            });
            Host.SetField(path, "_namedPoints", points);

            var poolGo = Child(areaGo, "Travellers");
            var pool = poolGo.AddComponent<TravelerPool>();
            var travellers = new List<GameActor>();
            // Every pool gets two travellers facing left, toward the tree, and each one becomes a
            // focus listener right after the tree.
            for (int i = 0; i < 2; i++)
            {
                GameActor traveller = CreateGameActor(poolGo, "Traveller " + (i + 1), scene.Traveller, skeleton, mapping, FacingDirection.Left);
                travellers.Add(traveller);
                scene.FocusListeners.Add(traveller);
            }
            Host.SetField(pool, "_travelers", travellers);
            scene.Travellers.Add(travellers);

            var vcam = Child(areaGo, "Camera").AddComponent<CinemachineVirtualCamera>();
            // While disabled, this camera takes no part in blending. Once enabled, priority 20
            // beats a virtual camera's default priority of 10, so the brain switches from the
            // default camera to it.
            vcam.Priority = 20;
            vcam.enabled = false;
            scene.AreaCameras.Add(vcam);

            var convo = Child(areaGo, "Conversation").AddComponent<ConversationReference>();
            Host.SetField(convo, "_conversation", scene.Conversation);
            // The conversation reference is the last listener of each area.
            scene.FocusListeners.Add(convo);

            // ForestArea is added only after every part it references exists.
            var area = areaGo.AddComponent<ForestArea>();
            Host.SetField(area, "_player", tree);
            Host.SetField(area, "_cam", gameCamera);
            Host.SetField(area, "_camera", vcam);
            Host.SetField(area, "_convo", convo);
            Host.SetField(area, "_pool", pool);
            Host.SetField(area, "_travelerPath", path);
            Host.SetField(area, "_skinMixer", skins);
            // This scaler maps inspiration one to one on [0, 1]; an input of 0.5 gives 0.5.
            Host.SetField(area, "_inspirationScaler", AnimationCurve.Linear(0, 0, 1, 1));
            return area;
        }

        /// <summary>
        /// A GameActor on a Spine skeleton: its animator with its own animation tree, its face
        /// (LipsyncActor) with a look target at head height. It starts disabled (the game enables
        /// it) and visible.
        /// </summary>
        private static GameActor CreateGameActor(GameObject parent, string name, DialogActor dialogActor, SkeletonDataAsset skeleton, AnimationTreeMapping mapping, FacingDirection facing)
        {
            var go = Child(parent, name);
            // The MeshRenderer is added before the Spine component that draws the skeleton.
            go.AddComponent<MeshRenderer>();
            var spine = go.AddComponent<SkeletonAnimationPP>();
            spine.skeletonDataAsset = skeleton;
            var head = Child(go, "Head");
            // The look target sits 1.5 units above the actor's origin, at head height.
            head.transform.localPosition = new Vector3(0, 1.5f, 0);

            // The face uses its dialog actor's LipsyncActorData, so every GameActor built for the
            // traveller, across all areas, shares one face data asset.
            var face = go.AddComponent<LipsyncActor>();
            Host.SetField(face, "m_skeleton", spine);
            Host.SetField(face, "_dialogActor", dialogActor);
            Host.SetField(face, "_actor", dialogActor.lipsyncActorData);
            face.LookTarget = head.transform;

            // The actor and the animator reference each other, so both components are added before
            // either gets its fields.
            var actor = go.AddComponent<GameActor>();
            var animator = go.AddComponent<GameActorAnimator>();
            Host.SetField(animator, "_skeleton", spine);
            Host.SetField(animator, "m_actor", actor);
            // Each actor gets a fresh animation tree named after it, while the mapping is shared
            // by all of them.
            Host.SetField(animator, "_animationTree", BuildAnimationTree(name));
            Host.SetField(animator, "_animationMapping", mapping);

            Host.SetField(actor, "_animator", animator);
            Host.SetField(actor, "m_actorRef", dialogActor);
            Host.SetField(actor, "m_primaryLipsyncActor", face);
            // Only initial values are set here, so the actor starts visible and facing the given
            // way until game code sets the values.
            Host.SetField(actor.isVisible, "_initValue", true);
            Host.SetField(actor._facingDirection, "_initValue", facing);
            return actor;
        }

        private static DialogActor CreateActor(string name, int id, bool player)
        {
            var actor = ScriptableObject.CreateInstance<DialogActor>();
            actor.name = name;
            // Guywood gets id 0 and the traveller id 1, and only Guywood is flagged as the player.
            Host.SetField(actor, "_actorID", id);
            Host.SetField(actor, "_isPlayer", player);
            var face = ScriptableObject.CreateInstance<LipsyncActorData>();
            face.name = name + " face";
            Host.SetField(actor, "_lipsyncActorData", face);
            return actor;
        }

        /// <summary>
        /// One skeleton for every actor: a root and a body bone, the default skin and the
        /// traveller outfit skins, idle and walk animations.
        /// </summary>
        private static SkeletonDataAsset BuildSkeleton()
        {
            var data = new SkeletonData();
            // The body bone is a child of root, offset one unit up; both slots hang on it, and the
            // outfit slot starts with no attachment.
            data.AddBone("root", null, 0, 0);
            data.AddBone("body", "root", 0, 1);
            data.AddSlot("body", "body", "body");
            data.AddSlot("outfit", "body", null);
            data.AddSkin("default");
            // These six skins are the ones the MixMatchSkin configs in Build name.
            foreach (string skin in new[] { "base", "coat", "cloak", "satchel", "hood", "cap" })
                data.AddSkin(skin);
            data.AddAnimation("idle", 1f);
            // Idle lasts 1 second and walk 0.8 seconds.
            data.AddAnimation("walk", 0.8f);
            return SkeletonDataAsset.CreateRuntimeInstance(data);
        }

        /// <summary>
        /// Animation ids 0 idle and 1 walk, on Spine track 0.
        /// </summary>
        private static AnimationTreeMapping BuildMapping(SkeletonDataAsset skeleton)
        {
            var mapping = ScriptableObject.CreateInstance<AnimationTreeMapping>();
            Host.SetField(mapping, "_skeletonData", skeleton);
            // AnimationRef 0 and 1 are the animation ids that the tree states in
            // BuildAnimationTree play.
            Host.SetField(mapping, "_animations", new List<AnimationTreeMapping.MappedAnimation>
            {
                new AnimationTreeMapping.MappedAnimation { AnimationRef = 0, SpineAnimation = "idle" },
                new AnimationTreeMapping.MappedAnimation { AnimationRef = 1, SpineAnimation = "walk" },
            });
            // Loaded as an asset is: its lookups are built once the fields are in.
            return Object.Instantiate(mapping);
        }

        /// <summary>
        /// An actor's own animation tree with the states the game sets: 0 idle and 1 walk, each
        /// looping its animation.
        /// </summary>
        private static AnimationTree BuildAnimationTree(string actor)
        {
            var tree = ScriptableObject.CreateInstance<AnimationTree>();
            tree.name = actor + " tree";
            // State 0 plays animation 0, which the mapping resolves to "idle", and state 1 plays
            // animation 1, which resolves to "walk".
            for (int id = 0; id < 2; id++)
            {
                var state = new ObvoLin.Animation.AnimationState(id, Vector2.zero, tree, 0);
                // Each state finishes by duration after 1 second and loops its animation.
                Host.SetField(state, "_finishType", FinishType.Duration);
                Host.SetField(state, "_duration", 1f);
                Host.SetField(state, "_animations", new[] { id });
                Host.SetField(state, "_loop", true);
                tree.States.Add(state);
            }
            return tree;
        }

        private static Conversation BuildConversation(DialogActor tree, DialogActor traveller)
        {
            var conversation = ScriptableObject.CreateInstance<Conversation>();
            conversation.OnCreated(1);
            Host.SetField(conversation, "m_conversationName", "Forest");
            Host.SetField(conversation, "_allParticipants", new List<Conversation.Participant>
            {
                new Conversation.Participant(tree), new Conversation.Participant(traveller),
            });
            conversation.Nodes = new List<ConversationNode>();
            // Each Lines entry becomes one node, spoken by Guywood when its tree flag is set and
            // by the traveller otherwise.
            foreach (var (id, byTree, line, next) in Lines)
            {
                var node = new ConversationNode(id, Vector2.zero, conversation);
                Host.SetField(node, "m_actor", byTree ? tree : traveller);
                node.text.SetText(line);
                Host.SetField(node, "_subtitleType", SubtitleType.Static);
                // Every line is a static subtitle shown for 3 seconds.
                node.TextDisplayTime = 3f;
                // A next value of -1 means no connection. Only node 37 links on, to 38, so 38 to
                // 41 each end the conversation.
                if (next >= 0)
                    node.AddConnection(next);
                conversation.Nodes.Add(node);
            }
            return conversation;
        }

        /// <summary>
        /// The dialog system's subtitle view with its two templates: the caption box the forest
        /// lines use and the speech bubble.
        /// </summary>
        private static SubtitleView BuildSubtitleView(GameObject hud, GameCameraReference camRef, Camera camera)
        {
            // The full 1920 by 1080 rect is both the view's own rect and the bounds its subtitles
            // are kept within.
            var go = Rect(hud, "Subtitles", new Vector2(1920, 1080));
            var view = go.AddComponent<SubtitleView>();
            Host.SetField(view, "_group", go.AddComponent<CanvasGroup>());
            Host.SetField(view, "_rect", go.GetComponent<RectTransform>());
            Host.SetField(view, "_bounds", go.GetComponent<RectTransform>());
            Host.SetField(view, "_camera", camRef);
            Host.SetField(view, "_UICamera", camera);
            Host.SetField(view, "_staticSubTemplate", SubtitleTemplate<StaticSubtitle>(go, view, camRef, camera));
            Host.SetField(view, "_speechBubbleTemplate", SubtitleTemplate<TalkingBubble>(go, view, camRef, camera));
            return view;
        }

        private static T SubtitleTemplate<T>(GameObject view, SubtitleView owner, GameCameraReference camRef, Camera camera) where T : SubtitleBase
        {
            // Each template is a 450 by 315 box whose "Text" child has the same size and holds a
            // single TMP page used as the page template.
            var go = Rect(view, typeof(T).Name, new Vector2(450, 315));
            var container = Rect(go, "Text", new Vector2(450, 315));
            var template = Text(container, "Page");
            var subtitle = go.AddComponent<T>();
            Host.SetField(subtitle, "_view", owner);
            Host.SetField(subtitle, "_camera", camRef);
            Host.SetField(subtitle, "_uiCam", camera);
            Host.SetField(subtitle, "_textContainer", container.GetComponent<RectTransform>());
            Host.SetField(subtitle, "_textTemplate", template);
            Host.SetField(subtitle, "_group", go.AddComponent<CanvasGroup>());
            // The template's container and bounds are the subtitle view's rect, not its own.
            Host.SetField(subtitle, "_container", view.GetComponent<RectTransform>());
            Host.SetField(subtitle, "_bounds", view.GetComponent<RectTransform>());
            return subtitle;
        }

        private static GameObject Rect(GameObject parent, string name, Vector2 size)
        {
            var go = new GameObject(name, typeof(RectTransform));
            // Passing false keeps the new object's default local transform, so it sits at the
            // parent's origin; Text and Child parent the same way.
            go.transform.SetParent(parent.transform, false);
            go.GetComponent<RectTransform>().sizeDelta = size;
            return go;
        }

        private static TMP_Text Text(GameObject parent, string name)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent.transform, false);
            return go.AddComponent<TMP_Text>();
        }

        private static GameObject Child(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }
    }
}
