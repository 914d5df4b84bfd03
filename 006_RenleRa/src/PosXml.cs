using System.Xml;
using UnityEngine;

public static class PosXml
{
	/// <summary>
	/// The XML text asset at the Resources path, or null when there is none.
	/// </summary>
	public static XmlDocument LoadXmlDocument(string resourcePath)
	{
		TextAsset asset = Resources.Load<TextAsset>(resourcePath);
		if (asset == null)
			return null;
		XmlDocument document = new XmlDocument();
		document.LoadXml(asset.text);
		return document;
	}

	/// <summary>
	/// The text of the named child element, else of the named attribute, else the default.
	/// </summary>
	public static string ReadParameter(XmlElement element, string name, string defaultValue = null)
	{
		XmlElement child = element[name];
		if (child != null)
			return child.InnerText;
		return element.HasAttribute(name) ? element.GetAttribute(name) : defaultValue;
	}
}
