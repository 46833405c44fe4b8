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
        // The load starts here, so the operation exists before its activation is held back.
        StartCoroutine(Load());
        start = false;
        asyncLoad.allowSceneActivation = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (start)
        {
            StartCoroutine(Load());
        }
        // Start has already cleared this, so the load coroutine is started only once.
        start = false;

        // A held load stops at progress 0.9 and is not done until it may activate.
        if (asyncLoad.progress >= 0.9f)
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
