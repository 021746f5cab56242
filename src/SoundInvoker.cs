/*
 * Plays named sounds through SoundManager on request. If startSound is set, it plays each time the
 * object is enabled.
 */
using UnityEngine;

public class SoundInvoker : MonoBehaviour {
    public string startSound;

    public void invoke(string name) {
        SoundManager.Play(name);
    }

    void OnEnable() {
        if (!string.IsNullOrEmpty(startSound))
            SoundManager.Play(startSound);
    }
}
