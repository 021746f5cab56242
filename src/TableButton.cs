/*
 * Makes a 3D object act as a UI Button. A mouse press sets the animator's Pressed flag. A release
 * over the object invokes the button's onClick and plays the Clicked animation. Input is ignored
 * while a GUI window is open, the board is paused or the button is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class TableButton : MonoBehaviour {
	private Animator _animator;
    public Button button;
    public GameObject highlight;
    private bool _disabled;
    public bool disabled {
		get {
			return _disabled;
		}
        set {
            _disabled = value;
            // Disabling hides the highlight and clears Pressed, so the button does not stay held
            // down.
            if (highlight) highlight.SetActive(!value);
            if(_animator.isInitialized) _animator.SetBool("Disabled", value);
            if (_animator.isInitialized) _animator.SetBool("Pressed", false);
         }
	}

	void Awake() {
		_animator = GetComponent<Animator>();
	}

    void OnMouseDown() {
        if (GameController.instance.gui.anyWindowOpened || Board.instance.isPaused || _disabled)
            return;
        
        if (_animator.isInitialized)
            _animator.SetBool("Pressed", true);
    }

	void OnMouseUp() {
        if (GameController.instance.gui.anyWindowOpened || Board.instance.isPaused || _disabled)
            return;

        // A release counts as a click only if a camera ray through the mouse hits this object's
        // collider within 1000 units, triggers included. Letting go after moving off the object
        // cancels the click.
        RaycastHit[] hit = Physics.RaycastAll(Camera.main.ScreenPointToRay(Input.mousePosition), 1000f, ~0, QueryTriggerInteraction.Collide);
		for (int a = 0; a < hit.Length; a++) {
			if (hit [a].collider.gameObject == gameObject) {
                button.onClick.Invoke();
                if (_animator.isInitialized) {
                    _animator.Play("Clicked", 0, 0f);
                }
                break;
			}
		}
		if (_animator.isInitialized) {
			_animator.SetBool("Pressed", false);
		}
	}
}
