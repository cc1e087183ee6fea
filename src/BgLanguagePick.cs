/*
 * Highlights the chosen entry in a list of language buttons and passes language changes on to
 * LanguageManager. Selecting sets every child of languagesParent that has both a Button and an
 * Image to half alpha. It then restores full alpha on the child whose index matches this object's
 * sibling index.
 */
using UnityEngine;
using UnityEngine.UI;

public class BgLanguagePick : MonoBehaviour
{
    public GameObject languagesParent;

    private void OnEnable()
    {
        // A click listener is added only when this object carries a Button.
        if (GetComponent<Button>())
            GetComponent<Button>().onClick.AddListener(() => SelectLanguage());
    }

    private void OnDisable()
    {
       
    }

    public void SelectLanguage()
    {
        Debug.Log("IDEX JE: " + transform.GetSiblingIndex().ToString());
        if (languagesParent != null && languagesParent.transform.childCount > 0)
        {
            for (int i = 0; i < languagesParent.transform.childCount; i++)
            {
                if(languagesParent.transform.GetChild(i).GetComponent<Button>() && languagesParent.transform.GetChild(i).GetComponent<Image>())
                {
                    languagesParent.transform.GetChild(i).GetComponent<Image>().color = new Color(languagesParent.transform.GetChild(i).GetComponent<Image>().color.r, languagesParent.transform.GetChild(i).GetComponent<Image>().color.g, languagesParent.transform.GetChild(i).GetComponent<Image>().color.b, 0.5f);

                }
                
            }
            // The highlighted child is picked by this object's own sibling index, which assumes
            // this button sits under languagesParent at that same index. For example, the third
            // sibling highlights child 2.
            languagesParent.transform.GetChild(transform.GetSiblingIndex()).GetComponent<Image>().color = new Color(languagesParent.transform.GetChild(transform.GetSiblingIndex()).GetComponent<Image>().color.r, languagesParent.transform.GetChild(transform.GetSiblingIndex()).GetComponent<Image>().color.g, languagesParent.transform.GetChild(transform.GetSiblingIndex()).GetComponent<Image>().color.b, 1);


        }
        
     

    }

    public void ChangeLanguage(string language)
    {
        Debug.Log("Change Language");
        // Does nothing when no LanguageManager instance exists.
        if (LanguageManager.instance != null)
        {
            Debug.Log("Language Manager is not null");
            LanguageManager.instance.SwitchToLanguage(language);
        }
            
    }

    public void ButtonClickSound()
    {
        SoundManager.instance.PlaySound(SoundItem.ButtonRegular);
    }
}
