/*
 * Serializable data for dialog choices. A choice configuration groups choice IDs under a numbered,
 * described entry. Each choice holds localized text, a target node, an optional failure target and
 * a condition tree that decides whether the choice shows and, with branch failure on, where it
 * leads. Two settings structs, each with a Default value, describe when a node adds or removes its
 * choices.
 */
using System;
using System.Collections.Generic;
using ObvoLin.Localization;
using UnityEngine;
namespace ObvoLin.DialogSystem
{
    [Serializable]
    public class DialogChoiceConfiguration
    {
        [SerializeField] private int ID;
        public int configID => ID;

        /// <summary>
        /// Choice IDs kept as plain ints; nothing in this class resolves or checks them.
        /// </summary>
        [SerializeField, DialogChoiceProperty("")] private List<int> _choices = new List<int>();

        public List<int> choices => _choices;

        public string Description;
        public string configDisplayName => $"{ID} : {Description}";
        public SubtitlePositionReference PositionOverride;

        public void Validate(Conversation owner)
        {

        }
    }

    [Serializable]
    public class DialogChoice
    {
        [SerializeField] private int ID;
        public LocalizedTextObject DisplayText;
        public LocalizedTextObject DisplayTextFail;

        public bool BranchFailure;
        public int TargetNodeID;
        public int TargetNodeIDFail;
        public bool StartNewBranch;
        public string BranchName;

        public bool HidePreviouslyDisplayed = true;

        public int configID => ID;

        public string configDisplayName => $"{ID} : {DisplayText.rawText} - {TargetNodeID}";

        public ConditionTree Conditions => m_conditions;

        public ResponseColorScheme OverrideColorScheme;
       
        public ConditionTree m_conditions = new ConditionTree();

        public DialogChoice(LocalizedTextObject textObject = null, int tn = -1, bool nb = false, string bn = "")
        {
            DisplayText = textObject;
            TargetNodeID = tn;
            StartNewBranch = nb;
            BranchName = bn;
        }

        public void SetID(int id)
        {
            ID = id;
        }

        /// <summary>
        /// Starts from the constructor defaults, then copies the targets, branch settings, hide
        /// flag and color scheme, and copies each text only when it is non-null. ID, BranchFailure
        /// and m_conditions are not carried over, so the copy has ID 0, BranchFailure false and a
        /// fresh empty condition tree.
        /// </summary>
        public DialogChoice Copy()
        {
            var c = new DialogChoice(null, -1, false, "");
            c.TargetNodeID = TargetNodeID;
            c.TargetNodeIDFail = TargetNodeIDFail;
            c.StartNewBranch = StartNewBranch;
            c.BranchName = BranchName;
            c.HidePreviouslyDisplayed = HidePreviouslyDisplayed;
            c.OverrideColorScheme = OverrideColorScheme;
            c.DisplayText = DisplayText?.Copy();
            c.DisplayTextFail = DisplayTextFail?.Copy();

            return c;
        }

        public string dialogText => DisplayText.text;
        public string dialogTextFail => DisplayTextFail.text;

        /// <summary>
        /// Equality covers the main text, target, new-branch flag and branch name only; the failure
        /// target and text, the conditions and the hide flag are not compared.
        /// </summary>
        public bool IsChoiceEqual(in DialogChoice other)
        {
            return DisplayText.IsEqual(other.DisplayText) && TargetNodeID == other.TargetNodeID && StartNewBranch == other.StartNewBranch && BranchName == other.BranchName;
        }

        public bool IsValid()
        {
            // A negative target, such as the constructor default of -1, makes the choice invalid.
            return TargetNodeID >= 0;
        }

        public void Validate(Conversation owner)
        {
            if (m_conditions != null)
                m_conditions.Validate(owner);
        }

        public bool CanDisplay(ConversationController c)
        {
            // With no condition tree the choice always shows. The conditions are evaluated against
            // TargetNodeID, not the failure target.
            return m_conditions != null ? m_conditions.Evaluate(TargetNodeID, c) : true;
        }

        public int GetTarget(ConversationController c)
        {
            // Only with BranchFailure set do the conditions pick the route: a pass gives
            // TargetNodeID and a fail gives TargetNodeIDFail. Otherwise the conditions only affect
            // display, through CanDisplay.
            if (BranchFailure)
            {
                return m_conditions.Evaluate(TargetNodeID, c) ? TargetNodeID : TargetNodeIDFail;
            }
            else return TargetNodeID;
        }
    }

    [Serializable]
    public struct AddChoiceSetting
    {
        [ChoiceSettingProperty("")]
        public int choicePreset;
        public bool forceChoiceDisplay;
        public float choiceDisplayStartTime;
        public ChoiceDisplayStyle choiceDisplayStyle;

        /// <summary>
        /// A preset of -1 means no choices, because ConversationNode.hasChoices treats any negative
        /// preset as none; choices then display at node end.
        /// </summary>
        public static readonly AddChoiceSetting Default = new AddChoiceSetting { choicePreset = -1, forceChoiceDisplay = false, choiceDisplayStartTime = 0, choiceDisplayStyle = ChoiceDisplayStyle.Node_End };
    }

    [Serializable]
    public struct RemoveChoiceSetting
    {
        public bool removeChoice;
        public float removeChoiceTime;
        public ChoiceDisplayStyle choiceDisplayStyle;

        /// <summary>
        /// By default choices are left in place, since removeChoice is false.
        /// </summary>
        public static readonly RemoveChoiceSetting Default = new RemoveChoiceSetting { removeChoice = false, removeChoiceTime = 0, choiceDisplayStyle = ChoiceDisplayStyle.After_Dialog };
    }
}
