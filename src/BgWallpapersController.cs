using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class BgWallpapersController : MonoBehaviour
{
    public List<GameObject> fullscreenWallpaperGO;
    public GameObject thumbnail_1;
    public GameObject thumbnail_2;
    public GameObject thumbnail_3;
    public GameObject thumbnail_4;

    public Sprite wallpaper_1;
    public Sprite wallpaper_2;
    public Sprite wallpaper_3;
    public Sprite wallpaper_4;

    public Sprite wallpaper_5;
    public Sprite wallpaper_6;
    public Sprite wallpaper_7;
    public Sprite wallpaper_8;

    public GameObject previousPage;
    public GameObject nextPage;
    public GameObject downloadToDisk;
    

    int index = -1;

    public void ShowFullScreenWallpaper(string wallpaper)
    {
        if (wallpaper.Equals("wallpaper_1"))
        {
            index = 0;
        }
        if (wallpaper.Equals("wallpaper_2"))
        {
            index = 1;
        }
        if (wallpaper.Equals("wallpaper_3"))
        {
            index = 2;
        }
        if (wallpaper.Equals("wallpaper_4"))
        {
            index = 3;
        }
        if (wallpaper.Equals("wallpaper_5"))
        {
            index = 4;
        }
        if (wallpaper.Equals("wallpaper_6"))
        {
            index = 5;
        }
        if (wallpaper.Equals("wallpaper_7"))
        {
            index = 6;
        }
        if (wallpaper.Equals("wallpaper_8"))
        {
            index = 7;
        }

        fullscreenWallpaperGO[index].GetComponent<BgFullscreenWallpaper>().ShowWallpaper();
    }

    void OnEnable()
    {
        StartCoroutine(ShowInitialWallpapers());

        Sequence mySequence = DOTween.Sequence();
        mySequence.Append(nextPage.transform.DOScale(new Vector3(1, 1, 1), 0.5f));
    }

    public void SaveToDisk(string wallpaper)
    {
        InputManager.instance.DisableInputs();
        string destination = "";
        Sprite wp = null;

#if UNITY_STANDALONE_WIN
        destination = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments).Replace("\\", "/");
#endif



        if (wallpaper.Equals("wallpaper_1"))
        {
            destination = Path.Combine(destination, "Wallpaper_1.jpg");
            wp = fullscreenWallpaperGO[index].GetComponent<Image>().sprite;
        }
        if (wallpaper.Equals("wallpaper_2"))
        {
            destination = Path.Combine(destination, "Wallpaper_2.jpg");
            wp = fullscreenWallpaperGO[index].GetComponent<Image>().sprite;
        }
        if (wallpaper.Equals("wallpaper_3"))
        {
            destination = Path.Combine(destination, "Wallpaper_3.jpg");
            wp = fullscreenWallpaperGO[index].GetComponent<Image>().sprite;
        }
        if (wallpaper.Equals("wallpaper_4"))
        {
            destination = Path.Combine(destination, "Wallpaper_4.jpg");
            wp = fullscreenWallpaperGO[index].GetComponent<Image>().sprite;
        }
        if (wallpaper.Equals("wallpaper_5"))
        {
            destination = Path.Combine(destination, "Wallpaper_5.jpg");
            wp = fullscreenWallpaperGO[index].GetComponent<Image>().sprite;
        }
        if (wallpaper.Equals("wallpaper_6"))
        {
            destination = Path.Combine(destination, "Wallpaper_6.jpg");
            wp = fullscreenWallpaperGO[index].GetComponent<Image>().sprite;
        }
        if (wallpaper.Equals("wallpaper_7"))
        {
            destination = Path.Combine(destination, "Wallpaper_7.jpg");
            wp = fullscreenWallpaperGO[index].GetComponent<Image>().sprite;
        }
        if (wallpaper.Equals("wallpaper_8"))
        {
            destination = Path.Combine(destination, "Wallpaper_8.jpg");
            wp = fullscreenWallpaperGO[index].GetComponent<Image>().sprite;
        }

        try
        {
            byte[] bytes = wp.texture.EncodeToJPG();

            File.WriteAllBytes(destination, bytes);
        }
        finally
        {
            InputManager.instance.EnableInputs();
        }
        downloadToDisk.GetComponent<BgDownloadedToDisk>().ShowDialog();
    }

    IEnumerator ShowInitialWallpapers()
    {
        
        BgWallpaper thumbnail1 = thumbnail_1.GetComponent<BgWallpaper>();
        thumbnail1.wallpaper = "wallpaper_1";
        thumbnail1.SetThumbnail(wallpaper_1);
        BgWallpaper thumbnail2 = thumbnail_2.GetComponent<BgWallpaper>();
        thumbnail2.wallpaper = "wallpaper_2";
        thumbnail2.SetThumbnail(wallpaper_2);
        BgWallpaper thumbnail3 = thumbnail_3.GetComponent<BgWallpaper>();
        thumbnail3.wallpaper = "wallpaper_3";
        thumbnail3.SetThumbnail(wallpaper_3);
        BgWallpaper thumbnail4 = thumbnail_4.GetComponent<BgWallpaper>();
        thumbnail4.wallpaper = "wallpaper_4";
        thumbnail4.SetThumbnail(wallpaper_4);


        thumbnail1.ShowThumbnail();
        yield return new WaitForSeconds(0.1f);
        thumbnail2.ShowThumbnail();
        yield return new WaitForSeconds(0.1f);
        thumbnail3.ShowThumbnail();
        yield return new WaitForSeconds(0.1f);
        thumbnail4.ShowThumbnail();

        Sequence mySequence = DOTween.Sequence();
        mySequence.Append(previousPage.transform.DOScale(new Vector3(0, 0, 0), 0.3f));
    }

    public void ShowSecondPage()
    {
        StartCoroutine(SecondPageCoroutine());

        Sequence mySequence = DOTween.Sequence();
        mySequence.Append(nextPage.transform.DOScale(new Vector3(0, 0, 0), 0.3f));
    }

    IEnumerator SecondPageCoroutine()
    {
        BgWallpaper thumbnail1 = thumbnail_1.GetComponent<BgWallpaper>();
        BgWallpaper thumbnail2 = thumbnail_2.GetComponent<BgWallpaper>();
        BgWallpaper thumbnail3 = thumbnail_3.GetComponent<BgWallpaper>();
        BgWallpaper thumbnail4 = thumbnail_4.GetComponent<BgWallpaper>();

        thumbnail1.HideThumbnail();
        thumbnail2.HideThumbnail();
        thumbnail3.HideThumbnail();
        thumbnail4.HideThumbnail();

        Sequence mySequence = DOTween.Sequence();
        mySequence.Append(previousPage.transform.DOScale(new Vector3(-1, 1, 1), 0.5f));

        thumbnail1.wallpaper = "wallpaper_5";
        thumbnail1.SetThumbnail(wallpaper_5);
        thumbnail2.wallpaper = "wallpaper_6";
        thumbnail2.SetThumbnail(wallpaper_6);
        thumbnail3.wallpaper = "wallpaper_7";
        thumbnail3.SetThumbnail(wallpaper_7);
        thumbnail4.wallpaper = "wallpaper_8";
        thumbnail4.SetThumbnail(wallpaper_8);


        thumbnail1.ShowThumbnail();
        yield return new WaitForSeconds(0.1f);
        thumbnail2.ShowThumbnail();
        yield return new WaitForSeconds(0.1f);
        thumbnail3.ShowThumbnail();
        yield return new WaitForSeconds(0.1f);
        thumbnail4.ShowThumbnail();
    }

    public void ShowFirstPage()
    {
        StartCoroutine(FirstPageCoroutine());

        Sequence mySequence = DOTween.Sequence();
        mySequence.Append(previousPage.transform.DOScale(new Vector3(0, 0, 0), 0.3f));
    }

    IEnumerator FirstPageCoroutine()
    {
        BgWallpaper thumbnail1 = thumbnail_1.GetComponent<BgWallpaper>();
        BgWallpaper thumbnail2 = thumbnail_2.GetComponent<BgWallpaper>();
        BgWallpaper thumbnail3 = thumbnail_3.GetComponent<BgWallpaper>();
        BgWallpaper thumbnail4 = thumbnail_4.GetComponent<BgWallpaper>();

        thumbnail1.HideThumbnail();
        thumbnail2.HideThumbnail();
        thumbnail3.HideThumbnail();
        thumbnail4.HideThumbnail();

        Sequence mySequence = DOTween.Sequence();
        mySequence.Append(nextPage.transform.DOScale(new Vector3(1, 1, 1), 0.5f));

        thumbnail1.wallpaper = "wallpaper_1";
        thumbnail1.SetThumbnail(wallpaper_1);
        thumbnail2.wallpaper = "wallpaper_2";
        thumbnail2.SetThumbnail(wallpaper_2);
        thumbnail3.wallpaper = "wallpaper_3";
        thumbnail3.SetThumbnail(wallpaper_3);
        thumbnail4.wallpaper = "wallpaper_4";
        thumbnail4.SetThumbnail(wallpaper_4);


        thumbnail1.ShowThumbnail();
        yield return new WaitForSeconds(0.1f);
        thumbnail2.ShowThumbnail();
        yield return new WaitForSeconds(0.1f);
        thumbnail3.ShowThumbnail();
        yield return new WaitForSeconds(0.1f);
        thumbnail4.ShowThumbnail();
    }

    public void ButtonClickSound()
    {
        SoundManager.instance.PlaySound(SoundItem.ButtonRegular);
    }
}
