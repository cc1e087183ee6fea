/*
 * Panel that scales in to full size or down to zero over 0.5 s; BgTrackSelect shows it after
 * saving a track.
 */
using UnityEngine;
using DG.Tweening;

public class BgDownloadedToDisk : MonoBehaviour
{
    public void ShowDialog()
    {
        Sequence s = DOTween.Sequence();

        s.Append(transform.gameObject.transform.DOScale(new Vector3(1f, 1f, 1f), 0.5f));
    }

    public void HideDialog()
    {
        Sequence s = DOTween.Sequence();

        s.Append(transform.gameObject.transform.DOScale(new Vector3(0f, 0f, 0f), 0.5f));
    }
}
