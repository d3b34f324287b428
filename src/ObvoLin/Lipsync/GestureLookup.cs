/*
 * A ScriptableObject base for mapping integer gesture IDs to Spine animations; each virtual member
 * here answers with an empty default (no key pairs, no gesture on the rig, an empty name, zero
 * mix, a null animation), so a subclass overrides the ones its rig supports.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;

namespace ObvoLin.Lipsync
{
    [CreateAssetMenu(menuName ="ObvoLin/Lipsync/GestureLookup")]
    public class GestureLookup : ScriptableObject
    {
        public virtual void Initialize()
        {

        }

        public virtual Dictionary<string,int> GetGestureKeyPairs()
        {
            return new Dictionary<string,int>();
        }

        public virtual bool RigHasGesture( int gestureID )
        {
            return false;
        }
        
        public virtual string GetGestureName( int gestureID )
        {
            return "";
        }

        public virtual float GetGestureMix( int gestureID )
        {
            return 0;
        }

        public virtual Spine.Animation GetGesture( int gestureID )
        {
            return null;
        }

        /// <summary>
        /// Keeps the Try pattern: the out value is assigned before false is returned.
        /// </summary>
        public virtual bool TryGetGesture( int gestureID, out Spine.Animation gesture )
        {
            gesture = null;
            return false;
        }
    }
}
