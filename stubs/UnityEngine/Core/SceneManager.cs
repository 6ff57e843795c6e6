// Stand-in for the engine's scene management: scenes are builders registered by the host, loaded at the end of the frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal int m_Index;
        public string name { get { return m_Index >= 0 && m_Index < SceneManager.s_Names.Count ? SceneManager.s_Names[m_Index] : ""; } }
        public override string ToString() { return name; }
    }

    public static class SceneManager
    {
        internal static readonly List<string> s_Names = new List<string>();
        internal static readonly List<Action> s_Builders = new List<Action>();
        internal static int s_Pending = -1;
        internal static int s_Active = -1;

        /// <summary>
        /// Before the first load the index is -1 and the name is empty. In Unity a running player
        /// always has an active scene.
        /// </summary>
        public static Scene GetActiveScene() { return new Scene { m_Index = s_Active }; }

        public static void LoadScene(string sceneName)
        {
            int i = s_Names.IndexOf(sceneName);
            if (i < 0) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings."); return; }
            s_Pending = i;
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= s_Names.Count) { Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded."); return; }
            s_Pending = sceneBuildIndex;
        }

        internal static void ProcessLoad()
        {
            if (s_Pending < 0) return;
            int index = s_Pending;
            s_Pending = -1;
            Engine.DestroyAll(true);
            s_Active = index;
            s_Builders[index]();
        }
    }
}
