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

	void OnEnable()
	{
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
