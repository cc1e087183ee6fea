/*
 * Drives the new-profile dialog. Opening it clears the input and disables the green button, then
 * shows the input window, or a no-more-room window when four profiles already exist. Each input
 * change copies the text into BG_ProfilesController's newProfileName and enables the button only
 * for a non-empty name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;

public class BG_ProfilesScreenNewProfile : MonoBehaviour
{
    public GameObject inputScreen;
    public GameObject noMoreRoomScreen;
    public TMP_InputField textInput;

    public TextMeshProUGUI text, placeholderText;

    public GameObject greenButton;
    public Color inactiveColor, activeColor;

    public string currentName;


    public void ShowScreen()
    {
        StartCoroutine(ShowScreenCoroutine());
    }

    IEnumerator ShowScreenCoroutine()
    {
        // The reset runs before the capacity check, so the no-room path also leaves the input
        // empty and the button inactive.
        textInput.text = "";
        text.SetText("");
        greenButton.GetComponent<Button>().interactable = false;
        greenButton.GetComponent<Image>().color = inactiveColor;

        // Only a count of exactly four takes the no-room path; any other count goes on to the
        // input window.
        if (BG_ProfilesController.Instance.profileNames.Count == 4)
        {
            StartCoroutine(NoMoreRoomCoroutine());
            yield break;
        }

        // Waits 0.3 seconds, the same length as the scale tweens, before the input window pops in.
        yield return new WaitForSeconds(0.3f);
        DOTween.Sequence().Append(inputScreen.transform.DOScale(new Vector3(1, 1, 1), .3f));
    }

    public void HideScreen()
    {
        DOTween.Sequence().Append(inputScreen.transform.DOScale(new Vector3(0, 0, 0), .3f));
    }

    public void CloseNoMoreRoomWindow()
    {
        DOTween.Sequence().Append(noMoreRoomScreen.transform.DOScale(new Vector3(0, 0, 0), .3f));
    }

    IEnumerator NoMoreRoomCoroutine()
    {
        yield return new WaitForSeconds(0.3f);
        DOTween.Sequence().Append(noMoreRoomScreen.transform.DOScale(new Vector3(1, 1, 1), .3f));
    }

    public void OnInputChange()
    {
        currentName = textInput.text;
        int noAccessTag = 0;

        // Written on every change, so the controller always holds the latest text, even an empty
        // string.
        BG_ProfilesController.Instance.newProfileName = currentName;

        // Any character counts, so a single space gives length 1 and enables the button.
        if (currentName.Length > 0)
        {            
            greenButton.GetComponent<Button>().interactable = true;
            greenButton.GetComponent<Image>().color = activeColor;

        }
        else
        {
            greenButton.GetComponent<Button>().interactable = false;
            greenButton.GetComponent<Image>().color = inactiveColor;
        }

        if (noAccessTag != 0)
        {
            greenButton.GetComponent<Button>().interactable = false;
            greenButton.GetComponent<Image>().color = inactiveColor;
        }
    }

    public void ClearPlaceholderText()
    {
        placeholderText.SetText("");
    }

}
