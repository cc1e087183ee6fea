/*
 * Plays a tap-driven intro in which each step fires an Animator trigger named step_N, and taps
 * first complete any text still printing. After the last step the music fades, a per-profile
 * intro-done flag is saved, the intro closes and onIntroFinishAction runs. OnEnable restarts from
 * step 0 and fades in the skip button. Start logs an analytics impression and loads the intro
 * music through Addressables.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.AddressableAssets;

public class BgIntroController : MonoBehaviour
{
    public static BgIntroController instance;
    public Animator dialogAnimator;
    public List<TextMeshProUGUI> allTextBoxes;
    public CanvasGroup canvasGroup;
    public CanvasGroup skipButtonHolder;
    public float textPrintSpeed;
    private bool canScreenTap = true;
    [Space(10)]
    [ReadOnly]
    public int currentStep;
    /// <summary>
    /// The value currentStep has after the last trigger; reaching it starts the finish sequence.
    /// E.g. finalStep 3 fires step_0, step_1 and step_2, then finishes.
    /// </summary>
    public int finalStep;
    [ReadOnly]
    public bool isPrinting;

    [Header("Intro Music")]
    public AudioSource introMusicAudioSource;
    public AssetReference introMusic;
    public UnityEngine.Events.UnityAction onIntroFinishAction;
    private void Awake()
    {
        instance = this;
    }
    private void OnEnable()
    {
        // The first step goes through the coroutine so it waits until the input controller exists.
        currentStep = 0;
        PlayNextIntroStep(true);
        ShowSkipButton();
    }

    private IEnumerator LoadIntroMusic()
    {
        var loadHandle = introMusic.LoadAssetAsync<AudioClip>();
        while (!loadHandle.IsDone)
            yield return new WaitForEndOfFrame();
        AudioClip a = loadHandle.Result;
        if (introMusicAudioSource != null)
        {
            introMusicAudioSource.clip = a;
            introMusicAudioSource.Play();
        }
    }

    private void Start()
    {
        FirebaseAnalyticsEvents.LogDependentEvent("intro", FirebaseAnalyticsEvents.LogType.FtuOnly, FirebaseAnalyticsEvents.Suffix._imp, false);
        StartCoroutine(LoadIntroMusic());
    }
    public void OnScreenTap()
    {
        if (canScreenTap)
        {
            // canScreenTap blocks further taps for 0.3 seconds after each one, so a quick double
            // tap cannot both finish the text and advance a step.
            StartCoroutine(LateOnScreenTap());
        }
    }

    private IEnumerator LateOnScreenTap()
    {
        canScreenTap = false;
        // A tap while text is printing only completes the text; the next tap advances.
        if (isPrinting)
            FinishTextPrint();
        else
        {
            PlayNextIntroStep();
            if (GetComponent<AudioSource>())
                GetComponent<AudioSource>().Play();
        }
        yield return new WaitForSeconds(0.3f);
        canScreenTap = true;
    }

    private void ShowSkipButton()
    {
        StartCoroutine(LateShowSkipButton());
    }

    private IEnumerator LateShowSkipButton()
    {
        yield return new WaitForSeconds(0.3f);

        float elapsed = 0;
        float duration = 0.5f;
        while (elapsed <= duration)
        {
            elapsed += Time.deltaTime;
            if (skipButtonHolder.GetComponent<CanvasGroup>() != null)
            {
                // Mathf.Lerp clamps its factor, so alpha ends at exactly 1 even when elapsed
                // passes duration.
                skipButtonHolder.GetComponent<CanvasGroup>().alpha = Mathf.Lerp(0, 1, elapsed / duration);
            }
            yield return new WaitForEndOfFrame();
        }

    }

    public void FinishTextPrint()
    {
        foreach (TextMeshProUGUI text in allTextBoxes)
        {
            // Only active text boxes are completed, each jumping straight to its BgPrintText
            // finishText; isPrinting stays true if no box is active.
            if (text.gameObject.activeInHierarchy)
            {
                text.GetComponent<BgPrintText>().StopTextPrintCorutine();
                text.text = text.GetComponent<BgPrintText>().finishText;
                isPrinting = false;
            }
        }
    }

    public void PlayNextIntroStep(bool useCoroutine = false)
    {
        if (useCoroutine)
        {
            StartCoroutine(LatePlayNextIntroStep());
        }
        else
        {
            ResetTriggers();
            if (dialogAnimator != null)
            {
                dialogAnimator.SetTrigger("step_" + currentStep);
            }
            currentStep++;
            // Exact equality means only the step that reaches finalStep starts the finish; later
            // taps keep advancing without finishing again.
            if (currentStep == finalStep)
                StartCoroutine(LateFinishIntro());
        }
    }
    private IEnumerator LatePlayNextIntroStep()
    {
        yield return new WaitUntil(() => InputManager.instance.GetController() != null);
        ResetTriggers();
        if (dialogAnimator != null)
            dialogAnimator.SetTrigger("step_" + currentStep);
        currentStep++;
        if (currentStep == finalStep)
            StartCoroutine(LateFinishIntro());
    }
    private IEnumerator LateFinishIntro()
    {
        if (introMusicAudioSource != null)
            StartCoroutine(FadeOut(introMusicAudioSource, 3.6f));
        // Four seconds is longer than the 3.6 second music fade, so the fade has normally ended
        // before the intro closes.
        yield return new WaitForSeconds(4);
        // The key is prefixed with the profile name so each profile tracks its own intro, and it
        // is written only if not already present.
        if (!PlayerPrefs.HasKey(BG_ProfileData.Instance.profileName + "introDone"))
            PlayerPrefsX.SetBool(BG_ProfileData.Instance.profileName + "introDone", true);

        if (UIManager.instance && UIManager.instance.introObject.activeInHierarchy)
            UIManager.instance.CloseIntro();

        onIntroFinishAction?.Invoke();
    }

    public IEnumerator FadeOut(AudioSource audioSource, float FadeTime)
    {
        float startVolume = audioSource.volume;
        while (audioSource.volume > 0)
        {
            // Volume drops linearly by startVolume per FadeTime seconds, e.g. from 1 to 0 over 3.6
            // s. It is restored after Stop so the source can play again at its old volume.
            audioSource.volume -= startVolume * Time.deltaTime / FadeTime;
            yield return null;
        }
        audioSource.Stop();
        audioSource.volume = startVolume;
    }
    private void ResetTriggers()
    {
        if (dialogAnimator != null)
        {
            // Clears step_0 through step_7 so a pending trigger does not carry over into the next
            // step.
            for (int i = 0; i < 8; i++)
                dialogAnimator.ResetTrigger("step_" + i);
        }
    }
}
