/*
 * Each time the window is enabled, it shows the acceptTogglable objects only if the board reports
 * isAcceptable.
 */
using UnityEngine;

public class TipWindow : MonoBehaviour {
    public GameObject[] acceptTogglable;

    void OnEnable() {
        for (int a = 0; a < acceptTogglable.Length; a++) {
            acceptTogglable[a].SetActive(Board.instance.isAcceptable);
        }
    }
}
