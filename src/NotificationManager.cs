/*
 * Shows timed pop-up notifications on the first Canvas found in the scene. Notify instantiates the
 * prefab, fills in its text, clones any optional transforms into its layout and shows it. It then
 * starts a coroutine on this manager that hides the notification after the lifetime has passed.
 */
using System.Collections;
using UnityEngine;

public class NotificationManager : MonoBehaviour
{
    public Notification prefab;
    private Canvas canvas;
    
    private static NotificationManager instance;
    
    public static NotificationManager Instance
    {
        get
        {
            // Unity's overloaded bool check treats a destroyed manager as missing, so the lookup
            // runs again once the old one is gone.
            if (!instance)
            {
                instance = FindObjectOfType<NotificationManager>();
            }
            return instance;
        }
    }
    
    void Start()
    {
        canvas = FindObjectOfType<Canvas>();
    }
    
    public void Notify(string message, float lifetime, Transform[] left = null, Transform[] right = null)
    {
        if (!enabled)
        {
            return;
        }
        // canvas is assigned in Start, so this call relies on Start having already run.
        Notification notification = Instantiate(prefab, canvas.transform);
        notification.text.text = message;
        if (left != null)
        foreach (Transform item in left)
        {
            if (item == null) continue;
            Transform clone = Instantiate(item);
            clone.SetParent(notification.layout, false);
            // Each left item is moved to the front, so a left array A, B ends up ordered B, A
            // ahead of the layout's existing children.
            clone.SetAsFirstSibling();
        }
        if (right != null)
        foreach (Transform item in right)
        {
            if (item == null) continue;
            Transform clone = Instantiate(item);
            clone.SetParent(notification.layout, false);
            clone.SetAsLastSibling();
        }
        notification.Show(true, false);
        StartCoroutine(LifeCoroutine(notification, lifetime));
    }
    
    IEnumerator LifeCoroutine(Notification notification, float lifetime)
    {
        yield return new WaitForSeconds(lifetime);
        notification.Show(false, true);
    }
}
