/*
 * Compares a stored PlayerPrefs integer with value, falling back to def when the key is absent. On
 * enable, the result is shown in a Toggle and sent to the update event. The click methods invoke a
 * given button only when the comparison is true, or only when it is false.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[System.Serializable]
public class UnityEvent_b : UnityEvent<bool> { }

public class PlayerPrefsToggle : MonoBehaviour {
    public string key;
    public int value;
    public int def;
    public UnityEvent_b update;

    private void OnEnable() {
        var t = GetComponent<Toggle>();
        if (t) t.isOn = PlayerPrefs.GetInt(key, def) == value;
        
        if(update != null) update.Invoke(PlayerPrefs.GetInt(key, def) == value);
    }


    public void clickOnTrue(Button b) {
        if (PlayerPrefs.GetInt(key, def) == value)
            b.onClick.Invoke();
    }

    public void clickOnFalse(Button b) {
        if (PlayerPrefs.GetInt(key, def) != value)
            b.onClick.Invoke();
    }
}
