/*
 * At Awake, measures the physical screen diagonal from pixel size and DPI. On screens under six
 * inches it lowers the CanvasScaler reference height, scales the listed transforms up by
 * smallScale and invokes onSmallScreen.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DeviceScaler : MonoBehaviour 
{
    public Transform[] transformsToScale;
    public UnityEvent onSmallScreen;

    public float smallScreenHeight = 1080;
    public float smallScale = 1.5f;

    private void Awake()
    {
        CanvasScaler scaler = GetComponent<CanvasScaler>();
        Vector2 referenceResolution = scaler.referenceResolution;

        if (SmallScreen)
        {
            Debug.Log("small screen " + DeviceDiagonalSizeInInches());
            // Only the height changes; the reference width stays as set on the scaler.
            referenceResolution.y = smallScreenHeight;
            foreach (Transform tr in transformsToScale)
                if (tr)
                    tr.localScale = new Vector3(smallScale, smallScale, smallScale);

            if (onSmallScreen != null)
                onSmallScreen.Invoke();
        }

        scaler.referenceResolution = referenceResolution;
    }

    public static bool SmallScreen
    {
        get
        {
            return DeviceDiagonalSizeInInches() < 6;
        }
    }

    public static float DeviceDiagonalSizeInInches()
    {
        // Pixels divided by dots per inch give inches. For example, 1080 by 1920 pixels at 440 dpi
        // is about 2.45 by 4.36 inches, a diagonal near 5.0, which counts as small.
        float screenWidth = Screen.width / Screen.dpi;
        float screenHeight = Screen.height / Screen.dpi;
        float diagonalInches = Mathf.Sqrt(Mathf.Pow(screenWidth, 2) + Mathf.Pow(screenHeight, 2));
        return diagonalInches;
    }
}
