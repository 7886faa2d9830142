/*
 * Shows a loading screen that loads the Game scene asynchronously, filling a bar with the load
 * progress while a ship image slides along it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class LoadGame : MonoBehaviour {
    AsyncOperation async;
    public Image filler;
    public RectTransform ship;
    // Use this for initialization
    void Start() {
        StartCoroutine(LoadScene());
        // LoadScene runs synchronously up to its first yield, so async is already set here, and
        // activation is re-enabled right after being disabled.
        SwitchScene();
    }

    // Update is called once per frame
    void Update() {
        // A fill of 0 puts the ship at x −250 and a fill of 1 at x 255.
        ship.anchoredPosition = new Vector2(filler.fillAmount * 505f-250f, ship.anchoredPosition.y);
    }
    IEnumerator LoadScene() {
        async = SceneManager.LoadSceneAsync("Game");
        async.allowSceneActivation = false;

        while (!async.isDone) {
            filler.fillAmount = async.progress;
            yield return null;
        }

        yield return async;
    }
    void SwitchScene() {
        if (async != null) {
            async.allowSceneActivation = true;
        }
    }

}
