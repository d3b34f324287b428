using System.Collections.Generic;
#if UNITY_EDITOR
using UnityEditor;
using Spine.Unity;
#endif
using UnityEngine;

namespace ObvoLin.Animation
{
    [System.AttributeUsage(System.AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public class TreeAudioProperty : PropertyAttribute
    {
        public string dataField = "";

        public TreeAudioProperty(string dataField = "")
        {
            this.dataField = dataField;
        }
    }

#if UNITY_EDITOR
    [CustomPropertyDrawer(typeof(TreeAudioProperty), true)]
    public class TreeAudioPropertyDrawer : PropertyDrawer
    {
        public override void OnGUI(Rect position, SerializedProperty property, GUIContent label)
        {
            var a = attribute as TreeAudioProperty;
            position = EditorGUI.PrefixLabel(position, label);
            if (a.dataField != null && a.dataField != "" && property.serializedObject.targetObject.GetType().GetField(a.dataField) != null)
            {
                var asset = property.serializedObject.targetObject.GetType().GetField(a.dataField).GetValue(property.serializedObject.targetObject) as AnimationTree;
                if (asset)
                {
                    var trees = asset.audio;
                    var list = new List<string>();
                    var ids = new List<int>();

                    for (int i = 0; i < trees.Count; i++)
                    {
                        list.Add(trees[i].Name);
                        ids.Add(trees[i].NodeID);
                    }

                    int curSel = ids.IndexOf(property.intValue);
                    if (curSel < 0)
                    {
                        curSel = 0;
                        property.intValue = -1;
                    }
                    EditorGUI.BeginChangeCheck();
                    int index = EditorGUI.Popup(position, label.text, curSel, list.ToArray());
                    if (EditorGUI.EndChangeCheck())
                    {
                        property.intValue = ids[index];
                        EditorUtility.SetDirty(property.serializedObject.targetObject);
                    }
                }
            }
        }

    }
#endif
}
