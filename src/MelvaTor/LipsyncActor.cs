/*
 * Drives a Spine skeleton's face for lip sync: mouth shapes on the lipsync track, expressions on
 * the expression track, blinks on the blink track, plus pupil scale and eye look-at through
 * transform constraints. Lip, expression, look target and timing state are held in the
 * LipsyncActorData _actor; sampling calls are forwarded to it, and this component applies the
 * results to the skeleton. Start, or InitializeFromEditor in preview, subscribes to skeleton
 * events. OnSkeletonUpdateWorld then scales the pupils, picks a look target in the order dart,
 * secondary, primary, and schedules blinks. A skeleton rebuild looks up pupil slots and
 * constraints again. Editor paths set up the skeleton by hand and build a combined preview skin.
 */
using System;
using ObvoLin.Animation;
using ObvoLin.DialogSystem;
using ObvoLin.Lipsync;
using ObvoLin.TimeManagement;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace MelvaTor
{
    public class LipsyncActor : LipsyncBehaviour
    {
        [SerializeField]
        private SkeletonAnimationPP m_skeleton;

        [SerializeField]
        private LipsyncTarget _target;

        [SerializeField]
        private float _lipMixDuration;

        /// <summary>
        /// Cached test for _target, checked first by every face-setting method so they do nothing
        /// when no target is assigned.
        /// </summary>
        private bool _hasTarget = false;
        /// <summary>
        /// Pupil bone scale stored by SetPupil and applied on each world update.
        /// </summary>
        private float _pupilRealSize = 1f;

        /// <summary>
        /// Starts empty so the per-frame pupil loop does nothing until InitializePupils fills it.
        /// </summary>
        private Slot[] _pupils = new Slot[0];

         [SerializeField]
        private LipsyncLookupTable.Lips m_defaultMouth = LipsyncLookupTable.Lips.M;


        [SerializeField]
        private Vector2 _blinkFrequency = new Vector2(2f, 4f);
        [SerializeField]
        private bool _doBlink = false;

        /// <summary>
        /// Blinks are due when the time since level load passes _lastBlinkTime plus
        /// _currentBlinkFrequency, a random value in the _blinkFrequency range.
        /// </summary>
        private float _lastBlinkTime;

        private float _currentBlinkFrequency;

        /// <summary>
        /// One entry per pupil controller of the target, built by InitializeLookAt.
        /// </summary>
        private ConstraintDef[] _lookAtConstraints = new ConstraintDef[0];

        /// <summary>
        /// Tracks whether any constraint mix is on, so ResetLookMix runs only once after the last
        /// valid look target disappears.
        /// </summary>
        private bool _lookMixOn = false;

        [SerializeField]
        private DialogActor _dialogActor;

        [SerializeField]
        private LipsyncActorData _actor;

        /// <summary>
        /// Look targets are read live from _actor, so changes made there take effect on the next
        /// world update.
        /// </summary>
        private LookData primaryTarget => _actor.primaryTarget;

        private LookData secondaryTarget => _actor.secondaryTarget;

        private LookData dartTarget => _actor.dartTarget;

        public override Vector3 GetLookTarget() => LookTarget.position;

        public Transform LookTarget;

        public bool DebugTrace = false;

        private void Reset()
        {
            m_skeleton = GetComponent<SkeletonAnimationPP>();
        }

        /// <summary>
        /// Initializing the target here lets Start and the lip and expression calls query it.
        /// </summary>
        private void Awake() 
        {
            _hasTarget = _target != null; 
            if (_hasTarget)
                _target.Initialize();
        }

        private void OnDestroy()
        {
            if (_dialogActor)
            {
                _dialogActor.UnregisterLipsyncActor(this);
            }
        }

        private void Start() 
        {
            _currentBlinkFrequency = UnityEngine.Random.Range(_blinkFrequency.x, _blinkFrequency.y);
            
            if (m_skeleton)
            {
                // Removing each handler before adding it prevents double subscription when setup
                // runs again.
                m_skeleton.UpdateWorld -= OnSkeletonUpdateWorld;
                m_skeleton.UpdateWorld += OnSkeletonUpdateWorld;
                m_skeleton.UpdateComplete -= OnSkeletonUpdateComplete;
                m_skeleton.UpdateComplete += OnSkeletonUpdateComplete;
                m_skeleton.OnRebuild -= OnSkeletonRebuild;
                m_skeleton.OnRebuild += OnSkeletonRebuild;
            }

            // Start shows the default mouth, then resolves pupil slots and look-at constraints.
            SetLips(m_defaultMouth);
            InitializePupils(false);
            InitializeLookAt();
        }

        public override void SetDefaultLips()
        {
            SetLips(m_defaultMouth);
        }

        /// <summary>
        /// On a later actor switch, the lip and expression stored in _actor are reapplied at once
        /// with zero mix, including the pupil size.
        /// </summary>
        public override void OnActorSet(bool isInit)
        {
            if (!isInit)
            {
                //restore state
                SetLips(_actor.currentLipID);
                SetExpression(_actor.currentExpressionID, 0, _actor.pupilSize); //show pupil as well
            }
        }

        public override void SetLips(byte l)
        {
            if (!_hasTarget)
                return;

            // The lip ID is looked up within the actor's current lip set; an unknown ID leaves the
            // mouth unchanged.
            if (_target.TryGetLip(l, _actor.currentLipSet, out LipsyncCollection.MouthAnimationDef lip))
            {

                // Skips the call if the same animation already plays on the track, so repeated
                // sampling does not restart it.
                TrackEntry current = m_skeleton.state.GetCurrent(LipsyncTrack);
                if (current != null && current.Animation == lip.Animation)
                    return;

                // Replaces the mouth animation and blends into it over _lipMixDuration seconds.
                var track = m_skeleton.state.SetAnimation(LipsyncTrack, lip.Animation, lip.Loop);
                track.MixDuration = _lipMixDuration;
            }
        }

        public override void SetLips(LipsyncLookupTable.Lips s)
        {
            SetLips((byte)s);
        }

        public override void SetExpression(int l, float mix, float p)
        {
            SetExpression(l, mix);
            SetPupil(p);
        }

        public override void SetExpression(int l, float mix)
        {
            if (!_hasTarget)
                return;

            if (_target.TryGetExpression(l, out LipsyncTarget.ExpressionDefinition expession))
            {
                // Expressions always loop on their track, blending in over the given mix time.
                var track = m_skeleton.state.SetAnimation(ExpressionTrack, expession.animation, true);
                track.MixDuration = mix;
            }
        }

        public override void SetDefaultExpression()
        {
            if (!_hasTarget)
                return;

            // Uses the target's own default expression and mix time.
            SetExpression(_target.defaultExpression, _target.defaultExpressionMix);
        }

        public override void SetGesture(int l, float mix)
        {
        }

        FacingDirection GetAnimationDirection()
        {
            return FacingDirection.Right;
        }

        public override void SetPupil(float l)
        {
            if (!_hasTarget)
                return;

            if (!_target.hasPupils)
                return;

            // Only stores the converted size; the bones are scaled in OnSkeletonUpdateWorld.
            _pupilRealSize = _target.GetPupilSize(l);
        }

        void InitializePupils(bool fromEditor = false)
        {
            if (!_hasTarget)
                return;

            if (!_target.hasPupils)
                return;

            // The skeleton must be built before its pupil slots can be found.
            InitializeSkeleton();

            // Slots are looked up by the target's pupil slot names, in the same order.
            _pupils = new Slot[_target.Pupils.Length];
            for (int i = 0; i < _target.Pupils.Length; i++)
            {
                _pupils[i] = m_skeleton.skeleton.FindSlot(_target.Pupils[i]);
            }

            // Starts pupils at the middle input value, 0.5.
            SetPupil(.5f);
        }

        void InitializeLookAt()
        {
            if (!_hasTarget)
                return;

             // Unlike the pupils, look-at setup does not depend on hasPupils.
             _lookAtConstraints = new ConstraintDef[_target.PupilControllers.Length];
            for (int i = 0; i < _target.PupilControllers.Length; i++)
            { 
                _lookAtConstraints[i] = new ConstraintDef();
                _lookAtConstraints[i].Init(m_skeleton.skeleton, _target.PupilControllers[i]);
            }


        }


        /// <summary>
        /// Editor preview setup: binds the given target and its preview actor data, hooks the
        /// skeleton events and resolves pupils and constraints, the same work Awake and Start do at
        /// runtime.
        /// </summary>
        public override void InitializeFromEditor(LipsyncTarget t)
        {
            _target = t;
            _hasTarget = _target != null; 
            
            if (_hasTarget)
                _target.Initialize();

            _actor = t.previewActorData;
            _actor.SetCurrentActor(this, true);
            m_skeleton.UpdateWorld -= OnSkeletonUpdateWorld;
            m_skeleton.UpdateWorld += OnSkeletonUpdateWorld;
            m_skeleton.UpdateComplete -= OnSkeletonUpdateComplete;
            m_skeleton.UpdateComplete += OnSkeletonUpdateComplete;
            m_skeleton.OnRebuild -= OnSkeletonRebuild;
            m_skeleton.OnRebuild += OnSkeletonRebuild;
            InitializePupils(true);
            InitializeLookAt();
         
        }

        /// <summary>
        /// A rebuild replaces the skeleton's objects, so pupil slots and constraints are looked up
        /// again.
        /// </summary>
        void OnSkeletonRebuild(SkeletonRenderer skeletonRenderer)
        {
            InitializePupils(false);
            InitializeLookAt();
        }

        void OnSkeletonUpdateComplete(ISkeletonAnimation a)
        {
           
        }

        /// <summary>
        /// Runs on each skeleton world update; it needs both a target and actor data.
        /// </summary>
        void OnSkeletonUpdateWorld(ISkeletonAnimation a)
        {
            if (!_hasTarget || !_actor)
                return;

            // Pupils are scaled uniformly on both axes.
            for (int i = 0; i < _pupils.Length; i++)
            {
                _pupils[i].Bone.ScaleX = _pupilRealSize;
                _pupils[i].Bone.ScaleY = _pupilRealSize;
            }


            // An eye dart takes priority over the secondary and primary targets.
            if (dartTarget.IsValid)
            {
                if (Application.isPlaying)
                {
                    // In play mode an unforced dart ends once lipsync has stopped and HoldDartTime
                    // has passed since the last lipsync; with HoldDartTime 0.5 and the last
                    // lipsync at 10.0, it ends at time 10.5 or later.
                    if (!dartTarget.IsForced && !_actor.lipsyncActive && Time.time - _actor.lastLipsyncTimestamp >= _actor.HoldDartTime)
                    {

                        // No look target is applied on the frame the dart ends; the next update
                        // falls through to the other targets.
                        dartTarget.IsValid = false;
                    }
                    else
                    {
                        SetLookTarget(dartTarget);
                    }
                }
                else
                {
                    SetLookTarget(dartTarget);
                }
            }
            else if (secondaryTarget.isValid)
            {
                SetLookTarget(secondaryTarget);                
            }
            else if (primaryTarget.isValid)
            {
                SetLookTarget(primaryTarget);
            }
            else if (_lookMixOn )
            {
                ResetLookMix();
            }
            
            // Blinking requires _doBlink and no block from the actor data.
            if (!_doBlink || _actor.blinkBlocked)
                return;

            
            //blinking
            if (ObvoLin.TimeManagement.TimeManager.timeSinceLevelLoad - _lastBlinkTime > _currentBlinkFrequency)
            {
                // A blink is skipped while the dialog actor is speaking, and the interval starts
                // again instead.
                if (!_dialogActor || !_dialogActor.isSpeaking)
                {
                    DoBlink();
                }
                else
                {
                    // Pushing the timestamp forward delays the next blink by a full interval after
                    // the speech.
                    _lastBlinkTime = ObvoLin.TimeManagement.TimeManager.timeSinceLevelLoad;
                }
            }
        }



        public override void ResetPreview(bool resetRig)
        {
            _actor.ResetPreview(resetRig);
            ResetLookMix();
            
            if (resetRig)
            {
                m_skeleton.state.ClearTracks(); //needed to reset meshes, otherwise they'll be missing in the animator preview
                SetPupil(.5f);
                m_skeleton.skeleton.SetToSetupPose();
            }
        }

        public override void OnStartLipsync(LipsyncedAudio a)
        {
            _actor.OnStartLipsync(a);
        }

        public override void SampleLastFrame(LipsyncedAudio a)
        {
            _actor.SampleLastFrame(a);
        }

        public override void SampleLipsync(LipsyncedAudio a, float t, bool instant)
        {
            _actor.SampleLipsync(a, t, instant);
        }

        public override void UpdatePreviewEditor(LipsyncedAudio a, float t, bool instant)
        {
            _actor.SampleLipsync(a, t, instant);
        }

        public override void PreviewEyeDart(Vector2 dir)
        {
        }

        public override void SetLipsEditor(byte l, bool instant, bool useDefaultTrack = false)
        {
            InitializeSkeleton();
            SetLips(l);
        }

        /// <summary>
        /// Builds the skeleton only if it is not yet valid; in edit mode it also turns on blinking
        /// and applies a preview skin.
        /// </summary>
        void InitializeSkeleton()
        {
            if (!m_skeleton.valid)
            {
                m_skeleton.Initialize(false, false);
                
                if (!Application.isPlaying)
                {
                    _doBlink = true;

                    //create previw skin
                    if (_target && _target.PreviewSkins.Length > 0)
                    {
                        // Merges every named preview skin into one skin called "preview" so that
                        // all of them show together.
                        var previewSkin = new Skin("preview");
                        for (int i = 0; i < _target.PreviewSkins.Length; i++)
                        {
                            Skin skin = m_skeleton.skeletonDataAsset.GetSkeletonData(true).FindSkin(_target.PreviewSkins[i]);
                            previewSkin.AddSkin(skin);
                        }
                        m_skeleton.skeleton.SetSkin(previewSkin);
                    }
                    
                    // Runs the late update once so the edit-mode skeleton is drawn at once.
                    m_skeleton.DoLateUpdate();
                }
            }
        }

        /// <summary>
        /// In the editor the skeleton is advanced by the given time step, not by the player loop.
        /// </summary>
        public override void UpdateLipsyncEditor(float delta, bool instant)
        {
            m_skeleton.Update(delta);
            m_skeleton.DoLateUpdate();
        }


        public override void DoBlink()
        {
            // Rescheduling comes first, so a blink that is skipped below still waits a fresh
            // random interval.
            _lastBlinkTime = ObvoLin.TimeManagement.TimeManager.timeSinceLevelLoad;
            _currentBlinkFrequency = UnityEngine.Random.Range(_blinkFrequency.x, _blinkFrequency.y);
            
            if (!_doBlink || !_hasTarget) return;

            var expression = _target.GetExpression(_actor.currentExpressionID);

            if (expression == null)
                return;

            if (!expression.CanBlink)
                return;

            // The blink animation plays once with no blend-in.
            m_skeleton.state.SetAnimation(BlinkTrack, expression.blink, false).MixDuration = 0;
            // An empty animation is queued after the blink, so it blends back out over 0.1 s.
            m_skeleton.state.AddEmptyAnimation(BlinkTrack, 0.1f, 0f);

        }

        /// <summary>
        /// Local look data holds a direction from the eye center; otherwise it holds a world
        /// position to look at.
        /// </summary>
        private void SetLookTarget(LookData d)
        {
            if (!d.IsValid)
                return;
            else if (d.localPosition)
            {
                SetLookTargetLocal(d.Direction);
            }
            else
            {
                SetLookTargetWorld(d.worldTargetPos);
            }

        }


        /// <summary>
        /// Setting the mixes to zero returns the eyes to their animated pose.
        /// </summary>
        private void ResetLookMix()
        {
            for (int i = 0; i < _lookAtConstraints.Length; i++)
            {
               _lookAtConstraints[i].ResetLookMix();
            }
            _lookMixOn = false;
        }

        /// <summary>
        /// Each eye moves by the same direction, scaled by the target's EyeCenterMultiplier.
        /// </summary>
        private void SetLookTargetLocal(Vector2 dir)
        {
            for (int i = 0; i < _lookAtConstraints.Length; i++)
            {
               _lookAtConstraints[i].SetLookTargetLocal(dir, _target.EyeCenterMultiplier);
            }
            _lookMixOn = true;
        }

          /// <summary>
          /// Each eye's aim is worked out separately from its own center in world space.
          /// </summary>
          private void SetLookTargetWorld(Vector3 target)
          {
             for (int i = 0; i < _lookAtConstraints.Length; i++)
            {
               _lookAtConstraints[i].SetLookTargetWorld(target, m_skeleton.transform, _target.EyeCenterMultiplier, _target.LookZMultiplier);
            }
            _lookMixOn = true;
        }

        public override Transform GetLookTransform()
        {
            return LookTarget;
        }

        /// <summary>
        /// Holds one eye's transform constraint, its eye-center point attachment and that
        /// attachment's bone. The methods are called on array elements, so their changes stay in
        /// _lookAtConstraints.
        /// </summary>
        struct ConstraintDef {
            public TransformConstraint lookAtConstraint;
            public PointAttachment eyeCenter;
            public Bone eyeCenterBone;

            public void Init(Skeleton s, LipsyncTarget.PupilController controller)
            {
                 lookAtConstraint = s.FindTransformConstraint(controller.Controller);
                // The attachment is looked up in a slot with the same name as itself, and the bone
                // comes from that slot.
                eyeCenter = s.GetAttachment(controller.EyeCenter, controller.EyeCenter) as PointAttachment;
                Slot slot = s.FindSlot(controller.EyeCenter);
                if (slot != null)
                {
                    eyeCenterBone = slot.Bone;
                }
            }

            public void SetLookTargetLocal(Vector2 dir, float multi)
            {
                // The target is the eye center offset by dir × multi in bone space; center (0,0),
                // dir (1,0) and multi 5 give (5,0), converted to skeleton space.
                Vector2 center = new Vector2(eyeCenter.X, eyeCenter.Y);
                var trg = eyeCenterBone.GetSkeletonSpacePosition(center + dir * multi);
                lookAtConstraint.Target.SetPositionSkeletonSpace(trg);
                // Full mix makes the constraint move its bones fully to the target.
                lookAtConstraint.MixX = lookAtConstraint.MixY = 1f;
            }

            public void SetLookTargetWorld(Vector3 target, Transform parent, float multi, float lookZMulti)
            {
                // The eye center is taken in world space so the direction to a world target can be
                // measured.
                Vector3 eyeCenterWorld = eyeCenter.GetWorldPosition(eyeCenterBone, parent);

                Vector2 center = eyeCenterBone.GetSkeletonSpacePosition() + new Vector2(eyeCenter.X, eyeCenter.Y);
                Vector3 dir = target - eyeCenterWorld;
                // Positive depth is dropped and negative depth is scaled, which shortens the
                // sideways offset after normalizing: (3,0,−4) with lookZMulti 1 normalizes to
                // (0.6,0,−0.8), so the offset is 0.6 × multi to the side.
                dir.z = Mathf.Min(dir.z, 0) * lookZMulti;
                // Normalizing keeps the offset length at multi however far away the target is.
                center += (Vector2)dir.normalized * multi;

                lookAtConstraint.Target.SetPositionSkeletonSpace(center);

                lookAtConstraint.MixX = lookAtConstraint.MixY = 1f;
            }

            /// <summary>
            /// Zero mix leaves the bones at their animated pose.
            /// </summary>
            public void ResetLookMix()
            {
                 lookAtConstraint.MixX = lookAtConstraint.MixY = 0;
            }
        }
    }
}
