/*
 * Tears down the running game and restarts from the Loading scene. Start destroys every root
 * object except itself and three named ones, then Update loads the scene on its second call.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ResetGame : MonoBehaviour {
    private bool startReset;
    private int counter;

    private void Start() {
        DebugTool.Log("<color=red>GAME RESET</color>");
        GameObject[] gameObjects = FindObjectsOfType<GameObject>();
        List<GameObject> objects = new List<GameObject>();
        for (int i = 0; i < gameObjects.Length; ++i) {
            if (gameObjects[i] != null && gameObjects[i].transform.parent == null && gameObjects[i] != gameObject) {
                // Objects with these names are kept through the reset.
                if (gameObjects[i].name == "Main Camera" || gameObjects[i].name == "prime[31]" || gameObjects[i].name == "UnityFacebookSDKPlugin") {
                    continue;
                }
                objects.Add(gameObjects[i]);
            }
        }
        for (int i = 0; i < objects.Count; ++i) {
            if (objects[i] != null) {
                Destroy(objects[i]);
            }
        }
        // AlertPop is removed through its own static Destroy rather than with the root objects.
        if (AlertPop.Exists()) {
            AlertPop.Destroy();
        }
        gameObjects = null;
        objects.Clear();
        objects = null;
        Resources.UnloadUnusedAssets();
        startReset = true;
    }

    private void Update() {
        ++counter;
        // counter reaches 2 on the second Update, so the Destroy calls from Start, which take
        // effect at the end of their frame, are done before the scene loads.
        if (startReset && counter > 1) {
            startReset = false;
            SceneManager.LoadScene("Loading");
        }
    }
}
