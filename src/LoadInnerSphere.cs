using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Starts loading the BT_Map scene in the background and lets it activate once loading reports
/// done.
/// </summary>
public class LoadInnerSphere : MonoBehaviour
{
    AsyncOperation asyncLoad;
    bool start = true;
    void Start()
    {
        asyncLoad.allowSceneActivation = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (start)
        {
            StartCoroutine(Load());
        }
        // Cleared after the first frame, so the load coroutine is started only once.
        start = false;

        if (asyncLoad.isDone)
        {
            //allow the scene to be swapped to
            asyncLoad.allowSceneActivation = true;
        }
    }

    IEnumerator Load()
    {
        //asynchrnously load the new scene
        asyncLoad = SceneManager.LoadSceneAsync("BT_Map");
        while (!asyncLoad.isDone)
        {

            yield return null;
        }
    }
}
