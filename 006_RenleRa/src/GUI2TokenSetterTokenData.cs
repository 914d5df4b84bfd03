/*
 * One {TOKEN} of a translated text and the value that replaces it.
 */
[System.Serializable]
public class GUI2TokenSetterTokenData
{
	public string token;
	public string value;
}
