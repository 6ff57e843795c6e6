/*
 * Extension helpers: recursive child lookup by name, a descendant test, a bit test on a byte
 * array, and resizing an image's rect to match its fill amount.
 */
using UnityEngine;
using UnityEngine.UI;

public static class Externsions
{
    public static Transform FindInChildren(this Transform transform, string name)
    {
        // A direct match under this transform wins before the depth-first search of each child's
        // subtree.
        Transform result = transform.Find(name);
        if (result != null)
            return result;
        foreach (Transform child in transform)
        {
            result = child.FindInChildren(name);
            if (result != null)
                return result;
        }
        return null;
    }

    public static bool IsInHierarchy(this GameObject gameObject, GameObject other)
    {
        // True when other is this object or any of its descendants.
        if (gameObject == other)
            return true;
        foreach (Transform t in gameObject.transform)
        {
            if (t.gameObject.IsInHierarchy(other))
                return true;
        }
        return false;
    }
    public static bool CheckBit(this byte[] config, int byte_, int bit_)
    {
        // Example: with config[1] = 0x05, bit 2 tests 0x05 & 0x04 and gives true, while bit 1
        // gives false.
        return (config[byte_] & (1 << bit_)) != 0;
    }
    
    public static void FillSliced(this Image image)
    {
        float fill = image.fillAmount;
        Vector2 size = image.rectTransform.parent.GetComponent<RectTransform>().sizeDelta;
        
        // Fill origin 0 keeps the left edge and pulls the right one in: with a parent width of 200
        // and fill 0.25, offsetMax.x becomes -150. Origin 1 mirrors this, and other origins change
        // nothing.
        switch(image.fillOrigin)
        {
            case 0:
                image.rectTransform.offsetMin = Vector2.zero;
                image.rectTransform.offsetMax = new Vector2(size.x * (fill - 1), 0f);
            break;

            case 1:
                image.rectTransform.offsetMin = new Vector2(size.x * (1 - fill), 0f);
                image.rectTransform.offsetMax = Vector2.zero;
            break;
        }
    }
}
