/// <summary>
/// Interface languages that the LanguageSelect toggles switch between.
/// </summary>
public enum LanguageCode
{
	EN,
	PL,
	DE,
	FR,
	ES,
	JP,
	KO
}
