/*
 * Appends a numbered copy of a prefab under this transform and keeps one fixed trailing element
 * after all the copies.
 */
using UnityEngine;
using UnityEngine.UI;

public class AddElement : MonoBehaviour
{
	public Transform lastElement;
	public Transform prefab;
	public string elementName;
	
	private int number;
	
	public void AddNewElement()
	{
		// Reset component index
		ComponentCreator componentCreator = prefab.GetComponentInChildren<ComponentCreator>();
		// The index is written to the prefab before cloning, so each clone starts with the count
		// of earlier additions: 0, 1, 2 and so on.
		if(componentCreator)
			componentCreator.componentIndex = number;
		
		// Add new element
		Transform element = Instantiate(prefab);
		// Labels are one-based: the first call, with number 0, gives elementName followed by " 1".
		element.GetComponentInChildren<Text>().text = elementName + " " + (number + 1);
		// Passing false keeps the prefab's local layout values under the new parent.
		element.SetParent(transform, false);
		
		// Move last element
		lastElement.SetAsLastSibling();
		
		// Increment counter
		number++;
	}
}
