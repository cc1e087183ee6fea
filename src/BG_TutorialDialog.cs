/*
 * Runs the dialog for the active tutorial step of BG_TutorialObject. On enable, SetupTutorial
 * fills the text and finds the GameObject that the step's first target points at. It looks in this
 * component's list for UI targets, in BG_TutorialObject's list for scene targets, or in the zoom
 * zone. It then blocks input and starts StartTutorial, which places the window, moves the camera,
 * shows a cutout or a looping pointer hand, applies per-level tap-to-continue rules, pauses the
 * gameplay timer and finally re-enables input and the tutorial button. FinishTutorial resumes the
 * timer and completes the step, and OnDisable undoes the visuals and raises OnStartHelpTimer,
 * matching the OnStopHelpTimer raised on enable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class BG_TutorialDialog : MonoBehaviour
{

    /// <summary>
    /// Assigned in Awake, so it refers to whichever dialog woke last.
    /// </summary>
    public static BG_TutorialDialog instance;
    
    public float startTutorialDelay;

    public TextMeshProUGUI tutorialText;


    /// <summary>
    /// Found by SetupTutorial from the step's first target, then used as the hand's start point,
    /// the camera target and the cutout position. It keeps the previous step's object when no
    /// target id matches.
    /// </summary>
    private GameObject tutorialHandPosition;
    /// <summary>
    /// Shown and scaled only for steps with useCutout, otherwise deactivated, and parked at
    /// inactivePosition when the dialog is disabled.
    /// </summary>
    public GameObject cutout;

    public Button tutorialButton;
    public Button tutorialButton_tap_to_continue;

    public GameObject hintHand;
    public SpriteRenderer hintHandImage;
    public Animator hintHandAnimator;
    public Animator hintHandAnimatorZoom;
    public Animator pcZoomAnimator;
    public Animator pcMoveCameraAnimator;

    public GameObject mouse;
    public GameObject mouseMove;


    /// <summary>
    /// Targets that live in the UI, matched by targetId against the step's first or second target;
    /// the first match in list order wins.
    /// </summary>
    public List<TutorialTargetObject> tutorialTargets;

    
    [Space(15)]
    public GameObject tutorialWindow;

    /// <summary>
    /// Stored once so each step's window offset is added to the same base instead of piling up
    /// across steps.
    /// </summary>
    private Vector3 tutorialWindowStartPos;

    /// <summary>
    /// Integer parameter of the hint hand animators: 1 is idle, 2 is select and -1 plays nothing.
    /// </summary>
    private string animatorParameter = "animIndex";

    private Vector3 inactivePosition = new Vector3(1000f, 1000f, 0f);
    /// <summary>
    /// World position of the step's second target. It starts at the same far-off point as
    /// inactivePosition and keeps its last value when no second target matches.
    /// </summary>
    private Vector3 targetPosition = new Vector3(1000f, 1000f, 0f);

    /// <summary>
    /// Handle of the hand loop that is running. Each loop pass replaces it with the pass it starts,
    /// so OnDisable always stops the newest one.
    /// </summary>
    private Coroutine currentHintHandCoroutine;

    public delegate void StopHelpTimer();
    /// <summary>
    /// Raised on enable so listeners stop their help timer while the dialog is open;
    /// OnStartHelpTimer is its counterpart on disable.
    /// </summary>
    public static event StopHelpTimer OnStopHelpTimer;
    
    public delegate void StartHelpTimer();
    public static event StartHelpTimer OnStartHelpTimer;
    
    void Awake()
    {
        instance = this;
        // Needs tutorialWindow assigned in the inspector, because reading its transform here
        // throws otherwise.
        tutorialWindowStartPos = tutorialWindow.transform.localPosition;

        
    }

    /// <summary>
    /// The button is made non-interactable before setup, and only the end of StartTutorial makes it
    /// interactable again. If setup skips the tutorial, the button stays locked.
    /// </summary>
    void OnEnable()
    {
        //Ако имаме TaskNotificationButton, анимираме неговото затваряне.
        if (BgMainHubDialog.instance && BgMainHubDialog.instance.taskNotificationButton && BgMainHubDialog.instance.taskNotificationButton.GetComponent<Animator>())
        {
            // No animation boool in challenges button we can only use show or close animation
            BgMainHubDialog.instance.taskNotificationButton.GetComponent<Animator>().SetTrigger("CloseDialog");
        }
        
        //Деактивираме бутона
        tutorialButton.interactable = false;
        //Инициализираме tutorial логиката
        SetupTutorial();
        Debug.Log("Stop timer from tutorial dialog");
        // The null check avoids invoking an event that has no subscribers.
        if (OnStopHelpTimer != null) OnStopHelpTimer();
    }

    private void OnDisable()
    {
        //Не разрешаваме инпути за полсовина секунда!
        //Тази логика е заради multi click system. Много често при затварянето на tutorial dialog, за половина секунда
        //системотна маркира като isSingleTap = false, което води до некалколаен confirm diolog.
        InputManager.instance.DisableInputsForDuration(0.5f);

        //Спираме корутина на hint hand-а.
        if (currentHintHandCoroutine != null)
        {
            // Each loop pass starts the next one from its own end, so stopping the stored handle
            // ends the cycle.
            StopCoroutine(currentHintHandCoroutine);
        }

        //**** Hint hand ****

        //Задаваме на параметъра на hand-а -1
        if (hintHandAnimator != null)
        {
            // Both animators go back to -1, so the next time the dialog opens the hand starts from
            // no animation.
            hintHandAnimator.SetInteger(animatorParameter,-1);
        }

        if (hintHandAnimatorZoom != null)
        {
            hintHandAnimatorZoom.SetInteger(animatorParameter,-1);
        }

        //Скриваме спрайта на hint hand-а, черзе промяна на алфата.
        if (hintHandImage != null)
        {
            // Only alpha is set to zero; the sprite keeps its rgb tint.
            hintHandImage.color = new Color(hintHandImage.color.r,hintHandImage.color.g,hintHandImage.color.b,0);
        }
        
        //****END Hint hand ****
        
        if (tutorialButton_tap_to_continue != null)
        {
            // The label is switched back on before the button is hidden, because the Room_05_01
            // and HO_New_05_02/03 rules in StartTutorial turn it off.
            tutorialButton_tap_to_continue.gameObject.GetComponentInChildren<TextMeshProUGUI>().enabled = true;

            tutorialButton_tap_to_continue.gameObject.SetActive(false);
        }

        if (cutout != null)
        {
            // Parks the cutout at the inactive position between tutorials.
            cutout.transform.position = inactivePosition;
        }

        // The misclick count is reset only on levels whose HO type is not NONE.
        if (HOLevelOrder.instance.GetLevelHoType() != HO_Type.NONE)
        {
            BgMisclickController.instance.ResetMisclickCount();
        }

        Debug.Log("Start timer from tutorial dialog");
        if (OnStartHelpTimer != null) OnStartHelpTimer();
    }

    /***
     * Tutorial section
     */
    private void SetupTutorial()
    {
        // Nothing happens when no BG_TutorialObject exists or its tutorial is done: input is not
        // blocked and StartTutorial does not run.
        if (BG_TutorialObject.instance && !BG_TutorialObject.instance.GetIsDone())
        {
            if (tutorialText != null && BG_TutorialObject.instance.GetActiveTutorialStep() != null)
            {
                if (BG_TutorialObject.instance.GetActiveTutorialStep().localizedText != null)
                {
                    // The text comes from LanguageManager by localizedStringId in this branch,
                    // otherwise from the step's plain text.
                    tutorialText.text = LanguageManager.instance.GetLocalizedTextById(BG_TutorialObject.instance.GetActiveTutorialStep().localizedStringId);
                } else
                {
                    tutorialText.text = BG_TutorialObject.instance.GetActiveTutorialStep().text;
                }
            }

            if (BG_TutorialObject.instance.GetActiveTutorialStep() != null)
            {
                // The first target's location decides where its GameObject is searched: this
                // dialog's UI list, BG_TutorialObject's scene list, or the zoom zone's
                // interactable.
                if (BG_TutorialObject.instance.GetActiveTutorialStep().firstTarget.targetLocation == BG_TutorialTarget.TargetLocation.UI)
                {
                    if (tutorialTargets.Count > 0)
                    {
                        foreach (TutorialTargetObject t in tutorialTargets)
                        {
                            if (t.targetId == BG_TutorialObject.instance.GetActiveTutorialStep().firstTarget.targetID)
                            {
                                tutorialHandPosition = t.targetObject;
                                break;
                            }
                        }
                    }
                }
                else if (BG_TutorialObject.instance.GetActiveTutorialStep().firstTarget.targetLocation == BG_TutorialTarget.TargetLocation.SCENE)
                {
                    if (BG_TutorialObject.instance.tutorialTargets.Count > 0)
                    {
                        foreach (TutorialTargetObject t in BG_TutorialObject.instance.tutorialTargets)
                        {
                            if (t.targetId == BG_TutorialObject.instance.GetActiveTutorialStep().firstTarget.targetID)
                            {
                                tutorialHandPosition = t.targetObject;
                                break;
                            }
                        }
                    }
                }
                else if (BG_TutorialObject.instance.GetActiveTutorialStep().firstTarget.targetLocation == BG_TutorialTarget.TargetLocation.TARGET_IN_ZZ)
                {
                    Debug.Log("zz object: "+BG_TutorialObject.instance.GetInteractableFromZoomZone().name);
                    // In the zoom-zone case, GetInteractableFromZoomZone is called twice, once for
                    // the log and once for the assignment.
                    tutorialHandPosition = BG_TutorialObject.instance.GetInteractableFromZoomZone();
                }
            }


            // Input stays blocked until the end of StartTutorial. That is at least 0.1 s plus
            // camera travel, plus 1 s for non-zoom steps and 1.5 s more on Room_31_01 tap steps.
            InputManager.instance.DisableInputs();
            
            // The coroutine is started by its string name, unlike the hand loop, which is kept by
            // handle.
            StartCoroutine("StartTutorial");
        }
    }

    IEnumerator StartTutorial()
    {
        //INIT part
        yield return new WaitUntil(()=> (bool)(BG_TutorialObject.instance != null));

        //Ако не сме го изпълнили дадения таскк

        
        if(!BG_TutorialObject.instance.GetIsDone() && BG_TutorialObject.instance.GetActiveTutorialStep() != null)
        {

            //Репозиционаме tutorial dialog-а в зависимост от firstTarget-а
            if (BG_TutorialObject.instance.GetActiveTutorialStep() != null)
            {
                tutorialWindow.transform.localPosition = tutorialWindowStartPos;
                // For example, a start position of (0,-300) and an offset of (0,200) give (0,-100)
                // on every step, because the position is reset first.
                tutorialWindow.transform.localPosition += (Vector3)BG_TutorialObject.instance.GetActiveTutorialStep().firstTarget.windowOffset;
            }

            //Местим камерата ако нямаме филтриран тутора конфиг.
            if ( BG_TutorialObject.instance.GetActiveTutorialStep().firstTarget.targetLocation == BG_TutorialTarget.TargetLocation.SCENE && !ZoomZoneController.instance.isSomethingOpened())
             {
                 // The camera moves only for scene targets, and only when no zoom zone is open.
                 // The wait below still runs in every case and returns at once if the camera is
                 // idle.
                 CameraMoveController.instance.MoveCameraToPosition(tutorialHandPosition.transform.position,false);
             }
            
            //Изчакване камерата да си приключи мърдането.
            yield return new WaitUntil(() => !CameraMoveController.instance.isCameraMoving());

            yield return new WaitForSeconds(0.1f);

            //Спотваме hint hand-а!!!
            //tutorialHandPosition е позицията на hand-а!!!
            if (BG_TutorialObject.instance.GetActiveTutorialStep().firstTarget.useCutout) 
            {
                // In cutout mode the hand comes from HintHandController rather than from this
                // dialog's own loop.
                HintHandController.instance.ShowPointerClickOnPosition(tutorialHandPosition, true);
                
                //Трябва да покажем cutout-а , вместо hand-а,при set-ната flag стойност за филтрираните tutorial task-and-ве!

                cutout.gameObject.SetActive(true);

                cutout.transform.localScale = Vector3.one;
                // The scale is one plus the offset, so an offset of (0.5,0.5) gives 1.5 in x and
                // y, and a zero offset leaves the scale at one.
                cutout.transform.localScale += (Vector3)BG_TutorialObject.instance.GetActiveTutorialStep().firstTarget.cutoutScaleOffset;

            } else if (!BG_TutorialObject.instance.GetActiveTutorialStep().firstTarget.useCutout)
            {
                // The handle is kept so OnDisable can stop the loop.
                currentHintHandCoroutine = StartCoroutine(PointerClickOnPosition(tutorialHandPosition,true));
                
                cutout.gameObject.SetActive(false);
            }

           
            // Together with the next block: mouseMove is hidden on every level except Room_31_01,
            // where it is hidden unless the step's tutorialID is 2.
            if (!LevelManager.instance.singleLevel.name.Contains("Room_31_01"))
            {
                Debug.Log("Hide mouse");
                mouseMove.SetActive(false);
            }

            if (LevelManager.instance.singleLevel.name.Contains("Room_31_01"))
            {
                if (BG_TutorialObject.instance.GetActiveTutorialStep().tutorialID != 2)
                {
                    Debug.Log("Hide mouse");
                    mouseMove.SetActive(false);
                }
            }

            // Only for tap-to-continue steps: the rules below decide when the continue button
            // appears and whether the hand is shown.
            if (BG_TutorialObject.instance.GetActiveTutorialStep().firstTarget.tapToContinue )
            {
                if (!LevelManager.instance.singleLevel.name.Contains("Room_31_01"))
                {
                    Debug.Log("Hide mouse");
                    mouseMove.SetActive(false);
                }

                if (tutorialButton_tap_to_continue != null)
                {
                    if (LevelManager.instance.singleLevel.name.Contains("Room_04_01"))
                    {
                        // On Room_04_01 a zoom step starts the zoom animation and shows the button
                        // only after blockDuration seconds; other steps there show it at once.
                        if (BG_TutorialObject.instance.GetActiveTutorialStep().firstTarget.isZoomTutorial)
                        {
                            BG_TutorialObject.instance.StartZoomInOut();
                            StartCoroutine(LateActivateTapToContinueButton(BG_TutorialObject.instance.GetActiveTutorialStep().firstTarget.blockDuration));
                        }
                        else
                        {
                            tutorialButton_tap_to_continue.gameObject.SetActive(true);
                        } 
                    }
                }
                if (tutorialButton_tap_to_continue != null)
                {
                    if ( LevelManager.instance.singleLevel.name.Contains("Room_31_01"))
                    {
                        // Room_31_01 blocks input for 5 seconds and hides the hand, then starts
                        // the camera move after 1.5 s and shows the button after blockDuration.
                        InputManager.instance.DisableInputsForDuration(5);
                        
                        hintHand.SetActive(false);
                        
                        yield return new WaitForSeconds(1.5f);
                        
                        BG_TutorialObject.instance.StartMoveCamera();
                        
                        StartCoroutine(LateActivateTapToContinueButton(BG_TutorialObject.instance.GetActiveTutorialStep().firstTarget.blockDuration ));
                    }
                }
                
                if (tutorialButton_tap_to_continue != null)
                {
                    if (!LevelManager.instance.singleLevel.name.Contains("Room_31_01"))
                    {
                        // Every other level shows the hand again for tap-to-continue steps.
                        hintHand.SetActive(true);
                    }
                }
                
                //filtered configs end-with blockEnding!!!
                if (tutorialButton_tap_to_continue != null && !(BG_TutorialObject.instance.GetActiveTutorialStep().firstTarget.isZoomTutorial))
                {
                    // This shows the button at once for every non-zoom step, whatever the level,
                    // so only zoom steps depend on the delayed activation.
                    tutorialButton_tap_to_continue.gameObject.SetActive(true);
                }

                if (tutorialButton_tap_to_continue != null )
                {
                    // On these levels the button is shown with its label hidden; OnDisable turns
                    // the label back on.
                    if (LevelManager.instance.singleLevel.name.Contains("Room_05_01"))
                    {
                        tutorialButton_tap_to_continue.gameObject.SetActive(true);

                        tutorialButton_tap_to_continue.gameObject.GetComponentInChildren<TextMeshProUGUI>().enabled = false;
                    }
                    if ( LevelManager.instance.singleLevel.name.Contains("HO_New_05_02"))
                    {
                        tutorialButton_tap_to_continue.gameObject.SetActive(true);

                        tutorialButton_tap_to_continue.gameObject.GetComponentInChildren<TextMeshProUGUI>().enabled = false;
                    }
                    if ( LevelManager.instance.singleLevel.name.Contains("HO_New_05_03"))
                    {
                        tutorialButton_tap_to_continue.gameObject.SetActive(true);

                        tutorialButton_tap_to_continue.gameObject.GetComponentInChildren<TextMeshProUGUI>().enabled = false;
                    }
                }
                //END filtered configs end-with blockEnding!!!

                HintHandController.instance.StopHint();
            }
            else if (tutorialButton_tap_to_continue != null)
            {
                // Steps without tap-to-continue hide any button left over from an earlier step.
                tutorialButton_tap_to_continue.gameObject.SetActive(false);
            }

           
            
        }

        if (SoundManager.instance)
        {
            // The popup sound plays even when the tutorial is done or has no active step.
            SoundManager.instance.PlaySound(SoundItem.dialogue_popup);
        }

        if (cutout != null && tutorialHandPosition != null)
        {
            // The cutout is centred on the target's world position; with no target it stays where
            // it was, normally the parked position.
            cutout.transform.position = tutorialHandPosition.transform.position;
        }
        
        // На няакои нива, никакви туториали не трябва да спират timer-а на нивото
        if (BG_GameplayTimer.instance && LevelManager.instance.singleLevel != BgLevelChoseMainHub.instance.mainHubLevel)
        {
            Debug.Log("BG_TutorialDialog -> StartTutorial -> PauseTimer");
            BG_GameplayTimer.instance.PauseTime();
        }

        // Zoom steps skip this extra second, so their input is re-enabled right after the sound.
        if (BG_TutorialObject.instance.GetActiveTutorialStep() == null || !BG_TutorialObject.instance.GetActiveTutorialStep().firstTarget.isZoomTutorial)
        {
            // 1 въпреки, че звука е 0.5s, искаме да почакаме още малко преди отвори диалог-а с текста.
            yield return new WaitForSeconds(1f);
        }
        //Натискаме го иначе няма нито едно маркиран инпут в системата
        InputManager.instance.EnableInputs();
        tutorialButton.interactable = true;
    }


    IEnumerator LateActivateTapToContinueButton(float blockTime)
    {
        // WaitForSeconds counts scaled time, so a time scale of zero holds the button back.
        yield return new WaitForSeconds(blockTime);
        if (tutorialButton_tap_to_continue != null)
        {
            tutorialButton_tap_to_continue.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// One pass waits 0.7 s, idles 2 s, glides 1 s, waits 0.7 s and plays select for 2 s, about 6.4
    /// s in all, then starts the next pass. The hand moves from tutorialHandPosition, and posObject
    /// is only handed on to the next pass.
    /// </summary>
    private IEnumerator PointerClickOnPosition(GameObject posObject, bool loop = false)
    {
        yield return new WaitForSeconds(0.7f);

        //Задаваме началнта позиция на hand-а, която е подадената позиция - това да е винаги центърът на cutout-а
        hintHand.transform.position = tutorialHandPosition.transform.position;

       //*** Playing the idle animation when the hand pointed on the target ***
       //Задаваме animation index-а на 1, който е idle
       hintHandAnimator.SetInteger(animatorParameter,1);
        
        //Ако имаме дефиниран target!!
        bool moveToTarget = true;
        // This finds the second target's position. For a zoom-zone target it replaces
        // tutorialHandPosition instead, which changes the start point of the glide and of later
        // passes.
        if (!BG_TutorialObject.instance.GetIsDone()  )
        {
            // In the game
            if (BG_TutorialObject.instance.GetActiveTutorialStep().secondTarget.targetLocation == BG_TutorialTarget.TargetLocation.UI)
            {
                if (tutorialTargets.Count > 0)
                {
                    foreach (TutorialTargetObject t in tutorialTargets)
                    {
                        if (t.targetId == BG_TutorialObject.instance.GetActiveTutorialStep().secondTarget.targetID)
                        {
                            targetPosition = t.targetObject.transform.position;
                            break;
                        }
                    }
                }
            }
            // In the scene
            else if(BG_TutorialObject.instance.GetActiveTutorialStep().secondTarget.targetLocation == BG_TutorialTarget.TargetLocation.SCENE)
            {
                if (BG_TutorialObject.instance.tutorialTargets.Count > 0)
                {
                    foreach (TutorialTargetObject t in BG_TutorialObject.instance.tutorialTargets)
                    {
                        if (t.targetId == BG_TutorialObject.instance.GetActiveTutorialStep().secondTarget.targetID)
                        {
                            targetPosition = t.targetObject.transform.position;
                            break;
                        }
                    }
                }
            }
            // In the zoom zone
            else if (BG_TutorialObject.instance.GetActiveTutorialStep().secondTarget.targetLocation == BG_TutorialTarget.TargetLocation.TARGET_IN_ZZ)
            {
                tutorialHandPosition = BG_TutorialObject.instance.GetInteractableFromZoomZone();
            }
        }
        //Имаме idle за 2 sec.
        yield return new WaitForSeconds(2f);

        // Movement is switched off only for a UI second target whose id is zero or negative. The
        // hand then idles at its start point instead of gliding.
        moveToTarget = true;
        
        // Check if the target location is IN_GAME and the target ID is not positive
        if (BG_TutorialObject.instance && BG_TutorialObject.instance.GetActiveTutorialStep() != null &&
            BG_TutorialObject.instance.GetActiveTutorialStep().secondTarget.targetLocation == BG_TutorialTarget.TargetLocation.UI &&
            BG_TutorialObject.instance.GetActiveTutorialStep().secondTarget.targetID <= 0)
        {
            moveToTarget = false;
        }
        
        // Lerping from tutorial hand position to target position
        if (moveToTarget)
        {
            //LERP animation за 1 sec. - от initial hand position до target object.
            float elapsedTime = 0;
            float duration = 1f;
            while (elapsedTime < duration)
            {
                // Lerp factor is elapsed/duration: at 60 fps it rises by about 0.017 per frame,
                // and the loop stops once elapsed reaches 1, so the last frame lands just short of
                // the target.
                hintHand.transform.position = Vector3.Lerp(tutorialHandPosition.transform.position, targetPosition, elapsedTime/duration);
                elapsedTime += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            //END LERP animation
        }

       //Задължително изчакваме примерно за секунда и нещо преди select animation
       yield return new WaitForSeconds(0.7f);
        
       //*** Playing the select animation ***
       
       //Задаваме animation index-а на 2, който е select animation
       hintHandAnimator.SetInteger(animatorParameter,2);

       // The select animation is held for 2 s, then cleared and the hand is put back at its start
       // point.
       yield return new WaitForSeconds(2f);
       
       //Задаваме animation index-а на -1 - никакво като стойност
       hintHandAnimator.SetInteger(animatorParameter,-1);
       //END *** Playing the select animation ***
       
       
       //Задаваме началнта позиция на hand-а, която е подадената позиция - това да е винаги центърът на cutout-а
       hintHand.transform.position = tutorialHandPosition.transform.position;

       
       //*** Loop logic using recursion ***
       if (loop)
        {
            // The loop is made by starting a fresh coroutine instead of looping in place; the
            // handle is updated so OnDisable stops the newest pass.
            currentHintHandCoroutine = StartCoroutine(PointerClickOnPosition(posObject,loop));
        }
       //*** END Loop logic using recursion ***
    }

    public void PlayZoomInOutHandAnimation(int index)
    {
        // Index 0 fires start_scroll, 1 fires reverse_scroll, and any other value does nothing.
        if (index == 0)
        {
            pcZoomAnimator.SetTrigger("start_scroll");
        }
        else if (index == 1)
        {
            pcZoomAnimator.SetTrigger("reverse_scroll");
        }
    }
    
    public void PlayMoveAnimation(int index)
    {
    }

    /***
 * HELPERS 
 */
    //Този метод се вика при натискане на tutorial button-а за да прехвърли към нов tutorial задача, или да приключи текущия.
    public void FinishTutorial()
    {
        //Едновременно може да натиснем 2 бутона- може би на мобилният телефон го намираме като проблем.
        if (Input.touchCount > 1)
        {
            return;
        }
        
        if (BG_GameplayTimer.instance)
        {
            Debug.Log("BG_TutorilDialog -> FinishTutorial -> ResumeTime");
            // Resumes the time paused by StartTutorial.
            BG_GameplayTimer.instance.ResumeTime();
        }

        //Завършваме активния tutorial
        if (!BG_TutorialObject.instance.GetIsDone())
        {
            BG_TutorialObject.instance.FinishActiveTutorial();
        }

        if(LevelManager.instance.singleLevel.name.Contains("Room_31_01"))
        { 
            // This is read after FinishActiveTutorial has run, so the tutorialID 3 check applies
            // to whatever step is active at that point.
            if (BG_TutorialObject.instance.GetActiveTutorialStep() != null)
            {
                if (BG_TutorialObject.instance.GetActiveTutorialStep().tutorialID == 3)
                {
                    pcMoveCameraAnimator.enabled = false;
                    mouseMove.SetActive(false);
                }
            }
        }
    }
}

/// <summary>
/// Serializable so the inspector can fill the lists that pair a target id with its GameObject.
/// </summary>
[Serializable]
public class TutorialTargetObject{
    public int targetId;
    public GameObject targetObject;

}
