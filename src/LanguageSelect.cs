/*
 * Ties one toggle per language to I18N.instance.gameLang. Awake registers listeners that set the
 * language when a toggle turns on. OnEnable sets each toggle from the current language so that
 * only the matching toggle is on.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageSelect : MonoBehaviour
{
	public Toggle toggleEN;
	public Toggle togglePL;
	public Toggle toggleDE;
	public Toggle toggleFR;
	public Toggle toggleES;
	public Toggle toggleJP;
	public Toggle toggleKO;

	void Awake()
	{
		toggleEN.onValueChanged.AddListener(b => { if (b) I18N.instance.gameLang = LanguageCode.EN; });
		togglePL.onValueChanged.AddListener(b => { if (b) I18N.instance.gameLang = LanguageCode.PL; });
		toggleDE.onValueChanged.AddListener(b => { if (b) I18N.instance.gameLang = LanguageCode.DE; });
		toggleFR.onValueChanged.AddListener(b => { if (b) I18N.instance.gameLang = LanguageCode.FR; });
		toggleES.onValueChanged.AddListener(b => { if (b) I18N.instance.gameLang = LanguageCode.ES; });
		toggleJP.onValueChanged.AddListener(b => { if (b) I18N.instance.gameLang = LanguageCode.JP; });
		toggleKO.onValueChanged.AddListener(b => { if (b) I18N.instance.gameLang = LanguageCode.KO; });
	}

	void OnEnable()
	{
		// Setting isOn fires the listeners: switching the matching toggle on only re-assigns the
		// current language, and switching the others off does nothing, because the listeners
		// ignore false.
		var code = I18N.instance.gameLang;
		toggleEN.isOn = code == LanguageCode.EN;
		togglePL.isOn = code == LanguageCode.PL;
		toggleDE.isOn = code == LanguageCode.DE;
		toggleFR.isOn = code == LanguageCode.FR;
		toggleES.isOn = code == LanguageCode.ES;
		toggleJP.isOn = code == LanguageCode.JP;
		toggleKO.isOn = code == LanguageCode.KO;
	}
}
