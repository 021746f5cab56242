/*
 * Edits one player's name and AI flag. Typed text is cut to charLimit and copied to player.name.
 * An empty edit falls back to a localized default name followed by the player number.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class NameField : MonoBehaviour
{
	public InputField field;
	public Toggle aiToggle;
	[System.NonSerialized]
	public Player player;

	private int _number;

	public int number
	{
		get { return _number; }
		// Until a custom name is entered, a new number also refreshes the default name.
		set { _number = value; if (!_isChanged) field.onEndEdit.Invoke(string.Empty); }
	}

	public int charLimit = 12;

	private bool _isChanged;

	void Awake()
	{
		if (field)
		{
			field.onEndEdit.AddListener(_endEdit);
            field.onValueChanged.AddListener(_valueChanged);
		}
		if (aiToggle)
			aiToggle.onValueChanged.AddListener(_toggle);
	}

	void Start()
	{
	}

	void _toggle(bool val)
	{
		player.isAI = val;
	}

	void OnDestroy()
	{
		if (field)
			field.onEndEdit.RemoveListener(_endEdit);
	}

	void OnEnable()
	{
		if(!_isChanged)
			field.onEndEdit.Invoke(string.Empty);
		StartCoroutine(_refresh());
	}

	IEnumerator _refresh()
	{
		yield return null;
	}

	void _valueChanged(string text)
    {
		if (charLimit > 0 && text.Length > charLimit)
		{
			field.text = text.Remove(charLimit);
		}
		if(player != null)
			player.name = field.text;

	}

	void _endEdit(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			_isChanged = false;
			// Assigning field.text fires _valueChanged, which copies the default name to
			// player.name.
			field.text = I18N.instance.getValue("^text_player") + " " + number;
		}
		else
			_isChanged = true;
	}
}
