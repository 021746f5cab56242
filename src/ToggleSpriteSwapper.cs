/*
 * Gives a Toggle separate sprite sets for its on and off states by rewriting the Selectable's
 * sprite state and target image whenever isOn is set. Start applies the toggle's current value
 * once and then follows each value change.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleSpriteSwapper : MonoBehaviour {
    public Sprite onSprite;
    public Sprite onSpritePressed;
    public Sprite offSprite;
    public Sprite offSpritePressed;

    public bool isOn {
        set {
            var s = GetComponent<Selectable>();
            // The disabled state reuses the pressed sprite of the current on or off set.
            s.spriteState = new SpriteState() {
                disabledSprite = value ? onSpritePressed : offSpritePressed,
                highlightedSprite = value ? onSprite : offSprite,
                pressedSprite = value ? onSpritePressed : offSpritePressed
            };
            ((Image)s.targetGraphic).sprite = value ? onSprite : offSprite;
        }
    }
    // Use this for initialization
    void Start () {
        var t = GetComponent<Toggle>(); 
        if (t) isOn = t.isOn;
        if (t) t.onValueChanged.AddListener((b) => { isOn = b; });
    }
}
