/*
 * Central localization asset that holds every ScriptableText, the language list and the fonts used
 * per language, published through the static instance on enable. Loading a language reads the
 * TextAsset Resources "Localization/" plus its languageID and parses one of two XML layouts. It
 * then pushes each line into every ScriptableText whose numberInXML matches the line id, which
 * refreshes their LocalizeMe listeners. NextLang and PrevLang cycle through languagesSos by index,
 * and the two export methods log all texts as XML or CSV.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

[CreateAssetMenu(fileName = "ScriptableTextContainer", menuName = "CardTemplate/ScriptableTextContainer", order = 5)]
public class ScriptableTextContainer : ScriptableObject
{
	public static ScriptableTextContainer instance;
	public List<ScriptableText> scriptableTexts;
	public List<LanguagesSO> languagesSos;

	public Font standardFont;
	public TMPro.TMP_FontAsset normalFont;
	public TMPro.TMP_FontAsset koreanFont;
	public TMPro.TMP_FontAsset chineseFont;
	public TMPro.TMP_FontAsset japaneseFont;
	public TMPro.TMP_FontAsset polishFont;
	public TMPro.TMP_FontAsset portugeseFont;



	public Material standardFontMaterial;

	private List<XmlDataHolder> xmlValues;

	private static string pathToLocalizationFile = "Localization/";

	public string currentLanguage = "";

	int currentLangIndex;


	void OnEnable()
    {
		instance = this;
    }

	public void CreateXMLFromTexts()
    {
		string xmlString = "";


		xmlString += "<root>";
		for (int i = 0; i < scriptableTexts.Count; i++)
        {
			// Each text becomes a line element carrying size "1.0" and its numberInXML as id;
			// textData is inserted without escaping.
			xmlString += "\n<line size=\"1.0\" id=\"" + scriptableTexts[i].numberInXML + "\">";
			xmlString += scriptableTexts[i].textData;
			xmlString += "</line>";

		}
		xmlString += "\n";
		xmlString += "</root>";
		Debug.Log(xmlString);
    }

	public void CreateCSVFromTexts()
    {
		string csvText = "";
		for (int i = 0; i < scriptableTexts.Count; i++)
		{
			// Newlines become spaces so each text stays on one CSV row.
			string newText = scriptableTexts[i].textData.Replace('\n', ' ');
			csvText += newText;
			csvText += "\n";
		}		
		csvText += "\n";
		Debug.Log(csvText);
	}


	/// <summary>
	/// Loads the first language whose languageID equals languageName; with no match nothing
	/// happens.
	/// </summary>
	public void LoadTextFromXMLString(string languageName)
    {
		for (int i = 0; i < languagesSos.Count; i++)
        {
			if (languagesSos[i].languageID == languageName)
            {
				Debug.Log("Loading from xml for language " + languageName);
				LoadTextFromXML(languagesSos[i]);
				break;
			}
        }
    }

	void LoadTextFromXML(LanguagesSO language)
    {
		

		// The index is updated before the same-language check, so NextLang and PrevLang step from
		// this language even when nothing reloads.
		for (int i = 0; i < languagesSos.Count; i++)
        {
			if (languagesSos[i] == language)
            {
				currentLangIndex = i;
				break;
            }
        }


		// Reloading the current language is skipped; OnDisable clears currentLanguage, so the
		// first load after a disable always runs.
		if (language.languageID == currentLanguage)
			return;
		currentLanguage = language.languageID;

		TextAsset xmlFile = (TextAsset)Resources.Load(pathToLocalizationFile + language.languageID);

		ScriptableTextContainer.XmlDataHolder[] result;

		// New layout: a data/records node whose children each hold an id element and a line
		// element.
		if (language.isNewXMLFormat)
        {
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.XmlResolver = null;
			xmlDocument.LoadXml(xmlFile.ToString());
			XmlNode xmlHolder = xmlDocument.SelectSingleNode("data/records");
			Debug.Log("xmlHolder " + xmlHolder.LocalName);

			result = new ScriptableTextContainer.XmlDataHolder[xmlHolder.ChildNodes.Count];
			for (int j = 0; j < result.Length; j++)
			{
				XmlNode currentNode = xmlHolder.ChildNodes[j];
				result[j] = new ScriptableTextContainer.XmlDataHolder();
				result[j].id = int.Parse(currentNode.SelectSingleNode("id").InnerText);
				result[j].text = currentNode.SelectSingleNode("line").InnerText;
			}

		}
		else
        {
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.XmlResolver = null;
			xmlDocument.LoadXml(xmlFile.ToString());

			// Old layout: the document's first node holds elements whose id attribute is the key
			// and whose inner text is the line.
			XmlNode lineHolder = xmlDocument.FirstChild;

			result = new ScriptableTextContainer.XmlDataHolder[xmlDocument.FirstChild.ChildNodes.Count];
			for (int j = 0; j < result.Length; j++)
			{
				int id = int.Parse((lineHolder.ChildNodes[j] as XmlElement).GetAttribute("id"));

				result[j] = new ScriptableTextContainer.XmlDataHolder();
				result[j].text = lineHolder.ChildNodes[j].InnerText;
				result[j].id = id;
			}
		}

		



		// Every text is checked against every line; with duplicate ids, each match calls
		// LocalizeAsset and the last one stays.
		for (int i = 0; i < scriptableTexts.Count; i++)
        {
			for (int j = 0; j < result.Length; j++)
            {
				if (scriptableTexts[i].numberInXML == result[j].id)
                {
					scriptableTexts[i].LocalizeAsset(result[j].text);
				}
            }
		}

	}

	public class XmlDataHolder
    {
		public int id;
		public string text;
    }

	/// <summary>
	/// Wraps past the last language to 0; with 3 languages, index 2 moves to 0.
	/// </summary>
	public void NextLang()
    {
		currentLangIndex++;
		if (currentLangIndex == languagesSos.Count)
        {
			currentLangIndex = 0;
        }

		LoadTextFromXML(languagesSos[currentLangIndex]);
    }

	/// <summary>
	/// Wraps before the first language to the last; with 3 languages, index 0 moves to 2.
	/// </summary>
	public void PrevLang()
	{
		currentLangIndex--;
		if (currentLangIndex == -1)
		{
			currentLangIndex = languagesSos.Count-1;
		}

		LoadTextFromXML(languagesSos[currentLangIndex]);
	}

	void OnDisable()
    {
		currentLanguage = "";
	}

	/// <summary>
	/// Returns standardFont whatever originalName is.
	/// </summary>
	public Font GetCurrentFont(string originalName)
    {	
		return standardFont;	
    }

	public Material GetCurrentFontMaterial(string originalName)
	{
		return standardFontMaterial;
	}

	/// <summary>
	/// Returns the first text whose textData exactly matches currentText; empty text or no match
	/// returns null.
	/// </summary>
	public ScriptableText CreateNewScriptableText(string currentText)
    {
		if (currentText=="") return null;
		for (int i = 0; i < scriptableTexts.Count; i++)
        {
			if (scriptableTexts[i].textData == currentText)
            {
				return scriptableTexts[i];
            }
        }

		return null;
	}

	
}
