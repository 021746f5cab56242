/*
 * Loads scene 1 additively behind a spinning gear and hides the logo once delay seconds have
 * passed since startup. Scene 0 is unloaded when the load finishes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class Preloader : MonoBehaviour {
	public Transform gear;
	public GameObject logo;

	private AsyncOperation _loadOperation;

    public float delay = 3.0f;

	void Awake() {
        StartCoroutine(startScene());
	}

    IEnumerator startScene() {
        yield return null;
        _loadOperation = SceneManager.LoadSceneAsync(1, LoadSceneMode.Additive);
        // Subtracts the time already elapsed since startup, so the logo stays until delay seconds
        // after launch. If that time has already passed, the wait is effectively skipped.
        yield return new WaitForSeconds(delay - Time.realtimeSinceStartup);
        logo.SetActive(false);
        yield return _loadOperation;
        SceneManager.UnloadScene(0);
    }

    void Update() {
		gear.Rotate(0, 0, 90 * Time.deltaTime);
	}
}
