/*
 * Points the blur camera at a new render texture, hands that texture to blurMaterial as _RenTex,
 * and fades the alpha of the UI Image on blurPanel in or out. ShowBlur and HideBlur flip
 * blurActive and start the matching coroutine. Each coroutine waits 0.2 s and then lerps alpha
 * toward 0.7 or 0 over 0.3 s. Start registers the static instance and begins by showing the blur.
 */
using UnityEngine;
using System.Collections;

public class BlurRenderer : MonoBehaviour 
{
	public static BlurRenderer instance;

	public Camera blurCamera;

	public float maxTextureSize = 1024;

	public Material blurMaterial;

	private Color matColor;

	[HideInInspector]
	public bool blurActive;

	public GameObject blurPanel;

	void Start()
	{
        instance = this;
        // Any texture the camera already targets is released before a new one replaces it.
        if (blurCamera.targetTexture != null)
            blurCamera.targetTexture.Release();

		matColor = blurMaterial.GetColor("_TintColor");

		int width = (int)maxTextureSize;
		// The height keeps the screen's aspect ratio. For example, with maxTextureSize 1024 on a
		// 1920×1080 screen, 1024 / 1920 × 1080 gives 576.
		int height = (int)(maxTextureSize / Screen.width * Screen.height);
		blurCamera.targetTexture = new RenderTexture(width, height, 24, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Linear);
		blurMaterial.SetTexture("_RenTex", blurCamera.targetTexture);
		ShowBlur();
	}

	public void ShowBlur()
	{
		// The blurActive guard turns repeated calls into no-ops until the opposite call flips the
		// flag.
		if(!blurActive)
		{
			blurActive = true;
			StopCoroutine(HideBlurC());
			StartCoroutine(ShowBlurC()); 
		}
	}

	public void HideBlur()
	{
		if(blurActive)
		{
			blurActive = false;
			StopCoroutine(ShowBlurC());
			StartCoroutine(HideBlurC());
		}
	}

	void BlurOn()
	{
		blurPanel.SetActive(true);
	}

	void BlurOff()
	{
		blurPanel.SetActive(false);
	}

	IEnumerator ShowBlurC()
	{
		yield return new WaitForSeconds(0.2f);
		Color temp = blurPanel.GetComponent<UnityEngine.UI.Image>().color;
		float time = 0.0f;
		float duration = 0.3f;
		// The fade starts from the Image's current alpha, so a fade that begins partway through
		// carries on from there.
		float startAlpha = temp.a;
		float endAlpha =0.7f;

		while (time < duration)
		{
			float alpha = Mathf.Lerp(startAlpha, endAlpha, time / duration);
			temp.a =  alpha;
			blurPanel.GetComponent<UnityEngine.UI.Image>().color = temp;
			time += Time.deltaTime;
			yield return null;
		}
	}

	IEnumerator HideBlurC()
	{
		yield return new WaitForSeconds(0.2f);
		Color temp = blurPanel.GetComponent<UnityEngine.UI.Image>().color;
		float time = 0.0f;
		float duration = 0.3f;
		float startAlpha = temp.a;
		float endAlpha =0;

		while (time < duration)
		{
			float alpha = Mathf.Lerp(startAlpha, endAlpha, time / duration);
			temp.a =  alpha;
			blurPanel.GetComponent<UnityEngine.UI.Image>().color = temp;
			time += Time.deltaTime;
			yield return null;
		}
	}
}
