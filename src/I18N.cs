using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Translations of the "^key" texts and the custom font of each language
/// </summary>
public class I18N : MonoBehaviour {
	public delegate void LanguageDelegate(LanguageCode lang);
	public delegate void FontDelegate(I18NFonts font);
	public static event LanguageDelegate OnLanguageChanged;
	public static event FontDelegate OnFontChanged;

	private static I18N _instance;
	public static I18N instance {
		get {
			if (!_instance) {
				_instance = FindObjectOfType<I18N>();
			}
			return _instance;
		}
	}

	public I18NFonts[] fonts = new I18NFonts[0];

	private Dictionary<string, string> _values;
	private I18NFonts _customFont;

	/// <summary>
	/// Stored in PlayerPrefs; setting it loads Resources/I18N/CODE.txt ("key=value" lines)
	/// </summary>
	public LanguageCode gameLang {
		get {
			return (LanguageCode)PlayerPrefs.GetInt("lang", (int)LanguageCode.EN);
		}
		set {
			PlayerPrefs.SetInt("lang", (int)value);
			_values = new Dictionary<string, string>();
			foreach (string line in Resources.Load<TextAsset>("I18N/" + value).text.Split('\n')) {
				int i = line.IndexOf('=');
				if (i > 0) {
					_values["^" + line.Substring(0, i).Trim()] = line.Substring(i + 1).Trim();
				}
			}
			_customFont = System.Array.Find(fonts, f => f.lang == value);
			if (OnLanguageChanged != null) {
				OnLanguageChanged(value);
			}
			if (OnFontChanged != null) {
				OnFontChanged(_customFont);
			}
		}
	}

	public bool useCustomFonts {
		get {
			_load();
			return _customFont != null;
		}
	}

	public I18NFonts customFont {
		get {
			_load();
			return _customFont;
		}
	}

	/// <summary>
	/// The translation of a "^key"; any other text is returned unchanged
	/// </summary>
	public string getValue(string key) {
		_load();
		string value;
		return _values.TryGetValue(key, out value) ? value : key;
	}

	void Awake() {
		_load();
	}

	private void _load() {
		if (_values == null) {
			gameLang = gameLang;
		}
	}
}
