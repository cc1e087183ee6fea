/*
 * Registers CloseShop with the system back button once, in Start, and keeps spinWheel at 0 while
 * the shop is open and 1 once it closes.
 */
using UnityEngine;

public class ShopDialog : MonoBehaviour
{
    void Start()
    {
        InputManager.instance.systemBackButton.AddListener(CloseShop);
    }

    public void CloseShop()
    {
        UIManager.instance.CloseShop();
    }


    void OnEnable()
    {
        PlayerPrefs.SetInt("spinWheel", 0);
    }

    void OnDisable()
    {
        PlayerPrefs.SetInt("spinWheel", 1);
    }
}
