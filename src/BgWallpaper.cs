/*
 * Wallpaper thumbnail. ShowFullScreen passes its wallpaper string to BgWallpapersController, and
 * SetThumbnail swaps the Image sprite. The show and hide methods scale the thumbnail to 1 or to 0
 * over 0.5 s.
 */
using UnityEngine;
using DG.Tweening;

public class BgWallpaper : MonoBehaviour
{
    public string wallpaper;
    public Sprite currentThumbnail;
    public BgWallpapersController controller;

    public void ShowFullScreen()
    {
        controller.ShowFullScreenWallpaper(wallpaper);
    }

    public void SetThumbnail(Sprite thumbnail)
    {
        // Requires a UnityEngine.UI.Image on the same GameObject.
        gameObject.GetComponent<UnityEngine.UI.Image>().sprite = thumbnail;
    }

    public void ShowThumbnail()
    {
        Sequence s = DOTween.Sequence();

        s.Append(transform.gameObject.transform.DOScale(new Vector3(1f, 1f, 1f), 0.5f));
    }

    public void HideThumbnail()
    {
        Sequence s = DOTween.Sequence();

        s.Append(transform.gameObject.transform.DOScale(new Vector3(0f, 0f, 0f), 0.5f));
    }
}
