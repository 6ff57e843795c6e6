/*
 * Keeps one child entry for each set bit of an availability bitmask. Entries whose bit is clear
 * are destroyed, missing entries are cloned from the prefab, and the kept entries are re-sorted by
 * index with the last transform moved to the end.
 */
using UnityEngine;
using UnityEngine.UI;

public class ElementContainer : MonoBehaviour 
{
    public Transform prefab;
    public Transform last;
    public string elementName;
    public Sprite[] icons;

	public void RefreshElements(byte[] available)
    {
        ComponentCreator[] creators = GetComponentsInChildren<ComponentCreator>();
        // There are eight slots per byte, indexed by component index. Each existing
        // ComponentCreator's parent is stored at its index so it can be kept instead of recreated.
        Transform[] transforms = new Transform[available.Length * 8];

        foreach(ComponentCreator creator in creators)
        {
            transforms[creator.componentIndex] = creator.transform.parent;
        }


        for (int i = 0; i < available.Length * 8; i ++ )
        {
            // Bit i is in byte i / 8 at position i % 8, least significant bit first; for example,
            // index 10 tests bit 2 of byte 1.
            if ((available[i / 8] & (1 << (i % 8))) == 0)
            {
                //destroy components
                if (transforms[i])
                    Destroy(transforms[i].gameObject);
            }
            else
            {
                //create new components

                if(transforms[i] == null)
                {
                    Transform t = Instantiate(prefab);
                    ComponentCreator creator =  t.GetComponentInChildren<ComponentCreator>();
                    creator.componentIndex = i;

                    t.Find("Text").GetComponent<Text>().text = elementName + " " + (i + 1);

                    // Only the first icons.Length entries get an icon, and for those the creator's
                    // number is cleared.
                    if(i < icons.Length)
                    {
                        creator.number = null;
                        Image img = t.Find("Icon").GetComponent<Image>();
                        img.gameObject.SetActive(true);
                        img.sprite = icons[i];
                    }

                    t.SetParent(transform, false);
                    transforms[i] = t;
                }

                // Each kept entry is moved to the end in index order, so the children end up
                // sorted by index.
                transforms[i].SetAsLastSibling();

            }
        }

        last.SetAsLastSibling();
    }


    public virtual void ElementRemoved(ComponentCreator creator)
    {

    }

}
