// Stand-in for Rewired's Player.ControllerHelper.MapHelper: the keyboard maps (category, layout) loaded into a player and which are enabled.
using System.Collections.Generic;

namespace Rewired
{
    public partial class Player
    {
        public partial class ControllerHelper
        {
            /// <summary>
            /// Holds the maps and their enabled state; action values come from the host (see Player), so
            /// the maps do not filter them.
            /// </summary>
            public class MapHelper
            {
                private readonly List<KeyboardMap> m_keyboardMaps = new List<KeyboardMap>();

                /// <summary>
                /// Loads the map of this category and layout, replacing a loaded map of the same category
                /// and layout; it starts enabled.
                /// </summary>
                public void LoadMap<T>(int controllerId, string categoryName, string layoutName) where T : KeyboardMap, new()
                {
                    m_keyboardMaps.RemoveAll(m => m.controllerId == controllerId && m.categoryName == categoryName && m.layoutName == layoutName);
                    T map = new T();
                    map.controllerId = controllerId;
                    map.categoryName = categoryName;
                    map.layoutName = layoutName;
                    m_keyboardMaps.Add(map);
                }

                public void SetAllMapsEnabled(bool state, ControllerType controllerType)
                {
                    if (controllerType != ControllerType.Keyboard)
                        return;
                    for (int i = 0; i < m_keyboardMaps.Count; i++)
                        m_keyboardMaps[i].enabled = state;
                }

                public void SetMapsEnabled(bool state, ControllerType controllerType, string categoryName, string layoutName)
                {
                    if (controllerType != ControllerType.Keyboard)
                        return;
                    for (int i = 0; i < m_keyboardMaps.Count; i++)
                    {
                        if (m_keyboardMaps[i].categoryName == categoryName && m_keyboardMaps[i].layoutName == layoutName)
                            m_keyboardMaps[i].enabled = state;
                    }
                }
            }
        }
    }
}
