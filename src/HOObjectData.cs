using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the display data for a hidden object: its plain name, a silhouette sprite and a scrambled
/// spelling.
/// </summary>
public class HOObjectData : MonoBehaviour
{
    /// <summary>
    /// Sets which letters keep their place when scrambling: the first and last, only the first, or
    /// none.
    /// </summary>
    public enum ScrambleLevel
    {
        FIRST_AND_LAST,
        ONLY_FIRST,
        NONE
    }

    [HideInInspector] public string itemName_Regular;

    public ScriptableText itemNameRegularLoc;

    public Sprite item_Silhouette;

    [HideInInspector] public string itemName_Scramble;

    public string groupName;//if we have a group name, we chose the group name instead of the item name

    public string objectName;//linked to interactable name

    public bool isAlwaysActive;

    public List<GameObject> additionalGraphicsToRemove;

    public ScrambleLevel scrambleLevel;

    /// <summary>
    /// Uses the owner's name and its InteractableCollection. This throws if that component is
    /// missing.
    /// </summary>
    public void GenerateHOItem()
    {
        itemName_Regular = GetAssetName(gameObject.name);
        objectName = GetComponent<Interfaces.Interactable.InteractableCollection>().interactableName;

        // If no child SpriteRenderer is found, the silhouette keeps its earlier value.
        if (gameObject.GetComponentInChildren<SpriteRenderer>())
        {
            item_Silhouette = gameObject.GetComponentInChildren<SpriteRenderer>().sprite;
        }

        GenerateScrambledWords();
    }

    /// <summary>
    /// Takes the name and sprite from another object, and leaves objectName unchanged.
    /// </summary>
    public void GenerateHOItem( GameObject asset)
    {
        itemName_Regular = GetAssetName(asset.name);

        if (asset.GetComponentInChildren<SpriteRenderer>())
        {
            item_Silhouette = asset.GetComponentInChildren<SpriteRenderer>().sprite;
        }

        GenerateScrambledWords();
    }

    /// <summary>
    /// If the group name is set, it is scrambled in place of the item name. An empty word throws at
    /// charList[0].
    /// </summary>
    public void GenerateScrambledWords()
    {
        string finalWord = "";
        string properWord = "";

        if(groupName == "")
        {
            properWord = itemName_Regular;
        }
        else
        {
            properWord = groupName;
        }

        if (scrambleLevel == ScrambleLevel.FIRST_AND_LAST)
        {
            //we create a list out of the word
            List<char> charList = new List<char>(properWord.ToCharArray());
            //we check what chars should stay at the beginning and end;
            char goInFrontchar = charList[0];
            // For a word of 1 letter, both removals below fail. A 1-letter word has 1 char, so the
            // second RemoveAt(0) runs on an empty list and throws.
            char goInEndchar = charList[charList.Count - 1];

            //we remove them from the list.
            charList.RemoveAt(charList.Count - 1);
            charList.RemoveAt(0);

            // With 2 or fewer inner letters the word stays as it is. For example, "cat" leaves 1
            // inner letter and is shown unscrambled.
            if (charList.Count > 2)
            {
                //if we still have letters in between the mixup
                while (charList.Count > 0)
                {
                    int randchar = UnityEngine.Random.Range(0, charList.Count);
                    finalWord += charList[randchar].ToString();
                    charList.RemoveAt(randchar);
                }

                //and we check the final result
                finalWord = goInFrontchar.ToString() + finalWord + goInEndchar.ToString();

                // Tries again whenever the shuffle gives back the original word. Inner letters
                // that are all the same, as in "abbbc", cannot change, so the word is kept.
                if (finalWord == properWord && HasDifferentChars(properWord.Substring(1, properWord.Length - 2)))
                {
                    GenerateScrambledWords();
                    return;
                }
            }
            else
            {
                finalWord = properWord;
            }
        }
        else if (scrambleLevel == HOObjectData.ScrambleLevel.ONLY_FIRST)
        {
            //we create a list out of the word
            List<char> charList = new List<char>(properWord.ToCharArray());
            //we check what char should stay at the beginning;
            char goInFrontchar = charList[0];

            //we remove it from the list.
            charList.RemoveAt(0);

            // With one letter or none after the first, the word stays as it is.
            if (charList.Count > 1)
            {
                //if we still have letters in between the mixup
                while (charList.Count > 0)
                {
                    int randchar = UnityEngine.Random.Range(0, charList.Count);
                    finalWord += charList[randchar].ToString();
                    charList.RemoveAt(randchar);
                }

                //and we check the final result
                finalWord = goInFrontchar.ToString() + finalWord;

                if (finalWord == properWord && HasDifferentChars(properWord.Substring(1)))
                {
                    GenerateScrambledWords();
                    return;
                }
            }
            else
            {
                finalWord = properWord;
            }
        }
        else if (scrambleLevel == HOObjectData.ScrambleLevel.NONE)
        {
            //we create a list out of the word
            List<char> charList = new List<char>(properWord.ToCharArray());

            while (charList.Count > 0)
            {
                int randchar = UnityEngine.Random.Range(0, charList.Count);
                finalWord += charList[randchar].ToString();
                charList.RemoveAt(randchar);
            }

            // A word whose letters are all the same, or a one-letter word, is kept as it is.
            if (finalWord == properWord && HasDifferentChars(properWord))
            {
                GenerateScrambledWords();
                return;
            }
        }

        itemName_Scramble = finalWord;

    }

    private static bool HasDifferentChars(string s)
    {
        foreach (char c in s)
        {
            if (c != s[0])
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the first part split on "_" that is not "item" or "ho". For example, "HO_Item_Lamp"
    /// gives "lamp".
    /// </summary>
    private string GetAssetName(string asset)
    {
        string assetName = "";

        string[] newString = asset.ToLower().Split(char.Parse("_"));

        if (newString.Length == 1)
        {
            // With no underscore, the original casing is kept. Split names come back in lower
            // case.
            assetName = asset;
        }
        else if (newString.Length > 1)
        {
            foreach (string s in newString)
            {
                if (s != "item" && s != "ho" && s != "")
                {
                    assetName = s;
                    break;
                }
            }
        }

        return assetName;
    }
}
