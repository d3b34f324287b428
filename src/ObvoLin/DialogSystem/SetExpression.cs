/*
 * Sets an actor's facial expression through its lipsync data. The expression, lip shape, mix and
 * blink blocking are passed to SetMood, and a mouth shape can be set as well. OnStart and
 * TriggerInstant apply the same settings, and a fast-forward skip before the step started uses
 * TriggerInstant. A missing actor makes the step finish without changes. The display text looks up
 * readable names for the expression and lip IDs in the lipsync preferences.
 */
using System;
using ObvoLin.Lipsync;
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    [Serializable]
    [DialogMenuItem("Animation/Set Expression")]
    [DialogNameItem("Set Expression")]
    public class SetExpression : NodeSequence
    {
        public DialogActor Actor;
        [MoodDefinition]
        public int ExpressionID;
        /// <summary>
        /// Passed unchanged as the mix argument of SetMood.
        /// </summary>
        public float Mix = 0.1f;
        [MouthDefinition]
        public int Lip = -1;
        /// <summary>
        /// When false, Mouth is ignored and only SetMood is called.
        /// </summary>
        public bool SetMouth = false;
        public LipsyncLookupTable.Lips Mouth;
        public bool BlockBlinking = false;
        [NonSerialized] private ISequenceNode m_owner;
        
        public override string displayTitle => "Set Expression: ";

        public override string displayInfo
        {
            get
            {
                return $"{LipsyncPreferences.GetPreferences().GetMoodName(ExpressionID)} - Lip {LipsyncPreferences.GetPreferences().GetMouthName(Lip)}";
            }
        }

        public override float length
        {
            get
            {
                return 0; 
            }
        }

        protected override void OnNodeEntered(ISequenceNode owner, ISequenceController controller)
        {
            m_owner = owner;
        }

        protected override void OnStart(ISequenceController controller, float nodeLocalTime)
        {
            if (!Actor)
            {
                isFinished = true;
                return;
            }

            // The mood is always set before the optional mouth shape, so a chosen Mouth is applied
            // on top of the mood.
            Actor.lipsyncActorData.SetMood(ExpressionID, Lip, Mix, true, BlockBlinking);
            
            if(SetMouth)
            {
                Actor.lipsyncActorData.SetLips(Mouth);
            }

            // Zero length, so the step finishes in its start frame.
            isFinished = true;
        }

        public override void TriggerInstant()
        {
            if (!Actor)
                return;

            Actor.lipsyncActorData.SetMood(ExpressionID, Lip, Mix, true, BlockBlinking);

            if (SetMouth)
            {
                Actor.lipsyncActorData.SetLips(Mouth);
            }
        }

        protected override void OnNodeSkipped(ISequenceNode owner, ISequenceController controller)
        {
            // Only a skip before the step started applies the expression, so a start that already
            // applied it is not repeated.
            if (!started && skipType == ObvoLin.Skipping.SkipTypeInternal.FastForward)
            {
                TriggerInstant();
            }
        }

        /// <summary>
        /// Copies the actor, expression, mix, lip and blink settings; SetMouth and Mouth are not
        /// among the copied fields.
        /// </summary>
        protected override void OnCopyValues(NodeSequence copyFrom)
        {
            if(copyFrom is SetExpression)
            {
                var other = copyFrom as SetExpression;
                Actor = other.Actor;
                ExpressionID = other.ExpressionID;
                Mix = other.Mix;
                Lip = other.Lip;
                BlockBlinking = other.BlockBlinking;
            }
        }
    }
}
