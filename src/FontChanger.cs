/*
 * Stores one Font reference on a GameObject, serialized by Unity because the field is public.
 */
using UnityEngine;
using UnityEngine.UI;

public class FontChanger : MonoBehaviour
{
    public Font font;
}
