/*
 * Shortens a UI Text that is wider than its RectTransform, ending it with "..." so it fits. Update
 * checks every frame, in the editor only when runInEditor is set, and reclamps only when the text
 * differs from the last value stored.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class TextClamper : MonoBehaviour {
	public bool runInEditor;

	private Text _text;

	private string _lastVal = string.Empty;

	// Update is called once per frame
	void Update () {
		if (!runInEditor && !Application.isPlaying) {
			return;
		}
		if (!_text)
			_text = GetComponent<Text>();
		if (_text && _text.text != _lastVal)
			_clampText(_text.text);
	}

	private void _clampText(string text) {
		float maxWidth = GetComponent<RectTransform>().rect.width;

		// Loads glyphs for Polish letters, digits and punctuation into the font texture, so the
		// advance widths read below are available.
		_text.font.RequestCharactersInTexture("aąbcćdeęfghijklłmnoópqrsśtuvwxyzżźAĄBCĆDEĘFGHIJKLŁMNOÓPQRSTUVWXYZŻŹ0123456789~`,.?!@#$%^&()_+-=<>/\\'\"|:;}]{[", _text.fontSize, _text.fontStyle);

		if (_text.preferredWidth > maxWidth) {
			
			var c = new CharacterInfo();
			if(!_text.font.GetCharacterInfo('.', out c, _text.fontSize, _text.fontStyle))
				Debug.LogWarning("character '.' not found");

			// Reserves room for three dots before measuring.
			maxWidth -= c.advance * 3;
			float currWidth = 0;
			int i;
			for (i = 0; i < text.Length; i++) {
				if (!_text.font.GetCharacterInfo(text[i], out c, _text.fontSize, _text.fontStyle))
					Debug.LogWarning("character '" + text[i] + "' not found");

				if (currWidth + c.advance > maxWidth)
					break;
				currWidth += c.advance;
			}
			if(i != text.Length)
				_text.text = text.Remove(Mathf.Max(i-1, 0))+"...";
			
			// Storing the result stops the next frame from clamping the same text again.
			_lastVal = _text.text;
			
		}
	}
}
