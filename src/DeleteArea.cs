/*
 * Swaps the attached Image's sprite to the highlighted one while the pointer is over it, and
 * restores the sprite it had at Start when the pointer leaves or the object is disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DeleteArea : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Sprite highlighted;
    private Sprite normal;
    private Image image;

    private void Start()
    {
        image = GetComponent<Image>();
        normal = image.sprite;
    }

    private void OnDisable()
    {
        image.sprite = normal;
    }
    
    public void OnPointerEnter(PointerEventData eventData)
    {
        image.sprite = highlighted;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        image.sprite = normal;
    }

}
