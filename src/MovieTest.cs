/*
 * Looks up the RawImage on the same GameObject once, in Awake, and keeps it in a field.
 */
using UnityEngine;
using UnityEngine.UI;

public class MovieTest : MonoBehaviour
{
    RawImage rawImage;

    void Awake()
    {
        rawImage = GetComponent<RawImage>();
    }
}
