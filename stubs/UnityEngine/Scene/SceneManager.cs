// Stand-in for Unity's UnityEngine.SceneManagement.SceneManager: not the engine; only the members this project
// calls. A scene is the text file Assets/Scenes/<name>.scene (see AssetFolder).
using System;

namespace UnityEngine.SceneManagement
{
    public static partial class SceneManager
    {
        /// <summary>
        /// Loads at the end of the frame, as the engine finishes a load over the frames after the call: what
        /// DontDestroyOnLoad did not keep is destroyed, then the scene's objects come in, awake.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation operation = new AsyncOperation();
            Action<float> load = null;
            load = _ =>
            {
                StandIn.onEndOfFrame -= load;
                StandIn.UnloadScene();
                AssetFolder.LoadScene(sceneName);
                Console.WriteLine("Scene: " + sceneName + " loaded");
                operation.Complete();
            };
            StandIn.onEndOfFrame += load;
            return operation;
        }
    }
}
