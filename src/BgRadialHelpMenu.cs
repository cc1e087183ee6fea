/*
 * Each frame, sets the radial help menu's CanvasGroup alpha to 0 when the gameplay blocker is
 * active and the last opened dialog is the main menu or the level-done dialog. Alpha goes back to
 * 1 once the blocker is inactive. RadialMenu groups a button, a menu object and its glows for
 * setup in the inspector.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BgRadialHelpMenu : MonoBehaviour
{
    public static BgRadialHelpMenu instance;

    public List<RadialMenu> menu;

    public List<GameObject> selectionGlows;


    void Awake()
    {

        instance = this;
    }

    private void Update()
    {
        if (UIManager.instance.gameplayBlocker.activeInHierarchy)
        {
            // When the blocker is active under any other dialog, alpha is left unchanged.
            if (UIManager.instance.lastOpenedDialog == DialogIDs.MainMenu || UIManager.instance.lastOpenedDialog == DialogIDs.LevelDone)
            {
                if (GetComponent<CanvasGroup>().alpha != 0)
                    GetComponent<CanvasGroup>().alpha = 0;
            }
        }
        else
        {
            if (!UIManager.instance.gameplayBlocker.activeInHierarchy && GetComponent<CanvasGroup>().alpha != 1)
                GetComponent<CanvasGroup>().alpha = 1;
        }



    }

}

[System.Serializable]
public class RadialMenu
{
    public Button Action;
    public GameObject radilaMenu;
    public List<GameObject> glows;

}
