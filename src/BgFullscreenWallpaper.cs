/*
 * Full screen wallpaper view that shows or hides itself by scaling to 1 or to 0 over 0.5 s with a
 * DOTween sequence.
 */
using UnityEngine;
using DG.Tweening;

public class BgFullscreenWallpaper : MonoBehaviour
{
    public Wallpaper wallpaper;

    public void ShowWallpaper()
    {
        Sequence s = DOTween.Sequence();

        s.Append(transform.gameObject.transform.DOScale(new Vector3(1f, 1f, 1f), 0.5f));
    }

    public void HideWallpaper()
    {
        Sequence s = DOTween.Sequence();

        s.Append(transform.gameObject.transform.DOScale(new Vector3(0f, 0f, 0f), 0.5f));
    }
}
