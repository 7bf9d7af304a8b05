/*
 * Starts loading the world scene asynchronously as soon as this object starts, and logs when the
 * load completes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainGameLoader : MonoBehaviour
{
    private IEnumerator Start()
    {
        // The coroutine resumes only after the operation is done.
        AsyncOperation async = Application.LoadLevelAsync("NewVoxelGeneration");
        yield return async;
        Debug.Log("Loading complete");
    }
}
