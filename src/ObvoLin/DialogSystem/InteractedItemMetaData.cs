/*
 * Dialog condition that compares the interacted item's metadata entry under Key against either
 * fixed text (Data) or the same item's entry under OtherKey. Both paths go through
 * ConditionUtils.EvaluateText. StartIndex and Length matter only for the substring modes.
 */
namespace ObvoLin.DialogSystem
{
    [DialogMenuItem("Inventory/InteractedItemMetaData")]
    [DialogNameItem("Interacted Item MetaData")]
    public class InteractedItemMetaData : Condition
    {
        public enum DataComparison
        {
            With_String = 0,
            With_Key_Entry = 1
        }
        public DataComparison ComparisonTarget = DataComparison.With_String;
        public ConditionUtils.TextComparison Comparison = ConditionUtils.TextComparison.Equals;
        public string Key;
        public string Data;
        public string OtherKey;
        public int StartIndex = 0;
        public int Length = 1;

        public override bool Evaluate(int nodeID, in ConditionEvaluationData data)
        {
            // No interacted item fails in every mode, including the negative ones.
            if (data.interactedItem == null) return false;

            if (this.ComparisonTarget == DataComparison.With_String)
            {
                var itemData = data.interactedItem.GetData(Key);
                // The Key entry is the measured text and Data the expected text. For example,
                // Substring_Equals with StartIndex 0, Length 2 and Data "ab" passes for "abc".
                return ConditionUtils.EvaluateText(in itemData, ref Data, in StartIndex, in Length, Comparison);
            }
            else if (this.ComparisonTarget == DataComparison.With_Key_Entry)
            {
                var itemData = data.interactedItem.GetData(OtherKey);
                var otherItemData = data.interactedItem.GetData(Key);
                // The local names are swapped relative to their keys. otherItemData holds the Key
                // entry and is the measured text, while itemData holds the OtherKey entry and is
                // the expected one, keeping the With_String order.
                return ConditionUtils.EvaluateText(in otherItemData, ref itemData, in StartIndex, in Length, Comparison);
            }


            return false;
        }
        public override string GetConditionDescription()
        {
            return string.Format("Interacted item metadata {0} is {1} to {2} ", Key, Comparison, ComparisonTarget == DataComparison.With_Key_Entry ? OtherKey : Data);
        }

        protected override void OnCopyValues(Condition copyFrom)
        {
            if (copyFrom is InteractedItemMetaData)
            {
                var c = copyFrom as InteractedItemMetaData;
                this.ComparisonTarget = c.ComparisonTarget;
                this.Comparison = c.Comparison;
                this.Key = c.Key;
                this.OtherKey = c.OtherKey;
                this.Data = c.Data;
                this.StartIndex = c.StartIndex;
                this.Length = c.Length;
            }
        }
    }
}
