/*
 * Base node of a condition graph: it stores an editor Position and an ID, passes by default, and
 * offers no-op connection and ID-remapping hooks that gate subclasses override.
 * ConditionTree.Validate hands each node its owning tree. CopyValues clones the shared fields and
 * then calls OnCopyValues so a subclass can copy its own.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    [System.Serializable]
    public class Condition
    {
        public Vector2 Position;
        /// <summary>
        /// ConditionTree looks nodes up by this value and treats a negative root ID as no root.
        /// </summary>
        public int ID = -1;

        /// <summary>
        /// Hex colours inserted into rich-text color tags by condition descriptions.
        /// </summary>
        public static string ColorPrimary = "#5FB658";
        public static string ColorSecondary = "#00FDFF";
        public static string ColorTertiary = "#ECD15D";

        protected ConditionTree m_owner;
        public virtual bool canHaveChildred => false;
        public virtual List<int> children => null;

        public virtual void Validate(ConditionTree owner)
        {
            //if new owner or null
            if (m_owner != owner)
            {
                m_owner = owner;
            }
        }

        public void SetID(int id)
        {
            ID = id;
        }

        public virtual bool Evaluate(int nodeID, in ConditionEvaluationData data)
        {
            return true;
        }

        public virtual void RemoveConnection(int nodeID)
        {
        }
        public virtual bool HasConnection(int nodeID)
        {
            return false;
        }

        public virtual void AddConnection(int nodeID)
        {
        }

        public virtual string GetConditionDescription()
        {
            return "";
        }

        public void CopyValues(Condition copyFrom)
        {
            Position = copyFrom.Position;
            // The ID is copied too, so a copy answers the same GetNode lookups as its source until
            // SetID changes it.
            ID = copyFrom.ID;
            OnCopyValues(copyFrom);
        }
        protected virtual void OnCopyValues(Condition copyFrom)
        {

        }

        public virtual void ChangeIDs(int oldID, int newID)
        {
        }
    }
}
