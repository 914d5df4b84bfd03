/*
 * Plain data holder for one dealer chat line: its translated text, identifiers, sender and a
 * string-to-string word map.
 */
using System.Collections.Generic;
using SYNETOR.Online2.DTO;

public class DealerMessage
{
	public string TranslatedLine = string.Empty;
	public string LineID = string.Empty;
	public string TimeStamp = string.Empty;
	public int UserIndex = -1;
	public string Username = string.Empty;
	
	public Dictionary<string,string> WordMap = new Dictionary<string, string>();
}
