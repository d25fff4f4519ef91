/*
 * Loads a scene asynchronously from a throwaway GameObject that carries its own coroutine across
 * the scene change.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace manager
{
    public class SceneManager : MonoBehaviour
    {
        public static void Load(string name)
        {
            GameObject go = new GameObject("SceneManager");
            SceneManager loader = go.AddComponent<SceneManager>();
            loader.StartCoroutine(loader.InnerLoad(name));
        }

        IEnumerator InnerLoad(string name)
        {
            // The loader must outlive the old scene so this coroutine keeps running until the new
            // level finishes loading. It destroys itself afterwards.
            Object.DontDestroyOnLoad(gameObject);
            GlobalScene.RestartGame();
            // Waits one frame after the game restart before starting the level load.
            yield return null;

            AsyncOperation async = Application.LoadLevelAsync(name);

            while (!async.isDone)
            {
                yield return 0;
            }

            Object.Destroy(gameObject);
        }
    }
}
