/*
 * Each frame, shifts this image's local position in steps of half its sprite size until its scaled
 * position plus the parent's offset lies within ±half a sprite on each axis.
 */
using UnityEngine;
using UnityEngine.UI;

public class PatternBackground : MonoBehaviour
{
    RectTransform rectTransform;
    Vector2 size;

    void Start()
    {
        rectTransform = GetComponent<RectTransform>();
        size = GetComponent<Image>().sprite.rect.size * 0.5f;
    }
    void Update()
    {
        // For example, with a half-size of 50, an offset of 0 and a scale of 1, an x of -120
        // becomes -20 after two steps.
        Vector3 pos = rectTransform.localPosition;
        Vector3 offset = rectTransform.parent.localPosition;
        Vector3 scaling = rectTransform.parent.localScale;

        while (offset.x + pos.x * scaling.x < -size.x) pos.x += size.x;
        while (offset.x + pos.x * scaling.x > size.x) pos.x -= size.x;
        while (offset.y + pos.y * scaling.y < -size.y) pos.y += size.y;
        while (offset.y + pos.y * scaling.y > size.y) pos.y -= size.y;

        rectTransform.localPosition = pos;
    }
}
