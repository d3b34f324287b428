/*
 * Describes where a character should look: nowhere, at a dialog actor, at an ILookTarget, at a
 * Transform or at a fixed point. Each SetTarget overload clears the other references and records
 * the kind. worldTargetPos and isValid switch on the recorded kind, so only the matching reference
 * is read. The public IsValid flag is a separate switch that gates both validity checks.
 */
using ObvoLin.DialogSystem;
using ObvoLin.Lipsync;
using UnityEngine;

namespace ObvoLin.Lipsync
{
    [System.Serializable]
    public class LookData
    {
        public enum TargetType
        {
            None,
            Actor,
            Target,
            Transform,
            Direction
        }

        public bool IsValid;
        public bool IsForced;
        DialogActor actorTarget;
        ILookTarget lookTarget;
        public Transform Target;
        public Vector3  TargetPos;
        public Vector2  Direction;
        public Vector2  StartDirection;

        /// <summary>
        /// Private and without SerializeField, so Unity does not serialize it; a deserialized
        /// instance starts as None, the enum's first member.
        /// </summary>
        TargetType _targetType;

        public LookData(bool localPos = false)
        {
            localPosition = localPos;
        }

        public void SetLocal(bool l)
        {
            localPosition = l;
        }

        public bool     localPosition { get; private set; }
        public DialogActor ActorTarget => actorTarget;
        public ILookTarget lookTargetI => lookTarget;

        /// <summary>
        /// Needs the IsValid flag and also a live reference for the current kind; None and
        /// Direction pass on the flag alone.
        /// </summary>
        public bool     isValid
        {
            get
            {
                if (!IsValid)
                    return false;
                switch (_targetType)
                {
                    case TargetType.Actor:
                        return actorTarget != null;
                    case TargetType.Target:
                        // A Target kind also asks the target itself whether it is still valid.
                        return lookTarget != null && lookTarget.isValid;
                    case TargetType.Transform:
                        return Target != null;
                    default:
                        return true;
                }
            }
        }

        /// <summary>
        /// Transform targets are refused for saving, while every other kind needs only the IsValid
        /// flag.
        /// </summary>
        public bool isValidForSaving
        {
            get
            {
                if (!IsValid)
                    return false;
                if (_targetType == TargetType.Transform)
                    return false;
                return true;
            }
        }

        /// <summary>
        /// Reads the current kind's reference without a null check, so a null reference throws;
        /// check isValid first.
        /// </summary>
        public Vector3 worldTargetPos
        {
            get
            {
                switch (_targetType)
                {
                    case TargetType.Actor:
                        return actorTarget.GetLookTargetPos();
                    case TargetType.Target:
                        return lookTarget.GetLookTarget();
                    case TargetType.Transform:
                        return Target.position;
                    default:
                        return TargetPos;
                }
            }
        }

        /// <summary>
        /// A point target is recorded as Direction, and worldTargetPos returns that TargetPos
        /// unchanged.
        /// </summary>
        public void SetTarget(Vector3 p)
        {
            Target = null;
            lookTarget = null;
            actorTarget = null;
            TargetPos = p;
            _targetType = TargetType.Direction;
        }

        public void SetTarget(ILookTarget p)
        {
            Target = null;
            lookTarget = p;
            actorTarget = null;
            _targetType = TargetType.Target;
        }

        public void SetTarget(DialogActor p)
        {
            Target = null;
            lookTarget = null;
            actorTarget = p;
            _targetType = TargetType.Actor;
        }

        /// <summary>
        /// TargetPos and IsValid are left as they were; with the kind at None, worldTargetPos
        /// returns the last TargetPos.
        /// </summary>
        public void ClearTarget()
        {
            Target = null;
            actorTarget = null;
            lookTarget = null;
            _targetType = TargetType.None;
        }

        public void SetTarget(Transform p)
        {
            lookTarget = null;
            actorTarget = null;
            Target     = p;
            _targetType = TargetType.Transform;
        }
    }
}
