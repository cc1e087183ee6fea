/*
 * Animates a two-speaker dialogue UI with coroutines. Portraits come from each speaker's
 * SpriteAtlas and are swapped with a short crossfade. The speaker who starts talking grows past
 * its recorded scale and settles back, while the one who stops shrinks to its inactive image's
 * scale. Text is typed one character at a time while state is printing. The skip button fades in
 * before it becomes clickable. The animations target Speaker.startScale, which SetStartingValues
 * records, and sprite swaps wait for both the atlas and setupDone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.U2D;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using UnityEngine.ResourceManagement.AsyncOperations;
using SELDELOR.ShopSystem.Core;

public class BgDialogueObject : MonoBehaviour
{
    public BgDialogue dialogue;
    public Speaker speaker1 = new Speaker();
    public Speaker speaker2 = new Speaker();

    private Speaker currentSpeaker;

    public float imageFadeDuration = 0.5f;
    public float textPrintSpeed = 0.1f;
    public Button dialogueSkipBtn;
    public float skipBtnFadeInDuration = 0.5f;

    /// <summary>
    /// Describes the line being typed; PrintText clears this and currentField once typing ends.
    /// </summary>
    [HideInInspector]
    public string currentLine = "";
    [HideInInspector]
    public TextMeshProUGUI currentField;

    /// <summary>
    /// PrintText sets this back to null when it finishes, so a non-null value means typing is under
    /// way.
    /// </summary>
    private Coroutine printingCoroutine;
    /// <summary>
    /// SpeakerImageSwitch waits until this is true, in addition to the atlas being loaded, before
    /// it touches any sprite.
    /// </summary>
    private bool setupDone;

    public float bounceEffectScale = 0.2f;
    public float bounceEffectTime = 0.2f;
    /// <summary>
    /// ImageFadeIn sets this at its end, including when no animation ran because the speaker was
    /// already current.
    /// </summary>
    private bool lineObjectAnimDone;
    [HideInInspector]
    public DialogueState state;

    private bool twoSpeakers;

    private Coroutine speaker1Coroutine;
    private Coroutine speaker2Coroutine;

    [HideInInspector]
    public List<IEnumerator> eventsCoroutines = new List<IEnumerator>();

    public static BgDialogueObject Instance;

    /// <summary>
    /// Assigned unconditionally, so the most recently awakened object becomes Instance.
    /// </summary>
    private void Awake()
    {
        Instance = this;
    }

    #region SPEAKER IMAGE SWITCH [ATTACH FOR EACH SPEAKER]

    /// <summary>
    /// Hides the portrait while the atlas loads so a stale sprite never shows. An instant switch
    /// just assigns the sprite at full alpha. Otherwise the old sprite is copied to the fade image
    /// at full alpha, and the new sprite is shown beneath it. The fade image's alpha then falls
    /// from 1 to 0 over a fixed 0.1 s, independent of imageFadeDuration, which is about six frames
    /// at 60 fps.
    /// </summary>
    private IEnumerator SpeakerImageSwitch(Speaker speaker, string spriteName, bool isInstant = false)
    {
        Image speakerImage = speaker.speakerImage;
        Image speakerFadeImage = speaker.speakerFadeImage;

        if (speaker.atlas == null)
        {
            speakerImage.color = new Color(speakerImage.color.r, speakerImage.color.g, speakerImage.color.b, 0);
            speaker.LoadAtlas();
        }

        yield return new WaitUntil(() => speaker.atlas != null && setupDone);

        if (isInstant)
        {
            speakerImage.color = new Color(speakerImage.color.r, speakerImage.color.g, speakerImage.color.b, 1);
            speakerImage.sprite = speaker.atlas.GetSprite(spriteName);
        }
        else
        {
            if (speakerImage.sprite != null)
            {
                // SpriteAtlas.GetSprite returns clones named with "(Clone)", so the suffix is
                // stripped to find the atlas entry again.
                speaker.speakerFadeImage.sprite = speaker.atlas.GetSprite(speakerImage.sprite.name.Replace("(Clone)", ""));
                speaker.speakerFadeImage.color = new Color(speakerFadeImage.color.r, speakerFadeImage.color.g, speakerFadeImage.color.b, 1);
            }

            speakerImage.color = new Color(speakerImage.color.r, speakerImage.color.g, speakerImage.color.b, 0);
            speakerImage.sprite = speaker.atlas.GetSprite(spriteName);

            // spriteName must exist in the atlas; otherwise the sprite stays null and this wait
            // never ends.
            yield return new WaitUntil(() => speakerImage.sprite != null);

            // The fade image only has a sprite when a previous portrait existed, so the first
            // switch appears without a crossfade.
            if (speakerFadeImage.sprite != null)
            {
                float elapsed = 0;

                speakerImage.color = new Color(speakerImage.color.r, speakerImage.color.g, speakerImage.color.b, 1);

                while (elapsed < 0.1f)
                {
                    elapsed += Time.deltaTime;
                    speakerFadeImage.color = new Color(speakerFadeImage.color.r, speakerFadeImage.color.g, speakerFadeImage.color.b,
                           Mathf.Lerp(1, 0, elapsed / 0.1f));
                    yield return null;
                }

                speakerFadeImage.sprite = null;
            }
            else
            {
                speakerImage.color = new Color(speakerImage.color.r, speakerImage.color.g, speakerImage.color.b, 1);
            }
        }

        // Clearing the handle tells callers holding imageFadeCoroutine that the switch has
        // finished.
        speaker.imageFadeCoroutine = null;
    }

    #endregion

    /// <summary>
    /// Raises the button image's alpha from 0 to 1 over skipBtnFadeInDuration. For example, 0.5 s
    /// at 60 fps takes about 30 steps, and the final step clamps at 1. interactable is set only
    /// after the fade completes. A missing button or a missing Image logs the same error.
    /// </summary>
    private IEnumerator SkipButtonCoroutine()
    {
        if (dialogueSkipBtn != null)
        {
            if (dialogueSkipBtn.GetComponent<Image>() != null)
            {
                Image img = dialogueSkipBtn.GetComponent<Image>();

                float a = 0;
                float elapsed = 0;

                while (elapsed <= skipBtnFadeInDuration)
                {
                    elapsed += Time.deltaTime;
                    a = Mathf.Lerp(0, 1, elapsed / skipBtnFadeInDuration);

                    img.color = new Color(img.color.r, img.color.g, img.color.b, a);
                    yield return new WaitForEndOfFrame();
                }

                dialogueSkipBtn.interactable = true;
                yield break;
            }

            Debug.LogError("Dialogue skip button is null!");
            yield break;
        }

        Debug.LogError("Dialogue skip button is null!");
        yield break;
    }

    public void NextLine()
    {
    }

    //Printing text slowly

    private IEnumerator PrintText(char[] text, TextMeshProUGUI field)
    {
        // The delay comes before each character, so the first character appears after one
        // textPrintSpeed. Example: 20 characters at 0.1 s take 2 s. An empty array switches state
        // to idle in the same frame.
        string print = "";

        state = DialogueState.printing;

        foreach (char letter in text)
        {
            yield return new WaitForSeconds(textPrintSpeed);

            print += letter;
            field.text = print;
        }

        state = DialogueState.idle;
        printingCoroutine = null;
        currentLine = "";
        currentField = null;
    }

    public void PlayLine(DialogueSequence sequence)
    {
    }

    /// <summary>
    /// Only animates when speaker is not already the current one. The line object is reset to 0.1
    /// and grows to 1+bounceEffectScale while the portrait grows from its present scale to
    /// bounceScale over imageFadeDuration. Both then settle to startScale and one over
    /// bounceEffectTime.
    /// </summary>
    private IEnumerator ImageFadeIn(Speaker speaker, Speaker currentSpeaker, bool isInstant = false)
    {
        if (currentSpeaker != speaker || currentSpeaker == null)
        {
            float elapsed = 0;

            Image speakerImage = speaker.speakerImage;

            RectTransform speakerPos = speaker.speakerImagePos;
            RectTransform imageScaleTrans = speaker.speakerImage.rectTransform;

            Transform lineObjectTrans = speaker.speakerLineObject.transform;
            lineObjectTrans.localScale = new Vector3(0.1f, 0.1f, 0.1f);

            Vector2 startPosition = speakerPos.localPosition;
            Vector3 startScale = imageScaleTrans.localScale;
            Vector3 startLineScale = lineObjectTrans.localScale;

            Color startColor = speakerImage.color;

            if (!isInstant)
            {
                Vector3 bounceScale;
                // A negative x means the portrait is mirrored, so x is pushed further negative to
                // enlarge it. Example: startScale (-1,1,1) with bounceEffectScale 0.2 gives
                // (-1.2,1.2,1.2).
                if (speaker.startScale.x < 0)
                {
                    bounceScale = new Vector3(speaker.startScale.x - bounceEffectScale, speaker.startScale.y + bounceEffectScale, speaker.startScale.z + bounceEffectScale);    // Bounce effect
                }
                else
                {
                    bounceScale = new Vector3(speaker.startScale.x + bounceEffectScale, speaker.startScale.y + bounceEffectScale, speaker.startScale.z + bounceEffectScale);    // Bounce effect
                }

                Vector3 lineBounceScale = new Vector3(1 + bounceEffectScale, 1 + bounceEffectScale, 1 + bounceEffectScale);

                speaker.speakerLineObject.SetActive(true);

                while (elapsed <= imageFadeDuration)
                {
                    elapsed += Time.deltaTime;

                    lineObjectTrans.localScale = Vector3.Lerp(startLineScale, lineBounceScale, elapsed / imageFadeDuration);

                    imageScaleTrans.localScale = Vector3.Lerp(startScale, bounceScale, elapsed / imageFadeDuration);
                    yield return new WaitForEndOfFrame();
                }

                elapsed = 0;

                while (elapsed <= bounceEffectTime)
                {
                    elapsed += Time.deltaTime;

                    imageScaleTrans.localScale = Vector3.Lerp(bounceScale, speaker.startScale, elapsed / bounceEffectTime);     // Bounce effect
                    lineObjectTrans.localScale = Vector3.Lerp(lineBounceScale, Vector3.one, elapsed / bounceEffectTime);
                    yield return new WaitForEndOfFrame();
                }
            }
            else
            {
                speaker.speakerLineObject.SetActive(true);

                imageScaleTrans.localScale = speaker.startScale;
                lineObjectTrans.localScale = Vector3.one;
            }
        }

        lineObjectAnimDone = true;
    }

    /// <summary>
    /// Applies to the speaker that was current, which is the opposite test to ImageFadeIn. The
    /// portrait shrinks to the inactive image's present scale and the line object to 0.1 over
    /// imageFadeDuration. The line object is then hidden. In the instant case its scale is left as
    /// is, since ImageFadeIn resets it before growing.
    /// </summary>
    private IEnumerator ImageFadeOut(Speaker speaker, Speaker currentSpeaker, bool isInstant = false)
    {
        if (speaker == currentSpeaker || currentSpeaker == null)
        {
            float elapsed = 0;

            Image speakerImage = speaker.speakerImage;

            RectTransform speakerPos = speaker.speakerImagePos;
            RectTransform endPositionTransform = speaker.inactiveImagePos;

            RectTransform imageScaleTrans = speaker.speakerImage.rectTransform;
            RectTransform endImgScaleTrans = speaker.inactiveImg.rectTransform;

            Transform lineObjectTrans = speaker.speakerLineObject.transform;

            Vector3 startPosition = speakerPos.localPosition;
            Vector3 startScale = imageScaleTrans.localScale;
            Vector3 startLineScale = lineObjectTrans.localScale;

            Color startColor = speakerImage.color;

            if (!isInstant)
            {
                Vector3 bounceScale;

                if (speaker.startScale.x < 0)
                {
                    bounceScale = new Vector3(speaker.startScale.x - bounceEffectScale, speaker.startScale.y + bounceEffectScale, speaker.startScale.z + bounceEffectScale);    // Bounce effect
                }
                else
                {
                    bounceScale = new Vector3(speaker.startScale.x + bounceEffectScale, speaker.startScale.y + bounceEffectScale, speaker.startScale.z + bounceEffectScale);    // Bounce effect
                }

                Vector3 lineBounceScale = new Vector3(1 + bounceEffectScale, 1 + bounceEffectScale, 1 + bounceEffectScale);

                elapsed = 0;

                while (elapsed <= imageFadeDuration)
                {
                    elapsed += Time.deltaTime;

                    imageScaleTrans.localScale = Vector3.Lerp(startScale, endImgScaleTrans.localScale, elapsed / imageFadeDuration);
                    lineObjectTrans.localScale = Vector3.Lerp(startLineScale, new Vector3(0.1f, 0.1f, 0.1f), elapsed / imageFadeDuration);
                    yield return new WaitForEndOfFrame();
                }
            }
            else
            {
                imageScaleTrans.localScale = endImgScaleTrans.localScale;
            }

            speaker.speakerLineObject.SetActive(false);
        }

        // Ensures the coroutine spans at least one frame even when nothing was animated.
        yield return null;
    }


    public void SkipDialogue()
    {
    }

    public void UnloadHandles()
    {
    }

    private void OnDestroy()
    {
        UnloadHandles();
    }

    /// <summary>
    /// Holds one side's UI references, its animation baseline and its sprite atlas.
    /// </summary>
    [Serializable]
    public class Speaker
    {
        public GameObject speakerObject;
        public GameObject speakerLineObject;
        public TextMeshProUGUI speakerNameTxt;
        public TextMeshProUGUI speakerLineTxt;
        public RectTransform speakerImagePos;
        public Image speakerImage;
        public Image speakerFadeImage;
        public RectTransform inactiveImagePos;
        public Image inactiveImg;

        [HideInInspector]
        public bool flipImage;

        public Vector2 startPos;
        public Vector3 startScale;
        [HideInInspector]
        public Color startColor;

        /// <summary>
        /// Set by the caller that starts a sprite switch and cleared by SpeakerImageSwitch when it
        /// ends.
        /// </summary>
        public Coroutine imageFadeCoroutine;

        public SpriteAtlas atlas;
        public AssetReference atlasReference;

        public AsyncOperationHandle handle;

        public void LoadAtlas()
        {
        }

        private void AtlasLoaded(AsyncOperationHandle<SpriteAtlas> obj)
        {
        }

        /// <summary>
        /// When flipImage is set, it negates x on both the portrait and the inactive image so the
        /// fade-out target keeps the same orientation. Each call negates x again, so a flipped
        /// speaker must be set up exactly once. The resulting scale, position and colour become the
        /// baseline the bounce returns to. Clearing the sprite makes the first switch skip the
        /// crossfade.
        /// </summary>
        public void SetStartingValues()
        {
            Transform imgTrans = speakerImage.transform;

            if (flipImage)
            {
                Transform endImgTrans = inactiveImg.transform;

                imgTrans.localScale = new Vector3(imgTrans.localScale.x * -1, imgTrans.localScale.y, imgTrans.localScale.z);
                endImgTrans.localScale = new Vector3(endImgTrans.localScale.x * -1, endImgTrans.localScale.y, endImgTrans.localScale.z);
            }

            startPos = speakerImagePos.localPosition;
            startScale = imgTrans.localScale;
            startColor = speakerImage.color;
            speakerImage.sprite = null;
        }
    }

    /// <summary>
    /// PrintText sets printing while characters are being typed and idle once the full line has
    /// been shown.
    /// </summary>
    public enum DialogueState
    {
        idle,
        printing
    }
}
