/*
 * On enable, scales this RectTransform uniformly to the parent's width minus 80, divided by 1700;
 * a 1780-wide parent gives (1780 − 80) / 1700 = 1.
 */
using UnityEngine;

public class ParentScaleFitter : MonoBehaviour
{
    public RectTransform parent;
    [HideInInspector]public RectTransform self;

    private void OnEnable()
    {
        self = gameObject.GetComponent<RectTransform>();
        float newScale = (parent.rect.size.x - 80 ) / 1700;
        Vector2 newSize = new Vector2(newScale, newScale);
        self.localScale = newSize;
    }
}
