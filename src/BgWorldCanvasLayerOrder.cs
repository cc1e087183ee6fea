/*
 * Copies the sprite's sorting layer name onto the canvas whenever enabled.
 */
using UnityEngine;

public class BgWorldCanvasLayerOrder : MonoBehaviour
{
    public Canvas canvas;
    public SpriteRenderer spriteRenderer;

    private void OnEnable()
    {
        canvas.sortingLayerName = spriteRenderer.sortingLayerName;
    }
}
