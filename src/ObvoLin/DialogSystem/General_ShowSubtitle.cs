/*
 * Holds the settings of a subtitle step in a dialog sequence: a text asset, a screen position and
 * a display time. The display time is reported as the step's length, and copying takes all three
 * settings from another subtitle step.
 */
using System;
using UnityEngine;

namespace ObvoLin.DialogSystem {
    [Serializable]
    [DialogMenuItem("General/Show Subtitle")]
    [DialogNameItem("Show Subtitle")]
    public class General_ShowSubtitle : NodeSequence
    {
        public TextReference Text;
        public DisplayPosition Position;


        /// <summary>
        /// Min(0) stops the inspector from accepting a negative time. At the default of 0 the step
        /// adds no time to the sequence.
        /// </summary>
        [Min(0)]
        public float DisplayTime = 0;

        public enum DisplayPosition
        {
            Auto,
            Top,
            Bottom,
        }

        public override string displayTitle
        {
            get
            {
                return string.Format("Show Subtitle: ");
            }
        }
        public override string displayInfo
        {
            get
            {
                // Shows the asset's name rather than its text, or Unset when no asset is assigned.
                return string.Format("{0}", Text != null ? Text.name : "Unset");
            }
        }
        public override float length
        {
            get { return DisplayTime; }
        }

        protected override void OnCopyValues(NodeSequence copyFrom)
        {
            // A source of any other node type leaves every field unchanged.
            if (copyFrom is General_ShowSubtitle)
            {
                General_ShowSubtitle src = copyFrom as General_ShowSubtitle;
                DisplayTime = src.DisplayTime;
                Text = src.Text;
                Position = src.Position;
            }
        }
    }
}
