/*
 * Replaces a UI Text's content with its translation and swaps its font when the language or font
 * setting changes. The first OnEnable records the default font, spacing and size, takes the text
 * as the lookup key, and subscribes to the I18N events that OnDestroy removes. A key is marked by
 * a leading "^". While the stored key is unmarked, each refresh reads it again from the current
 * text, so text written by other code is still looked up.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class I18NFonts {
    public LanguageCode lang;
    public Font font;
    /// <summary>
    /// lineSpacing and fontSizeOffsetPercent apply only when their custom flags are set.
    /// </summary>
    public float lineSpacing = 1f;
    public int fontSizeOffsetPercent;
    public bool customLineSpacing;
    public bool customFontSizeOffset;
}

public class I18NText : MonoBehaviour {
	private Text _text;

	public bool ignoreSizeOverride;

	private string _key = string.Empty;

	private bool _initialized;

    private bool _isValidKey;

    private void OnEnable() {
        if (!_initialized)
            _init();
        updateTranslation();
    }

    private void OnDestroy() {
		if (!_initialized) {
			return;
		}
        I18N.OnLanguageChanged -= _onLanguageChanged;
        I18N.OnFontChanged -= _onFontChanged;
    }

    private void _updateTranslation() {
        if (_text) {
            if (!_isValidKey) {
                // The current text becomes the key, so a marked key written later by other code is
                // picked up here.
                _key = _text.text;

                if (_key.StartsWith("^")) {
                    _isValidKey = true;
                }
            }

            _text.text = I18N.instance.getValue(_key);
        }
    }

    /// <summary>
    /// invalidateKey makes the next refresh read the key from the current text, even after a marked
    /// key was found.
    /// </summary>
    public void updateTranslation(bool invalidateKey = false) {
        if (invalidateKey) {
            _isValidKey = false;
        }

        _updateTranslation();
    }
    private Font _defaultFont;
    private float _defaultLineSpacing;
    private int _defaultFontSize;
    private void _init() {
        _text = GetComponent<Text>();
        _defaultFont = _text.font;
        _defaultLineSpacing = _text.lineSpacing;
        _defaultFontSize = _text.fontSize;
        _key = _text.text;
		_initialized = true;

        if (I18N.instance.useCustomFonts)
            _changeFont(I18N.instance.customFont);
        
        I18N.OnLanguageChanged += _onLanguageChanged;
        I18N.OnFontChanged += _onFontChanged;
       
        if (!_key.StartsWith("^")) {
            Debug.LogWarning(string.Format("{0}: Translation key was not found! Found {1}", this, _key));
            _isValidKey = false;
        } else {
            _isValidKey = true;
        }

        if (!_text) {
            Debug.LogWarning(string.Format("{0}: Text component was not found!", this));
        }
    }

    private void _onLanguageChanged(LanguageCode newLang) {
        _updateTranslation();
    }

    private void _onFontChanged(I18NFonts newFont) {
        _changeFont(newFont);
    }

    private void _changeFont(I18NFonts f) {
        if (f != null) {
            _text.font = f.font;

            if (f.customLineSpacing)
                _text.lineSpacing = f.lineSpacing;

            if (f.customFontSizeOffset && !ignoreSizeOverride) {
                // Integer arithmetic truncates: a default size of 30 with offset 15 gives 30 +
                // 450/100 = 34. Scaling always starts from the default size, so repeated font
                // changes do not compound.
                _text.fontSize = _defaultFontSize + _defaultFontSize * f.fontSizeOffsetPercent / 100;
            }
             
        } else {
            // A null font setting restores the defaults recorded in _init.
            _text.font = _defaultFont;
            _text.lineSpacing = _defaultLineSpacing;
            _text.fontSize = _defaultFontSize;
        }
    }

    
}
