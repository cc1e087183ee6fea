/*
 * Counts misclicks during gameplay and reacts when a limit is reached: hidden-object levels show a
 * punishment screen, while other levels raise the limit action and event and mark the
 * different-tool dialog as open. Misclicks are ignored on the main hub level, while loading,
 * during tutorials, with settings open, outside the gameplay menu, or during a temporary
 * two-second block.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class BgMisclickController : MonoBehaviour
{
    public static BgMisclickController instance;
    public int misclickCount;
    public int misclickLimit;
    public UnityAction onMisclickLimitReach;
    public UnityEvent onLimitReachEvent;
    public bool differentToolDialogOpen;
    Coroutine blockerCoroutine;
    public bool tempMisclickBlock;

    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        misclickCount = 0;
    }

    public void ResetMisclickCount()
    {
        misclickCount = 0;
    }

    public void AddToMisclick()
    {
        if(LevelManager.instance.singleLevel == BgLevelChoseMainHub.instance.mainHubLevel)
        {
            return;
        }

        if (LoadingPanel.instance.loadingObject.activeInHierarchy)
            return;

        if (UIManager.instance.CurrentlyOpenTutorial())
        {
            Debug.Log("Tutorial currently open");
            return;
        }

        if (UIManager.instance.IsCurrentlyOpenDialog(DialogIDs.SettingsDialog, false))
        {
            return;
        }

        if (!UIManager.instance.IsCurrentlyOpenDialog(DialogIDs.GamePlayMenu, false))
        {
            return;
        }

        if (tempMisclickBlock)
        {
            Debug.Log("Temp misclick block");
            return;
        }

        // The count never goes past the limit. With a limit of 3, the third counted misclick
        // triggers and the count returns to 0; a limit of 0 triggers on every counted misclick.
        misclickCount = Mathf.Clamp(misclickCount + 1, 0, misclickLimit);
        
        if (misclickCount == misclickLimit)
        {
            if(HOLevelOrder.instance.GetLevelHoType() != HO_Type.NONE)
            {
                Debug.Log("Show red punishment screen");
                HOItemsController.instance.ShowPunishScreen();
                ResetMisclickCount();
            }
            else
            {
                onMisclickLimitReach?.Invoke();
                onLimitReachEvent.Invoke();
                differentToolDialogOpen = true;
                ResetMisclickCount();
            }
        }
        
    }

    public void TemporaryBlockMisclick()
    {
        Debug.Log("Temp block misclick");
        // Restarting the coroutine extends the block to two seconds from the latest call.
        if (blockerCoroutine != null)
        {
            StopCoroutine(blockerCoroutine);
        }

        blockerCoroutine = StartCoroutine(TempMisclickBlocker());
    }

    IEnumerator TempMisclickBlocker()
    {
        tempMisclickBlock = true;
        yield return new WaitForSeconds(2.0f);
        tempMisclickBlock = false;
    }

    public void DifferentToolDialogClosed()
    {
        StartCoroutine(DifferentToolDialogClosedCo());
    }

    IEnumerator DifferentToolDialogClosedCo()
    {
        // The flag stays set for two seconds after the dialog closes.
        yield return new WaitForSeconds(2.0f);
        differentToolDialogOpen = false;
    }
}
