using UnityEngine;

namespace ObvoLin.Lipsync
{
    /// <summary>
    /// A face in the scene that a LipsyncActorData drives: lips, expressions, gestures, pupils,
    /// blinks and where others look at it, plus the editor preview of a lipsync clip. The Spine
    /// tracks the face plays on are set here.
    /// </summary>
    public abstract class LipsyncBehaviour : MonoBehaviour
    {
        public int ExpressionTrack = 10;
        public int LipsyncTrack = 11;
        public int BlinkTrack = 12;

        [SerializeField]
        private SubtitlePosition _subtitlePosition = new SubtitlePosition();

        public SubtitlePosition subtitlePosition => _subtitlePosition;

        /// <summary>
        /// The world point others look at when they look at this face.
        /// </summary>
        public abstract Vector3 GetLookTarget();
        public abstract Transform GetLookTransform();

        /// <summary>
        /// Told when it becomes the current face of its data; isInit is true the first time.
        /// </summary>
        public abstract void OnActorSet(bool isInit);

        public abstract void SetDefaultLips();
        public abstract void SetLips(byte l);
        public abstract void SetLips(LipsyncLookupTable.Lips l);
        public abstract void SetExpression(int l, float mix);
        /// <summary>
        /// Sets the expression and then the pupil size p.
        /// </summary>
        public abstract void SetExpression(int l, float mix, float p);
        public abstract void SetDefaultExpression();
        public abstract void SetGesture(int l, float mix);
        public abstract void SetPupil(float l);
        public abstract void DoBlink();

        public abstract void OnStartLipsync(LipsyncedAudio a);
        public abstract void SampleLipsync(LipsyncedAudio a, float t, bool instant);
        public abstract void SampleLastFrame(LipsyncedAudio a);

        public abstract void InitializeFromEditor(LipsyncTarget t);
        public abstract void ResetPreview(bool resetRig);
        public abstract void UpdatePreviewEditor(LipsyncedAudio a, float t, bool instant);
        public abstract void PreviewEyeDart(Vector2 dir);
        public abstract void SetLipsEditor(byte l, bool instant, bool useDefaultTrack = false);
        public abstract void UpdateLipsyncEditor(float delta, bool instant);
    }
}
