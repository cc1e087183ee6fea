/*
 * Reveals a TextMeshProUGUI's text one character at a time, at textPrintSpeed characters per
 * second as read from the intro controller on enable, and holds BgIntroController.isPrinting true
 * while it prints.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class BgPrintText : MonoBehaviour
{
    private float textPrintSpeed = 1f;

    [ReadOnly]
    public string finishText = "";

    private IEnumerator printCorutine;
    public bool introPrintText;


    private void Awake()
    {
        // One enumerator is created here and reused, so StopTextPrintCorutine stops exactly this
        // run. Enabling the object again resumes that same enumerator instead of restarting it.
        printCorutine = PrintText();
    }

    private void OnEnable()
    {
        textPrintSpeed = BgIntroController.instance.textPrintSpeed;

        StartCoroutine(printCorutine);
    }

    private IEnumerator PrintText()
    {
        string printedText = "";
        int startingCharAmmout = 0;
        TextMeshProUGUI characterText = GetComponent<TextMeshProUGUI>();
        // finishText keeps the full text before the label is cleared; for intro text it comes from
        // the LocalizeMe container instead of the label.
        finishText = characterText.text;
        if (introPrintText)
        {
            finishText = GetComponent<LocalizeMe>().textContainer.textData;
        }

        characterText.text = "";

        yield return new WaitForEndOfFrame();
        BgIntroController.instance.isPrinting = true;
        while (startingCharAmmout < finishText.Length)
        {
            // Each character waits 1/textPrintSpeed seconds first, so 10 characters at speed 20
            // take about 0.5 s.
            yield return new WaitForSeconds(1f / textPrintSpeed);
            printedText += finishText.ToCharArray()[startingCharAmmout].ToString();
            characterText.text = printedText;

            startingCharAmmout++;
        }
       
            // This line is not reached when the coroutine is stopped or the object is disabled
            // mid-print, so isPrinting then stays true.
            BgIntroController.instance.isPrinting = false;
    }

    public void StopTextPrintCorutine()
    {
        StopCoroutine(printCorutine);
    }
}
