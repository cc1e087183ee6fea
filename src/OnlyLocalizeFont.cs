/*
 * Replaces a UI Text's or TextMesh's font, and the TextMesh renderer's material, with the
 * container's current font on each enable, without changing the text. The original font name is
 * captured once; the checks run in sequence and later ones overwrite earlier ones, so
 * TextMeshProUGUI's name wins when several components exist. TMP components only supply the name
 * and keep their fonts.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class OnlyLocalizeFont : MonoBehaviour
{
	string nameOfOriginalFont = "";

	bool didSetNameOfFont = false;

	void OnEnable()
    {	
		if (!didSetNameOfFont)
		{
			didSetNameOfFont = true;


			if (this.GetComponent<TextMesh>() != null)
			{
				nameOfOriginalFont = this.GetComponent<TextMesh>().font.name;
			}

			if (this.GetComponent<Text>() != null)
			{
				nameOfOriginalFont = this.GetComponent<Text>().font.name;
			}

			if (this.GetComponent<TextMeshPro>() != null)
			{
				nameOfOriginalFont = this.GetComponent<TextMeshPro>().font.name;
			}

			if (this.GetComponent<TextMeshProUGUI>() != null)
			{
				nameOfOriginalFont = this.GetComponent<TextMeshProUGUI>().font.name;
			}			

		}		

		if (this.GetComponent<TextMesh>() != null)
        {
			// Nothing is swapped if LanguageManager has not been created by the time of this
			// enable.
			if (LanguageManager.instance!=null)
            {
				this.GetComponent<TextMesh>().font = LanguageManager.instance.sTextContainer.GetCurrentFont(nameOfOriginalFont);
				this.GetComponent<MeshRenderer>().material = LanguageManager.instance.sTextContainer.GetCurrentFontMaterial(nameOfOriginalFont);
			}						
		}
		else
        if (this.GetComponent<Text>() !=null)
        {
			if (LanguageManager.instance!=null)
            {
				this.GetComponent<Text>().font = LanguageManager.instance.sTextContainer.GetCurrentFont(nameOfOriginalFont);				
			}
		}	

	}

}
