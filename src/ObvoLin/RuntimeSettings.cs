using UnityEngine;

namespace ObvoLin
{
    public static class RuntimeSettings
    {
        /// <summary>
        /// If Init() was called
        /// </summary>
        private static bool m_initCalled;
        /// <summary>
        /// True if this build has the dev options, set by passing in "-devmode" when launching
        /// </summary>
        private static bool m_devMode;
        
        /// <summary>
        /// Runs after the first scene is loaded. 
        /// </summary>
        [RuntimeInitializeOnLoadMethod]
        public static void Init()
        {
            //Prevent calling Init twice. For example, might be called twice when loading a scene.
            if (m_initCalled)
                return; 
            
            //Set m_devMode to true if -devmode is passed as launch arg or if it's a development build
            if (Debug.isDebugBuild || GetArg("-devmode"))
            {
                // Once set, m_devMode is never cleared.
                m_devMode = true;
            }

            m_initCalled = true;
        }

        /// <summary>
        /// Matches a whole argument exactly and case-sensitively. The first entry is the program
        /// itself.
        /// </summary>
        public static bool GetArg(string name)
        {
            string[] cmds = System.Environment.GetCommandLineArgs();
 
            for(int i = 0; i < cmds.Length; i++)
            {
                if (cmds[i] == name)
                {
                    return true;
                }
            }

            return false;
        }

        public static bool isDevMode
        {
            get
            {
                // Reading the flag before the load hook has run triggers Init here, so the result
                // does not depend on call order.
                if (!m_initCalled)
                    Init();
                
                return m_devMode;
            }
        }
    }
}
