/*
 * Drives one text component from a ScriptableText asset, using the first one found in the order
 * TextMeshProUGUI, TextMeshPro, UI Text, TextMesh. On enable it records the original font name
 * once, registers with the asset so that the asset's Refresh reaches RefreshMe, and then
 * refreshes; on disable it unregisters. RefreshMe runs a coroutine that takes the asset text,
 * substitutes the placeholder codes and applies the chosen case change. It then waits for
 * LanguageManager.instance, writes the text, sets fonts for the current language and raises
 * didFinishLocalizationEvent. Localize, UpdateSO, AreTextsTheSame, GetCurrentText and
 * SetCurrentText copy or compare text between the component and the asset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using TMPro;
using UPersian.Utils;
using System;
using UnityEngine.Events;

public class LocalizeMe : MonoBehaviour
{
	/// <summary>
	/// A placeholder substring and its replacement; ReplaceConstChars applies the pairs in array
	/// order, so a later pair also sees text produced by earlier ones.
	/// </summary>
	[Serializable]
	public class ReplaceText
	{
		public string code;
		public string replaceText;
	}
	[SerializeField]
	private ReplaceText[] replaceTexts;
	/// <summary>
	/// Applied in RefreshMeCoroutine after placeholder substitution, so replacement values are
	/// re-cased too.
	/// </summary>
	public enum CaseChange
    {
		NO_CHANGE,
		TO_UPPERCASE,
		TO_LOWERCASE,
		CAPITAL_FIRST_WORD,
		CAPITAL_EVERY_WORD
    }
	public CaseChange changeCaseType;

	public ScriptableText textContainer;

	public UnityEvent didFinishLocalizationEvent;

	/// <summary>
	/// Font name captured on the first enable and passed to GetCurrentFont and
	/// GetCurrentFontMaterial for UI Text and TextMesh.
	/// </summary>
	string nameOfOriginalFont = "";

	/// <summary>
	/// Keeps the capture to the first enable, so a font swapped in by an earlier refresh is never
	/// recorded as the original.
	/// </summary>
	bool didSetNameOfFont = false;

	/// <summary>
	/// index must be inside replaceTexts; the refresh rebuilds the shown text with the new value.
	/// </summary>
	public void SetReplaceText(int index, string newReplaseText)
    {
		replaceTexts[index].replaceText = newReplaseText;
		RefreshMe();
	}

	/// <summary>
	/// Integer overload; the number is stored as its string form, e.g. 42 becomes "42", before the
	/// refresh.
	/// </summary>
	public void SetReplaceText(int index, int newReplaseText)
	{
		replaceTexts[index].replaceText = newReplaseText.ToString();
		RefreshMe();
	}

	void OnEnable()
    {
	
		// With no asset assigned, nothing is registered or refreshed and the component keeps its
		// own text.
		if (textContainer == null)
        {
			return;
        }
		
		
		if (!didSetNameOfFont)
		{          
			didSetNameOfFont = true;
			if (this.GetComponent<TextMeshProUGUI>() != null)
			{
				nameOfOriginalFont = this.GetComponent<TextMeshProUGUI>().font.name;
			}
			else
			if (this.GetComponent<TextMeshPro>() != null)
			{
				nameOfOriginalFont = this.GetComponent<TextMeshPro>().font.name;
			}
			else
			  if (this.GetComponent<Text>() != null)
			{
				nameOfOriginalFont = this.GetComponent<Text>().font.name;
			}
			else
			  if (this.GetComponent<TextMesh>() != null)
			{             
				nameOfOriginalFont = this.GetComponent<TextMesh>().font.name;
			}
		}

		// Registration lets ScriptableText.Refresh call RefreshMe whenever the asset text changes.
		textContainer.RegisterNewListener(this);		
		
		RefreshMe();

	}

	void OnDisable()
    {
		if (textContainer == null)
		{
			return;
		}


		// Stops asset refreshes from reaching this component while it is disabled.
		textContainer.DeleteListener(this);
	}

	/// <summary>
	/// Example: code "{n}" with replaceText "3" turns "Level {n}" into "Level 3"; every code must
	/// be non-empty and non-null for string.Replace.
	/// </summary>
	private string ReplaceConstChars(string oldText)
    {
		for (int i = 0; i < replaceTexts.Length; i++)
        {
			oldText = oldText.Replace(replaceTexts[i].code, replaceTexts[i].replaceText);
        }

		return oldText;
    }

	/// <summary>
	/// Each call starts its own coroutine; the text is applied only once LanguageManager.instance
	/// exists.
	/// </summary>
	public void RefreshMe()
	{
		StartCoroutine(RefreshMeCoroutine());
	}

	IEnumerator RefreshMeCoroutine()
    {
		// The asset text is read fresh on every refresh, so the latest LocalizeAsset or ResetData
		// value is used.
		string textData = textContainer.textData;		

		if (replaceTexts.Length > 0)
        {
			textData = ReplaceConstChars(textData);
        }

		if (changeCaseType == CaseChange.TO_UPPERCASE)
        {
			textData = textData.ToUpper();
        }
		else
		if (changeCaseType == CaseChange.TO_LOWERCASE)
		{
			textData = textData.ToLower();
		}
		else
		if (changeCaseType == CaseChange.CAPITAL_FIRST_WORD)
		{
			textData = CapitalFirstWord(textData);
		}
		else
		if (changeCaseType == CaseChange.CAPITAL_EVERY_WORD)
		{
			textData = CapitalEveryWord(textData);
		}

		// The Unity object converts to false while the instance is missing or destroyed, so the
		// component is not written until one exists.
		yield return new WaitUntil(() => LanguageManager.instance);

		if (this.GetComponent<TextMeshProUGUI>() != null)
        {

			this.GetComponent<TextMeshProUGUI>().text = textData;
			// normalFont is the default; the checks below override it only for exact language ids
			// such as "Korean", and any other language keeps normalFont.
			this.GetComponent<TextMeshProUGUI>().font = LanguageManager.instance.sTextContainer.normalFont;



			if (LanguageManager.instance.sTextContainer.currentLanguage == "Korean")
			{
				this.GetComponent<TextMeshProUGUI>().font = LanguageManager.instance.sTextContainer.koreanFont;
			}

			if (LanguageManager.instance.sTextContainer.currentLanguage == "Chinese")
			{
				this.GetComponent<TextMeshProUGUI>().font = LanguageManager.instance.sTextContainer.chineseFont;
			}

			if (LanguageManager.instance.sTextContainer.currentLanguage == "Japanese")
			{
				this.GetComponent<TextMeshProUGUI>().font = LanguageManager.instance.sTextContainer.japaneseFont;
			}

			if (LanguageManager.instance.sTextContainer.currentLanguage == "Polish")
			{
				this.GetComponent<TextMeshProUGUI>().font = LanguageManager.instance.sTextContainer.polishFont;
			}

			if (LanguageManager.instance.sTextContainer.currentLanguage == "Portugese")
			{
				this.GetComponent<TextMeshProUGUI>().font = LanguageManager.instance.sTextContainer.portugeseFont;
			}




		}
		else
		if (this.GetComponent<TextMeshPro>() != null)
		{
			// TextMeshPro gets the text only; its font is left unchanged.
			this.GetComponent<TextMeshPro>().text = textData;
		}
		else
        if (this.GetComponent<Text>() != null)
        {		
			this.GetComponent<Text>().text = textData;


			if (LanguageManager.instance!=null)
            {
				// For UI Text the font comes from the container's GetCurrentFont, keyed by the
				// recorded original name.
				this.GetComponent<Text>().font = LanguageManager.instance.sTextContainer.GetCurrentFont(nameOfOriginalFont);
			}			


			// Arabic UI Text is re-wrapped and reordered; FixArab raises
			// didFinishLocalizationEvent itself, so in this case the event fires twice.
			if (LanguageManager.instance.sTextContainer.currentLanguage == "Arabic")
            {
				FixArab();
			}
		

		}
		else
		  if (this.GetComponent<TextMesh>() != null)
		{			
			this.GetComponent<TextMesh>().text = textData;

			if (LanguageManager.instance!=null)
            {
				this.GetComponent<TextMesh>().font = LanguageManager.instance.sTextContainer.GetCurrentFont(nameOfOriginalFont);
				// TextMesh needs its MeshRenderer material swapped together with the font, so a
				// MeshRenderer must be present.
				this.GetComponent<MeshRenderer>().material = LanguageManager.instance.sTextContainer.GetCurrentFontMaterial(nameOfOriginalFont);
			}
		}

		// Raised on every path, including when the object has none of the four text components.
		didFinishLocalizationEvent.Invoke();
	}

	/// <summary>
	/// Uppercases only the first character, e.g. "hello world" becomes "Hello world"; null or empty
	/// input is returned unchanged.
	/// </summary>
	string CapitalFirstWord(string data)
	{
		if (string.IsNullOrEmpty(data))
		{
			return data;
		}
		data = char.ToUpper(data[0]) + data.Substring(1);
		return data;
	}

	/// <summary>
	/// Uppercases the first character and every character that follows a space; only ' ' counts as
	/// a separator, so "hi  big\nday" becomes "Hi  Big\nday". Other characters are kept as they
	/// are, and data must not be null.
	/// </summary>
	string CapitalEveryWord(string data)
	{
		string result = "";
		bool hasFoundSpace = false;
		for (int i = 0; i < data.Length; i++)
		{
			if (data[i] == ' ')
			{
				hasFoundSpace = true;
				result += data[i].ToString();
			}
			else
			{
				if (hasFoundSpace)
				{
					result += char.ToUpper(data[i]).ToString();
					hasFoundSpace = false;
				}
				else
				{
					if (i == 0)
					{
						result += char.ToUpper(data[i]).ToString();
					}
					else
                    {
						result += data[i].ToString();
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Lays the text out with the Text's own generator at the rect size to learn where it wraps,
	/// puts explicit breaks at those points, then runs RtlFix so each visual line stays on its own
	/// row after the right-to-left conversion.
	/// </summary>
	void FixArab()
	{
		Text text = GetComponent<UnityEngine.UI.Text>();
		string originalText = text.text;
		text.cachedTextGenerator.Populate(originalText, text.GetGenerationSettings(GetComponent<RectTransform>().rect.size));
		// The cast gives null if the generator's list is not a List<UILineInfo>; the text then
		// stays unwrapped and this method raises no event.
		List<UILineInfo> lines = text.cachedTextGenerator.lines as List<UILineInfo>;
		if (lines == null)
		{
			return;
		}
		string wrappedText = "";
		for (int i = 0; i < lines.Count; i++)
		{
			if (i < lines.Count - 1)
			{
				int startCharIdx = lines[i].startCharIdx;
				// Each slice runs up to the start of the next line; lines starting at 0 and 12
				// give Substring(0, 12).
				int count = lines[i + 1].startCharIdx - lines[i].startCharIdx;
				wrappedText += originalText.Substring(startCharIdx, count);
				// A break is added only when the slice does not already end in '\n' or '\r', so
				// existing breaks are not doubled.
				if (wrappedText.Length > 0 && wrappedText[wrappedText.Length - 1] != '\n' && wrappedText[wrappedText.Length - 1] != '\r')
				{
					wrappedText += LineEnding;
				}
			}
			else
			{
				// The last line takes the remainder of the text.
				wrappedText += originalText.Substring(lines[i].startCharIdx);
			}
		}
		text.text = UPersianUtils.RtlFix(wrappedText);

		didFinishLocalizationEvent.Invoke();
	}
	
	protected char LineEnding = '\n';

	/// <summary>
	/// Splits the current text on '\n', runs ArabicFixer on each line, and re-wraps lines that
	/// contain spaces to the rect width. The results are joined with Environment.NewLine; outside
	/// the editor it yields one frame per line.
	/// </summary>
	IEnumerator FixLineOrderCoroutine()
	{
		Debug.Log("FixLineOrderCoroutine");
		Text textComponent = GetComponent<Text>();
		List<string> resultText = new List<string>();
		RectTransform rt = textComponent.GetComponent<RectTransform>();
		List<string> lines = GetComponent<Text>().text.Split('\n').ToList();
		
		foreach (string line in lines)
		{
			// The fixed line is written into the component so the generator measures the glyphs
			// that will actually be shown.
			textComponent.text = ArabicSupport.ArabicFixer.Fix(line, false, false);
			var settings = textComponent.GetGenerationSettings(rt.rect.size);

			if (textComponent.text.IndexOf(' ') < 0)
			{
				resultText.Add(textComponent.text);
			}
			else
			{
				List<string> finalwords = new List<string>();
				List<string> words = textComponent.text.Split(' ').ToList();
				string chunk = "";
				while (words.Count > 0)
				{
					// Words are taken from last to first and prepended, so each chunk keeps word
					// order. Example, with two words fitting: for "a b c", c gives "c", b gives "b
					// c", and a overflows, so "b c" is stored and "a" starts a new chunk. If the
					// very first word is too wide, an empty chunk is stored.
					string word = words[words.Count - 1];
					words.RemoveAt(words.Count - 1);
					if (textComponent.cachedTextGenerator.GetPreferredWidth(word + " " + chunk, settings) >
						rt.rect.width)
					{
						finalwords.Add(chunk);
						chunk = word;
					}
					else
					{
						chunk = chunk == "" ? word : (word + " " + chunk);
					}
						
				}
				if (chunk.Length > 0)
				{
					finalwords.Add(chunk);
				}
				resultText.Add(string.Join(Environment.NewLine, finalwords.ToArray()));
			}

			if (!Application.isEditor)
            {
				yield return new WaitForEndOfFrame();
            }
			
		}

		// Lines are rejoined with Environment.NewLine instead of the '\n' used for splitting.
		textComponent.text = string.Join(Environment.NewLine, resultText.ToArray());		

		didFinishLocalizationEvent.Invoke();
	}

	/// <summary>
	/// Looks for an asset whose textData exactly equals the component's current text. Empty text or
	/// no match leaves textContainer null and logs an error; with no container instance, the old
	/// textContainer is kept.
	/// </summary>
	public void Localize()
    {
		string currentText = "";

		if (GetComponent<TextMeshProUGUI>() != null)
		{
			currentText = GetComponent<TextMeshProUGUI>().text;
		}
		else
		if (GetComponent<TextMeshPro>() != null)
		{
			currentText = GetComponent<TextMeshPro>().text;
		}
		else
		  if (GetComponent<Text>() != null)
		{
			currentText = GetComponent<Text>().text;
		}
		else
		  if (GetComponent<TextMesh>() != null)
		{
			currentText = GetComponent<TextMesh>().text;
		}


		if (ScriptableTextContainer.instance != null)
		{
			textContainer = ScriptableTextContainer.instance.CreateNewScriptableText(currentText);
		}


		if (textContainer == null)
        {
			Debug.LogError("cannot create new SText");
		}
	}

	/// <summary>
	/// Copies the component text into the asset without calling Refresh; textContainer must be set.
	/// </summary>
	public void UpdateSO()
    {
		if (GetComponent<TextMeshProUGUI>() != null)
		{
			textContainer.textData = GetComponent<TextMeshProUGUI>().text;
		}
		else
		if (GetComponent<TextMeshPro>() != null)
		{
			textContainer.textData = GetComponent<TextMeshPro>().text;
		}
		else
		  if (GetComponent<Text>() != null)
		{
			textContainer.textData = GetComponent<Text>().text;
		}
		else
		  if (GetComponent<TextMesh>() != null)
		{
			textContainer.textData = GetComponent<TextMesh>().text;
		}
	}

	/// <summary>
	/// Compares with CurrentCultureIgnoreCase, so "Play" and "PLAY" count as equal; returns false
	/// when no text component exists.
	/// </summary>
	public bool AreTextsTheSame()
    {
		if (GetComponent<TextMeshProUGUI>() != null)
		{
			if (string.Equals(GetComponent<TextMeshProUGUI>().text, textContainer.textData, StringComparison.CurrentCultureIgnoreCase))
			{
				return true;
			}
		}
		else
		if (GetComponent<TextMeshPro>() != null)
		{
			if (string.Equals(GetComponent<TextMeshPro>().text, textContainer.textData, StringComparison.CurrentCultureIgnoreCase))
			{
				return true;
			}
		}
		else
		  if (GetComponent<Text>() != null)
		{
			if (string.Equals(GetComponent<Text>().text, textContainer.textData, StringComparison.CurrentCultureIgnoreCase))
			{
				return true;
			}
		}
		else
		  if (GetComponent<TextMesh>() != null)
		{
			if (string.Equals(GetComponent<TextMesh>().text, textContainer.textData, StringComparison.CurrentCultureIgnoreCase))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Returns "" when none of the four components is present.
	/// </summary>
	public string GetCurrentText()
    {
		if (GetComponent<TextMeshProUGUI>() != null)
		{
			return GetComponent<TextMeshProUGUI>().text;
		}
		else
		if (GetComponent<TextMeshPro>() != null)
		{
			return GetComponent<TextMeshPro>().text;
		}
		else
		  if (GetComponent<Text>() != null)
		{
			return GetComponent<Text>().text;
		}
		else
		  if (GetComponent<TextMesh>() != null)
		{
			return GetComponent<TextMesh>().text;
		}

		return "";
	}

	/// <summary>
	/// TMP components rebuild their mesh at once. The TextMesh check is outside the else-chain, so
	/// a TextMesh is also set when another component matched.
	/// </summary>
	public void SetCurrentText(string text)
    {
		if (GetComponent<TextMeshProUGUI>() != null)
		{
			GetComponent<TextMeshProUGUI>().text = text;
			GetComponent<TextMeshProUGUI>().ForceMeshUpdate();
		}
		else
		if (GetComponent<TextMeshPro>() != null)
		{
			GetComponent<TextMeshPro>().text = text;
			GetComponent<TextMeshPro>().ForceMeshUpdate();
		}
		else
		  if (GetComponent<Text>() != null)
		{
			GetComponent<Text>().text = text;
		}

		if (GetComponent<TextMesh>() != null)
		{
			GetComponent<TextMesh>().text = text;
		}
	}


	
}
